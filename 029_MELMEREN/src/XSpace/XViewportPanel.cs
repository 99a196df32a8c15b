using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A control that the screen's device draws into: it holds viewports (each a camera's view
	/// of a world) in z-order and draws them back to front when the screen renders or the
	/// control is painted. It can take over the whole screen.
	/// </summary>
	public class XViewportPanel : Control
	{
		internal readonly List<XViewport> viewports = new List<XViewport>();
		/// <summary>Background of viewports that have no colour of their own.</summary>
		internal Color backColor = Color.Black;
		private Size fullScreenSize;
		private XScreen screen;

		/// <summary>Creates a panel that paints only through the device.</summary>
		public XViewportPanel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque, true);
			base.BackColor = backColor;
		}

		/// <summary>Lock of the panel's state (its viewports among them).</summary>
		[Browsable(false)]
		public object SyncRoot
		{
			get { return viewports; }
		}

		/// <summary>The screen (device) the panel is drawn by; null before the handle exists.</summary>
		[Browsable(false)]
		public XScreen Screen
		{
			get { return screen; }
		}

		/// <summary>Background of viewports that have no colour of their own.</summary>
		public override Color BackColor
		{
			get { return backColor; }
			set
			{
				backColor = value;
				base.BackColor = value;
			}
		}

		/// <summary>Puts <paramref name="viewport"/> on top of the panel's viewports.</summary>
		public void Add(XViewport viewport)
		{
			if (viewport == null) throw new ArgumentNullException("viewport");
			lock (viewports) {
				if (viewports.Contains(viewport)) return;
				if (viewport.Panel != null) viewport.Panel.Remove(viewport);
				viewports.Add(viewport);
			}
			viewport.SetPanel(this);
			Invalidate(false);
		}

		/// <summary>Takes <paramref name="viewport"/> off the panel.</summary>
		public void Remove(XViewport viewport)
		{
			bool removed;
			lock (viewports) {
				removed = viewports.Remove(viewport);
			}
			if (removed) {
				viewport.SetPanel(null);
				Invalidate(false);
			}
		}

		/// <summary>Place of <paramref name="viewport"/> from the back (0); -1 when it is not on the panel.</summary>
		public int GetZOrder(XViewport viewport)
		{
			lock (viewports) {
				return viewports.IndexOf(viewport);
			}
		}

		/// <summary>
		/// Moves <paramref name="viewport"/> to place <paramref name="zorder"/> from the back; a
		/// place past the last one puts it on top.
		/// </summary>
		public void SetZOrder(XViewport viewport, int zorder)
		{
			lock (viewports) {
				if (!viewports.Remove(viewport))
					throw new ArgumentException("The viewport is not on this panel.", "viewport");
				if (zorder < 0) zorder = 0;
				if (zorder > viewports.Count) zorder = viewports.Count;
				viewports.Insert(zorder, viewport);
			}
			Invalidate(false);
		}

		/// <summary>Whether the panel fills the whole screen.</summary>
		[DefaultValue(false)]
		public bool FullScreen
		{
			get { return screen != null && screen.GetFullScreen(this); }
			set
			{
				if (value == FullScreen) return;
				if (screen == null) {
					if (value) throw new InvalidOperationException("The panel has no screen yet.");
					return;
				}
				if (value) {
					DisplayMode mode = screen.CurrentDisplayMode;
					if (!fullScreenSize.IsEmpty) {
						mode.Width = fullScreenSize.Width;
						mode.Height = fullScreenSize.Height;
					}
					screen.SwitchFullScreenDevice(this, ref mode);
				} else {
					screen.SwitchWindowedDevice();
				}
				OnViewportsSizeChanged();
			}
		}

		/// <summary>Resolution of the full screen; empty for the resolution the display has.</summary>
		public Size FullScreenSize
		{
			get
			{
				if (fullScreenSize.IsEmpty && screen != null) {
					DisplayMode mode = screen.CurrentDisplayMode;
					return new Size(mode.Width, mode.Height);
				}
				return fullScreenSize;
			}
			set { fullScreenSize = value; }
		}

		/// <summary>
		/// Puts a new camera into <paramref name="world"/> and a viewport showing its view over
		/// the whole panel on top of the panel's viewports.
		/// </summary>
		public XCameraViewport CreateViewport(XWorld world)
		{
			if (world == null) throw new ArgumentNullException("world");
			XCamera camera = new XCamera();
			world.Add(camera);
			XCameraViewport viewport = new XCameraViewport(camera);
			Add(viewport);
			return viewport;
		}

		/// <summary>
		/// As <see cref="CreateViewport"/>, but the viewport has no background of its own, so
		/// the viewports under it show through.
		/// </summary>
		public XCameraViewport CreateOverlayViewport(XWorld world)
		{
			XCameraViewport viewport = CreateViewport(world);
			viewport.IsOverlay = true;
			return viewport;
		}

		/// <summary>
		/// Draws the viewports from the back to the front and shows the result.
		/// </summary>
		/// <returns>True when a viewport was drawn.</returns>
		public bool Render()
		{
			XScreen s = screen;
			if (s == null || IsDisposed || !Visible) return false;
			XViewport[] ordered;
			lock (viewports) {
				ordered = viewports.ToArray();
			}
			bool rendered = false;
			foreach (XViewport viewport in ordered)
				if (viewport.OnPanelRender(s)) rendered = true;
			if (rendered && s.Device != null) s.Device.Present();
			return rendered;
		}

		/// <summary>Called after the device was reset: the viewports take the new sizes.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected internal virtual void OnDeviceReset(Device device)
		{
			OnViewportsSizeChanged();
			Invalidate(false);
		}

		private void OnViewportsSizeChanged()
		{
			XViewport[] all;
			lock (viewports) {
				all = viewports.ToArray();
			}
			foreach (XViewport viewport in all)
				viewport.OnPanelSizeChanged();
		}

		/// <summary>Registers the panel with the screen of its monitor.</summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			screen = XSpace.GetScreen(this);
			if (screen != null) screen.Register(this);
		}

		/// <summary>Unregisters the panel from its screen.</summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (screen != null) {
				screen.Unregister(this);
				screen = null;
			}
			base.OnHandleDestroyed(e);
		}

		/// <summary>Tells the screen and the viewports the new size.</summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (screen != null) screen.OnControlSizeChanged(this);
			OnViewportsSizeChanged();
		}

		/// <summary>Draws the panel through the screen's device.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (screen != null) screen.PaintControl(this);
			else base.OnPaint(e);
		}

		/// <summary>The device paints every pixel, so the background is not erased.</summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (screen == null) base.OnPaintBackground(pevent);
		}

		/// <summary>Takes the viewports off the panel.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				XViewport[] all;
				lock (viewports) {
					all = viewports.ToArray();
				}
				foreach (XViewport viewport in all)
					Remove(viewport);
			}
			base.Dispose(disposing);
		}
	}
}
