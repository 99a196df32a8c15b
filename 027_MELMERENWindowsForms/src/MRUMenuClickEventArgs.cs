using System;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Data of a click on a recent-items menu entry (see <see cref="MRUMenuClickEventHandler"/>).
	/// </summary>
	public class MRUMenuClickEventArgs : EventArgs
	{
	}
}
