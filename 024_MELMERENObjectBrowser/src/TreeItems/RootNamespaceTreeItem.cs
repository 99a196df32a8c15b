/*
 * Root node of the object browser tree for one compilation unit, either a reflected assembly or a
 * project's root namespace. Its caption, sort key and full name all come from GetICodeObjectName,
 * which returns the assembly name or the safe project name. When its children load, it adds a
 * references node and, depending on the tree's FlattenNamespace setting, the nested namespace
 * hierarchy, before the base type adds its own items. Its context menu adds a Remove entry that
 * takes the compilation unit out of the owning browser form.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Utilities;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.ReflectedData;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;
using RootNamespace = MELMEREN.SourceCode.ReflectedData.RootNamespace;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	internal class RootNamespaceTreeItem : GeneralNamespaceTreeItem
	{
		private static readonly string hintNameAssembly;
		private static readonly string hintNameNs;

		/// <summary>
		/// Reflected roots give the assembly's full or short name. Project roots give the safe form
		/// of the owning project's full name or name. Any other underlying type throws.
		/// </summary>
		private static string GetICodeObjectName(ICodeCompletionObjectResolution resolution, bool fullName)
		{
			ICodeCompletionObject codeObject = resolution.Representant.Object;
			object unObject = codeObject.UnderlyingObject;
			if (unObject is RootNamespace)
			{
				RootNamespace rns = (RootNamespace)unObject;
				return fullName ? rns.Assembly.FullName.Value : rns.Assembly.Name.Value;
			}
			if (unObject is SourceCode.UserData.RootNamespace)
			{
				SourceCode.UserData.RootNamespace rns = (SourceCode.UserData.RootNamespace)unObject;
				return fullName ?
					FileNameUtility.GetSafeProjectName(((ProjectItem)rns.Owner).Project.FullName) :
					FileNameUtility.GetSafeProjectName(((ProjectItem)rns.Owner).Project.Name);
			}
			throw new InvalidOperationException("Unknown IRootNamespace type - " + unObject.GetType().FullName);
		}

		static RootNamespaceTreeItem()
		{
			hintNameAssembly = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Assembly");
			hintNameNs = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Namespace");
		}

		public RootNamespaceTreeItem(ICodeCompletionObjectResolution resolution)
			: base(resolution)
		{
			// Exactly one resolved object with a consistent classification is required; anything
			// else throws ArgumentException.
			if ((resolution.Count != 1) || !resolution.IsClassificationConsistent)
				throw new ArgumentException(string.Empty, "resolution");

			Cells.Add(new CaptionCell());

			ICodeCompletionObject codeObject = resolution.Representant.Object;
			CollapsedImageIndex = ExpandedImageIndex =
				NavigatorTreeItem.ClassBrowserIconService.GetIcon(codeObject);

			// Reflected roots are hinted as assemblies, project roots as namespaces.
			if (codeObject.UnderlyingObject is RootNamespace)
				Cells.Add(new TreeCellHint(hintNameAssembly));
			else
				Cells.Add(new TreeCellHint(hintNameNs));
			AddCrefCell();
		} /// RootNamespaceTreeItem

		private void RecursiveInsertNamespaces(ICodeCompletionObjectResolution resolution)
		{
			// Recursion stops at an empty resolution, an inconsistent classification or a
			// non-namespace object.
			if ((resolution.Count > 0) && resolution.IsClassificationConsistent &&
				Utility.IsNamespace(resolution.Representant.Object.Classification))
			{
				DefaultCodeCompletionResolution tmpResolution = new DefaultCodeCompletionResolution();
				NamespaceCollectResult ns = new NamespaceCollectResult(tmpResolution);
				// Namespaces listed by the container of every object in the resolution go into one
				// temporary resolution before any child nodes are created.
				foreach (ObjectResolutionItem kvp in resolution)
				{
					ICodeCompletionContainer cntr = kvp.Object.Container;
					cntr.ListNamespaces(null, ns);
				}

				NamespaceTreeItem nsti;
				foreach (ICodeCompletionNameResolution it in tmpResolution)
				{
					foreach (ICodeCompletionObjectResolution or in it)
					{
						Controls.NavigatorTree nTree = TreeControl;
						nsti = new NamespaceTreeItem(or);
						// Each namespace node is added, its visibility is set from the tree's
						// flags, and then the method recurses into it, so tree depth follows
						// namespace nesting.
						Items.Add(nsti);
						nsti.ItemVisible = nsti.UpdateVisibilityState(nTree.Settings.VisibilityFlags);
						RecursiveInsertNamespaces(or);
					}
				}
			}
		} /// RecursiveInsertNamespaces

		protected override void LoadItemsAtOnce()
		{
			ICodeCompletionObject cco = CompilationUnit;
			object unObject = cco.UnderlyingObject;
			// Project roots always get a references node; assembly roots get one only when they
			// have at least one reference.
			if (!(unObject is RootNamespace) || (cco.References.Count > 0))
				Items.Add(new ReferencesTreeItem(cco));

			// Traced through: RecursiveInsertNamespaces runs when TreeControl is null or when
			// Settings.FlattenNamespace is true.
			bool flattenNamespace = (TreeControl != null) && 
				!TreeControl.Settings.FlattenNamespace;

			if (!flattenNamespace)
				RecursiveInsertNamespaces(Resolution);

			base.LoadItemsAtOnce ();
		} /// LoadItemsAtOnce

		public ICodeCompletionObject CompilationUnit
		{
			get
			{
				ICodeCompletionObjectResolution resolution = Resolution;
				// Valid only for a single-object resolution whose classification equals the
				// default value; otherwise it throws, and so do LoadItemsAtOnce and OnRemove,
				// which read it.
				if (resolution.Count == 1)
				{
					ICodeCompletionObject cco = resolution.Representant.Object;
					if (cco.Classification == default(CodeCompletionClassification))
						return cco;
				}
				throw new InvalidOperationException();
			} /// get
		} /// ICompilationUnit

		protected override string SortString
		{
			get	
			{
				// With the FlattenNamespace setting on, nodes sort by full name; otherwise they
				// sort by short name.
				if ((TreeControl != null) && TreeControl.Settings.FlattenNamespace)
					return GetICodeObjectName(Resolution, true);

				return GetICodeObjectName(Resolution, false);
			} /// get
		} /// SortString

		protected override string ItemFullName
		{
			get { return GetICodeObjectName(Resolution, true); } /// get
		} /// ItemFullName

		public override ContextMenu CreateContextMenu
		{
			get
			{
				// Builds a new menu on each read, appending a separator and a Remove item to the
				// base menu.
				ContextMenu output = base.CreateContextMenu;

				output.MenuItems.Add("-");
				output.MenuItems.Add(LocalizationManager.GetString(
					"MELMEREN.ObjectBrowser.TreeItems.RootNamespaceTreeItem.Remove"),
					new EventHandler (OnRemove));

				MenuExtender ext = new MenuExtender();
				IMenuIconService icons = (IMenuIconService)XServiceManager.Services[typeof (IMenuIconService)];
				ext.ImageList = icons.Icons.ImageList;
				// The Remove item was just appended, so it is at index Count - 1 and receives the
				// "Edit.Remove" icon.
				MenuItem item = output.MenuItems[output.MenuItems.Count - 1];
				ext.SetImageIndex(item, icons.Icons.GetImageIndex("Edit.Remove"));
				ext.SetExtEnable(item, true);

				return output;
			} /// get
		} /// CreateContextMenu

		private void OnRemove(object sender, EventArgs e)
		{
			// Assumes the tree is hosted directly in a NavigatorControl; any other parent makes
			// the cast throw.
			ObjectBrowserForm form = ((MELMEREN.ObjectBrowser.Controls.NavigatorControl)TreeControl.Parent).ObjectBrowser;
			form.CompilationUnits.Remove(CompilationUnit);
		} /// OnRemove

		protected class CaptionCell : BaseCaptionCell
		{
			protected override string CurrentText
			{
				get
				{
					// The caption always uses the short name, whatever the sort key uses.
					return GetICodeObjectName(((RootNamespaceTreeItem)Item).Resolution, false);
				} /// get
			} /// CurrentText
		} /// CaptionCell

		/// <summary>
		/// Result sink handed to ListNamespaces that forwards objects into the temporary
		/// resolution.
		/// </summary>
		private class NamespaceCollectResult : ICodeCompletionResult, 
			DefaultCodeCompletionResolution.IAddController
		{
			private readonly DefaultCodeCompletionResolution resolution;
			
			public NamespaceCollectResult (DefaultCodeCompletionResolution resolution)
			{
				this.resolution = resolution;
			} /// ctor

			public void Add (ICodeCompletionObject ccObject)
			{
				// Objects flagged MemberOfClass are skipped, so only namespaces that are not class
				// members become nodes.
				if ((ccObject.Additionals & CodeCompletionAdditionals.MemberOfClass) != 0)
					return;
				resolution.Add (ccObject, this);
			} /// Add

			object DefaultCodeCompletionResolution.IAddController.CreationKey
			{
				get{return null;} /// get
			} /// MELMEREN.CodeCompletion.DefaultCodeCompletionResolution.IAddController.CreationKey

			/// <summary>
			/// Accepts every object and gives it an empty type substitution map.
			/// </summary>
			bool DefaultCodeCompletionResolution.IAddController.AddControl (
				ICodeCompletionObject ccObject, DefaultCodeCompletionNameResolution resolution, 
				out TypeSubstitutionMap map)
			{
				map = TypeSubstitutionMap.EmptyMap;

				return true;
			} /// MELMEREN.CodeCompletion.DefaultCodeCompletionResolution.IAddController.AddControl
		} /// NamespaceCollectResult	
	} /// RootNamespaceTreeItem
} /// MELMEREN.ObjectBrowser.TreeItems
