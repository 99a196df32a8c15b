namespace MELMEREN.ObjectBrowser.TreeItems {
	using System;
	using MELMEREN.SourceCode.Languages;
	using CodeCompletion;
	using SourceCode.Navigator;
	using Windows.Forms;
	using Localization;

	/// <summary>
	/// Represents tree item for field.
	/// </summary>
	internal class FieldTreeItem : BaseTypeMemberTreeItem {
		private static string hintName;

		static FieldTreeItem() {
			hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Field");
		}

		/// <summary>
		/// Initializes a new instance of the <c>FieldTreeItem</c> class.
		/// </summary>
		/// <param name="resolution">Code resolution.</param>
		/// <param name="flags">Visibility flags.</param>
		public FieldTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags) : base(resolution) {
			// Visibility is computed before the cells are added, so the item starts hidden
			// whenever the Fields flag is off.
			ItemVisible = UpdateVisibilityState(flags);

			this.RefreshImage();
			this.Cells.Add(new CaptionCell());
			this.Cells.Add(new TreeCellHint(hintName));
			AddCrefCell();
		}

		/// <summary>
		/// Refreshes image.
		/// </summary>
		protected void RefreshImage() {
			// Both states use one icon because a field never has children to expand.
			CollapsedImageIndex = ExpandedImageIndex = ClassBrowserIconService.GetIcon(this.ResolutionRepresentant.Object);
		}

		/// <summary>
		/// Gets sort category.
		/// </summary>
		protected override ItemComparer.Category SortCategory {
			get {
				return ItemComparer.Category.Fields;
			}
		}

		/// <summary>
		/// Gets sort string.
		/// </summary>
		protected override string SortString {
			get {

				var resolution = this.Resolution;
				var obj = resolution.Representant.Object;
				// The caption and the sort key share this text, so fields sort by name first and
				// then by short type, e.g. "count : int".
				return obj.Name + " : " + LanguageManager.CurrentLanguage.FormatTypeShort(obj.Type);
			}
		}

		/// <summary>
		/// Updates visibility state.
		/// </summary>
		/// <param name="flags">Visibility flags.</param>
		/// <returns><b>True</b> if item is visible; otherwise <b>false</b>.</returns>
		public override bool UpdateVisibilityState(ItemVisibilityFlags flags) {
			// The Fields flag must be set and the base checks must also pass; either one failing
			// hides the item.
			return (((flags & ItemVisibilityFlags.Fields) == ItemVisibilityFlags.Fields) && base.UpdateVisibilityState(flags));
		}

		/// <summary>
		/// Caption cell.
		/// </summary>
		protected class CaptionCell : BaseCaptionCell {
			/// <summary>
			/// Gets text.
			/// </summary>
			protected override string CurrentText {
				get {
					// Reuses the sort string so the displayed text and the ordering never drift
					// apart.
					return ((FieldTreeItem)this.Item).SortString;
				}
			}
		}
	}
}
