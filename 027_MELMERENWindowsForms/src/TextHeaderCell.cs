/*
 * Shows an optional image from an ImageList and a single line of text, both measured and painted
 * by ImageTextPainter so layout and drawing agree. Content sits inside an ExtentSize margin of
 * 4x4, with the image on the left and an ExtentSize.Width gap before the text when both are
 * present. Empty text is measured as a placeholder, so the cell keeps a width, and is outlined
 * with a dotted rectangle only while the header control is hovered. Paint and MeasureContent both
 * pass ImageIndex, Text and ShowImageOnly; subclasses supply Text and may override ImageIndex.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MELMEREN.Win32;

using Utilities = MELMEREN.Win32.Utilities;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Represents a <see cref="HeaderControl"/> cell that holds text and is able to reflect graphical imformation with image list provider.
	/// </summary>
	public abstract class TextHeaderCell : HeaderCell
	{
		static TextHeaderCell()
		{
			// One dotted pen, created once and shared by all cells.
			EmptyTextPen = new Pen(Color.Black);
			EmptyTextPen.DashStyle = DashStyle.Dot;
		}

		#region Public Classes
		public class ImageTextPainter : IImageTextPainter
		{
			protected TextHeaderCell cell;

			public ImageTextPainter(TextHeaderCell cell)
			{
				this.cell = cell;
			}

			protected void DrawImage(Graphics g, int imageIndex, int x, int y)
			{
				// An index out of the list's range, such as the default -1, draws nothing.
				if (this.cell.imageList != null && imageIndex >= 0 && imageIndex < this.cell.imageList.Images.Count)
				{
					this.cell.imageList.Draw(g, x, y, imageIndex);
				}
			}

			#region IImageTextPainter Members

			public Size MeasureImage(int imageIndex)
			{
				// Uses the list's ImageSize for any index, so a cell with an ImageList reserves
				// image space even with index -1.
				if (this.cell.imageList == null)
				{
					return Size.Empty;
				}
				else
				{
					return this.cell.imageList.ImageSize;
				}
			}

			public Size MeasureText(Graphics g, string text)
			{
				if (text == null || text.Length == 0)
				{
					// Placeholder keeps an empty cell wide enough to see and click.
					text = "---";
				}

				// DT_NOPREFIX measures '&' literally rather than as a mnemonic prefix.
				return Utilities.GDIMeasureText(g, this.cell.Font, text, new Size(0, 0), Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_NOPREFIX);
			}

			public Size MeasureComposite(Size imageSize, Size textSize)
			{
				Size outerExtentSize = TextHeaderCell.ExtentSize;
				int width = imageSize.Width + textSize.Width;
				Size size;

				// E.g. a 16x16 image and 40x13 text give 16 + 40 + 4 = 60 by 16, plus 8 each way
				// from the margins: 68x24.
				if (textSize.Width > 0 && imageSize.Width > 0)
				{
					width += TextHeaderCell.ExtentSize.Width;
				}

				size = new Size(width, Math.Max(imageSize.Height, textSize.Height));
				size += outerExtentSize + outerExtentSize;

				return size;
			}

			public Size Measure(Graphics g, int imageIndex, string text, bool imageOnly)
			{
				Size imageSize = this.MeasureImage(imageIndex);
				// Image-only mode measures no text, so no gap is added either.
				Size textSize = imageOnly ? Size.Empty : this.MeasureText(g, text);

				return this.MeasureComposite(imageSize, textSize);
			}

			public void Paint(Graphics g, Rectangle r, int imageIndex, string text, bool imageOnly, HeaderCellPaintFlags paintFlags)
			{
				Size outerExtentSize = TextHeaderCell.ExtentSize;
				Size imageSize;

				// Removes the outer margin so content is drawn in the same box that
				// MeasureComposite sized.
				r.Inflate(-outerExtentSize.Width, -outerExtentSize.Height);

				imageSize = this.MeasureImage(imageIndex);

				this.DrawImage(g, imageIndex, r.X, r.Y);

				if (!imageOnly)
				{
					int imageWidth = imageSize.Width;

					// Text starts after the image plus the gap, matching MeasureComposite.
					if (imageWidth > 0)
					{
						imageWidth += TextHeaderCell.ExtentSize.Width;
					}

					r.X += imageWidth;
					r.Width -= imageWidth;
	
					if (text != null && text.Length > 0)
					{
						Utilities.GDIDrawText(g, this.cell.Font, text, r, this.cell.TextColor, Utilities.DrawTextFlags.DT_VCENTER | Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_NOPREFIX);
					}
					else if ((paintFlags & HeaderCellPaintFlags.HeaderControlHovered) != 0)
					{
						// Hover outline shows where empty text would go.
						g.DrawRectangle(TextHeaderCell.EmptyTextPen, r);
					}
				}
			}

			#endregion
		}
		#endregion

		private ImageList imageList;
		private bool showImageOnly;
		private Font font;
		private Color textColor = Color.Black;
		
		protected readonly ImageTextPainter painter;

		protected static readonly Size ExtentSize = new Size(4, 4);
		private static readonly Pen EmptyTextPen;

		protected TextHeaderCell()
		{
			// The painter reads imageList, Font and TextColor on every call, so changes appear on
			// the next paint or measure.
			this.painter = new ImageTextPainter(this);
		}

		public ImageList ImageList
		{
			get {return this.imageList;}
			set
			{
				if (value != this.imageList)
				{
					this.imageList = value;
				}
			}
		}

		public virtual int ImageIndex
		{
			get {return -1;}
		}

		public bool ShowImageOnly
		{
			get {return this.showImageOnly;}
			set
			{
				if (value != this.showImageOnly)
				{
					this.showImageOnly = value;
				}
			}
		}

		public Font Font
		{
			// A cell without its own font uses Control.DefaultFont.
			get {return this.font == null ? Control.DefaultFont : this.font;}
			set
			{
				if (value != this.font)
				{
					this.font = value;
				}
			}
		}

		public Color TextColor
		{
			get {return this.textColor;}
			set
			{
				// No repaint here; EditorListBox relies on this to swap the color just for a row
				// while painting it.
				this.textColor = value;
			}
		}

		#region Overridable Accessors
		public abstract string Text {get; set;}
		#endregion

		/// <exclude />
		protected internal override void Paint(PaintEventArgs e, Rectangle rect, HeaderCellPaintFlags paintFlags)
		{
			this.painter.Paint(e.Graphics, rect, this.ImageIndex, this.Text, this.showImageOnly, paintFlags);
		}

		/// <exclude />
		protected override void MeasureContent(MeasureData data)
		{
			// Writes the measured size into data, which HeaderCell.MeasureCell then compares with
			// the old size.
			data.Size = this.painter.Measure(data.Graphics, this.ImageIndex, this.Text, this.showImageOnly);
		}
	}
}
