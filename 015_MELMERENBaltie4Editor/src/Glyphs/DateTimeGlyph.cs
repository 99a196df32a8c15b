/*
 * Shows a date/time command as a text glyph whose editable string is the command's Text, drawn in
 * the string-literal colours beside an image from the theme image list. A lazily built static
 * Formats submenu lists the command's supported formats. When the context menu is assembled, the
 * glyph places the submenu at the top and records itself in the editor's memorizer. Choosing a
 * format then finds that glyph through the memo, records an undoable value change and writes the
 * format text. Empty, unedited text measures as width 1. While the inline editor is open on
 * screen, the literal background and text are not painted.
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
	public class DateTimeGlyph : TextGlyph
	{
		#region Contructors

		/// <summary>
		/// Protected serialization constructor.
		/// </summary>
		protected DateTimeGlyph() : this(new DateTimeCommand())
		{
		}

		#endregion

		#region Private Constants

		/// <summary>
		/// Memo key used to store the glyph that owns the currently built context menu.
		/// </summary>
		private static object contextMenuDateTimeGlyph = new object();
		#endregion

		#region Private Fields

		/// <summary>
		/// Shared across all DateTimeGlyph instances; built on first use by buildMenuCommmads.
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
		/// Associated DateTimeCommand with this glyph.
		/// </summary>
		public DateTimeCommand DateTimeCommand
		{
			get
			{
				// The cast relies on the glyph having been created with a DateTimeCommand.
				return (DateTimeCommand) IconCommand;
			}
		}

		public override IStringValue GetEditingStringValue()
		{
			return DateTimeCommand.Text;
		}

		#endregion

		#region Overriden

		#region UI initializations

		protected internal override void InitializeUIGlyphEditor(UIGlyphEditor glyphEditor)
		{
			base.InitializeUIGlyphEditor(glyphEditor);
			CurrentTextBaseEditor.BackColor = LiteralGlyph.StringLiteralColor;
		}

		#endregion

		#region Drawing

		protected override void DrawShadow(DrawGlyphEventArgs e)
		{
			base.DrawShadow(e);
			// The literal shadow is drawn only while editing on screen, narrowed by 39 on the
			// left, the same as the background.
			if (IsEditing && !e.IsPrinting)
			{
				Rectangle r = e.Bounds;
				r.X += 39;
				r.Width -= 39;
				LiteralGlyph.DrawStringLiteralShadow(e.Graphics, r);
			}
		}

		protected override void DrawBackground(DrawGlyphEventArgs e)
		{
			base.DrawBackground(e);
			// When editing on screen, the literal background is not drawn; printed output still
			// gets it.
			if (!e.IsPrinting && IsEditing)
			{
				return;
			}
			if (DesignMode)
			{
				return ;
			}
			Rectangle r = e.Bounds;
			// Shifting X by 39 and cutting Width by 39 keeps the right edge fixed, e.g. X 0 and
			// Width 80 become X 39 and Width 41.
			r.X += 39;
			r.Width -= 39;
			LiteralGlyph.DrawStringLiteralBackground(e.Graphics, r);
		}

		protected override Rectangle Margin
		{
			get
			{
				return new Rectangle(43, 1, 4, 1);
			}
		}

		/// <summary>
		/// If the Glyph contents is editable.
		/// </summary>
		public override bool Editable
		{
			get
			{
				if (Editor != null)
				{
					// Read-only or viewer-mode editors make the glyph non-editable, and this also
					// keeps the Formats submenu out of the context menu.
					if (Editor.IsReadOnly || Editor.IsViewerMode) 
					{
						return false;
					}
				}
				return true;
			}
		}

		protected internal override double MeasureGlyph(Graphics g)
		{
			// Returning 1 makes an empty glyph that is not being edited collapse, and
			// DrawContent's Width > 1 test then skips the text.
			if (DesignMode || (!IsEditing && (DateTimeCommand.Text.Value == null || DateTimeCommand.Text.Value.Length == 0)))
			{
				return 1;
			}
			return base.MeasureGlyph(g);
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			Rectangle r = e.Bounds;
			if (e.IsPrinting || !IsEditing)
			{
				if (Width > 1)
				{
					// Inflate trims 4 per side horizontally and 1 vertically, then the text area
					// starts 40 further right; X 0 and Width 80 become X 44 and Width 33.
					r.Inflate(-4, -1);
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
			// Drawn after the text, at a 1-pixel inset from the top-left corner.
			GraphicsTheme.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y + 1, ImageIndex);
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Protected constructor with initial IconCommand.
		/// </summary>
		/// <param name="command">DateTime command that will be associated with the glyph..</param>
		protected DateTimeGlyph(DateTimeCommand command) : base(command)
		{
		}


		#endregion

		#region Selection Validation

		protected internal override void ValidateSelection(ValidateSelectionArgs e)
		{
			base.ValidateSelection(e);
			if (Index + 1 < GlyphCollection.Count)
			{
				// The glyph right after this one is checked as a round bracket, so a selection
				// keeps the command together with the bracket that follows it.
				ParenthesisSelectionValidator.Instance.ValidateSelection(
					GlyphCollection[Index + 1],
					e,
					"RoundBracket"
					);
			}
		}

		#endregion

		#endregion

		#region ImageIndex value

		public override int ImageIndex
		{
			get
			{
				return 360;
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

			public FormatMenuItem(DateTimeFormatInfo formatInfo, EventHandler handler) : 
				base(formatInfo.FormatInput.Replace("&", "&&") + " - " + formatInfo.Description, handler)
			{
				dateTimeFormatInfo = formatInfo;
			}
		}

		private static void miFormatsGlyph_Click(object sender, EventArgs e)
		{
			// sender is the FormatMenuItem; its Parent is the Formats submenu, whose Parent is the
			// ContextMenu whose SourceControl is the editor holding the memo.
			DateTimeGlyph glyph = (DateTimeGlyph)((BaltieEditorControl)((ContextMenu)((MenuItem)((MenuItem)sender).Parent).Parent).SourceControl).ContextMenuStrategy.Memorizer.GetMemo(contextMenuDateTimeGlyph);
			DateTimeFormatInfo df = ((FormatMenuItem)sender).DateTimeFormatInfo;
			// Recording a ValueChangeCommand first lets undo restore the previous Text value.
			glyph.Editor.UndoRedoEngine.AddCommand(new ValueChangeCommand(glyph.Editor.CommandManager, "", glyph.DateTimeCommand.Text, df.FormatInput));
			glyph.DateTimeCommand.Text.Value = df.FormatInput;
		}

		private static void buildMenuCommmads()
		{
			// Built once; later calls reuse the same submenu and its items.
			if (miFormatsGlyph == null)
			{
				miFormatsGlyph = new MenuItem(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.DateTimeGlyph.Formats"));
				DateTimeFormatInfo[] dateTimeFormats = DateTimeCommand.GetSupportedFormats();
				foreach (DateTimeFormatInfo df in dateTimeFormats)
				{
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

		#endregion

		#region Context Menu

		/// <summary>
		/// Occurs when the context menu for glyph is being built and the glyph is selected.
		/// </summary>
		protected internal override void OnBuildContextMenu(IContextMenuProvider menu, Glyph[] glyphs)
		{
			buildMenuCommmads();
			if (Editable && glyphs != null)
			{
				// The submenu is offered for a single selected glyph, or for the active glyph
				// within a larger selection.
				if (glyphs.Length == 1 || this == Editor.ActiveGlyph)
				{
					// Contains stops a second DateTimeGlyph in the same selection from inserting
					// the submenu or overwriting the memo again.
					if (!menu.MenuItems.Contains(miFormatsGlyph))
					{
						if (menu.MenuItems.Count > 0)
						{
							// The separator is inserted only when other items exist; the submenu
							// inserted next at index 0 ends up above it.
							menu.MenuItems.Add(0, new MenuItem("-"));
						}
						miFormatsGlyph.Enabled = Editable;
						// Always add at the first possible position
						menu.MenuItems.Add(0, miFormatsGlyph);
						Editor.ContextMenuStrategy.Memorizer.SetMemo(contextMenuDateTimeGlyph, this);
					}
				}
			}
			// The base class adds its own entries after the Formats submenu has been placed.
			base.OnBuildContextMenu(menu, glyphs);
		}

		#endregion
	}
}
