using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.Tools
{
	/// <summary>
	/// Tells listeners that the content of the clipboard has changed.
	/// </summary>
	/// <remarks>
	/// Changes made through <see cref="MELMEREN.Windows.Forms.ClipboardUtility"/> are reported
	/// directly; on Windows a clipboard format listener window also reports the changes made by
	/// other applications. Listeners are called on the thread that made the change or, for other
	/// applications' changes, on the thread that added the first listener.
	/// </remarks>
	public sealed class ClipboardChangeNotifier
	{
		/// <summary>
		/// The one notifier of the application.
		/// </summary>
		public static readonly ClipboardChangeNotifier Instance = new ClipboardChangeNotifier();

		readonly List<Action> listeners = new List<Action>();
		ListenerWindow window;

		ClipboardChangeNotifier() {}

		/// <summary>
		/// Adds a listener called after every clipboard change. The notifier keeps it alive until
		/// <see cref="RemoveChangeListener"/> is called.
		/// </summary>
		public void AddChangeListener(Action listener)
		{
			if (listener == null) throw new ArgumentNullException("listener");

			lock (listeners)
			{
				listeners.Add(listener);
				if (window == null && Environment.OSVersion.Platform == PlatformID.Win32NT)
				{
					window = ListenerWindow.TryCreate(this);
				}
			}
		}

		/// <summary>
		/// Removes a listener added by <see cref="AddChangeListener"/>.
		/// </summary>
		public void RemoveChangeListener(Action listener)
		{
			lock (listeners)
			{
				listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Calls every listener.
		/// </summary>
		internal void NotifyChange()
		{
			Action[] current;
			lock (listeners)
			{
				current = listeners.ToArray();
			}
			foreach (Action listener in current)
			{
				listener();
			}
		}

		/// <summary>
		/// A message-only window registered as a clipboard format listener.
		/// </summary>
		sealed class ListenerWindow : NativeWindow
		{
			const int WM_CLIPBOARDUPDATE = 0x031D;
			static readonly IntPtr HWND_MESSAGE = new IntPtr(-3);

			readonly ClipboardChangeNotifier owner;

			ListenerWindow(ClipboardChangeNotifier owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Returns null where the system has no clipboard format listeners.
			/// </summary>
			public static ListenerWindow TryCreate(ClipboardChangeNotifier owner)
			{
				ListenerWindow window = new ListenerWindow(owner);
				try
				{
					CreateParams cp = new CreateParams();
					cp.Parent = HWND_MESSAGE;
					window.CreateHandle(cp);
					if (AddClipboardFormatListener(window.Handle)) return window;
				}
				catch (EntryPointNotFoundException) {}
				catch (DllNotFoundException) {}
				window.DestroyHandle();
				return null;
			}

			protected override void WndProc(ref Message m)
			{
				if (m.Msg == WM_CLIPBOARDUPDATE)
				{
					owner.NotifyChange();
				}
				base.WndProc(ref m);
			}

			[DllImport("user32.dll", SetLastError = true)]
			static extern bool AddClipboardFormatListener(IntPtr hwnd);
		}
	}
}
