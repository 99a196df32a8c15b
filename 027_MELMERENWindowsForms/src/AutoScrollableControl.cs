// 
//  AutoScrollableControl
// 

using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace MELMEREN.Windows.Forms
{
    /// <summary>
    /// This control represens scrollable control with auto scrolling
    /// functionality.
    /// </summary>
    /// 
    [ToolboxItem(false)]
    public class AutoScrollableControl : ScrollableControl, IMouseWheelEnhancedScrollingControl
    {
        /// <summary>
        /// Scroll table unit
        /// </summary>
        /// 
        public enum ScrollUnit
        {
            /// <summary>
            /// The number of pixels that the scroll bars move when, for
            /// example, when a user clicks a scroll arrow.
            /// </summary>
            Step,
            /// <summary>
            /// The number of pixels that the scroll bars move when, for
            /// example, when a user clicks a scroll bar.
            /// </summary>
            Page,
            /// <summary>
            /// The half number of pixels that the scroll bars move when, for
            /// example, when a user clicks a scroll bar.
            /// </summary>
            HalfPage,
            /// <summary>
            /// The number of pixels that the scroll bars move when, for
            /// example, when a user clicks a scroll bar to the boundary.
            /// </summary>
            Boundary,
        }

        private MouseWheelEnhancedScrollingController mouseWheelEnhancedScrolling;
        private Container container;

        /// <summary>
        /// Auto scroll position changed event handler
        /// </summary>
        /// 
        public event EventHandler AutoScrollPositionChanged;

        internal Point autoScrollPosition;
        /// <summary>
        /// Auto scroll position
        /// </summary>
        /// 
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Point AutoScrollPosition
        {
            get { return this.autoScrollPosition; }
            set { InternalSetAutoScrollPosition(value); }
        }

        /// <summary>
        /// Is mouse wheel enhanced scrolling enabled.
        /// </summary>
        /// 
        [DefaultValue(false)]
        public virtual bool IsMouseWheelEnhancedScrollingEnabled
        {
            get { return this.mouseWheelEnhancedScrolling != null && this.mouseWheelEnhancedScrolling.Enabled; }
            set
            {
                // Disabling when no controller exists does nothing, which avoids creating one just
                // to switch it off.
                if (value != this.IsMouseWheelEnhancedScrollingEnabled)
                {
                    this.MouseWheelEnhancedScrollingController.Enabled = value;
                }
            }
        }

        /// <summary>
        /// Mouse wheel enhanced scrolling controller of the control.
        /// </summary>
        /// 
        protected MouseWheelEnhancedScrollingController MouseWheelEnhancedScrollingController
        {
            get
            {
                // The controller and its owning container are created only when first needed, so a
                // control that never enables enhanced scrolling allocates neither.
                if (this.mouseWheelEnhancedScrolling == null)
                {
                    if (this.container == null)
                    {
                        this.container = new Container();
                    }
                    this.mouseWheelEnhancedScrolling = new MouseWheelEnhancedScrollingController(this.container, this);
                }
                return this.mouseWheelEnhancedScrolling;
            }
        }

        Point IMouseWheelEnhancedScrollingControl.InternalGetAutoScrollPosition()
        {
            return this.autoScrollPosition;
        }

        internal void InternalSetAutoScrollPosition(Point value)
        {
            ((IMouseWheelEnhancedScrollingControl)this).InternalSetAutoScrollPosition(value, true, false);
        }

        /// <summary>
        /// All external position changes arrive here. A change that is actually applied also raises
        /// a confirmation, which marks the change as final for both axes.
        /// </summary>
        void IMouseWheelEnhancedScrollingControl.InternalSetAutoScrollPosition(Point value, bool canChangeNewValue, bool force)
        {
            // With auto scrolling off, every position change is ignored and the position stays at
            // the origin.
            if (this.AutoScroll == false)
            {
                return;
            }
            if (this.SetAutoScrollPosition(value, canChangeNewValue, force))
            {
                FireAutoScrollPositionConfirmed(new AutoScrollConfirmationEventArgs(true, true, false));
            }
        }

        internal bool autoScroll = true;
        /// <summary>
        /// Gets or sets a value indicating whether auto scrolling is enabled.
        /// </summary>
        /// 
        [Category("Appearance"), Browsable(true)]
        public bool AutoScroll
        {
            get { return this.autoScroll; }
            set
            {
                if (this.autoScroll != value)
                {
                    this.autoScroll = value;
                    // Turning auto scrolling off resets position, page and maximum to their
                    // defaults, so turning it back on starts from an empty extent.
                    if (value == false)
                    {
                        this.autoScrollPosition = new Point(0, 0);
                        this.autoScrollPage = new Size(1, 1);
                        this.autoScrollMaximum = new Size(0, 0);
                    }
                    this.UpdateScrollBars();
                }
            }
        }

        internal Size autoScrollPage = new Size(1, 1);
        /// <summary>
        /// Auto scroll page size.
        /// </summary>
        /// 
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size AutoScrollPage
        {
            get { return this.autoScrollPage; }
            set
            {
                if (this.AutoScroll == false)
                {
                    return;
                }
                // The page is kept at least 1 in each direction so the range and half-page
                // arithmetic stay meaningful.
                if (value.Width < 1)
                {
                    value.Width = 1;
                }
                if (value.Height < 1)
                {
                    value.Height = 1;
                }
                if (this.autoScrollPage != value)
                {
                    this.autoScrollPage = value;
                    // Resetting the position re-clamps it against the new page. When the clamp
                    // leaves it unchanged, no update happened inside that call, so the scroll bars
                    // are refreshed here instead.
                    Point position = this.autoScrollPosition;
                    this.InternalSetAutoScrollPosition(position);
                    if (object.Equals(this.autoScrollPosition, position))
                    {
                        this.UpdateScrollBars();
                    }
                }
            }
        }

        internal Size autoScrollMaximum;
        /// <summary>
        /// Auto scroll maximum size.
        /// </summary>
        /// 
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size AutoScrollMaximum
        {
            get { return this.autoScrollMaximum; }
            set
            {
                if (this.AutoScroll == false)
                {
                    return;
                }
                // Negative maxima are raised to 0.
                if (value.Width < 0)
                {
                    value.Width = 0;
                }
                if (value.Height < 0)
                {
                    value.Height = 0;
                }
                if (this.autoScrollMaximum != value)
                {
                    this.autoScrollMaximum = value;
                    // The position is re-clamped against the new maximum. The scroll bars are
                    // refreshed here only when the clamp did not move the position, since moving
                    // it already updated them.
                    Point position = this.autoScrollPosition;
                    this.InternalSetAutoScrollPosition(position);
                    if (object.Equals(this.autoScrollPosition, position))
                    {
                        UpdateScrollBars();
                    }
                    OnAutoScrollMaximumChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Fire AutoScrollMaximumChanged event.
        /// </summary>
        /// 
        protected virtual void OnAutoScrollMaximumChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStep
        {
            get { return 1; }
        }

        /// <summary>
        /// Horizontal scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepHorz
        {
            get { return this.ScrollStep; }
        }

        /// <summary>
        /// Vertical scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepVert
        {
            get { return this.ScrollStep; }
        }

        /// <summary>
        /// Increased horizontal scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepHorzInc
        {
            get { return this.ScrollStepHorz; }
        }

        /// <summary>
        /// Decreased horizontal scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepHorzDec
        {
            get { return this.ScrollStepHorz; }
        }

        /// <summary>
        /// Increased vertical scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepVertInc
        {
            get { return this.ScrollStepVert; }
        }

        /// <summary>
        /// Decreased vertical scroll step size.
        /// </summary>
        /// 
        protected virtual int ScrollStepVertDec
        {
            get { return this.ScrollStepVert; }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// If true, the method has been called directly or indirectly by a user's
        /// code. Managed and unmanaged resources will be disposed.
        /// if false, the method has been called by the runtime from inside the 
        /// finalizer and you should not reference other objects. Only unmanaged
        /// resources will be disposed.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The container owns the wheel controller, so disposing the container also disposes
            // the controller.
            if (disposing)
            {
                if (this.container != null)
                {
                    this.container.Dispose();
                }
                this.container = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inernal entry for mouse wheel handler.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// 
        public void InternalProcessMouseWheel(MouseEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            // The base handler runs first, even when auto scrolling is off, so MouseWheel
            // subscribers are always raised.
            base.OnMouseWheel(e);

            if (this.AutoScroll == false)
            {
                return;
            }
            
            // One notch is 120 wheel units. Smaller partial deltas, for example 60, give 0 notches
            // and are ignored.
            int notches = e.Delta / 120;
            if (notches == 0)
            {
                return;
            }
            
            Point position = this.autoScrollPosition;
            int step = 0;

            // When all the content fits vertically, the wheel scrolls horizontally instead.
            if (this.autoScrollMaximum.Height <= this.autoScrollPage.Height)
            {
                if (notches < 0)
                {
                    step = this.ScrollStepHorzDec;
                }
                else
                {
                    step = this.ScrollStepHorzInc;
                }
            }
            else if (notches < 0)
            {
                step = this.ScrollStepVertDec;
            }
            else
            {
                step = this.ScrollStepVertInc;
            }
            // Example: 2 notches, 3 wheel lines and a step of 1 give 6. The result is subtracted
            // from the position, so a positive delta moves toward 0.
            step = notches * SystemInformation.MouseWheelScrollLines * step;

            if (this.autoScrollMaximum.Height <= this.autoScrollPage.Height)
            {
                position.X -= step;
            }
            else
            {
                position.Y -= step;
            }

            InternalSetAutoScrollPosition(position);
        }

        /// <summary>
        /// Handler of the MouseWheel event.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// 
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            InternalProcessMouseWheel(e);
        }

        /// <summary>
        /// Scroll the horizontal scroll bar of a control.
        /// </summary>
        /// <param name="cmd">The scroll command.</param>
        /// <param name="pos">The cuurent position in scroll bar.</param>
        /// <param name="track_pos">The track position in scroll bar.</param>
        /// 
        protected override void OnHScroll(ScrollableControl.BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos)
        {
            if (this.AutoScroll == false)
            {
                return;
            }
            base.OnHScroll(cmd, pos, track_pos);
            Point position;
            switch (cmd)
            {
                case BuiltinScrollBars.ScrollBarCommand.LineDec:
                    this.ScrollHorizontal(false, ScrollUnit.Step);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.LineInc:
                    this.ScrollHorizontal(true, ScrollUnit.Step);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.PageDec:
                    this.ScrollHorizontal(false, ScrollUnit.Page);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.PageInc:
                    this.ScrollHorizontal(true, ScrollUnit.Page);
                    break;
                // Min scrolls to the start, position 0, and Max scrolls to the maximum, which the
                // clamp then limits to the last page.
                case BuiltinScrollBars.ScrollBarCommand.Min:
                    this.ScrollHorizontal(true, ScrollUnit.Boundary);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.Max:
                    this.ScrollHorizontal(false, ScrollUnit.Boundary);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.ThumbPosition:
                case BuiltinScrollBars.ScrollBarCommand.ThumbTrack:
                    // Thumb messages whose track position equals the current position are skipped.
                    // The position is set without a confirmation, and confirmation waits for
                    // EndScroll.
                    if (track_pos - pos != 0)
                    {
                        position = this.autoScrollPosition;
                        position.X = track_pos;
                        SetAutoScrollPosition(position);
                    }
                    break;
                // The end of a drag or click sequence resynchronises the bars and raises the
                // confirmation for the horizontal axis.
                case BuiltinScrollBars.ScrollBarCommand.EndScroll:
                    UpdateScrollBars();
                    FireAutoScrollPositionConfirmed(new AutoScrollConfirmationEventArgs(true, false, true));
                    break;
            }
        }
        /// <summary>
        /// Scroll the vertical scroll bar of a control.
        /// </summary>
        /// <param name="cmd">The scroll command.</param>
        /// <param name="pos">The cuurent position in scroll bar.</param>
        /// <param name="track_pos">The track position in scroll bar.</param>
        /// 
        protected override void OnVScroll(ScrollableControl.BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos)
        {
            if (this.AutoScroll == false)
            {
                return;
            }
            base.OnVScroll(cmd, pos, track_pos);
            Point position;
            switch (cmd)
            {
                case BuiltinScrollBars.ScrollBarCommand.LineDec:
                    this.ScrollVertical(false, ScrollUnit.Step);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.LineInc:
                    this.ScrollVertical(true, ScrollUnit.Step);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.PageDec:
                    this.ScrollVertical(false, ScrollUnit.Page);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.PageInc:
                    this.ScrollVertical(true, ScrollUnit.Page);
                    break;
                // Min scrolls to the top, position 0, and Max scrolls to the maximum, which the
                // clamp then limits to the last page.
                case BuiltinScrollBars.ScrollBarCommand.Min:
                    this.ScrollVertical(true, ScrollUnit.Boundary);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.Max:
                    this.ScrollVertical(false, ScrollUnit.Boundary);
                    break;
                case BuiltinScrollBars.ScrollBarCommand.ThumbPosition:
                case BuiltinScrollBars.ScrollBarCommand.ThumbTrack:
                    if (track_pos - pos != 0)
                    {
                        position = this.autoScrollPosition;
                        position.Y = track_pos;
                        SetAutoScrollPosition(position);
                    }
                    break;
                // Confirmation at the end of a scroll sequence is raised for the vertical axis.
                case BuiltinScrollBars.ScrollBarCommand.EndScroll:
                    UpdateScrollBars();
                    FireAutoScrollPositionConfirmed(new AutoScrollConfirmationEventArgs(false, true, true));
                    break;
            }
        }

        /// <summary>
        /// Scroll horizontal scroll bar.
        /// </summary>
        /// <param name="up">
        /// true if scroll up, else false to scroll down.
        /// </param>
        /// <param name="unit">
        /// The scroll unit.
        /// </param>
        /// 
        protected virtual void ScrollHorizontal(bool up, ScrollUnit unit)
        {
            Point position = this.autoScrollPosition;
            switch (unit)
            {
                case ScrollUnit.Step:
                    // "up" decreases the coordinate. Inc steps are subtracted and Dec steps are
                    // added, so an override of these step values acts in the opposite direction to
                    // what the name suggests.
                    position.X = (up ? position.X - this.ScrollStepHorzInc : position.X + this.ScrollStepHorzDec);
                    break;
                case ScrollUnit.Page:
                    position.X = (up ? position.X - this.autoScrollPage.Width : position.X + this.autoScrollPage.Width);
                    break;
                case ScrollUnit.HalfPage:
                    // Integer halving: a page of 5 moves by 2.
                    int halfPageWidth = this.autoScrollPage.Width / 2;
                    position.X = (up ? position.X - halfPageWidth : position.X + halfPageWidth);
                    break;
                case ScrollUnit.Boundary:
                    position.X = (up ? 0 : this.autoScrollMaximum.Width);
                    break;
                default:
                    throw new InvalidOperationException();
            }
            InternalSetAutoScrollPosition(position);
        }
        /// <summary>
        /// Scroll vertical scroll bar.
        /// </summary>
        /// <param name="up">
        /// true if scroll up, else false to scroll down.
        /// </param>
        /// <param name="unit">
        /// The scroll unit.
        /// </param>
        /// 
        protected virtual void ScrollVertical(bool up, ScrollUnit unit)
        {
            Point position = this.autoScrollPosition;
            switch (unit)
            {
                case ScrollUnit.Step:
                    // "up" decreases the coordinate, using the Inc step for that direction and the
                    // Dec step for the other.
                    position.Y = (up ? position.Y - this.ScrollStepVertInc : position.Y + this.ScrollStepVertDec);
                    break;
                case ScrollUnit.Page:
                    position.Y = (up ? position.Y - this.autoScrollPage.Height : position.Y + this.autoScrollPage.Height);
                    break;
                case ScrollUnit.HalfPage:
                    int HalfPageHeight = this.autoScrollPage.Height / 2;
                    position.Y = (up ? position.Y - HalfPageHeight : position.Y + HalfPageHeight);
                    break;
                case ScrollUnit.Boundary:
                    position.Y = (up ? 0 : this.autoScrollMaximum.Height);
                    break;
                default:
                    throw new InvalidOperationException();
            }
            InternalSetAutoScrollPosition(position);
        }

        /// <summary>
        /// Fire AutoScrollPositionChanging event.
        /// </summary>
        /// <param name="e">
        /// Event args.
        /// </param>
        /// 
        protected virtual void OnAutoScrollPositionChanging(AutoScrollEventArgs e)
        {
        }

        /// <summary>
        /// Fire AutoScrollPositionChanged event.
        /// </summary>
        /// <param name="e">
        /// Event args.
        /// </param>
        /// 
        protected virtual void OnAutoScrollPositionChanged(AutoScrollEventArgs e)
        {
            if (this.AutoScrollPositionChanged != null)
            {
                this.AutoScrollPositionChanged(this, e);
            }
        }

        /// <summary>
        /// Fire AutoScrollPositionConfirmed event.
        /// </summary>
        /// <param name="e">
        /// Event args.
        /// </param>
        /// 
        protected virtual void OnAutoScrollPositionConfirmed(AutoScrollConfirmationEventArgs e)
        {
        }

        private bool SetAutoScrollPosition(Point value)
        {
            return this.SetAutoScrollPosition(value, true, false);
        }
        private bool SetAutoScrollPosition(Point value, bool canChangeNewValue, bool force)
        {
            if (this.AutoScroll == false)
            {
                return false;
            }
            int max;
            // The highest position is maximum minus page plus one, so a scale of 0..max shows its
            // last page exactly. Example: maximum 100, page 20 gives a highest X of 81. The upper
            // clamp runs before the lower one, so when the page is larger than the maximum the
            // result is 0.
            if (value.X > (max = this.autoScrollMaximum.Width - this.autoScrollPage.Width + 1))
            {
                value.X = max;
            }
            if (value.X < 0)
            {
                value.X = 0;
            }
            if (value.Y > (max = this.autoScrollMaximum.Height - this.autoScrollPage.Height + 1))
            {
                value.Y = max;
            }
            if (value.Y < 0)
            {
                value.Y = 0;
            }
            // An unchanged position raises nothing and leaves the scroll bars alone unless force
            // is set.
            if (this.autoScrollPosition == value && force == false)
            {
                return false;
            }
            // Handlers of the changing notification may replace NewValue when canChangeNewValue
            // allows it, so the stored position is taken from the event args rather than from the
            // clamped value.
            AutoScrollEventArgs args = new AutoScrollEventArgs(
                canChangeNewValue, this.autoScrollPosition, value);
            FireAutoScrollPositionChanging(args);
            // The position is assigned before the changed notification so handlers read the new
            // value, and again afterwards so a handler that changes NewValue during that
            // notification still decides the stored position.
            this.autoScrollPosition = args.NewValue;
            FireAutoScrollPositionChanged(args);
            this.autoScrollPosition = args.NewValue;
            UpdateScrollBars();
            return true;
        }

        private void FireAutoScrollPositionChanging(AutoScrollEventArgs e)
        {
            OnAutoScrollPositionChanging(e);
        }
        private void FireAutoScrollPositionChanged(AutoScrollEventArgs e)
        {
            OnAutoScrollPositionChanged(e);
        }
        private void FireAutoScrollPositionConfirmed(AutoScrollConfirmationEventArgs e)
        {
            OnAutoScrollPositionConfirmed(e);
        }

        /// <summary>
        /// Update Builtin scroll bars.
        /// </summary>
        /// 
        protected virtual void UpdateScrollBars()
        {
            if (ScrollBars != null && ! ScrollBars.IsDisposed)
            {
                if (this.AutoScroll)
                {
                    // The range passed is never below page minus one, so with a short extent the
                    // thumb fills the whole bar. Example: page 50 and maximum 10 give a range of
                    // 49 with page 50.
                    ScrollBars.SetHorz(
                        this.autoScrollMaximum.Width < this.autoScrollPage.Width - 1 ? this.autoScrollPage.Width - 1 : this.autoScrollMaximum.Width,
                        (uint)this.autoScrollPage.Width,
                        this.autoScrollPosition.X);
                    ScrollBars.SetVert(
                        this.autoScrollMaximum.Height < this.autoScrollPage.Height - 1 ? this.autoScrollPage.Height - 1 : this.autoScrollMaximum.Height,
                        (uint)this.autoScrollPage.Height ,
                        this.autoScrollPosition.Y);
                }
                else
                {
                    // With auto scrolling off, the bars span the client area with a full-size
                    // thumb at position 0.
                    ScrollBars.SetHorz(
                        ClientWidth - 1,
                        (uint)ClientWidth,
                        0);
                    ScrollBars.SetVert(
                        ClientHeight - 1,
                        (uint)ClientHeight,
                        0);
                }
            }
        }
    }
}
