/*
 * States of a flat button: Normal is zero, and the others are separate bits.
 */
using MELMEREN.Drawing;
using MELMEREN.Win32;
using MELMEREN.XUtility;
using System.Security.Permissions;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms {
	public enum FlatButtonState {
		Checked = 1,
		Highlight = 4,
		Normal = 0,
		Pushed = 2
	}
}
