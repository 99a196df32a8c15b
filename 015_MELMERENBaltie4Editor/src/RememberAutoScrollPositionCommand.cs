/*
 * An undoable command that scrolls an editor control to a stored position. The constructor reads
 * the control's current scroll position, and Perform and Reverse write a stored point back.
 * Dispose drops the control reference, so neither Perform nor Reverse may run after disposal.
 */
using System;
using System.Drawing;

using MELMEREN.IDE;

namespace MELMEREN.Baltie4.Editor {
    /// <summary>
    /// Makes the control remember the last AutoScrollPosition.
    /// </summary>
    public class RememberAutoScrollPositionCommand : CommandManager.Command {

        private BaltieEditorControl baltieEditorControl;

        /// <summary>
        /// Both points start as the scroll position read at construction.
        /// </summary>
        private Point position;
        private Point oldPosition;

        protected internal override void Perform() {
            // The stored point is negated before assignment, so a captured position of (-40, -120)
            // is set as (40, 120).
            this.baltieEditorControl.AutoScrollPosition = new Point(-this.position.X,
                -this.position.Y);
        }

        protected internal override void Reverse() {
            this.baltieEditorControl.AutoScrollPosition = new Point(-this.oldPosition.X,
                -this.oldPosition.Y);
        }

        public RememberAutoScrollPositionCommand(CommandManager commandManager,
            BaltieEditorControl control):
            base(commandManager) {

            if(control == null) {
                throw new ArgumentNullException("control");
            }

            // A null control is rejected first, so the position read here always has a control
            // behind it.
            this.oldPosition = this.position = control.AutoScrollPosition;
            this.baltieEditorControl = control;
        }

        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);

            // Clearing the reference after base disposal releases the editor control.
            this.baltieEditorControl = null;
        }
		
        public override string Name {
            get { return null; }
        }
    }
}
