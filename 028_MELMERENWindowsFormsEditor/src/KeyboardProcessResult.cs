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
		/// <summary>
		/// The key was consumed: no further keyboard controller is asked about it.
		/// </summary>
		Dump = 3,
		/// <summary>
		/// Older name of <see cref="NoAction"/>: the key goes on to the next controller.
		/// </summary>
		ContinueChain = NoAction,
		/// <summary>
		/// Older name of <see cref="NoAction"/>: the key means nothing special to this controller.
		/// </summary>
		NotSpecial = NoAction,
	}
}
