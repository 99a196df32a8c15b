/*
 * Defines the registered window message and command codes shared by clients and servers, plus
 * static helpers that send them synchronously with SendMessage. The message number is registered
 * once by name and cached for later calls. The form-based helpers throw unless the form's handle
 * exists, and the handle-based ones throw on a zero handle. A nonzero reply is read as yes or
 * success, and the connect and disconnect helpers throw when they get zero back.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
    /// <summary>
    /// Holds only static members, and the private constructor prevents instances.
    /// </summary>
    sealed class FakeActiveTitleMessage
    {
        /// <summary>
        /// Zero marks "not yet registered", since a successful RegisterWindowMessage never returns
        /// zero.
        /// </summary>
        private static int wm_FAKEACTIVE = 0;

        /// <summary>
        /// Command codes travel in wParam of WM_FAKEACTIVE. Where a command needs a second window,
        /// its handle goes in lParam.
        /// </summary>
        public const int CMD_IsServerPresent = 100;
        public const int CMD_ServerConnect = 101;
        public const int CMD_ServerDisconnect = 102;
        public const int CMD_IsClientOf = 103;
        public const int CMD_FakeActivity = 104;
        public const int CMD_FakeInactivity = 105;

        /// <summary>
        /// Message results. Callers treat any nonzero result as true.
        /// </summary>
        public readonly static IntPtr IntPtrTrue = new IntPtr(1);
        public readonly static IntPtr IntPtrFalse = IntPtr.Zero;

        private FakeActiveTitleMessage()
        {
        }

        public static int WM_FAKEACTIVE
        {
            get
            {
                if (wm_FAKEACTIVE == 0)
                {
                    // The same name yields the same message number system-wide, so windows that
                    // share no objects can still talk. A zero result means registration failed,
                    // and an exception is thrown.
                    wm_FAKEACTIVE = NativeMethods.RegisterWindowMessage(
                        "MELMEREN.ActiveCaptions.ControlMessage");
                    if (wm_FAKEACTIVE == 0)
                    {
                        throw new InvalidOperationException();
                    }
                }
                return wm_FAKEACTIVE;
            }
        }

        public static bool IsServerPresent(Form atForm)
        {
            if (atForm == null)
            {
                throw new ArgumentNullException("atForm");
            }
            if (!atForm.IsHandleCreated)
            {
                throw new ArgumentException(
                    "Form is required to have its handle created.", "atForm");
            }

            IntPtr resultPtr = NativeMethods.SendMessage(
                new HandleRef(atForm, atForm.Handle),
                WM_FAKEACTIVE,
                new IntPtr(CMD_IsServerPresent),
                IntPtr.Zero);

            // A server answers this command with 1, so a zero reply is taken to mean that no
            // server is attached.
            return resultPtr != IntPtr.Zero;
        }

        public static void ServerConnect(Form atForm)
        {
            if (atForm == null)
            {
                throw new ArgumentNullException("atForm");
            }
            if (!atForm.IsHandleCreated)
            {
                throw new ArgumentException(
                    "Form is required to have its handle created.", "atForm");
            }

            IntPtr resultPtr = NativeMethods.SendMessage(
                new HandleRef(atForm, atForm.Handle),
                WM_FAKEACTIVE,
                new IntPtr(CMD_ServerConnect),
                IntPtr.Zero);
            // The server replies nonzero after raising its client count, so zero means no server
            // took the connection.
            bool serverConnect = resultPtr != IntPtr.Zero;
            if (!serverConnect)
            {
                throw new InvalidOperationException();
            }
        }

        public static void ServerDisconnect(Form atForm)
        {
            if (atForm == null)
            {
                throw new ArgumentNullException("atForm");
            }
            if (!atForm.IsHandleCreated)
            {
                throw new ArgumentException(
                    "Form is required to have its handle created.", "atForm");
            }

            IntPtr resultPtr = NativeMethods.SendMessage(
                new HandleRef(atForm, atForm.Handle),
                WM_FAKEACTIVE,
                new IntPtr(CMD_ServerDisconnect),
                IntPtr.Zero);
            // A zero reply means no server counted the disconnect.
            bool serverDisconnect = resultPtr != IntPtr.Zero;
            if (!serverDisconnect)
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Asks clientHWnd whether it belongs to serverHWnd. A client answers true for its own main
        /// form, or for any window its main form reports being a client of.
        /// </summary>
        public static bool IsClientOf(IntPtr clientHWnd, IntPtr serverHWnd)
        {
            if (clientHWnd == IntPtr.Zero)
            {
                throw new ArgumentNullException("clientHWnd");
            }
            if (serverHWnd == IntPtr.Zero)
            {
                throw new ArgumentNullException("serverHWnd");
            }

            // Note: handle identifying control, not form.
            IntPtr resultPtr = NativeMethods.SendMessage(
                new HandleRef(null, clientHWnd),
                WM_FAKEACTIVE,
                new IntPtr(CMD_IsClientOf),
                serverHWnd);
            bool clientOf = resultPtr != IntPtr.Zero;
            return clientOf;
        }

        /// <summary>
        /// Tells the window, normally a main form, to show its caption as active. No reply is read.
        /// </summary>
        public static void FakeActivity(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                throw new ArgumentNullException("hWnd");
            }

            // Note: handle identifying control, not form.
            NativeMethods.SendMessage(
                new HandleRef(null, hWnd),
                WM_FAKEACTIVE,
                new IntPtr(CMD_FakeActivity),
                IntPtr.Zero);
        }

        /// <summary>
        /// hierarchyStopHWnd is the window gaining activation and may be zero. A receiver whose own
        /// handle equals it ignores the command.
        /// </summary>
        public static void FakeInactivity(IntPtr hWnd, IntPtr hierarchyStopHWnd)
        {
            if (hWnd == IntPtr.Zero)
            {
                throw new ArgumentNullException("hWnd");
            }

            // Note: handle identifying control, not form.
            NativeMethods.SendMessage(
                new HandleRef(null, hWnd),
                WM_FAKEACTIVE,
                new IntPtr(CMD_FakeInactivity),
                hierarchyStopHWnd);
        }
    }
}
