/*
 * Implements a camera sprite. It builds view and projection matrices, keeps six normalized frustum
 * planes for sphere culling, and, when it is the context's active camera, sends its matrices to
 * the Direct3D device and updates the DirectMusic 3D listener. UpdateWorldTransform recomputes the
 * view matrix and world-space directions. UpdateCameraProperties copies both matrices into the
 * render context and rebuilds the frustum only when one of them changed. PutRenderable queues the
 * camera so that Render runs. Property setters and most readers lock SyncRoot. Create must run
 * before the frustum is used, and Clone runs it again so each copy gets its own tachometer and
 * plane array.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using MELMEREN.DirectX.DirectMusic;
using MELMEREN.XUtility;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
    /// <summary>
    /// Also takes part in the render queue as a renderable. The material and transform interface
    /// members return neutral values, so only its Render step has any effect.
    /// </summary>
    public class XCamera : XSprite, IXRenderable, IXRenderableMaterial, IXRenderableTransform, IXRenderablePrimitive
    {
        /// <summary>
        /// Material maps to XMaterialCullMode.Unspecified in CullModeToMaterialCullMode.
        /// </summary>
        public const XCameraCullMode DefaultCullMode = XCameraCullMode.Material;
        
        /// <summary>
        /// Six clip planes built by BuildViewFrustum: 0 left, 1 right, 2 top, 3 bottom, 4 near, 5
        /// far. Each is normalized and its normal points into the visible volume.
        /// </summary>
        internal Microsoft.DirectX.Plane[] frustum;
        internal bool fovForced;
        internal XCameraCullMode cull;
        internal bool usingOrthogonalProjection;
        internal bool usingIdentityProjection;
        internal bool usingIdentityView;
        /// <summary>
        /// Receives a scaled camera position on each render of the active camera. Its Velocity is
        /// fed to the audio listener.
        /// </summary>
        internal XTachometer tachometer;
        /// <summary>
        /// Last view and projection seen by UpdateCameraProperties, used only to detect change.
        /// They start at the struct default, so the first update that computes a different matrix
        /// triggers a frustum rebuild.
        /// </summary>
        private Matrix oldView;
        private Matrix oldProjection;
        /// <summary>
        /// Written only by UpdateWorldTransform. Read it through ViewTransformation, which makes
        /// the world transform valid first.
        /// </summary>
        internal Matrix viewTransform;
        internal Vector3 worldForwardDirection;
        internal Vector3 worldUpwardDirection;
        
        private void Create()
        {
            tachometer = new XTachometer();
            frustum = new Microsoft.DirectX.Plane[6];
            // Planes come from whatever matrices are cached at this moment, so a fresh camera
            // starts with planes derived from the default matrices until UpdateCameraProperties
            // runs.
            BuildViewFrustum(oldView, oldProjection);
        }
        
        /// <summary>
        /// In radians, the radian form of the 45 degree default declared on FieldOfViewDgr.
        /// </summary>
        internal float fieldOfView = 0.7853982f;
        /// <summary>
        /// Width-to-height ratio at which fieldOfView is used unchanged as the vertical angle.
        /// GetProjectionTransformation widens the angle for narrower viewports.
        /// </summary>
        internal float fovAspectRatio = 1.0f;
        /// <summary>
        /// Multiplier applied to the viewport's width/height ratio, and in identity projection to
        /// the width.
        /// </summary>
        internal float aspectRatio = 1.0f;
        internal float zNearPlane = 0.1f;
        internal float zFarPlane = 1000.0f;
        /// <summary>
        /// Cleared whenever ZNearPlane or ZFarPlane is given a different value.
        /// </summary>
        internal bool autoPlaneUpdating = true;
        internal Vector3 autoTrackingOffset = Vector3.Empty;
        
        public XCamera()
        {
            Create();

            this.pointAtAlgorithm = PointAtYawUpRotation;

            // Sets the local forward axis that UpdateWorldTransform rotates into world space to
            // build the view matrix.
            ForwardDirection = XSpaceUtility.AxisZ;
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static XMaterialCullMode CullModeToMaterialCullMode(XCameraCullMode value)
        {
            // Bits outside CullMask are stripped first, so other flags packed into the value do
            // not affect the mapping. Any unmatched value falls back to Unspecified.
            switch (value & XCameraCullMode.CullMask)
            {
                case XCameraCullMode.Material:
                    return XMaterialCullMode.Unspecified;
                case XCameraCullMode.CounterClockwise:
                    return XMaterialCullMode.CounterClockwise;
                case XCameraCullMode.Clockwise:
                    return XMaterialCullMode.Clockwise;
                case XCameraCullMode.None:
                    return XMaterialCullMode.None;
                default:
                    return XMaterialCullMode.Unspecified;
            }
        }

        [DefaultValue(DefaultCullMode)]
        public XCameraCullMode CullMode
        {
            get
            {
                return cull;
            }
            set
            {
                lock (SyncRoot)
                {
                    cull = value;
                }
            }
        }

        [DefaultValue(0.7853982f)]
        public float FieldOfView
        {
            get
            {
                return fieldOfView;
            }
            set
            {
                // Accepts only the open interval (-π, π). Negative angles within it are stored as
                // given.
                if (value >= 3.1415927f ||
                    value <= -3.1415927f)
                    throw new ArgumentOutOfRangeException("value", value, RENSANIA.AssemblyResources.GetString(CultureInfo.CurrentUICulture, "XCamera.FOVError"));

                lock (SyncRoot)
                {
                    fieldOfView = value;
                }
            }
        }
        
        /// <summary>
        /// Goes through FieldOfView, so the range check and lock still apply. It is hidden from
        /// serialization, so only the radian value is persisted.
        /// </summary>
        [DefaultValue(45.0f)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float FieldOfViewDgr
        {
            get
            {
                return XMath.RadianToDegree(FieldOfView);
            }
            set
            {
                FieldOfView = XMath.DegreeToRadian(value);
            }
        }

        [DefaultValue(false)]
        public bool IsFieldOfViewForced
        {
            get
            {
                return fovForced;
            }
            set
            {
                lock (SyncRoot)
                {
                    fovForced = value;
                }
            }
        }
        
        [DefaultValue(1.0f)]
        public float FieldOfViewAspectRatio
        {
            get
            {
                return fovAspectRatio;
            }
            set
            {
                lock (SyncRoot)
                {
                    fovAspectRatio = value;
                }
            }
        }

        [DefaultValue(1.0f)]
        public float AspectRatio
        {
            get
            {
                return aspectRatio;
            }
            set
            {
                lock (SyncRoot)
                {
                    aspectRatio = value;
                }
            }
        }

        [DefaultValue(0.1f)]
        public float ZNearPlane
        {
            get
            {
                return zNearPlane;
            }
            set
            {
                lock (SyncRoot)
                {
                    // The equality check keeps a reassignment of the same value from switching off
                    // autoPlaneUpdating.
                    if (zNearPlane != value)
                    {
                        zNearPlane = value;
                        autoPlaneUpdating = false;
                    }
                }
            }
        }

        [DefaultValue(1000.0f)]
        public float ZFarPlane
        {
            get
            {
                return zFarPlane;
            }
            set
            {
                lock (SyncRoot)
                {
                    if (zFarPlane != value)
                    {
                        zFarPlane = value;
                        autoPlaneUpdating = false;
                    }
                }
            }
        }
        
        [DefaultValue(true)]
        public bool AutoPlaneUpdating
        {
            get
            {
                return autoPlaneUpdating;
            }
            set
            {
                lock (SyncRoot)
                {
                    autoPlaneUpdating = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool UsingOrthogonalProjection
        {
            get
            {
                return usingOrthogonalProjection;
            }
            set
            {
                lock (SyncRoot)
                {
                    usingOrthogonalProjection = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool UsingIdentityProjection
        {
            get
            {
                return usingIdentityProjection;
            }
            set
            {
                lock (SyncRoot)
                {
                    usingIdentityProjection = value;
                }
            }
        }

        [DefaultValue(false)]
        public bool UsingIdentityView
        {
            get
            {
                return usingIdentityView;
            }
            set
            {
                lock (SyncRoot)
                {
                    usingIdentityView = value;
                }
            }
        }

        public float CalculateViewDepthSq(Vector3 position)
        {
            float result;

            lock (SyncRoot)
            {
                // In identity and orthogonal modes the result is a plain Z difference, not
                // squared, and it ignores camera rotation. Only the perspective branch returns a
                // squared Euclidean distance. With an identity view the camera counts as sitting
                // at the origin.
                if (usingIdentityProjection == true)
                {
                    result = usingIdentityView == true ? position.Z : position.Z - WorldPosition.Z;
                }
                else if (usingOrthogonalProjection == true)
                {
                    result = usingIdentityView == true ? position.Z : position.Z - WorldPosition.Z;
                }
                else
                {
                    result = usingIdentityView == true ? Vector3.LengthSq(position) : Vector3.LengthSq(position - WorldPosition);
                }
            }

            return result;
        }

        public float CalculateViewDepth(Vector3 position)
        {
            float result;

            lock (SyncRoot)
            {
                // Uses the same mode split as CalculateViewDepthSq, but the perspective branch
                // returns the unsquared Euclidean distance.
                if (usingIdentityProjection == true)
                {
                    result = usingIdentityView == true ? position.Z : position.Z - WorldPosition.Z;
                }
                else if (usingOrthogonalProjection == true)
                {
                    result = usingIdentityView == true ? position.Z : position.Z - WorldPosition.Z;
                }
                else
                {
                    result = usingIdentityView == true ? Vector3.Length(position) : Vector3.Length(position - WorldPosition);
                }
            }

            return result;
        }


        /// <summary>
        /// Projects the point (radius, 0, distance). TransformCoordinate divides by w, so X is the
        /// radius in clip units, where 1 is the screen half-width. Example: a 90° perspective with
        /// aspect 1 has M11 = 1 and w = z, so radius 1 at distance 10 gives 0.1.
        /// </summary>
        public float CalculateProjectionRadius(Matrix projectionMatrix, float distance, float radius)
        {
            Vector3 temp = new Vector3(radius, 0.0f, distance);
            temp.TransformCoordinate(projectionMatrix);
            return temp.X;
        }

        public float CalculateProjectionRadius(Matrix projectionMatrix, Vector3 position, float radius)
        {
            // The distance comes from CalculateViewDepth. In perspective mode that is the
            // Euclidean distance to the camera, not the view-space Z.
            return CalculateProjectionRadius(projectionMatrix, CalculateViewDepth(position), radius);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void PutRenderable(XRenderQueue queue, XRenderContext context)
        {
            // Queued in group Min. Render then acts only when this camera is context.Camera.
            queue.Add(this, XRenderGroup.Min);
        }

        /// <summary>
        /// Publishes detail level and both matrices to the context. The frustum is rebuilt only
        /// when either matrix differs from the cached copy, so SphereInFrustum reflects the latest
        /// call here.
        /// </summary>
        protected internal virtual void UpdateCameraProperties(XRenderContext context)
        {
            context.CameraRenderDetail = RenderDetail;

            // Makes sure viewTransform is current before it is read through ViewTransformation.
            NeedValidWorldTransform();

            Device device = context.Device;
            bool viewChanged = false;
            bool projectionChanged = false;

            Matrix viewMatrix = ViewTransformation;
            context.CameraViewTransformation = viewMatrix;

            if (oldView != viewMatrix)
            {
                oldView = viewMatrix;
                viewChanged = true;
            }

            Matrix projectionMatrix = GetProjectionTransformation(context.Width, context.Height);
            context.CameraProjectionTransformation = projectionMatrix;

            if (oldProjection != projectionMatrix)
            {
                projectionChanged = true;
                oldProjection = projectionMatrix;
            }

            if (viewChanged || projectionChanged)
            {
                BuildViewFrustum(viewMatrix, projectionMatrix);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected internal void PutCamera(XRenderQueue queue, XRenderContext context)
        {
            PutRenderable(queue, context);
        }

        /// <summary>
        /// The camera has no material, no transform matrices (count 0), solid fill and zero depth,
        /// so the queue has nothing to draw for it.
        /// </summary>
        XMaterial IXRenderableMaterial.GetMaterial()
        {
            return null;
        }

        FillMode IXRenderableTransform.GetDetailMode()
        {
            return FillMode.Solid;
        }

        float IXRenderableTransform.GetViewDepthSq(XCamera camera)
        {
            return 0.0f;
        }

        int IXRenderableTransform.GetTransformMatrixCount()
        {
            return 0;
        }

        Matrix IXRenderableTransform.GetTransformMatrix(XRenderContext context, int index)
        {
            return Matrix.Identity;
        }

        bool IXRenderableTransform.GetSoftwareVertexProcessing()
        {
            return false;
        }

        void IXRenderablePrimitive.Render(XRenderContext context)
        {
            // A queued camera that is not the context's active camera does nothing here.
            if (context.Camera == this)
            {
                NeedValidWorldTransform();

                Device device = context.Device;

                Vector3 wForwardDirection = worldForwardDirection;
                Vector3 wUpwardDirection = worldUpwardDirection;
                Vector3 worldPosition;

                if (usingIdentityView == true)
                    worldPosition = Vector3.Empty;
                else
                    worldPosition = WorldPosition;
                
                // Discards old samples on a camera switch, so velocity is not worked out from
                // another camera's positions.
                if (context.CameraChanged == true)
                    tachometer.Reset();

                // Scaled into audio units, e.g. world position (2,0,0) with LengthUnit 0.5 gives
                // (1,0,0).
                Vector3 tachometerPosition = worldPosition * LengthUnit;

                tachometer.AddSample(context.Time, tachometerPosition);

                if (context.UsingAudio == true)
                {
                    Listener3D listener = context.Listener;

                    if (listener != null)
                    {
                        listener.Position = tachometerPosition;
                        // Front vector first, then the top vector, both already rotated into world
                        // space by UpdateWorldTransform.
                        listener.SetOrientation(
                            wForwardDirection.X, wForwardDirection.Y, wForwardDirection.Z,
                            wUpwardDirection.X, wUpwardDirection.Y, wUpwardDirection.Z);
                        listener.Velocity = tachometer.Velocity;
                    }
                }


                Matrix viewMatrix = ViewTransformation;
                Matrix projectionMatrix = GetProjectionTransformation(context.Width, context.Height);

                // DeviceState remembers the last transforms set on the device. Each matrix is
                // assigned to the device, then to that cache, and only when it differs, which
                // skips redundant device calls.
                if (context.Screen.DeviceState.LastTransformView != viewMatrix)
                    context.Screen.DeviceState.LastTransformView = device.Transform.View = viewMatrix;

                if (context.Screen.DeviceState.LastTransformProjection != projectionMatrix)
                    context.Screen.DeviceState.LastTransformProjection = device.Transform.Projection = projectionMatrix;
            }
        }

        object IXRenderablePrimitive.RenderLock
        {
            get
            {
                return SyncRoot;
            }
        }
        
        private void BuildViewFrustum(Matrix view, Matrix projection)
        {
            // With DirectX row vectors, clip = p · (view·projection). Each plane is therefore a
            // sum or difference of matrix columns, with column 4 as w. The near plane uses column
            // 3 alone because Direct3D clip depth runs from 0 to w.
            Matrix vpMatrix = view * projection;

            frustum[0].A = vpMatrix.M14 + vpMatrix.M11;
            frustum[0].B = vpMatrix.M24 + vpMatrix.M21;
            frustum[0].C = vpMatrix.M34 + vpMatrix.M31;
            frustum[0].D = vpMatrix.M44 + vpMatrix.M41;

            frustum[1].A = vpMatrix.M14 - vpMatrix.M11;
            frustum[1].B = vpMatrix.M24 - vpMatrix.M21;
            frustum[1].C = vpMatrix.M34 - vpMatrix.M31;
            frustum[1].D = vpMatrix.M44 - vpMatrix.M41;

            frustum[2].A = vpMatrix.M14 - vpMatrix.M12;
            frustum[2].B = vpMatrix.M24 - vpMatrix.M22;
            frustum[2].C = vpMatrix.M34 - vpMatrix.M32;
            frustum[2].D = vpMatrix.M44 - vpMatrix.M42;

            frustum[3].A = vpMatrix.M14 + vpMatrix.M12;
            frustum[3].B = vpMatrix.M24 + vpMatrix.M22;
            frustum[3].C = vpMatrix.M34 + vpMatrix.M32;
            frustum[3].D = vpMatrix.M44 + vpMatrix.M42;

            frustum[4].A = vpMatrix.M13;
            frustum[4].B = vpMatrix.M23;
            frustum[4].C = vpMatrix.M33;
            frustum[4].D = vpMatrix.M43;

            frustum[5].A = vpMatrix.M14 - vpMatrix.M13;
            frustum[5].B = vpMatrix.M24 - vpMatrix.M23;
            frustum[5].C = vpMatrix.M34 - vpMatrix.M33;
            frustum[5].D = vpMatrix.M44 - vpMatrix.M43;

            // Normalizing makes Dot with (x,y,z,1) a signed distance in world units, which
            // SphereInFrustum compares directly against a radius.
            for (int i = 0; i < 6; i++)
                frustum[i] = Microsoft.DirectX.Plane.Normalize(frustum[i]);
        }

        /// <summary>
        /// Rejects a sphere only when it lies wholly behind one plane. Example: a signed distance
        /// of -3 with radius 2 gives -1 and is culled, while radius 4 gives 1 and is kept. Spheres
        /// just outside a corner can still return true. The planes are read without locking and
        /// date from the last UpdateCameraProperties.
        /// </summary>
        public bool SphereInFrustum(Vector3 position, float radius)
        {
            Vector4 v4Pos = new Vector4(position.X, position.Y, position.Z, 1);

            for (int i = 0; i < 6; i++)
            {
                if (frustum[i].Dot(v4Pos) + radius < 0)
                {
                    return false;
                }
            }

            return true;
        }
        
        [TypeConverter(typeof(Design.MatrixConverter))]
        public Matrix ViewTransformation
        {
            get
            {
                Matrix result;

                // Revalidates under the lock, so a pending transform change is applied before the
                // matrix is copied out.
                lock (SyncRoot)
                {
                    NeedValidWorldTransform();
                    result = viewTransform;
                }

                return result;
            }
        }

        /// <summary>
        /// Computes 2·atan(tan(fov/2) / aspect), which converts a horizontal angle to a vertical
        /// one for that ratio. Example: π/2 with aspect 2 gives 2·atan(0.5) ≈ 0.927. A ratio of
        /// exactly 1 returns the input untouched.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static double GetFieldOfViewWithAspectRatioInversed(double fieldOfView, double aspectRatio)
        {
            if (aspectRatio == 1.0)
            {
                return fieldOfView;
            }
            return Math.Atan2(Math.Tan(fieldOfView / 2.0), aspectRatio) * 2.0;
        }
        
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static double GetFieldOfViewWithAspectRatio(double fieldOfView, double aspectRatio)
        {
            // Passing the reciprocal gives 2·atan(tan(fov/2) · aspect), a vertical-to-horizontal
            // conversion. Example: π/2 with aspect 2 gives 2·atan(2) ≈ 2.214.
            return GetFieldOfViewWithAspectRatioInversed(fieldOfView, 1.0 / aspectRatio);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static float GetFieldOfViewWithAspectRatio(float fieldOfView, float aspectRatio)
        {
            if (aspectRatio == 1.0f)
            {
                return fieldOfView;
            }
            // Works in double precision and narrows only the result.
            return (float)GetFieldOfViewWithAspectRatio((double)fieldOfView, (double)aspectRatio);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Matrix GetProjectionTransformation(int width, int height)
        {
            Matrix result;

            lock (SyncRoot)
            {
                if (usingIdentityProjection == true)
                {
                    // Maps pixel coordinates straight to clip space. The half-pixel shift is
                    // followed by a scale to 2/width and 2/height, then a shift by -1. Example:
                    // width 800 and aspectRatio 1 send x = 799.5 to 1 and x = 0 to about -0.999. Z
                    // is shrunk by 0.0001, so z = 1000 becomes 0.1.
                    result = Matrix.Translation(0.5f, 0.5f, 0.0f) * Matrix.Scaling(2.0f / (width * aspectRatio), 2.0f / height, 0.0001f) * Matrix.Translation(-1.0f, -1.0f, 0.0f);
                }
                else if (usingOrthogonalProjection == true)
                {
                    // The viewport size is the view volume size, so one world unit covers one
                    // pixel.
                    result = Matrix.OrthoLH(width, height, zNearPlane, zFarPlane);
                }
                else
                {
                    float newRatio = width / (float)height;

                    // Forced, or wide enough: fieldOfView is used as the vertical angle. Otherwise
                    // the horizontal angle at fovAspectRatio is kept and the vertical angle grows.
                    // Example: π/2 with fovAspectRatio 1 on a 400×800 viewport (ratio 0.5) gives
                    // 2·atan(2) ≈ 2.214 vertical, which is still π/2 horizontal.
                    if (fovForced == true || newRatio >= fovAspectRatio)
                    {
                        result = Matrix.PerspectiveFovLH(fieldOfView, newRatio * aspectRatio, zNearPlane, zFarPlane);
                    }
                    else
                    {
                        double scaledFov = GetFieldOfViewWithAspectRatio(fieldOfView, fovAspectRatio);
                        float newFov = (float)GetFieldOfViewWithAspectRatioInversed(scaledFov, newRatio);

                        // Caps the angle at π, where tan(fov/2) in the projection would blow up.
                        if (newFov > 3.1415927f)
                            newFov = 3.1415927f;

                        result = Matrix.PerspectiveFovLH(newFov, newRatio * aspectRatio, zNearPlane, zFarPlane);
                    }
                }
            }

            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public Matrix GetProjectionTransformation(XViewport viewport)
        {
            if (viewport == null)
                throw new ArgumentNullException("viewport");

            return GetProjectionTransformation(viewport.Width, viewport.Height);
        }

        /// <summary>
        /// Unprojects the pixel at depth 0 and depth 1 to get world points on the near and far
        /// planes. The near point is the origin and the unnormalized difference is the second
        /// argument. Both matrices are read under one lock, and since Monitor locks are reentrant
        /// the nested locks on SyncRoot do not block.
        /// </summary>
        public XRay GetViewportWorldRay(XViewport viewport, int x, int y)
        {
            if (viewport == null)
                throw new ArgumentNullException("viewport");

            XRay result;

            lock (SyncRoot)
            {
                Matrix projection = GetProjectionTransformation(viewport);
                Matrix view = ViewTransformation;
                Microsoft.DirectX.Direct3D.Viewport v = viewport.Viewport;

                Vector3 near = Vector3.Unproject(new Vector3(x, y, 0), v, projection, view, Matrix.Identity);
                Vector3 far = Vector3.Unproject(new Vector3(x, y, 1), v, projection, view, Matrix.Identity);

                result = new XRay(near, far - near);
            }

            return result;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        protected override void UpdateWorldTransform()
        {
            // The base update comes first because worldOrientation and the world position read
            // below depend on it.
            base.UpdateWorldTransform();

            Vector3 position;

            // Identity view: the directions are left unrotated, the camera sits at the origin and
            // the view matrix is identity.
            if (usingIdentityView == true)
            {
                position = Vector3.Empty;
                worldForwardDirection = ForwardDirection;
                worldUpwardDirection = UpwardDirection;
                viewTransform = Matrix.Identity;
            }
            else
            {
                // The world position of the local origin and the rotated forward and up vectors
                // are what the look-at matrix is built from.
                position = GetWorldPosition(Vector3.Empty);

                Matrix rotation = Matrix.RotationQuaternion(worldOrientation);

                worldForwardDirection = Vector3.TransformCoordinate(ForwardDirection, rotation);
                worldUpwardDirection = Vector3.TransformCoordinate(UpwardDirection, rotation);

                viewTransform = XSpaceUtility.MatrixLookAtLH(position, worldForwardDirection, worldUpwardDirection);
            }
        }
        
        /// <summary>
        /// Clones under the lock. Create then gives the copy a fresh tachometer and plane array and
        /// rebuilds its planes from the matrices it holds.
        /// </summary>
        public override XSprite Clone()
        {
            XCamera result;

            lock (SyncRoot)
            {
                result = (XCamera)base.Clone();
                result.Create();
            }

            return result;
        }
    }
}
