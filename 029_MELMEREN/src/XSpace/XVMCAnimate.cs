using System;
namespace MELMEREN.XSpace
{
	/// <summary>
	/// Each flag occupies its own bit above 0xFFFF, leaving lower bits for other values.
	/// </summary>
	[Flags]
	public enum XVMCAnimate
	{
		/// <summary> Relative animation from the current value.
		/// </summary>
		Rel = 0x100000,

		/// <summary> Values are in degree representation.
		/// </summary>
		Dgr = 0x010000,

		/// <summary> Value of the time in milliseconds.
		/// </summary>
		ms = 0x020000,

		/// <summary> Combination of <see cref="ms"/> and <see cref="Dgr"/>.
		/// </summary>
		msDgr = ms|Dgr
	}
}
