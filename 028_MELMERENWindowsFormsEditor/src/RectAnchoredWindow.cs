using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A <see cref="FloatWindow"/> placed beside a rectangle of another control (e.g. below the
    /// glyph an inline editor edits), on the side its <see cref="RectAnchorPreferences"/> ask for,
    /// and kept on the screen. It moves along when it resizes or the rectangle changes.
    /// </summary>
    public class RectAnchoredWindow : FloatWindow
    {
        private Control anchorControl;
        private Rectangle anchorRectangle;
        private RectAnchorPreferences anchorPreferences = RectAnchorPreferences.Bottom;

        /// <summary>
        /// Sets the control whose client coordinates the anchor rectangle is given in.
        /// </summary>
        public void SetAnchorSettings(Control control)
        {
            anchorControl = control;
            UpdateAnchoredLocation();
        }

        /// <summary>
        /// Sets the rectangle (in the anchor control's client coordinates) and the side of it
        /// the window goes to.
        /// </summary>
        public void SetAnchorSettings(Rectangle rectangle, RectAnchorPreferences preferences)
        {
            anchorRectangle = rectangle;
            anchorPreferences = preferences;
            UpdateAnchoredLocation();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateAnchoredLocation();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
                UpdateAnchoredLocation();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Below and above start at the rectangle's left edge, right and left at its top edge.
        /// With <see cref="RectAnchorPreferences.Toggling"/> a window that does not fit on its side
        /// goes to the opposite one. Last, the window is pushed into the screen's working area.
        /// </summary>
        private void UpdateAnchoredLocation()
        {
            if (anchorControl == null || anchorControl.IsDisposed || !anchorControl.IsHandleCreated)
                return;
            Rectangle target = anchorControl.RectangleToScreen(anchorRectangle);
            Rectangle area = Screen.FromRectangle(target).WorkingArea;
            bool toggling = (anchorPreferences & RectAnchorPreferences.Toggling) != 0;
            Point location;
            switch (anchorPreferences & RectAnchorPreferences.PositionMask)
            {
                case RectAnchorPreferences.Top:
                    location = new Point(target.Left, target.Top - Height);
                    if (toggling && location.Y < area.Top)
                        location.Y = target.Bottom;
                    break;
                case RectAnchorPreferences.Right:
                    location = new Point(target.Right, target.Top);
                    if (toggling && location.X + Width > area.Right)
                        location.X = target.Left - Width;
                    break;
                case RectAnchorPreferences.Left:
                    location = new Point(target.Left - Width, target.Top);
                    if (toggling && location.X < area.Left)
                        location.X = target.Right;
                    break;
                default:
                    location = new Point(target.Left, target.Bottom);
                    if (toggling && location.Y + Height > area.Bottom)
                        location.Y = target.Top - Height;
                    break;
            }
            location.X = Math.Max(area.Left, Math.Min(location.X, area.Right - Width));
            location.Y = Math.Max(area.Top, Math.Min(location.Y, area.Bottom - Height));
            Location = location;
        }
    }
}
