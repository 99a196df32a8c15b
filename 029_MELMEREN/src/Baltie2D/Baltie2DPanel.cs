using System;
using System.ComponentModel;
using MELMEREN.XSpace;

namespace MELMEREN.Baltie2D
{
	/// <summary>
	/// The panel a 2D pupil's program shows: a flat world with the Baltie area and its first
	/// Baltie, seen straight on through an orthogonal camera, a 3D world over it and a text area
	/// over the view.
	/// </summary>
	public class Baltie2DPanel : XViewportInputPanel
	{
		private readonly XWorld world;
		private readonly XWorld2D world2D;
		private readonly Baltie2DArea baltieArea;
		private readonly Baltie2D baltie;
		private readonly XCamera camera;
		private readonly XCameraViewport viewport;
		private readonly XTextArea2D textArea2D;

		/// <summary>
		/// Creates the worlds with the area, the Baltie, the camera and its view; the worlds'
		/// time starts running.
		/// </summary>
		public Baltie2DPanel()
		{
			world2D = new XWorld2D();
			XSpace.XSpace.Add(world2D);
			baltieArea = new Baltie2DArea();
			world2D.Add(baltieArea);

			camera = new XCamera();
			camera.UsingOrthogonalProjection = true;
			world2D.Add(camera);
			viewport = new XCameraViewport(camera);
			Add(viewport);

			world = new XWorld();
			XSpace.XSpace.Add(world);
			textArea2D = new XTextArea2D(this);
			world.Add(textArea2D);

			baltie = new Baltie2D();
			baltieArea.Add(baltie);

			world2D.Timer.Start();
			world.Timer.Start();
		}

		/// <summary>The world shown over the area.</summary>
		[Browsable(false)]
		public XWorld World
		{
			get { return world; }
		}

		/// <summary>The flat world holding the area.</summary>
		[Browsable(false)]
		public XWorld2D World2D
		{
			get { return world2D; }
		}

		/// <summary>The area of fields the Balties walk on.</summary>
		[Browsable(false)]
		public Baltie2DArea BaltieArea
		{
			get { return baltieArea; }
		}

		/// <summary>The first Baltie of the area.</summary>
		[Browsable(false)]
		public Baltie2D Baltie
		{
			get { return baltie; }
		}

		/// <summary>Text written over the view.</summary>
		[Browsable(false)]
		public XTextArea2D TextArea2D
		{
			get { return textArea2D; }
		}

		/// <summary>Gives the text area the panel's size, so text written at the cursor wraps and
		/// scrolls within the panel.</summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			textArea2D.TextAreaSize = ClientSize;
		}

		/// <summary>Stops the worlds and disposes them.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				world2D.Timer.Stop();
				world.Timer.Stop();
				world2D.Dispose();
				world.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
