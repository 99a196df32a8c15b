using System;
using System.ComponentModel;
using System.Globalization;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Diagnostics.CodeAnalysis;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Implements an animation mesh sprite using an embedded <see cref="XMaterialMesh"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Performance",
                     "CA1812:AvoidUninstantiatedInternalClasses",
                     Justification="Framework")]
    public class XAnimationMeshMeshSprite : XAnimationMeshSpriteBase, IXSpriteWithMesh
    {
        /// <summary>
        /// The bone frame table and boneTransform are filled only when the container has skin
        /// information; they stay null otherwise, so every use is guarded by the blending flag.
        /// </summary>
        internal XAnimationMeshContainer meshContainer;
        internal XMaterialMesh mesh;
        internal XAnimationMeshFrameSprite[] boneFrameTable;
        internal XBoneCombinationTransform[] boneTransform;
        internal bool blending;
        internal Matrix worldModelTransformInv;


        /// <summary>
        /// Returns the <see cref="XAnimationMeshContainer"/> instance associated with
        /// this animation mesh sprite.
        /// </summary>
        public XAnimationMeshContainer MeshContainer
        {
            get { return meshContainer; }
        }


        /// <summary>
        /// Returns the bone frame table associated with this animation mesh sprite.
        /// </summary>
        public XAnimationMeshFrameSprite[] BoneFrameTable
        {
            get { return boneFrameTable; }
        }
        

        /// <summary>
        /// Constructs an animation mesh sprite using the specified container.
        /// </summary>
        /// <param name="container">
        /// An <see cref="XAnimationMeshContainer"/> instance from which the embedded
        /// <see cref="XMaterialMesh"/> instance is obtained.
        /// </param>
        public XAnimationMeshMeshSprite(XAnimationMeshContainer container)
        {
            /* apply the meshContainer */
            SetMeshContainer(container);
        }


        /// <summary>
        /// Returns or sets the underlying <see cref="XMaterialMesh"/> instance used
        /// by this sprite.
        /// </summary>
        public XMaterialMesh Mesh
        {
            get
            {
                return mesh;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                lock (SyncRoot)
                {
                    mesh = value;
                }
            }
        }

        /// <summary>
        /// Called by descendants to apply <paramref name="meshContainer"/> to this object.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected void SetMeshContainer(XAnimationMeshContainer meshContainer)
        {
            /* sanity checks */
            if (meshContainer == null)
            {
                throw new ArgumentNullException("meshContainer");
            }

            /* save things */
            this.meshContainer = meshContainer;
            mesh = this.meshContainer.MaterialMesh;
        }
        #region Bone Stuff


        /// <summary>
        /// Maps each skin bone to the frame sprite of the same name under root and builds one
        /// transform per bone combination; this must run before any blending update or render.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [SuppressMessage("Microsoft.Maintainability",
                         "CA1502:AvoidExcessiveComplexity",
                         Justification="Might be cleaned up later, but is too much hassle at the moment.")]
        protected internal override void SetupBonesInfo(XAnimationMeshSprite root)
        {
            lock (SyncRoot)
            {
                /* determine whether this object uses blending */
                blending = meshContainer.SkinInformation != null;

                /* also set up the bone table */
                if (blending)
                {
                    /* allocate a table with enough space for all the bones in the skin information */
                    int boneCount = meshContainer.SkinInformation.NumberBones;
                    // Table slot i stands for skin bone i, because the offset matrices and bone
                    // ids use the same numbering.
                    boneFrameTable = new XAnimationMeshFrameSprite[boneCount];

                    /* go through the skin information and map out the bone table */
                    for (int i = 0; i < boneCount; i++)
                    {
                        /* retrieve the bone name */
                        string boneName = meshContainer.SkinInformation.GetBoneName(i);

                        /* search for a descendant of root with this name */
                        XAnimationMeshFrameSprite bone = (XAnimationMeshFrameSprite)root.FindSprite(boneName);

                        /* throw an exception if we didn't find the bone */
                        if (bone == null)
                        {
                            // A missing bone throws instead of leaving a null slot, which would
                            // otherwise fail later when a blend matrix is built.
                            String s = RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XAnimationMeshSprite.BoneNotFound");
                            throw new InvalidMeshException(String.Format(
                                                               CultureInfo.CurrentUICulture, s, boneName));
                        }

                        /* indicate that this is being used as a bone */
                        bone.IsBone = true;

                        /* add to the table */
                        boneFrameTable[i] = bone;
                    }

                    /* count the number of bone combinations */
                    int combinationCount = meshContainer.BoneCombination.Length;

                    /* create all the bone combination transforms */
                    boneTransform = new XBoneCombinationTransform[combinationCount];
                    // Transform i is built from combination i, and PutRenderable later pairs it
                    // with subset i.
                    for (int i = 0; i < combinationCount; i++)
                    {
                        boneTransform[i] = new XBoneCombinationTransform(this, i);
                    }
                }
            }
        }

        #endregion


        /// <summary>
        /// Performs an animation update after physics positioning.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability",
                         "CA1502:AvoidExcessiveComplexity",
                         Justification="Might be cleaned up later, but is too much hassle at the moment.")]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal override void UpdateAnimationTransform()
        {
            // The model transformation becomes the parent's, or the identity with no parent, and
            // is then pushed to every child sprite.
            lock(SyncRoot)
            {
                /* update parent */
                ForceSetModelTransformation(
                        parent == null ? Matrix.Identity : parent.ModelTransformation);            
                
                /* update children */
                lock (Sprites.SyncRoot)
                {
                    // The child list is walked with the NoLock accessors while its own SyncRoot is
                    // held, so the count cannot change during the loop.
                    for(int i = 0, c = Sprites.NoLock_Count; i < c; i++)
                    {
                        UpdateAnimationTransform(Sprites.NoLock_GetAt(i), ModelTransformation);
                    }
                }                                               
            }            
        }        
      
        /// <summary>
        /// Peforms a bone blending update.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal override void UpdateBlendingTransform()
        {
            // Does nothing without skin information; with it, every combination's matrices are
            // rebuilt from the current bone frames.
            lock (SyncRoot)
            {
                if (blending)
                {
                    /* update bone combinations */
                    for (int i = 0, c = boneTransform.Length; i < c; i++)
                    {
                        boneTransform[i].Update();
                    }
                }
            }
        }

        #region Rendering Stuff

        /// <summary>
        /// Puts this sprite into the rendering queue.
        /// </summary>
        /// <param name="queue">
        /// The queue into which to put this sprite.
        /// </param>
        /// <param name="context">
        /// The current rendering context.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void PutRenderable(XRenderQueue queue, XRenderContext context)
        {
            /* add all subsets */
            XMaterialMeshSubset[] subsets = mesh.Subsets;
            // When blending, subset i is drawn with combination i, so the mesh must have at least
            // as many subsets as bone combinations.
            if (blending)
            {
                /* if blending, add as bone combinations */                
                for (int i = 0, c = boneTransform.Length; i < c; i++)
                {
                    XMaterialMeshSubset sub = subsets[i];
                    queue.Add(sub, boneTransform[i], sub);
                }    
            }
            else
            {
                /* if not blending, add manually */
                for (int i = 0, c = subsets.Length; i < c; i++)
                {
                    XMaterialMeshSubset sub = subsets[i];
                    queue.Add(sub, this, sub);
                }            
            }

            /* let parent handle the rest */
            base.PutRenderable(queue, context);
        }

        #endregion


        #region Geometry

        /// <summary>
        /// Returns the untransformed bounding volume.
        /// </summary>
        /// <returns>
        /// An <see cref="XAxisAlignedBox"/> representing the object-space bounding volume
        /// of this sprite.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override XAxisAlignedBox GetModelBoundingVolume()
        {
            /* get the mesh's bounding volume */
            return mesh.BoundingVolume;
        }


        /// <summary>
        /// Returns the untransformed bounding box.
        /// </summary>
        /// <returns>
        /// An <see cref="XOrientedBox"/> representing the object-space bounding box
        /// of this sprite.
        /// </returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override XOrientedBox GetModelBoundingBox()
        {
            /* get the mesh's bounding box */
            return mesh.BoundingBox;
        }

        /// <summary>
        /// Performs an intersection with a ray in model coordinates.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override bool ModelRayIntersect(XRay modelRay, XSpriteRayIntersectFlags flags, ref XSpriteRayIntersectionInfo info, XCameraCullMode cameraCull)
        {
            /* intersect the mesh */
            if (mesh.Intersect(modelRay, flags, ref info.meshInfo, cameraCull))
            {
                /* mark as succeeded */
                info.Sprite = this;

                /* success */
                return true;
            }

            /* fail */
            return false;
        }

        /// <summary>
        /// The inverse is recomputed each time the world-model transform changes, so
        /// GetMeshWorldTransformationInverted always matches it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void UpdateWorldModelTransform()
        {
            base.UpdateWorldModelTransform();
            worldModelTransformInv = Matrix.Invert(worldModelTransform);
        }

        Matrix IXSpriteWithMesh.GetMeshWorldTransformation()
        {
            return ModelWorldTransformation;
        }

        Matrix IXSpriteWithMesh.GetMeshWorldTransformationInverted()
        {
            lock (SyncRoot)
            {
                // Makes the world-model transform, and so its cached inverse, current before the
                // inverse is returned.
                NeedValidWorldModelTransform();
                return worldModelTransformInv;
            }
        }

        #endregion
    }
}
