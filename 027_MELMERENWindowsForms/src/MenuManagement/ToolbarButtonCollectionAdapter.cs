/*
 * Builds and maintains a run of toolbar buttons from menu templates, so a Windows Forms ToolBar
 * can be driven through the same builder interfaces as menus. ToolbarBuilder owns the toolbar's
 * image list and its click events, and creates a ToolbarButtonCollectionAdapter that inserts,
 * removes and indexes ItemAdapter buttons within a contiguous range that starts at a base index.
 * Each ItemAdapter is either a push button that runs a command handler or a drop-down button that
 * shows a TemplateContextMenu. Toolbar clicks come back through the builder to the ItemAdapter
 * that was clicked. Icons are resolved through the builder's image list provider, and they are
 * re-resolved whenever that provider is replaced.
 */
namespace MELMEREN.Windows.Forms.MenuManagement
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Builder for one ToolBar; it subscribes to the toolbar's ButtonClick and ButtonDropDown
	/// events for its whole lifetime and unsubscribes in Dispose.
	/// </summary>
	public sealed class ToolbarBuilder : AbstractBuilder
	{
        private readonly ToolBar toolbar;
        internal IImageListProvider imageListProvider;

        public ToolbarBuilder(ToolBar toolbar) : this(toolbar, null)
        {
        }

        public ToolbarBuilder(ToolBar toolbar, IImageListProvider imageListProvider) : base()
        {
			if (toolbar == null)
			{
				throw new ArgumentNullException("toolbar");
			}
        	this.toolbar = toolbar;
            this.imageListProvider = imageListProvider;
			// With no provider, the toolbar gets no image list, and each button's UpdateIcon then
			// yields ImageIndex -1.
			this.toolbar.ImageList = this.imageListProvider == null ? null : this.imageListProvider.ImageList;
        	toolbar.ButtonClick += new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
			toolbar.ButtonDropDown += new ToolBarButtonClickEventHandler(this.toolbar_ButtonDropDown);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a new delegate with the same target and method detaches the handler
                // added in the constructor, so a disposed builder no longer receives events from a
                // toolbar that outlives it.
                this.toolbar.ButtonClick -= new ToolBarButtonClickEventHandler(this.toolbar_ButtonClick);
                this.toolbar.ButtonDropDown -= new ToolBarButtonClickEventHandler(this.toolbar_ButtonDropDown);
            }
            base.Dispose(disposing);
        }

		public IImageListProvider ImageListProvider
		{
			get
			{
				return this.imageListProvider;
			}
			set
			{
				// Assigning the same provider again does nothing; a different provider (or null)
				// swaps the toolbar's image list and makes every managed button look up its icon
				// index again.
				if (!object.ReferenceEquals(value, this.imageListProvider))
				{
					this.imageListProvider = value;
					this.toolbar.ImageList = this.imageListProvider == null ? null : this.imageListProvider.ImageList;
					ToolbarButtonCollectionAdapter tbca = (ToolbarButtonCollectionAdapter) this.ItemCollection;
					// The cast of a null collection gives null, and then there are no buttons to
					// refresh.
					if (tbca != null)
					{
						tbca.ResetExtenderAndIcons(null, null);
					}
				}
			}
		}

		protected override IBuilderItemCollection CreateBuilderItemCollection()
		{
			return new ToolbarButtonCollectionAdapter(this, this.toolbar);
		}

		private void toolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// Buttons that this builder did not create are not ItemAdapters, and clicks on them
			// are ignored.
			ToolbarButtonCollectionAdapter.ItemAdapter ia = e.Button as ToolbarButtonCollectionAdapter.ItemAdapter;
			if (ia != null)
			{
				ia.DoClick();
			}
		}

		private void toolbar_ButtonDropDown(object sender, ToolBarButtonClickEventArgs e)
		{
			ToolbarButtonCollectionAdapter.ItemAdapter ia = e.Button as ToolbarButtonCollectionAdapter.ItemAdapter;
			if (ia != null)
			{
				ia.DoDropDown();
			}
		}

	}


	// ToolbarButtonCollectionAdapter implements IBuilderItemCollection on top of the buttons of a toolbar.

	public sealed class ToolbarButtonCollectionAdapter : IBuilderItemCollection
	{
		private readonly ToolbarBuilder toolbarBuilder;
		private readonly ToolBar toolbar;
		/// <summary>
		/// Position in toolbar.Buttons of the first managed button; buttons before it are left
		/// alone, and managed index i maps to toolbar index baseIndex + i (baseIndex 2, index 0
		/// gives button 2).
		/// </summary>
		private readonly int baseIndex;
		private int count;
		/// <summary>
		/// Number of managed buttons whose Visible is false; the Visible setter and Dispose of
		/// ItemAdapter keep it up to date.
		/// </summary>
		private int hiddenCount;

		// Initializes a new instance of the ToolbarButtonCollectionAdapter class.
		public ToolbarButtonCollectionAdapter(ToolbarBuilder toolbarBuilder, ToolBar toolbar)
			: this(toolbarBuilder, toolbar, 0)
		{
		}

		// Initializes a new instance of ToolbarButtonCollectionAdapter, which will manage 
		// the buttons of the given toolbar, starting from the given base index.
		//
		public ToolbarButtonCollectionAdapter(ToolbarBuilder toolbarBuilder, ToolBar toolbar, int baseIndex) : base()
		{
			if (toolbarBuilder == null)
			{
				throw new ArgumentNullException("toolbarBuilder");
			}
			if (toolbar == null)
			{
				throw new ArgumentNullException("toolbar");
			}
			// baseIndex may equal the current button count, which means the managed range starts
			// empty at the end of the toolbar.
			if (baseIndex < 0 || baseIndex > toolbar.Buttons.Count)
			{
				throw new ArgumentOutOfRangeException("baseIndex");
			}

        	this.toolbarBuilder = toolbarBuilder;
			this.toolbar = toolbar;
			this.baseIndex = baseIndex;
			this.count = 0;
			this.hiddenCount = 0;
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		// Provides indexer access to the managed toolbar buttons.
		public IBuilderItem this[int index]
		{
			get
			{
				if (index < 0 || index >= this.count)
				{
					throw new ArgumentOutOfRangeException("index");
				}

				return (ItemAdapter) this.toolbar.Buttons[this.baseIndex + index];
			}
		}

		public IBuilderItem Create(int index)
		{
			// index may equal count, so a new button can be appended directly after the last
			// managed button.
			if (index < 0 || index > this.count)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			ItemAdapter item = new ItemAdapter(this);

			this.toolbar.Buttons.Insert(this.baseIndex + index, item);
			// Under Mono, Insert leaves the button without its toolbar (no layout, no clicks); the
			// indexer attaches it.
			this.toolbar.Buttons[this.baseIndex + index] = item;
			++this.count;

			return item;
		}

		public void Remove(int index)
		{
			if (index < 0 || index >= this.count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			
			index += this.baseIndex;
			ItemAdapter item = (ItemAdapter) this.toolbar.Buttons[index];
			// The button leaves the toolbar before it is disposed; Dispose lowers hiddenCount if
			// the button was hidden.
			this.toolbar.Buttons.RemoveAt(index);
			--this.count;

			item.Dispose();
		}

		public void Clear()
		{
			// Walks from the last managed button down to baseIndex so each RemoveAt leaves the
			// remaining indices unshifted; with baseIndex 2 and count 3, it removes 4, then 3,
			// then 2.
			int i = this.baseIndex + this.count;
			while (i > this.baseIndex)
			{
				ItemAdapter oldItem = (ItemAdapter) this.toolbar.Buttons[--i];
				this.toolbar.Buttons.RemoveAt(i);
				oldItem.Dispose();
			}
			this.count = 0;
		}

		public int IndexOf(IBuilderItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			ItemAdapter menuItem = item as ItemAdapter;
			if (menuItem == null)
			{
				throw new ArgumentException();
			}
			// Throws when the item is not an ItemAdapter, or when it is a button outside this
			// adapter's range.
			int itemIndex = this.toolbar.Buttons.IndexOf(menuItem);

			if (itemIndex < this.baseIndex || itemIndex >= this.baseIndex + this.count)
			{
				throw new ArgumentException();
			}
			return itemIndex - this.baseIndex;
		}

		public int VisibleCount
		{
			get
			{
				// Example: 5 managed buttons with 2 hidden give 3.
				return this.count - this.hiddenCount;
			}
		}

		/// <summary>
		/// Re-resolves each managed button's icon against the builder's current provider and hands
		/// that provider to any open submenu.
		/// </summary>
		internal void ResetExtenderAndIcons(MenuExtender oldExtender, INameToIndexTranslator oldIconNameToIndex)
		{
			int i = this.baseIndex;
			int bound = this.baseIndex + this.count;
			while (i < bound)
			{
				ItemAdapter item = (ItemAdapter) this.toolbar.Buttons[i];
				item.ResetExtenderAndIcons(oldExtender, oldIconNameToIndex);
				++i;
			}
		}

		private void SetHiddenCount(int newHiddenCount)
		{
			this.hiddenCount = newHiddenCount;
		}
      
		
		/// <summary>
		/// Toolbar button that is also a builder item; it keeps the requested enabled state and
		/// icon name separately from the ToolBarButton properties that it derives from them.
		/// </summary>
		internal class ItemAdapter : ToolBarButton, IBuilderItem
		{
			public ItemAdapter(ToolbarButtonCollectionAdapter owner)
			{
				this.owner = owner;
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Clearing the submenu and then the handler disposes any context menu this
					// button created.
					this.SetSubmenu(null);
					this.SetHandler(null);

					// A hidden button counted in hiddenCount is uncounted here, so VisibleCount
					// stays correct after Remove or Clear.
					if (!this.Visible)
					{
						this.owner.SetHiddenCount(this.owner.hiddenCount - 1);
					}
				}
				base.Dispose(disposing);
			}

			public override string ToString()
			{
				return string.Format("{{ToolbarBuilderItem: {0}}}", this.Text);
			}

			public string Icon
			{
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException();
					}
					this.icon = value;
					this.UpdateIcon();
				}
			}

			bool IBuilderItem.Enabled
			{
				set
				{
					// The requested state is stored in a separate field because UpdateEnabled may
					// still disable the button when its submenu has nothing visible.
					if (value != this.enabled)
					{
						this.enabled = value;
						this.UpdateEnabled();
					}
				}
			}

			public bool Checked
			{
				set
				{
					this.Pushed = value;
				}
			}

			bool IBuilderItem.Visible
			{
				set
				{
					// hiddenCount changes only on a real change, so setting the same value twice
					// does not count the button twice.
					if (value != this.Visible)
					{
						this.Visible = value;
						this.owner.SetHiddenCount(value ? this.owner.hiddenCount - 1 : this.owner.hiddenCount + 1);
					}
				}
			}

			public Shortcut Shortcut
			{
				set
				{
				}
			}

			public string VisualStyle
			{
				set
				{
					if (value == null)
					{
						throw new ArgumentNullException();
					}
				}
			}

			public bool IsSeparator
			{
				get
				{
					return this.Style == ToolBarButtonStyle.Separator;
				}
				set
				{
					// Drops any submenu and handler before the style is set, so a separator never
					// opens a menu or runs a command.
					this.SetSubmenu(null);
					this.SetHandler(null);
					this.Style = value ? ToolBarButtonStyle.Separator : ToolBarButtonStyle.PushButton;
				}
			}

			public void SetSubmenu(MenuTemplate template)
			{
				// A button that has been given a submenu becomes a drop-down button; an existing
				// context menu is reused by swapping its template, and a null template disposes
				// it.
				this.Style = ToolBarButtonStyle.DropDownButton;
				if (!object.ReferenceEquals(template, this.submenuTemplate))
				{
					this.submenuTemplate = template;
					if (this.submenuTemplate != null)
					{
						if (this.contextMenu != null)
						{
							this.contextMenu.Template = this.submenuTemplate;
						}
						else
						{
							this.contextMenu = new TemplateContextMenu(this.owner.toolbarBuilder.imageListProvider, this.submenuTemplate);
						}
					}
					else if (this.contextMenu != null)
					{
						this.contextMenu.Dispose();
						this.contextMenu = null;
					}
				}
				// A button holds either a submenu or a command, never both, so setting a submenu
				// clears the handler.
				this.commandHandler = null;
			}

			public void SetHandler(MethodInvoker handler)
			{
				// Mirror of SetSubmenu: becomes a push button, drops the submenu, and disposes its
				// context menu.
				this.Style = ToolBarButtonStyle.PushButton;
				this.commandHandler = handler;
				this.submenuTemplate = null;
				if (this.contextMenu != null)
				{
					this.contextMenu.Dispose();
					this.contextMenu = null;
				}
			}

			public void DoClick()
			{
				// A click on a button that has a submenu opens the menu instead of running a
				// handler.
				if (this.submenuTemplate != null)
				{
					this.DoDropDown();
					return;
				}
				// The handler is read into a local before the null check and the call.
				MethodInvoker commandHandler = this.commandHandler;
				if (commandHandler != null)
				{
					commandHandler();
				}
			}

			public void DoDropDown()
			{
 				System.Drawing.Rectangle rect = this.Rectangle;
				// Shows the menu at the button's bottom-left corner, in toolbar coordinates, so
				// that it drops down below the button.
				this.contextMenu.Show(this.owner.toolbar, new System.Drawing.Point(rect.Left, rect.Bottom));
			}

			public void ResetExtenderAndIcons(MenuExtender oldExtender, INameToIndexTranslator oldIconNameToIndex)
			{
				this.UpdateIcon();
				if (this.contextMenu != null)
				{
					this.contextMenu.ImageListProvider = this.owner.toolbarBuilder.imageListProvider;
				}
			}

			internal void UpdateEnabled()
			{
				bool newEnabled = this.enabled;
				// An enabled button with a submenu stays enabled only if its context menu has at
				// least one visible item; with zero visible items it is shown disabled.
				if (newEnabled && this.submenuTemplate != null)
				{
					newEnabled = this.contextMenu.VisibleItemCount > 0;
				}
				this.Enabled = newEnabled;
			}

			private void UpdateIcon()
			{
				INameToIndexTranslator translator = this.owner.toolbarBuilder.imageListProvider == null ? null : this.owner.toolbarBuilder.imageListProvider.NameMap;
				// ImageIndex is -1 (no image) when the icon name is empty or no provider exists;
				// otherwise the provider's name map gives the index.
				this.ImageIndex = (this.icon.Length > 0 && translator != null)
									  ? translator[this.icon]
									  : -1;
			}

			string IBuilderItem.Text
			{
				set
				{
					this.Text = value;
				}
			}

			private System.String icon = string.Empty;
			private MenuTemplate	submenuTemplate;
			private MethodInvoker	commandHandler;
			private bool			enabled = true;

			private TemplateContextMenu contextMenu;

			private readonly ToolbarButtonCollectionAdapter owner;
		}
	}
}
