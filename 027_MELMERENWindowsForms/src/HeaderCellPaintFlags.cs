/*
 * Flags for header cell painting: hover, focus and focus-cue bits in the low byte, and Highlight
 * alone at 0x0100.
 */
using System;
using System.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms {
	#region HeaderCellPaintFlags ============================================
	[Flags()]
	public enum HeaderCellPaintFlags {
		None								= 0x00,
		HeaderControlHovered=0x01,
		HeaderControlFocused=0x02,
		ShowFocusCues=0x04,
		Highlight = 0x0100,
	}
	#endregion HeaderCellPaintFlags ==========================================
}
