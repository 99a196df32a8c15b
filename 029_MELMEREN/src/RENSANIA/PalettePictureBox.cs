/*
 * A picture box that renders an HLS colour palette. Hue runs from top to bottom, lightness runs
 * from left to right, and a gray column sits on the right. Each resize rebuilds the image. A
 * selection converts a position into a colour and a colour into a position, and a ring cursor is
 * drawn while the selected colour is not Empty.
 */
using System;
using MELMEREN.XUtility;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace RENSANIA
{
    class PalettePictureBox : PictureBox
    {
        /// <summary>
        /// Empty means nothing is selected, and OnPaint then draws no cursor.
        /// </summary>
        Color selectedColor = Color.Empty;
        public System.Drawing.Color SelectedColor
        {
            get { return selectedColor; }
            set 
            { 
                // Positions the cursor from the colour and repaints at once.
                selectedColor = value;
                PosFromColor(selectedColor, out selectedColorX, out selectedColorY);
                base.Refresh();
            }
        }


        private Color ColorFromPos(int x, int y)
        {
            XColorUtility.ColorAHLS c = new XColorUtility.ColorAHLS();
            // Maps the top row to 1 and the bottom row to 0.
            double h = 1 - (double)y / (double)(this.paletteHeight - 1);
            c.A = 1;
            if (x >= this.paletteWidth)
            {
                c.S = 0;
                c.L = h;
            }
            else
            {
                // Hue falls from 360 at the top to 0 at the bottom, so both ends are red, which
                // matches the band order in CreatePaletteImage.
                c.H = h * 360;
                c.L = (double)x / (double)(this.paletteWidth - 1);
                // Saturation peaks at 1 where lightness is 0.5 and falls to 0 at both edges. For
                // example, width 180 and x 45 give L of about 0.251 and S of about 0.503.
                if (c.L > 0.5) c.S = (1 - c.L) * 2;
                else c.S = (c.L) * 2;
            }
            return XColorUtility.ToARGB(c);
        }

        /// <summary>
        /// The inverse of ColorFromPos. Saturation is ignored except to detect gray, so colours
        /// that share hue and lightness land on the same point.
        /// </summary>
        private void PosFromColor(Color color, out int x, out int y)
        {
            XColorUtility.ColorAHLS c = XColorUtility.ToAHLS(color);

            double h;
            double l;
            // Gray colours go into the gray column, with lightness as the vertical position.
            if (c.S == 0)
            {
                h = c.L;
                // Chosen so that the x computed below comes out at about the middle of the gray
                // column.
                l = (double)(this.paletteWidth + this.grayColumnWidth / 2) / (double)(this.paletteWidth - 1);
            }
            else
            {
                h = c.H / 360;
                l = c.L;
            }
            // A truncating cast, so a round trip through ColorFromPos can land one pixel off.
            x = (int)(l * (this.paletteWidth - 1));
            y = (int)((1 - h) * (this.paletteHeight - 1));
        }

        int selectedColorX;
        public int SelectedColorX { get { return selectedColorX; } }
        int selectedColorY;
        public int SelectedColorY { get { return selectedColorY; } }

        /// <summary>
        /// Needs Image, which is created on resize. Clamps to the image bounds, then takes the
        /// colour from the clamped point, so a selected colour is always set afterwards.
        /// </summary>
        public void SetCursorPosition(int x, int y)
        {
            if (x < 0) this.selectedColorX = 0;
            else if (x >= this.Image.Width) this.selectedColorX = this.Image.Width - 1;
            else this.selectedColorX = x;

            if (y < 0) this.selectedColorY = 0;
            else if (y >= this.Image.Height) this.selectedColorY = this.Image.Height - 1;
            else this.selectedColorY = y;

            this.selectedColor = this.ColorFromPos(selectedColorX, selectedColorY);
            base.Refresh();
        }

        int paletteWidth;
        public int PaletteWidth { get { return paletteWidth; } }
        int paletteHeight;
        public int PaletteHeight { get { return paletteHeight; } }
        int grayColumnWidth;
        public int GrayColumnWidth { get { return grayColumnWidth; } }

        /// <summary>
        /// Fills band y, of height paletteHeight / 6, with a vertical gradient. It then overlays a
        /// fade from black to clear on the left half and a fade from clear to white on the right
        /// half.
        /// </summary>
        private void __DrawPalettePart(Graphics gimage, int y, Color fromColor, Color toColor)
        {
            // Each part is one pixel taller than the band, so it covers the first row of the band
            // below.
            int h = paletteHeight / 6;
            Bitmap blackLeftImage = new Bitmap(paletteWidth / 2, h + 1);
            Bitmap blackRightImage = new Bitmap(paletteWidth / 2, h + 1);
            using (Graphics g = Graphics.FromImage(blackLeftImage))
                g.FillRectangle(
                    new LinearGradientBrush(
                        new Rectangle(0, 0, paletteWidth/2, h + 1),
                        Color.Black,
                        Color.FromArgb(0, 0, 0, 0),
                        LinearGradientMode.Horizontal),
                    new Rectangle(0, 0, paletteWidth/2, h + 1));
            using (Graphics g = Graphics.FromImage(blackRightImage))
                g.FillRectangle(
                    new LinearGradientBrush(
                        new Rectangle(0, 0, paletteWidth/2, h + 1),
                        Color.FromArgb(0, 255, 255, 255),
                        Color.White,
                        LinearGradientMode.Horizontal),
                    new Rectangle(0, 0, paletteWidth/2, h + 1));
            gimage.FillRectangle(
                new LinearGradientBrush(new Rectangle(0, h * y, paletteWidth, h + 1), fromColor, toColor, LinearGradientMode.Vertical),
                new Rectangle(0, h * y, paletteWidth, h + 1));
            // Bands are drawn from the bottom up, so each band's extra row overwrites the top row
            // of the band below.
            gimage.DrawImage(blackLeftImage, 0, h * y);
            // Placed so the right overlay ends at the palette's right edge, even when the width is
            // odd.
            gimage.DrawImage(blackRightImage, paletteWidth - paletteWidth/2, h * y);
            blackLeftImage.Dispose();
            blackRightImage.Dispose();
        }

        private void CreatePaletteImage()
        {
            this.SuspendLayout();
            try
            {
                // Rounds the client height down to a multiple of six so all bands are equal. For
                // example, 200 becomes 198, which gives bands of 33. The height change raises
                // Resize again, and the second pass finds the height already even and stops.
                this.Height = this.Height - this.ClientSize.Height + this.ClientSize.Height / 6 * 6;
                this.Image = new Bitmap(this.ClientSize.Width, this.ClientSize.Height);
                using (Graphics g = Graphics.FromImage(this.Image))
                {
                    // One tenth of the width is kept for the gray column.
                    grayColumnWidth = this.ClientSize.Width / 10;
                    paletteWidth = this.ClientSize.Width - grayColumnWidth;
                    paletteHeight = this.ClientSize.Height;

                    // Leaves the last row out, so the black line below makes the bottom of the
                    // gray column pure black, the same as lightness 0 in ColorFromPos.
                    g.FillRectangle(
                        new LinearGradientBrush(
                            new Rectangle(paletteWidth, 0, grayColumnWidth, paletteHeight),
                            Color.White,
                            Color.Black,
                            90f),
                        new Rectangle(paletteWidth, 0, grayColumnWidth, paletteHeight - 1));
                    g.DrawLine(new Pen(Color.Black, 1f), paletteWidth, paletteHeight - 1, paletteWidth + grayColumnWidth, paletteHeight - 1);

                    // Bands run from the top as red to magenta, magenta to blue, blue to cyan,
                    // cyan to green, green to yellow and yellow to red.
                    this.__DrawPalettePart(g, 6 - 1, Color.Yellow, Color.Red);
                    this.__DrawPalettePart(g, 6 - 2, Color.FromArgb(0, 255, 0), Color.Yellow);
                    this.__DrawPalettePart(g, 6 - 3, Color.Cyan, Color.FromArgb(0, 255, 0));
                    this.__DrawPalettePart(g, 6 - 4, Color.Blue, Color.Cyan);
                    this.__DrawPalettePart(g, 6 - 5, Color.Magenta, Color.Blue);
                    this.__DrawPalettePart(g, 6 - 6, Color.Red, Color.Magenta);
                }
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Nested black, white and black rings keep the cursor visible on both light and dark
        /// colours.
        /// </summary>
        private void DrawCursor(Graphics g)
        {
            g.DrawEllipse(new Pen(Color.Black, 1f), selectedColorX - 3, selectedColorY - 3, 5, 5);
            g.DrawEllipse(new Pen(Color.White, 1f), selectedColorX - 4, selectedColorY - 4, 7, 7);
            g.DrawEllipse(new Pen(Color.Black, 1f), selectedColorX - 5, selectedColorY - 5, 9, 9);
        }
        
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.selectedColor != Color.Empty) 
                this.DrawCursor(e.Graphics);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Rebuilds the palette so its size always matches the control.
            this.CreatePaletteImage();
        }
    }
}
