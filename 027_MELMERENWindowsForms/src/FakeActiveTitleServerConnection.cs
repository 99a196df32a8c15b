/*
 * Installs and reference-counts a shared subclass on a main form's window so its caption can stay
 * drawn as active. A connection attaches to one form: once the form has a handle, it either
 * creates the server with a count of one or asks an already present server to count one more
 * client. Detaching sends a disconnect, and the server releases its subclass when its count
 * reaches zero after a message. The server draws the caption through WM_NCACTIVATE, suppressing
 * early deactivations and reacting to the fake-active commands that clients send. Connections and
 * servers never hold references to each other and talk only through window messages.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
    /// <summary>
    /// One registration with the server on the main form's window.
    /// </summary>
    class FakeActiveTitleServerConnection : IDisposable
    {
        private Form form;

        public FakeActiveTitleServerConnection(Form form)
        {
            this.Form = form;
        }

        /// <summary>
        /// Detaching sends a disconnect if the form still has a handle, which lowers the server's
        /// count.
        /// </summary>
        public void Dispose()
        {
            this.Form = null;
        }

        public Form Form
        {
            get
            {
                return this.form;
            }
            set
            {
                // Reassigning the same form does nothing, so one connection never counts a form
                // twice.
                if (value != this.form)
                {
                    EventHandler handleCreatedHandler =
                        new EventHandler(form_HandleCreated);
                    EventHandler disposedHandler =
                        new EventHandler(form_Disposed);

                    if (this.form != null)
                    {
                        this.form.HandleCreated -= handleCreatedHandler;
                        this.form.Disposed -= disposedHandler;
                        // Only a form with a handle can have a server attached, and the disconnect
                        // message needs that handle.
                        if (this.form.IsHandleCreated)
                        {
                            this.DisconnectHandler();
                        }
                    }

                    this.form = value;

                    if (this.form != null)
                    {
                        // A form without a handle yet is connected later by form_HandleCreated.
                        if (this.form.IsHandleCreated)
                        {
                            this.ConnectHandler();
                        }
                        this.form.HandleCreated += handleCreatedHandler;
                        this.form.Disposed += disposedHandler;
                    }
                }
            }
        }

        private void ConnectHandler()
        {
            // The presence query decides between creating and joining. A new server already counts
            // this connection, and joining when no server answers would throw.
            if (!FakeActiveTitleMessage.IsServerPresent(this.form))
            {
                // The server stays alive through the window handle it is
                // attached to.
                new FakeActiveTitleServer(this.form, 1);
            }
            else
            {
                FakeActiveTitleMessage.ServerConnect(this.form);
            }
        }

        private void DisconnectHandler()
        {
            // Lowers the server's count. A zero reply makes ServerDisconnect throw.
            FakeActiveTitleMessage.ServerDisconnect(this.form);
        }

        private void form_HandleCreated(Object sender, EventArgs e)
        {
            // Runs on each handle creation, so a recreated handle is registered with a server
            // again.
            this.ConnectHandler();
        }

        private void form_Disposed(Object sender, EventArgs e)
        {
            // Disposal detaches the connection from the form.
            this.Form = null;
        }
    }

    /// <summary>
    /// Subclass of the main form's window that draws the caption's active state and counts the
    /// connections using it. It keeps no reference from the connection side and unsubclasses itself
    /// once its count is zero at the end of a message.
    /// </summary>
    class FakeActiveTitleServer : System.Windows.Forms.NativeWindow
    {
        private readonly Form form;
        /// <summary>
        /// Counts deactivating WM_NCACTIVATE messages since the last deactivating WM_ACTIVATE. The
        /// first two are redrawn as active.
        /// </summary>
        private uint ncActivateCount;
        /// <summary>
        /// True while the caption is shown as active although the form itself is not active.
        /// </summary>
        private bool currentlyFaking;
        /// <summary>
        /// Number of connections using this server. At zero, the subclass detaches after the
        /// current message.
        /// </summary>
        private uint clientCount;

        public FakeActiveTitleServer(Form form, uint initClientCount)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }
            if (!form.IsHandleCreated)
            {
                throw new ArgumentException(
                    "Form is required to have its handle created.", "form");
            }

            this.form = form;
            // initClientCount should cover the creating connection. With a count of zero, the
            // first message handled would release the subclass again.
            this.clientCount = initClientCount;
            this.AssignHandle(this.form.Handle);
            // Reattaches the subclass if the form recreates its handle.
            this.form.HandleCreated +=
                new System.EventHandler(form_HandleCreated);
        }

        protected override void OnHandleChange()
        {
            base.OnHandleChange();

            // If the form is disposed, the handle will be disposed but
            // not recreated, so we unhook from the HandleCreated event.
            if (this.Handle == IntPtr.Zero)
            {
                this.form.HandleCreated -=
                    new System.EventHandler(this.form_HandleCreated);
            }
        }

        [System.ComponentModel.EditorBrowsable(
            System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Security.Permissions.SecurityPermission(
            System.Security.Permissions.SecurityAction.LinkDemand)]
        protected override void WndProc(ref Message m)
        {
            // The try block lets the finally check the client count after every message, including
            // one whose handling threw.
            try
            {
                switch (m.Msg)
                {
                    case NativeMethods.WM_ACTIVATEAPP:
                        base.WndProc(ref m);
                        if (this.currentlyFaking)
                        {
                            // wParam of WM_ACTIVATEAPP is nonzero when the application gains
                            // activation, so while faking, the caption follows the application's
                            // state.
                            if (m.WParam != IntPtr.Zero)
                            {
                                // While faking, the caption follows the
                                // activation state of the application.
                                Message activateMessage =
                                    Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                                    FakeActiveTitleMessage.IntPtrTrue, IntPtr.Zero);
                                base.WndProc(ref activateMessage);
                            }
                            else
                            {
                                Message activateMessage =
                                    Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                                    FakeActiveTitleMessage.IntPtrFalse, IntPtr.Zero);
                                base.WndProc(ref activateMessage);
                            }
                        }
                        break;

                    case NativeMethods.WM_ACTIVATE:
                        base.WndProc(ref m);
                        // The Lo part of wParam is 0 when the main form loses activation. lParam
                        // is then the window gaining it, possibly zero.
                        IntPtr activateNumber = m.WParam;
                        int activateValue =
                            new NativeMethods.LoHiComposition(
                                activateNumber.ToInt32()).Lo;
                        if (0 == activateValue)
                        {
                            // Reset the count of deactivations.
                            this.ncActivateCount = 0;

                            // If the window being activated is a client keep
                            // faking, otherwise show the caption inactive now.
                            if (m.LParam != IntPtr.Zero &&
                                FakeActiveTitleMessage.IsClientOf(
                                    m.LParam, m.HWnd))
                            {
                                this.currentlyFaking = true;
                            }
                            else
                            {
                                Message activateMessage =
                                    Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                                    FakeActiveTitleMessage.IntPtrFalse, IntPtr.Zero);
                                base.WndProc(ref activateMessage);
                            }
                        }
                        else
                        {
                            // Real activation ends faking, because the true caption is active
                            // anyway.
                            this.currentlyFaking = false;
                        }
                        break;

                    default:
                        // Worked example: after a reset, deactivating WM_NCACTIVATE messages raise
                        // the count to 1 and then 2, and each is redrawn as active with result 1.
                        // The third and later pass through unchanged, and the caption turns
                        // inactive.
                        if (m.Msg == NativeMethods.WM_NCACTIVATE)
                        {
                            if (m.WParam != IntPtr.Zero)
                            {
                                // It is meant to be activated.
                                base.WndProc(ref m);
                            }
                            else
                            {
                                // It is being deactivated. The first two
                                // deactivations keep the caption active.
                                this.ncActivateCount++;

                                if (ncActivateCount < 3)
                                {
                                    Message activateMessage =
                                        Message.Create(m.HWnd, m.Msg,
                                            FakeActiveTitleMessage.IntPtrTrue, IntPtr.Zero);
                                    base.WndProc(ref activateMessage);
                                    // A nonzero result lets the deactivation proceed while the
                                    // caption keeps its active look.
                                    m.Result = FakeActiveTitleMessage.IntPtrTrue;
                                }
                                else
                                {
                                    base.WndProc(ref m);
                                }
                            }
                        }
                        else if (m.Msg == FakeActiveTitleMessage.WM_FAKEACTIVE)
                        {
                            IntPtr command = m.WParam;
                            // Commands that answer a query return early, so default processing
                            // cannot overwrite their result.
                            switch (command.ToInt32())
                            {
                                case FakeActiveTitleMessage.CMD_IsServerPresent:
                                    m.Result = FakeActiveTitleMessage.IntPtrTrue;
                                    return;

                                case FakeActiveTitleMessage.CMD_ServerConnect:
                                    // uint arithmetic wraps, so at uint.MaxValue the sum becomes
                                    // 0. That value is refused instead of stored.
                                    uint newClientCount = this.clientCount + 1;
                                    if (newClientCount == 0)
                                    {
                                        throw new InvalidOperationException();
                                    }
                                    this.clientCount = newClientCount;
                                    m.Result = FakeActiveTitleMessage.IntPtrTrue;
                                    return;

                                case FakeActiveTitleMessage.CMD_ServerDisconnect:
                                    // A disconnect with no clients is refused, so the count never
                                    // wraps below zero.
                                    if (this.clientCount == 0)
                                    {
                                        throw new InvalidOperationException();
                                    }
                                    this.clientCount -= 1;
                                    m.Result = FakeActiveTitleMessage.IntPtrTrue;
                                    return;

                                case FakeActiveTitleMessage.CMD_FakeActivity:
                                    // Repeated activity commands while already faking are ignored.
                                    if (!this.currentlyFaking)
                                    {
                                        // Show the real caption as active.
                                        Message activateMessage =
                                            Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                                            FakeActiveTitleMessage.IntPtrTrue, IntPtr.Zero);
                                        base.WndProc(ref activateMessage);
                                        this.currentlyFaking = true;
                                    }
                                    break;

                                case FakeActiveTitleMessage.CMD_FakeInactivity:
                                    // Nothing changes unless the server is faking. A stop handle
                                    // equal to this window means activation is returning to the
                                    // main form itself, so faking is left in place.
                                    if (m.HWnd != m.LParam && this.currentlyFaking)
                                    {
                                        // Stop faking and show the real caption
                                        // as inactive.
                                        Message activateMessage =
                                            Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                                            FakeActiveTitleMessage.IntPtrFalse, IntPtr.Zero);
                                        base.WndProc(ref activateMessage);
                                        this.currentlyFaking = false;
                                    }
                                    break;
                            }

                            // The fake-activity commands and any command this server does not know
                            // still reach default processing.
                            base.WndProc(ref m);
                        }
                        else
                        {
                            base.WndProc(ref m);
                        }
                        break;
                }
            }
            finally
            {
                // The release happens only after the message is fully handled, so a disconnect's
                // reply is already set. A caption still being faked is then drawn inactive.
                if (this.clientCount == 0)
                {
                    this.ReleaseHandle();

                    // Need to release when no more clients,
                    // but not until here.
                    if (this.currentlyFaking)
                    {
                        Message activateMessage =
                            Message.Create(m.HWnd, NativeMethods.WM_NCACTIVATE,
                            FakeActiveTitleMessage.IntPtrFalse, IntPtr.Zero);
                        base.WndProc(ref activateMessage);
                    }
                }
            }
        }

        private void form_HandleCreated(Object sender, EventArgs e)
        {
            // Reattaches to the recreated handle. This hook is removed in OnHandleChange when the
            // handle drops to zero.
            this.AssignHandle(this.form.Handle);
        }
    }
}
