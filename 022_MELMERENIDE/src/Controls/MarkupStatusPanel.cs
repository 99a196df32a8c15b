using System;
using System.Drawing;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
    /// <summary>
    /// Status bar panel whose text is markup, drawn by a <see cref="MarkupStringPainter"/> on one
    /// line, centred vertically. Plain text that may hold markup characters is escaped by the
    /// caller with <see cref="MarkupStringPainterBase.EscapeString"/>.
    /// </summary>
    public class MarkupStatusPanel : Crownwood.DotNetMagic.Controls.StatusPanel
    {
        // Lines never break: the width is unbounded, as in MarkupLabel without word wrap.
        private const int UnboundedWidth = int.MaxValue;

        private readonly MarkupStringPainter painter = new MarkupStringPainter();

        /// <summary>
        /// The width of the markup text, used when the panel is sized to its contents.
        /// </summary>
        public override int GetContentWidth(Graphics g)
        {
            Size size = painter.Measure(g, Text ?? String.Empty, Font, ForeColor, Point.Empty, new Size(UnboundedWidth, Height), StringAlignment.Near);
            return size.Width + Padding.Horizontal + 4;
        }

        protected override void PaintContent(Graphics g, Rectangle bounds)
        {
            string text = Text ?? String.Empty;
            Size maxSize = new Size(UnboundedWidth, bounds.Height);
            Size size = painter.Measure(g, text, Font, ForeColor, Point.Empty, maxSize, StringAlignment.Near);
            Point location = new Point(bounds.Left, bounds.Top + Math.Max(0, (bounds.Height - size.Height) / 2));
            // The text is clipped at the panel's right edge.
            Region oldClip = g.Clip;
            g.SetClip(bounds);
            painter.Paint(g, text, Font, ForeColor, location, maxSize, StringAlignment.Near);
            g.Clip = oldClip;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                painter.Dispose();
            base.Dispose(disposing);
        }
    }
}
