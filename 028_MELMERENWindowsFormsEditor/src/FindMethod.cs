namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// 検索方法を定義します。
	/// </summary>
	public enum FindMethod {
		/// <summary>
		/// テキストそのものを検索します。
		/// </summary>
		Exact,

		/// <summary>
		/// 正規表現で検索します。
		/// </summary>
		RegularExpressions,

		/// <summary>
		/// ワイルドカードで検索します。
		/// </summary>
		Wildcards,
	}
}
