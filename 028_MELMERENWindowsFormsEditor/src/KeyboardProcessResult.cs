namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// キーボードの処理の結果を定義します。
	/// </summary>
	public enum KeyboardProcessResult : int {
		/// <summary>
		/// 何もしない。
		/// </summary>
		NoAction = 0,

		/// <summary>
		/// 処理した。
		/// </summary>
		Processed = 1,

		/// <summary>
		/// 処理は無効にされている。
		/// </summary>
		Disabled = 2,
	}
}
