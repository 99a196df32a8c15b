using System;
using MELMEREN.XSpace;

namespace MELMEREN.Hierarchy
{
	/// <summary>
	/// The bone tree of an animated model: one <see cref="Bone"/> for each named mesh container
	/// or inner frame of the model, under one root bone that stands for the whole model.
	/// </summary>
	public class HierarchicalModel
	{
		#region Private fields
		private Bone rootBone;
		#endregion

		#region Constructors

		//**********************************************************
		/// <summary>
		/// Builds the bone tree of an animated model.
		/// </summary>
		/// <param name="world">The world the model is shown in.</param>
		/// <param name="xsprite">A copy of the model's sprite; it is taken apart to build the bones
		/// and is not usable afterwards.</param>
		/// <param name="sourceSprite">The model's sprite itself; each bone keeps the part of it it
		/// stands for, and it is left as it is.</param>
		/// <param name="name">The name of the root bone, e.g. the model's file name.</param>
		public HierarchicalModel(XWorld world, XAnimationMeshSprite xsprite, XAnimationMeshSprite sourceSprite, string name)
		{
			if (xsprite == null)
				throw new ArgumentNullException("xsprite");
			if (sourceSprite == null)
				throw new ArgumentNullException("sourceSprite");

			rootBone = new Bone(world, xsprite, sourceSprite, null, name);
			// Bone.GetRootBone walks up to the bone with this flag, so it is set on this one only.
			rootBone.IsRootBone = true;
		}

		#endregion

		#region Properties

		//*******************************
		public Bone RootBone
		{
			get {return rootBone;}
		}

		#endregion
	}
}
