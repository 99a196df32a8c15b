namespace MELMEREN.Parser
{
    // Edge for deterministic finite automaton (DFA).

using System;
using System.Globalization;

/// <summary>
/// Represents the class of a DFA edge.
/// </summary>
public class FAEdge {
    /// <summary>
    /// Represents target state of the edge.
    /// </summary>
    public readonly FAState Target;

    /// <summary>
    /// Represents input character set for the edge.
    /// </summary>
    private char[] characters;

    /// <summary>
    /// Initializes the instance.
    /// </summary>
    /// <param name="characters">Input character set.</param>
    /// <param name="target">Target of the edge.</param>
    public FAEdge(string characters, FAState target) {
        // An empty set leaves characters null, so Contains always returns false and Characters
        // returns an empty string.
        if(characters.Length > 0) {
            this.characters = characters.ToCharArray();
            // Sorting is required by the binary search in Contains and makes Equals independent of
            // the input order.
            Array.Sort(this.characters);
        }
        else {
            this.characters = null;
        }
        Target = target;
    }

    /// <summary>
    /// Determines whether the edge contains a charachter.
    /// </summary>
    /// <param name="c">A character to test.</param>
    /// <returns>true if the edge contains the character.</returns>
    public bool Contains(char c) {
        if(characters == null) {
            return false;
        }

        // A single control character 0x01, 0x02 or 0x03 marks a whole character class instead of a
        // literal character.
        if(characters.Length == 1) {
            char ch = characters[0];
            switch(ch) {
            case (char) 0x01: // white spaces.
                // Matches the ASCII space or any Unicode space separator; tab and line breaks fall
                // in other categories and do not match.
                return c == ' ' || (char.GetUnicodeCategory(c) == UnicodeCategory.SpaceSeparator);
            case (char) 0x02: // any character of double quoted string.
                // Everything except the double quote matches, including line breaks and the
                // backslash.
                return c != '"';
            case (char) 0x03: // any character of single quoted string.
                // Excludes both quote kinds, the backslash, CR, LF and the Unicode line and
                // paragraph separators.
                return c != '\'' && c != '\"' && c != '\\' && c != '\r' && c != '\n' && c != '\u2028' && c != '\u2029';
            default:
                return c == ch;
            }
        }
            
        // Needs the array sorted by the constructor; a class marker inside a longer set is
        // compared here as a literal character.
        return Array.BinarySearch(characters, c) >= 0;
    }

    /// <summary>
    /// Determines whether the object is equals to this object.
    /// </summary>
    /// <param name="obj">An object to test.</param>
    /// <returns>true if the object is same.</returns>
    public override bool Equals(object obj) {
        FAEdge item = obj as FAEdge;
        if(item == null) {
            return false;
        }

        if(!Target.Equals(item.Target)) {
            return false;
        }

        // A null set counts as length zero, so two empty edges with the same target are equal.
        int length1 = (item.characters != null) ? item.characters.Length : 0;
        int length2 = (characters != null) ? characters.Length : 0;
        if(length1 != length2) {
            return false;
        }

        for(int i = 0; i < length2; i++) {
            // Both arrays are sorted, so a position-by-position comparison is enough.
            if(item.characters[i] != characters[i]) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the hash code of the object.
    /// </summary>
    /// <returns>A 32-bit signed integer hash code.</returns>
    public override int GetHashCode() {
        int hashCode = Target.GetHashCode();
        if(characters != null) {
            for(int i = 0, n = characters.Length; i < n; i++) {
                // XOR ignores order and matches Equals on sorted sets, but a character that
                // appears twice cancels itself out.
                hashCode = hashCode ^ characters[i].GetHashCode();
            }
        }

        return hashCode;
    }

    /// <summary>
    /// Gets the character set for the edge.
    /// </summary>
    internal string Characters {
        get {
            return (characters != null) ? new string(characters) : "";
        }
    }
}
}
