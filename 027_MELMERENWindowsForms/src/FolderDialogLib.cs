using System.Windows.Forms;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms {
	// #########################
	#region FolderBrowsedStateChangedEventArgs
	public delegate void FolderSelectedChangedEventHandler( object sender, FolderSelectedChangedEventArgs e );
	#endregion FolderBrowsedStateChangedEventArgs
}
