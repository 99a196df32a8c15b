using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.MenuManagement
{
	/// <summary>
	/// Menu builder provides features to construct menu item collections using templates.
	/// </summary>
	public sealed class MenuBuilder : AbstractBuilder
	{
		/// <summary>
		/// The builder owns only the range of host menu items that starts at this index; items
		/// before it are left untouched.
		/// </summary>
		private readonly Menu hostMenu;
		private readonly int index;

		internal MenuExtender extender;
		internal INameToIndexTranslator iconNameToIndex;
			
		// ***
		// *** Construction/Destruction
		// ***

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuBuilder"/> class.
		/// </summary>
		/// <param name="hostMenu">Host menu to build.</param>
		/// <param name="index">First index to build to.</param>
		public MenuBuilder(Menu hostMenu, int index)
			: this(hostMenu, index, null, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuBuilder"/> class.
		/// </summary>
		/// <param name="hostMenu">Host menu to build.</param>
		/// <param name="index">First index to build to.</param>
		/// <param name="extender">Menu extender.</param>
		/// <param name="iconNameToIndex">A translator map icon names to ImageList indices.</param>
		public MenuBuilder(Menu hostMenu, int index, MenuExtender extender, INameToIndexTranslator iconNameToIndex)
			: this(hostMenu, index, extender, iconNameToIndex, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuBuilder"/> class.
		/// </summary>
		/// <param name="hostMenu">Host menu to build.</param>
		/// <param name="index">First index to build to.</param>
		/// <param name="template">The initial template to apply to the menu.</param>
		public MenuBuilder(Menu hostMenu, int index, MenuTemplate template)
			: this(hostMenu, index, null, null, template)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MenuBuilder"/> class.
		/// </summary>
		/// <param name="hostMenu">Host menu to build.</param>
		/// <param name="index">First index to build to.</param>
		/// <param name="extender">The extender to use for specifying menu item icons and a visual theme.</param>
		/// <param name="iconNameToIndex">A translator map icon names to ImageList indices.</param>
		/// <param name="template">The initial template to apply to the menu.</param>
		public MenuBuilder(Menu hostMenu, int index, MenuExtender extender, INameToIndexTranslator iconNameToIndex, MenuTemplate template)
		{
			if (hostMenu == null)
			{
				throw new System.ArgumentNullException("hostMenu");
			}
			if (index < 0)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}

			this.hostMenu = hostMenu;
			this.index = index;
			this.extender = extender;
			this.iconNameToIndex = iconNameToIndex;
			Template = template;
		}

		// ***
		// *** Public methods
		// ***
            
		/// <summary>
		/// Gets a host menu.
		/// </summary>
		public Menu HostMenu
		{
			get { return this.hostMenu; }
		}

		/// <summary>
		/// Sets a new extender and/or an icon-name-to-index translation map.
		/// </summary>
		/// <param name="extender">The extender to use for specifying menu item icons and a visual theme.</param>
		/// <param name="iconNameToIndex">A translator map icon names to ImageList indices.</param>
		public void SetExtenderAndIcons(MenuExtender extender, INameToIndexTranslator iconNameToIndex)
		{
			// A reapply happens only when the extender or the translator actually changes, so
			// repeated calls with the same pair cost nothing.
			if (extender != this.extender || iconNameToIndex != this.iconNameToIndex)
			{
				MenuExtender oldExtender = this.extender;
				INameToIndexTranslator oldIconNameToIndex = this.iconNameToIndex;

				this.extender = extender;
				this.iconNameToIndex = iconNameToIndex;

				// ItemCollection may still be null if no template has been applied, and then there
				// are no items to update.
				MenuItemCollectionAdapter itemCollation = (MenuItemCollectionAdapter)ItemCollection;
				if (itemCollation != null)
				{
					// The old pair is passed on so each item can detach from the old extender
					// before it registers with the new one.
					itemCollation.ResetExtenderAndIcons(oldExtender, oldIconNameToIndex);
				}
			}
		}

		// ***
		// *** Overrides
		// ***

		/// <summary>
		/// Creates item collaction adapter.
		/// </summary>
		/// <returns>Item collaction adapter.</returns>
		protected override IBuilderItemCollection CreateBuilderItemCollection()
		{
			return new MenuItemCollectionAdapter(this, this.hostMenu, this.index);
		}
	}

	// **********************************************************************

	/// <summary>
	/// Menu builder adapter encapsulates <see cref="System.Windows.Forms.Menu.MenuItemCollection"/>.
	/// </summary>
	public sealed class MenuItemCollectionAdapter : IBuilderItemCollection
	{
		private readonly MenuBuilder menuBuilder;
		private readonly Menu menu;
		/// <summary>
		/// Items of this adapter occupy menu positions baseIndex to baseIndex+count-1. For example,
		/// with baseIndex 2 and count 3, logical index 0 is menu item 2 and index 2 is menu item 4.
		/// </summary>
		private readonly int baseIndex;
		private int count;
		/// <summary>
		/// This counts items hidden through IBuilderItem.Visible, so VisibleCount can be computed
		/// without walking the menu.
		/// </summary>
		private int hiddenCount;

		// ***
		// *** Construction/Destruction
		// ***

		/// <summary>
		/// Initializes a new <see cref="MenuItemCollectionAdapter"/> instance.
		/// </summary>
		/// <param name="menuBuilder">Menu builder.</param>
		/// <param name="menu">Menu.</param>
		public MenuItemCollectionAdapter(MenuBuilder menuBuilder, Menu menu) : this(menuBuilder, menu, 0)
		{		
		}

		/// <summary>
		/// Initializes a new <see cref="MenuItemCollectionAdapter"/> instance.
		/// </summary>
		/// <param name="menuBuilder">Menu builder.</param>
		/// <param name="menu">Menu.</param>
		/// <param name="baseIndex">First index.</param>
		public MenuItemCollectionAdapter(MenuBuilder menuBuilder, Menu menu, int baseIndex)
		{
			if (menuBuilder == null)
			{
				throw new System.ArgumentNullException("menuBuilder");
			}
			if (menu == null)
			{
				throw new System.ArgumentNullException("menu");
			}
			// baseIndex may equal the item count, which means the adapter appends after all
			// existing items.
			if (baseIndex < 0 || baseIndex > menu.MenuItems.Count)
			{
				throw new System.ArgumentOutOfRangeException("baseIndex");
			}

			this.menuBuilder = menuBuilder;
			this.menu = menu;
			this.baseIndex = baseIndex;
			this.count = this.hiddenCount = 0;
		}

		// ***
		// *** IBuilderItemCollaction implementation
		// ***

		/// <summary>
		/// Gets number of items in menu's range.
		/// </summary>
		public int Count
		{
			get { return this.count; }
		}

		/// <summary>
		/// Gets an item at specific location.
		/// </summary>
		public IBuilderItem this[int index]
		{
			get 
			{ 
				if (index < 0 || index >= this.count)
				{
					throw new System.ArgumentOutOfRangeException("index");
				}

				// The cast holds because every item in this range was created by Create as an
				// ItemAdapter.
				return (ItemAdapter)this.menu.MenuItems[this.baseIndex+index];
			}
		}

		/// <summary>
		/// Add a new item.
		/// </summary>
		/// <param name="index">Item's index.</param>
		/// <returns>New item instance.</returns>
		public IBuilderItem Create(int index)
		{
			// index may equal count, which appends at the end of this adapter's range.
			if (index < 0 || index > this.count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}

			ItemAdapter item = new ItemAdapter(this);
			this.menu.MenuItems.Add(this.baseIndex+index, item);
			this.count++;

			// The extender is never enabled for items of a MainMenu; every extender call in this
			// class skips the MainMenu case.
			if (!(this.menu is MainMenu) && this.menuBuilder.extender != null)
			{
				this.menuBuilder.extender.SetExtEnable(item, true);
			}

			return item;
		}

		/// <summary>
		/// Removes specific item.
		/// </summary>
		/// <param name="index">Item's index.</param>
		public void Remove(int index)
		{
			if (index < 0 || index >= this.count)
			{
				throw new System.ArgumentOutOfRangeException("index");
			}
			index += this.baseIndex;

			ItemAdapter item = (ItemAdapter)this.menu.MenuItems[index];
			this.menu.MenuItems.RemoveAt(index);
			this.count--;

			// Disposing the item lowers hiddenCount if it was hidden, so the counts stay
			// consistent.
			item.Dispose();
		}

		/// <summary>
		/// Removes all items.
		/// </summary>
		public void Clear()
		{
			// Removal runs from the last item back to the first, so the positions of items not yet
			// removed stay fixed.
			for (int index = this.baseIndex+this.count; index > this.baseIndex; )
			{
				ItemAdapter item = (ItemAdapter)this.menu.MenuItems[--index];
				this.menu.MenuItems.RemoveAt(index);
				item.Dispose();
			}
			// hiddenCount needs no reset here because each disposed hidden item has already
			// decremented it.
			this.count = 0;
		}

		/// <summary>
		/// Gets an index of specific item.
		/// </summary>
		/// <param name="item">Required item.</param>
		/// <returns>Item's index.</returns>
		public int IndexOf(IBuilderItem item)
		{
			if (item == null)
			{
				throw new System.ArgumentNullException("item");
			}

			ItemAdapter itemAdapter = item as ItemAdapter;
			if (itemAdapter == null)
			{
				throw new System.ArgumentException();
			}

			// Index is the item's position in the whole parent menu, so it is checked against this
			// adapter's range and then made relative to baseIndex.
			int itemIndex = itemAdapter.Index;
			if (itemIndex < this.baseIndex || itemIndex >= this.baseIndex+this.count)
			{
				throw new System.ArgumentException();
			}
			return itemIndex-this.baseIndex;
		}

		/// <summary>
		/// Gets a number of visible items.
		/// </summary>
		public int VisibleCount
		{
			get
			{
				return this.count-this.hiddenCount;
			}
		}

		internal void ResetExtenderAndIcons(MenuExtender oldExtender, INameToIndexTranslator oldIconNameToIndex)
		{
			for (int index = this.baseIndex, end = this.baseIndex+this.count; index < end; index++)
			{
				((ItemAdapter)this.menu.MenuItems[index]).ResetExtenderAndIcons(oldExtender, oldIconNameToIndex);
			}
		}

		/// <summary>
		/// The owning item is refreshed only when the visible count moves across zero. A submenu
		/// whose items are all hidden makes its parent item disabled.
		/// </summary>
		private void SetHiddenCount(int newHiddenCount)
		{
			bool visible = (this.count-this.hiddenCount > 0);
			this.hiddenCount = newHiddenCount;

			if (visible != this.count-this.hiddenCount > 0)
			{
				// menu is an ItemAdapter only when this adapter holds a submenu; for a top-level
				// menu there is no parent item to update.
				ItemAdapter itemAdapter = this.menu as ItemAdapter;
				if (itemAdapter != null)
				{
					itemAdapter.UpdateEnabled();
				}
			}
		}

		// ***
		// *** Builder Item Adapter
		// ***

		/// <summary>
		/// Menu builder item adaper encapsulates <see cref="System.Windows.Forms.MenuItem"/>.
		/// </summary>
		private class ItemAdapter : MenuItem, IBuilderItem
		{
			private MenuTemplate submenuTemplate;
			private System.Windows.Forms.MethodInvoker commandHandler;
			private MenuItemCollectionAdapter itemCollection;
			private AbstractBuilder.ITemplateBuilder templateBuilder;
			private bool onPopupRegistered;
			private readonly MenuItemCollectionAdapter owner;

			private string icon = string.Empty;
			private bool enabled = true;

			/// <summary>
			/// Initializes a new instance of the <see cref="ItemAdapter"/> class.
			/// </summary>
			/// <param name="owner">Item's collection adapter.</param>
			public ItemAdapter(MenuItemCollectionAdapter owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Releases unmanaged and optionally managed resources
			/// </summary>
			/// <param name="disposing"><B>true</B> to release both managed and unmanaged resources; 
			/// <B>false</B> to release only unmanaged resources.</param>
			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Clearing the submenu and the handler here destroys the child builder and
					// disposes the child items with this item.
					SetSubmenu(null);
					SetHandler(null);

					// A hidden item counts in hiddenCount, so it must be taken out of that count
					// before it leaves the collection.
					if (!Visible)
					{
						this.owner.SetHiddenCount(this.owner.hiddenCount-1);
					}
				}

				base.Dispose (disposing);
			}

			/// <summary>
			/// Returns a <see cref='string'/> that represents the current <see cref="ItemAdapter"/>.
			/// </summary>
			/// <returns><see cref='string'/> that represents the current <see cref="ItemAdapter"/>.</returns>
			public override string ToString()
			{
				return string.Format("{{MenuBuilderItem: {0}}}", Text);
			}

			// ***
			// *** Icon handling
			// ***

			/// <summary>
			/// Sets an icon name.
			/// </summary>
			public string Icon
			{
				set 
				{
					if (value == null)
					{
						throw new ArgumentNullException();
					}
					
					icon = value;
					UpdateIcon();
				}
			}

			// ***
			// *** Enable handling
			// ***

			bool IBuilderItem.Enabled
			{
				set
				{
					if (value != enabled)
					{
						enabled = value;
						UpdateEnabled();
					}
				}
			}

			bool IBuilderItem.Visible
			{
				set
				{
					if (value != Visible)
					{
						Visible = value;
						// hiddenCount changes only when visibility really flips, which keeps it
						// equal to the number of hidden items.
						owner.SetHiddenCount(value ? owner.hiddenCount-1 : owner.hiddenCount+1);
					}
				}
			}

			// ***
			// *** Visual style handling
			// ***

			/// <summary>
			/// Sets a visual style.
			/// </summary>
			public string VisualStyle
			{
				set
				{
					if (value == null)
					{
						throw new System.ArgumentNullException();
					}
					if (owner.menuBuilder.extender != null)
					{
						switch (value)
						{
							// Only the exact, case-sensitive name "DEMO" selects that style; any
							// other name applies the custom colors.
							case "DEMO":
								owner.menuBuilder.extender.SetDEMOMenuItem(this);
								break;

							default:
								owner.menuBuilder.extender.SetCustomColors(this, false);
								break;
						}
					}
				}
			}

			// ***
			// *** IBuilderItem (specific) implementation
			// ***

			/// <summary>
			/// Gets or sets "separator" state of the item.
			/// </summary>
			public bool IsSeparator
			{
				get
				{
					return Text == "-";
				}
				set
				{
					// Turning the separator flag off clears the text to empty; it does not restore
					// the earlier text.
					Text = value ? "-" : string.Empty;
					SetSubmenu(null);
					SetHandler(null);
				}
			}

			/// <summary>
			/// Navigates to submenu of the current item.
			/// </summary>
			/// <param name="template">The template of the submenu to navigate to.</param>
			public void SetSubmenu(MenuTemplate template)
			{
				// The existing builder is kept when the same template is set again.
				if (template != submenuTemplate)
				{
					if (templateBuilder != null)
					{
						templateBuilder.Destroy(false);
						templateBuilder = null;
					}

					submenuTemplate = template;
					if (submenuTemplate != null)
					{
						if (itemCollection == null)
						{
							itemCollection = new MenuItemCollectionAdapter(owner.menuBuilder, this);
						}
						// A hidden placeholder item is added so the item still shows as having a
						// submenu, and Popup can fire, before the real items are built.
						if (itemCollection.Count == 0)
						{
							itemCollection.Create(0).Visible = false;
						}

						// Submenus of main and context menu items are built at once. Deeper
						// submenus are built lazily, when their parent item opens.
						if (owner.menu is MainMenu || owner.menu is ContextMenu)
						{
							templateBuilder = AbstractBuilder.CreateTemplateBuilder(itemCollection, submenuTemplate);
							RegisterOnPopup(false);
						}
						else
						{
							RegisterOnPopup(true);
						}
					}
					else
					{
						RegisterOnPopup(false);
					}
				}

				// A submenu item and a command handler are mutually exclusive, so setting a
				// submenu drops the handler.
				commandHandler = null;
				UpdateEnabled();
			}

			/// <summary>
			/// Sets a command handler invoked on click.
			/// </summary>
			/// <param name="handler">Command handler.</param>
			public void SetHandler(System.Windows.Forms.MethodInvoker handler)
			{
				// Setting a handler drops any submenu: its builder is destroyed and its child
				// items are cleared.
				commandHandler = handler;
				if (templateBuilder != null)
				{
					templateBuilder.Destroy(false);
					templateBuilder = null;
				}
				submenuTemplate = null;
				RegisterOnPopup(false);
				if (itemCollection != null)
				{
					itemCollection.Clear();
				}

				UpdateEnabled();
			}

			public void ResetExtenderAndIcons(MenuExtender oldExtender, INameToIndexTranslator oldIconNameToIndex)
			{
				if (oldExtender != owner.menuBuilder.extender)
				{
					// Items in a MainMenu were never registered with an extender, so there is
					// nothing to remove or add for them.
					if (!(owner.menu is MainMenu))
					{
						if (oldExtender != null)
						{
							oldExtender.Remove(this);
						}
						if (owner.menuBuilder.extender != null)
						{
							owner.menuBuilder.extender.SetExtEnable(this, true);
						}
					}

					UpdateIcon();
				}
				else if (oldIconNameToIndex != owner.menuBuilder.iconNameToIndex)
				{
					UpdateIcon();
				}

				if (itemCollection != null)
				{
					itemCollection.ResetExtenderAndIcons(oldExtender, oldIconNameToIndex);
				}
			}

			string IBuilderItem.Text
			{
				set
				{
					Text = value;
				}
			}
			bool IBuilderItem.Checked
			{
				set
				{
					Checked=value;
				}
			}
			Shortcut IBuilderItem.Shortcut
			{
				set
				{
					Shortcut=value;
				}
			}

			// ***
			// *** Event overriding
			// ***

			/// <summary>
			/// Raises the <see cref="Popup"/> event.
			/// </summary>
			/// <param name="e">An Event argument.</param>
			protected override void OnPopup(System.EventArgs e)
			{
				// The submenu is built on the first popup if the parent's Popup event has not
				// built it yet.
				if (templateBuilder == null)
				{
					templateBuilder = AbstractBuilder.CreateTemplateBuilder(itemCollection, submenuTemplate);
					RegisterOnPopup(false);
				}
				base.OnPopup (e);
			}

			/// <summary>
			/// Raises the <see cref="MenuItem.Click"/> event.
			/// </summary>
			/// <param name="e">An Event argument.</param>
			protected override void OnClick(System.EventArgs e)
			{
				base.OnClick (e);

				// A local copy is used because the handler may clear or replace commandHandler
				// while it runs.
				System.Windows.Forms.MethodInvoker handler = commandHandler;
				if (handler != null)
				{
					handler();
				}
			}

			internal void UpdateEnabled()
			{
				bool en = enabled;
				// An item with a submenu stays enabled only while the submenu has at least one
				// visible item.
				if (en && submenuTemplate != null)
				{
					en = itemCollection.count-itemCollection.hiddenCount > 0;
				}
				Enabled = en;
			}

			private void UpdateIcon()
			{
				if (!(owner.menu is MainMenu) && owner.menuBuilder.extender != null)
				{
					// -1 clears the icon. An empty name or a missing translator gives -1, and so
					// does a name the ImageListManager translator does not know.
					owner.menuBuilder.extender.SetImageIndex(this, icon.Length > 0 && owner.menuBuilder.iconNameToIndex != null ? owner.menuBuilder.iconNameToIndex[icon] : -1);
				}
			}

			private void RegisterOnPopup(bool register)
			{
				// The flag keeps the handler from being added twice, which would make it run
				// twice.
				if (register != onPopupRegistered)
				{
					// For a top-level menu there is no parent MenuItem, so no Popup event can be
					// used; the flag then stays false.
					System.Windows.Forms.MenuItem ownerMenuItem = owner.menu as System.Windows.Forms.MenuItem;
					if (ownerMenuItem == null)
					{
						return;
					}

					if (register)
					{
						// When the parent item opens, this item's submenu is built so it is ready
						// before this item itself is opened.
						ownerMenuItem.Popup += new EventHandler(ownerMenuItem_Popup);
					}
					else
					{
						ownerMenuItem.Popup -= new EventHandler(ownerMenuItem_Popup);
					}

					onPopupRegistered = register;
				}
			}

			private void ownerMenuItem_Popup(object sender, System.EventArgs e)
			{
				if (templateBuilder == null)
				{
					templateBuilder = AbstractBuilder.CreateTemplateBuilder(itemCollection, submenuTemplate);
					RegisterOnPopup(false);
				}
			}
		}
	}
}
