using System;
using System.Collections;
using System.Collections.Generic;

using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	public partial class GlyphTableControl
	{
		#region Cells

		/// <summary>
		/// Lays the glyphs out row by row, <paramref name="glyphsPerLine"/> to a row; a null entry
		/// leaves its cell empty. A table with no glyphs may have none to a line (as it is cleared
		/// when disposed); glyphs given none to a line (a table never given a number, as the
		/// selected command's) go one to a line. The table keeps at least one (possibly empty)
		/// row, so <see cref="AddGlyph"/> always has a row to append to.
		/// </summary>
		public void InitializeCells(Glyph[] glyphs, int glyphsPerLine)
		{
			if (glyphsPerLine < 0)
				throw new ArgumentOutOfRangeException("glyphsPerLine", glyphsPerLine, string.Empty);
			if (glyphsPerLine == 0 && glyphs != null && glyphs.Length > 0)
				glyphsPerLine = 1;
			this.glyphsPerLine = glyphsPerLine;
			highlightCell = null;
			dragCell = null;
			rows = new ArrayList();
			rows.Add(new List<CellInfo>());
			if (glyphs != null)
			{
				for (int i = 0; i < glyphs.Length; i++)
					SetCell(glyphs[i], i % glyphsPerLine, i / glyphsPerLine);
			}
			UpdateSize();
			RefreshContent();
		}

		/// <summary>
		/// Shows a single glyph in the first cell.
		/// </summary>
		public void InitializeCells(Glyph glyph)
		{
			InitializeCells(new Glyph[] { glyph }, GlyphsPerLine > 0 ? GlyphsPerLine : 1);
		}

		/// <summary>
		/// Puts the glyph (or nothing, for null) into cell (<paramref name="x"/>,
		/// <paramref name="y"/>); rows and cells up to it are added empty when missing.
		/// </summary>
		public void SetGlyphAt(Glyph glyph, int x, int y)
		{
			if (x < 0)
				throw new ArgumentOutOfRangeException("x", x, string.Empty);
			if (y < 0)
				throw new ArgumentOutOfRangeException("y", y, string.Empty);
			int rowCount = rows.Count;
			SetCell(glyph, x, y);
			if (glyph != null)
			{
				glyph.Font = this.Font;
				glyph.OnSystemColorsChanged(EventArgs.Empty);
			}
			if (bitmapCache != null)
			{
				bitmapCache.Dispose();
				bitmapCache = null;
			}
			if (rows.Count != rowCount)
				UpdateSize();
			Invalidate();
		}

		private void SetCell(Glyph glyph, int x, int y)
		{
			while (rows.Count <= y)
				rows.Add(new List<CellInfo>());
			List<CellInfo> row = (List<CellInfo>)rows[y];
			while (row.Count < x)
				row.Add(new CellInfo(this, null, row.Count, y));
			CellInfo cell = new CellInfo(this, glyph, x, y);
			if (x < row.Count)
				row[x] = cell;
			else
				row.Add(cell);
		}

		#endregion
	}
}
