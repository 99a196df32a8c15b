using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Keyboard helpers: whether a key is held down, and which character a key gives on the
	/// US keyboard layout. On Windows the key state comes from user32; elsewhere it is tracked
	/// from the key messages the application receives, and modifier keys and mouse buttons are
	/// read from <see cref="Control.ModifierKeys"/> and <see cref="Control.MouseButtons"/>.
	/// </summary>
	public static class XKeyboardUtility
	{
		#region Key state

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern short GetKeyState(int virtualKey);

		[DllImport(MELMEREN.Win32.DllImport.User32)]
		private static extern short GetAsyncKeyState(int virtualKey);

		private static readonly bool hasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

		// Keys held down as seen by the message filter, indexed by key code.
		private static readonly bool[] keysDown = new bool[256];
		private static bool filterInstalled;

		/// <summary>
		/// Whether <paramref name="key"/> is down, as of the key message the calling thread
		/// handled last.
		/// </summary>
		public static bool IsKeyPressed(Keys key)
		{
			if (hasUser32)
				return (GetKeyState((int)(key & Keys.KeyCode)) & 0x8000) != 0;
			return IsKeyPressedManaged(key);
		}

		/// <summary>
		/// Whether <paramref name="key"/> is down at the moment of the call.
		/// </summary>
		public static bool IsKeyPressedAsync(Keys key)
		{
			if (hasUser32)
				return (GetAsyncKeyState((int)(key & Keys.KeyCode)) & 0x8000) != 0;
			return IsKeyPressedManaged(key);
		}

		private static bool IsKeyPressedManaged(Keys key)
		{
			Keys code = key & Keys.KeyCode;
			switch (code)
			{
				case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey:
					return (Control.ModifierKeys & Keys.Shift) != 0;
				case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey:
					return (Control.ModifierKeys & Keys.Control) != 0;
				case Keys.Menu: case Keys.LMenu: case Keys.RMenu:
					return (Control.ModifierKeys & Keys.Alt) != 0;
				case Keys.LButton:
					return (Control.MouseButtons & MouseButtons.Left) != 0;
				case Keys.RButton:
					return (Control.MouseButtons & MouseButtons.Right) != 0;
				case Keys.MButton:
					return (Control.MouseButtons & MouseButtons.Middle) != 0;
				case Keys.XButton1:
					return (Control.MouseButtons & MouseButtons.XButton1) != 0;
				case Keys.XButton2:
					return (Control.MouseButtons & MouseButtons.XButton2) != 0;
			}
			lock (keysDown)
			{
				if (!filterInstalled)
				{
					// Keys pressed before the first query are not known yet.
					Application.AddMessageFilter(new KeyStateFilter());
					filterInstalled = true;
				}
				return keysDown[(int)code & 0xFF];
			}
		}

		/// <summary>
		/// Records key presses and releases of the whole application.
		/// </summary>
		private sealed class KeyStateFilter : IMessageFilter
		{
			private const int WM_KEYDOWN = 0x0100;
			private const int WM_KEYUP = 0x0101;
			private const int WM_SYSKEYDOWN = 0x0104;
			private const int WM_SYSKEYUP = 0x0105;

			public bool PreFilterMessage(ref Message m)
			{
				bool down = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN;
				if (down || m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP)
				{
					lock (keysDown)
					{
						keysDown[(int)m.WParam.ToInt64() & 0xFF] = down;
					}
				}
				return false;
			}
		}

		#endregion

		#region Characters

		// For each key the character without and with Shift, on the US layout. A list, as
		// CharacterToKey relies on the order.
		private static readonly List<KeyValuePair<Keys, string>> characters = CreateCharacterTable();

		private static List<KeyValuePair<Keys, string>> CreateCharacterTable()
		{
			CharacterTable table = new CharacterTable();
			string shiftedDigits = ")!@#$%^&*(";
			for (int i = 0; i < 10; i++)
			{
				table.Add(Keys.D0 + i, new string(new char[] { (char)('0' + i), shiftedDigits[i] }));
			}
			for (int i = 0; i < 26; i++)
			{
				table.Add(Keys.A + i, new string(new char[] { (char)('a' + i), (char)('A' + i) }));
			}
			table.Add(Keys.Space, "  ");
			table.Add(Keys.Oemtilde, "`~");
			table.Add(Keys.OemMinus, "-_");
			table.Add(Keys.Oemplus, "=+");
			table.Add(Keys.OemOpenBrackets, "[{");
			table.Add(Keys.OemCloseBrackets, "]}");
			table.Add(Keys.OemPipe, "\\|");
			table.Add(Keys.OemSemicolon, ";:");
			table.Add(Keys.OemQuotes, "'\"");
			table.Add(Keys.Oemcomma, ",<");
			table.Add(Keys.OemPeriod, ".>");
			table.Add(Keys.OemQuestion, "/?");
			table.Add(Keys.OemBackslash, "\\|");
			for (int i = 0; i < 10; i++)
			{
				string digit = new string((char)('0' + i), 2);
				table.Add(Keys.NumPad0 + i, digit);
			}
			table.Add(Keys.Multiply, "**");
			table.Add(Keys.Add, "++");
			table.Add(Keys.Subtract, "--");
			table.Add(Keys.Decimal, "..");
			table.Add(Keys.Divide, "//");
			table.Add(Keys.Return, "\r\r");
			table.Add(Keys.Tab, "\t\t");
			table.Add(Keys.Back, "\b\b");
			table.Add(Keys.Escape, "\u001b\u001b");
			return table;
		}

		private sealed class CharacterTable : List<KeyValuePair<Keys, string>>
		{
			public void Add(Keys key, string pair)
			{
				Add(new KeyValuePair<Keys, string>(key, pair));
			}
		}

		/// <summary>
		/// The character that <paramref name="keyData"/> (a key code with modifiers) types, or
		/// '\0' for keys that type none, such as arrows or Alt combinations. Control with a
		/// letter gives the control character, Ctrl+A being 1.
		/// </summary>
		public static char KeyToCharacter(Keys keyData)
		{
			if ((keyData & Keys.Alt) != 0)
				return '\0';
			Keys code = keyData & Keys.KeyCode;
			if ((keyData & Keys.Control) != 0)
			{
				if (code >= Keys.A && code <= Keys.Z)
					return (char)(code - Keys.A + 1);
				return '\0';
			}
			foreach (KeyValuePair<Keys, string> entry in characters)
			{
				if (entry.Key == code)
					return entry.Value[(keyData & Keys.Shift) != 0 ? 1 : 0];
			}
			return '\0';
		}

		/// <summary>
		/// The key, with Shift or Control where needed, that types <paramref name="character"/>
		/// on the US layout, or <see cref="Keys.None"/>. A line feed maps to Return.
		/// </summary>
		public static Keys CharacterToKey(char character)
		{
			if (character == '\n')
				return Keys.Return;
			// The table is searched in its order, so digits map to the main row, not the keypad.
			foreach (KeyValuePair<Keys, string> entry in characters)
			{
				if (entry.Value[0] == character)
					return entry.Key;
				if (entry.Value[1] == character)
					return entry.Key | Keys.Shift;
			}
			if (character >= (char)1 && character <= (char)26)
				return (Keys.A + (character - 1)) | Keys.Control;
			return Keys.None;
		}

		#endregion
	}
}
