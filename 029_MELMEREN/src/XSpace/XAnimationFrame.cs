/*
 * Gives Direct3D loading a user-data handler that ignores all custom data, and gives animation
 * frames two matrices they keep. XEmptyLoadUserData overrides all three LoadUserData callbacks
 * with empty bodies, so top-level, frame-child and mesh-child data reaching it are dropped.
 * XAnimationFrame extends the Direct3D Frame with an initial and a combined transformation matrix,
 * each a plain field with get and set accessors.
 */
using System.ComponentModel;
using MD3D=Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Passing this handler to a loader lets it skip custom data, because every callback returns at
    /// once with nothing stored.
    /// </summary>
    internal class XEmptyLoadUserData : MD3D.LoadUserData
    {
        public override void LoadTopLevelData(MD3D.XFileData xofChildData) { }
        public override void LoadFrameChildData(MD3D.Frame frame,
            MD3D.XFileData xofChildData) { }
        public override void LoadMeshChildData(MD3D.MeshContainer meshContainer,
            MD3D.XFileData xofChildData) { }
    }

    /// <summary>
    /// Stores its two matrices only and does no math of its own, so whatever fills
    /// CombinedTransformationMatrix must also keep it current when InitialTransformationMatrix or
    /// the parent changes.
    /// </summary>
    public class XAnimationFrame : MD3D.Frame
    {
        #region InitialTransformationMatrix

        /// <summary>
        /// Starts as the default Matrix value until assigned.
        /// </summary>
        private Microsoft.DirectX.Matrix initialTransformationMatrix;

        /// <summary>
        /// InitialTransformationMatrix property.
        /// </summary>
        [TypeConverterAttribute(typeof(MELMEREN.XSpace.Design.MatrixConverter))]
        public Microsoft.DirectX.Matrix InitialTransformationMatrix
        {
            get
            {
                return initialTransformationMatrix;
            }
            set
            {
                initialTransformationMatrix = value;
            }
        }

        #endregion

        #region CombinedTransformationMatrix

        /// <summary>
        /// Starts as the default Matrix value until assigned.
        /// </summary>
        private Microsoft.DirectX.Matrix combinedTransformationMatrix;

        /// <summary>
        /// CombinedTransformationMatrix property.
        /// </summary>
        [TypeConverterAttribute(typeof(MELMEREN.XSpace.Design.MatrixConverter))]
        public Microsoft.DirectX.Matrix CombinedTransformationMatrix
        {
            get
            {
                return combinedTransformationMatrix;
            }
            set
            {
                combinedTransformationMatrix = value;
            }
        }

        #endregion
    }
}
