using System;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.SourceCode.Navigator;
using MELMEREN.Windows.Forms;

namespace MELMEREN.ObjectBrowser.TreeItems
{
	/// <summary>
	/// Элемент дерева навигатора, отвечающий за отображение ссылок
	/// на сборки.
	/// </summary>
	internal class ReferencesTreeItem : BaseTreeItem
	{
		private readonly ICodeCompletionObject compilationUnit;
		private static readonly string hintName;
		static ReferencesTreeItem()
		{
			// The hint is read once per type, so a later localization change does not update it.
			hintName = 
				LocalizationManager.GetString(
				"MELMEREN.ObjectBrowser.TreeItems.Hints.References");
		}
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ReferencesTreeItem"/>.
		/// </summary>
		/// <param name="compilationUnit">
		/// CC-объект единицы компиляции отображаемых ссылок
		/// <see cref="ICodeCompletionReference"/>.
		/// </param>
		public ReferencesTreeItem(ICodeCompletionObject compilationUnit)
		{
			this.compilationUnit = compilationUnit;
			this.Cells.Add(new CaptionCell());
			// The hint cell gets a lower-cased copy, while the caption keeps the original casing.
			this.Cells.Add(new TreeCellHint(hintName.ToLower()));
			CollapsedImageIndex = ExpandedImageIndex 
				= ClassBrowserIconService.ReferencesIndex;
		}

		public override bool HasChildren
		{
			// Expandability depends only on the reference count. Items are created in
			// LoadItemsAtOnce without any checks.
			get 
			{ return this.compilationUnit.References.Count > 0; }
		}

		#region sorting
		protected override NavigatorTreeItem.ItemComparer.Category SortCategory
		{
			get 
			{ return ItemComparer.Category.References; }
		}

		/// <summary>
		/// The empty sort string leaves ordering to the References category.
		/// </summary>
		protected override string SortString
		{
			get 
			{ return string.Empty; }
		}
		#endregion

		protected override void LoadItemsAtOnce()
		{
			base.LoadItemsAtOnce();
			foreach(ICodeCompletionReference reference in this.compilationUnit.References)
			{
				// Each reference becomes a ReferenceTreeItem, whose constructor rejects a null
				// reference.
				this.Items.Add(new ReferenceTreeItem(reference));
			}
		}
		// ReferencesTreeItem.CaptionCell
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
				get { return hintName; }
			}
			#endregion
		}
	}
}
