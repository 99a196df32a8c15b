using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Provides properties for an <see cref="BaltieClass"/>.
	/// </summary>
	public class BaltieClassProperties : Properties
	{
		#region Properties

		/// <summary>
		/// Gets or sets the object's AreaAutoScale setting.
		/// </summary>
		/// <value>Is the area autoscaled?</value>
		public bool AreaAutoScale
		{
			get { return (bool)this["AreaAutoScale"].Value; }
            set { this["AreaAutoScale"].Value = value; }
		}

        public bool AreaFreeScale
        {
            get { return (bool)this["AreaFreeScale"].Value; }
            set { this["AreaFreeScale"].Value = value;}
        }

        public bool AreaLockScale
        {
            get { return (bool)this["AreaLockScale"].Value; }
            set { this["AreaLockScale"].Value = value; }
        }

		/// <summary>
		/// Gets or sets the object's MaximalizeBox setting.
		/// </summary>
		/// <value>Is the maximize box visible?</value>
		public bool MaximalizeBox
		{
			get { return (bool)this["MaximalizeBox"].Value; }
			set { this["MaximalizeBox"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's MinimalizeBox setting.
		/// </summary>
		/// <value>Is the minimalize box visible?</value>
		public bool MinimalizeBox
		{
			get { return (bool)this["MinimalizeBox"].Value; }
			set { this["MinimalizeBox"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's ControlBox setting.
		/// </summary>
		/// <value>Is the control box visible?</value>
		public bool ControlBox
		{
			get { return (bool)this["ControlBox"].Value; }
			set { this["ControlBox"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's FormBorderStyle setting.
		/// </summary>
		/// <value>The form border style.</value>
		public FormBorderStyle FormBorderStyle
		{
			get { return (FormBorderStyle)this["FormBorderStyle"].Value; }
			set { this["FormBorderStyle"].Value = value; }
		}

        /// <summary>
        /// Gets or sets the object's SaveFormPosition setting.
        /// </summary>
        /// <value>Save the form position in the registry?</value>
        public bool SaveFormPosition
        {
            get { return (bool)this["SaveFormPosition"].Value; }
            set { this["SaveFormPosition"].Value = value; }
        }
        
        /// <summary>
        /// Gets or sets the object's StartInFullScreen setting.
        /// </summary>
        /// <value>Start in fullscreen mode?</value>
        public bool StartInFullScreen
        {
            get { return (bool)this["StartInFullScreen"].Value; }
            set { this["StartInFullScreen"].Value = value; }
        }

        /// <summary>
        /// Gets or sets the object's Opacity setting.
        /// </summary>
        /// <value>The form Opacity.</value>
        public double Opacity
        {
            get { return (double)this["Opacity"].Value; }
            set { this["Opacity"].Value = value; }
        }

		/// <summary>
		/// Gets or sets the object's FieldCountX setting.
		/// </summary>
		/// <value>The horizontal count of fields.</value>
		public int FieldCountX
		{
			get { return (int)this["FieldCountX"].Value; }
			set { this["FieldCountX"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's FieldCountY setting.
		/// </summary>
		/// <value>The vertical count of fields.</value>
		public int FieldCountY
		{
			get { return (int)this["FieldCountY"].Value; }
			set { this["FieldCountY"].Value = value; }
		}

        /// <summary>
        /// Gets or sets the object's BackColor setting.
        /// </summary>
        /// <value>The color of the background.</value>
        public Color BackColor
        {
            get { return (Color)this["BackColor"].Value; }
            set { this["BackColor"].Value = value; }
        }

        /// <summary>
        /// Gets or sets the object's ForeColor setting.
        /// </summary>
        /// <value>The color of the foreground.</value>
        public Color ForeColor
        {
            get { return (Color)this["ForeColor"].Value; }
            set { this["ForeColor"].Value = value; }
        }

		/// <summary>
		/// Gets or sets the object's InitialSize setting.
		/// </summary>
		/// <value>The form's initial </value>
		public Size InitialSize
		{
			get { return (Size)this["InitialSize"].Value; }
			set { this["InitialSize"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's MinimumSize setting.
		/// </summary>
		/// <value>The form's minimum size.</value>
		public Size MinimumSize
		{
			get { return (Size)this["MinimumSize"].Value; }
			set { this["MinimumSize"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's MaximumSize setting.
		/// </summary>
		/// <value>The form's maximum size.</value>
		public Size MaximumSize
		{
			get { return (Size)this["MaximumSize"].Value; }
			set { this["MaximumSize"].Value = value; }
		}

		/// <summary>
		/// Gets or sets the object's Location setting.
		/// </summary>
		/// <value>The form's location.</value>
		public Point Location
		{
			get { return (Point)this["Location"].Value; }
			set { this["Location"].Value = value; }
		}

        /// <summary>
        /// Gets or sets the object's FormText setting.
        /// </summary>
        /// <value>The form's text.</value>
        public string FormText
        {
            get { return (string)this["FormText"].Value; }
            set { this["FormText"].Value = value; }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Each entry is added with the same value as both its current value and its default; the
        /// generator compares these to decide what to emit, so changing a default here changes
        /// which settings produce code.
        /// </summary>
        private void InitProperties()
        {
			this.Add("MaximalizeBox", true, true);
			this.Add("MinimalizeBox", true, true);
			this.Add("ControlBox", true, true);
			this.Add("FormBorderStyle", FormBorderStyle.Sizable, FormBorderStyle.Sizable);
			this.Add("StartInFullScreen", false, false);
			this.Add("Opacity", 1.0, 1.0);
			this.Add("FieldCountX", 15, 15);
			this.Add("FieldCountY", 10, 10);
			this.Add("AreaAutoScale", true, true);
			this.Add("AreaFreeScale", true, true);
			this.Add("SaveFormPosition", true, true);
            this.Add("AreaLockScale", true, true);
			this.Add("BackColor", System.Drawing.Color.Black, System.Drawing.Color.Black);
			this.Add("ForeColor", System.Drawing.Color.White, System.Drawing.Color.White);
			this.Add("InitialSize", new Size(0, 0), new Size(0, 0));
			this.Add("MinimumSize", new Size(0, 0), new Size(0, 0));
			this.Add("MaximumSize", new Size(0, 0), new Size(0, 0));
			this.Add("Location", new Point(0, 0), new Point(0, 0));
			this.Add("StartPosition", FormStartPosition.WindowsDefaultLocation, FormStartPosition.WindowsDefaultLocation);
			this.Add("WindowState", FormWindowState.Normal, FormWindowState.Normal);
			// The default title holds the %app placeholder, which the generator replaces with the
			// assembly name.
			this.Add("FormText", "%app" + " - " + BaltieClass.baltie4Net, "%app" + " - " + BaltieClass.baltie4Net);
        }

        #endregion

        #region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BaltieClassProperties"/> class.
		/// </summary>
		/// <param name="info">The XML load info required to load 
		/// the <see cref="BaltieClassProperties"/> class.</param>
		protected BaltieClassProperties(XmlLoaderInfo info)
			: base(info)
		{
            // Runs after the base XML load constructor, so every named entry exists before any
            // property getter reads it.
            InitProperties();
        }

		/// <summary>
        /// Creates an <see cref="BaltieClassProperties"/> object.
        /// </summary>
        /// <param name="owner">The owner of this collection.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="owner"/> is a null reference (Nothing in Visual Basic).</para>
        /// </exception>
		public BaltieClassProperties(MELMEREN.SourceCode.UserData.DataObject owner)
            : base(owner)
        {
            InitProperties();
        }
	

        #endregion
    }
}
