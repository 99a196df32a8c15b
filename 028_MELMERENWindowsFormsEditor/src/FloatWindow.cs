/*
 * A form that shows over other windows and asks to be hidden when the application loses activation
 * or a mode is cancelled. When ChildWindow is on, it sets the WS_CHILD style bit on its own handle
 * while visible and clears it while hidden. In that case it also returns the focus to the control
 * that had it before showing. WM_ACTIVATEAPP and WM_CANCELMODE both end in the virtual
 * OnAutoHideRequest hook. Static and instance helpers turn a client rectangle into the window
 * rectangle that would hold it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Win32;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace MELMEREN.Windows.Forms.Editor
{
    public class FloatWindow:
        FormBase
    {
        private const int WM_ACTIVATEAPP = 0x001C;
        private const int WM_CANCELMODE = 0x001F;
        private const int GWL_STYLE = -16;
        private const int WS_CHILD = 0x40000000;

        private bool childWindow = true;

        public
        FloatWindow()
        {
            // Turns off StandardClick and StandardDoubleClick. UpdateStyles applies the change to
            // a handle that already exists.
            SetStyle(
                    ControlStyles.StandardClick | ControlStyles.StandardDoubleClick
                    , false
                    );
            UpdateStyles();

            ShowInTaskbar = false;
        }

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool ChildWindow
        {
            get
            {
                return childWindow;
            }
            set
            {
                childWindow = value;
            }
        }

        /// <summary>
        /// AdjustWindowRectEx grows the client rectangle by the borders, caption and menu bar that
        /// the given styles imply. The result encloses the client area, so its left and top are at
        /// or before those of clientRect.
        /// </summary>
        public static Rectangle
        TranslateClientToWindowRect(
            Rectangle clientRect
            , int createParamsStyle
            , int createParamsExStyle
            , bool hasMenu
            )
        {
            NativeMethods.RECT r = new NativeMethods.RECT(clientRect);
            NativeMethods.AdjustWindowRectEx(
                ref r
                , createParamsStyle
                , hasMenu
                , createParamsExStyle
                );
            return r.ToRectangle();
        }

        protected Rectangle
        TranslateClientToWindowRect(Rectangle clientRect)
        {
            // Uses the styles this form creates its window with, and counts a menu only when Menu
            // is set.
            CreateParams cp = this.CreateParams;
            return
                TranslateClientToWindowRect(
                    clientRect
                    , cp.Style
                    , cp.ExStyle
                    , ( (this.Menu == null) ? false : true )
                    );
        }

        /// <summary>
        /// The style is adjusted before base raises VisibleChanged, so handlers see a child bit
        /// that already matches Visible.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            HackWindowStyle();
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// A child window takes no focus when it is shown. Mono gives the focus to every form it
        /// shows, so the control that had the focus gets it back.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            Control focused = ( value && childWindow ) ? Control.FromHandle(NativeMethods.GetFocus()) : null;
            base.SetVisibleCore(value);
            if ( focused != null && focused.Focused == false )
                focused.Focus();
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, UnmanagedCode = true)]
        protected override void WndProc(ref Message m)
        {
            // Both messages only raise an auto-hide request, which is skipped while the form is
            // hidden. The message is still passed to base, so default handling goes on.
            switch ( m.Msg )
            {
                default:
                    break;
                case WM_ACTIVATEAPP:
                case WM_CANCELMODE:
                    if ( Visible )
                        InvokeAutoHideRequest();
                    break;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Does nothing here; derived classes override it to act on auto-hide requests.
        /// </summary>
        protected virtual void
        OnAutoHideRequest(EventArgs e)
        {
        }

        protected void InvokeAutoHideRequest()
        {
            OnAutoHideRequest(EventArgs.Empty);
        }

        /// <summary>
        /// Skipped in the designer. Reading Handle creates the window if it doesn't exist yet. With
        /// ChildWindow off, the style is left as it is. A visible form is brought to the front
        /// either way.
        /// </summary>
        private void
        HackWindowStyle()
        {
            if ( DesignMode == false )
            {
                bool visible = this.Visible;
                if ( IsDisposed == false )
                {
                    IntPtr newParent = this.Handle;
                    if ( childWindow )
                    {
                        int oldWindowLong =
                            NativeMethods.GetWindowLong(
                                new HandleRef(this, newParent)
                            , GWL_STYLE
                            );
                        if ( visible )
                            oldWindowLong |= WS_CHILD;
                        else
                            oldWindowLong &= ~WS_CHILD;
                        NativeMethods.SetWindowLong(
                            new HandleRef(this, newParent)
                            , GWL_STYLE
                            , oldWindowLong
                            );
                    }
                    if ( visible )
                        BringToFront();
                }
            }
        }
    }
}
