using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// How a glyph is drawn: the lasting states of the glyph (selection, comment, error shading)
	/// and the hints of one drawing pass (rounded ends, printing, drag image), combined as flags.
	/// </summary>
	[Flags]
	public enum DrawGlyphState
	{
		/// <summary>Plain drawing without any state.</summary>
		Default = 0,
		/// <summary>The glyph is selected.</summary>
		Selected = 0x1,
		/// <summary>The glyph draws its border.</summary>
		Border = 0x2,
		/// <summary>The glyph is an indentation.</summary>
		Indent = 0x4,
		/// <summary>The glyph is shown only for the moment (e.g. inside a comment being computed).</summary>
		Temporary = 0x8,
		/// <summary>The glyph lies inside a comment.</summary>
		Commented = 0x10,
		/// <summary>The glyph is shown inactive (grayed).</summary>
		Inactive = 0x20,
		/// <summary>The glyph ends its row.</summary>
		EndOfLine = 0x40,
		/// <summary>The glyph is drawn for a printout or a picture, not on the screen.</summary>
		Printing = 0x80,
		/// <summary>The background is filled with a solid colour instead of the picture.</summary>
		SolidBackground = 0x100,
		/// <summary>The background is not drawn at all.</summary>
		SkipRenderingBackground = 0x200,
		/// <summary>The left end of the glyph is rounded.</summary>
		DrawLeftRound = 0x400,
		/// <summary>The right end of the glyph is rounded.</summary>
		DrawRightRound = 0x800,
		/// <summary>The background of the left rounded end is drawn.</summary>
		DrawLeftRoundBackground = 0x1000,
		/// <summary>The background of the right rounded end is drawn.</summary>
		DrawRightRoundBackground = 0x2000,
		/// <summary>The glyph is drawn into the image dragged by the mouse.</summary>
		DrawDragDropImage = 0x4000,
		/// <summary>The glyph opens a block comment.</summary>
		BlockCommentStart = 0x8000,
		/// <summary>The glyph closes a block comment.</summary>
		BlockCommentEnd = 0x10000,
	}
}
