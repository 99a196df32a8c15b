/*
 * Builds a navigator tree node for an operator member. The node is visible only when the Operators
 * flag is set and the base visibility check also passes. It sorts in the operator category under
 * the fixed key "operator" and carries an icon, a localized hint and a cref cell. Its caption cell
 * renders ordinary operators as "operator + (params) : type" and conversions as "operator
 * implicit" or "operator explicit" with the same parameter and type parts.
 */
using System;

using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Navigator;

namespace MELMEREN.ObjectBrowser.TreeItems {
	internal class OperatorTreeItem : BaseTypeMemberTreeItem {
		private static readonly string hintName;

		static OperatorTreeItem() {
			// The static constructor looks up the hint text once, and every instance shares it.
			hintName = LocalizationManager.GetString("MELMEREN.ObjectBrowser.TreeItems.Hints.Operator");
		}

		public OperatorTreeItem(ICodeCompletionObjectResolution resolution, ItemVisibilityFlags flags)
			: base(resolution) {
			this.ItemVisible = this.UpdateVisibilityState(flags);

			this.Cells.Add(new CaptionCell());
			this.CollapsedImageIndex = this.ExpandedImageIndex = NavigatorTreeItem.ClassBrowserIconService.GetIcon(this.ResolutionRepresentant.Object);
			this.Cells.Add(new SourceCode.Navigator.TreeCellHint(hintName));
			base.AddCrefCell();
		}

		/// <summary>
		/// Checks the item visibility state and updates it.
		/// </summary>
		/// <returns>A value determining the new visibility state.</returns>
		public override bool UpdateVisibilityState(ItemVisibilityFlags flags) {
			// Because && short-circuits, the base check runs only when the Operators bit is
			// present.
			return ((flags & ItemVisibilityFlags.Operators) == ItemVisibilityFlags.Operators)
				&& base.UpdateVisibilityState(flags);
		}

		protected override NavigatorTreeItem.ItemComparer.Category SortCategory {
			get { return NavigatorTreeItem.ItemComparer.Category.Operator; }
		}

		protected override string SortString {
			get { return "operator"; }
		}

		protected class CaptionCell : BaseSourceCodeTreeItem.BaseCaptionCell {
			static CaptionCell() {
			}

			protected override string CurrentText {
				get {
					ICodeCompletionObject op = ((OperatorTreeItem)this.Item).ResolutionRepresentant.Object;

					switch (op.Classification) {
						case CodeCompletionClassification.Operator: {
								OperatorSymbol opSym;
								// If the name cannot be mapped to a symbol, the caption shows
								// "???" in its place.
								string operatorName = SourceCode.ReflectedData.SymbolOperator.GetOperator(op.Name, out opSym) ?
									LanguageManager.CurrentLanguage.CreateFormatter().FormatOperatorSymbol(opSym) : "???";

								return string.Format(System.Globalization.CultureInfo.InvariantCulture, "operator {0} ({1}) : {2}",
									operatorName,
									LanguageManager.CurrentLanguage.CreateFormatter().FormatFormalParameterList(op.FormalParameters, false, false, true),
									LanguageManager.CurrentLanguage.FormatTypeShort(op.Type));
							}

						case CodeCompletionClassification.ConversionOperator:
							// Any name other than op_Implicit, for example op_Explicit, is
							// labelled explicit.
							string op_sym = (op.Name == "op_Implicit") ?
							   "implicit" : "explicit";

							return string.Format(System.Globalization.CultureInfo.InvariantCulture, "operator {0} ({1}) : {2}", op_sym,
								LanguageManager.CurrentLanguage.CreateFormatter().FormatFormalParameterList(op.FormalParameters, false, false, true),
								LanguageManager.CurrentLanguage.FormatTypeShort(op.Type));
					}

					// Any other classification throws, so this cell must only wrap operator or
					// conversion operator objects.
					throw new InvalidOperationException();
				}
			}
		}
	}
}
