using System;
using System.Drawing;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Data of a change of the auto-scroll position. Handlers may replace NewValue (for example
	/// to snap the position to whole rows) when the change allows it; otherwise an assignment
	/// leaves NewValue as it was.
	/// </summary>
	public class AutoScrollEventArgs : EventArgs
	{
		private readonly bool canChangeNewValue;
		private readonly Point oldValue;
		private Point newValue;

		public AutoScrollEventArgs(bool canChangeNewValue, Point oldValue, Point newValue)
		{
			this.canChangeNewValue = canChangeNewValue;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		/// <summary>
		/// The position before the change.
		/// </summary>
		public Point OldValue
		{
			get { return oldValue; }
		}

		/// <summary>
		/// The position after the change; the control stores the value it has after the handlers
		/// ran.
		/// </summary>
		public Point NewValue
		{
			get { return newValue; }
			set
			{
				if (canChangeNewValue)
				{
					newValue = value;
				}
			}
		}
	}
}
