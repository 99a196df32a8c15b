/*
 * A flat button that paints the selected color as a swatch beside a small drop arrow. A left press
 * and release over it opens a palette of 40 fixed colors just below the button. The palette
 * reports every close through its DoClosing event, and clDlg_Closing reads the palette's
 * DialogResult: OK takes the clicked swatch, Ignore (the wide button) hides the palette and opens
 * the full color dialog, and any other value just hides it. Escape, losing focus, hiding the
 * control or another click close the palette through CloseDiag. The palette is built once and
 * reused until disposed, and custom colors from the full dialog go into one static array shared by
 * every picker.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using MELMEREN.Win32;
using MELMEREN.XUtility;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace MELMEREN.Windows.Forms {
	public class ColorPickerControl:FlatButton {
		/// <summary>
		/// Set on a left mouse-down while the palette is closed, and cleared on every mouse-up, in
		/// CloseDiag and in clDlg_Closing. The palette therefore opens only when a left press on
		/// this control is followed by a release with IsOver true.
		/// </summary>
		private bool allow = false;
		private Color selectedColor = Color.Black;
		/// <summary>
		/// Created on the first open and reused for later opens; it is recreated only after it has
		/// been disposed.
		/// </summary>
		private ColorPaletteDialog clDlg;
		public event EventHandler SelectedColorChanged;
		/// <summary>
		/// Passed as the owner of the full ColorDialog; kept out of the property grid.
		/// </summary>
		private Form colorDialogOwner = null;
		[Browsable(false)]
		public Form ColorDialogOwner {
			get { return colorDialogOwner; }
			set { colorDialogOwner = value; }
		}
		/// <summary>
		/// These two events bracket the full ColorDialog: Activated is raised just before it shows,
		/// and Deactived after it closes, whatever the result.
		/// </summary>
		public event EventHandler ActivatedColorDialogPicker;
		public event EventHandler DeactivedColorDialogPicker;

		/// <summary>
		/// Looked up once in the constructor; every use checks it for null, so the picker also
		/// works without a naming service.
		/// </summary>
		private IColorNameService colorNameService;

		public ColorPickerControl() {
			// Required for Windows Form Designer support
            this.InitializeComponent();
            // When no service is registered, the tooltip keeps its default here, and the
            // SelectedColor setter sets it to null.
            colorNameService = (IColorNameService)XServiceManager.Services[typeof(IColorNameService)];
            if (colorNameService != null) {
                ToolTip = colorNameService.GetColorName(selectedColor);
            }
		}
		#region OurCode
		/// <summary>
		/// Escape closes an open palette, and the key still goes to the base handler afterwards.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			if(e.KeyData == Keys.Escape && clDlg != null && clDlg.Visible) {
				CloseDiag();
			}
			base.OnKeyDown (e);
		}
		protected override void OnMouseDown(MouseEventArgs e) {
			base.OnMouseDown (e);
			// A press while the palette is open only closes it and disarms allow, so the next
			// mouse-up does not reopen it; clicking the button twice therefore toggles the
			// palette.
			if(clDlg != null && clDlg.Visible) {
				CloseDiag();
				allow = false;
				return;
			} else {
				// Only the left button arms the open that happens on release.
				if(e.Button == MouseButtons.Left) {
					allow = true;
				} else {
					allow = false;
				}
			}
		}
		/// <summary>
		/// Hides the palette from the control's side, drops the pushed look and disarms allow; it
		/// does nothing when the palette is not showing.
		/// </summary>
		private void CloseDiag() {
			if(clDlg != null && clDlg.Visible) {
				this.Pushed = false;
				allow = false;
				clDlg.Hide();
			}
		}
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus (e);
			if(clDlg != null && clDlg.Visible) {
				CloseDiag();
			}
		}
		public new string Text {
			get { return base.Text; }
			set { base.Text = value; }
		}
		[Category( "Behavior" )]
		public Color SelectedColor {
			get { return selectedColor; }
			set {
                // Setting an equal value does nothing. A new value renames the tooltip, repaints
                // and raises SelectedColorChanged. System.Drawing color equality also compares
                // known-color identity, so Color.Black and FromArgb(0,0,0) count as different
                // values.
                if (value != selectedColor) {
                    selectedColor = value;
                    if (colorNameService != null) {
                        ToolTip = colorNameService.GetColorName(value);
                    } else {
                        ToolTip = null;
                    }
                    Invalidate();
                    if (SelectedColorChanged != null) {
                        SelectedColorChanged(this, EventArgs.Empty);
                    }
                }
			}
		}
		protected override void OnMouseUp(MouseEventArgs e) {
			base.OnMouseUp (e);
			if(clDlg != null && clDlg.Visible){
				CloseDiag();
			} else {
				if(allow && this.IsOver) {
					// (0, Height) is the control's bottom-left corner in client coordinates.
					// Converted to screen coordinates, it drops the palette just below the button.
					// The palette is then owned by the form holding the control, clamped onto the
					// screen, given the current color and shown modeless, with Pushed held true
					// while it is open.
					Point pt = new Point(0, Height);
					pt = PointToScreen(pt);
					if(clDlg == null || clDlg.IsDisposed) {
						clDlg = new ColorPaletteDialog();
					}
					clDlg.Owner = this.FindForm();
					pt = this.ValidateWindowPosition(clDlg, pt);
					clDlg.Location = pt;
					clDlg.DoClosing += new EventHandler(clDlg_Closing);
					clDlg.Color = SelectedColor;
					this.Pushed = true;
					clDlg.Show();
				}
			}
			// Always cleared, so each open needs a fresh press.
			allow = false;
		}
		/// <summary>
		/// Clamps a window's top-left corner into the working area of the screen showing this
		/// control. Example: with a 1920x1040 working area at (0,0), a 158x132 palette and pt
		/// (1850, 1000), the right check gives X = 1920 - 158 = 1762 and the bottom check gives Y =
		/// 1040 - 132 = 908. The right and bottom checks run last, so a window larger than the
		/// working area is aligned to the right or bottom edge.
		/// </summary>
		private Point ValidateWindowPosition(Form form ,Point pt) {
			Screen screen = Screen.FromControl(this);
			Size size = form.Size;
			Rectangle rcWk = screen.WorkingArea;
			if (pt.X < rcWk.X ) {
				pt.X = rcWk.X;
			}
			if (pt.Y < rcWk.Y ) {
				pt.Y = rcWk.Y;
			}
			if (pt.X + size.Width > rcWk.Right ) {
				pt.X = rcWk.Right - size.Width;
			}
			if (pt.Y + size.Height > rcWk.Bottom ) {
				pt.Y = rcWk.Bottom - size.Height;
			}
			return pt;
		}
		#endregion OurCode
		/// <summary>
		/// The palette is a separate form, not in this control's Controls collection, so it is
		/// disposed here and the field is cleared.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(clDlg != null && !clDlg.IsDisposed) {
				clDlg.Dispose();
			}
			clDlg = null;
			base.Dispose (disposing);
		}
		/// <summary>
		/// The palette is closed only when the control is no longer visible after the parent
		/// change.
		/// </summary>
		protected override void OnParentChanged (EventArgs e) {
			base.OnParentChanged (e);
			if(!this.Visible && clDlg != null && clDlg.Visible) {
				CloseDiag();
			}
		}
		/// <summary>
		/// Hiding the control also closes its palette.
		/// </summary>
		protected override void OnVisibleChanged (EventArgs e) {
			base.OnVisibleChanged (e);
			if(!this.Visible && clDlg != null && clDlg.Visible) {
				CloseDiag();
			}
		}
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint (e);

			Graphics g = e.Graphics;
			Rectangle rc = this.ClientRectangle;
			// && binds before ||, so the swatch shifts one pixel when the button is pressed while
			// the pointer is over it, or whenever Pushed is set while the palette is open.
			int ox = (IsButtonDown && IsOver || Pushed) ? 1 : 0;
			rc.X += ox;
			rc.Y += ox;

			byte InflateValue = 4;
			byte MenuBarWidth = 15;
			// The swatch leaves 4 px at the left and top and keeps 15 px plus one on the right for
			// the arrow area. Example: a 60x22 client with no shift gives a swatch at (4,4) sized
			// 60-4-15-1 = 40 by 22-8-1 = 13. DrawRectangle then outlines it one pixel wider and
			// taller.
			Rectangle rcNewClient = new Rectangle(rc.Left + InflateValue, rc.Top + InflateValue, rc.Width -  InflateValue - MenuBarWidth - 1, rc.Height - InflateValue * 2 - 1);
			Color col = this.selectedColor;
			using ( SolidBrush brush = new SolidBrush( col ) ) {
				g.FillRectangle(brush, rcNewClient);
			}
			// When the control is disabled, a GrayText layer with alpha 150 dims the swatch while
			// its color still shows through.
			if(!Enabled) {
				using (Brush scrim = new SolidBrush(Color.FromArgb(150,SystemColors.GrayText))) {
					g.FillRectangle(scrim, rcNewClient);
				}
			}
			Pen p1 = Pens.Black;
			g.DrawRectangle(p1, rcNewClient);

			// Three black lines form the drop arrow: 5, 3 and 1 pixels wide on successive rows
			// from just above the vertical middle, between 5 and 9 px from the right. These points
			// use only rc.Width and rc.Height, so the press shift moves the swatch but not the
			// arrow.
			Point ptStart = new Point(rc.Width - 9, rc.Height / 2 - 1);
			Point ptEnd = new Point(rc.Width - 5, rc.Height / 2 - 1);
			g.DrawLine(p1, ptStart, ptEnd);

			ptStart = new Point(rc.Width - 8, rc.Height / 2);
			ptEnd = new Point(rc.Width - 6, rc.Height / 2);
			g.DrawLine(p1, ptStart, ptEnd);

			ptStart = new Point(rc.Width - 7, rc.Height / 2);
			ptEnd = new Point(rc.Width - 7, rc.Height / 2 + 1);
			g.DrawLine(p1, ptStart, ptEnd);

			p1 = System.Drawing.SystemPens.ControlDark;

			ptStart = new Point(rc.Width - 12, 4);
			ptEnd = new Point(rc.Width - 12, rc.Height - 5);
			g.DrawLine(p1, ptStart, ptEnd);

			p1 = System.Drawing.SystemPens.ControlLightLight;

			ptStart = new Point(rc.Width - 11, 4);
			ptEnd = new Point(rc.Width - 11, rc.Height - 5);
			g.DrawLine(p1, ptStart, ptEnd);
		}
		private void InitializeComponent() {
			Text = "";
		}
		/// <summary>
		/// Runs on each DoClosing raised by the palette; the palette's DialogResult says why it
		/// closed. Every path ends with DialogResult set to Abort and the palette hidden. After an
		/// OK, the else branch below does this, so the next close sees OK or Ignore only if it is
		/// set again.
		/// </summary>
		private void clDlg_Closing(object sender, EventArgs e) {
			this.Pushed = false;
			allow = false;
			if(clDlg.DialogResult == DialogResult.OK) {
				SelectedColor = clDlg.Color;
			}
			// Ignore comes from the wide button. The palette is hidden and replaced by the full
			// color dialog, whose result is applied only on OK.
			if(clDlg.DialogResult == DialogResult.Ignore) {
				clDlg.DialogResult = DialogResult.Abort;
				clDlg.Hide();
				if(ActivatedColorDialogPicker != null) {
					ActivatedColorDialogPicker(this, e);
				}
				using(ColorDialog colorDialog = new ColorDialog()) {
					colorDialog.FullOpen = true;
					// customColors is static, so custom colors saved from any picker's dialog are
					// offered in the next full dialog of every picker.
					if(customColors != null) {
						colorDialog.CustomColors = customColors;
					}
					// A selected Color.White starts the dialog on blue. Only the known color White
					// compares equal here; an ARGB white taken from the palette does not.
					colorDialog.Color = (selectedColor == Color.White) ? Color.Blue : selectedColor;
					if(colorDialog.ShowDialog(colorDialogOwner) == DialogResult.OK) {
						SelectedColor = colorDialog.Color;
						customColors = colorDialog.CustomColors;
					}
				}
				if(DeactivedColorDialogPicker != null) {
					DeactivedColorDialogPicker(this, e);
				}
			} else {
				clDlg.DialogResult = DialogResult.Abort;
				clDlg.Hide();
			}
		}
		/// <summary>
		/// The drop-down palette: a fixed-border form, 158x132, with no control box and no taskbar
		/// entry. It holds the swatch panels, a wide button that answers Ignore, and a hidden
		/// cancel button. The chosen color is kept in Color, and every close is signalled through
		/// DoClosing; the form never closes itself, and the picker hides it.
		/// </summary>
		class ColorPaletteDialog : Form { 
            /// <summary>
            /// Win32 values for GetWindowLong and SetWindowLong: the index of the window style and
            /// the child-window style bit.
            /// </summary>
            private const int GWL_STYLE = -16;
            private const int WS_CHILD = 0x40000000;
            /// <summary>
            /// Number of swatches BuildPalette creates, equal to the lengths of panel and color.
            /// </summary>
            private byte max = 40;
			private Panel[] panel= new Panel[40];

            private Color[] color = new Color[40] {
			Color.FromArgb(0, 0, 0),
			Color.FromArgb(153, 51, 0),
			Color.FromArgb(51, 51, 0),
			Color.FromArgb(0, 51, 0),
			Color.FromArgb(0, 51, 102),
			Color.FromArgb(0, 0, 128),
			Color.FromArgb(51, 51, 153),
			Color.FromArgb(51, 51, 51),
			Color.FromArgb(128, 0, 0),
			Color.FromArgb(255, 102, 0),
			Color.FromArgb(128, 128, 0),
			Color.FromArgb(0, 128, 0),
			Color.FromArgb(0, 128, 128),
			Color.FromArgb(0, 0, 255),
			Color.FromArgb(102, 102, 153),
			Color.FromArgb(128, 128, 128),
			Color.FromArgb(255, 0, 0),
			Color.FromArgb(255, 153, 0),
			Color.FromArgb(153, 204, 0),
			Color.FromArgb(51, 153, 102),
			Color.FromArgb(51, 204, 204),
			Color.FromArgb(51, 102, 255),
			Color.FromArgb(128, 0, 128),
			Color.FromArgb(153, 153, 153),
			Color.FromArgb(255, 0, 255),
			Color.FromArgb(255, 204, 0),
			Color.FromArgb(255, 255, 0),
			Color.FromArgb(0, 255, 0),
			Color.FromArgb(0, 255, 255),
			Color.FromArgb(0, 204, 255),
			Color.FromArgb(153, 51, 102),
			Color.FromArgb(192, 192, 192),
			Color.FromArgb(255, 153, 204),
			Color.FromArgb(255, 204, 153),
			Color.FromArgb(255, 255, 153),
			Color.FromArgb(204, 255, 204),
			Color.FromArgb(204, 255, 255),
			Color.FromArgb(153, 204, 255),
			Color.FromArgb(204, 153, 255),
			Color.FromArgb(255, 255, 255)
			};
			private ToolTip tooltip;
			public event EventHandler DoClosing;
			protected void OnDoClosing(EventArgs e) {
				if(DoClosing != null) {
					DoClosing(this, e);
				}
			}
			
			/// <summary>
			/// The window style is adjusted before the base handler raises VisibleChanged.
			/// </summary>
			protected override void OnVisibleChanged(EventArgs e) {
				HackWindowStyle();
				base.OnVisibleChanged (e);
			}
            [EditorBrowsable( EditorBrowsableState.Advanced )]
            [SecurityPermissionAttribute( SecurityAction.LinkDemand )]
            protected override void WndProc( ref Message m ) {
                int msg = m.Msg;
                // On WM_ACTIVATEAPP, or on message 0x1f, while the palette is shown,
                // InvokeAutoHideRequest calls the OnAutoHideRequest hook before normal processing.
                if ( msg == NativeMethods.WM_ACTIVATEAPP || 0x1f == msg ) {
					if(this.Visible) {
						this.InvokeAutoHideRequest();
					}
                }
                base.WndProc( ref m );
            }

            protected virtual void OnAutoHideRequest( EventArgs e ) {
            }

            protected void InvokeAutoHideRequest() {
                this.OnAutoHideRequest( EventArgs.Empty );
            }

			/// <summary>
			/// Sets WS_CHILD in the window style while the palette is visible and clears it while
			/// hidden, and brings the shown palette to the front. Skipped in design mode and after
			/// disposal. Reading Handle creates the window handle if it does not yet exist.
			/// </summary>
			private void HackWindowStyle() {
				if(!DesignMode) {
					bool vis = Visible;
					if(!IsDisposed) {
						IntPtr hwnd = Handle;
						int style = NativeMethods.GetWindowLong(new HandleRef(this, hwnd), GWL_STYLE);
						if(vis) {
							style |= WS_CHILD;
						} else {
							style &= ~WS_CHILD;
						}
					
						NativeMethods.SetWindowLong(new HandleRef(this, hwnd), GWL_STYLE, style);
                        if (vis) {
                            this.BringToFront();
                        }
                    }
				}
			}

            private FlatButton moreColorsButton = new FlatButton();
            private FlatButton cancelButton = new FlatButton();
			private Color selectedColor;
			public ColorPaletteDialog() {
				// With standard click handling off, mouse input does not raise the form's own
				// Click and DoubleClick; a press on the background is handled in OnMouseDown
				// instead.
				this.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
				this.UpdateStyles();
				this.ShowInTaskbar = false;
				this.Size = new Size(158, 132);
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				MinimizeBox = MaximizeBox = ControlBox = false;
				ShowInTaskbar = false;
                // Only an initial position; the picker moves the palette under the button before
                // each show.
                CenterToScreen();
                
                tooltip = new ToolTip();
				BuildPalette();

				// The wide button sits under the swatch grid. At x 5 and 142 px wide, it ends at
				// 147, the right edge of the last column (131 + 16). At y 99, it lies below the
				// last row, which ends at 93.
				moreColorsButton.Text = " > > >";
				moreColorsButton.Font = XFontUtility.CreateFont(this.Font, FontStyle.Bold);
				moreColorsButton.Size = new Size(142, 22);
				moreColorsButton.Location = new Point(5,99);
				moreColorsButton.Click += new EventHandler(moreColorsButton_Click);
				this.Controls.Add(moreColorsButton);

				// A 5x5 button at (-10,-10) lies outside the client area, so it is not seen. As
				// the form's CancelButton, it lets Escape end the palette through
				// cancelButton_Click.
				cancelButton.Size = new Size(5, 5);
				cancelButton.Location = new Point(-10, -10);
				cancelButton.Click += new EventHandler(cancelButton_Click);
				this.Controls.Add(cancelButton);
				cancelButton.TabIndex = 0;
				cancelButton.DialogResult = DialogResult.Cancel;
				this.CancelButton = cancelButton;
			}
			/// <summary>
			/// Set by the picker before each show and replaced by the clicked swatch's color.
			/// </summary>
			public Color Color {
				get { return selectedColor; }
				set { selectedColor = value; }
			}
			/// <summary>
			/// Lays out the panels row by row from (5,5) in 18 px steps (16 px panel plus a 2 px
			/// gap). The test runs after each panel is placed. Left values 5, 23, ... 113 are below
			/// 7*18 = 126 and advance; 131 is not, so the next panel wraps. Each row therefore
			/// holds 8 panels, and 40 panels make 5 rows with tops 5, 23, 41, 59 and 77.
			/// </summary>
			private void BuildPalette() {
                IColorNameService colorNameService = (IColorNameService)XServiceManager.Services[typeof(IColorNameService)];
                
				byte panelWidth = 16;
				byte panelHeight= 16;
				byte margin = 2;
				byte margin2 = 5;
				int left = margin2;
				int top = margin2;
				for(int i = 0;i < max; i++) {
					panel[i] = new Panel();
					panel[i].Height = panelWidth;
					panel[i].Width  = panelHeight;
					panel[i].Location = new Point(left, top);
					this.Controls.Add(panel[i]);
					if(left < 7 * (panelWidth + margin)) {
						left = left + panelWidth + margin;
					} else {
						left = margin2;
						top = top + panelHeight + margin;
					}
					panel[i].BackColor = color[i];
                    // Swatch tooltips are set only when a color name service is registered.
                    if (colorNameService != null) {
                        tooltip.SetToolTip(panel[i], colorNameService.GetColorName(color[i]));
                    }
					panel[i].MouseEnter += new EventHandler(OnMouseEnterPanel);
					panel[i].MouseLeave += new EventHandler(OnMouseLeavePanel);
                    panel[i].MouseDown += new MouseEventHandler(OnMouseDownPanel);
					panel[i].MouseUp += new MouseEventHandler(OnMouseUpPanel);
					panel[i].Paint += new PaintEventHandler(OnPanelPaint);
				}
			}
			/// <summary>
			/// Ignore tells clDlg_Closing to switch to the full color dialog.
			/// </summary>
			private void moreColorsButton_Click(object sender, EventArgs e) {
				this.DialogResult = DialogResult.Ignore;
				this.OnDoClosing(EventArgs.Empty);
			}
			/// <summary>
			/// Raises the close without setting DialogResult. clDlg_Closing takes the OK or Ignore
			/// branch only if the form already holds one of those values; otherwise it just hides
			/// the palette.
			/// </summary>
			private void cancelButton_Click(object sender, EventArgs e) {
				this.OnDoClosing(EventArgs.Empty);
			}
	        private void OnMouseEnterPanel(object sender, EventArgs e) {
				DrawPanel(sender, 1, null);
	        }
			private void OnMouseLeavePanel(object sender, EventArgs e) {
				DrawPanel(sender, 0, null);
			}
            private void OnMouseDownPanel(object sender, MouseEventArgs e) {
				DrawPanel(sender, 2, null);
			}
            /// <summary>
            /// A press on the form's own background, outside the swatches and buttons, cancels the
            /// palette.
            /// </summary>
            protected override void OnMouseDown(MouseEventArgs e) {
                base.OnMouseDown( e );
				DialogResult = DialogResult.Cancel;
				OnDoClosing(EventArgs.Empty);
            }
			/// <summary>
			/// The clicked swatch's BackColor becomes the result. A control keeps mouse capture
			/// after its MouseDown, so the release reaches the pressed swatch even when the pointer
			/// has moved off it.
			/// </summary>
			private void OnMouseUpPanel(object sender, MouseEventArgs e) {
				Panel p = (Panel)sender;
				selectedColor = p.BackColor;
				DialogResult = DialogResult.OK;
				OnDoClosing(EventArgs.Empty);
			}
			/// <summary>
			/// State 1 draws a raised frame (light top and left, dark right and bottom), state 2 a
			/// sunken one with the colors swapped, and any other value a flat ControlDark frame.
			/// Without a Graphics, it draws directly on the panel and disposes the Graphics it
			/// created; from Paint, it uses the one it was given.
			/// </summary>
			private void DrawPanel(object sender, byte state, Graphics gx) {
				Panel p = (Panel)sender;
				Graphics g;
				if(gx == null) {
					g = p.CreateGraphics();
				} else {
					g = gx;
				}
				Pen pLight, pDark;
				if(state == 1) {
					pLight = new Pen(SystemColors.ControlLightLight);
					pDark = new Pen(SystemColors.ControlDarkDark);
				} else if(state == 2) {
					pLight = new Pen(SystemColors.ControlDarkDark);
					pDark = new Pen(SystemColors.ControlLightLight);
				} else {
					pLight = new Pen(SystemColors.ControlDark);
					pDark = new Pen(SystemColors.ControlDark);
				}
				Rectangle rcClient = p.ClientRectangle;
				// Right and Bottom lie one pixel past the client area, so the far corners use -1.
				Point pLeftUp  = new Point(rcClient.Left,      rcClient.Top);
				Point pRightUp = new Point(rcClient.Right - 1, rcClient.Top);
				Point pLeftDn  = new Point(rcClient.Left,      rcClient.Bottom - 1);
				Point pRightDn = new Point(rcClient.Right - 1, rcClient.Bottom - 1);
				g.DrawLine(pLight, pLeftUp, pRightUp);
				g.DrawLine(pLight, pLeftUp, pLeftDn);
				g.DrawLine(pDark,  pRightUp, pRightDn);
				g.DrawLine(pDark,  pLeftDn, pRightDn);
				if(gx == null) {
					g.Dispose();
				}
			}
			/// <summary>
			/// Each repaint draws the flat frame, so a raised or sunken frame lasts only until the
			/// panel next repaints.
			/// </summary>
			private void OnPanelPaint(object sender, PaintEventArgs e) {
				DrawPanel(sender, 0, e.Graphics);
			}
		} // END of Class
        /// <summary>
        /// Static, so it is shared by every picker for the life of the process; it stays null until
        /// a full dialog closes with OK.
        /// </summary>
        private static int[] customColors;
    }
}
