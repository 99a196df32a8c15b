using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms.Editor {
	/// <summary>
	/// Предоставляет каретку для элементов управления Windows Forms.
	/// </summary>
	public sealed class Win32Caret {
		readonly Control control;
		InternalFlags flags;
		Point position = Point.Empty;
		Size size = Size.Empty;

		/// <summary>
		/// Создает новый <see cref="Win32Caret"/>.
		/// </summary>
		/// <param name="control">Элемент управления, для которого будеть отображаться каретка.</param>
		public Win32Caret(Control control) {
			if (control == null) {
				throw new ArgumentNullException("control");
			}

			this.control = control;
			this.control.GotFocus += new EventHandler(control_GotFocus);
			this.control.LostFocus += new EventHandler(control_LostFocus);
			// Handle destruction is treated like focus loss, so the system caret is released
			// before its window goes away.
			this.control.HandleDestroyed += new EventHandler(control_LostFocus);
		}
		
		/// <summary>
		/// Возвращает или устанавливает значение, определяющее, видима ли каретка пользователю.
		/// </summary>
		public bool Visible {
			get {
				return (flags & InternalFlags.Visible) != 0;
			}
			set {
				if (value != ((flags & InternalFlags.Visible) != 0)) {
					if (value) {
						flags |= InternalFlags.Visible;

						if ((flags & InternalFlags.Active) != 0) {
							ShowCaret();
						}
					} else {
						flags &= ~InternalFlags.Visible;

						if ((flags & InternalFlags.Active) != 0) {
							HideCaret();
						}
					}
				}
			}
		}

		/// <summary>
		/// Возвращает или устанавливает координаты каретки.
		/// </summary>
		public Point Position {
			get {
				return position;
			}
			set {
				if (position != value) {
					position = value;

					// The system caret is only moved while this control owns it; otherwise the
					// stored position is applied by Create.
					if ((flags & InternalFlags.Active) != 0) {
						Move();
					}
				}
			}
		}

		/// <summary>
		/// Возвращает или устанавливает размер <see cref="Win32Caret"/>.
		/// </summary>
		public Size Size {
			get {
				return size;
			}
			set {
				if (size != value) {
					size = value;

					if ((flags & InternalFlags.Active) != 0) {
						// A system caret cannot be resized, so it is destroyed and created again
						// with the new size.
						Destroy();
						Create();
					}
				}
			}
		}

		/// <summary>
		/// Устанавливает положение и видимость каретки.
		/// </summary>
		/// <param name="position">Координаты каретки.</param>
		/// <param name="visible">
		/// Значение <b>true</b> для видимости каретки пользотелю; 
		/// в противном случае <b>false</b>.
		/// </param>
		public void Set(Point position, bool visible) {
			// Order avoids a visible jump: when showing, visibility is set first, and when hiding,
			// the caret is moved while still shown and hidden last.
			if (visible) {
				Visible = visible;
				Position = position;
			} else {
				Position = position;
				Visible = visible;
			}
		}

		void control_GotFocus(object sender, EventArgs e) {
			// Create is skipped when the caret is already active, so repeated focus events make no
			// second caret.
			if ((flags & InternalFlags.Active) == 0) {
				Create();
			}
		}

		void control_LostFocus(object sender, EventArgs e) {
			if ((flags & InternalFlags.Active) != 0) {
				Destroy();
			}
		}

		void Create() {
			if (!control.IsDisposed && control.IsHandleCreated) {
				HandleRef windowHandle = new HandleRef(control, control.Handle);

				// Active is set only when creation succeeds, so a failed call leaves Visible,
				// Position and Size changes purely stored.
				if (NativeMethods.CreateCaret(windowHandle, IntPtr.Zero, size.Width, size.Height)) {
					flags |= InternalFlags.Active;
					Move();

					if ((flags & InternalFlags.Visible) != 0) {
						NativeMethods.ShowCaret(windowHandle);
					}
				}
			}
		}

		void Destroy() {
			// Active is cleared before the native call, so later setters stop touching the system
			// caret even if DestroyCaret fails.
			flags &= ~InternalFlags.Active;
			NativeMethods.DestroyCaret();
		}
			
		void ShowCaret() {
			if (!control.IsDisposed && control.IsHandleCreated) {
				NativeMethods.ShowCaret(new HandleRef(control, control.Handle));
			}
		}

		void HideCaret() {
			if (!control.IsDisposed && control.IsHandleCreated) {
				NativeMethods.HideCaret(new HandleRef(control, control.Handle));
			}
		}

		void Move() {
			NativeMethods.SetCaretPos(position.X, position.Y);
		}

		[Flags]
		private enum InternalFlags {
			None   = 0x0000,
			Active = 0x0001,
			Visible = 0x0002
		}
	}
}
