using System.Collections;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// What a code provider needs to build and keep glyph rows: the editor, its rows and the map
	/// from icon commands to the glyphs that show them. Created by
	/// <see cref="BaltieEditorControl.LoadCode"/> for each loaded provider.
	/// </summary>
	public class BaltieEditorCodeLoaderInfo
	{
		private readonly BaltieEditorControl baltieEditorControl;
		private readonly RowCollection rowCollection;
		private readonly Hashtable commandToGlyph;

		public BaltieEditorCodeLoaderInfo(BaltieEditorControl baltieEditorControl, RowCollection rowCollection, Hashtable commandToGlyph)
		{
			this.baltieEditorControl = baltieEditorControl;
			this.rowCollection = rowCollection;
			this.commandToGlyph = commandToGlyph;
		}

		/// <summary>
		/// Gets the editor the code is loaded into.
		/// </summary>
		public BaltieEditorControl BaltieEditorControl
		{
			get { return baltieEditorControl; }
		}

		/// <summary>
		/// Gets the rows of the editor.
		/// </summary>
		public RowCollection RowCollection
		{
			get { return rowCollection; }
		}

		/// <summary>
		/// Gets the map from each icon command to its glyph.
		/// </summary>
		public Hashtable CommandToGlyph
		{
			get { return commandToGlyph; }
		}
	}
}
