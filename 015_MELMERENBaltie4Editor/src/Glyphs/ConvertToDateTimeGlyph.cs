/*
 * Shows a convert-to-date/time command as a text glyph: its editable text is the command's Text
 * value, drawn in the string-literal style next to an image from the theme image list. A Formats
 * submenu shared by every instance is built on the first context-menu request. OnBuildContextMenu
 * puts that submenu at the top of the menu and memorizes the glyph, and the static click handler
 * reads the memo back to apply the chosen format with an undo entry. MeasureGlyph shrinks the
 * glyph to width 1 when its text is empty and not being edited. While the inline editor is open on
 * screen, the drawing overrides skip the literal background and the text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.IDE;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using DrawTextFlags = MELMEREN.Win32.Utilities.DrawTextFlags;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class ConvertToDateTimeGlyph : TextGlyph
	{
		#region Contructors

		/// <summary>
		/// Protected serialization constructor.
		/// </summary>
		protected ConvertToDateTimeGlyph() : this(new ConvertToDateTimeCommand())
		{
		}

		/// <summary>
		/// Protected constructor with initial IconCommand.
		/// </summary>
		protected ConvertToDateTimeGlyph(ConvertToDateTimeCommand command) : base(command)
		{
		}


		#endregion

		#region Private Constants

		/// <summary>
		/// Key under which the editor's context-menu memorizer stores the glyph that built the
		/// menu, so the static click handler can find it.
		/// </summary>
		private static object contextMenuDateTimeGlyph = new object();
		#endregion

		#region Private Fields

		/// <summary>
		/// Static, so one submenu instance is shared by every glyph of this type, and it is created
		/// only once.
		/// </summary>
		private static MenuItem miFormatsGlyph;

		#endregion

		#region Enhanced features

		/// <summary>
		/// Indicates if browsing button should be displayed.
		/// </summary>
		public override bool BrowsingEnabled
		{
			get { return false; }
		}

		/// <summary>
		/// If the Glyph contents is editable.
		/// </summary>
		public override bool Editable
		{
			get
			{
				// With no Editor attached, the glyph counts as editable.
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

		/// <summary>
		/// Associated ConvertToDateTimeCommand with this glyph.
		/// </summary>
		public ConvertToDateTimeCommand ConvertToDateTimeCommand
		{
			get
			{
				return (ConvertToDateTimeCommand) IconCommand;
			}
		}

		public override IStringValue GetEditingStringValue()
		{
			return ConvertToDateTimeCommand.Text;
		}

		#endregion

		#region Overriden

		protected override Rectangle Margin
		{
			get
			{
				return new Rectangle(43, 1, 4, 1);
			}
		}

		protected internal override double MeasureGlyph(Graphics g)
		{
			// Design mode, or empty or null text outside editing, measures as 1, so the glyph
			// collapses to the width of its image area plus margins.
			if (DesignMode || (!IsEditing && (ConvertToDateTimeCommand.Text.Value == null || ConvertToDateTimeCommand.Text.Value.Length == 0)))
			{
				return 1;
			}
			return base.MeasureGlyph(g);
		}

		private static void miFormatsGlyph_Click(object sender, EventArgs e)
		{
			// Walks the menu chain from the clicked format item to the Formats submenu, then to
			// the ContextMenu, then to its source editor control, and reads back the glyph that
			// OnBuildContextMenu memorized.
			ConvertToDateTimeGlyph glyph = (ConvertToDateTimeGlyph)((BaltieEditorControl)((ContextMenu)((MenuItem)((MenuItem)sender).Parent).Parent).SourceControl).ContextMenuStrategy.Memorizer.GetMemo(contextMenuDateTimeGlyph);
			DateTimeFormatInfo df = ((FormatMenuItem)sender).DateTimeFormatInfo;
			// The undo command is queued before the value changes, so undo can restore the text
			// this assignment replaces.
			glyph.Editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(glyph.Editor.CommandManager, "", glyph.ConvertToDateTimeCommand.Text, df.FormatInput));
			glyph.ConvertToDateTimeCommand.Text.Value = df.FormatInput;
		}

		private static void buildMenuCommmads()
		{
			if (miFormatsGlyph == null)
			{
				miFormatsGlyph = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.ConvertToDateTimeGlyph.Formats"));
				DateTimeFormatInfo[] dateTimeFormats = ConvertToDateTimeCommand.GetSupportedFormats();
				foreach (DateTimeFormatInfo df in dateTimeFormats)
				{
					// Empty format entries become separator lines instead of selectable formats.
					if (df.IsEmpty)
					{
						miFormatsGlyph.MenuItems.Add("-");
					}
					else
					{
						miFormatsGlyph.MenuItems.Add(new FormatMenuItem(df, new EventHandler(miFormatsGlyph_Click)));
					}
				}
			}
		}

		/// <summary>
		/// Occurs when the context menu for glyph is being built and the glyph is selected.
		/// </summary>
		protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
		{
			buildMenuCommmads();
			if (Editable && glyphs != null)
			{
				// A multi-glyph selection gets the submenu only through its active glyph.
				if (glyphs.Length == 1 || this == Editor.ActiveGlyph)
				{
					// With several glyphs of this type selected, only the first one to build the
					// menu inserts the shared submenu and sets the memo.
					if (!menu.MenuItems.Contains(miFormatsGlyph))
					{
						if (menu.MenuItems.Count > 0)
						{
							// Index 0 is taken again below, so the submenu lands above this
							// separator and ahead of the existing items.
							menu.MenuItems.Add(0, new MenuItem("-"));
						}
						miFormatsGlyph.Enabled = Editable;
						// Always add at the first possible position
						menu.MenuItems.Add(0, miFormatsGlyph);
						Editor.ContextMenuStrategy.Memorizer.SetMemo(contextMenuDateTimeGlyph, this);
					}
				}
			}
			base.OnBuildContextMenu(menu, glyphs);
		}

		#region UI initializations

		protected internal override void InitializeUIGlyphEditor(UIGlyphEditor glyphEditor)
		{
			base.InitializeUIGlyphEditor(glyphEditor);
			// The inline text editor takes the string-literal colour, so editing looks like the
			// drawn literal.
			CurrentTextBaseEditor.BackColor = LiteralGlyph.StringLiteralColor;
		}

		#endregion

		#region Selection Validation

		protected internal override void ValidateSelection(ValidateSelectionArgs e)
		{
			base.ValidateSelection(e);
			// Only a glyph with a successor is checked; the next glyph is handed to the
			// round-bracket validator. The last glyph in the collection skips this step.
			if (Index + 1 < GlyphCollection.Count)
			{
				ParenthesisSelectionValidator.Instance.ValidateSelection(
					GlyphCollection[Index + 1],
					e,
					"RoundBracket"
					);
			}
		}

		#endregion


		#region Drawing

		protected override void DrawShadow(DrawGlyphEventArgs e)
		{
			base.DrawShadow(e);
			if (IsEditing && !e.IsPrinting)
			{
				Rectangle r = e.Bounds;
				// Moves the left edge 39 right and keeps the right edge, e.g. X 10 and Width 100
				// become X 49 and Width 61, still ending at 110.
				r.X += 39;
				r.Width -= 39;
				LiteralGlyph.DrawStringLiteralShadow(e.Graphics, r);
			}
		}

		protected override void DrawBackground(DrawGlyphEventArgs e)
		{
			base.DrawBackground(e);
			// While the editor is open on screen, the literal background is left to the editor;
			// printing always draws it.
			if (!e.IsPrinting && IsEditing)
			{
				return;
			}
			if (DesignMode)
			{
				return ;
			}
			Rectangle r = e.Bounds;
			r.X += 39;
			r.Width -= 39;
			LiteralGlyph.DrawStringLiteralBackground(e.Graphics, r);
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			Rectangle r = e.Bounds;
			if (e.IsPrinting || !IsEditing)
			{
				// This test pairs with MeasureGlyph's collapsed width of 1: there is no room for
				// text, so only the image is drawn.
				if (Width > 1)
				{
					r.Inflate(-4, -1);
					// After Inflate, X 10 and Width 100 become X 14 and Width 92, then X 54 and
					// Width 53.
					r.X += 40;
					r.Width -= 39;
					Glyph.DrawString(
						e,
						e.Font,
						VisibleText,
						r,
						e.ForeColor,
						e.ForeBrush,
						LiteralGlyph.StringLiteralColor,
						LiteralGlyph.StringLiteralBrush,
						DrawTextFlags.VCenter | DrawTextFlags.SingleLine | DrawTextFlags.NoClip | DrawTextFlags.NoPrefix,
						false,
						SelectionIndex,
						SelectionLength,
						HighlightColor,
						HighlightTextColor
						);
				}
			}
			// The image is drawn in every state, including during editing and in design mode.
			GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, ImageIndex);
		}
		#endregion

		#endregion

		#region ImageIndex value

		public override int ImageIndex
		{
			get
			{
				return 358;
			}
		}
		#endregion

		#region Formats

		private class FormatMenuItem : MenuItem
		{
			private DateTimeFormatInfo dateTimeFormatInfo;

			public DateTimeFormatInfo DateTimeFormatInfo
			{
				get
				{
					return dateTimeFormatInfo;
				}
			}

			/// <summary>
			/// A single '&amp;' is doubled so that the menu shows it literally instead of treating
			/// it as an access-key marker.
			/// </summary>
			public FormatMenuItem(DateTimeFormatInfo formatInfo, EventHandler handler) : 
				base(formatInfo.FormatInput.Replace("&", "&&") + " - " + formatInfo.Description, handler)
			{
				dateTimeFormatInfo = formatInfo;
			}
		}
		#endregion
	}
}
