namespace MELMEREN.Parser
{
	/// <summary>
	/// Represents a method that will handle the ParserError event of a Parser.
	/// </summary>
	/// <param name="sender" type="object">
	///    <para>
	///       The source of the event.
	///    </para>
	/// </param>
	/// <param name="e" type="MELMEREN.Parser.ParserErrorArgs">
	///    <para>
	///       An ParserErrorArgs raised by the event.
	///    </para>
	/// </param>
	public delegate void ParserErrorHandler(object sender, ParserErrorArgs e);
}
