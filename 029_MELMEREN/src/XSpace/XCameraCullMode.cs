using System;
namespace MELMEREN.XSpace
{
	/// <summary>
	/// Low 16 bits hold the mode (CullMask); Force is a separate bit, so test the mode after
	/// masking.
	/// </summary>
	[Flags]
	public enum XCameraCullMode
	{
		/// <summary> Use material's cull mode.
		/// </summary>
		Material = 0,

		Default = 0,

		/// <summary> All materials are processed counter-clockwise.
		/// </summary>
		CounterClockwise = 1,

		/// <summary>
		/// All materials are processed clockwise.
		/// </summary>
		Clockwise = 2,

		/// <summary>
		/// All materials are processed all round.
		/// </summary>
		None = 3,

		/// <summary>
		/// Mask of the cull mode.
		/// </summary>
		CullMask = 0xffff,

		/// <summary>
		/// All materials cull-mode is forced.
		/// </summary>
		Force = 0x10000
	}
}
