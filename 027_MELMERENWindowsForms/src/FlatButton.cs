/*
 * Paints a flat or classic push button with optional theme support, a text label and an image,
 * using the hover and press state kept by FlatButtonBase. DrawButton receives the state flags
 * computed by the base class and paints in four passes. First comes a background, taken from the
 * theme or from plain GDI+ fills. Then the text, placed from TextAlign with fixed 5-pixel margins,
 * and the image, placed beside the text or in its place. Last, when no theme is used, a 3D border
 * shows hover or press. A single ImageAttributes, built once in the static constructor, draws
 * images at reduced opacity while the pointer is not over the button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using MELMEREN.Win32;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
    public class FlatButton : FlatButtonBase
    {
        private bool visualStyleEnabled = true;
        private bool flat = true;
        /// <summary>
        /// Size used for layout. It is the ImageList's common size when a list and an index are
        /// set, otherwise the Image's own size, otherwise Size.Empty, so the text layout reserves
        /// no room for an image.
        /// </summary>
        protected virtual Size ImageSize
        {
            get
            {
                if (ImageList != null && ImageIndex != -1)
                    return ImageList.ImageSize;

                if (Image != null)
                    return Image.Size;

                return Size.Empty;
            }
        }
        protected int ClientWidth
        {
            get { return ClientSize.Width; }
        }
        protected int ClientHeight
        {
            get { return ClientSize.Height; }
        }
        protected virtual bool ContainsImage
        {
            // True under the same conditions that make ImageSize non-empty, checked in the same
            // order.
            get { return (ImageList != null && (ImageIndex != -1)) || (Image != null); }
        }
        /// <summary>
        /// Re-declared only to attach a designer category; reads and writes go to the base Text.
        /// </summary>
        [Category("Apperance")]
        public new string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }
        /// <summary>
        /// When false, DrawButton takes the plain GDI+ path even if the application is themed;
        /// changing it repaints the button.
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool VisualStyleEnabled
        {
            get { return visualStyleEnabled; }
            set
            {
                if (visualStyleEnabled != value)
                {
                    visualStyleEnabled = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Selects the TOOLBAR theme class instead of BUTTON. Without a theme it selects the
        /// hover-only fills and 3D borders instead of ControlPaint.DrawButton.
        /// </summary>
        [Category("Appearance"), DefaultValue(true)]
        public bool Flat
        {
            get { return flat; }
            set
            {
                if (flat != value)
                {
                    flat = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Overrides the hook that the base class calls from OnPaint with CurrentState. The state
        /// argument drives the pushed fill, the 1-pixel content offset and the borders, while the
        /// live IsOver, IsButtonDown, Pushed and Enabled properties drive the theme part state and
        /// the non-flat classic face.
        /// </summary>
        protected override void DrawButton(PaintEventArgs e, FlatButtonState state)
        {
            VisualStyles vsRender = null;

            bool containsImage = ContainsImage;
            Size imageSize = ImageSize;

            // Falls back to plain drawing when the application is unthemed, themes are switched
            // off for this button, or OpenTheme returns null. The assignment inside the condition
            // runs only when the first two tests pass, so vsRender stays null on those fallbacks
            // and is disposed at the end only if it was opened.
            if (!VisualStyles.IsAppThemed ||
                !VisualStyleEnabled ||
                (vsRender = VisualStyles.OpenTheme(this, Flat ? "TOOLBAR" : "BUTTON")) == null)
            {
                // none visual styles

                if ((state & FlatButtonState.Pushed) == FlatButtonState.Pushed)
                {
                    // A pushed button gets a 50% checkerboard of BackColor and its lightest tint,
                    // whether flat or not.
                    using (Brush brush = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.Percent50, BackColor, ControlPaint.LightLight(BackColor)))
                        e.Graphics.FillRectangle(brush, 0, 0, ClientWidth, ClientHeight);
                }
                else if (Flat)
                {
                    // Flat buttons show a lighter fill only while hovered; their raised or sunken
                    // edge is added after the content.
                    if (IsOver)
                    {
                        using (Brush brush = new SolidBrush(ControlPaint.Light(BackColor)))
                            e.Graphics.FillRectangle(brush, 0, 0, ClientWidth, ClientHeight);
                    }
                    else
                    {
                        using (Brush brush = new SolidBrush(BackColor))
                            e.Graphics.FillRectangle(brush, 0, 0, ClientWidth, ClientHeight);
                    }
                }
                else
                {
                    // Disabled wins over the pressed look, and a button held down after the
                    // pointer has left it is drawn raised unless Pushed is set. Example: enabled,
                    // button down and over, Pushed false gives Checked.
                    ButtonState bstate = ButtonState.Normal;

                    if (!Enabled)
                        bstate = ButtonState.Inactive;
                    else if (IsButtonDown && IsOver)
                        bstate |= ButtonState.Checked;

                    if (Pushed)
                        bstate |= ButtonState.Pushed;

                    // Draws the classic 3D face over the whole client area, so no separate fill is
                    // needed.
                    ControlPaint.DrawButton(e.Graphics, 0, 0, ClientWidth, ClientHeight, bstate);
                }
            }
            else
            {
                if (vsRender == null)
                    vsRender = VisualStyles.OpenTheme(this, Flat ? "TOOLBAR" : "BUTTON");

                // Lets the parent show through the theme part's transparent areas before the part
                // itself is drawn.
                vsRender.DrawThemeParentBackground(e.Graphics, new Rectangle(0, 0, ClientWidth, ClientHeight));

                // Later assignments override earlier ones, so the priority is Disabled, then
                // Pressed, then Hot, then Normal; a disabled button under the pointer is drawn
                // Disabled.
                VisualStyles.PushButtonStates vsState = VisualStyles.PushButtonStates.Normal;
                if (IsOver)
                    vsState = VisualStyles.PushButtonStates.Hot;

                if ((IsButtonDown && IsOver) || Pushed)
                    vsState = VisualStyles.PushButtonStates.Pressed;

                if (!Enabled)
                    vsState = VisualStyles.PushButtonStates.Disabled;

                vsRender.DrawThemeBackground(e.Graphics, (int)VisualStyles.ButtonParts.PushButton, (int)vsState, new Rectangle(0, 0, ClientWidth, ClientHeight));

            }

            // pressed flag
            int dx = 0;
            // Checked or pushed content is shifted one pixel right and down to look pressed in.
            if ((state & FlatButtonState.Checked) == FlatButtonState.Checked ||
                (state & FlatButtonState.Pushed) == FlatButtonState.Pushed)
                dx = 1;

            using (StringFormat sf = new StringFormat())
            {
                // The row of TextAlign gives the vertical alignment. A value combining several
                // ContentAlignment flags matches no case and throws, ending the paint.
                switch (TextAlign)
                {
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.TopRight:
                        sf.LineAlignment = StringAlignment.Near;
                        break;
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.MiddleRight:
                        sf.LineAlignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.BottomLeft:
                    case ContentAlignment.BottomCenter:
                    case ContentAlignment.BottomRight:
                        sf.LineAlignment = StringAlignment.Far;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("TextAlign", TextAlign, string.Empty);
                }

                // The column of TextAlign gives the horizontal alignment.
                switch (TextAlign)
                {
                    case ContentAlignment.TopRight:
                    case ContentAlignment.MiddleRight:
                    case ContentAlignment.BottomRight:
                        sf.Alignment = StringAlignment.Far;
                        break;
                    case ContentAlignment.TopCenter:
                    case ContentAlignment.MiddleCenter:
                    case ContentAlignment.BottomCenter:
                        sf.Alignment = StringAlignment.Center;
                        break;
                    case ContentAlignment.TopLeft:
                    case ContentAlignment.MiddleLeft:
                    case ContentAlignment.BottomLeft:
                        sf.Alignment = StringAlignment.Near;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("TextAlign", TextAlign, string.Empty);
                }


                // Stays empty when Text is empty, which later tells the image to center itself in
                // the whole client area.
                Rectangle textRect = Rectangle.Empty;
                if (Text.Length != 0)
                {
                    // The layout box is exactly the measured text size rounded up, so the
                    // StringFormat alignment only acts inside it; the box position comes from the
                    // switches below.
                    SizeF size = e.Graphics.MeasureString(Text, Font);
                    textRect.Size = Size.Ceiling(size);

                    switch (sf.Alignment)
                    {
                        case StringAlignment.Center:
                            // Centering adds half the image width, so the text moves right to
                            // leave room for the image on its left. Example: width 100, text 40,
                            // image 16 gives X = (100 - 40 + 16) / 2 = 38, and the image then
                            // starts at 38 - 16 - 5 = 17.
                            textRect.X = (ClientWidth - textRect.Width + ImageSize.Width) / 2;
                            break;
                        case StringAlignment.Far:
                            // Right-aligned text keeps a 5-pixel right margin; no room is reserved
                            // here, and the image is still drawn to the left of the text.
                            textRect.X = ClientWidth - textRect.Width - 5;
                            break;
                        case StringAlignment.Near:

                            // Left-aligned text starts at 5 pixels, or after the image plus
                            // another 5-pixel gap. With a 16-pixel image X becomes 26 and the
                            // image lands back at 5.
                            textRect.X = 5;

                            if (imageSize.Width != 0)
                                textRect.X += imageSize.Width + 5;

                            break;

                    }

                    switch (sf.LineAlignment)
                    {
                        case StringAlignment.Center:
                            // Top and bottom alignment use the same 5-pixel margin; the image is
                            // later centered on the text's vertical middle.
                            textRect.Y = (ClientHeight - textRect.Height) / 2;
                            break;
                        case StringAlignment.Far:
                            textRect.Y = ClientHeight - textRect.Height - 5;
                            break;
                        case StringAlignment.Near:
                            textRect.Y = 5;
                            break;
                    }

                    textRect.X += dx;
                    textRect.Y += dx;

                    // Disabled text uses the system gray text color instead of ForeColor.
                    if (Enabled)
                    {
                        using (SolidBrush brush = new SolidBrush(ForeColor))
                            e.Graphics.DrawString(Text, Font, brush, textRect, sf);
                    }
                    else
                    {
                        using (SolidBrush brush = new SolidBrush(SystemColors.GrayText))
                            e.Graphics.DrawString(Text, Font, brush, textRect, sf);
                    }
                }

                // draw image
                if (containsImage)
                {
                    Rectangle imageRect;

                    // Without text the image is centered in the client area with the pressed
                    // offset. With text it sits 5 pixels left of the text and inherits the offset
                    // already added to textRect.
                    if (textRect.IsEmpty)
                    {
                        imageRect = new Rectangle((ClientWidth - imageSize.Width) / 2 + dx, (ClientHeight - imageSize.Height) / 2 + dx, imageSize.Width, imageSize.Height);
                    }
                    else
                    {
                        imageRect = new Rectangle(textRect.Left - imageSize.Width - 5, textRect.Top + (textRect.Height - imageSize.Height) / 2, imageSize.Width, imageSize.Height);
                    }


                    DrawImage(imageRect, e.Graphics);
                }
            }


            // Borders are drawn only on the plain path, and only for enabled flat buttons outside
            // the designer. Hover gets a raised edge and checked or pushed gets a sunken one, so a
            // pushed button shows the sunken edge over its checkerboard.
            if (!VisualStyles.IsAppThemed ||
                !VisualStyleEnabled ||
                vsRender == null)
            {
                if (Enabled && !DesignMode && Flat)
                {
                    if ((state & FlatButtonState.Highlight) == FlatButtonState.Highlight)
                        ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, 0, ClientWidth, ClientHeight), Border3DStyle.RaisedInner);

                    if ((state & FlatButtonState.Checked) == FlatButtonState.Checked ||
                        (state & FlatButtonState.Pushed) == FlatButtonState.Pushed)
                        ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, 0, ClientWidth, ClientHeight), Border3DStyle.SunkenInner);
                }
            }

            // Releases the theme handle opened for this paint; a new one is opened on every paint.
            if (vsRender != null)
                vsRender.Dispose();
        }


        /// <summary>
        /// Draws Image at rect. An enabled button draws it at 85% opacity through the shared
        /// attributes unless hovered, where it is fully opaque. A disabled button draws a grayed
        /// copy at the rectangle's top-left corner in its native size.
        /// </summary>
        protected virtual void DrawImage(Rectangle rect, Graphics g)
        {
            if (Enabled)
            {
                // Thread-abort and interrupt exceptions, including XThreadAbortException, are
                // rethrown. Any other drawing failure is reported as nonfatal and the rest of the
                // paint continues.
                try
                {
                    if (!IsOver)
                        g.DrawImage(Image, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel, attr);
                    else
                        g.DrawImage(Image, rect, 0, 0, rect.Width, rect.Height, GraphicsUnit.Pixel);
                }
                catch(System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch(System.Threading.ThreadInterruptedException)
                {
                    throw;
                }
                catch(MELMEREN.XUtility.XThreadAbortException)
                {
                    throw;
                }
                catch(Exception ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                }
            }
            else
            {
                try
                {
                    ControlPaint.DrawImageDisabled(g, Image, rect.X, rect.Y, BackColor);
                }
                catch(System.Threading.ThreadAbortException)
                {
                    throw;
                }
                catch(System.Threading.ThreadInterruptedException)
                {
                    throw;
                }
                catch(MELMEREN.XUtility.XThreadAbortException)
                {
                    throw;
                }
                catch(Exception ex)
                {
                    ErrorReportingLogger.ReportNonfatalException(ex);
                }
            }
        }

        /// <summary>
        /// Runs once, before the first FlatButton is used, and builds the attributes shared by
        /// every instance. An identity ColorMatrix with Matrix33 set to 0.85 keeps the colors and
        /// scales alpha to 85%.
        /// </summary>
        static FlatButton()
        {
            attr = new ImageAttributes();
            ColorMatrix matrix = new ColorMatrix();
            matrix.Matrix33 = 0.85f;
            attr.SetColorMatrix(matrix);
        }
        /// <summary>
        /// Built by the static constructor and read by every instance's DrawImage.
        /// </summary>
        static ImageAttributes attr;
    }
}
