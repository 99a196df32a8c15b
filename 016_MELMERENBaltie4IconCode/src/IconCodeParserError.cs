using MELMEREN.Parser;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Pairs a parser error with the inline code command it came from.
	/// </summary>
	public class IconCodeParserError
	{
		/// <summary>
		/// The error line.
		/// </summary>
		public readonly IconCommand InlineCommand;
		
		/// <summary>
		/// The error message.
		/// </summary>
		public readonly ParserError Error;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MELMEREN.Baltie4.IconCode.IconCodeParserError"/> class.
		/// </summary>
		/// <param name="inlineCommand">The command.</param>
		/// <param name="error">The error.</param>
		public IconCodeParserError(IconCommand inlineCommand, ParserError error)
		{
			InlineCommand = inlineCommand;
			Error = error;
		}
	}
}
