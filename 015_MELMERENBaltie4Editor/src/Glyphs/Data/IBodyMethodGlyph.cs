namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// A glyph of a statement that may stand only inside a method body (keywords such as if,
	/// while, continue, throw).
	/// </summary>
	public interface IBodyMethodGlyph
	{
		/// <summary>
		/// Gets whether the glyph belongs inside a method body.
		/// </summary>
		bool IsBodyMethodGlyph { get; }
	}
}
