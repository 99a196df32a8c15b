/*
 * Holds the shared state handed to rendering code: the Direct3D device and its capabilities, the
 * render-state manager, camera matrices and lights, rendered face and vertex counters, a time
 * value, the current camera and its fill mode, and 3D audio listener state. Almost every member is
 * a plain field with a get/set pair and no validation, so callers must keep the values consistent
 * with each other. Only SetCamera does more than store a value.
 */
namespace MELMEREN.XSpace {
    using System;
    using System.Windows.Forms;
    using Microsoft.DirectX;
    using Microsoft.DirectX.Direct3D;

    public class XRenderContext {
        XScreen screen;
        int width;
        int height;
        Device device;
        XDeviceCaps caps;
        RenderStateManager renderStateManager;
        Matrix cameraProjectionTransformation;
        Matrix cameraViewTransformation;
        LightsCollection lights;
        /// <summary>
        /// These are the running totals exposed through NumberOfRenderedFaces and
        /// NumberOfRenderedVertices. Nothing in this class resets them, so any per-frame reset is
        /// left to the caller.
        /// </summary>
        int faceRenderedCount;
        int vertexRenderedCount;
        int freeLightIndex;
        double time;
        XCamera camera;
        FillMode cameraRenderDetail;
        bool cameraChanged;

        /// <summary>
        /// The audio flags and the listener are stored independently. Nothing here checks that
        /// Listener is set when AudioInitialized or UsingAudio is true.
        /// </summary>
        bool audioInitialized;
        bool usingAudio;
        MELMEREN.DirectX.DirectMusic.Listener3D listener;

        public XScreen Screen {
            get { return screen; }
            set { screen = value; }
        }

        public int Width {
            get { return width; }
            set { width = value; }
        }

        public int Height {
            get { return height; }
            set { height = value; }
        }

        public Device Device {
            get { return device; }
            set { device = value; }
        }

        public XDeviceCaps Caps {
            get { return caps; }
            set { caps = value; }
        }

        public RenderStateManager RenderStateManager {
            get { return renderStateManager; }
            set { renderStateManager = value; }
        }
        public Matrix CameraProjectionTransformation {
            get { return cameraProjectionTransformation; }
            set { cameraProjectionTransformation = value; }
        }

        public Matrix CameraViewTransformation {
            get { return cameraViewTransformation; }
            set { cameraViewTransformation = value; }
        }

        public LightsCollection Lights {
            get { return lights; }
            set { lights = value; }
        }

        /// <summary>
        /// The method throws before changing any state, so a null argument leaves the current
        /// camera in place. Camera is assigned before UpdateCameraProperties runs, so that call
        /// already sees this context holding the new camera. The public Camera setter stores a
        /// camera without making that call.
        /// </summary>
        internal void SetCamera(XCamera camera) {
            if (camera == null) {
                throw new ArgumentNullException("null");
            }

            Camera = camera;
            camera.UpdateCameraProperties(this);
        }

        public int NumberOfRenderedFaces {
            get { return faceRenderedCount; }
            set { faceRenderedCount = value; }
        }

        public int NumberOfRenderedVertices {
            get { return vertexRenderedCount; }
            set { vertexRenderedCount = value; }
        }

        public int FreeLightIndex {
            get { return freeLightIndex; }
            set { freeLightIndex = value; }
        }

        public double Time {
            get { return time; }
            set { time = value; }
        }

        public XCamera Camera {
            get { return camera; }
            set { camera = value; }
        }
        public FillMode CameraRenderDetail {
            get { return cameraRenderDetail; }
            set { cameraRenderDetail = value; }
        }
        /// <summary>
        /// This flag is only stored here; this class never sets or clears it itself.
        /// </summary>
        public bool CameraChanged {
            get { return cameraChanged; }
            set { cameraChanged = value; }
        }

        public bool AudioInitialized {
            get { return audioInitialized; }
            set { audioInitialized = value; }
        }
        public bool UsingAudio {
            get { return usingAudio; }
            set { usingAudio = value; }
        }
        public MELMEREN.DirectX.DirectMusic.Listener3D Listener {
            get { return listener; }
            set { listener = value; }
        }

    }
}
