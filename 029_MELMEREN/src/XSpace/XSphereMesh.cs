using System;
using System.ComponentModel;

using MELMEREN;
using MELMEREN.XUtility;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A ball like material mesh
	/// </summary>
	[Serializable]
	public class XSphereMesh : XMaterialMesh
	{
		/// <summary>
		/// Creates a new XSphereMesh object
		/// </summary>
		/// <param name="radius">The radius of the sphere</param>
		/// <param name="slices">The number of subdivisions on the y axis</param>
		/// <param name="stacks">The number of subdivisions on the xz axis</param>
		/// <param name="angle">The angle of the spreading of the sphere (in degrees)</param>
		/// <param name="material">The material of the sprite</param>
		public XSphereMesh( float radius, int slices, int stacks, float angle, 
			XMaterial material )
			: base( XCircularMesh.CreateSphereMesh( radius, slices, stacks, angle ), 
			material, 1 )
		{
			// The sphere's geometry comes from XCircularMesh. Progressive reduction is allowed for
			// it.
			UsingProgressiveMesh = true ;
		}
		/// <summary>
		/// Creates a new XSphereMesh object
		/// </summary>
		/// <param name="radius">The radius of the sphere</param>
		/// <param name="slices">The number of subdivisions on the y axis</param>
		/// <param name="stacks">The number of subdivisions on the xz axis</param>
		/// <param name="angle">The angle of the spreading of the sphere (in degrees)</param>
		public XSphereMesh( float radius, int slices, int stacks, float angle )
			: this( radius, slices, stacks, angle, XMaterial.Default)
		{
		}
		/// <summary>
		/// Gets the default mapping algorithm
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get
			{
				// Spheres use the spherical mapping by default; this can be overridden.
				return XTextureMapping.SphericalAlgorithm;
			}
		}
	}
}
