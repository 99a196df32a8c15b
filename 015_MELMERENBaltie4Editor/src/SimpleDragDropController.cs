using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Drags new glyphs (from the palette, a header, a form) into a <see cref="BaltieEditorControl"/>
	/// as a copy: the drop is one undo step of the editor, and a right click that does not move
	/// opens the caller's context menu instead.
	/// </summary>
	public class SimpleDragDropController
	{
		private BaltieEditorControl control;
		private Glyph[] glyphs;
		private EventHandler contextMenuHandler;

		public SimpleDragDropController(BaltieEditorControl control)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			this.control = control;
		}

		/// <summary>
		/// Gets the editor the glyphs are dragged to.
		/// </summary>
		public BaltieEditorControl Control
		{
			get { return control; }
		}

		public void DoDragDrop(Glyph glyph)
		{
			DoDragDrop(new Glyph[] { glyph }, null);
		}

		public void DoDragDrop(Glyph glyph, EventHandler contextMenuHandler)
		{
			DoDragDrop(new Glyph[] { glyph }, contextMenuHandler);
		}

		public void DoDragDrop(Glyph[] glyphs)
		{
			DoDragDrop(glyphs, null);
		}

		/// <summary>
		/// Starts the drag; returns at once, the drop arrives through the editor's drag engine.
		/// Null glyphs (a glyph's CreateDragDropClone of something that is not draggable) start
		/// nothing.
		/// </summary>
		public void DoDragDrop(Glyph[] glyphs, EventHandler contextMenuHandler)
		{
			if (glyphs == null)
				return;
			this.glyphs = glyphs;
			this.contextMenuHandler = contextMenuHandler;
			control.UndoRedoEngine.BeginUndoRedoOperation();
			IDataObject data = new GlyphExchange(glyphs, null, true, true, IconCodeFragmentFlags.None).GetDataObject();
			if (!control.DragDropEngine.DoDragDrop(data, DragDropEffects.Copy, new DragDropFinishedCallback(DragDropFinished)))
				DragDropFinished(new DragDropFinishedArgs(data, SpecialDragDropEffects.Cancel));
		}

		private void DragDropFinished(DragDropFinishedArgs e)
		{
			try
			{
				if (e.Effects == SpecialDragDropEffects.Copy || e.Effects == SpecialDragDropEffects.Move)
				{
					AfterDragDropEventArgs args = new AfterDragDropEventArgs(glyphs, e.Effects);
					foreach (Glyph glyph in glyphs)
					{
						if (glyph != null && glyph.Editor != null)
							glyph.AfterDragDrop(args);
					}
					// A glyph brought from a table (the palette) finishes its own insert: a new
					// declaration's name, a pair of brackets; one brought alone opens its editor.
					foreach (Glyph glyph in glyphs)
					{
						if (glyph != null && glyph.Editor != null)
							glyph.AfterInsertedFromTable(glyphs.Length == 1, true, glyphs);
					}
				}
				else if (e.Effects == SpecialDragDropEffects.ContextMenu && contextMenuHandler != null)
				{
					contextMenuHandler(this, EventArgs.Empty);
				}
			}
			finally
			{
				control.UndoRedoEngine.EndUndoRedoOperation();
				glyphs = null;
				contextMenuHandler = null;
			}
		}
	}
}
