/*
 * Paints a button entirely from images. It clears to BackColor, stretches one of three background
 * images chosen from CurrentState over the whole control, then centers the foreground image from
 * ImageList or Image. A disabled button draws only a grayed foreground image, with no background
 * image and no pressed offset.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	public class ImageButton : FlatButtonBase
	{
		#region Background images
		
		private Image defaultImage, checkedImage, overImage;

		[Category("Appearance")]
		[DefaultValue(null)]
		public virtual Image DefaultBackgroundImage
		{
			get { return defaultImage; }
			set
			{
				defaultImage = value;
				Invalidate();
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(null)]
		public virtual Image CheckedBackgroundImage
		{
			get { return checkedImage; }
			set
			{
				checkedImage = value;
				Invalidate();
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(null)]
		public virtual Image OverBackgroundImage
		{
			get { return overImage; }
			set
			{
				overImage = value;
				Invalidate();
			}
		}
		
		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			// clear
			using (Brush brush = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(brush, 0, 0, Width, Height);

			// Returns only after clearing, so an empty control is still filled with BackColor.
			if (Width == 0 || Height == 0)
				return;

			FlatButtonState state = CurrentState;

			if (Enabled)
			{
				Image image;
				// Pushed and Checked share the checked background; a state that matches none of
				// the cases draws no background.
				switch (state)
				{
					case FlatButtonState.Normal:
						image = defaultImage;
						break;
					case FlatButtonState.Checked:
						image = checkedImage;
						break;
					case FlatButtonState.Highlight:
						image = overImage;
						break;
					case FlatButtonState.Pushed:
						image = checkedImage;
						break;
					default:
						image = null;
						break;
				}

				if (image != null && image.Width != 0 && image.Height != 0 && Width != 0 && Height != 0)
					e.Graphics.DrawImage(image, 0, 0, Width, Height);

				// pressed flag
				int d = 0;
				if ((state & FlatButtonState.Checked) == FlatButtonState.Checked ||
					(state & FlatButtonState.Pushed) == FlatButtonState.Pushed)
					d = 1;

				// draw image 
				if (ImageList != null)
				{
					Size s = ImageList.ImageSize;

					// The ImageList branch runs whenever a list is set; nothing is drawn when
					// ImageIndex is -1.
					if (ImageIndex >= 0)
						ImageList.Draw(e.Graphics, (Width - s.Width) / 2 + d, (Height - s.Height) / 2 + d, ImageIndex);
				}
				else if (Image != null)
				{
					Size s = Image.Size;

					if (s.Width != 0 && s.Height != 0)
					{
						// This path moves the image right by d and widens the rectangle by d, with
						// no vertical shift. Example: a 40x30 pressed button with a 16x16 image
						// gives (13, 7, 17, 16).
						Rectangle rect = new Rectangle((Width - s.Width) / 2 + d, (Height - s.Height) / 2, s.Width + d, s.Height);

						if (rect.Height != 0 && rect.Width != 0)
							e.Graphics.DrawImage(Image, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel);
					}
				}
			}
			else
			{
				if (ImageList != null)
				{
					Size s = ImageList.ImageSize;

					if (ImageIndex >= 0)
						ControlPaint.DrawImageDisabled(e.Graphics, ImageList.Images[ImageIndex], (Width - s.Width) / 2, (Height - s.Height) / 2, BackColor);
				}
				else if (Image != null)
				{
					Size s = Image.Size;

					ControlPaint.DrawImageDisabled(e.Graphics, Image, (Width - s.Width) / 2, (Height - s.Height) / 2, BackColor);
				}
			}
		}
	}
}
