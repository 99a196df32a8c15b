/*
 * Saves and restores a form's layout (position, size, window state and a full-screen flag) in a
 * per-form XUserSettings key, and lets subclasses and event handlers add their own values to that
 * key. OnLoad opens the key named by settingsKey and restores the layout before base.OnLoad runs,
 * and OnClosed writes it back. In between, OnResize and OnMove keep the last bounds seen in the
 * Normal state, so a form closed maximised or full screen still saves its normal bounds.
 * Full-screen mode remembers the earlier border style and window state and puts them back when it
 * is left.
 */
using System;
using System.Windows.Forms;
using MELMEREN.XUtility;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MELMEREN.Windows.Forms
{
    [PersistFormKey("MELMEREN.Windows.Forms.PersistForm")]
    public class PersistForm : FormBase
    {
        /// <summary>
        /// Handlers receive the form's top settings key, not its Layout subkey, so they can store
        /// their own values beside the layout.
        /// </summary>
        public delegate void WindowStateDelegate(object sender, XUserSettings.Key key);

        public event WindowStateDelegate LoadState;
        public event WindowStateDelegate SaveState;

        /// <summary>
        /// Inlining would make GetCallingAssembly report the wrong caller, so this method keeps its
        /// own stack frame and resources are looked up in the assembly of the code that called
        /// GetString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetString(string key, params object[] args)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // The resource key is the settings key plus the given key. For example, "Title" on
            // this class looks up "MELMEREN.Windows.Forms.PersistForm.Title".
            return Localization.LocalizationManager.GetString(System.Reflection.Assembly.GetCallingAssembly(), settingsKey + "." + key, args);
        }

        public PersistForm()
        {
            // The attribute is declared non-inherited, so a subclass without its own
            // PersistFormKey falls back to its full type name instead of sharing this class's key.
            PersistFormKeyAttribute attr = (PersistFormKeyAttribute)Attribute.GetCustomAttribute(GetType(), typeof(PersistFormKeyAttribute));
            if (attr == null)
            {
                settingsKey = GetType().FullName;
            }
            else
            {
                settingsKey = attr.Name;
            }

            // Seeds the remembered normal size so a form that is never resized still saves its
            // design size.
            normalWidth = Width;
            normalHeight = Height;

            System.Drawing.Icon applicationIcon = ApplicationManager.ApplicationIcon;
            if (applicationIcon != null)
                this.Icon = applicationIcon;
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool IsFullScreen
        {
            get { return isFullScreen; }
            set
            {
                if (isFullScreen != value)
                {
                    if (value)
                    {
                        // The flag is set before the bounds change so CanSaveWindowPosition is
                        // already false during the resulting resize and move, and the normal
                        // bounds are not overwritten with the screen bounds.
                        isFullScreen = value;

                        this.SuspendLayout();

                        oldStyle = this.FormBorderStyle;
                        oldWindowState = this.WindowState;

                        // GetBounds is the whole screen the form is on, taskbar included, not the
                        // working area.
                        System.Drawing.Rectangle r = Screen.GetBounds(this);
                        this.WindowState = FormWindowState.Normal;
                        this.FormBorderStyle = FormBorderStyle.None;
                        Location = r.Location;
                        Size = r.Size;

                        this.ResumeLayout();
                    }
                    else
                    {
                        this.SuspendLayout();

                        // The form is still marked full screen here, so OnResize and OnMove leave
                        // the normal fields alone until the flag is cleared at the end.
                        int w = normalWidth;
                        int h = normalHeight;

                        this.WindowState = oldWindowState;
                        this.FormBorderStyle = oldStyle;
                        Size = new System.Drawing.Size(w, h);
                        Location = new System.Drawing.Point(normalLeft, normalTop);

                        this.ResumeLayout();

                        this.isFullScreen = value;
                    }
                }
            }
        }

        protected string SettingsKey
        {
            get { return settingsKey; }
            set { settingsKey = value; }
        }

        protected bool AllowSaveMinimized
        {
            get { return allowSaveMinimized; }
            set { allowSaveMinimized = value; }
        }

        private bool allowSaveMaximized = true;
        protected bool AllowSaveMaximized
        {
            get { return allowSaveMaximized; }
            set { allowSaveMaximized = value; }
        }

        /// <summary>
        /// Only sizable borders save a size, so a fixed-size form keeps its designed size on load.
        /// </summary>
        public virtual bool CanSaveWindowSize
        {
            get
            {
                return (FormBorderStyle == FormBorderStyle.Sizable
                    || FormBorderStyle == FormBorderStyle.SizableToolWindow) && CanSaveWindowPosition;
            }
        }

        protected virtual bool CanSaveWindowPosition
        {
            get
            {
                return WindowState == FormWindowState.Normal && !IsFullScreen;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            if (CanSaveWindowSize)
            {
                normalWidth = Width;
                normalHeight = Height;
            }
        }

        protected override void OnMove(EventArgs e)
        {
            base.OnMove(e);

            if (CanSaveWindowPosition)
            {
                normalLeft = Left;
                normalTop = Top;
            }

            // Recorded on every move, so the state at the last move is what gets saved, adjusted
            // by the allow flags.
            windowState = WindowState;
        }

        protected virtual void OnSaveState(XUserSettings.Key key)
        {
            XUserSettings.Key layoutKey = key.OpenSubKey("Layout");

            // When the form closes maximised, minimised or full screen, the position values are
            // skipped and those stored earlier stay in the key.
            if (CanSaveWindowPosition)
            {
                layoutKey.SetInt32Value("Left", normalLeft);
                layoutKey.SetInt32Value("Top", normalTop);
                layoutKey.SetInt32Value("Width", normalWidth);
                layoutKey.SetInt32Value("Height", normalHeight);
            }

            if (!allowSaveMinimized && windowState == FormWindowState.Minimized)
            {
                windowState = FormWindowState.Normal;
            }

            if (!allowSaveMaximized && windowState == FormWindowState.Maximized)
            {
                windowState = FormWindowState.Normal;
            }

            // In full screen the state from before entering it is saved, so the next load restores
            // that state and then goes full screen again.
            if (!isFullScreen)
            {
                layoutKey.SetInt32Value("WindowState", (int)windowState);
            }
            else
            {
                layoutKey.SetInt32Value("WindowState", (int)oldWindowState);
            }
            layoutKey.SetBooleanValue("FullScreen", isFullScreen);

            if (SaveState != null) SaveState(this, key);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (!DesignMode)
            {
                OnSaveState(XUserSettings.OpenKey(settingsKey));
            }
            base.OnClosed(e);
        }

        protected virtual void OnLoadState(XUserSettings.Key key)
        {
            XUserSettings.Key layoutKey = key.OpenSubKey("Layout");

            // Only the WindowsDefaultLocation and WindowsDefaultBounds start positions take the
            // saved layout; the other three keep their own placement, though LoadState still
            // fires.
            if (StartPosition != FormStartPosition.CenterParent
                && StartPosition != FormStartPosition.CenterScreen
                && StartPosition != FormStartPosition.Manual)
            {
                FormWindowState ws = (FormWindowState)
                    layoutKey.GetInt32Value("WindowState", (int)WindowState);
                int left = layoutKey.GetInt32Value("Left", Left);
                int top = layoutKey.GetInt32Value("Top", Top);
                int w = layoutKey.GetInt32Value("Width", Width);
                int h = layoutKey.GetInt32Value("Height", Height);

                if (!CanSaveWindowSize)
                {
                    w = Width;
                    h = Height;
                }

                // Clamps to the working area: size first, then the left and top edges, then the
                // right and bottom. With an area from 0,0 to 1920,1040, a saved left of 1800 and
                // width 400 gives left 1520.
                System.Drawing.Rectangle safeArea = Screen.GetWorkingArea(this);
                if (w > safeArea.Width) w = safeArea.Width;
                if (h > safeArea.Height) h = safeArea.Height;
                if (left < safeArea.Left) left = safeArea.Left;
                if (top < safeArea.Top) top = safeArea.Top;
                if (left + w > safeArea.Right) left = safeArea.Right - w;
                if (top + h > safeArea.Bottom) top = safeArea.Bottom - h;

                Bounds = new System.Drawing.Rectangle(left, top, w, h);
                switch (ws)
                {
                    case FormWindowState.Minimized:
                        if (AllowSaveMinimized)
                        {
                            WindowState = FormWindowState.Minimized;
                        }
                        else
                        {
                            WindowState = FormWindowState.Normal;
                        }
                        break;
                    case FormWindowState.Maximized:
                        if (AllowSaveMaximized)
                        {
                            WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            WindowState = FormWindowState.Normal;
                        }
                        break;
                    default:
                        WindowState = FormWindowState.Normal;
                        break;
                }

                // Applied after the window state, so entering full screen records the restored
                // state as the one to return to.
                IsFullScreen = layoutKey.GetBooleanValue("FullScreen", isFullScreen);
            }

            if (LoadState != null) LoadState(this, key);
        }

        protected override void OnLoad(EventArgs e)
        {
            // Read before loading so the restore honours the boxes, and again after base.OnLoad so
            // changes made by Load handlers count when saving.
            allowSaveMaximized = this.MaximizeBox;
            allowSaveMinimized = this.MinimizeBox;

            if (!DesignMode)
            {
                OnLoadState(XUserSettings.OpenKey(settingsKey));
            }

            base.OnLoad(e);

            allowSaveMaximized = this.MaximizeBox;
            allowSaveMinimized = this.MinimizeBox;
        }

        #region Fields
        private string settingsKey;
        /// <summary>
        /// Bounds last seen while the form was Normal and not full screen; these are the values
        /// saved.
        /// </summary>
        private int normalLeft, normalTop, normalWidth, normalHeight;
        private FormWindowState windowState = System.Windows.Forms.FormWindowState.Normal;
        private bool allowSaveMinimized;
        private bool isFullScreen;
        /// <summary>
        /// Border style and window state from before entering full screen, restored when it is
        /// left.
        /// </summary>
        private FormWindowState oldWindowState;
        private FormBorderStyle oldStyle;
        #endregion
    }

    [PersistFormKey("MELMEREN.Windows.Forms.PersistFloatingForm")]
    public class PersistFloatingForm : PersistForm
    {
        public PersistFloatingForm()
        {
            UpdateStyles();
            InitializeComponent();
        }

        /// <summary>
        /// Design client size of 292 by 271, and the form is kept off the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(292, 271);
            this.Name = "FloatWindow";
            this.ShowInTaskbar = false;
        }
    }
}
