using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A mesh of a frame of an animation mesh, made into an <see cref="XMaterialMesh"/>. A
	/// skinned mesh also keeps its bone combinations and bone offsets.
	/// </summary>
	public class XAnimationMeshContainer : MeshContainer
	{
		private XMaterialMesh materialMesh;
		private BoneCombination[] boneCombination;
		private XBoneCombinationInfo[] boneCombinationInfo;
		private Matrix[] boneOffsetMatrix;

		/// <summary>The mesh with its materials.</summary>
		public XMaterialMesh MaterialMesh
		{
			get { return materialMesh; }
			set { materialMesh = value; }
		}

		/// <summary>Bone combinations of a skinned mesh, one per subset; null for an unskinned one.</summary>
		public BoneCombination[] BoneCombination
		{
			get { return boneCombination; }
			set { boneCombination = value; }
		}

		/// <summary>How each bone combination is blended.</summary>
		public XBoneCombinationInfo[] BoneCombinationInfo
		{
			get { return boneCombinationInfo; }
			set { boneCombinationInfo = value; }
		}

		/// <summary>Offset of each bone from the mesh, by bone index.</summary>
		public Matrix[] BoneOffsetMatrix
		{
			get { return boneOffsetMatrix; }
			set { boneOffsetMatrix = value; }
		}
	}
}
