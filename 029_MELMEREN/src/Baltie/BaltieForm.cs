using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using System.Threading;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using System.Security.Permissions;

namespace MELMEREN.Baltie
{
	/// <summary>
	/// The window of a 3D pupil's program: a <see cref="BaltiePanel"/> filling the form, and an
	/// animation thread that runs <see cref="Animation"/> (the program) once the form is shown.
	/// Without a Direct3D screen the form closes the application when it loads.
	/// </summary>
	public class BaltieForm : Form
	{
		#region Fields and ctor

		private System.ComponentModel.IContainer components;
		private BaltiePanel baltiePanel;
		private XAnimationThread animationThread;
		private bool altEnterFullScreen = true;
		private XFormPositionSaver formPositionSaver;

		/// <summary>
		/// Creates the form and its panel; registers the form as the application and shows errors
		/// of the window's thread in the runtime's exception dialog.
		/// </summary>
		public BaltieForm()
		{
			// Cross-thread checks are off because the animation thread touches controls directly.
			Control.CheckForIllegalCrossThreadCalls = false;

			if (!Debugger.IsAttached)
			{
				Application.ThreadException += new
				   ThreadExceptionEventHandler(Application_ThreadException);
			}

			XScreen screen = XSpace.XSpace.DefaultScreen;
			// Without a reset DirectX device the form stays uninitialised; OnLoad then disposes it
			// and exits the application.
			if (screen == null || !screen.DeviceReseted)
			{
				return;
			}
			lock (XServiceManager.SyncRoot)
			{
				if (XServiceManager.Services[typeof(IXApplicationService)] == null)
				{
					XServiceManager.Services.AddService(new BaltieFormAppInfo(this), typeof(IXApplicationService));
					XRtlExceptionDialog.DefaultOptions = XRtlExceptionDialog.Options.DetailsEnabled | XRtlExceptionDialog.Options.DetailsCollapsed;
				}
			}
			XExceptionManager.RaiseException = false;
			this.InitializeComponent();

			formPositionSaver = new XFormPositionSaver(this);
		}

		/// <summary>
		/// Prepares the runtime before the program runs: audio starts initializing in the background.
		/// </summary>
		public void PrepareBaltieSprite()
		{
			if (baltiePanel != null)
			{
				XSpace.XSpace.PreInitializeAudio();
			}
		}

		/// <summary>The panel the world is shown in.</summary>
		public BaltiePanel Panel
		{
			get { return baltiePanel; }
		}

		/// <summary>Whether Alt+Enter switches the panel to full screen and back.</summary>
		public bool AltEnterFullScreen
		{
			get { return altEnterFullScreen; }
			set { altEnterFullScreen = value; }
		}

		/// <summary>Alt+Enter switches full screen, where allowed.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (!e.Handled && AltEnterFullScreen && e.Alt && e.KeyCode == Keys.Return && baltiePanel != null)
			{
				baltiePanel.FullScreen = !baltiePanel.FullScreen;
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		/// <summary>Whether the form's place and size are kept for the next run.</summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool SaveFormPosition
		{
			get { return formPositionSaver.Enabled; }
			set { formPositionSaver.Enabled = value; }
		}

		/// <summary>The world shown.</summary>
		public XWorld World
		{
			get { return baltiePanel == null ? null : baltiePanel.World; }
		}

		/// <summary>The space of cubes the Balties move in.</summary>
		public BaltieSpace BaltieSpace
		{
			get { return baltiePanel == null ? null : baltiePanel.BaltieSpace; }
		}

		/// <summary>The first Baltie.</summary>
		public Baltie Baltie
		{
			get { return baltiePanel == null ? null : baltiePanel.Baltie; }
		}

		/// <summary>
		/// The program, run on the animation thread once the form is shown; a program overrides
		/// it. The base shows the Baltie.
		/// </summary>
		protected virtual void Animation(IXThread thisThread)
		{
			this.Baltie.Show();
		}

		/// <summary>
		/// Limits the maximized form to the screen.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[SecurityPermission(SecurityAction.LinkDemand)]
		protected override void WndProc(ref Message m)
		{
			// WM_GETMINMAXINFO
			if (m.Msg == 0x24 && this.IsHandleCreated && this.Handle == m.HWnd)
			{
				Size screenSize = Screen.FromControl(this).Bounds.Size;
				if (this.MaximumSize == Size.Empty || (this.MaximumSize.Height > screenSize.Height || this.MaximumSize.Width > screenSize.Width))
				{
					this.MaximumSize = screenSize;
				}
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Starts the animation thread and the space; without a screen, closes the application.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			XScreen screen = XSpace.XSpace.DefaultScreen;

			if (screen == null || !screen.DeviceReseted)
			{
				this.Dispose();
				Application.Exit();
				return;
			}

			if (baltiePanel != null)
			{
				animationThread = new XAnimationThread(new XThreadStart(Animation));
				XSpace.XSpace.StartAll();
			}
		}

		/// <summary>Stops the program's thread when the window closes.</summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			if (animationThread != null)
			{
				animationThread.Abort(0);
			}
		}

		#endregion

		#region Component Designer

		/// <summary>Ends the animation threads and disposes the panel.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!Debugger.IsAttached)
				{
					Application.ThreadException -= new
					   ThreadExceptionEventHandler(Application_ThreadException);
				}

				if (this.animationThread != null)
				{
					// All animation threads end, the program's and those it started, before the
					// panel disposes its world: a Baltie walking on one holds its own lock while it
					// waits for the world's, which the world's disposal holds while it waits for
					// the Baltie's.
					XSpace.XSpace.AbortAllAnimationThreads();
					this.animationThread = null;
				}

				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>Makes the panel with which a derived form can replace <see cref="BaltiePanel"/>.</summary>
		protected virtual BaltiePanel CreateBaltiePanel()
		{
			return new BaltiePanel();
		}

		private void InitializeComponent()
		{
			this.baltiePanel = CreateBaltiePanel();
			this.SuspendLayout();
			this.baltiePanel.BackColor = System.Drawing.Color.Black;
			this.baltiePanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.baltiePanel.Location = new System.Drawing.Point(0, 0);
			this.baltiePanel.Name = "baltiePanel";
			this.baltiePanel.Size = new System.Drawing.Size(552, 371);
			this.baltiePanel.TabIndex = 0;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(585, 390);
			this.Controls.Add(this.baltiePanel);
			this.KeyPreview = true;
			this.Name = "BaltieForm";
			this.Text = "Baltie";
			this.ResumeLayout(false);
		}

		#endregion

		private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			using (XRtlExceptionDialog dialog = new XRtlExceptionDialog())
			{
				dialog.ShowDialog(this, e.Exception, true);
			}
		}

		#region Designer Service

		private class BaltieFormAppInfo : AbstractXService, IXApplicationService
		{
			private Form mainForm;

			public BaltieFormAppInfo(Form form)
			{
				this.mainForm = form;
			}

			public Form ApplicationMainForm
			{
				get { return this.mainForm; }
			}

			public string ApplicationName
			{
				get { return this.mainForm.Text; }
			}

			public Uri ApplicationHelpUrl
			{
				get { return null; }
			}

			public Uri ApplicationHelpIndexUrl
			{
				get { return null; }
			}

			public Icon ApplicationIcon
			{
				get { return this.mainForm.Icon; }
			}
		}

		#endregion
	}
}
