using System;
using System.Globalization;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// A position in a text: zero-based line and zero-based character within that line. It is a
	/// mutable value type, so changing <see cref="Line"/> or <see cref="Character"/> changes only
	/// the copy it is done on. Positions order by line first, then by character.
	/// </summary>
	[Serializable]
	public struct TextCoordinates : IComparable
	{
		/// <summary>
		/// The first position of a text.
		/// </summary>
		public static readonly TextCoordinates Zero = new TextCoordinates(0, 0);

		/// <summary>
		/// A position after every position of any text; used as an open range end.
		/// </summary>
		public static readonly TextCoordinates MaxValue = new TextCoordinates(int.MaxValue, int.MaxValue);

		/// <summary>
		/// The zero-based line.
		/// </summary>
		public int Line;

		/// <summary>
		/// The zero-based character within the line.
		/// </summary>
		public int Character;

		public TextCoordinates(int line, int character)
		{
			this.Line = line;
			this.Character = character;
		}

		#region Comparison
		/// <summary>
		/// Compares two positions: negative when <paramref name="a"/> lies before
		/// <paramref name="b"/>, zero when they are equal, positive when it lies after.
		/// </summary>
		public static int Compare(TextCoordinates a, TextCoordinates b)
		{
			if (a.Line != b.Line)
				return a.Line < b.Line ? -1 : 1;
			if (a.Character != b.Character)
				return a.Character < b.Character ? -1 : 1;
			return 0;
		}

		public int CompareTo(object obj)
		{
			if (!(obj is TextCoordinates))
				throw new ArgumentException(string.Empty, "obj");
			return Compare(this, (TextCoordinates)obj);
		}

		public override bool Equals(object obj)
		{
			return obj is TextCoordinates && this == (TextCoordinates)obj;
		}

		public override int GetHashCode()
		{
			return (this.Line << 16) ^ this.Character;
		}

		public static bool operator ==(TextCoordinates a, TextCoordinates b)
		{
			return a.Line == b.Line && a.Character == b.Character;
		}

		public static bool operator !=(TextCoordinates a, TextCoordinates b)
		{
			return a.Line != b.Line || a.Character != b.Character;
		}

		public static bool operator <(TextCoordinates a, TextCoordinates b)
		{
			return Compare(a, b) < 0;
		}

		public static bool operator <=(TextCoordinates a, TextCoordinates b)
		{
			return Compare(a, b) <= 0;
		}

		public static bool operator >(TextCoordinates a, TextCoordinates b)
		{
			return Compare(a, b) > 0;
		}

		public static bool operator >=(TextCoordinates a, TextCoordinates b)
		{
			return Compare(a, b) >= 0;
		}
		#endregion

		#region Edit arithmetic
		/// <summary>
		/// Adds to <paramref name="accumulated"/> the span of text that runs from
		/// <paramref name="from"/> to <paramref name="to"/>. A span within one line moves the
		/// character on; a span over line breaks moves the line on and ends at the character of
		/// <paramref name="to"/>.
		/// </summary>
		/// <example>Appending (5,2)→(5,10) to (3,6) gives (3,14); appending (5,2)→(7,4) gives (5,4).</example>
		public static TextCoordinates Append(TextCoordinates accumulated, TextCoordinates from, TextCoordinates to)
		{
			if (from.Line == to.Line)
				return new TextCoordinates(accumulated.Line, accumulated.Character + to.Character - from.Character);
			return new TextCoordinates(accumulated.Line + to.Line - from.Line, to.Character);
		}

		/// <summary>
		/// Moves a position after the text <paramref name="start"/>..<paramref name="end"/> was
		/// replaced by text that now spans <paramref name="start"/>..<paramref name="newEnd"/>.
		/// A position at the start stays there; one inside the replaced text goes to the start.
		/// </summary>
		public static TextCoordinates Patch(TextCoordinates coordinates, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd)
		{
			return Patch(coordinates, start, end, newEnd, false);
		}

		/// <summary>
		/// Moves a position after the text <paramref name="start"/>..<paramref name="end"/> was
		/// replaced by text that now spans <paramref name="start"/>..<paramref name="newEnd"/>.
		/// </summary>
		/// <param name="coordinates">The position before the edit.</param>
		/// <param name="start">Start of the replaced text.</param>
		/// <param name="end">End of the replaced text, before the edit.</param>
		/// <param name="newEnd">End of the new text, after the edit.</param>
		/// <param name="stickToEnd">
		/// When true, a position at <paramref name="start"/> or inside the replaced text goes to
		/// <paramref name="newEnd"/> (it follows text inserted at it); otherwise it goes to
		/// <paramref name="start"/>.
		/// </param>
		/// <returns>
		/// Positions before <paramref name="start"/> are unchanged. Positions at or after
		/// <paramref name="end"/> keep their distance from it: on the line of
		/// <paramref name="end"/> they keep the characters that followed it, on later lines they
		/// only shift by the number of lines added or removed.
		/// </returns>
		public static TextCoordinates Patch(TextCoordinates coordinates, TextCoordinates start, TextCoordinates end, TextCoordinates newEnd, bool stickToEnd)
		{
			if (coordinates < start)
				return coordinates;
			if (coordinates < end || coordinates == start)
				return stickToEnd ? newEnd : start;
			return Append(newEnd, end, coordinates);
		}
		#endregion

		public override string ToString()
		{
			return "(" + this.Line.ToString(CultureInfo.InvariantCulture) + "," +
				this.Character.ToString(CultureInfo.InvariantCulture) + ")";
		}
	}
}
