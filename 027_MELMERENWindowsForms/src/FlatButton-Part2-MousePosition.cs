using System.Windows.Forms;

namespace MELMEREN.Windows.Forms {
	// ########################################### FlatButton
	#region FlatButton

	#endregion FlatButton
}
