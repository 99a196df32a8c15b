using System;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Provides an interface for accessing psysical line sections from document text.
	/// Indexes are relative to the line start, not the whole text.
	/// </summary>
	public interface ITextLine : ISynchronized
	{
		/// <summary>
		/// Gets the containing collection of text that is representint by this part of line.
		/// The text this line belongs to.
		/// </summary>
		IText Text { get; }
		
		/// <summary>
		/// Gets or sets the contents of current text line.
		/// </summary>
		string Contents { get; set; }
		
		/// <summary>
		/// Gets the contents length of text line.
		/// </summary>
		int Length { get; }
		
		/// <summary>
		/// Gets or sets the character at the specified index.
		/// </summary>
		/// <param name="index">The index of character to be returned.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is negative or equal or greather then the length of contents.
		/// </exception>
		char this[int index] { get; set; }
		
		/// <summary>
		/// Returns a substring from the current text line.
		/// </summary>
		/// <param name="atIndex">The substring start index.</param>
		/// <returns>The substring as specified by the parameter.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="atIndex"/> is negative or greather then the length of contents.
		/// </exception>
		string Substring(int atIndex);
		
		/// <summary>
		/// Returns a substring from the current text line.
		/// </summary>
		/// <param name="atIndex">The substring start index.</param>
		/// <param name="length">The substring length.</param>
		/// <returns>The substring as specified by the parameter.</returns>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="atIndex"/> is negative, greather then the length of contents or greather then the length of contents minus <paramref name="length"/>.
		/// </exception>
		string Substring(int atIndex, int length);
		
		/// <summary>
		/// Copies a range of characters from the current text line to a specified location in an array of characters.
		/// </summary>
		/// <param name="buffer">The target array of items copied from the collection.</param>
		/// <param name="index">The start index of target array where to paste the items.</param>
		/// <param name="atIndex">The collection item index to be copied.</param>
		/// <param name="length">The number of items to be copied.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="buffer"/> is <c>null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> is negative, <paramref name="atIndex"/> is negative, <paramref name="atIndex"/> is greather then <c>Length</c> or <paramref name="buffer"/> is too small for holding the requested items.
		/// </exception>
		void CopyTo(char[] buffer, int index, int atIndex, int length);
		
		/// <summary>
		/// Replaces text in the current line with a new text.
		/// </summary>
		/// <param name="atIndex">Start of text to be replaced.</param>
		/// <param name="length">Length of text to be replaced.</param>
		/// <param name="withText">Text to replace.</param>
		void Replace(int atIndex, int length, string withText);
		
		/// <summary>
		/// Replaces text in the current line with a new text.
		/// </summary>
		/// <param name="atIndex">Start of text to be replaced.</param>
		/// <param name="length">Length of text to be replaced.</param>
		/// <param name="withText">Text to replace.</param>
		/// <param name="newEnd">Coordinates of end of inserted text.
		/// newEnd reports where the replacement ends in text coordinates.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="withText"/> is <c>Null</c>.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="atIndex"/> is negative, greather then the length of contents or greather then the length of contents minus <paramref name="length"/>.
		/// </exception>
		void Replace(int atIndex, int length, string withText, out TextCoordinates newEnd);
	}
}
