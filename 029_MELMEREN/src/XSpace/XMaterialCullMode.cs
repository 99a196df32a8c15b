using System;
namespace MELMEREN.XSpace {
	/// <summary>
	/// Values 1, 2 and 4 are distinct bits, unlike XCameraCullMode where None is 3.
	/// </summary>
	[Flags]
	public enum XMaterialCullMode{
		/// <summary> Not specified. Causes preceding intermaterials' <see cref="XEffect.CullMode"/> be used (same cull mode as <see cref="CounterClockwise"/>, if no intermaterial exists).
		/// </summary>
		Unspecified = 0,

		/// <summary> Same as <see cref="Unspecified"/>: no cull bit set.
		/// </summary>
		Default = 0,

		/// <summary> Counter-clockwise culling. Commonly used for front faces.
		/// </summary>
		CounterClockwise = 1,

		/// <summary> Clockwise culling. Commonly used for back faces.
		/// </summary>
		Clockwise = 2,

		/// <summary> None CullMode. Useful e.g. for <see cref="XVertexArrayAlpha"/>.
		/// </summary>
		None = 4,
	}
}
