using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Walks the icon commands the glyphs of an editor show, in reading order.
	/// </summary>
	public class GlyphCommandEnumerator : IEnumerator, IEnumerable
	{
		private readonly GlyphEnumerator glyphs;

		public GlyphCommandEnumerator(BaltieEditorControl editor)
		{
			glyphs = new GlyphEnumerator(editor);
		}

		public void Reset()
		{
			glyphs.Reset();
		}

		public bool MoveNext()
		{
			return glyphs.MoveNext();
		}

		public object Current
		{
			get { return ((Glyph)glyphs.Current).IconCommand; }
		}

		public IEnumerator GetEnumerator()
		{
			return this;
		}
	}
}
