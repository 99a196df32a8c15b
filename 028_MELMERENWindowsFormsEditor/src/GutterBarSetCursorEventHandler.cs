namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="GutterBar"/> 上にマウスが移動したとき、GutterBar.SetCursor イベントを処理しているオブジェクトに通知する。
	/// </summary>
	public delegate void GutterBarSetCursorEventHandler(object sender, GutterBarSetCursorEventArgs e);
}
