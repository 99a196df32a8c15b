/*
 * Keeps a host collection of menu items in step with a MenuTemplate tree, flattening nested
 * submenu templates into one list. A TopGroup, with a SubGroup for each nested MenuTemplate, maps
 * each template onto a contiguous range of the flat list kept by HostCollectionController. Each
 * group listens to its template's add, remove and visibility events and patches its range in
 * place. Each Item binds one host entry to a template command or submenu, mirrors its caption,
 * icon, state and predicates, and works out its own visibility. After every change, backward and
 * forward separator scans re-decide the separators next to the change, hiding separators at an
 * edge of the visible items or repeated in a run.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

using MELMEREN.Windows.Forms.UICommandManagement;

namespace MELMEREN.Windows.Forms.MenuManagement
{
	/// <summary>
	/// Base for concrete builders, which only supply the host collection; the builder rebuilds its
	/// TopGroup whenever Template changes and removes its items when disposed.
	/// </summary>
	public abstract class AbstractBuilder : DisposableObject
	{
		/// <summary>
		/// Handle on a built template: Destroy(true) unhooks the template and removes its items
		/// from the host collection, while Destroy(false) unhooks only and leaves the items in
		/// place.
		/// </summary>
		public interface ITemplateBuilder
		{
			void Destroy(bool cleanup);
		}

		private IBuilderItemCollection itemCollection;
		private MenuTemplate           template;
		private TopGroup               topLevelGroup;

		/// <summary>
		/// Builds against a caller-supplied collection, outside any AbstractBuilder instance. The
		/// new controller hides every item already in the collection, and Connect(0) then fills
		/// positions from 0, taking those hidden items at the end of the list before creating new
		/// ones.
		/// </summary>
		public static ITemplateBuilder CreateTemplateBuilder(IBuilderItemCollection itemCollection, MenuTemplate template)
		{
			if (itemCollection == null)
			{
				throw new ArgumentNullException("itemCollection");
			}
			if (template == null)
			{
				throw new ArgumentNullException("template");
			}
			TopGroup groupAnchor = new TopGroup(new HostCollectionController(itemCollection), template);
			groupAnchor.Connect(0);

			return groupAnchor;
		}

		protected override void Dispose(bool disposing)
		{
			// Only the managed path tears down the group, because Destroy unsubscribes events and
			// changes host items.
			if (disposing && topLevelGroup != null)
			{
				topLevelGroup.Destroy(true);
				topLevelGroup = null;
			}
			base.Dispose(disposing);
		}

		public MenuTemplate Template
		{
			get { return template; }
			set
			{
				// Reference comparison: assigning the same template again does not rebuild.
				if (value != template)
				{
					template = value;
					ResetTopLevelGroup();
				}
			}
		}

		protected internal IBuilderItemCollection ItemCollection
		{
			get
			{
				// Created on first use, so the abstract factory runs at most once while it returns
				// non-null.
				if (this.itemCollection == null)
				{
					this.itemCollection = CreateBuilderItemCollection();
				}
				return this.itemCollection;
			}
		}

		protected abstract IBuilderItemCollection CreateBuilderItemCollection();

		/// <summary>
		/// Rebuilds the top group for the current template. With a previous group, its controller
		/// and its FlatCount host items are kept: Destroy(false) only unhooks them, and
		/// Connect(reuseCount) refills those slots in order before creating or removing any. For
		/// example, 5 old items and a new template of 3 reuse 3 slots and remove the other 2.
		/// </summary>
		private void ResetTopLevelGroup()
		{
			if (template != null)
			{
				HostCollectionController controller;
				int                      reuseCount;

				if (topLevelGroup != null)
				{
					controller = topLevelGroup.controller;
					reuseCount = topLevelGroup.FlatCount;
					topLevelGroup.Destroy(false);
					topLevelGroup = null;
				}
				else
				{
					controller = new HostCollectionController(ItemCollection);
					reuseCount = 0;
				}
				topLevelGroup = new TopGroup(controller, template);
				topLevelGroup.Connect(reuseCount);
			}
			else
			{
				// A null template leaves no group, so all its host items are removed.
				if (topLevelGroup != null)
				{
					topLevelGroup.Destroy(true);
					topLevelGroup = null;
				}
			}
		}

		/// <summary>
		/// Keeps a List of Item parallel to the host collection: an Item at position i wraps the
		/// builder item at position i, because inserts and removes go to both lists at the same
		/// index.
		/// </summary>
		private class HostCollectionController
		{
			private readonly IBuilderItemCollection collection;
			private readonly List<Item>             items;

			/// <summary>
			/// Number of tracked Items whose Visible is false; Item.Visible and Remove keep it in
			/// step.
			/// </summary>
			private          int                    hiddenItems;

			public HostCollectionController(IBuilderItemCollection collection)
			{
				if (collection == null)
				{
					throw new ArgumentNullException("collection");
				}
				this.collection = collection;

				// Existing host entries start hidden; ProvideItem reveals them one by one as it
				// appends at the end of the tracked list.
				for (int i = 0, count = this.collection.Count; i < count; i++)
				{
					this.collection[i].Visible = false;
				}

				items       = new List<Item>();
				hiddenItems = 0;
			}

			/// <summary>
			/// True when the tracked Items outnumber the hidden ones, that is, when at least one is
			/// visible.
			/// </summary>
			public bool NoItemVisible
			{
				get { return items.Count - hiddenItems > 0; }
			}

			public event EventHandler NoItemVisibleChanged;

			public int Count
			{
				get { return items.Count; }
			}

			[System.Runtime.CompilerServices.IndexerName("Items")]
			public Item this[int globalIndex]
			{
				get { return items[globalIndex]; }
			}

			public void Reset()
			{
				bool originalNoItemVisible = NoItemVisible;

				hiddenItems = 0;
				if (originalNoItemVisible != NoItemVisible)
				{
					FireNoItemVisibleChanged();
				}
			}

			/// <summary>
			/// Returns the Item for position globalIndex and advances globalIndex by one. While
			/// reuseCount is positive, the Item already at that position is taken as is and made
			/// visible. Otherwise a new Item is inserted there, and the tracked positions after it
			/// move up by one.
			/// </summary>
			public Item ProvideItem(ref int globalIndex, ref int reuseCount)
			{
				Item result;

				if (reuseCount > 0)
				{
					result = this.items[globalIndex];
					reuseCount--;

					result.Visible = true;
				}
				else
				{
					IBuilderItem item;
					// An untracked host entry, hidden by the constructor, is used only when
					// appending right after the last tracked Item; any other position gets a
					// freshly created entry.
					if (globalIndex == items.Count && globalIndex < collection.Count)
					{
						item = collection[globalIndex];
						item.Visible = true;
					}
					else
					{
						item = collection.Create(globalIndex);
					}
					// If wrapping or inserting fails, the host entry at that position is removed
					// so the two lists stay aligned; this also removes a pre-existing entry that
					// was being taken over.
					try
					{
						result = new Item(this, item);
						items.Insert(globalIndex, result);
					}
					catch
					{
						collection.Remove(globalIndex);
						throw;
					}

					FireNoItemVisibleChanged();
				}
				globalIndex++;

				return result;
			}

			/// <summary>
			/// A separator is an ordinary Item whose builder item is flagged; a reused slot gets
			/// the flag set here.
			/// </summary>
			public Item ProvideSeparator(ref int globalIndex, ref int reuseCount)
			{
				Item result = ProvideItem(ref globalIndex, ref reuseCount);
				result.BuilderItem.IsSeparator = true;

				return result;
			}

			/// <summary>
			/// Removes positions globalIndex to globalIndex+count-1, working from the highest down
			/// so each index is still valid when it is removed. Clearing TemplateItem first unhooks
			/// the Item's events, and hiddenItems drops for each hidden Item removed. A count of 0
			/// removes nothing.
			/// </summary>
			public void Remove(int globalIndex, int count)
			{
				count += globalIndex;
				while (count-- > globalIndex)
				{
					Item item = this.items[count];
					item.TemplateItem = null;
					this.items.RemoveAt(count);
					if (!item.Visible)
					{
						this.hiddenItems--;
					}
					collection.Remove(count);
				}
			}

			/// <summary>
			/// Result of a separator scan. Item is the separator found, or null. IsBounding is true
			/// when no visible item lies beyond it in the scan direction, so the separator would
			/// sit at an edge.
			/// </summary>
			public struct SeparatorInfo
			{
				public Item Item;
				public bool IsBounding;

				public SeparatorInfo(Item item, bool isBounding)
				{
					Item       = item;
					IsBounding = isBounding;
				}
			}

			/// <summary>
			/// Scans backward from just before globalIndex. A visible non-separator found first
			/// gives (null, false); reaching the start gives (null, true). A separator whose parent
			/// is hidden is skipped. Example: items [A visible, S, B hidden] scanned from 3 skip B,
			/// find S, then find A visible, giving (S, false).
			/// </summary>
			public SeparatorInfo FindBackwardSeparator(int globalIndex)
			{
				while (globalIndex-- > 0)
				{
					Item item = items[globalIndex];
					if (item.BuilderItem.IsSeparator)
					{
						if (!item.ParentHidden)
						{
							bool isBounding = true;

							// Any visible item before the separator, including a visible
							// separator, means it is not at the leading edge.
							while (globalIndex-- > 0)
							{
								Item previousItem = items[globalIndex];
								if (previousItem.Visible)
								{
									isBounding = false;
									break;
								}
							}

							return new SeparatorInfo(item, isBounding);
						}
					}
					else
					{
						if (item.Visible)
						{
							return new SeparatorInfo(null, false);
						}
					}
				}

				return new SeparatorInfo(null, true);
			}

			/// <summary>
			/// Scans forward from globalIndex itself, with the same results as the backward scan.
			/// After the first separator it keeps going, and each later separator without a hidden
			/// parent replaces it, so the result is the last separator before the next visible
			/// non-separator.
			/// </summary>
			public SeparatorInfo FindForwardSeparator(int globalIndex)
			{
				for (int count = items.Count; globalIndex < count; globalIndex++)
				{
					Item item = items[globalIndex];
					if (item.BuilderItem.IsSeparator)
					{
						if (!item.ParentHidden)
						{
							bool isBounding = true;

							globalIndex++;
							while (globalIndex < count)
							{
								Item nextItem = items[globalIndex];
								if (nextItem.BuilderItem.IsSeparator)
								{
									if (!nextItem.ParentHidden)
									{
										item = nextItem;
									}
								}
								else
								{
									if (nextItem.Visible)
									{
										isBounding = false;
										break;
									}
								}
								globalIndex++;
							}

							return new SeparatorInfo(item, isBounding);
						}
					}
					else
					{
						if (item.Visible)
						{
							return new SeparatorInfo(null, false);
						}
					}
				}

				return new SeparatorInfo(null, true);
			}

			private void FireNoItemVisibleChanged()
			{
				EventHandler e = NoItemVisibleChanged;
				if (e != null)
				{
					e(this, EventArgs.Empty);
				}
			}

			/// <summary>
			/// One host entry together with the template item it shows and the predicates it
			/// listens to.
			/// </summary>
			public class Item
			{
				[Flags]
				private enum InternalFlags
				{
					None            = 0,
					Visible         = 1,
					ParentHidden    = 2,
					UICommandHidden = 4,
				}

				private readonly                HostCollectionController controller;

				public readonly                 IBuilderItem             BuilderItem;
				/// <summary>
				/// Visible mirrors the host entry. ParentHidden means an enclosing group is hidden.
				/// UICommandHidden means the bound command reports itself not visible.
				/// </summary>
				private                         InternalFlags            flags;
				private                         MenuTemplateItem         templateItem;
				private                         IPredicate               visibilityPredicate;
				private                         IPredicate               availabilityPredicate;

				public Item(HostCollectionController controller, IBuilderItem builderItem)
				{
					if (controller == null)
					{
						throw new ArgumentNullException("controller");
					}
					if (builderItem == null)
					{
						throw new ArgumentNullException("builderItem");
					}
					this.controller  = controller;
					this.BuilderItem = builderItem;
					// New items start visible, matching a hiddenItems count that a fresh insert
					// leaves unchanged.
					flags            = InternalFlags.Visible;
				}

				public override string ToString()
				{
					return "{AbstractBuilder.Item: " + flags + "; " + BuilderItem + "}";
				}

				public bool Visible
				{
					get { return (flags & InternalFlags.Visible) != 0; }
					set
					{
						// Only real changes reach the host entry, adjust hiddenItems and raise the
						// controller event, so the hidden count never counts an item twice.
						if (value != ((flags & InternalFlags.Visible) != 0))
						{
							BuilderItem.Visible = value;
							if (value)
							{
								flags |= InternalFlags.Visible;
								controller.hiddenItems--;
							}
							else
							{
								flags     &= ~InternalFlags.Visible;
								controller.hiddenItems++;
							}
							controller.FireNoItemVisibleChanged();
						}
					}
				}

				public bool ParentHidden
				{
					get { return (flags & InternalFlags.ParentHidden) != 0; }
					set
					{
						if (value != ((flags & InternalFlags.ParentHidden) != 0))
						{
							if (value)
							{
								flags |= InternalFlags.ParentHidden;
							}
							else
							{
								flags &= ~InternalFlags.ParentHidden;
							}
							// Visibility is recomputed from all flags whenever the parent state
							// flips.
							UpdateVisible();
						}
					}
				}

				/// <summary>
				/// Rebinding always unhooks the old template item before hooking the new one; null
				/// leaves the item unbound, which Remove and TopGroup.Disconnect rely on to drop
				/// all subscriptions.
				/// </summary>
				public MenuTemplateItem TemplateItem
				{
					get { return templateItem; }
					set
					{
						if (value != templateItem)
						{
							Disconnect();
							templateItem = value;
							Connect();
						}
					}
				}

				/// <summary>
				/// Subscribes to a command or submenu template item and copies its current display
				/// state onto the host entry, then decides visibility. Any other non-null kind of
				/// template item is rejected.
				/// </summary>
				private void Connect()
				{
					MenuTemplateCommand command = templateItem as MenuTemplateCommand;
					if (command != null)
					{
						command.VisibilityChanged   += templItem_VisibilityChanged;
						command.UICommandChanged += templCommand_UICommandChanged;
						SetVisibilityPredicate(command.Visibility);
						BuilderItem.SetHandler(builderItem_Handler);
						Connect(command.UICommand);
					}
					else
					{
						MenuTemplateAbstractSubmenu submenu = templateItem as MenuTemplateAbstractSubmenu;
						if (submenu != null)
						{
							submenu.VisibilityChanged += templItem_VisibilityChanged;
							submenu.DisplayCaptionChanged += templSubmenu_DisplayCaptionChanged;
							submenu.IconChanged           += templSubmenu_IconChanged;
							submenu.AvailabilityChanged   += templSubmenu_AvailabilityChanged;
							submenu.ItemsChanged          += templSubmenu_ItemsChanged;
							SetVisibilityPredicate(submenu.Visibility);
							SetAvailabilityPredicate(submenu.Availability);
							BuilderItem.Text = submenu.DisplayCaption;
							BuilderItem.Icon     = submenu.Icon;
							UpdateSubmenuEnabled();
							BuilderItem.SetSubmenu(submenu.Items);
						}
						else if (templateItem != null)
						{
							throw new InvalidOperationException();
						}
					}
					UpdateVisible();
				}

				/// <summary>
				/// Reverses Connect for the same kind of template item and clears the reference; a
				/// predicate set to null is deactivated.
				/// </summary>
				private void Disconnect()
				{
					MenuTemplateCommand command = templateItem as MenuTemplateCommand;
					if (command != null)
					{
						command.VisibilityChanged   -= templItem_VisibilityChanged;
						command.UICommandChanged -= templCommand_UICommandChanged;
						SetVisibilityPredicate(null);
						BuilderItem.SetHandler(null);
						Disconnect(command.UICommand);
					}
					else
					{
						MenuTemplateAbstractSubmenu submenu = templateItem as MenuTemplateAbstractSubmenu;
						if (submenu != null)
						{
							submenu.VisibilityChanged     -= templItem_VisibilityChanged;
							submenu.DisplayCaptionChanged -= templSubmenu_DisplayCaptionChanged;
							submenu.IconChanged           -= templSubmenu_IconChanged;
							submenu.AvailabilityChanged   -= templSubmenu_AvailabilityChanged;
							submenu.ItemsChanged          -= templSubmenu_ItemsChanged;
							SetVisibilityPredicate(null);
							SetAvailabilityPredicate(null);
							BuilderItem.SetSubmenu(null);
						}
						else if (templateItem != null)
						{
							throw new InvalidOperationException();
						}
					}

					templateItem = null;
				}

				/// <summary>
				/// Copies caption, icon, shortcut, style and state and subscribes to changes. A
				/// template command without a UICommand shows a localized placeholder caption,
				/// disabled and hidden.
				/// </summary>
				private void Connect(IUICommand uiCommand)
				{
					if (uiCommand != null)
					{
						uiCommand.CaptionChanged     += uiCommand_CaptionChanged;
						uiCommand.IconChanged        += uiCommand_IconChanged;
						uiCommand.ShortcutChanged    += uiCommand_ShortcutChanged;
						uiCommand.VisualStyleChanged += uiCommand_VisualStyleChanged;
						uiCommand.StateChanged       += uiCommand_StateChanged;
						BuilderItem.Text  = uiCommand.Caption;
						BuilderItem.Icon          = uiCommand.Icon;
						BuilderItem.Shortcut      = uiCommand.Shortcut;
						BuilderItem.VisualStyle   = uiCommand.VisualStyle;
						ActionState state = uiCommand.State;
						BuilderItem.Enabled       = (state & ActionState.IsAvailable) != 0;
						BuilderItem.Checked       = (state & ActionState.IsChecked) != 0;
						if ((state & ActionState.IsVisible) != 0)
						{
							flags &= ~InternalFlags.UICommandHidden;
						}
						else
						{
							flags |= InternalFlags.UICommandHidden;
						}
					}
					else
					{
						BuilderItem.Text = Localization.LocalizationManager.GetString("MELMEREN.Windows.Forms.MenuManagement.MenuBuilder.NACaption");
						BuilderItem.Icon = String.Empty;
						BuilderItem.Shortcut = Shortcut.None;
						BuilderItem.VisualStyle = String.Empty;
						BuilderItem.Enabled = false;
						BuilderItem.Checked = false;
						flags |= InternalFlags.UICommandHidden;
					}
				}

				/// <summary>
				/// The hidden flag is cleared even for a null command so a later Connect starts
				/// from a neutral state.
				/// </summary>
				private void Disconnect(IUICommand uiCommand)
				{
					if (uiCommand != null)
					{
						uiCommand.CaptionChanged     -= uiCommand_CaptionChanged;
						uiCommand.IconChanged        -= uiCommand_IconChanged;
						uiCommand.ShortcutChanged    -= uiCommand_ShortcutChanged;
						uiCommand.VisualStyleChanged -= uiCommand_VisualStyleChanged;
						uiCommand.StateChanged       -= uiCommand_StateChanged;
					}
					flags &= ~InternalFlags.UICommandHidden;
				}

				/// <summary>
				/// A parent-hidden item is always hidden. Otherwise only hideable template items
				/// are re-evaluated, visible when the command is not hidden and the visibility
				/// predicate is true; other items keep their current Visible.
				/// </summary>
				private void UpdateVisible()
				{
					if ((flags & InternalFlags.ParentHidden) == 0)
					{
						if (templateItem is MenuTemplateHideableItem)
						{
							SetVisible(((flags & InternalFlags.UICommandHidden) == 0) && visibilityPredicate.Value);
						}
					}
					else
					{
						SetVisible(false);
					}
				}

				/// <summary>
				/// Changes this item's visibility and re-decides the nearest separators on each
				/// side; it relies on the host collection and the tracked list sharing positions.
				/// Example: [A, S1, X, S2, B] with X hidden gives backward (S1, false) and forward
				/// (S2, false), so S1 is hidden and S2 stays, leaving A S2 B.
				/// </summary>
				private void SetVisible(bool visible)
				{
					int index = controller.collection.IndexOf(this.BuilderItem);
					SeparatorInfo previousInfo = controller.FindBackwardSeparator(index);
					Visible = visible;
					// A hidden item no longer counts as visible, so the forward scan can start at
					// the item itself; a visible item must be stepped over, or it would stop the
					// scan.
					SeparatorInfo nextInfo     = controller.FindForwardSeparator(visible ? index + 1 : index);
					if (previousInfo.Item != null)
					{
						previousInfo.Item.Visible = !previousInfo.IsBounding &&
							(visible || (!nextInfo.IsBounding && nextInfo.Item == null));
					}
					if (nextInfo.Item != null)
					{
						nextInfo.Item.Visible = !nextInfo.IsBounding &&
							(visible || !previousInfo.IsBounding);
					}
				}

				/// <summary>
				/// The old predicate is unhooked before it is deactivated, and the new one is
				/// hooked only after Activate has returned.
				/// </summary>
				private void SetVisibilityPredicate(IPredicate newPredicate)
				{
					if (visibilityPredicate != null)
					{
						visibilityPredicate.ValueChanged -= visibilityPredicate_ValueChanged;
						visibilityPredicate.Deactivate();
					}
					visibilityPredicate = newPredicate;
					if (visibilityPredicate != null)
					{
						visibilityPredicate.Activate();
						visibilityPredicate.ValueChanged += visibilityPredicate_ValueChanged;
					}
				}

				private void SetAvailabilityPredicate(IPredicate newPredicate)
				{
					if (availabilityPredicate != null)
					{
						availabilityPredicate.ValueChanged -= availabilityPredicate_ValueChanged;
						availabilityPredicate.Deactivate();
					}
					availabilityPredicate = newPredicate;
					if (availabilityPredicate != null)
					{
						availabilityPredicate.Activate();
						availabilityPredicate.ValueChanged += availabilityPredicate_ValueChanged;
					}
				}

				private void UpdateSubmenuEnabled()
				{
					// Needs a non-null availability predicate, which Connect sets before calling
					// this for a submenu.
					BuilderItem.Enabled = availabilityPredicate.Value;
				}

				#region Task items handlers

				private void builderItem_Handler()
				{
					try
					{
						MenuTemplateCommand command = templateItem as MenuTemplateCommand;
						if (command != null)
						{
							IUICommand uiCommand = command.UICommand;
							if (uiCommand != null)
							{
								uiCommand.Execute();
							}
						}
					}
					catch (Exception exc)
					{
						// Exceptions from the command are handed to the Windows Forms
						// thread-exception handling rather than propagating out of the menu
						// handler.
						Application.OnThreadException(exc);
					}
				}

				private void templCommand_UICommandChanged(object sender, UICommandChangeEventArgs e)
				{
					Disconnect(e.OldUICommand);
					Connect(e.NewUICommand);
				}

				/// <summary>
				/// The template item replaced its Visibility predicate; visibility is recomputed
				/// only if the new predicate's value differs from the old one.
				/// </summary>
				private void templItem_VisibilityChanged(object sender, EventArgs e)
				{
					bool original = visibilityPredicate.Value;
					MenuTemplateHideableItem item = (MenuTemplateHideableItem)templateItem;
					SetVisibilityPredicate(item.Visibility);
					if (visibilityPredicate.Value != original)
					{
						UpdateVisible();
					}
				}

				private void visibilityPredicate_ValueChanged(object sender, EventArgs e)
				{
					UpdateVisible();
				}

				private void uiCommand_CaptionChanged(object sender, EventArgs e)
				{
					BuilderItem.Text = ((IUICommand)sender).Caption;
				}

				private void uiCommand_IconChanged(object sender, EventArgs e)
				{
					BuilderItem.Icon = ((IUICommand)sender).Icon;
				}

				private void uiCommand_ShortcutChanged(object sender, EventArgs e)
				{
					BuilderItem.Shortcut = ((IUICommand)sender).Shortcut;
				}

				private void uiCommand_VisualStyleChanged(object sender, EventArgs e)
				{
					BuilderItem.VisualStyle = ((IUICommand)sender).VisualStyle;
				}

				private void uiCommand_StateChanged(object sender, EventArgs e)
				{
					ActionState state = ((IUICommand)sender).State;
					BuilderItem.Enabled = (state & ActionState.IsAvailable) != 0;
					BuilderItem.Checked = (state & ActionState.IsChecked) != 0;
					// Enabled and Checked always follow the state, but visibility is recomputed
					// only when the IsVisible bit actually flips the hidden flag.
					InternalFlags newFlags = (state & ActionState.IsVisible) != 0 ? flags & ~InternalFlags.UICommandHidden : flags | InternalFlags.UICommandHidden;
					if (newFlags != flags)
					{
						this.flags = newFlags;
						UpdateVisible();
					}
				}

				private void templSubmenu_ItemsChanged(object sender, MenuTemplateChangeArgs e)
				{
					BuilderItem.SetSubmenu(e.NewMenuTemplate);
				}

				private void templSubmenu_DisplayCaptionChanged(object sender, EventArgs e)
				{
					BuilderItem.Text = ((MenuTemplateAbstractSubmenu)sender).DisplayCaption;
				}

				private void templSubmenu_IconChanged(object sender, EventArgs e)
				{
					BuilderItem.Icon = ((MenuTemplateAbstractSubmenu)sender).Icon;
				}

				private void templSubmenu_AvailabilityChanged(object sender, EventArgs e)
				{
					// Same pattern as visibility: rebind to the new predicate and update Enabled
					// only on a value change.
					bool original = availabilityPredicate.Value;
					MenuTemplateAbstractSubmenu submenu = (MenuTemplateAbstractSubmenu)templateItem;
					SetAvailabilityPredicate(submenu.Availability);
					if (availabilityPredicate.Value != original)
					{
						UpdateSubmenuEnabled();
					}
				}

				private void availabilityPredicate_ValueChanged(object sender, EventArgs e)
				{
					UpdateSubmenuEnabled();
				}

				#endregion Task items handlers
			}
		}

		/// <summary>
		/// Maps one MenuTemplate onto a run of the controller's flat list and keeps it current as
		/// the template changes.
		/// </summary>
		private abstract class AbstractGroup
		{
			internal        readonly HostCollectionController controller;
			private         readonly AbstractGroup            parentGroup;
			private         readonly MenuTemplate             template;
			/// <summary>
			/// Offset of this group's first item within its parent group's range; GetGlobalIndex
			/// adds these offsets up the parent chain, and a top group has 0.
			/// </summary>
			private                  int                      baseIndex;
			/// <summary>
			/// Number of flat positions the group spans, including every position of its nested
			/// subgroups.
			/// </summary>
			private                  int                      flatCount;
			private                  IPredicate               visibilityPredicate;
			/// <summary>
			/// Head of the child groups, linked through nextGroup in list order.
			/// </summary>
			private                  AbstractGroup            subGroups;
			private                  AbstractGroup            nextGroup;

			internal AbstractGroup(HostCollectionController controller, AbstractGroup parentGroup,
				MenuTemplate template, int baseIndex)
			{
				if (controller == null)
				{
					throw new ArgumentNullException("controller");
				}
				if (template == null)
				{
					throw new ArgumentNullException("template");
				}
				this.controller  = controller;
				this.parentGroup = parentGroup;
				this.template    = template;
				this.baseIndex   = baseIndex;
				flatCount        = 0;
				visibilityPredicate = null;
			}

			public int BaseIndex
			{
				get { return baseIndex; }
			}

			public int FlatCount
			{
				get { return flatCount; }
			}

			/// <summary>
			/// Hooks the template and lays out all its items from globalIndex, hidden when the
			/// parent is hidden or its own predicate is false. It returns the position after the
			/// last item, and separatorBackward carries the pending separator state across group
			/// boundaries.
			/// </summary>
			protected int Startup(int globalIndex, ref int reuseCount, bool parentHidden,
				ref HostCollectionController.SeparatorInfo separatorBackward)
			{
				template.ItemAdded += this.template_ItemAdded;
				template.ItemRemoved += this.template_ItemRemoved;
				template.VisibilityChanged += this.template_VisibilityChanged;
				SetVisibilityPredicate(template.Visibility); 
				int newGlobalIndex = ItemsRebuild(globalIndex, ref reuseCount, 0, template.Count, null,
					parentHidden || !visibilityPredicate.Value, ref separatorBackward);
				// Set from the span produced, which is the value the group keeps after
				// ItemsRebuild's running adjustments.
				flatCount = newGlobalIndex - globalIndex;

				return newGlobalIndex;
			}

			/// <summary>
			/// Unhooks this group and every nested group and empties the child list; host items are
			/// left for the caller to remove or unbind.
			/// </summary>
			protected void Shutdown()
			{
				template.ItemAdded -= this.template_ItemAdded;
				template.ItemRemoved -= this.template_ItemRemoved;
				template.VisibilityChanged -= this.template_VisibilityChanged;
				SetVisibilityPredicate(null);
				while (subGroups != null)
				{
					AbstractGroup next = subGroups.nextGroup;
					subGroups.Shutdown();
					subGroups = next;
				}
			}

			/// <summary>
			/// Lays out template items [templateFrom, templateFrom+templateCount) from globalIndex.
			/// The pending separator in backwardSeparator is hidden when another separator follows
			/// and shown when a visible item follows, unless it is bounding. Example from (null,
			/// true): [S0, A, S2, S3, B, S5] hides S0 at A, hides S2 at S3, shows S3 at B and
			/// leaves S5 pending.
			/// </summary>
			private int ItemsRebuild(int globalIndex, ref int reuseCount,
				int templateFrom, int templateCount, AbstractGroup prevRecord,
				bool hidden, ref HostCollectionController.SeparatorInfo backwardSeparator)
			{
				int originalIndex = globalIndex;
				templateCount += templateFrom;
				while (templateFrom < templateCount)
				{
					HostCollectionController.Item newItem;

					MenuTemplateItem item = template[templateFrom];
					MenuTemplateSeparator separator = item as MenuTemplateSeparator;
					if (separator != null)
					{
						newItem = controller.ProvideSeparator(ref globalIndex, ref reuseCount);
						newItem.ParentHidden = hidden;
						if (!hidden)
						{
							// Items under a hidden parent do not count for separator placement, so
							// they leave the pending state untouched.
							if (backwardSeparator.Item != null)
							{
								backwardSeparator.Item.Visible = false;
							}
							backwardSeparator = new HostCollectionController.SeparatorInfo(newItem, backwardSeparator.IsBounding);
						}
					}
					else
					{
						MenuTemplate subMenu = item as MenuTemplate;
						if (subMenu != null)
						{
							// A nested template becomes its own group, whose items are laid out
							// inline; the group is linked after prevRecord to keep the child list
							// in list order.
							AbstractGroup subGroup = new SubGroup(this, subMenu, globalIndex - baseIndex);
							globalIndex = subGroup.Startup(globalIndex, ref reuseCount, hidden, ref backwardSeparator);
							if (prevRecord != null)
							{
								subGroup.nextGroup = prevRecord.nextGroup;
								prevRecord.nextGroup = subGroup;
							}
							else
							{
								subGroup.nextGroup = this.subGroups;
								this.subGroups = subGroup;
							}
							prevRecord = subGroup;
						}
						else
						{
							newItem = controller.ProvideItem(ref globalIndex, ref reuseCount);
							newItem.ParentHidden = hidden;
							newItem.TemplateItem = item;
							if (!hidden && newItem.Visible)
							{
								if (backwardSeparator.Item != null)
								{
									backwardSeparator.Item.Visible = !backwardSeparator.IsBounding;
								}
								
								backwardSeparator = new HostCollectionController.SeparatorInfo(null, false);	
							}
						}
					}
					templateFrom++;
				}
				// Every later sibling and the span of this group and its ancestors shift by the
				// number of positions added.
				FixupGroupIndices(prevRecord, globalIndex - originalIndex);
				
				return globalIndex;
			}

			/// <summary>
			/// Shifts, by diff, the offsets of children after prevRecord (all children when it is
			/// null) and of later siblings at every ancestor level, and grows or shrinks each
			/// enclosing span. An unlinked prevRecord still works, since only its nextGroup link is
			/// read.
			/// </summary>
			private void FixupGroupIndices(AbstractGroup prevRecord, int diff)
			{
				for (prevRecord = prevRecord != null ? prevRecord.nextGroup : subGroups; prevRecord != null; prevRecord = prevRecord.nextGroup)
				{
					prevRecord.baseIndex += diff;
				}
				for (AbstractGroup group = this; group != null; group = group.parentGroup)
				{
					for (AbstractGroup group2 = group.nextGroup; group2 != null; group2 = group2.nextGroup)
					{
						group2.baseIndex += diff;
					}
					group.flatCount += diff;
				}
			}

			/// <summary>
			/// True when this group's predicate or that of any enclosing group is false.
			/// </summary>
			private bool IsHidden
			{
				get
				{
					for (AbstractGroup group = this; group != null; group = group.parentGroup)
					{
						if (!group.visibilityPredicate.Value)
						{
							return true;
						}
					}
					return false;
				}
			}

			/// <summary>
			/// Marks every position in the group's span, including nested groups, as parent-hidden.
			/// </summary>
			private void HideItems(int globalIndex, ref HostCollectionController.SeparatorInfo separatorBackward)
			{
				for (int endOfGroup = globalIndex + flatCount; globalIndex < endOfGroup; globalIndex++)
				{
					controller[globalIndex].ParentHidden = true;
				}
			}

			/// <summary>
			/// Clears parent-hidden on the group's own items and redoes the separator bookkeeping
			/// of ItemsRebuild over them. A nested group whose own predicate is false is skipped as
			/// a whole, so its items stay hidden.
			/// </summary>
			private void UnhideItems(int globalIndex, ref HostCollectionController.SeparatorInfo backwardSeparator)
			{
				AbstractGroup groupAnchor = subGroups;
				int lastLocalIndex = 0;
				int lastIndex = flatCount;
				while (lastLocalIndex < lastIndex)
				{
					// Positions before the next child's offset belong directly to this group; a
					// child occupies offsets offset to offset+flatCount-1.
					if (groupAnchor == null || lastLocalIndex < groupAnchor.baseIndex)
					{
						HostCollectionController.Item item = controller[globalIndex + lastLocalIndex];
						item.ParentHidden = false;
						if (item.BuilderItem.IsSeparator)
						{
							if (backwardSeparator.Item != null)
							{
								backwardSeparator.Item.Visible = false;
							}
							backwardSeparator = new HostCollectionController.SeparatorInfo(item, backwardSeparator.IsBounding);
						}
						else if (item.Visible)
						{
							if (backwardSeparator.Item != null)
							{
								backwardSeparator.Item.Visible = !backwardSeparator.IsBounding;
							}
							backwardSeparator = new HostCollectionController.SeparatorInfo(null, false);
						}
							
						lastLocalIndex++;
					}
					else
					{
						if (groupAnchor.visibilityPredicate.Value)
						{
							groupAnchor.UnhideItems(globalIndex + lastLocalIndex, ref backwardSeparator);
						}
						lastLocalIndex += groupAnchor.flatCount;
						groupAnchor = groupAnchor.nextGroup;
					}
				}
			}

			/// <summary>
			/// Converts a template index into a flat offset within this group and returns the last
			/// child starting before it, or null. Each earlier child takes one template slot but
			/// flatCount positions. Example: [A, Sub spanning 3, B] with index 2 passes Sub at
			/// offset 1, turning 2 into 4, so index is 4 and Sub is returned.
			/// </summary>
			private AbstractGroup GetPreviousSubGroup(int templateFrom, out int index)
			{
				AbstractGroup groupAnchor = null;
				AbstractGroup nextGroup   = subGroups;
				int groupPrevLocalIndex = 0;
				index     = 0;
				while (nextGroup != null && templateFrom > nextGroup.baseIndex)
				{
					index         = nextGroup.baseIndex + nextGroup.flatCount;
					templateFrom += nextGroup.flatCount - 1;
					groupAnchor   = nextGroup;
					groupPrevLocalIndex = index;
					nextGroup     = nextGroup.nextGroup;
				}
				index += templateFrom - groupPrevLocalIndex;

				return groupAnchor;
			}

			/// <summary>
			/// Adds the offsets of this group and all its parents to localIndex; groupBaseIndex
			/// receives the last offset added, the top group's.
			/// </summary>
			private int GetGlobalIndex(int localIndex, out int groupBaseIndex)
			{
				AbstractGroup grp = this;
				AbstractGroup parentGrp;
				do
				{
					localIndex += groupBaseIndex = grp.baseIndex;
					parentGrp = grp.parentGroup;
					grp = parentGrp;
				}
				while (parentGrp != null);

				return localIndex;
			}

			private void SetVisibilityPredicate(IPredicate newPredicate)
			{
				if (visibilityPredicate != null)
				{
					visibilityPredicate.ValueChanged -= visibilityPredicate_ValueChanged;
					visibilityPredicate.Deactivate();
				}
				visibilityPredicate = newPredicate;
				if (visibilityPredicate != null)
				{
					visibilityPredicate.Activate();
					visibilityPredicate.ValueChanged += visibilityPredicate_ValueChanged;
				}
			}

			/// <summary>
			/// Reapplies the group's visibility to its whole span, then re-decides the separators
			/// just before and just after it.
			/// </summary>
			private void UpdateVisible()
			{
				int groupBaseIndex;
				int index = GetGlobalIndex(0, out groupBaseIndex);
				HostCollectionController.SeparatorInfo previousInfo = controller.FindBackwardSeparator(index);
				if (IsHidden)
				{
					HideItems(index, ref previousInfo);
				}
				else
				{
					UnhideItems(index, ref previousInfo);
				}
				HostCollectionController.SeparatorInfo nextInfo     = controller.FindForwardSeparator(index + flatCount);
				// The leading separator shows only with visible content on both sides and no
				// separator ahead to take its place.
				if (previousInfo.Item != null)
				{
					previousInfo.Item.Visible = !previousInfo.IsBounding && !nextInfo.IsBounding && nextInfo.Item == null;
				}
				if (nextInfo.Item != null)
				{
					nextInfo.Item.Visible = !nextInfo.IsBounding && !previousInfo.IsBounding;
				}
			}

			#region Template event handlers

			/// <summary>
			/// Lays out the one new template item, which may be a whole nested template, at its
			/// flat position; reuseCount is 0 so nothing existing is taken over. The separators
			/// next to the insertion are then re-decided.
			/// </summary>
			private void template_ItemAdded(object sender, MenuTemplateItemsChangeArgs e)
			{
				int          groupLocalIndex;
				AbstractGroup    groupAnchor = GetPreviousSubGroup(e.Index, out groupLocalIndex);
				int          groupBaseIndex;
				int          index       = GetGlobalIndex(groupLocalIndex, out groupBaseIndex);
				HostCollectionController.SeparatorInfo previousInfo = controller.FindBackwardSeparator(index);
				int          reuseCount  = 0;
				index = ItemsRebuild(index, ref reuseCount,
					e.Index, 1, groupAnchor, IsHidden, ref previousInfo);
				HostCollectionController.SeparatorInfo nextInfo     = controller.FindForwardSeparator(index);
				if (previousInfo.Item != null)
				{
					previousInfo.Item.Visible = !previousInfo.IsBounding && !nextInfo.IsBounding && nextInfo.Item == null;
				}
				if (nextInfo.Item != null)
				{
					nextInfo.Item.Visible = !nextInfo.IsBounding && !previousInfo.IsBounding;
				}
			}

			private void template_ItemRemoved(object sender, MenuTemplateItemsChangeArgs e)
			{
				int          groupLocalIndex;
				AbstractGroup    groupAnchor = GetPreviousSubGroup(e.Index, out groupLocalIndex);
				int          groupBaseIndex;
				int          index       = GetGlobalIndex(groupLocalIndex, out groupBaseIndex);
				HostCollectionController.SeparatorInfo previousInfo = controller.FindBackwardSeparator(index);
				AbstractGroup group2 = groupAnchor != null ? groupAnchor.nextGroup : subGroups;
				// A child group whose offset equals the removed position is the removed template
				// item, so its whole span goes.
				if (group2 != null && group2.baseIndex == groupLocalIndex)
				{
					// Zap a whole group if it is being removed.
					if (groupAnchor != null)
					{
						groupAnchor.nextGroup = group2.nextGroup;
					}
					else
					{
						subGroups = group2.nextGroup;
					}
					int count = group2.flatCount;
					group2.Shutdown();
					controller.Remove(index, count);
					// Passing the unlinked group still starts the shift at the sibling that
					// followed it.
					FixupGroupIndices(group2, -count);
				}
				else
				{
					controller.Remove(index, 1);
					FixupGroupIndices(groupAnchor, -1);
				}
				HostCollectionController.SeparatorInfo nextInfo = controller.FindForwardSeparator(index);
				if (previousInfo.Item != null)
				{
					previousInfo.Item.Visible = !previousInfo.IsBounding && !nextInfo.IsBounding && nextInfo.Item == null;
				}
				if (nextInfo.Item != null)
				{
					nextInfo.Item.Visible = !nextInfo.IsBounding && !previousInfo.IsBounding;
				}
			}

			/// <summary>
			/// Same pattern as for an item: rebind the predicate and update the span only on a
			/// value change.
			/// </summary>
			private void template_VisibilityChanged(object sender, EventArgs e)
			{
				bool original = visibilityPredicate.Value;
				SetVisibilityPredicate(template.Visibility);
				if (visibilityPredicate.Value != original)
				{
					UpdateVisible();
				}
			}

			private void visibilityPredicate_ValueChanged(object sender, EventArgs e)
			{
				UpdateVisible();
			}

			#endregion Template event handlers

			private class SubGroup : AbstractGroup
			{
				/// <summary>
				/// Runs inside the base-constructor call, so a null parent is rejected before the
				/// base constructor reads its controller.
				/// </summary>
				private static AbstractGroup CheckNotNull(AbstractGroup parentGroup)
				{
					if (parentGroup == null)
					{
						throw new ArgumentNullException("parentGroup");
					}
					return parentGroup;
				}

				public SubGroup(AbstractGroup parentGroup, MenuTemplate template, int localIndex)
					: base(CheckNotNull(parentGroup).controller, parentGroup, template, localIndex)
				{}
			}
		}

		/// <summary>
		/// Root group at offset 0 that serves as the ITemplateBuilder handle.
		/// </summary>
		private sealed class TopGroup : AbstractGroup, ITemplateBuilder
		{
			public TopGroup(AbstractBuilder.HostCollectionController controller, MenuTemplate template)
				: base(controller, null, template, 0)
			{}

			public void Destroy(bool cleanup)
			{
				// Read before Disconnect, because Shutdown empties the child list and leaves
				// nothing to rebuild these from.
				int baseIndex          = BaseIndex;
				int reuseCount         = FlatCount;
				Disconnect();
				if (cleanup)
				{
					controller.Remove(baseIndex, reuseCount);
				}
			}

			/// <summary>
			/// Lays out the template over the first reuseCount existing positions and then beyond
			/// them, and removes any reused positions left over. Starting from (null, true) treats
			/// the top as a menu edge.
			/// </summary>
			public void Connect(int reuseCount)
			{
				if (reuseCount < 0 || BaseIndex + reuseCount > controller.Count)
				{
					throw new ArgumentOutOfRangeException("reuseCount");
				}
				AbstractBuilder.HostCollectionController.SeparatorInfo separatorBackward = new AbstractBuilder.HostCollectionController.SeparatorInfo(null, true);
				int newIndex = Startup(BaseIndex, ref reuseCount, false, ref separatorBackward);
				controller.Remove(newIndex, reuseCount);
				// A separator still pending at the end has nothing visible after it, so it is
				// hidden.
				if (separatorBackward.Item != null)
				{
					separatorBackward.Item.Visible = false;
				}
			}

			/// <summary>
			/// Unhooks all groups, then unbinds every item in the span so no template or command
			/// events reach them; the host entries themselves stay.
			/// </summary>
			private void Disconnect()
			{
				int index      = BaseIndex;
				int lastIndex  = FlatCount + index;
				Shutdown();
				while (index < lastIndex)
				{
					this.controller[index++].TemplateItem = null;
				}
			}
		}
	}
}
