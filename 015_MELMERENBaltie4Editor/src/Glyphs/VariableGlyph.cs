using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Base of the glyphs of variables (declaration and use): the picture of the variable's type in
	/// the first cell and its name after it. Find and replace marks a part of the name.
	/// </summary>
	[Serializable]
	public abstract class VariableGlyph : CachedImageGlyph, IHasStringValue
	{
		private int startIndex = -1;
		private int length = -1;

		protected VariableGlyph(IconCommand command) : base(command)
		{
		}

		/// <summary>
		/// Gets the name of the variable.
		/// </summary>
		public abstract IStringValue GetEditingStringValue();

		protected internal int SelectionIndex
		{
			get { return startIndex; }
		}

		protected internal int SelectionLength
		{
			get { return length; }
		}

		/// <summary>
		/// Marks a part of the name (-1 marks nothing); repaints only on a change.
		/// </summary>
		public void SetTextHighlightSelection(int startIndex, int length)
		{
			if (this.startIndex != startIndex || this.length != length)
			{
				this.startIndex = startIndex;
				this.length = length;
				Invalidate();
			}
		}

		/// <summary>
		/// Draws the name right of the picture's cell, vertically centred, with the marked part in
		/// the highlight colours.
		/// </summary>
		protected void DrawIdentifierString(DrawGlyphEventArgs e, Font font, string text, Rectangle bounds, Color foreColor, Brush foreBrush, Color backColor, Brush backBrush, int selectionIndex, int selectionLength)
		{
			Rectangle textBounds = new Rectangle(bounds.X + EditorGridWidth, bounds.Y, bounds.Width - EditorGridWidth, bounds.Height);
			if (textBounds.Width <= 0 || text == null || text.Length == 0)
				return;
			DrawString(e, font, text, textBounds, foreColor, foreBrush, backColor, backBrush,
				DrawTextFlags.DT_SINGLELINE | DrawTextFlags.DT_VCENTER | DrawTextFlags.DT_NOPREFIX | DrawTextFlags.DT_LEFT,
				true, selectionIndex, selectionLength, SystemColors.Highlight, SystemColors.HighlightText);
		}
	}
}
