/*
 * Declares the handler type for MRU menu clicks, whose details arrive in MRUMenuClickEventArgs.
 */
using MELMEREN.Win32;
using MELMEREN.XUtility;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms {
	#region CLASS MRU version==========================
	public delegate void MRUMenuClickEventHandler( object sender, MRUMenuClickEventArgs e );
	#endregion CLASS MRU version======================
}
