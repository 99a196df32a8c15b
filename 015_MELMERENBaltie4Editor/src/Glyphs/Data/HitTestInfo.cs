using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Part of a glyph under a point: the caption starts selections and drags, the client area
	/// belongs to the glyph's open inline editor.
	/// </summary>
	[Flags]
	public enum HitTestInfo
	{
		None = 0,
		Caption = 0x1,
		Client = 0x2,
	}
}
