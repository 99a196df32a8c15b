/*
 * Provides an opacity picker in which the user clicks or drags across an inner panel to set an
 * alpha value from 0 to 255. The panel paints an optional checkerboard and then a gradient from
 * transparent to the chosen colour. The outer control paints a black triangle under the panel at
 * the current value. Mouse events on the panel map X straight to the value, while events on the
 * outer control first shift X into the panel's client coordinates. Changing the value raises
 * OpaqueChanged and repaints the pointer. The grid size or grid colours rebuild the tile and
 * repaint the panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace MELMEREN.Windows.Forms
{
	public class AlphaEditorControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Inner panel that paints the grid and gradient and receives the mouse. Its paint reads
		/// showGrid, gridBitmap and color through its control field, so that field must be set
		/// before the panel first paints.
		/// </summary>
		private PanelEx pnlEditor;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// A two-by-two checkerboard tile whose cells are gridSize each. It is rebuilt whenever the
		/// size or either grid colour changes, and the panel tiles it with a TextureBrush.
		/// </summary>
		private System.Drawing.Bitmap gridBitmap = null;

		private bool showGrid = true;
		private System.Drawing.Size gridSize = new Size(10, 10);
		private Color color = Color.Black;
		/// <summary>
		/// The alpha value from 0 to 255. The pointer position and AlphaColor are both derived from
		/// it.
		/// </summary>
		private int opaque = 255;
		private Color gridColorLight = Color.White;
		private Color gridColorDark = Color.Gray;

		public AlphaEditorControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Set right after InitializeComponent creates the panel, because PanelEx.OnPaint
			// dereferences this back reference.
			pnlEditor.control = this;
			SetStyle(ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);

			// Builds the first tile so gridBitmap is not null when the panel paints for the first
			// time.
			CreateGridBitmap();
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public bool ShowGrid
		{
			get
			{
				return showGrid;
			}
			set
			{
				if (showGrid != value)
				{
					showGrid = value;
					pnlEditor.Invalidate();
				}
			}
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public Size GridSize
		{
			get
			{
				return gridSize;
			}
			set
			{
				if (gridSize != value)
				{
					// Zero or negative sizes are rejected because the tile dimensions come from
					// them. The check only runs when the value differs from the current one.
					if (value.Width <= 0 || value.Height <= 0)
					{
						throw new ArgumentOutOfRangeException();
					}
					gridSize = value;
					CreateGridBitmap();
					pnlEditor.Invalidate();
				}
			}
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue(System.Windows.Forms.BorderStyle.Fixed3D)]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public new System.Windows.Forms.BorderStyle BorderStyle
		{
			get
			{
				return pnlEditor.BorderStyle;
			}
			set
			{
				if (pnlEditor.BorderStyle != value)
				{
					pnlEditor.BorderStyle = value;
					Invalidate();
					Invalidate();
				}
			}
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.pnlEditor = new PanelEx();
			this.SuspendLayout();
			// 
			// pnlEditor
			// 
			this.pnlEditor.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlEditor.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlEditor.Location = new System.Drawing.Point(4, 0);
			this.pnlEditor.Name = "pnlEditor";
			this.pnlEditor.Size = new System.Drawing.Size(328, 128);
			this.pnlEditor.TabIndex = 0;
			this.pnlEditor.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pnlEditor_MouseUp);
			this.pnlEditor.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pnlEditor_MouseMove);
			this.pnlEditor.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pnlEditor_MouseDown);
			// 
			// AlphaEditorControl
			// 
			this.Controls.Add(this.pnlEditor);
			this.Name = "AlphaEditorControl";
			this.Size = new System.Drawing.Size(336, 136);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AlphaColorEditorControl_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AlphaColorEditorControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.AlphaColorEditorControl_MouseDown);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Paints only the outer surface. Example with a client width of 324 and opaque 128:
		/// x4Arrow = (int)(323 * 128 / 255f) = 162. With the panel at Left 4, Width 328, left is 4
		/// + (328 - 324) / 2 = 6, so the tip sits at X 168.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			Size clientSize = pnlEditor.ClientSize;
			int x4Arrow = (int)((clientSize.Width - 1) * opaque / 255f);
			// The panel's client area starts after one border width, which is half the difference
			// between its outer width and client width. UpdateOpaqueValueFromParent uses the same
			// offset.
			int left = pnlEditor.Left + (pnlEditor.Width - pnlEditor.ClientSize.Width) / 2;
			int x4Wedge = x4Arrow + left;
			int yBottom = pnlEditor.Bottom;

			// Draw the pointer.
			Point [] pt = {
							  new Point(x4Wedge - 6, yBottom + 6),
							  new Point(x4Wedge, yBottom),
							  new Point(x4Wedge + 6, yBottom + 6),
							  new Point(x4Wedge - 6, yBottom + 6)
						  };
			// The triangle is 12 pixels wide and 6 tall, with its tip on the panel's bottom edge.
			// The fourth point repeats the first to close the outline.
			e.Graphics.FillPolygon(new SolidBrush(Color.Black), pt);
		}

		private void CreateGridBitmap()
		{
			// The previous tile is disposed before it is replaced. Example: a gridSize of 10x10
			// gives a 20x20 tile with light cells at top-left and bottom-right and dark cells in
			// the other two.
			if (gridBitmap != null)
			{
				gridBitmap.Dispose();
			}
			gridBitmap = new System.Drawing.Bitmap(gridSize.Width * 2, gridSize.Height * 2);
			using (Graphics g = Graphics.FromImage(gridBitmap))
			{
				using (Brush brushLight = new SolidBrush(gridColorLight))
				{
					g.FillRectangle(brushLight, 0, 0, gridSize.Width, gridSize.Height);
					g.FillRectangle(brushLight, gridSize.Width, gridSize.Height, gridSize.Width, gridSize.Height);
				}
				using (Brush brushDark = new SolidBrush(gridColorDark))
				{
					g.FillRectangle(brushDark, gridSize.Width, 0, gridSize.Width, gridSize.Height);
					g.FillRectangle(brushDark, 0, gridSize.Height, gridSize.Width, gridSize.Height);
				}
			}
		}

		[Browsable(false)]
		public Color AlphaColor
		{
			get
			{
				// The stored colour always has alpha 255, so transparency here comes only from
				// Opaque.
				return Color.FromArgb(opaque, color);
			}
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public Color Color
		{
			get
			{
				return color;
			}
			set
			{
				if (color != value)
				{
					// The incoming alpha is dropped and forced to 255; transparency is set only
					// through Opaque. Only the panel is repainted, because the gradient depends on
					// the colour but the pointer does not.
					color = Color.FromArgb(255, value);
					pnlEditor.Invalidate();
				}
			}
		}

		[System.ComponentModel.DefaultValue(255)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public int Opaque
		{
			get
			{
				return opaque;
			}
			set
			{
				if (opaque != value)
				{
					if (value < 0 || value > 255)
					{
						throw new ArgumentOutOfRangeException();
					}
					opaque = value;
					// Listeners run before the repaint request. Only the outer control is
					// invalidated, because the pointer depends on opaque but the panel's gradient
					// does not.
					OnOpaqueChanged(EventArgs.Empty);
					Invalidate();
				}
			}
		}

		private System.EventHandler cp;

		[System.ComponentModel.Category("Action")]
		public event EventHandler OpaqueChanged
		{
			// Synchronized accessors lock on this instance while delegates are combined or
			// removed.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				cp += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				cp -= value;
			}
		}

		protected virtual void OnOpaqueChanged(EventArgs e)
		{
			// OpaqueChanged is raised only from the Opaque setter, and only when the value
			// actually changes.
			if (cp != null)
				cp(this, e);
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public Color GridColorLight
		{
			get
			{
				return gridColorLight;
			}
			set
			{
				if (gridColorLight != value)
				{
					gridColorLight = value;
					CreateGridBitmap();
					pnlEditor.Invalidate();
				}
			}
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint)]
		public Color GridColorDark
		{
			get
			{
				return gridColorDark;
			}
			set
			{
				if (gridColorDark != value)
				{
					gridColorDark = value;
					CreateGridBitmap();
					pnlEditor.Invalidate();
				}
			}
		}

		private void pnlEditor_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}


		/// <summary>
		/// <para>Change the opaque value according to the specified horizontal coordinate. x is relative to the editor panel.</para>
		/// </summary>
		private void UpdateOpaqueValue(int x)
		{
			// Maps a panel-client X linearly onto 0 to 255 and truncates. Example with width 324
			// and x 162: 162 * 255 / 324 = 127.5, which becomes 127. X left of the panel gives a
			// negative result and X past the width gives more than 255; both are clamped below.
			int newOpaque = (int)(x * 255f / pnlEditor.ClientSize.Width);

			if (newOpaque < 0)
			{
				newOpaque = 0;
			}
			if (newOpaque > 255)
			{
				newOpaque = 255;
			}

			// Going through the property raises OpaqueChanged and repaints the pointer, and does
			// nothing if the value is unchanged.
			Opaque = newOpaque;
		}

		/// <summary>
		/// <para>Change the opaque value according to the specified horizontal coordinate. x is relative to this control.</para>
		/// </summary>
		private void UpdateOpaqueValueFromParent(int x, bool allowZero)
		{
			x = x - pnlEditor.Left - (pnlEditor.Width - pnlEditor.ClientSize.Width) / 2;
			// When allowZero is false, only points over the panel's client width count. When it is
			// true, any X is passed on, and UpdateOpaqueValue clamps it to 0 or 255.
			if ((x >= 0 && x <= pnlEditor.ClientSize.Width) || allowZero)
			{
				UpdateOpaqueValue(x);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is pressed or dragged over the editor panel.</para>
		/// </summary>
		private void pnlEditor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				UpdateOpaqueValue(e.X);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is pressed or dragged over the editor panel.</para>
		/// </summary>
		private void pnlEditor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				UpdateOpaqueValue(e.X);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is released over the editor panel.</para>
		/// </summary>
		private void pnlEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				UpdateOpaqueValue(e.X);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is pressed or dragged over its parent.</para>
		/// </summary>
		private void AlphaColorEditorControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// A press beside the panel, on the control's margin, is ignored so it does not
				// make the value jump.
				UpdateOpaqueValueFromParent(e.X, false);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is pressed or dragged over a place at same X but out of bounds due to edge cases.</para>
		/// </summary>
		private void AlphaColorEditorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// During a drag started on this control, positions past either end of the panel
				// pin the value to 0 or 255.
				UpdateOpaqueValueFromParent(e.X, true);
			}
		}

		/// <summary>
		/// <para>Change the opaque value when mouse is released over a place at same X but out of bounds due to edge cases.</para>
		/// </summary>
		private void AlphaColorEditorControl_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				UpdateOpaqueValueFromParent(e.X, true);
			}
		}

		// Inner class used to implement double buffering
		private class PanelEx : Panel
		{
			/// <summary>
			/// Back reference assigned by AlphaEditorControl's constructor. It is null until then.
			/// </summary>
			public AlphaEditorControl control;
			public PanelEx()
			{
				SetStyle(ControlStyles.UserPaint |
					ControlStyles.ResizeRedraw |
					ControlStyles.AllPaintingInWmPaint |
					ControlStyles.DoubleBuffer, true);
			}
			protected override void OnPaint(PaintEventArgs e)
			{
				// The grid is drawn first so the gradient laid over it lets the checkerboard show
				// through, most at the transparent left end.
				if (control.showGrid)
				{
					using (Brush brush = new TextureBrush(control.gridBitmap))
					{
						e.Graphics.FillRectangle(brush, 0, 0, ClientSize.Width, ClientSize.Height);
					}
				}
				// The gradient runs from fully transparent at X 0 to the solid colour at the right
				// edge of the client area.
				using (Brush brush = new LinearGradientBrush(new Point(0, 0), 
						   new Point(ClientSize.Width, 0), Color.Transparent, control.color))
				{
					e.Graphics.FillRectangle(brush, 0, 0, ClientSize.Width, ClientSize.Height);
				}
			}
		}
	}
}
