/*
 * Shows code-completion objects as a three-column tree and filters its items through a shared
 * NavigatorTreeSettings object. When the settings' visibility flags or namespace-flattening switch
 * change, the tree walks its loaded items between BeginUpdate and EndUpdate and asks each
 * source-code item to recompute whether it is shown. Focusing an item raises Navigate with the
 * item's representant object. Navigate asks for a members view for namespaces and an overview for
 * anything else. LookUpFirstItem finds the tree item for an object by resolving its parent chain
 * first, expanding each ancestor's item on the way down.
 */
using System;

using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.ObjectBrowser.TreeItems;

namespace MELMEREN.ObjectBrowser.Controls
{
    /// <summary>
    /// Tree control to show the class/document structure.
    /// </summary>
	public class NavigatorTree : NavigatorTreeBase
    {
		/// <summary>
		/// Raised from UpdateFocusCell, and only for a focused source-code item whose resolution is
		/// non-empty and has a single classification.
		/// </summary>
		public event NavigateEventHandler Navigate;
		
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected void FireNavigateEvent(NavigateEventArgs e)
		{
			if(Navigate!=null)
				Navigate(this,e);
		}
		
		#region NavigatorTreeSettings class and innercode
		/// <summary>
		/// Holds the filter state read by the tree and by the XML info creators: which
		/// accessibility levels and member kinds are shown, and whether nested namespaces are
		/// listed flat under their full names. Each property raises its change event only when the
		/// new value differs from the stored one.
		/// </summary>
		public sealed class NavigatorTreeSettings
		{
			private ItemVisibilityFlags visibilityFlags;
			private bool flattenNamespace= true;
			
			public NavigatorTreeSettings()
			{
				// By default public and protected members of the listed kinds are shown, including
				// advanced members. Private, Internal and NeverMembers are not set, so those
				// members stay hidden until a caller adds the flags.
				visibilityFlags= ItemVisibilityFlags.Public | ItemVisibilityFlags.Protected |
					ItemVisibilityFlags.Classes | ItemVisibilityFlags.Enums |
					ItemVisibilityFlags.Delegates | ItemVisibilityFlags.Interfaces |
					ItemVisibilityFlags.Methods | ItemVisibilityFlags.Fields |
					ItemVisibilityFlags.Properties | ItemVisibilityFlags.Indexers |
					ItemVisibilityFlags.Events | ItemVisibilityFlags.Constructors |
					ItemVisibilityFlags.AdvancedMembers | ItemVisibilityFlags.Operators |
					ItemVisibilityFlags.Structs;
			}
			
			#region Public properties
			public bool FlattenNamespace
			{
				get
				{
					return flattenNamespace;
				}
				set
				{
					if(flattenNamespace!=value)
					{
						flattenNamespace= value;
						// Assigning the current value again raises nothing. A real change makes an
						// attached NavigatorTree rescan its items.
						OnFlattenNamespaceChanged(EventArgs.Empty);
					}
				}
			}

			public ItemVisibilityFlags VisibilityFlags
			{
				get
				{
					return visibilityFlags;
				}
				set
				{
					if(visibilityFlags!=value)
					{
						visibilityFlags= value;
						OnVisibilityChanged(EventArgs.Empty);
					}
				}
			}
			#endregion
			
			private void OnFlattenNamespaceChanged(EventArgs e)
			{
				if(FlattenNamespaceChanged!=null)
					FlattenNamespaceChanged(this,e);
			}
			public event EventHandler FlattenNamespaceChanged;
			
			private void OnVisibilityChanged(EventArgs e)
			{
				if(VisibilityChanged!=null)
					VisibilityChanged(this,e);
			}
			public event EventHandler VisibilityChanged;

			/// <summary>
			/// Shortcut that applies this instance's current flags to a single object.
			/// </summary>
			public bool IsVisible(ICodeCompletionObject representant)
			{
				return IsVisible(representant, this.visibilityFlags);
			}
			
			public static bool IsVisible(ICodeCompletionObjectResolution resolution, NavigatorTreeSettings settings)
			{
				if(settings==null)
					throw new ArgumentNullException("settings");
				return IsVisible(resolution,settings.visibilityFlags);
			}
			
			/// <summary>
			/// An empty resolution, or one that mixes classifications, counts as visible, so only
			/// single-kind groups are filtered. Otherwise the representant's accessibility and the
			/// group's editor-browsable state must both pass.
			/// </summary>
			public static bool IsVisible(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			{
				if(resolution==null)
					throw new ArgumentNullException("resolution");
				if(resolution.Count==0 || !resolution.IsClassificationConsistent)
					return true;
				return IsVisibleVisibility(resolution.Representant.Object, flags) &&
					IsVisibleBrowsableState(resolution,flags);
			}

			public static bool IsVisible(ICodeCompletionObject representant, NavigatorTreeSettings settings)
			{
				if(settings==null)
					throw new ArgumentNullException("settings");
				return IsVisible(representant,settings.visibilityFlags);
			}
			
			public static bool IsVisible(ICodeCompletionObject representant, ItemVisibilityFlags flags)
			{
				if(representant==null)
					throw new ArgumentNullException("resolution");
				return IsVisibleVisibility(representant, flags) &&
					IsVisibleBrowsableState(representant,flags);
			}
			
			/// <summary>
			/// Classifications that provide no visibility, and namespaces, always pass. The branch
			/// order matters: Public wins over every other bit. AccessFlagged with Protected passes
			/// if either Protected or Internal is shown. AccessFlagged alone needs Internal,
			/// Protected alone needs Protected, and no bit at all needs Private. Example: with the
			/// default flags (Public|Protected, no Internal), Additionals = AccessFlagged|Protected
			/// passes, while AccessFlagged alone is hidden.
			/// </summary>
			private static bool IsVisibleVisibility(ICodeCompletionObject representant, ItemVisibilityFlags flags)
			{
				CodeCompletionClassification classification= representant.Classification;
				if(Utility.IsVisibilityProvided(classification))
				{
					if(!Utility.IsNamespace(classification))
					{
						CodeCompletionAdditionals additionals= representant.Additionals;
						if(
							(additionals & CodeCompletionAdditionals.Public) != 0
							)
						{
							if((flags & ItemVisibilityFlags.Public)!=ItemVisibilityFlags.Public)
								return false;
						}
						else if((additionals & CodeCompletionAdditionals.AccessFlagged) != 0 )
						{
							if((additionals & CodeCompletionAdditionals.Protected)!=0)
							{
								if((flags & (ItemVisibilityFlags.Protected|ItemVisibilityFlags.Internal)) == 0)
									return false;
							}
							else if((flags & ItemVisibilityFlags.Internal) != ItemVisibilityFlags.Internal)
								return false;
						}
						else if((additionals & CodeCompletionAdditionals.Protected) != 0 )
						{
							if((flags & ItemVisibilityFlags.Protected)!=ItemVisibilityFlags.Protected)
								return false;
						}
						else
						{
							if((flags & ItemVisibilityFlags.Private)!=ItemVisibilityFlags.Private)
								return false;
						}
					}
				}
				return true;
			}

			/// <summary>
			/// When Utility reports no state, the member counts as Always and passes. An Advanced
			/// member needs AdvancedMembers and a Never member needs NeverMembers in the flags.
			/// </summary>
			private static bool IsVisibleBrowsableState(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			{
				System.ComponentModel.EditorBrowsableState editorBrowsableState;
				if(!Utility.GetEditorBrowsableState(resolution, out editorBrowsableState))
					editorBrowsableState= System.ComponentModel.EditorBrowsableState.Always;
				switch(editorBrowsableState)
				{
					case System.ComponentModel.EditorBrowsableState.Advanced:
						if((flags & ItemVisibilityFlags.AdvancedMembers)!=ItemVisibilityFlags.AdvancedMembers)
							return false;
						break;
					
					case System.ComponentModel.EditorBrowsableState.Never:
						if((flags & ItemVisibilityFlags.NeverMembers)!=ItemVisibilityFlags.NeverMembers)
							return false;
						break;
				}
				return true;
			}
			
			/// <summary>
			/// Same rule as the resolution overload, with the state read from a single object.
			/// </summary>
			private static bool IsVisibleBrowsableState(ICodeCompletionObject representant, ItemVisibilityFlags flags)
			{
				System.ComponentModel.EditorBrowsableState editorBrowsableState;
				if(!Utility.GetEditorBrowsableState(representant, out editorBrowsableState))
					editorBrowsableState= System.ComponentModel.EditorBrowsableState.Always;
				switch(editorBrowsableState)
				{
					case System.ComponentModel.EditorBrowsableState.Advanced:
						if((flags & ItemVisibilityFlags.AdvancedMembers)!=ItemVisibilityFlags.AdvancedMembers)
							return false;
						break;
					
					case System.ComponentModel.EditorBrowsableState.Never:
						if((flags & ItemVisibilityFlags.NeverMembers)!=ItemVisibilityFlags.NeverMembers)
							return false;
						break;
				}
				return true;
			}
		}
		#endregion

		/// <summary>
		/// The Settings setter moves the change handlers from this instance to any replacement.
		/// </summary>
		protected NavigatorTreeSettings _settings= new NavigatorTreeSettings();
		
		/// <summary>
		/// The three columns match the name, type and full-name headers set in
		/// OnLocalizationChanged.
		/// </summary>
		public NavigatorTree()
        {
			this.ShowLines = true;
			this.ShowExpansionMarks = true;
			this.BackColor = System.Drawing.SystemColors.Window;

			_settings.VisibilityChanged += new EventHandler(_settings_VisibilityChanged);
			_settings.FlattenNamespaceChanged += new EventHandler(_settings_FlattenNamespaceChanged);

			this.Columns.Add(new MELMEREN.Windows.Forms.TreeHeaderColumn(300));
			this.Columns.Add(new MELMEREN.Windows.Forms.TreeHeaderColumn(120));
			this.Columns.Add(new MELMEREN.Windows.Forms.TreeHeaderColumn(500));
			// Headers are filled here only if adding the columns already created the handle.
			if(IsHandleCreated)
				OnLocalizationChanged(EventArgs.Empty);
        }
		
		/// <summary>
		/// Returns null when the object or any of its ancestors has no matching item. Ancestor
		/// items are expanded along the way.
		/// </summary>
		public TreeItemSourceCode LookUpFirstItem(ICodeCompletionObject ccObject)
		{
			if(ccObject==null)
				throw new ArgumentNullException("ccObject");
			return LookUpFirstItemImpl(ccObject);
		}
		
		/// <summary>
		/// Recurses to the parentless root, which is matched against top-level items by
		/// ItemContains, then finds each child inside the item found for its parent. With
		/// flattening on, a namespace resolves to its parent's item, so every nested namespace maps
		/// to the top item. When the parent is a namespace, the parent's own item is then looked up
		/// in that top item. Example: for N1.N2.T, N2 resolves to N1's item, N2's item is found
		/// among its children, and T is found inside N2's item.
		/// </summary>
		private TreeItemSourceCode LookUpFirstItemImpl(ICodeCompletionObject ccObject)
		{
			ICodeCompletionObject ccParent= ccObject.Parent;
			if(ccParent!=null)
			{
				TreeItemSourceCode treeItemSourceCode= LookUpFirstItemImpl(ccParent);
				if(treeItemSourceCode==null)
					return null;
				if(Settings.FlattenNamespace)
				{
					if(Utility.IsNamespace(ccObject.Classification))
						return treeItemSourceCode;
					if(Utility.IsNamespace(ccParent.Classification))
					{
						treeItemSourceCode= treeItemSourceCode.FindTreeItem(ccParent);
						if(treeItemSourceCode==null)
							return null;
					}
				}
				treeItemSourceCode.Expanded= true;
				return treeItemSourceCode.FindTreeItem(ccObject);
			}
			else
			{
				foreach(Windows.Forms.TreeItem item in Items)
				{
					TreeItemSourceCode tsc= item as TreeItemSourceCode;
					if(tsc!=null && tsc.ItemContains(ccObject))
					{
						tsc.Expanded= true;
						return tsc;
					}
				}
				return null;
			}
		}
		
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);
			// Adding the first column measures the tree, which creates its handle before the other columns exist.
			if(Columns.Count<3)
				return;
			// The keys give the name, type and full-name headers for the three columns added in
			// the constructor.
			Columns[0].Text= LocalizationManager.GetString("MELMEREN.ObjectBrowser.Controls.NagivatorTree.Name");
			Columns[1].Text= LocalizationManager.GetString("MELMEREN.ObjectBrowser.Controls.NagivatorTree.Type");
			Columns[2].Text= LocalizationManager.GetString("MELMEREN.ObjectBrowser.Controls.NagivatorTree.FullName");
		}

		/// <summary>
		/// Assigning detaches the handlers from the old settings and attaches them to the new ones.
		/// The tree is not rescanned on assignment, only on later changes to the settings.
		/// </summary>
		public NavigatorTreeSettings Settings
		{
			get
			{
				return _settings;
			}
			set
			{
				if(_settings!=null)
				{
					_settings.VisibilityChanged -= new EventHandler(_settings_VisibilityChanged);
					_settings.FlattenNamespaceChanged -= new EventHandler(_settings_FlattenNamespaceChanged);
				}
				_settings= value;
				if(_settings!=null)
				{
					_settings.VisibilityChanged += new EventHandler(_settings_VisibilityChanged);
					_settings.FlattenNamespaceChanged += new EventHandler(_settings_FlattenNamespaceChanged);
				}
			}
		}
		
		private void UpdateFocusCell()
		{
			TreeItemSourceCode treeItemSourceCode= FocusedItem as TreeItemSourceCode;
			if(treeItemSourceCode!=null)
			{
				ICodeCompletionObjectResolution representant= treeItemSourceCode.Resolution;
				// An empty or mixed-classification resolution raises no Navigate event.
				if(representant.Count==0 || !representant.IsClassificationConsistent)
					return;
				ICodeCompletionObject ccObject= representant.Representant.Object;
				// Namespaces open in member view and every other kind opens in overview.
				if(Utility.IsNamespace(ccObject.Classification))
					FireNavigateEvent(new NavigateEventArgs(ccObject,DisplayModes.Members));
				else
					FireNavigateEvent(new NavigateEventArgs(ccObject,DisplayModes.Overview));
			}
		}
		
		protected override void OnFocusedItemChanged(EventArgs e)
		{
			base.OnFocusedItemChanged(e);
			UpdateFocusCell();
		}

		/// <summary>
		/// Descends only into navigator items whose children are already loaded, so unloaded
		/// branches are left untouched. Only BaseSourceCodeTreeItem instances get a recomputed
		/// ItemVisible; other items keep theirs. The return value is true if any item in this
		/// collection is visible after the pass.
		/// </summary>
		private bool Process(Windows.Forms.TreeItem.TreeItemCollection collection)
		{
			bool visible= false;
			for(int i=0;i<collection.Count;i++)
			{
				if(collection[i] is SourceCode.Navigator.NavigatorTreeItem)
				{
					if(((SourceCode.Navigator.NavigatorTreeItem)collection[i]).ItemsLoaded)
						Process(collection[i].Items);
					if(collection[i] is BaseSourceCodeTreeItem)
						collection[i].ItemVisible= ((BaseSourceCodeTreeItem)collection[i]).UpdateVisibilityState(_settings.VisibilityFlags);
				}
				if(!visible)
					visible= collection[i].ItemVisible;
			}
			return visible;
		}

		private void _settings_VisibilityChanged(object sender, System.EventArgs e)
		{
			// The whole tree is rescanned, with the item changes batched between BeginUpdate and
			// EndUpdate.
			BeginUpdate();
			Process(this.Items);
			EndUpdate();
		}

		private void _settings_FlattenNamespaceChanged(object sender, System.EventArgs e)
		{
			// A flattening change uses the same rescan. Namespace items recompute their
			// visibility, and their captions read FlattenNamespace through SortString.
			BeginUpdate();
			Process(this.Items);
			EndUpdate();
		}
    }
}
