using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A <see cref="FloatWindow"/> that places itself beside a rectangle of an anchor control:
    /// below, above, right or left of it, as <see cref="RectAnchorPreferences"/> asks, moved by
    /// <see cref="AnchorOffset"/> and kept on the screen.
    /// </summary>
    public class RectAnchoredWindow : FloatWindow
    {
        private Control anchorControl;
        private Rectangle anchorRectangle;
        private RectAnchorPreferences anchorPreferences = RectAnchorPreferences.Bottom;
        private Point anchorOffset;

        /// <summary>
        /// Creates a window that positions itself by its anchor.
        /// </summary>
        public RectAnchoredWindow()
        {
            StartPosition = FormStartPosition.Manual;
            ControlBox = false;
            MinimizeBox = false;
            MaximizeBox = false;
        }

        /// <summary>
        /// Gets or sets the offset added to the position computed from the anchor.
        /// </summary>
        [Browsable(false)]
        public Point AnchorOffset
        {
            get { return anchorOffset; }
            set
            {
                anchorOffset = value;
                UpdateAnchoredLocation();
            }
        }

        /// <summary>
        /// Sets the control in whose client coordinates the anchor rectangle is given.
        /// </summary>
        public void SetAnchorSettings(Control anchorControl)
        {
            this.anchorControl = anchorControl;
            UpdateAnchoredLocation();
        }

        /// <summary>
        /// Places the window beside <paramref name="anchorRectangle"/> on the preferred side.
        /// </summary>
        public void SetAnchorSettings(Rectangle anchorRectangle, RectAnchorPreferences anchorPreferences)
        {
            this.anchorRectangle = anchorRectangle;
            this.anchorPreferences = anchorPreferences;
            UpdateAnchoredLocation();
        }

        /// <summary>
        /// Places the window beside <paramref name="anchorRectangle"/> of
        /// <paramref name="anchorControl"/> on the preferred side.
        /// </summary>
        public void SetAnchorSettings(Control anchorControl, Rectangle anchorRectangle, RectAnchorPreferences anchorPreferences)
        {
            this.anchorControl = anchorControl;
            SetAnchorSettings(anchorRectangle, anchorPreferences);
        }

        /// <summary>
        /// Moves the window to its place beside the anchor rectangle.
        /// </summary>
        protected void UpdateAnchoredLocation()
        {
            Rectangle anchor = anchorRectangle;
            if (anchorControl != null)
            {
                if (anchorControl.IsDisposed || !anchorControl.IsHandleCreated)
                    return;
                anchor = anchorControl.RectangleToScreen(anchor);
            }
            Rectangle screen = Screen.FromRectangle(anchor).WorkingArea;
            Size size = Size;

            RectAnchorPreferences position = anchorPreferences & RectAnchorPreferences.PositionMask;
            bool horizontal = (position & RectAnchorPreferences.HorizontalFlag) != 0;
            // Top and Left carry the value 2: the window goes before the rectangle.
            bool before = (position & RectAnchorPreferences.Top) != 0;
            bool toggling = (anchorPreferences & RectAnchorPreferences.Toggling) != 0;

            Point location;
            if (horizontal)
            {
                int x = PlaceBeside(anchor.Left, anchor.Right, size.Width, screen.Left, screen.Right, before, toggling);
                location = new Point(x, anchor.Top);
            }
            else
            {
                int y = PlaceBeside(anchor.Top, anchor.Bottom, size.Height, screen.Top, screen.Bottom, before, toggling);
                location = new Point(anchor.Left, y);
            }
            location.Offset(anchorOffset);

            // The window is kept on the screen along the other axis.
            if (horizontal)
                location.Y = Math.Max(screen.Top, Math.Min(location.Y, screen.Bottom - size.Height));
            else
                location.X = Math.Max(screen.Left, Math.Min(location.X, screen.Right - size.Width));
            Location = location;
        }

        /// <summary>
        /// Returns the start of a window of <paramref name="length"/> placed after
        /// (<paramref name="before"/> false) or before the span <paramref name="start"/> to
        /// <paramref name="end"/>; with <paramref name="toggling"/> it goes to the other side when
        /// only that side has room.
        /// </summary>
        private static int PlaceBeside(int start, int end, int length, int screenStart, int screenEnd, bool before, bool toggling)
        {
            bool roomAfter = end + length <= screenEnd;
            bool roomBefore = start - length >= screenStart;
            if (toggling && (before ? !roomBefore && roomAfter : !roomAfter && roomBefore))
                before = !before;
            return before ? start - length : end;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateAnchoredLocation();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                UpdateAnchoredLocation();
            base.OnVisibleChanged(e);
        }
    }
}
