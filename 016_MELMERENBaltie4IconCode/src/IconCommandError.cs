namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Which kind of error of an icon command changed.
	/// </summary>
	public enum IconCommandError
	{
		/// <summary>
		/// A syntax error found by the icon-code parser.
		/// </summary>
		Syntax,

		/// <summary>
		/// An error reported by the C# compiler for code generated from the icon.
		/// </summary>
		Compiler
	}
}
