using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Receiving side of drag and drop for a control of the editor: listens to the control's
	/// <see cref="DragDropEngine"/> and accepts data in its own format, moving it when the source
	/// allows a move and Ctrl is not held, copying it otherwise. Subclasses place the data.
	/// </summary>
	public abstract class AbstractDragDropClassEngine
	{
		/// <summary>
		/// Which of the editor's cursors the drag shows; a switch left off keeps the system one.
		/// </summary>
		public class DragDropCursorManager
		{
			private bool useGraphicCancelCursor;
			private bool useGraphicPlusCancelCursor;
			private bool useGraphicHoldCursor;
			private bool useGraphicPlusCursor;

			public bool UseGraphicCancelCursor
			{
				get { return useGraphicCancelCursor; }
				set { useGraphicCancelCursor = value; }
			}

			public bool UseGraphicPlusCancelCursor
			{
				get { return useGraphicPlusCancelCursor; }
				set { useGraphicPlusCancelCursor = value; }
			}

			public bool UseGraphicHoldCursor
			{
				get { return useGraphicHoldCursor; }
				set { useGraphicHoldCursor = value; }
			}

			public bool UseGraphicPlusCursor
			{
				get { return useGraphicPlusCursor; }
				set { useGraphicPlusCursor = value; }
			}

			/// <summary>
			/// Gets the cursor for the effect, or null for the system's; a refused drop after a
			/// copy shows the plus-cancel cursor, after a move the cancel cursor.
			/// </summary>
			internal Cursor GetCursor(DragDropEffects effect, bool lastWasCopy)
			{
				if ((effect & DragDropEffects.Move) == DragDropEffects.Move)
					return useGraphicHoldCursor ? BaltieCursors.HandHold : null;
				if ((effect & DragDropEffects.Copy) == DragDropEffects.Copy)
					return useGraphicPlusCursor ? BaltieCursors.HandPlus : null;
				if (lastWasCopy ? useGraphicPlusCancelCursor : useGraphicCancelCursor)
					return Cursors.No;
				return null;
			}
		}

		private IDragDropControl dragDropControl;
		private DragDropCursorManager cursorManager = new DragDropCursorManager();
		private bool lastWasCopy;

		protected AbstractDragDropClassEngine(IDragDropControl dragDropControl)
		{
			if (dragDropControl == null)
				throw new ArgumentNullException("dragDropControl");
			this.dragDropControl = dragDropControl;
			DragDropEngine engine = dragDropControl.DragDropEngine;
			engine.DragEnter += new DragEventHandler(OnDragEnter);
			engine.DragOver += new DragEventHandler(OnDragOver);
			engine.DragDrop += new DragEventHandler(OnDragDrop);
			engine.DragLeave += new EventHandler(OnDragLeave);
			engine.GiveFeedback += new GiveFeedbackEventHandler(OnGiveFeedback);
			engine.DragStarted += new EventHandler(OnDragStarted);
			engine.DragFinished += new DragDropFinishedHandler(OnDragFinished);
		}

		/// <summary>
		/// Gets the control the engine serves.
		/// </summary>
		public IDragDropControl DragDropControl
		{
			get { return dragDropControl; }
		}

		/// <summary>
		/// Gets the switches of the drag cursors.
		/// </summary>
		public DragDropCursorManager CursorManager
		{
			get { return cursorManager; }
		}

		/// <summary>
		/// Gets the clipboard format the control accepts.
		/// </summary>
		public abstract string DataFormatName { get; }

		/// <summary>
		/// Gets the effect a drop of <paramref name="e"/>'s data would have: none for data in
		/// another format, a copy with Ctrl held or when the source allows no move, else a move.
		/// </summary>
		protected virtual DragDropEffects GetEffect(DragEventArgs e)
		{
			if (e.Data == null || !e.Data.GetDataPresent(DataFormatName))
				return DragDropEffects.None;
			bool control = (e.KeyState & MELMEREN.Win32.NativeMethods.MK_CONTROL) == MELMEREN.Win32.NativeMethods.MK_CONTROL;
			if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move && !control)
				return DragDropEffects.Move;
			if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
				return DragDropEffects.Copy;
			return DragDropEffects.None;
		}

		protected virtual void OnDragEnter(object sender, DragEventArgs e)
		{
			e.Effect = GetEffect(e);
		}

		protected virtual void OnDragOver(object sender, DragEventArgs e)
		{
			e.Effect = GetEffect(e);
		}

		protected virtual void OnDragDrop(object sender, DragEventArgs e)
		{
		}

		protected virtual void OnDragLeave(object sender, EventArgs e)
		{
		}

		protected virtual void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			if (e.Effect != DragDropEffects.None)
				lastWasCopy = (e.Effect & DragDropEffects.Move) != DragDropEffects.Move;
			Cursor cursor = cursorManager.GetCursor(e.Effect, lastWasCopy);
			if (cursor != null)
			{
				e.UseDefaultCursors = false;
				dragDropControl.DragDropEngine.SetCursor(cursor);
			}
		}

		protected virtual void OnDragStarted(object sender, EventArgs e)
		{
			lastWasCopy = false;
		}

		protected virtual void OnDragFinished(object sender, DragDropFinishedArgs e)
		{
		}

		/// <summary>
		/// Reports an error of a drop without ending the program.
		/// </summary>
		protected void ReportError(Exception ex)
		{
			ErrorReportingLogger.ReportNonfatalException(ex);
		}
	}
}
