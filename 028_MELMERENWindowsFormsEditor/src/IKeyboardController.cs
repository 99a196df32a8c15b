using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// キーボードの操作に関するコントローラを表します。
	/// </summary>
	public interface IKeyboardController : IDisposable {
		/// <summary>
		/// 指定されたキーデータを待期しているかどうかを判定します。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="keyData">キーデータ。</param>
		/// <returns>キーを待期している場合は true。そうでない場合は false。</returns>
		bool IsAwaited(TextEditor editor, Keys keyData);

		/// <summary>
		/// 指定された入力された文字を待期しているかどうかを判定します。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="charCode">入力される文字。</param>
		/// <param name="modifierKeys">装飾キー。</param>
		/// <returns>入力された文字を待期している場合は true。そうでない場合は false。</returns>
		bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys);

		/// <summary>
		/// キーが押される操作に必要な処理を行います。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="keyData">キーデータ。</param>
		/// <param name="alreadyProcessed">既に処理済みかどうか。</param>
		/// <returns>キーボードの処理結果。</returns>
		KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed);

		/// <summary>
		/// キーが離される操作に必要な処理を行います。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="keyData">キーデータ。</param>
		/// <param name="alreadyProcessed">既に処理済みかどうか。</param>
		/// <returns>キーボードの処理結果。</returns>
		KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed);

		/// <summary>
		/// 文字入力の操作に必要な処理を行います。
		/// </summary>
		/// <param name="editor">テキストエディタ。</param>
		/// <param name="charCode">入力された文字。</param>
		/// <param name="modifierKeys">装飾キー。</param>
		/// <param name="alreadyProcessed">既に処理済みかどうか。</param>
		/// <returns>キーボードの処理結果。</returns>
		KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed);
	}
}
