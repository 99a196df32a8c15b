namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Kind of problem a glyph is marked with; each is shaded in its own colour.
	/// </summary>
	public enum ErrorType
	{
		/// <summary>A syntax error found by the parser.</summary>
		Parser,
		/// <summary>An error reported by the compiler.</summary>
		Compiler,
		/// <summary>A compiler warning.</summary>
		Warning,
	}
}
