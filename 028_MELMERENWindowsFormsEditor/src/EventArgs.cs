using System;
using MELMEREN.SourceCode;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Предоставляет данные для события изменения прокрутки.
	/// </summary>
	public class TextEditorScrollChangeEventArgs : EventArgs {
		/// <summary>
		/// Both positions are fixed at construction, so handlers see the scroll change exactly as
		/// raised.
		/// </summary>
		private readonly TextCoordinates oldScroll;
		private readonly TextCoordinates newScroll;

		/// <summary>
		/// Создает новый <see cref="TextEditorScrollChangeEventArgs"/>.
		/// </summary>
		/// <param name="oldScroll">Предыдущие <see cref="TextCoordinates"/>.</param>
		/// <param name="newScroll">Текущие <see cref="TextCoordinates"/>.</param>
		public TextEditorScrollChangeEventArgs(TextCoordinates oldScroll, TextCoordinates newScroll) {
			this.oldScroll = oldScroll;
			this.newScroll = newScroll;
		}

		/// <summary>
		/// Возвращает предыдущие <see cref="TextCoordinates"/>.
		/// </summary>
		public TextCoordinates OldScroll {
			get { return oldScroll; }
		}

		/// <summary>
		/// Возвращает текущие <see cref="TextCoordinates"/>.
		/// </summary>
		public TextCoordinates NewScroll {
			get { return newScroll; }
		}
	}
	
	/// <summary>
	/// Raised for a key press the editor refuses; a handler may clear DefaultNotification to
	/// suppress the default notice.
	/// </summary>
	public class TextEditorKeyDisabledEventArgs : EventArgs {
		private bool defaultNotification;

		public TextEditorKeyDisabledEventArgs(bool defaultNotification) {
			this.defaultNotification = defaultNotification;
		}
		
		/// <summary>
		/// Writable so handlers can change the decision after construction; the initial value comes
		/// from the constructor.
		/// </summary>
		public bool DefaultNotification {
			get {
				return defaultNotification;
			}
			set {
				defaultNotification = value;
			}
		}
	}
}
