/*
 * Ties a dependent form to a main form so that the main form's caption can look active while the
 * dependent form has focus. The client subclasses the dependent form's window and watches its
 * activation. When activation moves to or from a window outside the main form's family, it sends
 * registered fake-active commands to the main form, where a server subclass redraws the caption.
 * The Form setter keeps the subclass attached across handle recreation and drops it on disposal.
 * Every handler reads the main form from the server connection and does nothing while that form
 * has no handle.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
    class FakeActiveTitleClient : System.Windows.Forms.NativeWindow, IDisposable
    {
        /// <summary>
        /// Required, because every message handler looks up the main form through it.
        /// </summary>
        private readonly FakeActiveTitleServerConnection serverConnection;
        /// <summary>
        /// The dependent form currently subclassed. It may be null, and then no handle is held.
        /// </summary>
        private Form form;

        public FakeActiveTitleClient(
            FakeActiveTitleServerConnection serverConnection,
            Form form)
        {
            if (serverConnection == null)
            {
                throw new ArgumentNullException("serverConnection");
            }

            this.serverConnection = serverConnection;
            this.Form = form;
        }

        /// <summary>
        /// Detaches from the dependent form only. The server connection is left as it is and is
        /// disposed by whoever owns it.
        /// </summary>
        public void Dispose()
        {
            this.Form = null;
        }

        public FakeActiveTitleServerConnection ServerConnection
        {
            get
            {
                return this.serverConnection;
            }
        }

        public Form Form
        {
            get
            {
                return this.form;
            }
            set
            {
                // Assigning the same form again does nothing, so the handlers are never subscribed
                // twice.
                if (value != this.form)
                {
                    // New delegates are built on each call. Removing them still works because
                    // delegates for the same method and target compare equal.
                    EventHandler handleCreatedHandler =
                        new EventHandler(form_HandleCreated);
                    EventHandler closedHandler =
                        new EventHandler(form_Closed);
                    EventHandler disposedHandler =
                        new EventHandler(form_Disposed);

                    if (this.form != null)
                    {
                        this.form.HandleCreated -= handleCreatedHandler;
                        this.form.Closed -= closedHandler;
                        this.form.Disposed -= disposedHandler;
                        // Releasing only when the old form has a handle keeps each ReleaseHandle
                        // paired with an earlier AssignHandle.
                        if (this.form.IsHandleCreated)
                        {
                            this.ReleaseHandle();
                        }
                    }

                    this.form = value;

                    if (this.form != null)
                    {
                        // A form that already has a handle is subclassed at once. Otherwise
                        // form_HandleCreated does it when the handle appears, and again after any
                        // handle recreation.
                        if (this.form.IsHandleCreated)
                        {
                            this.AssignHandle(this.form.Handle);
                        }
                        this.form.HandleCreated += handleCreatedHandler;
                        this.form.Closed += closedHandler;
                        this.form.Disposed += disposedHandler;
                    }
                }
            }
        }

        [System.ComponentModel.EditorBrowsable(
             System.ComponentModel.EditorBrowsableState.Advanced)]
        [System.Security.Permissions.SecurityPermission(
             System.Security.Permissions.SecurityAction.LinkDemand)]
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Pass activation changes of the dependent form on to the
                // caption of the main form.
                case NativeMethods.WM_ACTIVATE:
                    // Default processing runs first, so the dependent form activates normally
                    // before the main form's caption is touched.
                    base.WndProc(ref m);

                    Form serverForm = this.serverConnection.Form;
                    // Without a main form handle there is nowhere to send fake commands, so the
                    // message gets only its normal processing.
                    if (serverForm == null || !serverForm.IsHandleCreated)
                    {
                        break;
                    }
                    IntPtr serverFormHWnd = serverForm.Handle;

                    // Unless the other window is the main form or one of its
                    // clients, fake the activation state on the main form.
                    if (m.LParam != serverFormHWnd &&
                        (m.LParam == IntPtr.Zero ||
                        !FakeActiveTitleMessage.IsClientOf(m.LParam, serverFormHWnd)))
                    {
                        IntPtr activateNumber = m.WParam;
                        // The Lo part of wParam is 0 when the dependent form is losing activation,
                        // and lParam, the window gaining it, goes along as the stop handle.
                        // Example: clicking another application's window gives Lo 0, so
                        // FakeInactivity runs; clicking back gives a nonzero Lo, so FakeActivity
                        // runs.
                        int activateValue =
                            new NativeMethods.LoHiComposition(
                                activateNumber.ToInt32()).Lo;
                        if (0 == activateValue)
                        {
                            FakeActiveTitleMessage.FakeInactivity(
                                serverFormHWnd, m.LParam);
                        }
                        else
                        {
                            FakeActiveTitleMessage.FakeActivity(
                                serverFormHWnd);
                        }
                    }

                    break;

                case NativeMethods.WM_SHOWWINDOW:
                    // wParam 0 means the window is being hidden, and lParam 0 means a ShowWindow
                    // call caused it. Focus is handed back only when the hidden window is the
                    // foreground one.
                    if (m.WParam == IntPtr.Zero && m.LParam == IntPtr.Zero &&
                        NativeMethods.GetForegroundWindow() == m.HWnd)
                    {
                        // The foreground window is being hidden. Restore
                        // foreground of window to the owner.
                        IntPtr ownerHWnd = (IntPtr)
                            NativeMethods.GetWindowLong(
                            new HandleRef(null, m.HWnd),
                            NativeMethods.GWL_HWNDPARENT);
                        // A top-level window without an owner returns zero here, and the
                        // foreground is then left alone.
                        if (ownerHWnd != IntPtr.Zero)
                        {
                            NativeMethods.SetForegroundWindow(
                                new HandleRef(null, ownerHWnd));
                        }
                    }
                    base.WndProc(ref m);
                    break;

                default:
                    // WM_FAKEACTIVE is registered at run time, so it cannot be a case label and is
                    // tested here instead.
                    if (m.Msg == FakeActiveTitleMessage.WM_FAKEACTIVE)
                    {
                        // Handle sent via handle identifying control inside client
                        // form rather than form itself, that is the reason for the
                        // StopHWnd business.
                        IntPtr command = m.WParam;
                        switch (command.ToInt32())
                        {
                            // lParam is the window being asked about. The answer is true when this
                            // client's main form is that window, or when the main form reports
                            // itself a client of it, so chained relations answer along the chain.
                            case FakeActiveTitleMessage.CMD_IsClientOf:
                                Form serverFormQuery = this.serverConnection.Form;
                                if (serverFormQuery == null || !serverFormQuery.IsHandleCreated)
                                {
                                    break;
                                }
                                IntPtr serverFormQueryHWnd = serverFormQuery.Handle;
                                if (serverFormQueryHWnd == m.LParam ||
                                    FakeActiveTitleMessage.IsClientOf(serverFormQueryHWnd, m.LParam))
                                {
                                    // Returning skips default processing so nothing overwrites the
                                    // true result. A false answer falls through and leaves the
                                    // result to the base procedure.
                                    m.Result = FakeActiveTitleMessage.IntPtrTrue;
                                    return; // stop processing
                                }
                                break;

                            case FakeActiveTitleMessage.CMD_FakeActivity:
                                // This can arrive when the dependent form is itself the main form
                                // of another relation. Forwarding it to this client's own main
                                // form carries the caption state up the chain.
                                Form serverFormActivate = this.serverConnection.Form;
                                if (serverFormActivate == null || !serverFormActivate.IsHandleCreated)
                                {
                                    break;
                                }
                                FakeActiveTitleMessage.FakeActivity(serverFormActivate.Handle);
                                break;

                            case FakeActiveTitleMessage.CMD_FakeInactivity:
                                // A stop handle equal to this window means activation went to this
                                // window itself, so the main form is not told to go inactive.
                                if (m.HWnd != m.LParam)
                                {
                                    Form serverFormInactivate = this.serverConnection.Form;
                                    if (serverFormInactivate != null && serverFormInactivate.IsHandleCreated)
                                    {
                                        FakeActiveTitleMessage.FakeInactivity(
                                            serverFormInactivate.Handle, m.LParam);
                                    }
                                }
                                break;
                        }
                    }
                    // Every fake command other than a true IsClientOf answer still reaches default
                    // processing.
                    base.WndProc(ref m);
                    break;
            }
        }

        /// <summary>
        /// Reattaches after the form creates or recreates its handle.
        /// </summary>
        private void form_HandleCreated(Object sender, EventArgs e)
        {
            this.AssignHandle(this.form.Handle);
        }

        private void form_Closed(Object sender, EventArgs e)
        {
            if (this.form.IsHandleCreated)
            {
                IntPtr formHWnd = this.form.Handle;
                // The foreground is handed to the owner, looked up through GWL_HWNDPARENT, only
                // when the closing form currently holds it.
                if (formHWnd == NativeMethods.GetForegroundWindow())
                {
                    // Restore foreground of window to the owner.
                    IntPtr ownerHWnd = (IntPtr)
                        NativeMethods.GetWindowLong(
                        new HandleRef(this.form, formHWnd),
                        NativeMethods.GWL_HWNDPARENT);
                    if (ownerHWnd != IntPtr.Zero)
                    {
                        NativeMethods.SetForegroundWindow(
                            new HandleRef(null, ownerHWnd));
                    }
                }
            }
        }

        /// <summary>
        /// Detaching on disposal unsubscribes all three handlers and drops the form reference.
        /// </summary>
        private void form_Disposed(Object sender, EventArgs e)
        {
            this.Form = null;
        }
    }
}
