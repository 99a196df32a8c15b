using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A cell that shows a text, optionally after an image from an image list. Derived cells
	/// supply the text, font, color and image through the Current* members.
	/// </summary>
	public abstract class TreeCellText : TreeCell
	{
		#region Private members

		/// <summary>Space between the image and the text, and around the text.</summary>
		private const int	Gap = 2;

		bool	wordWrap = true;

		#endregion	// Private members

		#region Properties

		/// <summary>
		/// Gets or sets whether the text wraps onto more lines within the column's width. When it
		/// is false the text stays on one line and is cut with an ellipsis.
		/// </summary>
		public	bool	WordWrap
		{
			get	{ return wordWrap; }
			set
			{
				if ( value != wordWrap )
				{
					wordWrap = value;
					Measure();
				}
			}
		}

		#endregion	// Properties

		#region Overridables

		/// <summary>Gets the text shown in the cell.</summary>
		protected	abstract	string	CurrentText	{ get; }

		/// <summary>Gets the font of the text; the control's font by default.</summary>
		protected	virtual	Font	CurrentFont
		{
			get	{ return Item.TreeControl.Font; }
		}

		/// <summary>Gets the image list of the cell's image, or null for no image.</summary>
		protected	virtual	ImageList	CurrentImageList
		{
			get	{ return null; }
		}

		/// <summary>Gets the index of the cell's image in <see cref="CurrentImageList"/>; -1 for none.</summary>
		protected	virtual	int		CurrentImageIndex
		{
			get	{ return -1; }
		}

		/// <summary>Gets the color of the text; the control's fore color by default.</summary>
		protected	virtual	Color	TextColor
		{
			get	{ return Item.TreeControl.ForeColor; }
		}

		#endregion	// Overridables

		#region TreeCell overrides

		/// <summary>Returns the text itself.</summary>
		public override	string	ToReadableString()
		{
			string	text = CurrentText;
			return text != null ? text : string.Empty;
		}

		/// <summary>
		/// The height of the text (wrapped to the column's width when <see cref="WordWrap"/> is
		/// set), at least the image height, plus a gap above and below.
		/// </summary>
		protected override	int		GetContentHeight( Graphics g )
		{
			ImageList	imageList = CurrentImageList;
			int		imageWidth = imageList != null ? imageList.ImageSize.Width + Gap : 0;
			int		imageHeight = imageList != null ? imageList.ImageSize.Height : 0;

			// An empty text still takes one line.
			string	text = CurrentText;
			if ( string.IsNullOrEmpty( text ) )
				text = " ";
			TextFormatFlags	flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			Size	proposed = Size.Empty;
			if ( wordWrap )
			{
				int		width = ColumnWidth - imageWidth - 2 * Gap;
				proposed = new Size( width > 1 ? width : 1, int.MaxValue );
				flags |= TextFormatFlags.WordBreak;
			}
			else
				flags |= TextFormatFlags.SingleLine;
			int		textHeight = TextRenderer.MeasureText( g, text, CurrentFont, proposed, flags ).Height;

			return Math.Max( textHeight, imageHeight ) + 2 * Gap;
		}

		/// <summary>
		/// Draws the image at the left, vertically centred, and the text after it. Text of a
		/// selected item is drawn in the highlight text color while its selection is shown as
		/// active.
		/// </summary>
		protected override	void	Paint( Graphics g, Rectangle bounds )
		{
			int		x = bounds.Left + Gap;
			ImageList	imageList = CurrentImageList;
			if ( imageList != null )
			{
				int		index = CurrentImageIndex;
				if ( index >= 0 && index < imageList.Images.Count )
					imageList.Draw( g, x, bounds.Top + ( bounds.Height - imageList.ImageSize.Height ) / 2, index );
				x += imageList.ImageSize.Width + Gap;
			}

			string	text = CurrentText;
			if ( string.IsNullOrEmpty( text ) )
				return;

			TreeControl	tc = Item.TreeControl;
			Color	color = TextColor;
			if ( Item.IsSelected && ( tc.Focused || tc.AlwaysFocusSelection ) )
				color = SystemColors.HighlightText;

			TextFormatFlags	flags = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;
			flags |= wordWrap ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter;
			Rectangle	textBounds = new Rectangle( x, bounds.Top + Gap, bounds.Right - Gap - x, bounds.Height - 2 * Gap );
			TextRenderer.DrawText( g, text, CurrentFont, textBounds, color, flags );
		}

		#endregion	// TreeCell overrides
	}
}
