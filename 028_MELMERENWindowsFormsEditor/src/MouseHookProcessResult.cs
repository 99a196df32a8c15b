namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// マウスの処理の結果を定義します。
	/// </summary>
	public enum MouseHookProcessResult : int {
		/// <summary>
		/// 何もしない。
		/// </summary>
		NoAction = 0,

		/// <summary>
		/// 処理した。
		/// </summary>
		Processed = 1,
	}
}
