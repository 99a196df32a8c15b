using System;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Filter used to control structure of <see cref="XSpriteLoadResult"/>.
	/// </summary>
	[Flags]
	public enum XModelFilter{

		/// <summary> No check.
		/// </summary>
		None = 0,

		Default = 0,

		/// <summary> Mesh bit (<see cref="SimpleMesh"/> ∨ <see cref="AnimationMesh"/>).
		/// </summary>
		Mesh = 3,

		/// <summary> SimpleMesh bit. Mutually exclusive with <see cref="AnimationMesh"/>.
		/// </summary>
		SimpleMesh = 1,

		/// <summary> AnimationMesh bit. Mutually exclusive with <see cref="SimpleMesh"/>.
		/// </summary>
		AnimationMesh = 2,

		/// <summary> Scene bit.
		/// </summary>
		Scene = 240,

		/// <summary> <see cref="Mesh"/> ∨ <see cref="Scene"/>.
		/// </summary>
		All = 243
	}
}
