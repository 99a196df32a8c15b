/*
 * Supplies the control event handlers and the letter codes that tag queue entries. Keyboard
 * handlers pair KeyDown with the KeyPress that follows, so a character entry carries the full key
 * data, and they create character entries for keys that raise no KeyPress. Mouse handlers record
 * positions and button state under SyncRoot, then queue the event through IncommingEvent outside
 * that lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
    partial class XInputQueue
    {
        /// <summary>
        /// Each code is one letter because requests are matched as sets of letters:
        /// WaitForInput("UD") takes either a key up or a key down.
        /// </summary>
        public const string KeyUpEvent = "U";
        public const string KeyDownEvent = "D";
        public const string KeyCharEvent = "C";
        public const string MouseMoveEvent = "M";
        public const string MouseEnterEvent = "E";
        public const string MouseLeaveEvent = "L";
        public const string MouseUpEvent = "O";
        public const string MouseDownEvent = "N";
        public const string MouseWheelEvent = "W";
        public const string TimerEvent = "T";

        private Control underlyingControl;

        List<InputEntry> inputQueue;
        Keys lastKey;
        char lastChar;

        /// <summary>
        /// The event string of the latest wait; it is null until the first wait, and null matches
        /// every entry, so before then every new entry pulses.
        /// </summary>
        string requestedEvent;

        MouseButtons mouseButtonsUp = MouseButtons.None;
        MouseButtons mouseButtonsMove = MouseButtons.None;
        MouseButtons mouseButtonsDown = MouseButtons.None;
        MouseButtons mouseButtonsLeave = MouseButtons.None;
        MouseButtons mouseButtonsEnter = MouseButtons.None;
        MouseButtons mouseButtonsWheel = MouseButtons.None;

        /// <summary>
        /// Returns the first pressed button in the order Left, Right, Middle, XButton1, XButton2:
        /// Left|Right gives LButton, and no button gives Keys.None.
        /// </summary>
        Keys MouseButtonToKey(MouseButtons button)
        {
            if ((button & MouseButtons.Left) != 0) return Keys.LButton;
            if ((button & MouseButtons.Right) != 0) return Keys.RButton;
            if ((button & MouseButtons.Middle) != 0) return Keys.MButton;
            if ((button & MouseButtons.XButton1) != 0) return Keys.XButton1;
            if ((button & MouseButtons.XButton2) != 0) return Keys.XButton2;

            return Keys.None;
        }

        /// <summary>
        /// Returns false for modifier, lock and system keys. Any other key counts only when
        /// KeyToCharacter gives '\0' for it, meaning it has no character of its own.
        /// </summary>
        bool ThreatKeyAsChar(Keys key)
        {
            switch (key)
            {
                case Keys.NumLock: case Keys.Scroll:
                case Keys.Capital: case Keys.Snapshot:
                case Keys.ShiftKey: case Keys.LShiftKey: case Keys.RShiftKey:
                case Keys.ControlKey: case Keys.LControlKey: case Keys.RControlKey:
                case Keys.Menu: case Keys.LMenu: case Keys.RMenu:
                case Keys.LWin: case Keys.RWin: case Keys.Apps: case Keys.ProcessKey: return false;
            }

            return XKeyboardUtility.KeyToCharacter(key) == '\0';
        }

        /// <summary>
        /// Skips events already marked handled. Every key down gives a D entry. Keys that pass
        /// ThreatKeyAsChar also get a C entry here, because WinForms raises no KeyPress for keys
        /// without a character.
        /// </summary>
        void underlyingControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (!e.Handled)
            {
                // Stored so the KeyPress that follows can be paired with this KeyData, modifiers
                // included.
                lastKeyDown = e.KeyData;
                lastKeyDownChar = XKeyboardUtility.KeyToCharacter(e.KeyData);

                IncommingEvent(KeyDownEvent, e.KeyData); 
                if (ThreatKeyAsChar(e.KeyCode)) IncommingEvent(KeyCharEvent, e.KeyData);
            }
        }

        void underlyingControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!e.Handled)
            {
                // When the character matches, the stored key data is reused; otherwise
                // CharacterToKey rebuilds the key from the character.
                if (e.KeyChar == lastKeyDownChar) IncommingEvent(KeyCharEvent, lastKeyDown, e.KeyChar);
                else
                {
                    IncommingEvent(KeyCharEvent, XKeyboardUtility.CharacterToKey(e.KeyChar), e.KeyChar);
                }
            }
        }

        /// <summary>
        /// Pairing state between KeyDown and KeyPress, cleared on KeyUp.
        /// </summary>
        char lastKeyDownChar;
        Keys lastKeyDown;

        /// <summary>
        /// Clearing the pair once the key is up stops a later KeyPress from reusing a released
        /// key's data.
        /// </summary>
        void underlyingControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (!e.Handled)
            {
                IncommingEvent(KeyUpEvent, e.KeyData);

                lastKeyDownChar = '\0';
                lastKeyDown = Keys.None;
            }
        }

        /// <summary>
        /// Records the position once as "any" and again for each pressed button, under SyncRoot, so
        /// that SetMousePositions sees a complete update.
        /// </summary>
        void underlyingControl_MouseDown(object sender, MouseEventArgs e)
        {
            lock (SyncRoot)
            {
                anyMouseButtonDownPosition = new Point(e.X, e.Y);
                mouseButtonsDown = e.Button;

                if ((e.Button & MouseButtons.Left) != 0) leftMouseButtonDownPosition = anyMouseButtonDownPosition;
                if ((e.Button & MouseButtons.Right) != 0) rightMouseButtonDownPosition = anyMouseButtonDownPosition;
                if ((e.Button & MouseButtons.Middle) != 0) middleMouseButtonDownPosition = anyMouseButtonDownPosition;
                if ((e.Button & MouseButtons.XButton1) != 0) xButton1MouseButtonDownPosition = anyMouseButtonDownPosition;
                if ((e.Button & MouseButtons.XButton2) != 0) xButton2MouseButtonDownPosition = anyMouseButtonDownPosition;
            }

            // The extra C entry lets default waits such as WaitForInput() return on a click.
            IncommingEvent(MouseDownEvent, MouseButtonToKey(e.Button)); IncommingEvent(KeyCharEvent, MouseButtonToKey(e.Button));
        }

        /// <summary>
        /// Queues only an up entry, so releasing a button does not end a default character wait.
        /// </summary>
        void underlyingControl_MouseUp(object sender, MouseEventArgs e)
        {
            lock (SyncRoot)
            {
                anyMouseButtonUpPosition = new Point(e.X, e.Y);
                mouseButtonsUp = e.Button;

                if ((e.Button & MouseButtons.Left) != 0) leftMouseButtonUpPosition = anyMouseButtonUpPosition;
                if ((e.Button & MouseButtons.Right) != 0) rightMouseButtonUpPosition = anyMouseButtonUpPosition;
                if ((e.Button & MouseButtons.Middle) != 0) middleMouseButtonUpPosition = anyMouseButtonUpPosition;
                if ((e.Button & MouseButtons.XButton1) != 0) xButton1MouseButtonUpPosition = anyMouseButtonUpPosition;
                if ((e.Button & MouseButtons.XButton2) != 0) xButton2MouseButtonUpPosition = anyMouseButtonUpPosition;
            }

            IncommingEvent(MouseUpEvent, MouseButtonToKey(e.Button));
        }

        /// <summary>
        /// Every move is queued, but IncommingEvent keeps only the newest move entry.
        /// </summary>
        void underlyingControl_MouseMove(object sender, MouseEventArgs e)
        {
            lock (SyncRoot) mouseButtonsMove = e.Button;

            IncommingEvent(MouseMoveEvent, MouseButtonToKey(e.Button));
        }

        /// <summary>
        /// EventArgs carries no button data, so the static Control.MouseButtons supplies the state
        /// at the time of handling.
        /// </summary>
        void underlyingControl_MouseEnter(object sender, EventArgs e)
        {
            lock (SyncRoot) mouseButtonsEnter = Control.MouseButtons;

            IncommingEvent(MouseEnterEvent, MouseButtonToKey(Control.MouseButtons));
        }

        void underlyingControl_MouseLeave(object sender, EventArgs e)
        {
            lock (SyncRoot) mouseButtonsLeave = Control.MouseButtons;

            IncommingEvent(MouseLeaveEvent, MouseButtonToKey(Control.MouseButtons));
        }

        /// <summary>
        /// Queued with the button held while scrolling; the wheel delta is not kept.
        /// </summary>
        void underlyingControl_MouseWheel(object sender, MouseEventArgs e)
        {
            lock (SyncRoot) mouseButtonsWheel = e.Button;

            IncommingEvent(MouseWheelEvent, MouseButtonToKey(e.Button));
        }
    }
}
