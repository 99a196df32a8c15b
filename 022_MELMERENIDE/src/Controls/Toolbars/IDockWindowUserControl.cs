/*
 * Declares docking enums: AllowedBorders and AllowedDockLocation are combinable bit flags, while
 * DockLocation names a single place.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls.Toolbars
{
	[System.Flags]
	public enum AllowedBorders
	{
		None = 0x00,
		Top = 0x01,
		Left = 0x02,
		Bottom = 0x04,
		Right = 0x08,
		All = 0x0F
	}

	[System.Flags]
	public enum AllowedDockLocation : byte
	{
		Top = 0x01,
		Left = 0x02,
		Bottom = 0x04,
		Right = 0x08,

		Floating = 0x10
	}
	/// <summary>
	/// Sequential values, not bits: Bottom is 3, which is Top | Left in the flag enums.
	/// </summary>
	public enum DockLocation : byte
	{
		Top = 0x01,
		Left = 0x02,
		Bottom = 0x03,
		Right = 0x04,

		Floating = 0x05
	}
}
