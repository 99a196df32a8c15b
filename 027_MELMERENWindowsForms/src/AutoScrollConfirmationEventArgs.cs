using System;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Data of the confirmation that ends a scroll: which axes are final, and whether the end
	/// came from a scroll bar (the user) rather than from a position set by code.
	/// </summary>
	public class AutoScrollConfirmationEventArgs : EventArgs
	{
		private readonly bool horizontal;
		private readonly bool vertical;
		private readonly bool fromScrollBar;

		public AutoScrollConfirmationEventArgs(bool horizontal, bool vertical, bool fromScrollBar)
		{
			this.horizontal = horizontal;
			this.vertical = vertical;
			this.fromScrollBar = fromScrollBar;
		}

		/// <summary>
		/// True when the horizontal position is final.
		/// </summary>
		public bool Horizontal
		{
			get { return horizontal; }
		}

		/// <summary>
		/// True when the vertical position is final.
		/// </summary>
		public bool Vertical
		{
			get { return vertical; }
		}

		/// <summary>
		/// True when a scroll bar ended the scroll.
		/// </summary>
		public bool FromScrollBar
		{
			get { return fromScrollBar; }
		}
	}
}
