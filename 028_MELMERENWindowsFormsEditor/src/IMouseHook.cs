using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// マウスの操作に関するフックを表します。
	/// </summary>
	public interface IMouseHook : IDisposable {
		/// <summary>
		/// マウスボタンの押下時の操作に必要な処理を行います。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="mouseEvent">イベント引数。</param>
		/// <param name="alreadyProcessed">既に処理済みかどうか。</param>
		/// <returns>マウスの処理結果。</returns>
		MouseHookProcessResult MouseDown(TextEditor editor, MouseEventArgs mouseEvent, bool alreadyProcessed);

		/// <summary>
		/// マウスホイールの操作に必要な処理を行います。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="mouseEvent">イベント引数。</param>
		/// <param name="alreadyProcessed">既に処理済みかどうか。</param>
		/// <returns>マウスの処理結果。</returns>
		MouseHookProcessResult MouseWheel(TextEditor editor, MouseEventArgs mouseEvent, bool alreadyProcessed);
	}
}
