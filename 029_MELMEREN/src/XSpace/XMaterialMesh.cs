using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using SD = System.Drawing;
using System.ComponentModel;
using MELMEREN.XUtility;
using DefaultMethod = MELMEREN.XUtility.DefaultMethodAttribute;
using MELMEREN.XUtility.Loading;
using MELMEREN.XSpace.Loading;

namespace MELMEREN.XSpace
{
	/// <summary>Provides the mesh to draw and the materials, that will be set when the mesh is being rendered.</summary>
	/// <remarks>This wrapper class contains an array of <see cref="XMaterialMeshSubset">XMaterialMeshSubsets</see>, that describe properties for a section of the mesh. The materials in the array of subsets will be set, when the mesh is being rendered, one after the other.</remarks>
	public class XMaterialMesh : ICloneable, IXFromResource
	{
		private static int meshCount  = 0;

        private string GetDefaultName()
        {
            // The counter is static and is not locked, so it is shared across all instances. The
            // invariant culture keeps the number format the same on every machine.
            CultureInfo cultInfo = CultureInfo.InvariantCulture;
            return string.Format(cultInfo, "{0} {1}", this.GetType().Name, ++meshCount);
        }

        // a mesh which this class contains
		internal const string textureFileNameTemplate = "{0}.{1}{2}";
		private Mesh mesh;
        // aa-bounding box
		private XAxisAlignedBox meshAAB;
        // oriented bounding box (and tree)
		private XOrientedBox meshOB;
		private bool meshOBValid;
		private XOrientedBoxTree meshOBTree;

        /// <summary>
        /// Every default subset covers all vertices and faces. Only the attribute id differs
        /// between them, and it equals the index. A count of 0 leaves no subsets and sets
        /// maxAttributeId to -1.
        /// </summary>
        private void CreateDefaultSubsets(Mesh mesh, int count, XMaterial material)
        {
            this.subsets = new XMaterialMeshSubset[count];
            AttributeRange ar = new AttributeRange();
            ar.VertexStart = 0;
            ar.VertexCount = mesh.NumberVertices;
            ar.FaceStart = 0;
            ar.FaceCount = mesh.NumberFaces;

            for (int i = 0; i != count; i++)
            {
                ar.AttributeId = i;
                this.subsets[i] = new XMaterialMeshSubset(this, i, ar, material);
            }

            this.maxAttributeId = count - 1;
        }

		/// <summary>Creates a new instance of this class, using the given <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see>, <see cref="XMaterial">material description</see> and number of <see cref="XMaterialMeshSubset">subsets</see>.</summary>
		/// <remarks>The material is taken as a default material for all subsets.</remarks>
        /// <param name="mesh">Direct3D mesh to use</param>
        /// <param name="material">default material to use for all subsets</param>
        /// <param name="materialCount">number of subsets to create</param>
		public XMaterialMesh(Mesh mesh, XMaterial material, int materialCount)
		{
            //fix for <null> mesh
            if (mesh == null)
            {
                throw new System.ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new System.ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == System.IntPtr.Zero)
            {
                throw new System.ObjectDisposedException("mesh");
            }

            this.name = this.GetDefaultName();
			this.mesh = mesh;
			this.numberFaces = mesh.NumberFaces;
			this.numberVertices = mesh.NumberVertices;
            this.progressiveMeshes = null;

            try
            {
                //test how to use the x-file information
                AttributeRange[] ranges = mesh.GetAttributeTable();

                int numranges = ranges.Length;

                // Each range in the attribute table becomes one subset. maxAttributeId keeps the
                // largest id because ids may leave gaps, and the saving code sizes the materials
                // array from it.
                if (numranges > 0)
                {
                    this.subsets = new XMaterialMeshSubset[numranges];
                    this.maxAttributeId = 0;
                    //create the default subsets (using one material info of the passed material to all)
                    for (int i = 0; i != numranges; i++)
                    {
                        AttributeRange range = ranges[i];
                        if (range.AttributeId > this.maxAttributeId)
                        {
                            this.maxAttributeId = range.AttributeId;
                        }
                        this.subsets[i] = new XMaterialMeshSubset(this, i, range, material);
                    }
                }
                else
                {
                    // If the mesh has no attribute table, materialCount subsets are made, all
                    // spanning the whole mesh with ids 0 to count-1.
                    this.CreateDefaultSubsets(mesh, materialCount, material);
                }
            }
            catch (System.ArgumentException)
            {
                //ignore if attribute table is long(AttributeId }3)
                this.CreateDefaultSubsets(mesh, materialCount, material);
            }

			this.UpdateBoundingVolume();
		}

		/// <summary>Holds an instance of a subclass of <see cref="IXTextureMappingAlgorithm"/>, or <see langword="null"/>.</summary>
		protected virtual IXTextureMappingAlgorithm DefaultTextureMappingAlgorithm
		{
			get { return XTextureMapping.NullAlgorithm; }
		}

		/// <summary>Creates a new instance of this class, using the given <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see>.</summary>
		/// <param name="mesh">Direct3D mesh to use</param>
		public XMaterialMesh(Mesh mesh) : this(mesh, XMaterial.Default, 1)
		{
		}

		/// <summary>Creates a new instance of this class, using the given <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see> and <see cref="XMaterial">material</see>.</summary>
		/// <remarks>This is the same as calling <code language="cs">XMaterialMesh* <paramref name="name"/> = new XMaterialMesh(<paramref name="mesh"/> mesh, <paramref name="material"/> material, <paramref name="materialCount"/> 1)</code>.</remarks>
        /// <param name="mesh">Direct3D mesh to use</param>
        /// <param name="materialCount">number of subsets to create</param>
		public XMaterialMesh(Mesh mesh, int materialCount) : this(mesh, XMaterial.Default, materialCount)
		{
		}

		/// <summary>Sets a new mesh, while trying to preserve the materials from the old mesh.</summary>
		/// <remarks>If the mesh contains more material subsets than materials, the last material is used for all remaining subsets. If the mesh contains more materials than subsets, one new subset is created for each additional material, using the material to initialize itself.</remarks>
        /// <param name="mesh">new mesh</param>
		protected void SetMesh(Mesh mesh)
		{
            //fix for <null> mesh
            if (mesh == null)
            {
                throw new System.ArgumentNullException("mesh");
            }
            if (mesh.Disposed)
            {
                throw new System.ObjectDisposedException("mesh");
            }
            if (mesh.UnmanagedComPointer == System.IntPtr.Zero)
            {
                throw new System.ObjectDisposedException("mesh");
            }

			this.mesh = mesh;
			this.numberFaces = mesh.NumberFaces;
			this.numberVertices = mesh.NumberVertices;
            this.progressiveMeshes = null;
			AttributeRange[] attributeTable = null;

			//get table of attributes
			try
			{
				attributeTable = this.mesh.GetAttributeTable();
			}
			catch (XThreadAbortException)
			{
                throw;
			}
			catch (ThreadAbortException)
			{
                throw;
			}
			catch (ThreadInterruptedException)
			{
                throw;
			}
			catch (Exception ex)
			{
                ErrorReportingLogger.ReportNonfatalException(ex);
			}

			//if mesh doesn't have attribute table, make default one
			if (attributeTable == null || attributeTable.Length == 0)
			{
				// If the table could not be read or came back empty, one default range with id 0
				// is used, so there is always at least one subset.
				attributeTable = new AttributeRange[] { new AttributeRange() };
				attributeTable[0].AttributeId = 0;
			}
			//try to preserve old materials
			FastArray<XMaterialMeshSubset> attributes = new FastArray<XMaterialMeshSubset>();
			attributes.AddRange(this.subsets);

			//remove attributes if number of attributes in mesh is too small
			while (attributes.Count > attributeTable.Length)
			{
				attributes.RemoveAt(attributes.Count - 1);
			}

			//last material (used for newly created attributes)
			XMaterial lastMaterial = this.Material;

			//use remaining attributes
			for (int i = 0; i < attributeTable.Length && i < attributes.Count; i++)
			{
				attributes[i].attribute = attributeTable[i];
				lastMaterial = attributes[i].material;
			}

			//create new attributes
			while (attributes.Count < attributeTable.Length)
			{
				// attributes.Count is also the index of the next range, so each new subset lines
				// up with its own attribute table entry.
				attributes.Add(new XMaterialMeshSubset(this, attributes.Count, attributeTable[attributes.Count], lastMaterial));

			}

			//update attribute collection
			this.subsets = attributes.ToArray();

			this.UpdateBoundingVolume();
		}

		/// <summary>Gets a reference on which is used for internal synchronization. Can be used for locking a block of code.</summary>
		/// <value>
		/// An object that can be used to synchronize access to this instance.
		/// </value>
		public object SyncRoot
		{
			// The lock object is the Direct3D mesh itself. After SetMesh replaces the mesh, later
			// locks use a different object.
			get { return mesh; }
		}

		/// <summary>Gets or sets whether the mesh uses the progressive meshes.</summary>
		/// <value>The new value.</value>
		public bool UsingProgressiveMesh
		{
			get
			{
				bool result;
				lock (SyncRoot)
				{
					result = this.usingProgressiveMesh;
				}
				
				return result;
			}
			set
			{
				lock (SyncRoot)
				{
					if (value != this.usingProgressiveMesh)
					{
						this.usingProgressiveMesh = value;

					}
				}
			}
		}

		/// <summary>Gets the name of the mesh.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public string Name
		{
			get { return this.name; }
			set
			{
				lock (SyncRoot)
				{
					this.name = value;
				}
			}
		}

        internal string name;
        private bool usingProgressiveMesh;
        
		/// <summary>Gets the instance of <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see> that is being used to render.</summary>
		/// <value>
		/// The instance of <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see> that is being used to render.
		/// </value>
		public Mesh Mesh
		{
			get { return this.mesh; }
		}

        internal Microsoft.DirectX.Direct3D.ProgressiveMesh[] progressiveMeshes;

        int numberVertices;
        int numberFaces;

        /// <summary>Gets the number of <see cref="Microsoft.DirectX.Vector3">vertices</see> in the mesh.</summary>
        /// <value>
        /// The number of vertices in the mesh.
        /// </value>
        public int NumberVertices
        {
            get { return this.numberVertices; }
        }

        /// <summary>Gets the number of faces in the mesh.</summary>
        /// <value>
        /// The number of faces in the mesh.
        /// </value>
        public int NumberFaces
        {
            get { return this.numberFaces; }
        }

		/// <summary>Gets or sets the <see cref="XMaterial">material</see> of this mesh.</summary>
		/// <remarks>When setting this property, all <see cref="XMaterialMeshSubset.Material">material description</see> of the <see cref="Subsets">subsets</see> are set to this value.</remarks>
		/// <value>
		/// The new value.
		/// </value>
		public XMaterial Material
		{
			get
			{
				lock (SyncRoot)
				{
					if (subsets.Length == 0)
					{
						return null;
					}

					return subsets[0].Material;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					for (int i = 0; i < subsets.Length; i++)
					{
						subsets[i].Material = value;
					}
				}
			}
		}

		/// <summary>Gets or sets the color of the mesh.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public SD.Color Color
		{
			get
			{
				lock (SyncRoot)
				{
					if (this.Material != null)
					{
						return this.Material.DiffuseColor;
					}
					else return SD.Color.Empty;
				}
			}
			set
			{
				lock (SyncRoot)
				{
					// set the XMaterial
					this.Material = XMaterialSprite.GetSimpleMaterial(value, true);
				}
			}
		}

		/// <summary>Gets the array of <see cref="XMaterialMeshSubset">materials descriptions</see>.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public XMaterialMeshSubset[] Subsets
		{
			get { return this.subsets; }
		}

        internal XMaterialMeshSubset[] subsets;
        internal int maxAttributeId;

		/// <summary><see cref="XAxisAlignedBox">Axis-aligned bounding box</see> of the mesh.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public XAxisAlignedBox BoundingVolume
		{
			get { return this.meshAAB; }
		}

		/// <summary><see cref="XOrientedBox">Oriented bounding box</see> of the mesh.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public XOrientedBox BoundingBox
		{
			get
			{
				this.NeedOrientedBox();
				return this.meshOB;
			}
		}
		/// <summary><see cref="XOrientedBoxTree">Oriented bounding box tree</see> of the mesh.</summary>
		/// <value>
		/// The new value.
		/// </value>
		public XOrientedBoxTree BoundingBoxTree
		{
			get
			{
				this.NeedOrientedBoxTree();
				return this.meshOBTree;
			}
		}

		/// <summary>Transforms the mesh with the given transformation.</summary>
		/// <remarks>Use this method BEFORE using the class. It might slow down your program.</remarks>
        /// <param name="transformation">Resulting transformation of the mesh</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
		public void Transform(Matrix transformation)
        {
            lock (this.SyncRoot)
            {
                lock (this.mesh)
                {
                    VertexFormats from = this.mesh.VertexFormat;

                    // force the position part of the vertices in mesh to be transformed with transformation matrix
                    XSpaceUtility.VertexBufferTransformPosition(this.mesh.VertexBuffer, 0, this.mesh.NumberVertices, from, transformation);

                    // recalculate the bounding volume
                    this.UpdateBoundingVolume();
                }
            }
        }

		/// <summary>Scales the mesh using the given transformation.</summary>
		/// <remarks>Use this method BEFORE using the class. It might slow down your program.</remarks>
        /// <param name="scaling">scaling to use</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
			public void Rescale(Vector3 scaling)
		{
			this.Transform(Matrix.Scaling(scaling));
		}

		/// <summary>Scales the mesh using the given transformation.</summary>
		/// <remarks>Use this method BEFORE using the class. It might slow down your program.</remarks>
        /// <param name="scaleX">x-value to use</param>
        /// <param name="scaleY">y-value to use</param>
        /// <param name="scaleZ">z-value to use</param>
		public void Rescale(float scaleX, float scaleY, float scaleZ)
		{
			this.Rescale(new Vector3(scaleX, scaleY, scaleZ));
		}

		/// <summary>Uniformly scales the mesh using the given transformation.</summary>
		/// <remarks>Use this method BEFORE using the class. It might slow down your program.</remarks>
        /// <param name="scaling">scaling to use</param>
		public void Rescale(float scaling)
		{
			this.Rescale(scaling, scaling, scaling);
		}

		/// <summary>Updates the <see cref="XAxisAlignedBox">axis-aligned bounding box</see>, which may take some time. Also updates the <see cref="XOrientedBox">oriented bounding box</see> or <see cref="XOrientedBoxTree">oriented bounding box tree</see>, if set.</summary>
		public void UpdateBoundingVolume()
		{
			lock (this.SyncRoot)
			{
				// mesh axis aligned bounding box
				this.meshAAB = XAxisAlignedBox.FromMesh(this.mesh);

				for (int i = 0, cnt = Subsets.Length; i < cnt; i++)
				{
					Subsets[i].InvalidateBoundingVolume();
				}

				// A tree that was already built is rebuilt at once, which also makes the oriented
				// box valid. Otherwise the oriented box is only marked stale and is rebuilt lazily
				// by NeedOrientedBox.
				if (this.meshOBTree != null)
				{
					this.UpdateOrientedBoxTree();
				}
				else
				{
					this.meshOBValid = false;
				}
			}
		}

		private void UpdateOrientedBoxTree()
		{
			this.meshOBTree = XOrientedBoxTree.FromMesh(this.mesh);
			// The oriented box is taken from the root of the tree, so the box and the tree always
			// agree after a rebuild.
			this.meshOB = this.meshOBTree.Root.Box;
			this.meshOBValid = true;
		}

		private void NeedOrientedBox()
		{
			lock (this.SyncRoot)
			{
				if (!this.meshOBValid)
				{
					this.meshOB = XOrientedBox.FromMesh(this.mesh);
					this.meshOBValid = true;
				}
			}
		}

		/// <summary>Updates the oriented bounding box tree, but only if it is set.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
			public void NeedOrientedBoxTree()
		{
			lock (this.SyncRoot)
			{
				if (this.meshOBTree == null)
				{
					this.UpdateOrientedBoxTree();
				}
			}
		}

		/// <summary>Finds out if the given <see cref="XRay"/> intersects with the mesh.</summary>
        /// <param name="ray">ray to use</param>
        /// <param name="info">resulting intersection info</param>
		public bool Intersect(XRay ray, ref XMeshRayIntersectionInfo info)
		{
			lock (this.SyncRoot)
			{
				IntersectInformation intersectInfo;

				if (this.mesh == null)
				{
					throw new InvalidOperationException("Mesh cannot be <null>.");
				}

                lock (this.mesh)
                {
                    if (this.mesh.Disposed)
                    {
                        throw new System.ObjectDisposedException("Mesh");
                    }
                    //check for disposed mesh
                    if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                    {
                        throw new System.ObjectDisposedException("Mesh");
                    }
                    if (!this.mesh.Intersect(ray.Origin, ray.Direction, out intersectInfo))
                    {
                        return false;
                    }
                }

				info = this.ConvertIntersectInfo(intersectInfo);
				info.Ray = ray;
				return true;
			}
		}

		/// <summary>Summary description for IntersectInformationComparer.</summary>
		private class IntersectInformationComparer : IComparer
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				IntersectInformation l = (IntersectInformation)x;
				IntersectInformation r = (IntersectInformation)y;

				float diff = l.Dist - r.Dist;

				if (diff > 0)
				{
					return 1;
				}
				else if (diff < 0)
				{
					return -1;
				}
				else
				{
					return 0;
				}
			}

			#endregion
		}

		private static IntersectInformationComparer __iiComparer = new IntersectInformationComparer();

		/// <summary>Converts the given <see cref="Microsoft.DirectX.Direct3D.IntersectInformation"/> into an instance of <see cref="XMeshRayIntersectionInfo"/>.</summary>
        /// <param name="info">intersection information to use</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public XMeshRayIntersectionInfo ConvertIntersectInfo(IntersectInformation info)
		{
			lock (this.SyncRoot)
			{
				var result = new XMeshRayIntersectionInfo();

				this.GetFaceIntersectInfo(info, ref result);
				this.GetVectorIntersectInfo(ref result);

				return result;
			}
		}

		private void GetFaceIntersectInfo(IntersectInformation info, ref XMeshRayIntersectionInfo result)
		{
			result.Mesh = this;
			result.FaceIndex = info.FaceIndex;
			result.Distance = info.Dist;
			result.FaceU = info.U;
			result.FaceV = info.V;

			// If there is only one subset, return it
			if (this.Subsets.Length == 1)
			{
				result.MeshSubset = this.Subsets[0];
				return;
			}

			// Get the correct MeshSubset(s).
			int faceIndex = info.FaceIndex;
			for (int j = 0, cnt2 = this.Subsets.Length; j < cnt2; j++)
			{
				XMaterialMeshSubset subset = this.Subsets[j];
				int start = subset.FaceStart;
				int end = start + subset.FaceCount;

				if (faceIndex >= start && faceIndex < end)
				{
					result.MeshSubset = subset;
					return;
				}
			}

			// No subset whose face range holds the face leaves MeshSubset null. The transparency
			// check treats this as opaque, and culling falls back to the default for a missing
			// subset.
			result.MeshSubset = null;
		}

		private void GetVectorIntersectInfo(ref XMeshRayIntersectionInfo result)
		{
			// Get information from XSpaceUtility
			int[] vertexIndices = XSpaceUtility.GetMeshFaceIndices(this.mesh, result.FaceIndex);
			Vector3[] vertices = XSpaceUtility.GetMeshVertices(this.mesh, vertexIndices);

			// The hit position is the barycentric blend of the face's three corners, using the U
			// and V weights from the hit.
			result.Position = Vector3.BaryCentric(vertices[0], vertices[1], vertices[2], result.FaceU, result.FaceV);

			try
			{
				Vector3[] normals = XSpaceUtility.GetMeshNormals(this.mesh, vertexIndices);
				result.FaceNormals = normals;
				result.Normal = Vector3.BaryCentric(normals[0], normals[1], normals[2], result.FaceU, result.FaceV);
			}
			catch (ArgumentException)
			{
				result.FaceNormals = null;
				result.Normal = Vector3.Empty;
			}
			catch (InvalidOperationException)
			{
				result.FaceNormals = null;
				result.Normal = Vector3.Empty;
			}

			result.FaceVertexIndices = vertexIndices;
			result.FaceVertices = vertices;
		}

		private bool GetIntersectInfoIsTransparent(ref XMeshRayIntersectionInfo info)
		{
			if (info.MeshSubset == null)
			{
				return false;
			}

			XMaterial material = info.MeshSubset.Material;

			if (!material.IsTransparent)
			{
				return false;
			}

			// A material counts as see-through when it blends with anything other than alpha, or
			// when its diffuse alpha is 200 or below. Only an alpha-blended, nearly opaque
			// material goes on to the per-texel check below.
			if (material.Blending != XBlending.Alpha || material.DiffuseColor.A <= 200)
			{
				return true;
			}

			if (material.Layers.Count > 0)
			{
				int[] indices = XSpaceUtility.GetMeshFaceIndices(this.mesh, info.FaceIndex);

				for (int i = 0; i < material.Layers.Count; i++)
				{
					XTextureLayer layer = material.Layers[i];
					try
					{
						Vector2[] texels = XSpaceUtility.GetMeshTextureCoordinates(this.mesh, indices, layer.CoordinateIndex);
						Vector2 interpolated = Vector2.BaryCentric(texels[0], texels[1], texels[2], info.FaceU, info.FaceV);
						// If any layer has a texel alpha above 200 at the hit point, the hit is
						// treated as opaque. A failure on a layer is logged and also counts as
						// opaque, so a hit is never skipped because of a bad lookup.
						if (layer.GetTexturePixelAlpha(interpolated) > 200)
						{
							return false;
						}
					}
					catch (XThreadAbortException) 
					{
                        throw;
                    }
                    catch (ThreadAbortException)
					{
                        throw;
                    }
                    catch (ThreadInterruptedException)
					{
                        throw;
					}
					catch (Exception ex)
					{
						ErrorReportingLogger.ReportNonfatalException(ex);
						return false;
					}
				}

				return true;
			}

			return false;
		}

		Cull GetCullMode(XSpriteRayIntersectFlags flags, XMaterialMeshSubset subset, XCameraCullMode cameraCull)
		{
			switch (flags & XSpriteRayIntersectFlags.CullMask)
			{
			default:
				throw new NotImplementedException();
			case XSpriteRayIntersectFlags.CullNone:
				return Cull.None;
			case XSpriteRayIntersectFlags.CullCounterClockwise:
				return Cull.CounterClockwise;
			case XSpriteRayIntersectFlags.CullClockwise:
				return Cull.Clockwise;
			case XSpriteRayIntersectFlags.CullMaterialInner:
                if (subset == null)
                {
					return Cull.CounterClockwise;
                }
                else
                {
                    return subset.Material.GetCombinedCull(cameraCull);
                }
			// Outer culling swaps the material's combined cull, so Clockwise becomes
			// CounterClockwise and the other way round. Faces are then accepted from the opposite
			// side to CullMaterialInner. With no subset this returns the mirror of the inner
			// default.
			case XSpriteRayIntersectFlags.CullMaterialOuter:
				if (subset != null)
				{
					switch (subset.Material.GetCombinedCull(cameraCull))
					{
					default:
						throw new NotImplementedException();
					case Cull.None:
						return Cull.None;
					case Cull.Clockwise:
						return Cull.CounterClockwise;
					case Cull.CounterClockwise:
						return Cull.Clockwise;
					}
				}
				else
				{
					return Cull.Clockwise;
				}
			}
		}
		
		bool __TestCull(Cull cullMode, Vector3 direction, Vector3 normal)
		{
			float dot = Vector3.Dot(direction, normal);
			switch (cullMode)
			{
			case Cull.CounterClockwise:
				return dot < 0;
			case Cull.Clockwise:
				return dot > 0;
			case Cull.None:
				return true;
			default:
				throw new NotImplementedException();
			}
		}

		/// <summary>Finds out if the given <see cref="XRay"/> intersects with the mesh.</summary>
        /// <param name="ray">ray to use</param>
        /// <param name="info">resulting intersection info</param>
        /// <param name="flags">flags for the intersection</param>
        /// <param name="cameraCull">how to treat material cull flags</param>
		public bool Intersect(XRay ray, XSpriteRayIntersectFlags flags, ref XMeshRayIntersectionInfo info, XCameraCullMode cameraCull)
		{
			lock (this.SyncRoot)
			{
				bool needTransparent = (flags & XSpriteRayIntersectFlags.NonTransparent) != 0;
				// This is the index of the nearest transparent hit that passed culling. It is used
				// only when no opaque hit is found, and then the result is marked IsTransparent.
				int transparentWinner = -1;
				
				// When no culling bits are set and transparency is not asked for, the cheaper
				// single-hit overload gives the same answer.
				if ((flags & XSpriteRayIntersectFlags.CullMask) == 0 && !needTransparent)
				{
					return this.Intersect(ray, ref info);
				}

				IntersectInformation[] intersectInfos;

				if (this.mesh == null)
				{
					throw new InvalidOperationException("Mesh cannot be <null>.");
				}

				VertexFormats vertexFormat;

                lock (this.mesh)
                {
                    if (this.mesh.Disposed)
                    {
                        throw new System.ObjectDisposedException("Mesh");
                    }
                    //check for disposed mesh
                    if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                    {
                        throw new System.ObjectDisposedException("Mesh");
                    }
                    if (!this.mesh.Intersect(ray.Origin, ray.Direction, out intersectInfos))
                    {
                        return false;
                    }

                    vertexFormat = this.mesh.VertexFormat;
                }

				// D3DX does not promise any order for its hits, so they are sorted nearest first.
				// The loop below then takes the first hit that passes culling and is opaque, which
				// makes it the closest such hit.
				Array.Sort(intersectInfos, __iiComparer);

				int iiLength = intersectInfos.Length;
				XMeshRayIntersectionInfo result = new XMeshRayIntersectionInfo();
				bool intersectionFound = false;
				for (int i = 0; i < iiLength; i++)
				{
					this.GetFaceIntersectInfo(intersectInfos[i], ref result);
					Cull cullMode = this.GetCullMode(flags, result.MeshSubset, cameraCull);

					bool testResult = true;

					if (cullMode != Cull.None)
					{
						Vector3 normal = Vector3.Empty;
						bool hasNormal = false;
						
						try
						{
							int vertexSize, normalOffset, textureOffset;
							XSpaceUtility.GetVertexFormatSizeAndOffsets(vertexFormat, out vertexSize, out normalOffset, out textureOffset);
							// Normals are read only when the texture offset is positive. If
							// normals cannot be read, hasNormal stays false and the hit is
							// accepted without a cull test.
							if (textureOffset > 0)
							{
								int[] vertexIndices = XSpaceUtility.GetMeshFaceIndices(this.mesh, intersectInfos[i].FaceIndex);
								Vector3[] normals = XSpaceUtility.GetMeshNormals(this.mesh, vertexIndices);
								normal = Vector3.BaryCentric(normals[0], normals[1], normals[2], intersectInfos[i].U, intersectInfos[i].V);
								hasNormal = true;
							}
						}
						catch (InvalidOperationException)
						{
							hasNormal = false;
						}

						if (hasNormal)
						{
							// With CounterClockwise culling a hit counts only when the ray runs
							// against the interpolated normal (dot < 0). With Clockwise it counts
							// only when the ray runs along the normal (dot > 0). A dot of exactly
							// 0 fails both.
							testResult = this.__TestCull(cullMode, ray.Direction, normal);
						}
					}

					if (testResult)
					{
						if (needTransparent && this.GetIntersectInfoIsTransparent(ref result))
						{
							if (transparentWinner < 0)
							{
								transparentWinner = i;
							}
						}
						else
						{
							intersectionFound = true;
							break;
						}
					}
				}

				if (!intersectionFound)
				{
					if (needTransparent && transparentWinner >= 0)
					{
						// result still holds the face data of the last hit tested, so it is filled
						// again from the transparent winner before the vector data is computed.
						this.GetFaceIntersectInfo(intersectInfos[transparentWinner], ref result);
						result.IsTransparent = true;
					}
					else
					{
						return false;
					}
				}

				this.GetVectorIntersectInfo(ref result);
				result.Ray = ray;
				info = result;
				return true;
			}
		}

		/// <summary>Finds out if the given <see cref="XRay"/> intersects with the mesh.</summary>
        /// <param name="ray">ray to use</param>
		public bool Intersect(XRay ray)
		{
			lock (this.SyncRoot)
			{
				if (this.mesh == null)
				{
					throw new InvalidOperationException("Mesh cannot be <null>.");
				}

                lock (this.mesh)
                {
                    if (this.mesh.Disposed)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }
                    //check for disposed mesh
                    if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }
                    return this.mesh.Intersect(ray.Origin, ray.Direction);
                }
			}
		}

		/// <summary>Computes the normals for the mesh. This might be slow, depending on the <see cref="Microsoft.DirectX.Direct3D.Mesh">Direct3D Mesh</see> implementation.</summary>
		public virtual void ComputeNormals()
		{
            if (this.mesh == null)
            {
                throw new InvalidOperationException("Mesh cannot be <null>.");
            }

            lock (this.mesh)
            {
                if (this.mesh.Disposed)
                {
                    throw new System.ObjectDisposedException("mesh");
                }
                //check for disposed mesh
                if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                {
                    throw new System.ObjectDisposedException("mesh");
                }

                this.mesh.ComputeNormals();
			}
		}

		/// <summary>Changes the animation of material animation subsets.</summary>
		/// <remarks>This may be overridden by inheriting classes, but they should remember to call the base class method also.</remarks>
        /// <param name="time">current time</param>
        /// <param name="timeDiff">delta-time in milliseconds</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
			protected internal virtual void AutoAnimate(double time, double timeDiff)
		{
			for (int i = 0; i < this.subsets.Length; ++i)
			{
				this.subsets[i].Material.OnAutoAnimate(time, timeDiff);
			}
		}

        /// <summary>Creates a new texture-mapping for the default layer.</summary>
        /// <remarks>Calls recursive method using default layer and a default algorithm.</remarks>
        public void CreateTextureMapping(int textureLayer)
        {
            this.CreateTextureMapping(
                textureLayer,
                this.DefaultTextureMappingAlgorithm == null ?
                    XTextureMapping.NullAlgorithm :
                    this.DefaultTextureMappingAlgorithm);
        }

		/// <summary>Creates a new texture-mapping for the default layer.</summary>
		/// <remarks>Calls recursive method using default layer and a default algorithm.</remarks>
        public void CreateTextureMapping()
        {
            this.CreateTextureMapping(
                0,
                this.DefaultTextureMappingAlgorithm == null ?
                    XTextureMapping.NullAlgorithm :
                    this.DefaultTextureMappingAlgorithm);
        }

		/// <summary>Creates a new texture-mapping for the default layer.</summary>
        /// <param name="algorithm">algorithm that will be used.</param>
		/// <remarks>Calls recursive method using default layer and given algorithm.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
			public void CreateTextureMapping(IXTextureMappingAlgorithm algorithm)
        {
            this.CreateTextureMapping(0, algorithm);
        }

		/// <summary>Creates a new texture-mapping for the default layer.</summary>
        /// <param name="texels">texel array to create the texture coordinates from.</param>
		/// <remarks>Creates a new texture-mapping using <see cref="XTextureMappingCustomAlgorithm"/> algorithm with the given parameter.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
			public void CreateTextureMapping(params Vector2[] texels)
        {
            this.CreateTextureMapping(0, new XTextureMappingCustomAlgorithm(texels));
        }

		/// <summary>Creates a new texture-mapping for the given layer.</summary>
        /// <param name="textureLayer">layer to create the texture coordinates for.</param>
        /// <param name="texels">texel array to create the texture coordinates from.</param>
		/// <remarks>Creates a new texture-mapping using <see cref="XTextureMappingCustomAlgorithm"/> algorithm with the given parameters.</remarks>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
			public void CreateTextureMapping(int textureLayer, params Vector2[] texels)
        {
            this.CreateTextureMapping(textureLayer, new XTextureMappingCustomAlgorithm(texels));
        }

		/// <summary>Creates a new texture-mapping for the default layer.</summary>
        /// <param name="texels">texel array to create the texture coordinates from.</param>
        /// <remarks>Creates a new texture-mapping using <see cref="XTextureMappingCustomAlgorithm">XTextureMappingCustomAlgorithm</see> algorithm with the given parameter.</remarks>
		[DefaultMethodAttribute]
		public void CreateTextureMapping(params float[] texels)
        {
            this.CreateTextureMapping(0, new XTextureMappingCustomAlgorithm(texels));
        }

		/// <summary>Creates a new texture-mapping for the given layer.</summary>
        /// <param name="textureLayer">layer to create the texture coordinates for.</param>
        /// <param name="texels">texel array to create the texture coordinates from.</param>
        /// <remarks>Creates a new texture-mapping using <see cref="XTextureMappingCustomAlgorithm">XTextureMappingCustomAlgorithm</see> algorithm with the given parameters.</remarks>
        public void CreateTextureMapping(int textureLayer, params float[] texels)
        {
            this.CreateTextureMapping(textureLayer, new XTextureMappingCustomAlgorithm(texels));
        }

		/// <summary>Creates a new texture-mapping for the given layer.</summary>
        /// <param name="textureLayer">layer to create the texture coordinates for.</param>
        /// <param name="algorithm">algorithm that will be used.</param>
		/// <remarks>Calls recursive method.</remarks>
        public void CreateTextureMapping(int textureLayer, IXTextureMappingAlgorithm algorithm)
        {
            lock (this.SyncRoot)
            {
                if (this.mesh == null)
                {
                    throw new InvalidOperationException("Mesh cannot be <null>.");
                }

                lock (this.mesh)
                {
                    if (this.mesh.Disposed)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }
                    //check for disposed mesh
                    if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }
                    
                    this.CreateTextureMapping(textureLayer, algorithm, 0, this.mesh.NumberVertices);
                }
            }
        }

		/// <summary>Creates a new texture-mapping for the given layer for the given section of mesh.</summary>
        /// <param name="textureLayer">layer to create the texture coordinates for.</param>
        /// <param name="algorithm">algorithm that will be used.</param>
        /// <param name="vertexIndex">index of the first vertex in the mesh where the mapping is to be created.</param>
        /// <param name="vertexCount">number of the vertices, where the mapping is to be created.</param>
        public void CreateTextureMapping(int textureLayer, IXTextureMappingAlgorithm algorithm, int vertexIndex, int vertexCount)
		{
			lock (this.SyncRoot)
			{
				if (textureLayer < 0)
				{
					throw new ArgumentOutOfRangeException("textureLayer", textureLayer, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "Common.Positive0ValueError"));
				}

				// Layers run from 0 to 8. The texture count of the vertex format is set from the
				// index below.
				if (textureLayer > 8)
				{
					throw new ArgumentOutOfRangeException("textureLayer", textureLayer, string.Empty);
				}

				if (algorithm == null)
				{
					throw new ArgumentNullException("algorithm");
				}
                if (this.mesh == null)
                {
                    throw new InvalidOperationException("Mesh cannot be <null>.");
                }

                lock (this.mesh)
                {
                    if (this.mesh.Disposed)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }
                    //check for disposed mesh
                    if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                    {
                        throw new System.ObjectDisposedException("mesh");
                    }

                    //check current vertex format, if it has already layer created
                    int neededTextureCount = (int)VertexFormats.Texture1 * (textureLayer + 1);
                    if (((int)this.mesh.VertexFormat & (int)VertexFormats.TextureCountMask) < neededTextureCount)
                    {
                        // ensure correct thread context
                        XSpace.DefaultScreen.CheckDevicePrepared();
                        // The layer test compares the texture count of the vertex format with
                        // textureLayer + 1, so any format with at least that many coordinate sets
                        // is treated as having the layer. Otherwise the mesh is cloned with that
                        // count, the old mesh is disposed and the clone goes through SetMesh,
                        // which keeps the subset materials and rebuilds the bounding volumes
                        // before normals are recomputed.
                        Mesh newMesh = this.mesh.Clone(this.mesh.Options.Value, (this.mesh.VertexFormat & ~VertexFormats.TextureCountMask) | (VertexFormats)neededTextureCount, XSpace.DefaultScreen.Device);
                        this.mesh.Dispose();
                        this.SetMesh(newMesh);
                        this.ComputeNormals();
                    }

                    // By this point this.mesh may be the clone made above, so the vertex buffer is
                    // read again here and never cached from before the check.
                    algorithm.MapTexture(this.mesh.VertexBuffer, vertexIndex, vertexCount, textureLayer);
                }
            }
        }
        
		/// <summary>Finds out where the mesh intersects with a ray originated at a given x-z point going along the y-axis.</summary>
        /// <param name="x">x-ordinate of the point to start the ray from</param>
        /// <param name="z">z-ordinate of the point to start the ray from</param>
		/// <param name="info"><see cref="XMeshRayIntersectionInfo">Mesh intersection information</see> that contains the resulting intersection information.</param>
		public bool GetHeightInfo(float x, float z, ref XMeshRayIntersectionInfo info)
		{
			lock (this.SyncRoot)
			{
				// The ray starts at height 0. It is cast upward first and cast downward only when
				// that misses, so a surface above 0 wins over one below.
				XRay ray = new XRay(new Vector3(x, 0, z), XSpaceUtility.AxisY);

				// first check upwards
				if (!this.Intersect(ray, ref info))
				{
					ray.Direction = XSpaceUtility.AxisMinusY;
					return this.Intersect(ray, ref info);
				}
				else
				{
					return true;
				}
			}
		}

		internal BaseMesh GetRenderMesh(XRenderContext context)
		{
			if (mesh == null)
			{
				throw new InvalidOperationException("Mesh is null");
			}
            //check for disposed mesh
            if (this.mesh.Disposed)
            {
                throw new System.ObjectDisposedException("mesh");
            }
            if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
            {
                throw new System.ObjectDisposedException("mesh");
            }

            return this.mesh;
        }

        private void CreateProgressiveMeshesArray()
        {
            //create the array of possible progressive meshes for this mesh
            progressiveMeshes = new ProgressiveMesh[System.Math.Max(1, (int)(System.Math.Ceiling(System.Math.Log(this.mesh.NumberVertices, 1.6))))];
        }

        private BaseMesh FindBestProgresiveMesh(XRenderContext context)
        {
            //depending on the visual size
            //reners the mesh, possibly in lower detail
            float distance = ((IXRenderableTransform)this).GetViewDepthSq(context.Camera);
            // The level index is ceil(log base 20 of the squared view depth). For example, a
            // squared depth of 400 gives index 2, and any squared depth of 20 or less gives index
            // 0 or below, which means the full mesh.
            int index = (int)(System.Math.Ceiling(System.Math.Log(distance, 20)));
            if (index >= this.progressiveMeshes.Length)
            {
                index = this.progressiveMeshes.Length - 1;
            }

            //don't use the buffer for the global mesh
            if (index == 0)
            {
                return this.mesh;
            }
            else
            {
                //create this mesh for this time
                if (progressiveMeshes[index] == null)
                {
                    //compute adjacency
                    int[] adjacency = new int[this.mesh.NumberFaces * 3];
                    this.mesh.GenerateAdjacency(0, adjacency);
                    //clear the mesh
                    using (Mesh temp = Mesh.Clean(CleanType.Simplification, this.mesh, adjacency, out adjacency))
                    {
                        //generate a new progressive mesh from the cleaned mesh
                        progressiveMeshes[index] = new ProgressiveMesh(temp, adjacency, null, 1, MeshFlags.Use32Bit);
                        // Each level keeps the faces in proportion to how far it is from the last
                        // slot. For example, 1000 faces and 10 slots give factor 100, so index 3
                        // trims to 700 faces.
                        float factor = (float)(this.mesh.NumberFaces) / (progressiveMeshes.Length);
                        progressiveMeshes[index].TrimByFaces((int)(factor * (progressiveMeshes.Length - index)), (int)(factor * (progressiveMeshes.Length - index)));
                    }
                }

                return progressiveMeshes[index];
            }
        }

		/// <summary>Finds the height at a given x-z point onto this mesh.</summary>
        /// <param name="x">x-ordinate of the point to start the ray from</param>
        /// <param name="z">z-ordinate of the point to start the ray from</param>
        public float GetHeight(float x, float z)
        {
            XMeshRayIntersectionInfo info = new XMeshRayIntersectionInfo();
            if (this.GetHeightInfo(x, z, ref info))
            {
                return info.Position.Y;
            }
            else
            {
                // NaN means that neither direction hits the mesh.
                return float.NaN;
            }
        }

		/// <summary>Gets or sets where to load or store this object.</summary>
		/// <remarks>Warning, changing this property directly might later bring unexpected behaviour. Use the Storing method instead.</remarks>
		/// <value>
		/// The instance of <see cref="IXResourceLocation"/>, which describes the location of this object.
		/// </value>
		public IXResourceLocation Resource
		{
			get { return this.resource; }
			set
			{
				lock (SyncRoot)
				{
					if (this.resource != value)
					{
						this.resource = value;
					}
				}
			}
		}

		internal IXResourceLocation resource;

		/// <summary>Saves the mesh, material information and textures to the specified .x file using the given file format.</summary>
        /// <param name="fileName">Name of the file to save the mesh, texture and materials infromation to.</param>
        /// <param name="format">The XFileFormat to save the file as.</param>
        /// <param name="saveTextures">Indicates whether the textures are to be saved with the mesh.</param>
        /// <param name="copy">Indicates whether the final filename should be set to the specified value, or be left as is.</param>
		public void SaveToXFile(string fileName, XFileFormat format, bool saveTextures, bool copy)
		{
            // The disposed check runs before any lock is taken and again under the mesh lock,
            // because the mesh can be disposed in between.
            if (this.mesh.Disposed)
            {
                throw new System.ObjectDisposedException("Mesh");
            }
            lock (XSpace.LoadLock)
            {
                lock (this.SyncRoot)
                {
                    lock (this.mesh)
                    {
                        //check for disposed mesh
                        if (this.mesh.UnmanagedComPointer == System.IntPtr.Zero)
                        {
                            throw new System.ObjectDisposedException("Mesh");
                        }
                        fileName = Path.GetFullPath(fileName);

                        string xFileDirectory = Path.GetDirectoryName(fileName);
                        string xFileNameWE = Path.GetFileName(fileName);

                        // The materials array is indexed by attribute id and not by subset
                        // position, so it is sized by the largest id. Ids that no subset uses keep
                        // a default ExtendedMaterial.
                        ExtendedMaterial[] materials = new ExtendedMaterial[this.maxAttributeId + 1];

                        //used for detecting similar textures
                        FastArray<Texture> textures = null;
                        FastArray<string> filenames = null;
                        if (saveTextures)//do this only if saving textures
                        {
                            textures = new FastArray<Texture>();
                            filenames = new FastArray<string>();
                        }

                        //update materials
                        for (int subsetIndex = 0, cnt = Subsets.Length; subsetIndex < cnt; subsetIndex++)
                        {
                            XMaterialMeshSubset subset = Subsets[subsetIndex];

                            materials[subset.AttributeId].Material3D = subset.Material.Material;

                            if (subset.Material.Layers.Count > 0)
                            {
                                string filename = null;
                                Texture texture = subset.Material.Layers[0].Texture;

                                if (texture != null)
                                {
                                    //try to get the file name
                                    IXResourceLocation filenameSource = XSpace.GetTextureResourceLocation(texture);

                                    if (filenameSource != null && filenameSource is XFileResourceLocation)
                                    {
                                        filename = Path.GetFileName(filenameSource.FullName);
                                    }

                                    // should we save textures
                                    if (saveTextures)
                                    {
                                        // is texture already exist
                                        int textureIndex = textures.IndexOf(texture);

                                        if (textureIndex >= 0)
                                        {
                                            filename = filenames[textureIndex];
                                        }
                                        else
                                        {
                                            textureIndex = textures.Count;

                                            // check for valid texture name
                                            if (filename == null)
                                            {
                                                // A texture with no file on disk gets a name from
                                                // the template. For example, "ship.x" with the first
                                                // texture gives "ship.x.1.png".
                                                filename = string.Format(CultureInfo.InvariantCulture, textureFileNameTemplate, xFileNameWE, textureIndex + 1, ".png");
                                                XSpace.SaveTexture(texture, Path.Combine(xFileDirectory, filename), ImageFileFormat.Png, copy);
                                            }
                                            else if (copy)//just copy it
                                            {
                                                string ext = Path.GetExtension(filename);

                                                // When copying, the texture is renamed to match the
                                                // new file so that the copy does not depend on the
                                                // old name, but it keeps its own extension and
                                                // format.
                                                filename = string.Format(CultureInfo.InvariantCulture, textureFileNameTemplate, xFileNameWE, textureIndex + 1, ext);
                                                XSpace.SaveTexture(texture, Path.Combine(xFileDirectory, filename), XSpaceUtility.ImageFileFormatFromFileExtension(ext), copy);
                                            }
                                            else
                                            {
                                                XSpace.SaveTexture(texture, Path.Combine(xFileDirectory, filename), XSpaceUtility.ImageFileFormatFromFileExtension(Path.GetExtension(filename)), copy);
                                            }
                                            //save texture
                                            textures.Add(texture);
                                            filenames.Add(filename);
                                        }
                                    }

                                    materials[subset.AttributeId].TextureFilename = filename;
                                }
                                else
                                {
                                    materials[subset.AttributeId].TextureFilename = null;
                                }
                            }
                        }
                        //get adjacency
                        int[] meshAdjacency = new int[this.mesh.NumberFaces * 3];
                        this.mesh.GenerateAdjacency(0.0f, meshAdjacency);
                        //build other mesh
                        if (this.mesh.Disposed)
                        {
                            throw new System.ObjectDisposedException("Mesh");
                        }
                        // Only the cleaned clone is saved and disposed. meshAdjacency is replaced
                        // with the adjacency that matches the clone.
                        Mesh newMesh = Mesh.Clean(CleanType.BackFacing, this.mesh, meshAdjacency, out meshAdjacency);

                        //create directory
                        string dirName = Path.GetDirectoryName(fileName);
                        if ((dirName != null) && (dirName.Length > 0))
                            Directory.CreateDirectory(dirName);

                        //call X-Save
                        newMesh.Save(fileName, meshAdjacency, materials, format);

                        //discard this mesh
                        newMesh.Dispose();

                        // Only a non-copy save moves Resource to the new path. A copy leaves the
                        // object bound to where it was.
                        if (!copy)
                        {
                            //update filename
                            this.Resource = new XFileResourceLocation(fileName);
                        }
                    }
                }
            }
		}

		/// <summary>Saves the mesh and material information to the specified .x file using the given file format (and saving also texture files).</summary>
        /// <param name="fileName">Name of the file to save the mesh, texture and materials infromation to.</param>
        /// <param name="format">The XFileFormat to save the file as.</param>
        public void SaveToXFile(string fileName, XFileFormat format)
		{
			this.SaveToXFile(fileName, format, true, false);
		}

		/// <summary>Saves the mesh and material information to the specified .x file (and saving also texture files).</summary>
        /// <param name="fileName">Name of the file to save the mesh, texture and materials infromation to.</param>
		public void SaveToXFile(string fileName)
		{
			this.SaveToXFile(fileName, XFileFormat.Compressed, true, false);
		}

		/// <summary>Saves the mesh, material information and textures to the X-file, from which was the mesh loaded (or saved) and using the given file format.</summary>
        /// <param name="format">The XFileFormat to save the file as.</param>
        public void SaveToXFile(XFileFormat format)
		{
            lock (XSpace.LoadLock)
            {
                lock (this.SyncRoot)
                {
                    IXResourceLocation resource = this.Resource;
                    string filename;
                    if (resource != null && resource is XFileResourceLocation)
                    {
                        filename = resource.FullName;
                    }
                    else
                    {
                        filename = null;
                    }
                    if (filename == null)
                    {
                        // A save without a path needs the mesh to have come from, or been saved
                        // to, a file location.
                        throw new InvalidOperationException();
                    }

                    this.SaveToXFile(filename, format);
                }
            }
		}

		/// <summary>Saves the mesh and material information to the X-file, from which was the mesh loaded (or saved) (and saving also texture files).</summary>
		public void SaveToXFile()
		{
			this.SaveToXFile(XFileFormat.Compressed);
		}

		/// <summary>Creates a copy of this mesh.</summary>
        /// <remarks>New mesh based on this instance (not a new instance), with increased reference count.</remarks>
        /// <returns>The new mesh.</returns>
		public virtual XMaterialMesh Clone()
		{
			lock (this.SyncRoot)
			{
				XMaterialMesh newMesh = (XMaterialMesh)this.MemberwiseClone();

				// correct materials
				newMesh.subsets = (XMaterialMeshSubset[])this.subsets.Clone();
				for (int i = 0, cnt = newMesh.subsets.Length; i < cnt; i++)
				{
					newMesh.subsets[i] = this.subsets[i].Clone();
					newMesh.subsets[i].mesh = newMesh;
				}

				return newMesh;
			}
		}

		#region ICloneable Members

		/// <summary>Creates a new object that is a copy of the current instance. Uses the <see cref="Clone"/> method.</summary>
		/// <returns>The new mesh.</returns>
		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion
	}
}
