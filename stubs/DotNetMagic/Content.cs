// Stand-in for Crownwood DotNetMagic's Docking.Content: a control that a DockingManager shows
// docked at an edge of its container (here simply docked as the control's own Dock says).
using System;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Docking
{
	/// <summary>
	/// A dockable piece of a window: a control with a title, shown and hidden by its
	/// <see cref="DockingManager"/>.
	/// </summary>
	public class Content
	{
		private readonly DockingManager manager;
		private readonly Control control;
		private string title;
		private string uniqueName;
		private readonly ImageList imageList;
		private readonly int imageIndex;
		private bool visible;

		public Content(DockingManager manager, Control control, string title) : this(manager, control, title, null, -1)
		{
		}

		public Content(DockingManager manager, Control control, string title, ImageList imageList, int imageIndex)
		{
			if (manager == null) throw new ArgumentNullException("manager");
			if (control == null) throw new ArgumentNullException("control");
			this.manager = manager;
			this.control = control;
			this.title = title;
			// The title is the default unique name until the caller gives one.
			this.uniqueName = title;
			this.imageList = imageList;
			this.imageIndex = imageIndex;
		}

		public DockingManager DockingManager
		{
			get { return manager; }
		}

		public Control Control
		{
			get { return control; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// The name that identifies this content in a saved layout.
		/// </summary>
		public string UniqueName
		{
			get { return uniqueName; }
			set { uniqueName = value; }
		}

		/// <summary>
		/// Whether the manager shows the content (also before its window is on screen).
		/// </summary>
		public bool Visible
		{
			get { return visible; }
		}

		internal void SetVisible(bool value)
		{
			visible = value;
			control.Visible = value;
		}

		/// <summary>
		/// Makes the content the active one: it takes the keyboard focus.
		/// </summary>
		public void BringToFront()
		{
			if (Visible)
				control.Focus();
		}
	}
}
