using System;

using MELMEREN;
using MELMEREN.XUtility;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A ball like material mesh
	/// </summary>
	[Serializable]
	public class XHemisphereMesh : XMaterialMesh
	{
		/// <summary>
		/// Creates a new XHemisphereMesh object
		/// </summary>
		/// <param name="radius">The radius of the sphere</param>
		/// <param name="slices">The number of subdivisions on the y axis</param>
		/// <param name="stacks">The number of subdivisions on the xz axis</param>
		/// <param name="angle">The angle of the spreading of the sphere (in degrees)</param>
		/// <param name="material">The material of the sprite</param>
		public XHemisphereMesh( float radius, int slices, int stacks, float angle, 
			XMaterial material )
			: base( XCircularMesh.CreateHemisphereMesh( radius, slices, stacks, angle ), 
			material, 1 )
		{
			// The hemisphere's geometry comes from XCircularMesh. Progressive reduction is allowed
			// for it.
			UsingProgressiveMesh = true ;
		}
		/// <summary>
		/// Creates a new XHemisphereMesh object
		/// </summary>
		/// <param name="radius">The radius of the sphere</param>
		/// <param name="slices">The number of subdivisions on the y axis</param>
		/// <param name="stacks">The number of subdivisions on the xz axis</param>
		/// <param name="angle">The angle of the spreading of the sphere (in degrees)</param>
		public XHemisphereMesh( float radius, int slices, int stacks, float angle )
			: this( radius, slices, stacks, angle, XMaterial.Default)
		{
		}
		/// <summary>
		/// Gets the default mapping algorithm
		/// </summary>
		protected override IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get
			{
				// Hemispheres share the spherical mapping with full spheres.
				return XTextureMapping.SphericalAlgorithm;
			}
		}
	}
}
