namespace MELMEREN.Windows.Forms.Editor {

	/// <summary>
	/// 検索および置き換え操作を行う対象のテキストエディタ、検索のオペレータ、検索ウィンドウのインターフェイスを定義します。
	/// </summary>
	public interface IFindWindow {
		/// <summary>
		/// 対象となっているテキストエディタを取得または設定します。
		/// </summary>
		TextEditor Editor { get; set; }

		/// <summary>
		/// 検索オペレータを取得します。
		/// </summary>
		IFindOperator FindOperator { get; }

		/// <summary>
		/// 置き換えモードかどうかを取得または設定します。
		/// </summary>
		bool ReplaceMode { get; set; }

		/// <summary>
		/// 検索ウィンドウが可視状態かどうかを取得します。
		/// </summary>
		bool Visible { get; }

		/// <summary>
		/// 検索ウィンドウがフォーカスを取得しているかどうかを取得します。
		/// </summary>
		bool Focused { get; }

		/// <summary>
		/// 検索ウィンドウにフォーカスを移動します。
		/// </summary>
		/// <returns>フォーカスの移動に成功した場合は true。そうでない場合は false。</returns>
		bool Focus();

		/// <summary>
		/// 検索ウィンドウの既定のコントローラにフォーカスを移動します。
		/// </summary>
		void FocusDefaultControl();

		/// <summary>
		/// 検索の文字列を取得または設定します。
		/// </summary>
		string FindWhat { get; set; }

		/// <summary>
		/// 置き換えの文字列を取得または設定します。
		/// </summary>
		string ReplaceWith { get; set; }

		/// <summary>
		/// 大文字と小文字を区別するかどうかを取得または設定します。
		/// </summary>
		bool MatchCase { get; set; }

		/// <summary>
		/// 単語単位で検索するかどうかを取得または設定します。
		/// </summary>
		bool MatchWholeWord { get; set; }

		/// <summary>
		/// 前方に検索するかどうかを取得または設定します。
		/// </summary>
		bool SearchUp { get; set; }

		/// <summary>
		/// 使用する検索方法を取得または設定します。
		/// </summary>
		FindMethod Method { get; set; }
	}

}
