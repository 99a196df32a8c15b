using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Draws, measures and edits a <see cref="LiteralGlyph"/>: the glyph itself shows its text,
	/// the tile and model renderers show the picture the literal names.
	/// </summary>
	public interface ICustomLiteralRenderer
	{
		/// <summary>
		/// Draws the background of the glyph.
		/// </summary>
		void DrawBackground(LiteralGlyph glyph, DrawGlyphEventArgs e);

		/// <summary>
		/// Draws the content of the glyph.
		/// </summary>
		void DrawContent(LiteralGlyph glyph, DrawGlyphEventArgs e);

		/// <summary>
		/// Opens the renderer's own editor of the value; false lets the glyph open its usual editor.
		/// </summary>
		bool BeginCustomEditor(LiteralGlyph glyph);

		/// <summary>
		/// Measures the width of the glyph.
		/// </summary>
		double MeasureGlyph(LiteralGlyph glyph, Graphics g);
	}
}
