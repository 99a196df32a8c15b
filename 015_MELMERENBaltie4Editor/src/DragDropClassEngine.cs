using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Receiving side of drag and drop for a <see cref="BaltieEditorControl"/>: glyphs dropped in
	/// the editor's exchange format go in at the grid cell under the pointer, an end of line glyph
	/// among them opening a new row; the rest of the target row follows the last dropped glyph.
	/// The source removes its originals after a move (see BaltieEditorControl.DragDropFinished).
	/// </summary>
	internal class DragDropClassEngine : AbstractDragDropClassEngine
	{
		private bool forceBeginUpdate;

		/// <summary>
		/// Set by a drag that pastes; cleared when the drag ends.
		/// </summary>
		internal bool suppressLimit;

		public DragDropClassEngine(BaltieEditorControl editor) : base(editor)
		{
			CursorManager.UseGraphicCancelCursor = true;
			CursorManager.UseGraphicPlusCancelCursor = true;
			CursorManager.UseGraphicHoldCursor = true;
			CursorManager.UseGraphicPlusCursor = true;
		}

		public override string DataFormatName
		{
			get { return BaltieEditorControl.DataFormatName; }
		}

		public BaltieEditorControl Editor
		{
			get { return (BaltieEditorControl)DragDropControl; }
		}

		/// <summary>
		/// Gets or sets whether the drop runs inside an update of the editor that started the drag.
		/// </summary>
		public bool ForceBeginUpdate
		{
			get { return forceBeginUpdate; }
			set { forceBeginUpdate = value; }
		}

		protected override DragDropEffects GetEffect(DragEventArgs e)
		{
			if (Editor.IsReadOnly || Editor.IsViewerMode)
				return DragDropEffects.None;
			DragDropEffects effect = base.GetEffect(e);
			if (effect == DragDropEffects.None)
				return effect;
			GlyphExchange exchange = GlyphExchange.FromDataObject(e.Data, DataFormatName);
			if (exchange == null || exchange.NewGlyphs == null || !CanDropCount(exchange.NewGlyphs))
				return DragDropEffects.None;
			// Glyphs of another editor come as a copy: the program keeps the icons dragged into
			// the find dialog's boxes.
			if (exchange.AllowOnlyCopy || exchange.OldGlyphs == null
				|| exchange.OldGlyphs.Length > 0 && exchange.OldGlyphs[0].Editor != Editor)
				effect = (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy ? DragDropEffects.Copy : DragDropEffects.None;
			if (effect != DragDropEffects.None)
				exchange.InCopyState = effect == DragDropEffects.Copy;
			return effect;
		}

		/// <summary>
		/// Checks the editor's glyph limit (<see cref="BaltieEditorControl.MaxGlyphCount"/>; zero
		/// or less means none).
		/// </summary>
		private bool CanDropCount(Glyph[] glyphs)
		{
			int max = Editor.MaxGlyphCount;
			return max <= 0 || Editor.GetGlyphs().Length + glyphs.Length <= max;
		}

		protected override void OnDragDrop(object sender, DragEventArgs e)
		{
			try
			{
				e.Effect = GetEffect(e);
				if (e.Effect == DragDropEffects.None)
					return;
				GlyphExchange exchange = GlyphExchange.FromDataObject(e.Data, DataFormatName);
				// Each dropped glyph learns how it comes (a variable header copied from the
				// palette without Ctrl becomes a call of the variable).
				foreach (Glyph glyph in exchange.NewGlyphs)
				{
					ValidateDragDropTypeEventArgs args = new ValidateDragDropTypeEventArgs(Editor, e);
					args.OutputGlyph = glyph;
					glyph.ValidateDragDropType(args);
				}

				Point pt = Editor.PointToClient(new Point(e.X, e.Y));
				pt = Editor.ViewportToLogical(pt);
				if (!Drop(exchange, pt))
					e.Effect = DragDropEffects.None;
			}
			catch (Exception ex)
			{
				e.Effect = DragDropEffects.None;
				ReportError(ex);
			}
		}

		/// <summary>
		/// Puts the exchanged glyphs in at the logical point; false when the row's region refuses
		/// one of them.
		/// </summary>
		internal bool Drop(GlyphExchange exchange, Point logicalPoint)
		{
			BaltieEditorControl editor = Editor;
			Glyph[] glyphs = exchange.NewGlyphs;
			bool keepIndent = (exchange.Flags & IconCodeFragmentFlags.KeepSameIndent) == IconCodeFragmentFlags.KeepSameIndent;
			editor.BeginUpdate();
			try
			{
				Point at = editor.InsertAt(logicalPoint, true, !keepIndent);
				GlyphCollection row = editor.Rows[at.Y];
				int column = at.X;
				if (keepIndent && column <= row.Indent)
					column = 0;
				if (glyphs.Length > 0 && !row.CanInsertGlyph(glyphs[0], column))
					return false;

				if (Array.Find(glyphs, delegate(Glyph g) { return g is EndOfLineGlyph; }) == null)
				{
					row.InsertRange(column, glyphs);
				}
				else
				{
					Drop(glyphs, row, column, at.Y, keepIndent);
					row = glyphs[glyphs.Length - 1].GlyphCollection;
				}
				editor.CheckValidRowEndOfLine(row.Row);

				if (exchange.SelectGlyphsAfterDrop && glyphs.Length > 0)
					editor.SetSelection(glyphs[0], glyphs[glyphs.Length - 1]);
				return true;
			}
			finally
			{
				editor.EndUpdate();
			}
		}

		/// <summary>
		/// Puts glyphs holding end of line glyphs in: the rest of the row moves behind the last one.
		/// </summary>
		private void Drop(Glyph[] glyphs, GlyphCollection row, int column, int rowIndex, bool keepIndent)
		{
			BaltieEditorControl editor = Editor;
			Glyph[] rest = row.ToArray(column);
			row.RemoveRange(column);
			foreach (Glyph glyph in glyphs)
			{
				row.Add(glyph);
				if (glyph is EndOfLineGlyph)
				{
					rowIndex++;
					row = editor.AddNewRow(rowIndex, !keepIndent, false);
				}
			}
			row.InsertRange(row.Count, rest);
		}

		protected override void OnDragFinished(object sender, DragDropFinishedArgs e)
		{
			base.OnDragFinished(sender, e);
			suppressLimit = false;
		}
	}
}
