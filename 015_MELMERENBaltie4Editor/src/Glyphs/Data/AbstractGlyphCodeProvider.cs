/*
 * Base provider that owns the top-level row region of an editor's glyph view and sends glyph add
 * and remove calls to the row region that holds each glyph's collection. CreateGlyphCode only
 * stores the loader info, so subclasses call it first and then build parentRegion. RemoveAllGlyphs
 * clears the region inside one undo operation and one update batch, with region changes bracketed
 * by SyncObject.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public abstract class AbstractGlyphCodeProvider: IGlyphCodeProvider
	{
		protected RowRegion parentRegion;
		protected readonly SyncBoolObject SyncObject = new SyncBoolObject();
		protected BaltieEditorCodeLoaderInfo info;

		public RowRegion TopLevelRegion
		{
			get
			{
				return parentRegion;
			}
		}

		public virtual void CreateGlyphCode(BaltieEditorCodeLoaderInfo info)
		{
			this.info = info;
		}

		public virtual void RemoveGlyphCommand(Glyph glyph)
		{
			if (glyph.GlyphCollection.RowRegion != null)
				glyph.GlyphCollection.RowRegion.RemoveGlyphCommand(glyph);
		}

		public virtual void AddGlyphCommand(Glyph glyph)
		{
			if (glyph.GlyphCollection.RowRegion != null)
				glyph.GlyphCollection.RowRegion.AddGlyphCommand(glyph);
		}

		public virtual void RemoveAllGlyphs()
		{
			info.BaltieEditorControl.UndoRedoEngine.BeginUndoRedoOperation("");
			info.BaltieEditorControl.BeginUpdate();

			try
			{
				try
				{
					// Undo and update are opened outside this inner try, so they are closed even
					// if the sync action or clearing throws.
					SyncObject.BeginAction(parentRegion);
					info.BaltieEditorControl.ActiveGlyph = null;
					info.BaltieEditorControl.InternalResetSelection();
					parentRegion.RemoveAllGlyphs();
				}
				finally
				{
					SyncObject.EndAction();
				}
			}
			finally
			{
				info.BaltieEditorControl.UndoRedoEngine.EndUndoRedoOperation();
				info.BaltieEditorControl.EndUpdate();
			}

		}

		/// <summary>
		/// A second call finds null and only reassigns null.
		/// </summary>
		public virtual void DisposeGlyphCode()
		{
			if (parentRegion != null)
				parentRegion.AssignParentRegion(null);
			parentRegion = null;
		}

	}
}
