namespace MELMEREN.XSpace
{
	/// <summary>
	/// Min and Max cover 0 to 11, but only the named values are used; 6, 7 and 9 are unnamed.
	/// </summary>
	public enum XRenderGroup
	{

		/// <summary> Minimal value; valid.</summary>
		Min = 0,

		/// <summary> Maximal value; valid.</summary>
		Max = Text,

		/// <summary> Offset to transparent groups (Main + TransparentOffset = MainTransparent).
		/// </summary>
		TransparentOffset = 4,

		/// <summary> Camera group; valid.</summary>
		Camera = 0,

		/// <summary> Light group; valid.</summary>
		Light = 1,

		/// <summary> Background group; valid.</summary>
		Background = 2,

		/// <summary> General group 1; valid.</summary>
		G1 = 3,

		/// <summary> General group 2; valid.</summary>
		G2 = 4,

		/// <summary> General group 3; valid.</summary>
		G3 = 5,

		/// <summary> Main group. Valid.</summary>
		Main = G2,

		/// <summary> Main transparent group. Valid.</summary>
		MainTransparent = Main + TransparentOffset,

		/// <summary> Sound group. Valid.</summary>
		Sound = 10,

		/// <summary> Text group. Valid.</summary>
		Text = 11,
		
		/// <summary> Default group; valid.</summary>
		Default = Main
	}
}
