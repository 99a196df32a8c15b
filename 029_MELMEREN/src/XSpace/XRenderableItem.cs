/*
 * Combines a separately supplied material, transform and primitive into one renderable object by
 * forwarding each interface call to the matching part. Depth, detail, matrix and scaling queries
 * go to Transform, drawing and its lock go to Primitive, and material lookup goes to Material.
 * Parts are assigned through the properties and can be swapped, or all dropped at once with Clear.
 */
namespace MELMEREN.XSpace {
    using System.Windows.Forms;
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;

    public class XRenderableItem: IXRenderable, IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive {
        IXRenderableMaterial material;
        IXRenderableTransform transform;
        IXRenderablePrimitive primitive;
        public IXRenderableMaterial Material {
            get { return material; }
            set { material = value; }
        }

        public IXRenderableTransform Transform {
            get { return transform; }
            set { transform = value; }
        }

        public IXRenderablePrimitive Primitive {
            get { return primitive; }
            set { primitive = value; }
        }
        
        public FillMode GetDetailMode() {
            return Transform.GetDetailMode();
        }

        public float GetViewDepthSq(XCamera camera) {
            return Transform.GetViewDepthSq(camera);
        }

        public float GetDepthBias() {
            return Transform.GetDepthBias();
        }
        
        public int GetTransformMatrixCount() {
            return Transform.GetTransformMatrixCount();
        }

        public Matrix GetTransformMatrix(XRenderContext context, int index) {
            return Transform.GetTransformMatrix(context, index);
        }

        public bool GetSoftwareVertexProcessing() {
            return Transform.GetSoftwareVertexProcessing();
        }

        public bool GetIsScaled() {
            return Transform.GetIsScaled();
        }
        /// <summary>
        /// Unlike the other forwarding methods, a missing Material yields null here rather than a
        /// NullReferenceException.
        /// </summary>
        public XMaterial GetMaterial() {
            if (Material == null) {
                return null;
            }
            return Material.GetMaterial();
        }

        public void Render(XRenderContext context) {
            Primitive.Render(context);
        }

        public object RenderLock {
            get { return Primitive.RenderLock; }
        }
        /// <summary>
        /// After this, every forwarding call except GetMaterial throws NullReferenceException until
        /// Transform and Primitive are set again.
        /// </summary>
        public void Clear() {
            Material = null;
            Transform = null;
            Primitive = null;
        }

    }
}
