using System;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Data of a change in a node's child count (see <see cref="ItemsCountChangedHandler"/>).
	/// </summary>
	public class ItemsCountChangedEventArgs : EventArgs
	{
	}
}
