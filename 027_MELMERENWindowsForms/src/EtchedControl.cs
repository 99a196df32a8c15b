/*
 * Draws an etched line, a dark line with a light line one pixel beside it, horizontally or
 * vertically, with optional text set into a horizontal line. Text, font and orientation changes
 * measure the text through GDI into textSize and minSize. EnsureMinSize then forces the control's
 * thickness to minSize, and OnPaint uses the cached textSize to leave a gap in the line for the
 * text.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using MELMEREN.Win32;
namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A header style control
	/// </summary>
	public class EtchedControl : Control
	{
        /// <summary>
        /// Thickness across the line: 2 for the two pixel lines alone, or the measured text height
        /// (or width) plus 2.
        /// </summary>
        int minSize=2;
		private const int textMargin = 20;

		public EtchedControl()
		{
			etchedStyle = EtchedStyle.Horizontal;

			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
		}

        protected override void OnResize(EventArgs e)
        {
			EnsureMinSize();

			Invalidate();
            base.OnResize (e);
        }

		/// <summary>
		/// Sets the height (horizontal) or width (vertical) to exactly minSize, so the thickness
		/// follows the text rather than the layout.
		/// </summary>
		void EnsureMinSize()
		{
			if (this.EtchedStyle==EtchedStyle.Horizontal)
			{
				this.Height=minSize;
			}
			else
			{
				this.Width=minSize;
			}
		}

        protected override void OnFontChanged(EventArgs e)
        {
			CalcMinSize();
			Invalidate();
			base.OnFontChanged (e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
			CalcMinSize();
			Invalidate();
            base.OnTextChanged (e);
        }

		Size textSize=Size.Empty;
		/// <summary>
		/// Measures Text as a single line, or with no text resets to the bare two-pixel thickness.
		/// It must rerun after any text, font or orientation change because OnPaint reads the
		/// cached textSize.
		/// </summary>
		void CalcMinSize()
		{
			if (Text!=null && Text.Length>0)
			{
				using (Graphics g=this.CreateGraphics())
				{
					textSize=Win32.Utilities.GDIMeasureText
						(g, this.Font, Text, Size.Empty,
						Win32.Utilities.DrawTextFlags.DT_SINGLELINE,
						0, 0, 0); // wParam, lParam, lpDTP

					if (this.EtchedStyle==EtchedStyle.Horizontal)
					{
						minSize=textSize.Height+2;
					}
					else
					{
						minSize=textSize.Width+2;
					}
				}

			}
			else
			{
				minSize=2;
				textSize=Size.Empty;
			}
			EnsureMinSize();
		}

		/// <summary>
		/// Gap kept on each side of the text: a font height of 13 gives 13*3/4 = 9 pixels by
		/// integer division.
		/// </summary>
		private int margin
		{
			get	{ return this.Font.Height*3/4; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.EtchedStyle==EtchedStyle.Horizontal)
			{
				int textLeft=0;

				// Centres the pair of lines: Height 15 gives y = 7, so the dark line is on row 7
				// and the light line on row 8.
				int y=(int)Math.Floor((this.Height-1.0f)/2);

				int[] pts=null;
				if (Text!=null && Text.Length>0)
				{
					switch (textAlign)
					{
						case StringAlignment.Near:
							textLeft=textMargin;
							break;
						case StringAlignment.Far:
							textLeft=this.Width-textSize.Width-textMargin-margin;
							break;
						case StringAlignment.Center:
							textLeft=(this.Width-textSize.Width)/2;
							break;
					}

					// Start and end x values, one pair per line segment. With Near alignment,
					// margin 9 and text width 50 this is {0, 10, 78, Width-1}, leaving the gap
					// 11..77 around text drawn from x = 20.
					pts=new int[]{0, textLeft-margin-1,
									 textLeft+textSize.Width+margin - 1, Width-1};

				}
				else
				{
					pts=new int[]{0, Width-1};
				}
			
				// Each pass draws one segment dark, then light one row lower, which gives the
				// etched look.
				for (int i=0;i<pts.Length;i+=2)
				{
					e.Graphics.DrawLine(System.Drawing.SystemPens.ControlDark,
						pts[i], y, pts[i+1], y);

					e.Graphics.DrawLine(System.Drawing.SystemPens.ControlLightLight,
						pts[i], y+1, pts[i+1], y+1);
				}

				if (Text!=null && Text.Length>0)
				{
					Rectangle textRect=new Rectangle(textLeft, 0, textSize.Width, this.Height);
					Win32.Utilities.GDIDrawText(e.Graphics, Font, Text, textRect,
						this.ForeColor, this.BackColor, 
						Win32.Utilities.DrawTextFlags.DT_SINGLELINE,
						0, 0, 0); // wParam, lParam, lpDTP
				}
			}
			else
			{
				int x=(int)Math.Floor((this.Width-1.0f)/2);
				e.Graphics.DrawLine(System.Drawing.SystemPens.ControlDark,
					x, 0, x, Height-1);

				e.Graphics.DrawLine(System.Drawing.SystemPens.ControlLightLight,
					x+1, 0, x+1, Height-2);
				e.Graphics.DrawLine(System.Drawing.SystemPens.ControlLightLight,
					x+1, Height-1, x+1, Height-1);

				if (Text!=null && Text.Length>0)
				{
					throw new NotImplementedException("Vertical text is not implemented.");
				}
			}
		}

		EtchedStyle etchedStyle;
        [System.ComponentModel.Category("Appearance")]
        public EtchedStyle EtchedStyle
		{
			get { return etchedStyle; }
            set
            {
                if (etchedStyle != value)
                {
                    etchedStyle = value;
					// Orientation swaps which dimension is the thickness, so the text is
					// re-measured and the size reapplied.
					CalcMinSize();
                }
            }
		}

		StringAlignment textAlign;
        [System.ComponentModel.Category("Appearance"), System.ComponentModel.DefaultValue(typeof(StringAlignment), "Near")]
        public StringAlignment TextAlign
		{
			get { return textAlign; }
            set
            {
                if (textAlign != value)
                {
                    textAlign = value;
                    Invalidate(false);
                }
            }
		}
	}
}
