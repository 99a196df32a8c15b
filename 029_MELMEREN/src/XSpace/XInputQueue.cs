/*
 * Turns the keyboard and mouse events of one WinForms control into a bounded queue of entries
 * tagged with single letters, which other threads can poll or block on. The control's event
 * handlers feed IncommingEvent, which appends under SyncRoot and pulses waiters on waitLock when
 * the new entry fits the last requested event. WaitForInputMs takes the newest matching entry, or
 * waits for one. Taking an entry sets LastEvent, LastKey and LastKeyChar, and snapshots the raw
 * mouse-button positions into the published copies. Dispose(true) detaches the same nine handlers
 * the constructor attached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.XUtility;
using System.ComponentModel;

namespace MELMEREN.XSpace
{
    public partial class XInputQueue : XDisposableObject
    {
        /// <summary>
        /// Marks a position that has not been recorded yet or was reset by ClearInputQueue; every
        /// position field starts with this (-1, -1) value.
        /// </summary>
        public static readonly Point MouseLeavedPosition = new Point(-1, -1);

        /// <summary>
        /// Throws ArgumentNullException for a null control. Subscribes nine keyboard and mouse
        /// handlers, each of which ends in IncommingEvent; Dispose removes the same nine.
        /// </summary>
        public XInputQueue(Control control)
        {
            if (control == null) throw new ArgumentNullException("control");

            underlyingControl = control;

            underlyingControl.KeyDown += new KeyEventHandler(underlyingControl_KeyDown);
            underlyingControl.KeyPress += new KeyPressEventHandler(underlyingControl_KeyPress);
            underlyingControl.KeyUp += new KeyEventHandler(underlyingControl_KeyUp);

            underlyingControl.MouseDown += new MouseEventHandler(underlyingControl_MouseDown);
            underlyingControl.MouseUp += new MouseEventHandler(underlyingControl_MouseUp);
            underlyingControl.MouseMove += new MouseEventHandler(underlyingControl_MouseMove);
            underlyingControl.MouseEnter += new EventHandler(underlyingControl_MouseEnter);
            underlyingControl.MouseLeave += new EventHandler(underlyingControl_MouseLeave);
            underlyingControl.MouseWheel += new MouseEventHandler(underlyingControl_MouseWheel);
            
            inputQueue = new List<InputEntry>();
        }

        /// <summary>
        /// Removing handlers with fresh delegate instances works because delegates compare equal by
        /// target and method. Setting underlyingControl to null makes a second call skip the
        /// removal, and makes PositionOnlyInControl return points untransformed. The finally block
        /// runs the base disposal even if a removal throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && underlyingControl != null)
                {
                    underlyingControl.KeyDown -= new KeyEventHandler(underlyingControl_KeyDown);
                    underlyingControl.KeyPress -= new KeyPressEventHandler(underlyingControl_KeyPress);
                    underlyingControl.KeyUp -= new KeyEventHandler(underlyingControl_KeyUp);

                    underlyingControl.MouseDown -= new MouseEventHandler(underlyingControl_MouseDown);
                    underlyingControl.MouseUp -= new MouseEventHandler(underlyingControl_MouseUp);
                    underlyingControl.MouseMove -= new MouseEventHandler(underlyingControl_MouseMove);
                    underlyingControl.MouseEnter -= new EventHandler(underlyingControl_MouseEnter);
                    underlyingControl.MouseLeave -= new EventHandler(underlyingControl_MouseLeave);
                    underlyingControl.MouseWheel -= new MouseEventHandler(underlyingControl_MouseWheel);

                    underlyingControl = null;
                }
            }
            finally { base.Dispose(disposing); }
        }

        /// <summary>
        /// These return the *2 copies, which SetMousePositions refreshes only when an entry is
        /// taken or the queue is cleared. They can therefore lag the raw values that the mouse
        /// handlers write as events arrive.
        /// </summary>
        public Point AnyMouseButtonDownPosition { get { return anyMouseButtonDownPosition2; } }
        public Point LeftMouseButtonDownPosition { get { return leftMouseButtonDownPosition2; } }
        public Point RightMouseButtonDownPosition { get { return rightMouseButtonDownPosition2; } }
        public Point MiddleMouseButtonDownPosition { get { return middleMouseButtonDownPosition2; } }
        public Point XButton1MouseButtonDownPosition { get { return xButton1MouseButtonDownPosition2; } }
        public Point XButton2MouseButtonDownPosition { get { return xButton2MouseButtonDownPosition2; } }
        public Point AnyMouseButtonUpPosition { get { return anyMouseButtonUpPosition2; } }
        public Point LeftMouseButtonUpPosition { get { return leftMouseButtonUpPosition2; } }
        public Point RightMouseButtonUpPosition { get { return rightMouseButtonUpPosition2; } }
        public Point MiddleMouseButtonUpPosition { get { return middleMouseButtonUpPosition2; } }
        public Point XButton1MouseButtonUpPosition { get { return xButton1MouseButtonUpPosition2; } }
        public Point XButton2MouseButtonUpPosition { get { return xButton2MouseButtonUpPosition2; } }
        /// <summary>
        /// Button state from the latest event of each kind; unlike the positions, these read the
        /// live fields that the handlers write.
        /// </summary>
        public MouseButtons MouseButtonsUp { get { return mouseButtonsUp; } }
        public MouseButtons MouseButtonsMove { get { return mouseButtonsMove; } }
        public MouseButtons MouseButtonsDown { get { return mouseButtonsDown; } }
        public MouseButtons MouseButtonsLeave { get { return mouseButtonsLeave; } }
        public MouseButtons MouseButtonsEnter { get { return mouseButtonsEnter; } }
        public MouseButtons MouseButtonsWheel { get { return mouseButtonsWheel; } }

        /// <summary>
        /// Must be positive, otherwise ArgumentOutOfRangeException is thrown; setting the current
        /// value does nothing. Shrinking drops the oldest entries from the front: with 32 queued
        /// and the capacity lowered to 10, it removes 22 and keeps the 10 newest.
        /// </summary>
        [DefaultValue(32)]
        public int QueueMaxCapacity
        {
            get { return queueMaxCapacity; }
            set
            {
                if (queueMaxCapacity != value)
                {
                    if (value <= 0) throw new ArgumentOutOfRangeException("value", value, string.Empty);

                    lock (SyncRoot)
                    {
                        queueMaxCapacity = value;

                        while (inputQueue.Count > queueMaxCapacity) inputQueue.RemoveAt(0);
                    }
                }
            }
        }

        /// <summary>
        /// Set each time WaitForInputMs(int, string) returns: the letter of the entry taken, or an
        /// empty string together with Keys.None and '\0' on timeout or when no entry matches.
        /// </summary>
        public string LastEvent { get { return lastEvent; } }

        public Keys LastKey { get { return lastKey; } }

        public char LastKeyChar { get { return lastChar; } }

        /// <summary>
        /// Resets every raw position to MouseLeavedPosition and republishes the copies before
        /// emptying the queue. All of it runs under SyncRoot, so a mouse handler cannot slip in
        /// between the steps.
        /// </summary>
        public void ClearInputQueue()
        {
            lock (SyncRoot)
            {
                ResetMousePositions();
                SetMousePositions();
                
                inputQueue.Clear();
            }
        }

        /// <summary>
        /// A timeout of 0 makes these polls that do not block: they return a queued matching entry
        /// or Keys.None.
        /// </summary>
        public Keys ReadInput() { return WaitForInputMs(0); }

        /// <summary>
        /// Compares against the newest default (KeyCharEvent) entry, which is taken from the queue
        /// even when it is a different key.
        /// </summary>
        public bool ReadInput(Keys key) { return WaitForInputMs(0) == key; }

        public Keys ReadInput(string requestedEvent) { return WaitForInputMs(0, requestedEvent); }

        /// <summary>
        /// For Monitor.Wait, -1 means no timeout, so this blocks until a matching entry arrives.
        /// </summary>
        [DefaultMethod]
        public Keys WaitForInput() { return WaitForInputMs(-1); }

        public Keys WaitForInput(string requestedEvent) { return WaitForInputMs(-1, requestedEvent); }

        public Keys WaitForInputMs(int millisTimeout) { return WaitForInputMs(millisTimeout, DefaultInputEvent);  }

        /// <summary>
        /// Calls without an event name wait for "C", which key presses, key downs of keys without a
        /// character and mouse downs all produce.
        /// </summary>
        static string DefaultInputEvent { get { return KeyCharEvent; } }

        /// <summary>
        /// Seconds are cut down to whole milliseconds: 1.5 gives 1500, and 0.0004 gives 0, which
        /// makes a poll. An argument of -1.0 is passed as -1, so the wait has no limit.
        /// </summary>
        public Keys WaitForInput(double secondTimeout)
        {
            if (secondTimeout == -1.0) return WaitForInputMs((int)secondTimeout);

            return WaitForInputMs((int)(secondTimeout * 1000.0));
        }

        /// <summary>
        /// Blocks until the given key goes down, throwing away the other key-down entries it takes
        /// in the meantime.
        /// </summary>
        public void WaitForInput(Keys key) { WaitForInput(key, -1); }

        public bool WaitForInput(Keys key, double secondTimeout)
        {
            if (secondTimeout == -1.0) return WaitForInputMs(key, (int)secondTimeout);

            return WaitForInputMs(key, (int)(secondTimeout * 1000.0));
        }

        public Keys WaitForInput(double secondTimeout, string requestedEvent)
        {
            if (secondTimeout == -1.0) return WaitForInputMs((int)secondTimeout, requestedEvent);

            return WaitForInputMs((int)(secondTimeout * 1000.0), requestedEvent);
        }

        /// <summary>
        /// Takes key-down entries one at a time until one equals key; Keys.None means the inner
        /// wait timed out, so it returns false. Each pass restarts the full timeout, so with 1000
        /// ms and other keys arriving less than a second apart, the total wait can exceed one
        /// second. The comparison uses KeyData, so Shift+A does not equal A.
        /// </summary>
        public bool WaitForInputMs(Keys key, int millisTimeout)
        {
            Keys requestedKey;

            do
            {
                requestedKey = WaitForInputMs(millisTimeout, KeyDownEvent);

                if (requestedKey == Keys.None) return false;
            }
            while (requestedKey != key);

            return true;
        }

        public void WaitForInputMs(Keys key) { WaitForInputMs(key, -1); }

        /// <summary>
        /// The queue is first scanned newest to oldest, so the most recent matching entry wins and
        /// older ones stay queued. A requested string matches any entry whose letter is one of its
        /// characters: "NO" takes a mouse down or a mouse up, and null or empty takes anything.
        /// </summary>
        public Keys WaitForInputMs(int millisTimeout, string requestedEvent)
        {
            lock (waitLock)
            {
                // Raised on the waiting thread while it holds waitLock, before the queue is
                // checked.
                if (WaitingForInput != null) WaitingForInput(this, EventArgs.Empty);

                if (requestedEvent == null) requestedEvent = string.Empty;

                lock (SyncRoot)
                {
                    for (int i = inputQueue.Count - 1; i >= 0; i--)
                    {
                        InputEntry entry = inputQueue[i];

                        if (entry.MatchsEvent(requestedEvent))
                        {
                            SetLastEvent(entry);

                            inputQueue.RemoveAt(i);

                            SetMousePositions();

                            return lastKey;
                        }
                    }
                }
                
                // Read by IncommingEvent, which pulses only when a new entry matches it; the field
                // holds the latest request, whichever thread made it.
                this.requestedEvent = requestedEvent;

                // Monitor.Wait releases waitLock so IncommingEvent can enter, and returns false on
                // timeout. After a pulse the queue is searched again by matching, because the
                // pulse carries no entry.
                if (Monitor.Wait(waitLock, millisTimeout))
                {
                    lock (SyncRoot)
                    {
                        for (int i = inputQueue.Count - 1; i >= 0; i--)
                        {
                            InputEntry entry = inputQueue[i];

                            if (entry.MatchsEvent(requestedEvent))
                            {
                                SetLastEvent(entry);

                                inputQueue.RemoveAt(i);

                                SetMousePositions();

                                return lastKey;
                            }
                        }

                        // A pulse came, but no entry matches any more; this is reported the same
                        // way as a timeout.
                        SetLastEvent(string.Empty, Keys.None, '\0');

                        return lastKey;
                    }
                }
                else
                {
                    SetLastEvent(string.Empty, Keys.None, '\0');

                    return lastKey;
                }
            }
        }
        
        /// <summary>
        /// Maps a raw client position through the XViewportInputPanel's TransformMouseCoordinate.
        /// After Dispose it returns the raw point unchanged.
        /// </summary>
        Point PositionOnlyInControl(Point position)
        {
            if (underlyingControl == null) return position;

            return (underlyingControl as XViewportInputPanel).TransformMouseCoordinate(position);
        }

        /// <summary>
        /// Copies each raw down and up position into its published *2 field through
        /// PositionOnlyInControl. Every caller holds SyncRoot, so the twelve values form one
        /// consistent snapshot.
        /// </summary>
        void SetMousePositions()
        {
            anyMouseButtonDownPosition2 = PositionOnlyInControl(anyMouseButtonDownPosition);
            anyMouseButtonUpPosition2 = PositionOnlyInControl(anyMouseButtonUpPosition);

            leftMouseButtonDownPosition2 = PositionOnlyInControl(leftMouseButtonDownPosition);
            leftMouseButtonUpPosition2 = PositionOnlyInControl(leftMouseButtonUpPosition);

            rightMouseButtonDownPosition2 = PositionOnlyInControl(rightMouseButtonDownPosition);
            rightMouseButtonUpPosition2 = PositionOnlyInControl(rightMouseButtonUpPosition);

            middleMouseButtonDownPosition2 = PositionOnlyInControl(middleMouseButtonDownPosition);
            middleMouseButtonUpPosition2 = PositionOnlyInControl(middleMouseButtonUpPosition);

            xButton1MouseButtonDownPosition2 = PositionOnlyInControl(xButton1MouseButtonDownPosition);
            xButton1MouseButtonUpPosition2 = PositionOnlyInControl(xButton1MouseButtonUpPosition);

            xButton2MouseButtonDownPosition2 = PositionOnlyInControl(xButton2MouseButtonDownPosition);
            xButton2MouseButtonUpPosition2 = PositionOnlyInControl(xButton2MouseButtonUpPosition);
        }

        /// <summary>
        /// Changes only the raw fields; the public properties change once SetMousePositions runs.
        /// </summary>
        void ResetMousePositions()
        {
            anyMouseButtonDownPosition = anyMouseButtonUpPosition =
            leftMouseButtonDownPosition = leftMouseButtonUpPosition =
            rightMouseButtonDownPosition = rightMouseButtonUpPosition =
            middleMouseButtonDownPosition = middleMouseButtonUpPosition =
            xButton1MouseButtonDownPosition = xButton1MouseButtonUpPosition =
            xButton2MouseButtonDownPosition = xButton2MouseButtonUpPosition = MouseLeavedPosition;
        }

        void SetLastEvent(InputEntry entry) { SetLastEvent(entry.InputName, entry.Key, entry.Char); }

        void SetLastEvent(string name, Keys key, char c)
        {
            lastEvent = name;
            lastKey = key;
            lastChar = c;
        }

        public event EventHandler WaitingForInput = null;

        /// <summary>
        /// Record of one event that cannot be changed after creation: its letter, its key and its
        /// character. The queue holds copies of this struct.
        /// </summary>
        struct InputEntry
        {
            public readonly Keys Key;
            public readonly string InputName;
            public readonly char Char;

            public InputEntry(string inputName, Keys key, char c)
            {
                InputName = inputName;
                Key = key;
                Char = c;
            }

            /// <summary>
            /// Treats inputName as a set of letters: returns true when this entry's InputName
            /// shares any character with it, or when inputName is null or empty. An entry "D"
            /// matches "DC" but not "C".
            /// </summary>
            public bool MatchsEvent(string inputName)
            {
                if (inputName == null || inputName.Length == 0) return true;

                if (InputName.IndexOfAny(inputName.ToCharArray()) != -1) return true;

                return false;
            }

            /// <summary>
            /// The same test with the letters already split, so IncommingEvent converts its name to
            /// an array once rather than on every comparison.
            /// </summary>
            public bool MatchsEvent(char[] inputNames)
            {
                if (inputNames == null || inputNames.Length == 0) return true;

                if (InputName.IndexOfAny(inputNames) != -1) return true;

                return false;
            }
        }

        /// <summary>
        /// Derives the character from the key with XKeyboardUtility.KeyToCharacter.
        /// </summary>
        void IncommingEvent(string name, Keys key) { IncommingEvent(name, key, XKeyboardUtility.KeyToCharacter(key)); }

        /// <summary>
        /// Runs on the thread that raises the control event. A plain Return key gets '\n', which
        /// replaces any character that was derived or passed in.
        /// </summary>
        void IncommingEvent(string name, Keys key, char c)
        {
            if (key == Keys.Return) c = '\n';

            // Takes waitLock first and SyncRoot inside it, the same nesting order that
            // WaitForInputMs uses.
            lock (waitLock)
            {
                char[] inputNames = name.ToCharArray();
                InputEntry entry = new InputEntry(name, key, c);

                lock (SyncRoot)
                {
                    // Mouse moves are merged: the oldest queued move is removed before the new one
                    // is added, so at most one move entry stays queued, and it is the latest one.
                    if (name == MouseMoveEvent)
                    {
                        for (int i = 0; i < inputQueue.Count; i++)
                        {
                            if (inputQueue[i].MatchsEvent(inputNames))
                            {
                                inputQueue.RemoveAt(i);

                                break;
                            }
                        }
                    }

                    // A full queue drops its oldest entry, so the count stays within
                    // queueMaxCapacity; with capacity 32, the 33rd event pushes out the first.
                    if (inputQueue.Count == queueMaxCapacity) inputQueue.RemoveAt(0);

                    inputQueue.Add(entry);
                }
                
                // Wakes waiters only when the entry fits the current request. PulseAll wakes every
                // waiter, and each one searches the queue again for itself.
                if (entry.MatchsEvent(requestedEvent))
                {
                    Monitor.PulseAll(waitLock);
                }
            }
        }

        string lastEvent = string.Empty;
        /// <summary>
        /// Monitor object for blocking waits, kept apart from SyncRoot, which guards the queue and
        /// the positions.
        /// </summary>
        object waitLock = new object();
        int queueMaxCapacity = 32;
        /// <summary>
        /// Raw positions in client coordinates, as the mouse handlers received them.
        /// </summary>
        Point anyMouseButtonDownPosition = MouseLeavedPosition;
        Point leftMouseButtonDownPosition = MouseLeavedPosition;
        Point rightMouseButtonDownPosition = MouseLeavedPosition;
        Point middleMouseButtonDownPosition = MouseLeavedPosition;
        Point xButton1MouseButtonDownPosition = MouseLeavedPosition;
        Point xButton2MouseButtonDownPosition = MouseLeavedPosition;
        Point anyMouseButtonUpPosition = MouseLeavedPosition;
        Point leftMouseButtonUpPosition = MouseLeavedPosition;
        Point rightMouseButtonUpPosition = MouseLeavedPosition;
        Point middleMouseButtonUpPosition = MouseLeavedPosition;
        Point xButton1MouseButtonUpPosition = MouseLeavedPosition;
        Point xButton2MouseButtonUpPosition = MouseLeavedPosition;
        /// <summary>
        /// Published copies after transformation, read by the public properties.
        /// </summary>
        Point anyMouseButtonDownPosition2 = MouseLeavedPosition;
        Point leftMouseButtonDownPosition2 = MouseLeavedPosition;
        Point rightMouseButtonDownPosition2 = MouseLeavedPosition;
        Point middleMouseButtonDownPosition2 = MouseLeavedPosition;
        Point xButton1MouseButtonDownPosition2 = MouseLeavedPosition;
        Point xButton2MouseButtonDownPosition2 = MouseLeavedPosition;
        Point anyMouseButtonUpPosition2 = MouseLeavedPosition;
        Point leftMouseButtonUpPosition2 = MouseLeavedPosition;
        Point rightMouseButtonUpPosition2 = MouseLeavedPosition;
        Point middleMouseButtonUpPosition2 = MouseLeavedPosition;
        Point xButton1MouseButtonUpPosition2 = MouseLeavedPosition;
        Point xButton2MouseButtonUpPosition2 = MouseLeavedPosition;
    }
}
