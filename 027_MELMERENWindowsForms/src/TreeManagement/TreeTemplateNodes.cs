using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.Windows.Forms.MenuManagement;

namespace MELMEREN.Windows.Forms.TreeManagement
{
	/// <summary>
	/// Abstract base class for tree template nodes.
	/// </summary>
	public abstract class TreeTemplateAbstractNode : TreeTemplateItem
	{
		/// <summary>
		/// Raised whenever display caption is changed.
		/// </summary>
		/// <remarks>
		/// Subscribers should use <see cref="DisplayCaption"/> to retrieve new value of node caption.
		/// </remarks>
		public event EventHandler DisplayCaptionChanged;
		
		/// <summary>
		/// Raised whenever icon is changed.
		/// </summary>
		public event EventHandler IconChanged;
		
		/// <summary>
		/// Raised whenever category is changed.
		/// </summary>
		public event EventHandler CategoryChanged;
		
		/// <summary>
		/// Raised whenever font transform is changed.
		/// </summary>
		public event EventHandler FontTransformChanged;
		
		/// <summary>
		/// Raised whenever sub-items are changed.
		/// </summary>
		public event EventHandler ItemsChanged;
		
		/// <summary>
		/// Display caption of this node.
		/// </summary>
		public abstract string DisplayCaption {get;}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="icon">Icon to use for this node.</param>
		/// <param name="category">Category of this node.</param>
		/// <param name="fontTransform">Font transform for this node.</param>
		/// <param name="items">Sub-items of this item</param>
		public TreeTemplateAbstractNode(string icon, int category, IFontTransform fontTransform, TreeTemplateItemSet items)
		{
			// Icon may not be null, but font transform and items may.
			if (icon == null)
			{
				throw new ArgumentNullException("icon");
			}
			this.icon = icon;
			this.category = category;
			this.fontTransform = fontTransform;
			this.items = items;
		}

		/// <summary>
		/// Icon to use for this node.
		/// </summary>
		public string Icon
		{
			get
			{
				return icon;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				// Icon and caption compare by string value, so an equal string raises no event.
				if (value != icon)
				{
					icon = value;
					FireIconChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Category of this node. This is used by change tracking mechanism
		/// to quickly determine nodes affected by change in the tree.
		/// </summary>
		public int Category
		{
			get
			{
				return category;
			}
			set
			{
				// Category, font transform and items raise their change events only when the value
				// actually differs; font transform and items are compared by reference.
				if (value != category)
				{
					category = value;
					FireCategoryChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Font transform to use for display of this node..
		/// </summary>
		public IFontTransform FontTransform
		{
			get
			{
				return fontTransform;
			}
			set
			{
				if (value != fontTransform)
				{
					fontTransform = value;
					FireFontTransformChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Sub-items of this node.
		/// </summary>
		public TreeTemplateItemSet Items
		{
			get
			{
				return items;
			}
			set
			{
				if (value != items)
				{
					items = value;
					FireItemsChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Fires <see cref="DisplayCaptionChanged"/>.
		/// </summary>
		/// <param name="e">Event parameters.</param>
		protected void FireDisplayCaptionChanged(EventArgs e)
		{
			EventHandler invocationList = DisplayCaptionChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}

		private void FireIconChanged(EventArgs e)
		{
			EventHandler invocationList = IconChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}
		
		private void FireCategoryChanged(EventArgs e)
		{
			EventHandler invocationList = CategoryChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}

		private void FireFontTransformChanged(EventArgs e)
		{
			EventHandler invocationList = FontTransformChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}
		
		private void FireItemsChanged(EventArgs e)
		{
			EventHandler invocationList = ItemsChanged;
			if (invocationList != null)
			{
				invocationList(this, e);
			}
		}

		/// <summary>
		/// Action performed whenever node is selected.
		/// </summary>
		public IAction SelectAction
		{
			get
			{
				return selectAction;
			}
			// Select and click actions, context menu and initial expansion raise no change events,
			// so setting them after display may not show until the tree is rebuilt.
			set
			{
				selectAction = value;
			}
		}

		/// <summary>
		/// Action performed whenever node is clicked.
		/// </summary>
		public IAction ClickAction
		{
			get
			{
				return clickAction;
			}
			set
			{
				clickAction = value;
			}
		}

		/// <summary>
		/// Menu template displayed on context within this node.
		/// </summary>
		public MenuTemplate ContextMenu
		{
			get
			{
				return contextMenu;
			}
			set
			{
				contextMenu = value;
			}
		}

		/// <summary>
		/// Indicates if the node is expanded initially.
		/// </summary>
		public bool InitiallyExpanded
		{
			get
			{
				return initiallyExpanded;
			}
			set
			{
				initiallyExpanded = value;
			}
		}

		/// <summary>
		/// Icon to use for display of this node.
		/// </summary>
		private string icon;
		
		/// <summary>
		/// Category of this node. This is used by change tracking mechanism
		/// to quickly determine nodes affected by change in the tree.
		/// </summary>
		private int category;
		
		/// <summary>
		/// Font transform to use for display of this node.
		/// </summary>
		private IFontTransform fontTransform;
		
		/// <summary>
		/// Sub-items of this node.
		/// </summary>
		private TreeTemplateItemSet items;

		/// <summary>
		/// Action performed whenever node is selected.
		/// </summary>
		private IAction selectAction = null;

		/// <summary>
		/// Action performed whenever node is clicked.
		/// </summary>
		private IAction clickAction = null;

		/// <summary>
		/// Menu template displayed on context within this node.
		/// </summary>
		private MenuTemplate contextMenu = null;

		/// <summary>
		/// Indicates if node is expanded initially.
		/// </summary>
		private bool initiallyExpanded = false;
	}

	/// <summary>
	/// <see cref="MELMEREN.Windows.Forms.TreeManagement.TreeTemplateAbstractNode"/>
	/// </summary>
	public class TreeTemplateNode : TreeTemplateAbstractNode
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeTemplateNode() : this(string.Empty, string.Empty, -1, null, null) {}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="caption">Caption of this node.</param>
		/// <param name="icon">Icon to use for this node.</param>
		/// <param name="category">Category of this node.</param>
		/// <param name="fontTransform">Font transform for this node.</param>
		public TreeTemplateNode(string caption, string icon, int category, IFontTransform fontTransform) : this(caption, icon, category, fontTransform, null) {}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="caption">Caption of this node.</param>
		/// <param name="icon">Icon to use for this node.</param>
		/// <param name="category">Category of this node.</param>
		/// <param name="fontTransform">Font transform for this node.</param>
		/// <param name="items">Sub-items of this item.</param>
		public TreeTemplateNode(string caption, string icon, int category, IFontTransform fontTransform, TreeTemplateItemSet items) : base(icon, category, fontTransform, items)
		{
			// The base constructor runs first, so a null icon is reported before a null caption.
			if (caption == null)
			{
				throw new ArgumentNullException("caption");
			}
			this.caption = caption;
		}

		/// <summary>
		/// Display caption of this node.
		/// </summary>
		public override string DisplayCaption
		{
			get
			{
				return caption;
			}
		}

		/// <summary>
		/// Caption of this node.
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				if (value != caption)
				{
					caption = value;
					FireDisplayCaptionChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Caption of this node.
		/// </summary>
		private string caption;
	}

	/// <summary>
	/// <see cref="MELMEREN.Windows.Forms.TreeManagement.TreeTemplateAbstractNode"/>
	/// </summary>
	public class TreeTemplateLocalizedNode : TreeTemplateAbstractNode
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public TreeTemplateLocalizedNode() : this(MutableString.Empty, string.Empty, -1, null, null) {}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="caption">Caption of this node.</param>
		/// <param name="icon">Icon to use for this node.</param>
		/// <param name="category">Category of this node.</param>
		/// <param name="fontTransform">Font transform for this node.</param>
		public TreeTemplateLocalizedNode(MutableString caption, string icon, int category, IFontTransform fontTransform) : this(caption, icon, category, fontTransform, null) {}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="caption">Caption of this node.</param>
		/// <param name="icon">Icon to use for this node.</param>
		/// <param name="category">Category of this node.</param>
		/// <param name="fontTransform">Font transform for this node.</param>
		/// <param name="items">Sub-items of this item.</param>
		public TreeTemplateLocalizedNode(MutableString caption, string icon, int category, IFontTransform fontTransform, TreeTemplateItemSet items) : base(icon, category, fontTransform, items)
		{
			if (caption == null)
			{
				throw new ArgumentNullException("caption");
			}
			this.caption = caption;
			// The node listens to the caption so that text changes made inside the MutableString
			// raise DisplayCaptionChanged.
			this.caption.AddChangeListener(new MutableStringChangeEventHandler(caption_Changed));
		}

		/// <summary>
		/// Display caption of this node.
		/// </summary>
		public override string DisplayCaption
		{
			get
			{
				return caption.Value;
			}
		}

		/// <summary>
		/// Caption of this node.
		/// </summary>
		public MutableString Caption
		{
			get
			{
				return caption;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException();
				}
				// The object casts compare references, so a different instance with equal text
				// still swaps the listener over.
				if (value != caption)
				{
					// An equal delegate to the same method detaches the listener added earlier
					// from the old caption before the new one is attached.
					MutableStringChangeEventHandler eh = new MutableStringChangeEventHandler(caption_Changed);
					caption.RemoveChangeListener(eh);
					caption = value;
					caption.AddChangeListener(eh);
					FireDisplayCaptionChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Invoked whenever caption of this node is changed.
		/// </summary>
		private void caption_Changed()
		{
			// This forwards in-place caption changes as a display caption change of this node.
			FireDisplayCaptionChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Caption of this node.
		/// </summary>
		private MutableString caption;
	}

}
