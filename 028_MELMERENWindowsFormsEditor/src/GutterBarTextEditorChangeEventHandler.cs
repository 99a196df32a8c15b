namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// <see cref="GutterBar.TextEditor"/> プロパティの値が変更されそうになったいき、
	/// または変更されたとき、<see cref="GutterBar.TextEditorChanging"/> イベントおよび
	/// <see cref="GutterBar.TextEditorChanged"/> イベントを処理しているオブジェクトに
	/// 通知する。
	/// </summary>
	public delegate void GutterBarTextEditorChangeEventHandler(object sender, GutterBarTextEditorChangeEventArgs e);
}
