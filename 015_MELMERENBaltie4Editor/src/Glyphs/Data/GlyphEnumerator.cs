using System;
using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Walks the glyphs of an editor in reading order (row by row, left to right), from the first
	/// glyph or from a given glyph on, to the last glyph.
	/// </summary>
	public class GlyphEnumerator : IEnumerator, IEnumerable
	{
		private readonly BaltieEditorControl editor;
		private readonly Glyph start;
		private int row;
		private int column;
		private Glyph current;

		/// <summary>
		/// Walks every glyph of the editor.
		/// </summary>
		public GlyphEnumerator(BaltieEditorControl editor) : this(editor, null)
		{
		}

		/// <summary>
		/// Walks from <paramref name="start"/> on, in the editor showing it.
		/// </summary>
		public GlyphEnumerator(Glyph start) : this(start == null ? null : start.Editor, start)
		{
		}

		/// <summary>
		/// Walks from <paramref name="start"/> on; null starts at the first glyph.
		/// </summary>
		public GlyphEnumerator(BaltieEditorControl editor, Glyph start)
		{
			if (editor == null)
				throw new ArgumentNullException("editor");
			this.editor = editor;
			this.start = start;
			Reset();
		}

		public void Reset()
		{
			current = null;
			if (start != null && start.GlyphCollection != null)
			{
				row = start.GlyphCollection.Row;
				column = start.Index - 1;
			}
			else
			{
				row = 0;
				column = -1;
			}
		}

		public bool MoveNext()
		{
			RowCollection rows = editor.Rows;
			column++;
			while (row >= 0 && row < rows.Count)
			{
				if (column < rows[row].Count)
				{
					current = rows[row][column];
					return true;
				}
				row++;
				column = 0;
			}
			current = null;
			return false;
		}

		public object Current
		{
			get
			{
				if (current == null)
					throw new InvalidOperationException();
				return current;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return this;
		}
	}
}
