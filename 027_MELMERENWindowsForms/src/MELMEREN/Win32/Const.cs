using System;

namespace MELMEREN.Win32 {
	/// <summary>
	/// Win32 constants of the common controls (COMMCTRL.H) that have no enum of their own.
	/// </summary>
	public sealed class Const {
		#region Header control item mask (HDITEM.mask)
		public const int HDI_WIDTH = 0x0001;
		public const int HDI_TEXT = 0x0002;
		public const int HDI_FORMAT = 0x0004;
		public const int HDI_BITMAP = 0x0010;
		public const int HDI_IMAGE = 0x0020;
		public const int HDI_ORDER = 0x0080;
		#endregion

		#region Header control item format (HDITEM.fmt)
		public const int HDF_LEFT = 0x0000;
		public const int HDF_RIGHT = 0x0001;
		public const int HDF_CENTER = 0x0002;
		public const int HDF_RTLREADING = 0x0004;
		public const int HDF_IMAGE = 0x0800;
		public const int HDF_BITMAP = 0x2000;
		public const int HDF_STRING = 0x4000;
		public const int HDF_SORTUP = 0x0400;
		public const int HDF_SORTDOWN = 0x0200;
		#endregion

		// we do not want you to instantiate this class :)
		private Const() {}
	}
}
