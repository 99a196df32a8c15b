namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Mouse buttons a mouse icon tests; values combine as in System.Windows.Forms.MouseButtons.
	/// </summary>
	[System.Flags]
	public enum MouseButtonsEnum
	{
		None = 0,
		Left = 0x100000,
		Right = 0x200000,
		Middle = 0x400000,
		XButton1 = 0x800000,
		XButton2 = 0x1000000,
		RightLeft = Left | Right,
		MiddleLeft = Middle | Left,
		MiddleRight = Middle | Right,
		MiddleRightLeft = Middle | Right | Left,
		/// <summary>
		/// Any button.
		/// </summary>
		Any = Left | Right | Middle | XButton1 | XButton2,
		AnyMouse = Any
	}
}
