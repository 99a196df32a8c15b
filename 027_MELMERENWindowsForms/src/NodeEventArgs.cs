using System;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Data of a change of a structure node (see <see cref="NodeDataChangedHandler"/>).
	/// </summary>
	public class NodeEventArgs : EventArgs
	{
	}
}
