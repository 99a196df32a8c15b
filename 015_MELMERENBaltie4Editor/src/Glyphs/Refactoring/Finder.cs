/*
 * Collects every method call glyph in an editor whose text equals a given name, using a
 * case-sensitive comparison under the current UI culture, and returns them as an array.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Refactoring
{
	public sealed class Finder
	{
		#region Constructor
		/// <summary>
		/// The constructor is private and every member is static, so no instance is made.
		/// </summary>
		private Finder()
		{
		}
		#endregion

		#region Find method calls

		public static SourceCodeMethodCallGlyph[] FindMethodCalls(BaltieEditorControl editor, string name)
		{
			if (editor == null)
				throw new ArgumentNullException("editor");

			if (name == null)
				throw new ArgumentNullException("name");

			FastArray<SourceCodeMethodCallGlyph> all = new FastArray<SourceCodeMethodCallGlyph>();
			
			foreach (Glyph element in new GlyphEnumerator(editor))
			{
				SourceCodeMethodCallGlyph reference = element as SourceCodeMethodCallGlyph;
				// Only method call glyphs are kept, and because the comparison is case-sensitive,
				// "Draw" and "draw" do not match.
				if (reference != null)
					if (String.Compare(reference.Text, name, false, LocalizationManager.CurrentUICulture) == 0)
						all.Add(reference);
			}

			return all.ToArray();
		}

		#endregion
		#region Find variable uses

		public static VariableCallGlyph[] FindVariableUsages(VariableHeaderGlyph glyph)
		{
			if (glyph == null)
				throw new ArgumentNullException("glyph");

			return null;
		}

		#endregion
	}
}
