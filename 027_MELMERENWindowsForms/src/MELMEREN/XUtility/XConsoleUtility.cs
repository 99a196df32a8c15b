using System;
using System.Threading;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Keyboard input of the programs generated for the console: the console counterpart of the
	/// input queue of the graphic panels. Keys come from the console; when the input is
	/// redirected, from the characters of the input stream.
	/// </summary>
	public static class XConsoleUtility
	{
		// How often a wait with a time limit looks for a key.
		private const int PollMilliseconds = 10;

		private static readonly object syncRoot = new object();
		// Read without the lock, which a waiting read holds.
		private static volatile Keys lastKey = Keys.None;
		private static char lastKeyChar = '\0';

		/// <summary>
		/// The key read last, with its modifiers; <see cref="Keys.None"/> after a read that found
		/// no key.
		/// </summary>
		public static Keys LastKey
		{
			get { return lastKey; }
		}

		/// <summary>
		/// The character of the key read last; '\0' for keys without a character.
		/// </summary>
		public static char LastKeyChar
		{
			get { return lastKeyChar; }
		}

		/// <summary>
		/// Reads a key if one is waiting, without blocking; otherwise returns
		/// <see cref="Keys.None"/>.
		/// </summary>
		public static Keys ReadInput()
		{
			return ReadKey(0);
		}

		/// <summary>
		/// Reads a key if one is waiting, without blocking, and tells whether it is
		/// <paramref name="key"/>.
		/// </summary>
		public static bool ReadInput(Keys key)
		{
			return ReadKey(0) == key;
		}

		/// <summary>
		/// Waits for a key and returns it.
		/// </summary>
		public static Keys WaitForKey()
		{
			return ReadKey(Timeout.Infinite);
		}

		/// <summary>
		/// Waits at most <paramref name="secondTimeout"/> seconds for a key and returns it, or
		/// <see cref="Keys.None"/> when the time runs out. A negative or infinite time waits
		/// without limit.
		/// </summary>
		public static Keys WaitForKey(double secondTimeout)
		{
			if (secondTimeout < 0.0 || double.IsInfinity(secondTimeout))
				return ReadKey(Timeout.Infinite);
			return ReadKey((int)Math.Min(int.MaxValue, secondTimeout * 1000.0));
		}

		/// <summary>
		/// Reads keys until <paramref name="key"/> comes, discarding the others.
		/// </summary>
		public static void WaitForKey(Keys key)
		{
			while (ReadKey(Timeout.Infinite) != key)
			{
			}
		}

		/// <summary>
		/// Discards the keys that are waiting to be read.
		/// </summary>
		public static void ClearInputQueue()
		{
			lock (syncRoot)
			{
				if (Console.IsInputRedirected)
				{
					// A redirected stream is not a queue of pressed keys; nothing is discarded.
					return;
				}
				while (Console.KeyAvailable)
				{
					Console.ReadKey(true);
				}
			}
		}

		/// <summary>
		/// Reads one key, waiting at most <paramref name="millisecondsTimeout"/> (or without limit
		/// for <see cref="Timeout.Infinite"/>), and records it as the last key.
		/// </summary>
		private static Keys ReadKey(int millisecondsTimeout)
		{
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(Math.Max(0, millisecondsTimeout));
			while (true)
			{
				lock (syncRoot)
				{
					if (Console.IsInputRedirected)
					{
						// Read blocks, so a limited wait reads only what is already there; at the
						// end of the input it waits out its time.
						if (millisecondsTimeout == Timeout.Infinite || Console.In.Peek() != -1)
						{
							int c = Console.In.Read();
							if (c != -1)
								return SetLastKey(XKeyboardUtility.CharacterToKey((char)c), (char)c);
						}
						if (millisecondsTimeout == Timeout.Infinite)
							return SetLastKey(Keys.None, '\0');
					}
					else if (millisecondsTimeout == Timeout.Infinite || Console.KeyAvailable)
					{
						ConsoleKeyInfo info = Console.ReadKey(true);
						return SetLastKey(ToKeys(info), info.KeyChar);
					}
					if (DateTime.UtcNow >= deadline)
						return SetLastKey(Keys.None, '\0');
				}
				Thread.Sleep(PollMilliseconds);
			}
		}

		private static Keys SetLastKey(Keys key, char character)
		{
			lastKey = key;
			lastKeyChar = character;
			return key;
		}

		/// <summary>
		/// The <see cref="Keys"/> value of a console key: the key codes of both enumerations are
		/// the Windows virtual-key codes.
		/// </summary>
		private static Keys ToKeys(ConsoleKeyInfo info)
		{
			Keys key = (Keys)(int)info.Key;
			if ((info.Modifiers & ConsoleModifiers.Shift) != 0)
				key |= Keys.Shift;
			if ((info.Modifiers & ConsoleModifiers.Control) != 0)
				key |= Keys.Control;
			if ((info.Modifiers & ConsoleModifiers.Alt) != 0)
				key |= Keys.Alt;
			return key;
		}
	}
}
