/*
 * Draws a horizontal strip that shows a shininess value from 0 to 64, and lets the user set that
 * value by pressing or dragging with the left mouse button. Mouse handlers on both the control and
 * its inner picture box turn an x position into a value and assign it through Shine. Shine clamps
 * the value, raises ShineChanged and invalidates. OnPaint then draws a triangular marker under the
 * picture box at that value and redraws the strip image from BkgColor and ShineColor. The
 * control's height is held at 30 pixels.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.DirectX.Direct3D;

namespace MELMEREN.ModelEditor
{
	/// <summary>
	/// Contrôle qui déssine une courbe de shininess.
	/// </summary>
	public class ShineEditorControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Hosts the strip bitmap; its client width spans the full 0 to 64 range.
		/// </summary>
		private System.Windows.Forms.PictureBox pic;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private Color bkgColor = Color.Black;
		private Color shineColor = Color.White;
		/// <summary>
		/// Kept within 0 to 64 by the Shine setter.
		/// </summary>
		private float shine = 0;

		public ShineEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// indicateur :
			int x = pic.Left+2+(int)(pic.ClientSize.Width*shine/64f);
			// Marker x maps the value across the picture width, offset by pic.Left+2: with width
			// 290 and shine 32, x = pic.Left+2+145.
			int y = pic.Bottom;
			// Triangle with its tip at the picture's bottom edge, 12 pixels wide and 6 pixels
			// tall.
			Point[] pts = new Point[] { new Point(x-6,y+6),new Point(x,y),new Point(x+6,y+6),new Point(x-6,y+6)};
			e.Graphics.FillPolygon(new SolidBrush(Color.Black), pts);

			// The bitmap is rebuilt only when it is missing or its size no longer matches the
			// client area.
			if(pic.Image == null || pic.Image.Width != pic.ClientSize.Width || pic.Image.Height != pic.ClientSize.Height)
				pic.Image = new Bitmap(pic.ClientSize.Width,pic.ClientSize.Height);

			Graphics gr = Graphics.FromImage(pic.Image);
			gr.Clear(Color.FromArgb(255,bkgColor));


			// Light shine color
			Color lightShineColor		= ColorOperator.Add(bkgColor,shineColor);

			// Closed outline of a 20-pixel band across the full width, starting and ending at the
			// left middle point.
			Point[] pointss			= { new Point(0,10),new Point(0,0),new Point(pic.ClientSize.Width,0),new Point(pic.ClientSize.Width,10),new Point(pic.ClientSize.Width,20),new Point(0,20),new Point(0,10) };
			byte[]	pointsTypes		= { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line};
			GraphicsPath path		= new GraphicsPath(pointss, pointsTypes);

			PathGradientBrush anything = new PathGradientBrush(path);
			anything.CenterColor = Color.FromArgb(255,lightShineColor);
			anything.CenterPoint=new PointF(pic.ClientSize.Width/2,10); 
			// One colour per path point, in order: opaque on the left side, transparent at the
			// right corners, and half alpha at the right middle point.
			anything.SurroundColors=new Color[] { Color.FromArgb(255,lightShineColor),Color.FromArgb(255,lightShineColor),Color.FromArgb(0,lightShineColor),Color.FromArgb(128,lightShineColor),Color.FromArgb(0,lightShineColor),Color.FromArgb(255,lightShineColor),Color.FromArgb(255,lightShineColor)};

			gr.FillPath(anything,path);

			// Narrow left-edge strip of width W/45+1 (7 pixels when W is 290) that fades
			// shineColor from opaque to transparent.
			gr.FillRectangle(new LinearGradientBrush(new Rectangle(0,0,pic.ClientSize.Width / 45+1, pic.ClientSize.Height), Color.FromArgb(255,shineColor),Color.FromArgb(0,shineColor),LinearGradientMode.Horizontal),0,0,pic.ClientSize.Width / 45+1,pic.ClientSize.Height);

		}

		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public Color BkgColor
		{
			get
			{
				return this.bkgColor;
			}
			set
			{
				// Alpha is forced to 255 before comparing, so only a change in RGB triggers a
				// repaint; Invalidate(true) also repaints pic.
				if(this.bkgColor != Color.FromArgb(255,value))
				{
					this.bkgColor = Color.FromArgb(255,value);
					this.Invalidate(true);
				}
			}
		}

		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint)]
		public Color ShineColor
		{
			get
			{
				return this.shineColor;
			}
			set
			{
				if(this.shineColor != Color.FromArgb(255,value))
				{
					this.shineColor = Color.FromArgb(255,value);
					this.Invalidate(true);
				}
			}
		}


		[Category("Appearance"), RefreshProperties(RefreshProperties.Repaint),
		DefaultValueAttribute(0)]
		public float Shine
		{
			get
			{
				return shine;
			}
			set
			{
				// Compares the unclamped input, so assigning 100 while already at 64 still raises
				// ShineChanged.
				if(shine != value)
				{
					if(value < 0)
						shine = 0;
					else if(value > 64)
						shine = 64;
					else
						shine = value;
					this.OnShineChanged(EventArgs.Empty);
					this.Invalidate();
				}
			}
		}

		[Category("Action")]
		public event EventHandler ShineChanged;

		protected virtual void OnShineChanged(EventArgs e)
		{
			if(this.ShineChanged != null)
				this.ShineChanged(this, e);
		}

		#region Code généré par le Concepteur de composants

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pic = new System.Windows.Forms.PictureBox();
			this.SuspendLayout();
			// 
			// pic
			// 
			this.pic.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pic.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pic.Location = new System.Drawing.Point(3, 0);
			this.pic.Name = "pic";
			this.pic.Size = new System.Drawing.Size(294, 24);
			this.pic.TabIndex = 0;
			this.pic.TabStop = false;
			this.pic.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pic_MouseMove);
			this.pic.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pic_MouseDown);
			// 
			// ShineEditorControl
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.pic);
			this.Name = "ShineEditorControl";
			this.Size = new System.Drawing.Size(300, 30);
			this.SizeChanged += new System.EventHandler(this.ShineEditorControl_SizeChanged);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ShineEditorControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShineEditorControl_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		private void ShineEditorControl_SizeChanged(object sender, System.EventArgs e)
		{
			// Any resize snaps the height back to 30 and the width to at least 30.
			this.Height = 30;
			if(this.Width < 30)
				this.Width = 30;
			this.Invalidate(true);
		}

		private void pic_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// e.X is in picture coordinates: x 145 on a 290-wide picture gives 32.
			if(e.Button == MouseButtons.Left)
				this.Shine = (e.X)*64f / pic.ClientSize.Width;
		}

		private void pic_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
				this.Shine = (e.X)*64f / pic.ClientSize.Width;
		}

		private void ShineEditorControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Control coordinates are shifted by pic.Left+2, matching the marker formula in
			// OnPaint.
			if(e.Button == MouseButtons.Left)
				this.Shine = (e.X-(pic.Left+2))*64f / pic.ClientSize.Width;
		}

		private void ShineEditorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
				this.Shine = (e.X-(pic.Left+2))*64f / pic.ClientSize.Width;
		}	
	}
}
