namespace MELMEREN.Windows.Forms.Editor {

	/// <summary>
	/// 対象テキストエディタに対する検索および置換動作を定義するオペレータを表します。
	/// </summary>
	public interface IFindOperator {
		/// <summary>
		/// 検索の停止位置を無効にします。
		/// </summary>
		void CancelStopCoordinates();

		/// <summary>
		/// 一致するまで検索を行います。
		/// </summary>
		/// <param name="window">検索ウィンドウ。</param>
		/// <param name="editor">テキストエディタ。</param>
		/// <returns>操作を実行した場合は true。そうでない場合は false。</returns>
		bool FindNext(IFindWindow window, TextEditor editor);

		/// <summary>
		/// 置き換え操作が行えるかどうか判定します。
		/// </summary>
		/// <param name="window">検索ウィンドウ。</param>
		/// <param name="editor">テキストエディタ。</param>
		/// <returns>置き換え操作が行える場合は true。そうでない場合は false。</returns>
		bool ReplaceAllowed(IFindWindow window, TextEditor editor);

		/// <summary>
		/// 検索して一致した場合は置き換えます。
		/// </summary>
		/// <param name="window">検索ウィンドウ。</param>
		/// <param name="editor">テキストエディタ。</param>
		/// <returns>操作を実行した場合は true。そうでない場合は false。</returns>
		bool Replace(IFindWindow window, TextEditor editor);

		/// <summary>
		/// 一致するすべてを置き換えます。
		/// </summary>
		/// <param name="window">検索ウィンドウ。</param>
		/// <param name="editor">テキストエディタ。</param>
		/// <returns>操作を実行した場合は true。そうでない場合は false。</returns>
		bool ReplaceAll(IFindWindow window, TextEditor editor);
	}
}
