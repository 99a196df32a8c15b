using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A viewport that shows what a camera sees of its world.
	/// </summary>
	public class XCameraViewport : XViewport
	{
		private XCamera camera;

		/// <summary>Creates a viewport over the whole panel showing <paramref name="camera"/>'s view.</summary>
		public XCameraViewport(XCamera camera)
		{
			this.camera = camera;
		}

		/// <summary>The camera whose view is shown.</summary>
		public XCamera Camera
		{
			get { return camera; }
			set
			{
				lock (SyncRoot) {
					camera = value;
				}
			}
		}

		/// <summary>True while the camera is in a world.</summary>
		protected override bool IsRenderable
		{
			get
			{
				XCamera c = camera;
				return c != null && c.World != null;
			}
		}

		/// <summary>
		/// The ray from the camera through the point (<paramref name="x"/>, <paramref name="y"/>)
		/// of the panel.
		/// </summary>
		public XRay GetWorldRay(int x, int y)
		{
			return camera.GetViewportWorldRay(this, x, y);
		}

		/// <summary>The ray from the camera through <paramref name="point"/> of the viewport.</summary>
		public XRay GetWorldRay(Point point)
		{
			return GetWorldRay(point.X, point.Y);
		}

		/// <summary>
		/// The sprite seen at the panel point (<paramref name="panelX"/>, <paramref name="panelY"/>)
		/// and how far along the view ray it is (in multiples of the ray's direction); null and 0
		/// when nothing is there.
		/// </summary>
		public void Convert2DTo3D(int panelX, int panelY, out XSprite sprite, out float t)
		{
			sprite = null;
			t = 0f;
			XCamera c = camera;
			if (c == null || c.World == null) return;
			XRay ray = GetWorldRay(PointFromPanel(new Point(panelX, panelY)));
			XSpriteRayIntersectionInfo info;
			if (c.World.RootSprite.WorldRayIntersect(ray, out info, XSpriteRayIntersectFlags.DefaultNonTransparent, c.CullMode)) {
				sprite = info.Sprite;
				float length = ray.Direction.Length();
				t = length > 0f ? info.WorldDistance / length : 0f;
			}
		}

		/// <summary>
		/// Queues the camera's world, drawing its sprites from the camera's view.
		/// </summary>
		protected override void Render(XScreen screen, XRenderContext context)
		{
			XCamera c = camera;
			if (c == null) return;
			XWorld world = c.World;
			if (world == null) return;
			XRenderQueue queue = screen.renderQueue;
			lock (world.SyncRoot) {
				context.Time = world.Timer.SampleTime;
				context.CameraChanged = context.Camera != c;
				context.SetCamera(c);
				world.RootSprite.QueueRenderable(queue, context);
				queue.Render(context);
			}
		}
	}
}
