using System;

namespace MELMEREN.Win32 {
	/// <summary>
	/// Window message numbers (WINUSER.H). The message names are served both with and without
	/// the WM_ prefix, as callers write them both ways.
	/// </summary>
	public enum WM {
		KEYFIRST = 0x0100,
		KEYDOWN = 0x0100,
		WM_HSCROLL = 0x0114,
		WM_VSCROLL = 0x0115,
		WM_SETREDRAW = 0x000B,
		MOUSEFIRST = 0x0200,
		MOUSEMOVE = 0x0200,
		LBUTTONDOWN = 0x0201,
		LBUTTONUP = 0x0202,
		LBUTTONDBLCLK = 0x0203,
		RBUTTONDOWN = 0x0204,
		RBUTTONUP = 0x0205,
		MOUSEWHEEL = 0x020A
	}
}
