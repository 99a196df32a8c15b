using System.Globalization;

namespace MELMEREN.Parser
{
    /// <summary>
    /// Represents a linear position inside a text file.
    /// </summary>
    public struct ParseLocation
    {
        /// <summary>
        /// Represents the origin of the linear space of a text file.
        /// </summary>
        public static readonly ParseLocation Zero = new ParseLocation(0, 0);

        /// <summary>
        /// The line number.
        /// </summary>
        public int Line;

        /// <summary>
        /// The absolute character number, on a line.
        /// </summary>
        public int Character;

        public ParseLocation(int line, int character)
        {
            Line = line;
            Character = character;
        }

        /// <summary>
        /// Compares this object with the specified one for structural equality.
        /// </summary>
        /// <param name="obj">The object to comparet o.</param>
        /// <returns>True if the specified object is equals to this object, false otherwise.</returns>
        /// <remarks>The specified object is equals to this one iff it is not null, and also both
        /// <see cref="Line"/> and <see cref="Character"/> properties have equal values.</remarks>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is ParseLocation)) return false;
            return this == (ParseLocation)obj;
        }

        /// <summary>
        /// Computes the hash code of this object.
        /// </summary>
        /// <returns>Hash code of this object.</returns>
        public override int GetHashCode()
        {
            // XOR means swapped values collide, so (1,2) and (2,1) share a hash code.
            return Line.GetHashCode() ^ Character.GetHashCode();
        }

        /// <summary>
        /// Returns the string representation of this object.
        /// </summary>
        /// <returns>The string that contains the values of <see cref="Line"/> and <see cref="Character"/>.</returns>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{{Ln {0}, Ch {1}}}", Line, Character);
        }

        /// <summary>
        /// Orders by line, then character. The subtractions can overflow for values near the int
        /// limits.
        /// </summary>
        public static int Compare(ParseLocation x, ParseLocation y)
        {
            int ret = x.Line - y.Line;
            return ret == 0 ? x.Character - y.Character : ret;
        }

        public static bool operator ==(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) == 0;
        }
        public static bool operator !=(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) != 0;
        }

        public static bool operator <(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) < 0;
        }
        public static bool operator <=(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) <= 0;
        }

        public static bool operator >(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) > 0;
        }
        public static bool operator >=(ParseLocation x, ParseLocation y)
        {
            return Compare(x, y) >= 0;
        }

        /// <summary>
        /// Adds one parse location to another.
        /// </summary>
        /// <param name="x">The parse location that serves as the base.</param>
        /// <param name="y">The parse location to add to <paramref name="x"/>.</param>
        /// <returns>The sum of <paramref name="x"/> and <paramref name="y"/> as a new parse location.</returns>
        /// <remarks>All values of parameter <paramref name="y"/> overrides the respective ones of the
        /// parameter <paramref name="x"/>, unless the value of <see cref="Line"/> of the parameter
        /// <paramref name="y"/> is zero. In the latter case, <see cref="Character"/> will be added.</remarks>
        public static ParseLocation operator +(ParseLocation x, ParseLocation y)
        {
            // A non-zero line in y means a line break: lines add, and the character is taken from
            // y. Example: (3,5)+(2,4) gives (5,4), while (3,5)+(0,4) gives (3,9).
            return y.Line != 0 ?
                new ParseLocation(x.Line + y.Line,          y.Character) :
                new ParseLocation(x.Line,            x.Character + y.Character);
        }

        /// <summary>
        /// Subtracts one parse location from another.
        /// </summary>
        /// <param name="x">The parse location that serves as the base.</param>
        /// <param name="y">The parse location to subtract from <paramref name="x"/>.</param>
        /// <returns>The difference of <paramref name="x"/> and <paramref name="y"/> as a new parse location.</returns>
        /// <remarks>All values of parameter <paramref name="y"/> overrides the respective ones of the
        /// parameter <paramref name="x"/>, unless the value of <see cref="Line"/> of the parameter
        /// <paramref name="y"/> is zero. In the latter case, <see cref="Character"/> will be subtracted.</remarks>
        public static ParseLocation operator -(ParseLocation x, ParseLocation y)
        {
            // Differing lines give the line difference and y's character; otherwise the character
            // difference. Example: (5,4)-(3,9) gives (2,9), and (3,9)-(3,5) gives (3,4).
            return x.Line != y.Line ?
                new ParseLocation(x.Line - y.Line,          y.Character) :
                new ParseLocation(x.Line,            x.Character - y.Character);
        }
    }
}
