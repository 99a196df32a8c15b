using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using BoneCombination = Microsoft.DirectX.Direct3D.BoneCombination;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Implements a transformation suitable for rendering animation mesh bone combinations.
    /// </summary>
    [SuppressMessage("Microsoft.Performance",
                     "CA1812:AvoidUninstantiatedInternalClasses",
                     Justification="Framework")]
    public class XBoneCombinationTransform : IXRenderableTransform
    {
        /// <summary>
        /// Holds the blend matrices for one bone combination of a skinned mesh, rebuilt by Update
        /// and read by the renderer under the same lock.
        /// </summary>
        readonly XAnimationMeshMeshSprite sprite;
        /// <summary>
        /// The count is InfluenceMax + 1, so a combination with InfluenceMax 3 has four matrix
        /// slots; both Update and GetTransformMatrixCount rely on this.
        /// </summary>
        readonly int index;
        BoneCombination combination;
        readonly XBoneCombinationInfo info;
        readonly int count;

        readonly Matrix[] transform;

        /// <summary>
        /// Returns or sets the Direct3D bone combination associated with this transform.
        /// </summary>
        public BoneCombination Combination
        {
            get { return combination; }
            set { combination = value; }
        }

        /// <summary>
        /// Constructs a bone combination transform.
        /// </summary>
        /// <param name="sprite">
        /// An <see cref="XAnimationMeshMeshSprite"/> representing the complete animation mesh.
        /// </param>
        /// <param name="index">
        /// The index of the bone combination represented by this transform.
        /// </param>
        public XBoneCombinationTransform(XAnimationMeshMeshSprite sprite, int index)
        {
            /* sanity checks */
            if (sprite == null)
            {
                throw new ArgumentNullException("sprite");
            }

            /* save stuff */
            this.sprite = sprite;
            this.index = index;

            /* save bone combination stuff */
            Combination = sprite.MeshContainer.BoneCombination[index];
            // The same index selects both the combination and its info, so the two container
            // arrays must stay parallel.
            info = sprite.MeshContainer.BoneCombinationInfo[index];

            /* determine the number of bones in this bone combination */
            count = info.InfluenceMax + 1;

            /* allocate memory for transforms */
            transform = new Matrix[count];

        }

        /// <summary>
        /// Used by an <see cref="XAnimationMeshMeshSprite"/> to determine the complete blend transformation for
        /// the bone combination associated with this transform.
        /// </summary>
        public void Update()
        {
            // The whole table is rebuilt under SyncRoot, so GetTransformMatrix never returns a mix
            // of old and new matrices.
            lock (SyncRoot)
            {
                int[] boneIds = Combination.BoneId;
                XAnimationMeshFrameSprite[] boneFrameTable = sprite.BoneFrameTable;
                Matrix[] offsetMatrix = sprite.MeshContainer.BoneOffsetMatrix;

                for (int i = 0 , c = count; i < c; i++)
                {
                    int b = boneIds[i];
                    // A negative bone id marks an unused slot; it gets the identity matrix so the
                    // slot adds no deformation and no array is indexed with -1.
                    if (b >= 0)
                    {
                        // Offset matrix first, then the bone's model-to-world matrix: the offset
                        // takes a vertex into bone space before the animated bone carries it to
                        // world space. Swapping the operands gives wrong results.
                        transform[i] = offsetMatrix[b] * boneFrameTable[b].ModelWorldTransformation;
                    }
                    else
                    {
                        transform[i] = Matrix.Identity;
                    }
                }
            }
        }

        #region IXRenderableTransform Members

        FillMode IXRenderableTransform.GetDetailMode()
        {
            return ((IXRenderableTransform)sprite).GetDetailMode();
        }

        float IXRenderableTransform.GetViewDepthSq(XCamera camera)
        {
            return ((IXRenderableTransform)sprite).GetViewDepthSq(camera);
        }

        /// <summary>
        /// Bone combinations always report zero depth bias.
        /// </summary>
        float IXRenderableTransform.GetDepthBias()
        {
            return 0.0f;
        }

        int IXRenderableTransform.GetTransformMatrixCount()
        {
            return count;
        }

        /// <summary>
        /// The index must be below the count reported by GetTransformMatrixCount.
        /// </summary>
        Matrix IXRenderableTransform.GetTransformMatrix(XRenderContext context, int index)
        {
            lock (SyncRoot)
            {
                return transform[index];
            }
        }

        /// <summary>
        /// Returns the object used to synchronize access to this <see cref="XBoneCombinationTransform"/>.
        /// </summary>
        public Object SyncRoot { get { return this; } }

        bool IXRenderableTransform.GetSoftwareVertexProcessing()
        {
            lock (SyncRoot)
            {
                return info.SoftwareBlending;
            }
        }

        bool IXRenderableTransform.GetIsScaled()
        {
            return sprite.IsScaled;
        }

        #endregion
    }
}
