namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// 対象テキストエディタに対して検索および置換動作を定義するコントローラを表します。
	/// </summary>
	public interface IFindController {
		/// <summary>
		/// 置き換え可能かどうかを取得します。
		/// </summary>
		bool ReplaceAllowed { get; }

		/// <summary>
		/// 検索ウィンドウを表示して検索を行います。
		/// </summary>
		void Find();

		/// <summary>
		/// 検索ウィンドウを表示して検索と置き換えを行います。
		/// </summary>
		void Replace();

		/// <summary>
		/// 次に一致するまで検索を行います。
		/// </summary>
		void FindNext();
	}
}
