using System;
using System.ComponentModel;
using System.Drawing;
using Microsoft.DirectX;
using MELMEREN.XSpace;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// The panel a 3D pupil's program shows: a world with a Baltie space and its first Baltie,
	/// a camera the mouse turns around the space, a container of primitives (spheres, boxes …),
	/// an optional sky box and a text area over the view.
	/// </summary>
	public class BaltiePanel : XViewportInputPanel
	{
		private readonly XWorld world;
		private readonly BaltieSpace baltieSpace;
		private readonly Baltie baltie;
		private readonly XCamera camera;
		private readonly XCameraViewport viewport;
		private readonly XViewportMouseController viewportController;
		private readonly XPrimitiveSpriteContainer primitives;
		private readonly XTextArea2D textArea2D;
		private XSkyBox skyBox;

		/// <summary>
		/// Creates the world with the space, the Baltie, the camera and its view; the world's
		/// time starts running.
		/// </summary>
		public BaltiePanel()
		{
			world = new XWorld();
			XSpace.XSpace.Add(world);
			baltieSpace = new BaltieSpace();
			world.Add(baltieSpace.Scene.RootSprite);

			primitives = new XPrimitiveSpriteContainer();
			world.Add(primitives);

			camera = new XCamera();
			world.Add(camera);
			viewport = new XCameraViewport(camera);
			Add(viewport);
			viewportController = new XViewportMouseController(viewport);

			textArea2D = new XTextArea2D(this);
			world.Add(textArea2D);

			baltie = new Baltie();
			baltieSpace.Add(baltie);

			world.Timer.Start();
		}

		/// <summary>The world shown.</summary>
		[Browsable(false)]
		public XWorld World
		{
			get { return world; }
		}

		/// <summary>The space of cubes the Balties move in.</summary>
		[Browsable(false)]
		public BaltieSpace BaltieSpace
		{
			get { return baltieSpace; }
		}

		/// <summary>The first Baltie of the space.</summary>
		[Browsable(false)]
		public Baltie Baltie
		{
			get { return baltie; }
		}

		/// <summary>The camera the world is seen through.</summary>
		[Browsable(false)]
		public XCamera Camera
		{
			get { return camera; }
		}

		/// <summary>The camera's view on the panel.</summary>
		[Browsable(false)]
		public XCameraViewport Viewport
		{
			get { return viewport; }
		}

		/// <summary>Turns, moves and zooms the camera by the mouse, and animates it.</summary>
		[Browsable(false)]
		public XViewportMouseController ViewportController
		{
			get { return viewportController; }
		}

		/// <summary>Spheres, cylinders, boxes and other primitives put into the world.</summary>
		[Browsable(false)]
		public XPrimitiveSpriteContainer Primitives
		{
			get { return primitives; }
		}

		/// <summary>Text written over the view.</summary>
		[Browsable(false)]
		public XTextArea2D TextArea2D
		{
			get { return textArea2D; }
		}

		/// <summary>The sky around the world; null for none. Setting it replaces the former sky.</summary>
		[Browsable(false)]
		public XSkyBox SkyBox
		{
			get { return skyBox; }
			set
			{
				lock (world.SyncRoot) {
					if (skyBox == value) return;
					if (skyBox != null) skyBox.Remove();
					skyBox = value;
					if (skyBox != null) world.Add(skyBox);
				}
			}
		}

		/// <summary>Gives the text area the panel's size, so text written at the cursor wraps and
		/// scrolls within the panel.</summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			textArea2D.TextAreaSize = ClientSize;
		}

		/// <summary>Stops the world and disposes it.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				world.Timer.Stop();
				world.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
