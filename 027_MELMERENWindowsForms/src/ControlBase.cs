using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

#if !WindowsCE
using System.Runtime.Remoting;
#endif

using System.Security;
using System.Security.Permissions;
using MELMEREN.Win32;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms
{
	[ToolboxItem(true)]
	public class ControlBase : System.Windows.Forms.Control, ILocalizationChangedSlot
	{
		public static readonly Color DefaultBorderColor = Color.FromArgb(127, 157, 185);


		private Color borderColor = Color.Black;
		private BorderStyle borderStyle;
		private bool inNCPaint;
		private bool visualStyleEnabled = true;
		private bool memoryFailedFirstTime = true;
		private Exception ncPaintException;

		/// <summary>
		/// Проверяет, виден ли элемент управления на экране с учётом видимой области формы
		/// </summary>
		public bool IsVisibleExtended
		{
			get
			{
				if (IsDisposed || !Visible || Width == 0 || Height == 0) return false;
				Form pf = FindForm();
				if (pf == null || pf.IsDisposed || !pf.Visible || pf.Width == 0 || pf.Height == 0 || pf.WindowState == FormWindowState.Minimized) return false;
				Rectangle PfRect = pf.RectangleToScreen(pf.ClientRectangle); //Прямоугольник формы
				Rectangle MyRect = this.Parent.RectangleToScreen(this.Bounds); //Прямоугольник элемента управления на экране
				if (Rectangle.Intersect(MyRect, PfRect).IsEmpty) return false;
				Region myVisRegion = XFormUtility.GetVisibleRegion(pf);
				bool res;
				try
				{
					res = myVisRegion.IsVisible(MyRect);
				}
				finally
				{
					if (myVisRegion != null) myVisRegion.Dispose();
				}
				return res;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			if (DesignMode) return;
			OnLocalizationChanged(e);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the border is drawn in the themed style
		/// when application themes are enabled.
		/// Default: true
		/// </summary>
		[Category("Appearance")]
		[DefaultValue (true)]
		public bool VisualStyleEnabled
		{
			get
			{
				return visualStyleEnabled;
			}
			set
			{
				if (value != visualStyleEnabled) 
				{
					visualStyleEnabled = value;
					UpdateStyles();
					OnSizeChanged(EventArgs.Empty);
					base.Refresh();
				}
			}
		}

		public ControlBase() 
			: base()
		{
			SetStyle(ControlStyles.EnableNotifyMessage, true);
		}

		[Browsable(false)]
		public Size WindowSize
		{
			get
			{	
				NativeMethods.RECT windowRectangle = new NativeMethods.RECT();
				NativeMethods.GetWindowRect (new HandleRef(this, this.Handle), ref windowRectangle);
				return new Size(windowRectangle.Width, windowRectangle.Height);
			}
		}

		[Description("The border color")]
		[DefaultValue (typeof(Color), "Black")]
		[Category("Appearance")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				this.borderColor = value;
				base.Refresh();
				base.Invalidate();
				UpdateStyles();
			}
		}

		/// <summary>
		/// Gets the width of the client area of the control.
		/// <note>
		/// An integer containing the number of pixels between the left and right edges of the client area.
		/// </note>
		/// </summary>
		[Browsable(false)]
		public int ClientWidth
		{
			get	{ return ClientSize.Width; }
		}

		/// <summary>
		/// Gets the height of the client area of the control.
		/// <note>An integer containing the number of pixels between the tops and bottom edges of the client area.
		/// </note>
		/// </summary>
		[Browsable(false)]
		public int ClientHeight
		{
			get { return ClientSize.Height; }
		}

		/// <summary>
		/// Gets or sets the border style for the control.
		/// </summary>
		[ Description("The border style"),
		  Browsable(true),
		  RefreshProperties(RefreshProperties.Repaint),
		  EditorBrowsable(EditorBrowsableState.Always),
		  DefaultValue(BorderStyle.None),
		  Category("Appearance")]
		public BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				if (this.borderStyle != value)
				{
					if (!Enum.IsDefined(typeof(BorderStyle), value))
					{
						throw new InvalidEnumArgumentException("value", (int)value, typeof(BorderStyle));
					}

					int borderRect = BorderWidth;
					this.borderStyle = value;
					int dif = BorderWidth - borderRect;

					UpdateStyles();
					if (borderRect != BorderWidth) 
					{							
						UpdateBounds(Left, Top, Width, Height, ClientWidth - (2 * dif), ClientHeight - (2 * dif));
					}

					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets the thickness of the border surrounding the draw area.
		/// </summary>
		[Browsable(false)]
		public int BorderWidth
		{
			get
			{
				switch (borderStyle)
				{
					case BorderStyle.None:
						return 0;
					case BorderStyle.Sunken:
						return 2;
					case BorderStyle.SunkenThin:
						return 1;
					case BorderStyle.Raised:
						return 2;
					case BorderStyle.Etched:
						return 2;
					case BorderStyle.Bump:
						return 6;
					case BorderStyle.FixedSingle:
						return 1;
					case BorderStyle.FixedDouble:
						return 2;
					case BorderStyle.RaisedThin:
						return 1;
					case BorderStyle.Dotted:
						return 1;
					case BorderStyle.Dashed:
						return 1;	
					default:
						return 0;
				}			
			}
		}

		/// <summary>
		/// При критической ошибке WmPaint отображается MessageBox
		/// </summary>
		/// <param name="e"></param>
		private void OnWmPaintException(Exception e)
		{
			if(memoryFailedFirstTime) 
			{
				SetStyle(ControlStyles.DoubleBuffer, false);
				SetStyle(ControlStyles.CacheText, false);
				memoryFailedFirstTime = false;
				GC.Collect();
				GC.WaitForPendingFinalizers();
				MessageBox.Show(e.Message);
				Invalidate();
				return;
			}
			if (e is OutOfMemoryException) throw new OutOfMemoryException(e.Message, e);
			if (e is Win32Exception) throw new Exception(e.Message, e);
			throw new InvalidOperationException(e.Message, e);
		}

		private void OnNCPaintException()
		{	
			if (ncPaintException != null) 
				Application.OnThreadException(ncPaintException);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[SecurityPermission (SecurityAction.LinkDemand)]
		protected override void WndProc(ref Message m) 
		{ 
		/*
		 * This piece of code handles Windows's WM_NCPAINT message with the following code.
		 * Code is similar to MSDN article http://support.microsoft.com/support/kb/articles/Q149/8/58.ASP
		 *
		 * WM_NCPAINT
		 * 1. Get handle of device context for window. Get rectangle 
		 *    for client area and window.
		 * 2. If both scrollbars are shown, fill the box on the right side of the two scrollbars
		 *    with the button face color.
		 * 3. Call default WndProc.
		 * 4. Draw the border.

		 * WM_NCPAINT may be sent recursively. Avoid that by using a flag.

		 * Related Messages: WM_NCACTIVATE, WM_NCCALCSIZE, WM_NCDESTROY, WM_NCHITTEST (if appropriate)
		 *
		 * Related MSDN Articles: Window Features, Messages and Message Queues, Window Classes, Window Procedure Reference, Window Reference
		 *
		 * NOTE:  WM_NCPAINT is sent frequently, so code should be very efficient
		 */

		// WmPaint message
			if (m.Msg == NativeMethods.WM_PAINT) 
			{				
				try
				{
					base.WndProc(ref m);
				}
				catch(Win32Exception e)
				{
					OnWmPaintException(e);
				}
				catch(OutOfMemoryException memEx)
				{
					OnWmPaintException(memEx);
				}
				return;
			} // if (m.Msg == NativeMethods.WM_PAINT)

		// m.Msg == WM_NCPAINT!
			if (m.Msg == NativeMethods.WM_NCPAINT) 
			{	// non-client paint.
				/* Note: wParam contains a region handle or 1 (for entire window). 
				 *
				 * In any case we do not need that wParam, because for the border we need always the entire window rect
				 * and we need neither region nor we need to prevent drawing of "rest" of the region.
				 *
				 * Note (from MSDN): If wParam is 1, the entire window must be repainted.	
				 */
				// test if this window is created already (has a handle)
				if (IsHandleCreated) 
				{
					if (BorderWidth == 0) 
					{
						base.WndProc(ref m);
						return;
					}

					bool reentry = false;
					IntPtr hdc = IntPtr.Zero;
					NativeMethods.RECT rectWindow = NativeMethods.RECT.Zero;
					NativeMethods.RECT rectClient = NativeMethods.RECT.Zero;

					if (!this.inNCPaint) 
					{
						try
						{
							inNCPaint = true;
							reentry = true;
							// Step 1
							hdc = NativeMethods.GetWindowDC(new HandleRef(this, Handle));
							NativeMethods.GetClientRect(new HandleRef(this, Handle), ref rectClient);
							NativeMethods.GetWindowRect(new HandleRef(this, Handle), ref rectWindow);

							// to prevent GDI warning: object still selected...
							using (Graphics g = Graphics.FromHdc(hdc))
							{

								// Step 2
								if (rectClient.Width <= (rectWindow.Width - (2 * BorderWidth) - SystemInformation.VerticalScrollBarWidth) 
									&& rectClient.Height <= (rectWindow.Height - (2 * BorderWidth) - SystemInformation.HorizontalScrollBarHeight)) 
								{
									g.FillRectangle(SystemBrushes.Control, rectWindow.Width - (BorderWidth + SystemInformation.VerticalScrollBarWidth), rectWindow.Height - (BorderWidth + SystemInformation.HorizontalScrollBarHeight), SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight);
								}

							}

							// close device context
							NativeMethods.ReleaseDC(new HandleRef(this, Handle), new HandleRef(null, hdc));
						}

						catch (System.Threading.ThreadAbortException){throw;}
						catch (System.Threading.ThreadInterruptedException){throw;}
						catch (XThreadAbortException){throw;}


						catch(Exception ex)
						{
							this.ncPaintException = ex;
							BeginInvoke(new MethodInvoker(OnNCPaintException));
						}
					}

					// Call...the Control's built in WndProc..to do the actual painting 

					base.WndProc(ref m);

					// reentry is used because of above hack...

					if (reentry) 
					{
						try
						{
							try
							{
								hdc = NativeMethods.GetWindowDC(new HandleRef(this, Handle));
								using (Graphics g = Graphics.FromHdc(hdc))
								{
									// only one call per WmNcPaint
									DrawBorder(this.BorderStyle, BorderColor, g, new Rectangle(0, 0, rectWindow.Width, rectWindow.Height));
								}

								// close device context
								NativeMethods.ReleaseDC(new HandleRef(this, Handle), new HandleRef(null, hdc));
							}

							catch (System.Threading.ThreadAbortException){throw;}
							catch (System.Threading.ThreadInterruptedException){throw;}
							catch (XThreadAbortException){throw;}

							catch(Exception ex)
							{
								this.ncPaintException = ex;
								BeginInvoke(new MethodInvoker(OnNCPaintException));
							}
						}
						finally
						{
							this.inNCPaint = false;
						}
					}
				}					
				return;
			} // if (m.Msg == NativeMethods.WM_NCPAINT)


			/* This message is sent when the size and position of a window's client area must be calculated.
			 *   
			 * NOTE: is always sent before WM_NCPAINT
			 * Related Messages: WM_GETMINMAXINFO
			 * Related MSDN Articles: Using Window Frame Styles, Metrics of a Window Frame
			 * NOTE:  WM_NCCALCSIZE is sent frequently, so code should be very efficient
			 */
				
			if (m.Msg == NativeMethods.WM_NCCALCSIZE) 
			{					
				// original client area
				base.WndProc(ref m);
				if (BorderWidth != 0) 
				{// shrink the client area by the border width
					NativeMethods._NCCALCSIZE_PARAMS sz = (NativeMethods._NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NativeMethods._NCCALCSIZE_PARAMS));
					sz.NewRect.Top += BorderWidth;
					sz.NewRect.Left += BorderWidth;
					sz.NewRect.Bottom -= BorderWidth;
					sz.NewRect.Right -= BorderWidth;

					Marshal.StructureToPtr(sz, m.LParam, true);
				}
				return;

			} // if (m.Msg == NativeMethods.WM_NCCALCSIZE)

			// message not processed by our code => so it is given to the base class
			base.WndProc(ref m);
		} // void WndProc(ref Message m)  
			  
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
		}

		#region events

		#region override OnXXX

		void ILocalizationChangedSlot.OnLocalizationChanged(EventArgs e)
		{
			OnLocalizationChanged(e);
		}


		public event EventHandler LocalizationChanged;

		protected internal virtual void OnLocalizationChanged(EventArgs e)
		{
			if (LocalizationChanged != null)
				LocalizationChanged(this, e);
		}

		
		#endregion
		#endregion

#region BORDER

		private static Color MixColors (Color c1, Color c2, double mix)
		{
			double g = mix;
			return Color.FromArgb (
				(int)(c1.R * (1 - g) + c2.R * g),
				(int)(c1.G * (1 - g) + c2.G * g),
				(int)(c1.B * (1 - g) + c2.B * g));
		}

		/// <summary>
		/// Paints the borders given by Border3Dstyle.
		/// </summary>
		/// <param name="Style">specifies the 3D style of the border</param>
		/// <param name="BorderColor">specifies the color of the border</param>
		/// <param name="g">the drawing surface</param>
		/// <param name="r">the rectangle to draw the border for</param>
		private void DrawBorder (Border3DStyle Style, Color BorderColor, Graphics g, Rectangle r)
		{
			SolidBrush bCol = new SolidBrush (BorderColor); // the original color given
			
			// make the border brigther as the original, used for fill light edges of the rectangle
			SolidBrush bColLight;
			if (BorderColor.GetBrightness () > 0.6) 
			{	// vary light colors	
				bColLight  = new SolidBrush (MixColors (BorderColor, Color.White, 1));
			} 
			else 
			{				
				// mix some white with the color
				bColLight  = new SolidBrush (MixColors (BorderColor, Color.White, 0.5));
			}

			// make the border darker as the original, used for fill dark edges of the rectangle
			SolidBrush bColDark, bColDarkShade;
			if (BorderColor.GetBrightness () < 0.5) { // vary strong dark colors	
				bColDark = new SolidBrush (MixColors (BorderColor, Color.Black, 0.7));
				bColDarkShade = new SolidBrush (MixColors (BorderColor, Color.Black, 1));
			} 
			else 
			{
				bColDark = new SolidBrush (MixColors (BorderColor, Color.Black, 0.4));
				bColDarkShade = new SolidBrush (MixColors (BorderColor, Color.Black, 0.6));
			}
			switch (Style)
			{
				case Border3DStyle.Sunken:
					//Dark x Left Top
					g.FillRectangle (bColDark, r.Left, r.Top, r.Width, 1); //-
					g.FillRectangle (bColDark, r.Left, r.Top, 1, r.Height); //|
					//DarkShade x Right Bottom
					g.FillRectangle (bColDarkShade, r.Left + 1, r.Top + 1, r.Width - 2, 1); //-
					g.FillRectangle (bColDarkShade, r.Left + 1, r.Top + 1, 1, r.Height - 2); //|
					//Light x Right Top
					g.FillRectangle (bColLight, r.Right - 1, r.Top + 1, 1, r.Height - 1);  //|
					//Light x Left Bottom
					g.FillRectangle (bColLight, r.Left + 1, r.Bottom - 1, r.Width - 1, 1);  //-
					//Color x Right Top inner
					g.FillRectangle (bCol, r.Right - 2, r.Top + 2, 1, r.Height - 3); //|
					//Color x Left Bottom inner
					g.FillRectangle (bCol, r.Left + 2, r.Bottom - 2, r.Width - 3, 1); //-
					break;

				case Border3DStyle.Raised:
					//Left color x Top
					g.FillRectangle (bCol, r.Left, r.Top, r.Width - 1, 1); //-
					g.FillRectangle (bCol, r.Left, r.Top, 1, r.Height - 1); //|
					
					//Left Light x Top inner
					g.FillRectangle (bColLight, r.Left + 1, r.Top + 1, r.Width - 2, 1); //--
					g.FillRectangle (bColLight, r.Left + 1, r.Top + 1, 1, r.Height - 2); //||

					//Dark Shade x Right Bottom
					g.FillRectangle (bColDarkShade, r.Right - 1, r.Top, 1, r.Height); //|
					g.FillRectangle (bColDarkShade, r.Left, r.Bottom - 1, r.Width, 1); //-

					//Dark x Right Bottom inner
					g.FillRectangle (bColDark, r.Right - 2, r.Top + 1, 1, r.Height - 2); //|
					g.FillRectangle (bColDark, r.Left + 1, r.Bottom - 2, r.Width - 2, 1); //-
					break;

				case Border3DStyle.RaisedInner:
					//Light x Left Top
					g.FillRectangle (bColLight, r.Left, r.Top, r.Width - 1, 1); //-
					g.FillRectangle (bColLight, r.Left, r.Top, 1, r.Height - 1); //|
					
					//Dark x Right Bottom
					g.FillRectangle (bColDark, r.Right - 1, r.Top, 1, r.Height); //|
					g.FillRectangle (bColDark, r.Left, r.Bottom - 1, r.Width, 1); //-
					break;
					
				case Border3DStyle.SunkenOuter:
					//Dark x Left Top
					g.FillRectangle (bColDark, r.Left, r.Top, r.Width, 1); //-
					g.FillRectangle (bColDark, r.Left, r.Top, 1, r.Height); //|
					//Light x Right Top
					g.FillRectangle (bColLight, r.Right - 1, r.Top + 1, 1, r.Height - 1);  //|
					//Light x Left Bottom
					g.FillRectangle (bColLight, r.Left + 1, r.Bottom - 1, r.Width - 1, 1);  //-
					break;
			}

			bCol.Dispose();
			bColLight.Dispose();
			bColDark.Dispose();
			bColDarkShade.Dispose();
		}

		private void DrawBorder(BorderStyle Style, Color BorderColor, Graphics g, Rectangle r)
		{
			if (this.VisualStyleEnabled && VisualStyles.IsAppThemed) 
			{
				// to be visible in both styles
				BorderColor = DefaultBorderColor;
				bool handled = false;

				switch (Style)
				{
					// XP styles which are possible	
					case BorderStyle.Sunken:
					case BorderStyle.Raised:
					case BorderStyle.Etched:
                        using (Pen p = new Pen(BorderColor))
						g.DrawRectangle(p, r.Left, r.Top, r.Width-1, r.Height-1);

                        using (Pen p = new Pen(this.BackColor))
						g.DrawRectangle(p, r.Left+1, r.Top+1, r.Width-3, r.Height-3);
						handled = true;
						break;
				}

				if (handled) return;
			} // if (VisualStyleEnabled && VisualStyles.IsAppThemed) 

			switch (Style)
			{
				default:
					break;
				case BorderStyle.Dotted:
					r.Width -= 1;
					r.Height -= 1;
					g.DrawRectangle(new Pen(SystemColors.Control), r);
					using (Pen p2 = new Pen(BorderColor))
					{
						p2.DashStyle = DashStyle.Dot;
						g.DrawRectangle(p2, r);
					}
					break;
				case BorderStyle.Dashed:
					r.Width -= 1;
					r.Height -= 1;
					g.DrawRectangle(new Pen(SystemColors.Control), r);
					using (Pen p2 = new Pen(BorderColor))
					{
						p2.DashStyle = DashStyle.Dash;
						g.DrawRectangle(p2, r);
					}
					break;
				case BorderStyle.Sunken:
					if (BorderColor == Color.Black)
						BorderColor = SystemColors.Control;
					DrawBorder (Border3DStyle.Sunken, BorderColor, g, r);
					break;
				case BorderStyle.FixedSingle:
					r.Width -= 1;
					r.Height -= 1;
					g.DrawRectangle (new Pen(BorderColor), r);
					break;
				case BorderStyle.FixedDouble:
					Pen p = new Pen (BorderColor);
					g.DrawRectangle (p, r.Left, r.Top, r.Width - 1, r.Height - 1);
					g.DrawRectangle (p, r.Left + 1, r.Top + 1, r.Width - 3, r.Height - 3);
					p.Dispose ();
					break;
				case BorderStyle.Raised:
					if (BorderColor == Color.Black)
						BorderColor = SystemColors.Control;
					DrawBorder (Border3DStyle.Raised, BorderColor, g, r);
					break;
				case BorderStyle.RaisedThin:
					if (BorderColor == Color.Black)
						BorderColor = Color.FromArgb (SystemColors.Control.R, SystemColors.Control.G, SystemColors.Control.B);
					DrawBorder (Border3DStyle.RaisedInner, BorderColor, g, r);
					break;
				case BorderStyle.SunkenThin:
					if (BorderColor == Color.Black)
						BorderColor = Color.FromArgb (SystemColors.Control.R, SystemColors.Control.G, SystemColors.Control.B);
					DrawBorder (Border3DStyle.SunkenOuter, BorderColor, g, r);
					break;
				case BorderStyle.Etched:
					if (BorderColor == Color.Black) {							
						BorderColor = SystemColors.Control;
					}
					ControlPaint.DrawBorder3D (g, r, Border3DStyle.Etched);
					break;
				case BorderStyle.Bump:
					if (BorderColor == Color.Black) 
					{							
						BorderColor = SystemColors.Control;
					}
					using (SolidBrush b = new SolidBrush (BorderColor)) 
					{
						g.FillRectangle(b, r.Left, r.Top, r.Width, 4);
						g.FillRectangle(b, r.Left, r.Bottom - 4, r.Width, 4);
						g.FillRectangle(b, r.Left, r.Top, 4, r.Height);
						g.FillRectangle(b, r.Right - 4, r.Top, 4, r.Height);
					}
					DrawBorder (Border3DStyle.Raised, BorderColor, g, r);
					DrawBorder (Border3DStyle.Sunken, BorderColor, g, new Rectangle(r.Left + 4, r.Top + 4, r.Width - 8, r.Height -8));
					break;
			}
		} // private void DrawBorder(BorderStyle Style, Color BorderColor, Graphics g, Rectangle r) 
#endregion
	}
}
