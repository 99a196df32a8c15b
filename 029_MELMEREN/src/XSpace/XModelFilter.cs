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
		All = 243,

		/// <summary> Models the basic model editor edits (<see cref="SimpleMesh"/>).
		/// </summary>
		BasicModel = SimpleMesh,

		/// <summary> Models the animated model editor edits (<see cref="AnimationMesh"/>).
		/// </summary>
		AnimModel = AnimationMesh,

		/// <summary> Models the group model editor edits (<see cref="Scene"/>).
		/// </summary>
		GroupModel = Scene,

		/// <summary> Every kind of model (<see cref="All"/>).
		/// </summary>
		AcceptAll = All,

		/// <summary> Models made into one sprite from a mesh file (<see cref="Mesh"/>).
		/// </summary>
		AcceptModelSprite = Mesh,

		/// <summary> Models made from a scene file (<see cref="Scene"/>).
		/// </summary>
		AcceptSceneModel = Scene
	}
}
