using System;
using System.Globalization;

namespace MELMEREN.Parser
{
	/// <summary>
	/// An exception to indicate a syntax error during parsing.
	/// </summary>
	public sealed class SyntaxErrorException : Exception
	{
		/// <summary>
		/// The error is kept whole so handlers can read its region and position, not only the
		/// message text passed to the base exception.
		/// </summary>
		private ParserError error;

		/// <summary>
		/// Creates a new execption based on the given syntax error.
		/// </summary>
		public SyntaxErrorException(ParserError error)
			: base(error.ErrorText)
		{
			this.error = error;
		}

		/// <summary>
		/// Gets the <see cref="ParserError"/> which has caused this exception.
		/// </summary>
		public ParserError Error
		{
			get { return error; }
		}
	}

	/// <summary>
	/// Represents information about an error in the syntax tree.
	/// </summary>
	public struct ParserError
	{
		/// <summary>A static instance of an array of zero parser errors.</summary>
		public static readonly ParserError[] Empty = new ParserError[] { };

		/// <summary>A message which describes the syntax error and how it should be fixed.</summary>
		public readonly string ErrorText;

		/// <summary>The place of the syntax error in the syntax tree.</summary>
		public readonly ParseRegion Region;
		/// <summary>The 0-based index of the first character of this syntax error in the parsed text.</summary>
		public readonly int RegionStart;
		/// <summary>The 0-based index after the last character of this syntax error in the parsed text.</summary>
		public readonly int RegionEnd;

		/// <summary>
		/// Initializes a new instance of <see cref="ParserError"/>.
		/// </summary>
		/// <param name="errorText">A message which describes the syntax error and how it should be fixed.</param>
		/// <param name="region">The place of the syntax error in the syntax tree.</param>
		/// <param name="regionStart">The 0-based index of the first character of this syntax error in the parsed text.</param>
		/// <param name="regionEnd">The 0-based index after the last character of this syntax error in the parsed text.</param>
		public ParserError(string errorText, ParseRegion region, int regionStart, int regionEnd)
		{
			// All four fields are readonly, so a ParserError never changes after construction;
			// RegionEnd is exclusive, so an error of length zero has RegionStart equal to
			// RegionEnd.
			ErrorText = errorText;
			Region = region;
			RegionStart = regionStart;
			RegionEnd = regionEnd;
		}

		/// <see cref="ValueType.ToString()"/>
		public override string ToString()
		{
			// The text shows Region.Start and Region.End, not the character indices, and uses the
			// invariant culture so the layout does not change with the current thread culture.
			return string.Format(CultureInfo.InvariantCulture, "{0}-{1}: {2}", Region.Start, Region.End, ErrorText);
		}
	}

	/// <summary>
	/// Contains information about an error in the syntax tree.
	/// </summary>
	public class ParserErrorArgs : EventArgs
	{
		/// <summary>
		/// ParserError is a struct, so these args hold their own copy of it.
		/// </summary>
		private ParserError error;

		/// <summary>
		/// Creates a new instance from a given parser error.
		/// </summary>
		/// <param name="error">The error used to initialize this instance.</param>
		public ParserErrorArgs(ParserError error)
		{
			this.error = error;
		}

		/// <summary>
		/// The error information about the syntax error occured.
		/// </summary>
		public ParserError Error
		{
			get { return error; }
		}
	}

}
