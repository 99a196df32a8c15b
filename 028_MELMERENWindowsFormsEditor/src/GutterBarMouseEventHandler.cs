namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="GutterBar"/> 上でのマウス操作または PerformClick() メソッドの呼び出しによってトリガーされる
	/// 動作を表すメソッドを表現します。
	/// </summary>
	public delegate void GutterBarMouseEventHandler(object sender, GutterBarMouseEventArgs e);
}
