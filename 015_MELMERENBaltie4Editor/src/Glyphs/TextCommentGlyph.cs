/*
 * Shows a single-line comment whose text is the Text value of a TextCommentCommand, on a dark gray
 * background. It can be edited unless the owning editor is read-only or in viewer mode. Browsing
 * is on, so the shared arrow-key strategy can move the caret into and out of it. While a text box
 * edits it, the box shows the text; otherwise DrawContent draws the text itself, inset by the
 * margin.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Win32;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for TextCommentGlyph
	/// </summary>
	[Serializable]
	public class TextCommentGlyph : TextGlyph
	{
        #region Properties

		public override bool Editable
		{
			get 
			{
				// A glyph with no editor attached counts as editable.
				if (Editor != null)
				{
					if (Editor.IsReadOnly || Editor.IsViewerMode)
					{
						return false;
					}
				}
				return true;
			}
		}


        #endregion

        #region Constructors

		protected TextCommentGlyph(TextCommentCommand command): base(command)
		{
			BackColor = GraphicsTheme.DarkGray;
		}

		protected TextCommentGlyph(): this(new TextCommentCommand())
		{
		}

        #endregion

        #region Methods


		public override bool BrowsingEnabled
		{
			get 
			{ 
				return true;
			}
		}

		public override int ImageIndex
		{
			get { return 0; }
		}

		public TextCommentCommand TextCommentCommand
		{
			get {return (TextCommentCommand)IconCommand;}
		}

		public override IStringValue GetEditingStringValue()
		{
			return TextCommentCommand.Text;
		}


		protected override System.Drawing.Rectangle Margin
		{
			get
			{
				// TextGlyph reads X and Y as the left and top insets and subtracts Right (8) and
				// Bottom (2) from the width and height.
				return new System.Drawing.Rectangle(4, 1, 4, 1);
			}
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			if (e.IsPrinting || !this.IsEditing)
			{
				Rectangle bounds = e.Bounds;
				// Shrinking by 4 and 1 on each side and then shifting 1 pixel right lines the
				// drawn text up with the edit box that CalcGlyphEditorBounds places. For example,
				// bounds (0,0,100,20) become (4,1,92,18) and then start at X 5.
				bounds.Inflate(-4, -1);
				bounds.X += 1;
				// SelectionIndex and SelectionLength pass the highlight range set by
				// SetTextHighlightSelection, so a found match is painted in the highlight colours.
				Glyph.DrawString(e, e.Font, Text, bounds, e.ForeColor, e.ForeBrush, e.BackColor, e.BackBrush, Utilities.DrawTextFlags.NoPrefix | Utilities.DrawTextFlags.NoClip | Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.VCenter,
					true, SelectionIndex, SelectionLength, HighlightColor, HighlightTextColor);
			}
		}

        #endregion
	}
}
