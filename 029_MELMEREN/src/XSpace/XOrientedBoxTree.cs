using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Encapsulates space subdivision and collision detection using oriented boxes.
	/// </summary>
	public sealed class XOrientedBoxTree
	{
		/// <summary>
		/// Vertex positions and the flat index list, three entries per face, as read from the mesh
		/// under its lock.
		/// </summary>
		internal Vector3[] vertices;
		internal int[] faces;
		internal int faceCount;
		internal IXFaceArray faceArray;
		
		/// <summary>
		/// Per-face centroid, indexed by face number; the projection sort during construction reads
		/// these.
		/// </summary>
		internal Vector3[] faceCentroids;
		/// <summary>
		/// Permutation of face numbers; construction sorts subranges in place so every node owns a
		/// contiguous slice of this array.
		/// </summary>
		internal int[] faceIndices;
		/// <summary>
		/// Implicit binary heap layout: children of node i sit at 2i+1 and 2i+2, and unused slots
		/// stay null.
		/// </summary>
		internal Node[] tree;
		internal BitArray collisionMap;
		
		internal XFaceCollisionSolver faceCollision;

		#region Indexing helper functions

		/// <summary>
		/// Heap indexing, e.g. node 3 has children 7 and 8, and both report 3 as parent.
		/// </summary>
		private static int GetLeftChildIndex(int parent) { return parent*2+1; }
		private static int GetRightChildIndex(int parent) { return parent*2+2; }

		private static int GetParentIndex(int child)
		{
			// The root has no parent, so -1 is returned instead of letting (0-1)/2 truncate to 0.
			if (child <= 0) return -1; 
			return (child-1)/2;
		}

		/// <summary>
		/// Bounds check plus null check, because the heap array keeps null holes where a branch
		/// stopped splitting early.
		/// </summary>
		private bool IsValidNode(int index)
		{
			return (index >= 0 && index < tree.Length && tree[index] != null);
		}

		/// <summary>
		/// For the root, GetParentIndex gives -1 and GetLeftChildIndex(-1) gives -1, so the root is
		/// neither a left nor a right child.
		/// </summary>
		private static bool IsLeftChildIndex(int index)
		{
			return GetLeftChildIndex(GetParentIndex(index)) == index;
		}

		private static bool IsRightChildIndex(int index)
		{
			return GetRightChildIndex(GetParentIndex(index)) == index;
		}

		#endregion

		#region OBBTree creation

		/// <summary>
		/// The left half takes the extra face when the count is odd, e.g. 5 faces split 3 and 2.
		/// </summary>
		private static int GetSplitLeftCount(int count) { return (count+1)/2; }

		/// <summary>
		/// Recursive helper method for OBB tree construction.
		/// </summary>
		/// <param name="index">Index of current node.</param>
		/// <param name="maxIndex"></param>
		/// <param name="tree">Tree nodes array.</param>
		/// <param name="tempCentroidPrjs">Temporary array for intermediate calculations.</param>
		/// <param name="from">Start index of subrange.</param>
		/// <param name="count">Face count of subrange.</param>
		/// <param name="hullSolver">Intances of convex hull solver (provided to avoid overhead).</param>
		private void ComputeOBBTree(int index, out int maxIndex, Node[] tree, float[] tempCentroidPrjs, int from, int count, XSpaceUtility.XConvexHullSolver hullSolver)
		{
			// The box is fitted around the vertices of this node's faces only, so every node gets
			// its own tighter box.
			XOrientedBox obb = XSpaceUtility.ComputeVerticesOBB(new XSpaceUtility.XVertexArrayAdapter3(this.vertices, this.faces, faceIndices, from, count), hullSolver);
			tree[index] = new Node(this, index, from, count, obb);
			
			// Ranges of two faces or fewer become leaves, matching Node.IsLeaf, so the recursion
			// always ends.
			if (count <= 2) 
			{
				maxIndex = index;
				return;
			};

			// compute projections
			XRay prjRay = new XRay(obb.Center, obb.GetAxis(2));
			// Each face centroid is projected onto box axis 2 so the faces can be ordered along it
			// and cut in half.
			for (int i = from, to = from+count; i < to; i++) 
			{
				int fc = this.faceIndices[i];
				// Indexed by face number, so one shared scratch array serves every recursion level
				// without overlap.
				tempCentroidPrjs[fc] = prjRay.GetProjection(this.faceCentroids[fc]);
			};
			// sort by projections
			Array.Sort(faceIndices, from, count, new ProjectionComparer(tempCentroidPrjs));

			// recursively split
			int splitLeftCount = GetSplitLeftCount(count);
			// The deepest index used by either subtree becomes the trimmed array length back in
			// InitializeFromMesh.
			int maxIndex1, maxIndex2;
			ComputeOBBTree(GetLeftChildIndex(index), out maxIndex1, tree, tempCentroidPrjs, from, splitLeftCount, hullSolver);
			ComputeOBBTree(GetRightChildIndex(index), out maxIndex2, tree, tempCentroidPrjs, from+splitLeftCount, count-splitLeftCount, hullSolver);
			maxIndex = Math.Max(maxIndex1, maxIndex2);
		}

		/// <summary>
		/// Comparer for the boxed int face numbers handed over by the non-generic Array.Sort
		/// overload.
		/// </summary>
		private class ProjectionComparer : IComparer
		{
			private float[] projections;
			public ProjectionComparer(float[] projections) { this.projections = projections; }
			public int Compare(Object x, Object y)
			{
				int ix = (int)x, iy = (int)y;
				float vx = projections[ix], vy = projections[iy];
				// Equal projections fall back to face number order so the sort result is
				// deterministic.
				if (vx == vy) return ix - iy;
				if (vx > vy) return 1; else return -1;
			}
		}
		
		#endregion
	
		#region Initialization

		private void InitializeFromMesh(Mesh mesh)
		{
			// The vertex and index buffers are read while holding the mesh, so other code locking
			// the same mesh cannot run at the same time.
			lock(mesh)
			{
				vertices = XSpaceUtility.GetMeshVertices(mesh);
				faces = XSpaceUtility.GetMeshFaceIndices(mesh);
			};

			faceCollision = new XFaceCollisionSolver();

			// Any trailing indices that do not fill a whole triangle are ignored.
			int faceCount = faces.Length / 3;
			this.faceCount = faceCount;
			this.faceIndices = new int[faceCount];
			for (int i = 0; i < faceCount; i++) faceIndices[i] = i;
			this.faceCentroids = new Vector3[faceCount];
			// j steps through the index list three entries at a time, one triangle per pass.
			for (int i = 0, j = 0; i < faceCount; i++, j += 3) 
				faceCentroids[i] = XSpaceUtility.ComputeCentroid(vertices[faces[j]], vertices[faces[j+1]], vertices[faces[j+2]]);

			// Sized from the next power of two over the face count as a working upper bound; the
			// unused tail is cut off after construction.
			Node[] tree = new Node[XMath.NearestPower2(faceCount)-1];
			XSpaceUtility.XConvexHullSolver hullSolver = new XSpaceUtility.XConvexHullSolver();
			int tempTreeMaxIndex;
			ComputeOBBTree(0, out tempTreeMaxIndex, tree, new float[faceCount], 0, faceCount, hullSolver);
			// Only slots up to the deepest node actually built are kept; holes inside that range
			// stay null.
			this.tree = new Node[tempTreeMaxIndex+1];
			Array.Copy(tree, 0, this.tree, 0, tempTreeMaxIndex+1);
			// One bit per node slot, read through Node.HasCollision and indexed the same way as
			// the tree.
			collisionMap = new BitArray(tempTreeMaxIndex+1, false);

			// Faces are exposed through adapters over the same vertex and index arrays rather than
			// separate copies.
			faceArray = new XSpaceUtility.XFaceArrayAdapter(new XSpaceUtility.XVertexArrayAdapter1(vertices), faces);
		}

		private XOrientedBoxTree()
		{
		}

		public static XOrientedBoxTree FromMesh(Mesh mesh)
		{
			XOrientedBoxTree newTree = new XOrientedBoxTree();
			newTree.InitializeFromMesh(mesh);
			return newTree;
		}

		#endregion

		#region Methods
		/// <summary>
		/// Gets the root of the tree.
		/// </summary>
		public Node Root { get { return tree[0]; } }

		/// <summary>
		/// Reserved.
		/// </summary>
		public Object SyncRoot { get { return this; } }

		/// <summary>
		/// Represents a callback function to be used for tree enumeration.
		/// </summary>
		public delegate void EnumerateCallback(int level, Node node, Object args);

		/// <summary>
		/// Enumerates all nodes within <c ~Node>a range of tree levels</c>, invoking 
		/// callback method for each one. Levels indexed from zero (the root level).
		/// </summary>
		/// <param name="fromLevel">Minimum level, inclusive.</param>
		/// <param name="toLevel">Maximum level, inclusive.</param>
		/// <param name="callback">Procedure to invoke for each node.</param>
		/// <param name="args">An object that will be passed to the callback method.</param>
		public void Enumerate(int fromLevel, int toLevel, EnumerateCallback callback, Object args)
		{
			// Levels are contiguous runs in the heap: level L starts at 2^L - 1 and holds up to
			// 2^L slots.
			if (callback == null) throw new ArgumentNullException("callback");
			lock(SyncRoot)
			{
				// skip levels earlier than from
				int level = 0;
				int nodeOffset = 0, nodesInLevel = 1;
				
				// Walks down to the starting offset of fromLevel; it stops early if the level lies
				// beyond the array, and then nothing is enumerated.
				for(; level < fromLevel && nodeOffset < tree.Length; level++)
				{
					nodeOffset = GetLeftChildIndex(nodeOffset);
					nodesInLevel *= 2;
				}

				// iterate and skip branches containing all nulls
				for(; level <= toLevel && nodeOffset < tree.Length; level++)
				{
					// Null holes from branches that stopped splitting early are skipped, so the
					// callback only ever receives real nodes.
					for (int i = nodeOffset, j = nodeOffset+nodesInLevel; i < j && i < tree.Length; i++)
					{
						Node node = tree[i];
						if (node != null) callback(level, node, args);
					};

					nodeOffset = GetLeftChildIndex(nodeOffset);
					nodesInLevel *= 2;
				};
			}
		}

		/// <summary>
		/// Enumerates all nodes at a specified tree level,
		/// invoking callback method for each one.
		/// </summary>
		/// <param name="level">Tree level to enumerate.</param>
		/// <param name="callback">Callback method to invoke.</param>
		/// <param name="args">An object that will be passed to the callback method.</param>
		public void Enumerate(int level, EnumerateCallback callback, Object args)
		{
			if (callback == null) throw new ArgumentNullException("callback");
			Enumerate(level, level, callback, args);
		}

		/// <summary>
		/// Returns the faces.
		/// </summary>
		public IXFaceArray Faces { get { return faceArray; } }

		/// <summary>
		/// Represents a callback function to be used when collision of two tree nodes
		/// is detected. This callback will be invoked when the bounding boxes of two
		/// leaf nodes intersect.
		/// </summary>
		public delegate void BoxHitCallback(Node n1, Node n2);

		/// <summary>
		/// Represents a callback function to be used when collision test between two tree faces
		/// is performed. This callback will be invoked when the bounding boxes of two
		/// leaf nodes intersect.
		/// </summary>
		public delegate void FaceTestCallback(Node n1, int face1, Node n2, int face2, bool hit);

		/// <summary>
		/// Gets information describing a collision between two trees.
		/// </summary>
		public struct HitInfo
		{
			/// <summary>
			/// Null info.
			/// </summary>
			public static readonly HitInfo Null = new HitInfo(null, -1, Vector3.Empty, null, -1, Vector3.Empty);

			/// <summary>
			/// First node involved.
			/// </summary>
			public Node Node1;
			/// <summary>
			/// second node involved.
			/// </summary>
			public Node Node2;
			/// <summary>
			/// First face involved.
			/// </summary>
			public int Face1;
			/// <summary>
			/// Second face involved.
			/// </summary>
			public int Face2;
			
			/// <summary>
			/// The coordinates of first face centroid.
			/// </summary>
			public Vector3 Face1Centroid;
			/// <summary>
			/// The coordinates of second face centroid.
			/// </summary>
			public Vector3 Face2Centroid;

			/// <summary>
			/// Determines whether two objects are equal.
			/// </summary>
			public override bool Equals(object obj)
			{
				return (obj is HitInfo) && Equals((HitInfo)obj);
			}

			/// <summary>
			/// Determines whether a hit info and this one are equal.
			/// </summary>
			public bool Equals(HitInfo obj)
			{
				return Face1 == obj.Face1 && Face1Centroid == obj.Face1Centroid && 
					Face2 == obj.Face2 && Face2Centroid == obj.Face2Centroid &&
					Node1 == obj.Node1 && Node2 == obj.Node2;
			}

			/// <summary>
			/// Gets hash code for this instance.
			/// </summary>
			/// <returns></returns>
			public override int GetHashCode()
			{
				// Node references are left out of the hash; nodes compared equal by Equals still
				// hash equally, so the Equals/GetHashCode contract holds.
				return Face1.GetHashCode()^Face1Centroid.GetHashCode()^Face2.GetHashCode()^Face2Centroid.GetHashCode();
			}

			/// <summary>
			/// Determines whether values of two structures are not equal.
			/// </summary>
			public static bool operator != (HitInfo a, HitInfo b)
			{
				return !(a == b);
			}

			/// <summary>
			/// Determines whether values of two structures are equal.
			/// </summary>
			public static bool operator == (HitInfo a, HitInfo b)
			{
				return a.Equals(b);
			}

			/// <summary>
			/// Determines whether this instance represents information about no collision.
			/// </summary>
			public bool IsNull { get { return this.Node1 == null; } }

			/// <summary>
			/// Initializes a new instance of this struct.
			/// </summary>
			/// <param name="node1">First node involved.</param>
			/// <param name="face1">First face involved.</param>
			/// <param name="face1Centroid">Coordinates of first face's centroid.</param>
			/// <param name="node2">Second node involved.</param>
			/// <param name="face2"></param>
			/// <param name="face2Centroid">Coordinates of second face's centroid.</param>
			public HitInfo(Node node1, int face1, Vector3 face1Centroid, Node node2, int face2, Vector3 face2Centroid)
			{
				this.Node1 = node1; this.Face1 = face1; this.Face1Centroid = face1Centroid; 
				this.Node2 = node2; this.Face2 = face2; this.Face2Centroid = face2Centroid;
			}
		}

		/// <summary>
		/// Represents a tree node.
		/// </summary>
		public class Node
		{
			private XOrientedBoxTree tree;
			private int index;
			private int firstFaceIndex, faceCount;
			private XOrientedBox box;

			/// <summary>
			/// Gets the tree this node belongs to.
			/// </summary>
			public XOrientedBoxTree Tree { get { return tree; } }
			/// <summary>
			/// Gets the node index.
			/// </summary>
			public int Index { get { return index; } }
			/// <summary>
			/// Gets the number of faces contained with in this node.
			/// </summary>
			public int FaceCount { get { return faceCount; } }
			/// <summary>
			/// Gets the face at <c ~Node>the specified index</c> within this node.
			/// </summary>
			/// <param name="i">The index of the face.</param>
			/// <returns>Face index.</returns>
			public int GetFace(int i) { return tree.faceIndices[firstFaceIndex+i]; }

			/// <summary>
			/// Initializes a new instance of <see cref="XOrientedBoxTree.Node"/> class.
			/// </summary>
			/// <param name="tree">Parent tree to be referenced by this node.</param>
			/// <param name="index">Index of ths node within a linear array.</param>
			/// <param name="firstFaceIndex">Start index of contained faces.</param>
			/// <param name="faceCount">Number of faces contained.</param>
			/// <param name="box">Box containing faces contained.</param>
			internal Node(XOrientedBoxTree tree, int index, int firstFaceIndex, int faceCount, XOrientedBox box)
			{
				this.tree = tree; this.index = index; 
				this.firstFaceIndex = firstFaceIndex; this.faceCount = faceCount; this.box = box;
			}

			/// <summary>
			/// Determines whether this node is a leaf.
			/// </summary>
			public bool IsLeaf { get { return faceCount <= 2; } }
			/// <summary>
			/// Returns <c ~Node>the left child</c> node of this node.
			/// </summary>
			public Node Left { get { int idx = GetLeftChildIndex(index); return tree.IsValidNode(idx) ? tree.tree[idx] : null; } }
			/// <summary>
			/// Returns <c ~Node>the right child</c> node of this node.
			/// </summary>
			public Node Right { get { int idx = GetRightChildIndex(index); return tree.IsValidNode(idx) ? tree.tree[idx] : null; } }

			/// <summary>
			/// Determines whether another tree intersects with this node.
			/// </summary>
			public bool HasCollision { get { return tree.collisionMap[index]; } }
			/// <summary>
			/// Gets or sets the volume that encompasses all faces contained within this node.
			/// </summary>
			public XOrientedBox Box { get { return box; } set { box = value; } }
		}

		/// <summary>
		/// Enumerates all intersections between this tree and another
		/// one, executing the specified callbacks.
		/// </summary>
		/// <returns>
		/// Returns the first collision info structure.
		/// </returns>
		private HitInfo FindFirstHit(Node n1, Node n2, ref Matrix transform, BoxHitCallback boxHitCallback, FaceTestCallback faceTestCallback) 
		{
			if (n2 == null) throw new ArgumentNullException("n2");
			if (n1 == null) throw new ArgumentNullException("n1");

			bool n1leaf = n1.IsLeaf;
			bool n2leaf = n2.IsLeaf;

			if (n1leaf && n2leaf) 
			{
				// both are leaves
				IXFaceArray face1Array = n1.Tree.Faces, face2Array = n2.Tree.Faces;
				// compare each face of the first leaf to each face of the second
				for(int i = 0, iend = n1.FaceCount; i < iend; i++)
				{
					int f1 = n1.GetFace(i);
					for(int j = 0, jend = n2.FaceCount; j < jend; j++)
					{
						int f2 = n2.GetFace(j);
						// The transform maps tree 2 into tree 1's space, so the face solver gets
						// the faces in the same order as the transform expects.
						bool hit = faceCollision.TestCollision(face1Array, f1, face2Array, f2, ref transform);
						if (faceTestCallback != null) faceTestCallback(n1, f1, n2, f2, hit);
						if (hit) 
						{
							// if intersect, return hit info
							return new HitInfo(n1, f1, n1.Tree.faceCentroids[f1], n2, f2, n2.Tree.faceCentroids[f2]);
						}
					}
				};

				// no intersections, return null
				return HitInfo.Null;
			}

			// get n2 bounding box
			XOrientedBox b2 = n2.Box;
			// transform it to coordinate system of tree(1)
			b2.Transform(transform);

			// get n1 bounding box
			XOrientedBox b1 = n1.Box;
			// if n1 intersects with n2, split the tree further 
			if (b1 & b2)
			{
				// if intersect, perform callback
				if (boxHitCallback != null) boxHitCallback(n1, n2);
			
				// split. if one is a leaf, split the other one
				if (!n1leaf && n2leaf || !n1leaf && !n2leaf && b1.Volume > b2.Volume)
				{
					// split tree 1
					HitInfo info = FindFirstHit(n1.Left, n2, ref transform, boxHitCallback, faceTestCallback);
					if (!info.IsNull) return info;
					return FindFirstHit(n1.Right, n2, ref transform, boxHitCallback, faceTestCallback);
				} 
				else 
				{
					// split tree 2
					HitInfo info = FindFirstHit(n1, n2.Left, ref transform, boxHitCallback, faceTestCallback);
					if (!info.IsNull) return info;
					return FindFirstHit(n1, n2.Right, ref transform, boxHitCallback, faceTestCallback);
				}

			}

			return HitInfo.Null;
		}

		/// <summary>
		/// Enumerates all intersections between this tree and another
		/// one, executing the specified callbacks.
		/// </summary>
		/// <param name="tree2">Other tree to intersect.</param>
		/// <param name="transform2">Transform of another tree (right multiplication assumed).</param>
		/// <param name="mode">Collision detection mode.</param>
		/// <param name="boxHitCallback">Callback to call when bounding boxes of two
		/// leaf nodes intersect.</param>
		/// <param name="faceTestCallback">Callback to call when face collision
		/// test is performed.</param>
		/// <returns>
		/// Returns the first collision info structure.
		/// </returns>
		public HitInfo FindFirstHit(
			XOrientedBoxTree tree2, Matrix transform2, XCollisionDetection mode,
			BoxHitCallback boxHitCallback, FaceTestCallback faceTestCallback) 
		{
			if (tree2 == null) throw new ArgumentNullException("tree2");

			// Only this tree is locked; tree2 is read without taking its SyncRoot.
			lock(SyncRoot)
			{
				return FindFirstHit(this.Root, tree2.Root, ref transform2, boxHitCallback, faceTestCallback);
			}
		}

		/// <summary>
		/// Enumerates all intersections between this tree and another
		/// one, executing the specified callbacks.
		/// </summary>
		/// <param name="tree2">Other tree to intersect.</param>
		/// <param name="transform2">Transform of another tree (right multiplication assumed).</param>
		/// <param name="mode">Collision detection mode.</param>
		/// <returns>
		/// Returns the first collision info structure.
		/// </returns>
		public HitInfo FindFirstHit(XOrientedBoxTree tree2, Matrix transform2, XCollisionDetection mode)
		{
			return FindFirstHit(tree2, transform2, mode, null, null);
		}
		#endregion
	}
}
