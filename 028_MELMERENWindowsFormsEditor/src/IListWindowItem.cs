using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="ListWindow" /> の項目を定義します。
	/// </summary>
	public interface IListWindowItem {
		/// <summary>
		/// テキストを取得します。
		/// </summary>
		string Text { get; }

		/// <summary>
		/// 説明を取得します。
		/// </summary>
		string Description { get; }

		/// <summary>
		/// 項目の描画領域のサイズを取得します。
		/// </summary>
		void Measure(ListWindow window, ListBoxMeasureItemEventArgs e);

		/// <summary>
		/// 項目を描画します。
		/// </summary>
		/// <param name="window">引数情報を表示する <see cref="ListWindow" />。</param>
		/// <param name="e"><see cref="ListWindow.DrawItem" /> イベント データ。</param>
		void Draw(ListWindow window, ListBoxDrawItemEventArgs e);
	}
}
