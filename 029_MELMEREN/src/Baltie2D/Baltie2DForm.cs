/*
 * Hosts a drawing panel in a window, keeps its area positioned and scaled to the panel size, and
 * drives an animation thread that shows the sprite. The constructor returns early when the default
 * screen is missing or its device has not been reset, and OnLoad then disposes the form and exits
 * the application in that same case. Otherwise the constructor registers an application-info
 * service once, builds the panel through the overridable CreateBaltie2DPanel, and routes panel
 * resizes and field-count changes into one layout routine. OnLoad creates the animation thread
 * running Animation and calls XSpace.StartAll; OnClosed and Dispose abort that thread.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;
using Microsoft.DirectX;
using System.Threading;
using MELMEREN.XUtility;
using MELMEREN.XSpace;
using System.Security.Permissions;

namespace MELMEREN.Baltie2D
{
	public class Baltie2DForm : Form
	{
		#region Fields and ctor

		private System.ComponentModel.IContainer components;
        private Baltie2DArea baltieArea;
		private Baltie2D baltie;
        private XAnimationThread animationThread;
		private bool altEnterFullScreen = true;
		private bool autoScale, freeScale;
		private XFormPositionSaver formPositionSaver;
		private Baltie2DPanel baltiePanel;

		public Baltie2DForm()
		{
			// Disables the WinForms check that throws when a control is used from a thread other
			// than the one that created it.
			Control.CheckForIllegalCrossThreadCalls = false;

            // Unhandled UI-thread exceptions go to an exception dialog only when no debugger is
            // attached; Dispose unsubscribes under the same condition so the add and remove stay
            // paired.
            if (!Debugger.IsAttached)
            {
                Application.ThreadException += new
                   ThreadExceptionEventHandler(Application_ThreadException);
            }


            XScreen screen = XSpace.XSpace.DefaultScreen;
            // Returning here skips InitializeComponent, so baltiePanel, baltieArea and baltie stay
            // null; OnLoad repeats this check and shuts the application down.
            if (screen == null || !screen.DeviceReseted)
            {
                return;
            }
            MELMEREN.Baltie2D.Baltie2DForm.BaltieFormAppInfo info;
			// The service is added only if none is registered yet, under the manager's lock, so a
			// second form does not replace the first form's info, and the dialog defaults are set
			// only on that first registration.
			lock (XServiceManager.SyncRoot)
			{
				if (XServiceManager.Services[typeof(IXApplicationService)] == null)
				{
					XServiceManager.Services.AddService(info = new BaltieFormAppInfo(this), typeof(IXApplicationService));
					XRtlExceptionDialog.DefaultOptions = XRtlExceptionDialog.Options.DetailsEnabled|XRtlExceptionDialog.Options.DetailsCollapsed;
				}
			}
			XExceptionManager.RaiseException = false;
            // Both flags start true, and freeScale is tested first in the layout, so the initial
            // layout stretches width and height independently.
            this.autoScale = true;
            this.freeScale = true;
			this.InitializeComponent();

			// InitializeComponent has just created the panel through CreateBaltie2DPanel, so Panel
			// is not null here.
			this.baltieArea = Panel.BaltieArea;
			baltieArea.FieldCountChanged += areaFieldCountChanged;

            this.baltie = Panel.Baltie;
            // The handler is run once by hand so the layout and the sprite transform matrix are
            // set before any change event arrives.
            this.areaFieldCountChanged(this, EventArgs.Empty);

			XUserSettings.Storage = XUserSettings.XStorageType.SettingsRegistry;
			formPositionSaver = new XFormPositionSaver(this);
		}

        public void PrepareBaltieSprite()
        {
            // baltieArea is set only when the constructor got past the screen check, so audio is
            // pre-initialised only for a fully built form.
            if (baltieArea != null)
            {
                XSpace.XSpace.PreInitializeAudio();
            }
        }

		public Baltie2DPanel Panel
		{
			get { return baltiePanel; }
		}

		public bool AltEnterFullScreen
		{
			get { return altEnterFullScreen; }
			set { altEnterFullScreen = value; }
		}

		protected override void OnKeyDown (KeyEventArgs e)
		{
			// KeyPreview is set true in InitializeComponent, so the form sees Alt+Enter before the
			// focused panel; the toggle is skipped if something already handled the key or
			// AltEnterFullScreen is false.
			if (!e.Handled && AltEnterFullScreen && e.Alt && e.KeyCode == Keys.Return ) 
			{
				baltiePanel.FullScreen = !baltiePanel.FullScreen;
				e.Handled = true;
			}
			base.OnKeyDown (e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool SaveFormPosition 
		{
			get { return formPositionSaver.Enabled; }
			set { formPositionSaver.Enabled = value; }
		}

        public XWorld World
        {
            get
            {
				// baltiePanel is null when the constructor returned early, so both world
				// properties yield null then.
				if (baltiePanel == null)
				{
					return null;
				}
                return baltiePanel.World;
            }
        }

        public XWorld2D World2D
        {
            get 
			{
				if (baltiePanel == null)
				{
					return null;
				}
                return baltiePanel.World2D;
            }
        }

        /// <summary>
        /// Thread body handed to XAnimationThread in OnLoad; derived forms can override it.
        /// </summary>
        protected virtual void Animation(IXThread thisThread)
        {
            this.baltie.Show();
        }

        public Baltie2DArea BaltieArea
        {
            get 
			{
				return baltieArea;
            }
        }

        public Baltie2D Baltie
        {
            get { return baltie; }
        }

        public bool AreaAutoScale
        {
            get
            {
                return autoScale;
            }
            set
            {
                // Changing either scaling flag re-runs the layout at once rather than waiting for
                // the next panel resize.
                autoScale = value;
                this.baltiePanelResize(this, EventArgs.Empty);
            }
        }

        public bool AreaFreeScale
        {
            get
            {
                return freeScale;
            }
            set
            {
                freeScale = value;
                this.baltiePanelResize(this, EventArgs.Empty);
            }
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            using ( XRtlExceptionDialog dialog = new XRtlExceptionDialog())
            {
                dialog.ShowDialog(this, e.Exception, true);
            }
        } 
        
        [EditorBrowsable( EditorBrowsableState.Advanced )]
        [SecurityPermission(SecurityAction.LinkDemand)]
        protected override void WndProc (ref Message m)
        {
            // Only for message 0x24 sent to this form's own handle: if MaximumSize is unset or
            // larger than the screen the form is on, it is capped to that screen's bounds before
            // the base handler processes the message.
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

		protected override void OnLoad (EventArgs e)
		{
			base.OnLoad (e);

            XScreen screen = XSpace.XSpace.DefaultScreen;

            // If this failed in the constructor, the form has no panel, so it disposes itself and
            // exits instead of running.
            if (screen == null || !screen.DeviceReseted)
            {
                this.Dispose();
                Application.Exit();
                return;
            }

			//must contain not null baltiePanel field
			if (baltiePanel != null)
			{
				animationThread = new XAnimationThread(new XThreadStart(Animation));
				XSpace.XSpace.StartAll();
			}
		}

		protected override void OnClosed (EventArgs e)
		{
			base.OnClosed (e);
			
            if (animationThread != null)
            {
                animationThread.Abort(0);
            }

		}

		#endregion

		#region Component Designer

        protected override void Dispose( bool disposing )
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
                    // The underlying Thread is captured first because the wrapper is removed and
                    // the field nulled at the end of this block, which also makes a second Dispose
                    // skip it.
                    Thread thread = this.animationThread.Thread;
                    try
                    {
                        if (thread.IsAlive && this.animationThread.IsStarted)
                        {
                            this.animationThread.Abort(0);
                        }    
                    }
                    catch (ThreadStateException exc)
                    {
                        ErrorReportingLogger.ReportNonfatalException(exc);
                    }
                    
                    try
                    {
                        // Gives the wrapper's Abort(0) 50 ms before the underlying thread is
                        // aborted directly; a ThreadStateException from either step is logged and
                        // disposal carries on.
                        Thread.Sleep(50);
                        thread.Abort();
                    }
                    catch (ThreadStateException exc)
                    {
                        ErrorReportingLogger.ReportNonfatalException(exc);
                    }
                    this.animationThread.Remove();
                    this.animationThread = null;
                }

                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Called from InitializeComponent; derived forms override it to supply their own
		/// Baltie2DPanel subclass.
		/// </summary>
		protected virtual Baltie2DPanel CreateBaltie2DPanel()
		{
			return new Baltie2DPanel();
		}

        private void InitializeComponent()
        {
            this.baltiePanel = CreateBaltie2DPanel();
            this.SuspendLayout();
            // 
            // baltiePanel
            // 
            this.baltiePanel.BackColor = System.Drawing.Color.Black;
            this.baltiePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.baltiePanel.FullScreen = false;
            this.baltiePanel.FullScreenSize = new System.Drawing.Size(0, 0);
            this.baltiePanel.Location = new System.Drawing.Point(0, 0);
            this.baltiePanel.Name = "baltiePanel";
            this.baltiePanel.Size = new System.Drawing.Size(552, 371);
            this.baltiePanel.TabIndex = 0;
            this.baltiePanel.Resize += new System.EventHandler(this.baltiePanelResize);
            // 
            // Baltie2DForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(585, 290);
            this.Controls.Add(this.baltiePanel);
            this.KeyPreview = true;
            this.Name = "Baltie2DForm";
            this.Text = "Baltie2D Area";
            this.ResumeLayout(false);

        }
		#endregion

        #region Auto scale

        private void baltiePanelResize(object sender, EventArgs e)
        {
            this.do_baltiePanelResize();
        }

        private void do_baltiePanelResize()
        {
            // While the screen device is resetting, the layout is reposted through BeginInvoke as
            // long as the form has a live handle; each reposted call checks again, so it repeats
            // until the reset ends.
            if (XSpace.XSpace.DefaultScreen.DeviceReseting)
            {
                //actual resizing will be performed on recreated devices and swap chains.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.BeginInvoke(new MethodInvoker(do_baltiePanelResize));
                }
                return;
            }
            // Skipped when the constructor returned early. World2D's lock is taken before the
            // area's; other code locking both needs the same order to avoid deadlock.
            if (baltieArea != null) 
            {
                lock (World2D.SyncRoot)
                {
                    lock (baltieArea.SyncRoot)
                    {
                        // Factors that would stretch the area to fill the panel, e.g. a 552x371
                        // panel over a 276x371 area gives widthScale 2 and heightScale 1.
                        float widthScale = baltiePanel.Width / (float)baltieArea.Width;
                        float heightScale = baltiePanel.Height / (float)baltieArea.Height;
                        // Free scale applies the two factors separately, so the area fills the
                        // panel exactly and its aspect ratio follows the panel's.
                        if (this.freeScale)
                        {
                            this.baltieArea.X = -1; //yes, it is required , else we see black vertical area on right side of area :(
                            this.baltieArea.Y = 0;
                            this.baltieArea.Scale = new Vector3(widthScale, heightScale, 1);
                        }
                        else
                        {
                            if (!this.autoScale)
                            {
                                // Without auto scale the area stays 1:1 and is centred, with the
                                // pivot's local position subtracted so the pivot does not shift
                                // the centred area.
                                this.baltieArea.X = (baltiePanel.Width - baltieArea.Width) / 2 - baltieArea.PivotLocalPosition.X - 1;
                                this.baltieArea.Y = (baltiePanel.Height - baltieArea.Height) / 2 - baltieArea.PivotLocalPosition.Y;
                                this.baltieArea.ScaleXY = 1;
                            }
                            else
                            {
                                // Auto scale keeps the aspect ratio by using the smaller factor,
                                // then centres along the axis that has spare room; with factors 2
                                // and 1, ScaleXY becomes 1, the height fills the panel so Y is 0,
                                // and only X is centred.
                                baltieArea.ScaleXY = heightScale > widthScale ? widthScale : heightScale;
                                // When the factors are equal both tests pick the edge branches,
                                // giving X = -1 and Y = 0.
                                if (heightScale >= widthScale)
                                {
                                    this.baltieArea.X = -1; //yes, it is required , else we see black vertical area on right side of area :(
                                }
                                else
                                {
                                    this.baltieArea.X = (int)((baltiePanel.Width - baltieArea.Width * baltieArea.ScaleXYZ) / 2) - 1;
                                }
                                if (heightScale <= widthScale)
                                {
                                    this.baltieArea.Y = 0;
                                }
                                else
                                {
                                    this.baltieArea.Y = (int)((baltiePanel.Height - baltieArea.Height * baltieArea.ScaleXYZ) / 2);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion 
        #region Area resizing
        //basically area field count
        private void areaFieldCountChanged(object sender, EventArgs e)
        {
            this.baltiePanelResize(sender, e);
            // Row-vector order applies the Y flip first and then the translation, so a sprite
            // point at y maps to Height - 29 - y; it is recomputed here because it depends on the
            // area height.
            Microsoft.DirectX.Matrix tm = Matrix.Scaling(1, -1, 1) * Matrix.Translation(0, BaltieArea.Height - 29, 0);

            XSpriteAnimator.TransformMatrix = tm;
        }
		#endregion

		#region Designer Service
		/// <summary>
		/// Registered by the constructor; name and icon are read from the form on each call, and
		/// both help URLs are null.
		/// </summary>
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
