using System;
using System.Collections;
using System.Windows.Forms;

using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Navigator
{
	/// <summary>
	/// Base of the items of navigator trees. Children are loaded once, on demand: setting
	/// ItemsLoaded (or expanding the item) runs LoadItemsAtOnce and then sorts the children by
	/// category and sort string. Until then the item offers an expansion mark.
	/// </summary>
	public abstract class NavigatorTreeItem : TreeItem
	{
		/// <summary>
		/// Orders navigator items first by their category, in the order of the enumeration, then
		/// by their sort string without regard to case; other tree items go last.
		/// </summary>
		public class ItemComparer : IComparer
		{
			/// <summary>
			/// The groups of a navigator tree, in display order.
			/// </summary>
			public enum Category
			{
				References,
				Reference,
				Grouper,
				Namespaces,
				Class,
				Structs,
				Interfaces,
				Enums,
				Delegates,
				UnknownTypes,
				TypeConstructors,
				Constructors,
				Destructors,
				Fields,
				EnumerationMembers,
				Properties,
				Indexers,
				Event,
				Method,
				Operator
			}

			public int Compare(object x, object y)
			{
				NavigatorTreeItem a = x as NavigatorTreeItem;
				NavigatorTreeItem b = y as NavigatorTreeItem;
				if (a == null || b == null)
				{
					return (a == null ? 1 : 0) - (b == null ? 1 : 0);
				}
				int result = a.SortCategory.CompareTo(b.SortCategory);
				if (result != 0)
				{
					return result;
				}
				return String.Compare(a.SortString, b.SortString, StringComparison.OrdinalIgnoreCase);
			}
		}

		private bool itemsLoaded;

		/// <summary>
		/// The icon service of the IDE, looked up each time so a service registered later is found.
		/// </summary>
		public static IClassBrowserIconService ClassBrowserIconService
		{
			get { return (IClassBrowserIconService)XServiceManager.Services[typeof(IClassBrowserIconService)]; }
		}

		/// <summary>
		/// The index of the item's glyph in ImageList; -1 shows none.
		/// </summary>
		public virtual int ImageIndex
		{
			get { return -1; }
		}

		/// <summary>
		/// The glyphs of the code elements, from the class browser icon service.
		/// </summary>
		public virtual ImageList ImageList
		{
			get
			{
				IClassBrowserIconService service = ClassBrowserIconService;
				return service == null ? null : service.ImageList;
			}
		}

		/// <summary>
		/// A new context menu for the item, or null when it has none.
		/// </summary>
		public virtual ContextMenu CreateContextMenu
		{
			get { return null; }
		}

		/// <summary>
		/// The name of the item as copied to the clipboard.
		/// </summary>
		protected virtual string ItemFullName
		{
			get { return SortString; }
		}

		protected abstract ItemComparer.Category SortCategory { get; }

		protected abstract string SortString { get; }

		/// <summary>
		/// Before the children are loaded the item may have some, so it shows an expansion mark.
		/// </summary>
		public override bool HasChildren
		{
			get { return itemsLoaded ? base.HasChildren : true; }
		}

		public bool ItemsLoaded
		{
			get { return itemsLoaded; }
			set
			{
				if (value && !itemsLoaded)
				{
					itemsLoaded = true;
					LoadItemsAtOnce();
					Items.Sort(new ItemComparer());
				}
			}
		}

		/// <summary>
		/// Fills Items; overrides call the base first, which empties the list.
		/// </summary>
		protected virtual void LoadItemsAtOnce()
		{
			Items.Clear();
		}

		public override void ChildrenNeeded()
		{
			ItemsLoaded = true;
		}

		/// <summary>
		/// Expanding the item loads its children.
		/// </summary>
		protected override void OnExpandedChanged(EventArgs e)
		{
			if (Expanded)
			{
				ItemsLoaded = true;
			}
			base.OnExpandedChanged(e);
		}
	}
}
