/*
 * Leaf of the navigator tree for one assembly reference. It captions itself with the reference's
 * simple assembly name plus a localized hint. Its context menu copies the full assembly name, or
 * resolves the reference to a compilation unit, adds that unit to the browser's list if absent and
 * focuses it in the navigator. Only the AssemblyName category is handled; any other category makes
 * the name properties throw InvalidOperationException.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.ObjectBrowser.Controls;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using System;
using System.Windows.Forms;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Элемент навигатора, отвечающий за внешнюю ссылку.
	/// </summary>
	internal class ReferenceTreeItem : BaseTreeItem
	{
		private readonly ICodeCompletionReference reference;
		/// <summary>
		/// Read once, in the static constructor, the first time the type is used.
		/// </summary>
		private static readonly string hintName;
		static ReferenceTreeItem()
		{
			hintName = 
				LocalizationManager.GetString(
				"MELMEREN.ObjectBrowser.TreeItems.Hints.Reference");
		}
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ReferenceTreeItem"/>.
		/// </summary>
		/// <param name="reference">
		/// Ссылка <see cref="ICodeCompletionReference"/>,
		/// отображаемая <see cref="ReferenceTreeItem"/>.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// Параметр <paramref name="reference"/> имеет значение <c>null</c>.
		/// </exception>
		public ReferenceTreeItem(ICodeCompletionReference reference)
		{
			if (reference == null)
			{
				throw new ArgumentNullException();
			}
			this.reference = reference;
			this.Cells.Add(new CaptionCell());
			this.Cells.Add(new TreeCellHint(hintName));
			// Both indexes are equal, so the icon never changes with Expanded.
			CollapsedImageIndex = ExpandedImageIndex 
				= ClassBrowserIconService.ReferenceIndex;
		}
		#region Properties
		public override ContextMenu CreateContextMenu
		{
			get
			{
				ContextMenu contextMenu = new ContextMenu();
				contextMenu.MenuItems.Add(
					LocalizationManager.GetString(
					"MELMEREN.ObjectBrowser.TreeItems.ReferenceTreeItem.Copy"),
					new EventHandler(OnCopy));
				contextMenu.MenuItems.Add("-");
				contextMenu.MenuItems.Add(
					LocalizationManager.GetString(
					"MELMEREN.ObjectBrowser.TreeItems.ReferenceTreeItem.GoToAssembly"),
					new EventHandler(OnGoToAssembly));
				MenuExtender menuExtender = new MenuExtender();
				IMenuIconService iconService = (IMenuIconService)XServiceManager.Services[
					typeof(IMenuIconService)];
				menuExtender.ImageList = iconService.Icons.ImageList;
				// Index 0 is Copy, 1 the separator, 2 Go to assembly; these indexes follow the Add
				// order above, so reordering the items changes which entries get enabled and the
				// copy icon.
				menuExtender.SetExtEnable(contextMenu.MenuItems[0], true);
				menuExtender.SetExtEnable(contextMenu.MenuItems[2], true);
				menuExtender.SetImageIndex(contextMenu.MenuItems[0], 
					iconService.Icons.GetImageIndex("Edit.Copy"));
				// Runs after every item is added so mnemonics are assigned across the finished
				// menu.
				MnemonicGenerator.GenerateMnemonic(contextMenu);
				return contextMenu;
			}
		}

		protected override string ItemFullName
		{
			get
			{
				switch (reference.Category)
				{
					case CodeCompletionReferenceCategory.AssemblyName:
						// The full name, not the simple name used for sorting, is what the Copy
						// command places on the clipboard.
						return reference.AssemblyName.FullName;
					default:
						throw new InvalidOperationException();
				}
			}
		}
		#endregion
		
		#region Procedures
		private void OnCopy(object sender, EventArgs e)
		{
			try
			{
				Clipboard.SetDataObject(this.ItemFullName);
			}
			catch(Exception ex)
			{
				HandledExceptionForm.ShowHandledException(ex);
			}
		}

		private void OnGoToAssembly(object sender, EventArgs e)
		{
			// The tree's parent must be a NavigatorControl, otherwise the cast throws
			// InvalidCastException.
			ObjectBrowserForm autoTree = ((NavigatorControl)
				TreeControl.Parent).ObjectBrowser;
			ICodeCompletionObject compilationUnit;
			// Resolving, checking and adding happen under one lock on the shared list, so other
			// code locking the same list cannot interleave between Contains and Add.
			lock (autoTree.CompilationUnits)
			{
				compilationUnit = autoTree.CompilationUnitProvider.Provide(
					this.reference);
				// A reference the provider cannot resolve leaves the tree untouched.
				if (compilationUnit == null)
				{
					return;
				}
				// The Contains check keeps a compilation unit from being listed twice.
				if (!autoTree.CompilationUnits.Contains(compilationUnit))
				{
					autoTree.CompilationUnits.Add(compilationUnit);
				}
				autoTree.NavigatorControl.FocusItem(compilationUnit, false);
			}
		}
		#endregion

		public ICodeCompletionReference Reference
		{
			get { return reference; }
		}

		/// <summary>
		/// References have no children, so the item is never expandable.
		/// </summary>
		public override bool HasChildren
		{
			get { return false; }
		}

		#region sorting
		protected override string SortString
		{
			get 
			{
				switch (reference.Category)
				{
					case CodeCompletionReferenceCategory.AssemblyName:
						// This simple name is both the sort key and, through CaptionCell, the
						// visible caption.
						return reference.AssemblyName.Name;
					default:
						throw new InvalidOperationException();
				}
			}
		}

		protected override NavigatorTreeItem.ItemComparer.Category SortCategory
		{
			get 
			{ return ItemComparer.Category.Reference; }
		}
		#endregion

		#region class CaptionCell
		/// <summary>
		/// Представляет ячейку заголовков с изменяемым текстом
		/// <see cref="NavigatorTreeItem"/> в браузере объектов.
		/// </summary>
		protected class CaptionCell : TreeCellCaption
		{
			#region Properties
			/// <summary>
			/// Переопределяем как текст эскиза.
			/// </summary>
			protected override string CurrentText
			{
				get 
				{ 
					// The caption reuses SortString, so it shows the simple assembly name and
					// throws for the same unsupported categories.
					return ((ReferenceTreeItem)Item).SortString;
				}
			}

			#endregion
		}
		#endregion
	}
}
