using System.Windows.Forms;
using System.Security.Permissions;
using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms {
	#region Enums, Delegates and Special Event Args
	/// <summary>
	/// Direction in which the etched line is drawn.
	/// </summary>
	public enum EtchedStyle {
		Vertical,
		Horizontal,
		// The name another version uses for the horizontal line.
		Etched = Horizontal
	}
	#endregion
}
