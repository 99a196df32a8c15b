/*
 * Passes the glyphs involved in a finished drag-and-drop and the resulting effects to handlers, as
 * read-only fields set by the constructor.
 */
using System;

using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
	public class AfterDragDropEventArgs : EventArgs {
		public readonly Glyph[] Glyphs;
		public readonly SpecialDragDropEffects Effects;
		public AfterDragDropEventArgs(Glyph[] glyphs, SpecialDragDropEffects effects) {
			Effects = effects;
			Glyphs = glyphs;
		}
	}
}
