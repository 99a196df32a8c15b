/*
 * Owner-drawn label that draws markup text through a MarkupStringPainter it owns, with margins,
 * nine-way alignment, optional word wrap and auto-sizing. Property setters and the font, text and
 * layout events call AdjustSize, which measures the text when AutoSize is on or when forced. It
 * caches the measurement in textSize and resizes the control in line with its dock style. The
 * inMeasure flag stops the layout pass raised by that resize from re-entering AdjustSize. When
 * AutoSize is off, TextSize measures on demand and keeps the result until the next AdjustSize call
 * clears textMeasured.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace MELMEREN.Windows.Forms
{
	public class MarkupLabel : ControlBase
	{
		[Flags]
		private enum InternalOptions
		{
			None     = 0x0,
			WordWrap = 0x01,
			AutoSize = 0x02
		}

		/// <summary>
		/// Bit set that holds the WordWrap and AutoSize options.
		/// </summary>
		private InternalOptions internalOpts;
		private int maxWidth;
		private bool ignoreLeadingWhitespaces;
		/// <summary>
		/// True when textSize is current. Cleared whenever AdjustSize runs without measuring.
		/// </summary>
		private bool textMeasured;
		/// <summary>
		/// Set while AdjustSize assigns Size, so the OnLayout call that the assignment raises does
		/// not measure again.
		/// </summary>
		private bool inMeasure;
		private bool focusable = true;
		private readonly MarkupStringPainter painter = new MarkupStringPainter();
		private Size textSize = Size.Empty;
		private Point marginTopLeft = new Point(0, 0);
		private Point marginBottomRight = new Point(0, 0);
		private ContentAlignment textAlign = ContentAlignment.TopLeft;

		public MarkupLabel()
			: base()
		{
			// UserPaint with AllPaintingInWmPaint and DoubleBuffer lets OnPaint draw everything
			// off-screen, and ResizeRedraw repaints the whole control after a resize.
			SetStyle(
				ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw |
				ControlStyles.SupportsTransparentBackColor |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.DoubleBuffer, true);
		}

		[DefaultValue(true)]
		[Category("Appearance")]
		public bool Focusable
		{
			get
			{
				return focusable;
			}
			set
			{
				if (focusable != value)
				{
					focusable = value;
					// Selectable decides whether the label can take focus, for example through
					// tabbing.
					SetStyle(ControlStyles.Selectable, value);
				}
			}
		}

		[DefaultValue(false)]
		public bool WordWrap
		{
			get
			{
				return (internalOpts & InternalOptions.WordWrap) != 0;
			}
			set
			{
				if (value == ((internalOpts & InternalOptions.WordWrap) != 0))
					return;

				if (value)
					internalOpts |= InternalOptions.WordWrap;
				else
					internalOpts &= ~InternalOptions.WordWrap;

				// Wrapping changes the width passed to the painter in GetPaintSize, so the text is
				// measured again.
				AdjustSize(false);

				FireWordWrapChanged(EventArgs.Empty);
			}
		}

		[Browsable(false)]
		public Size TextSize
		{
			get
			{
				// Without AutoSize, AdjustSize(false) does not measure, so this forces a
				// measurement and caches it.
				if (!textMeasured)
					AdjustSize(true);
				return textSize;
			}
		}

		[DefaultValue(false)]
		public Point MarginTopLeft
		{
			get
			{
				return marginTopLeft;
			}
			set
			{
				if (value != marginTopLeft)
				{
					marginTopLeft = value;
					AdjustSize(false);
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public Point MarginBottomRight
		{
			get
			{
				return marginBottomRight;
			}
			set
			{
				if (value != marginBottomRight)
				{
					marginBottomRight = value;
					AdjustSize(false);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Arguments are left, right, top, bottom. They are stored as top-left (l, t) and
		/// bottom-right (r, b).
		/// </summary>
		public void SetMargin(int l, int r, int t, int b)
		{
			marginTopLeft = new Point(l, t);
			marginBottomRight = new Point(r, b);
			AdjustSize(false);
			Invalidate();
		}

		[DefaultValue(true)]
		public bool EnableMarkers
		{
			get
			{
				return painter.EnableMarkers;
			}
			set
			{
				if (painter.EnableMarkers != value)
				{
					painter.EnableMarkers = value;
					AdjustSize(false);
					Invalidate();
				}
			}
		}

		[DefaultValue(false)]
		public bool AutoSize
		{
			get
			{
				return (internalOpts & InternalOptions.AutoSize) != 0;
			}
			set
			{
				if (value == ((internalOpts & InternalOptions.AutoSize) != 0))
					return;

				if (value)
					internalOpts |= InternalOptions.AutoSize;
				else
					internalOpts &= ~InternalOptions.AutoSize;

				// Marks the width and height as fixed while auto-sizing, so they are not scaled
				// independently of the measured text.
				SetStyle(ControlStyles.FixedWidth | ControlStyles.FixedHeight, value);
				AdjustSize(false);
				FireAutoSizeChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(0)]
		public int MaxWidth
		{
			get
			{
				return maxWidth;
			}
			set
			{
				if (value != maxWidth)
				{
					maxWidth = value;
					AdjustSize(false);
					OnAutoSizeChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(false)]
		public bool IgnoreLeadingWhitespaces
		{
			get
			{
				return ignoreLeadingWhitespaces;
			}
			set
			{
				if (value != ignoreLeadingWhitespaces)
				{
					ignoreLeadingWhitespaces = value;
					AdjustSize(false);
					OnAutoSizeChanged(EventArgs.Empty);
				}
			}
		}

		protected virtual void OnWordWrapChanged(EventArgs e)
		{
		}

		protected virtual void OnAutoSizeChanged(EventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Top-left text is drawn at the top-left margin plus the border, in the area from
			// GetPaintSize, without needing a measurement first.
			Point clientArea = marginTopLeft;
			clientArea.X += BorderWidth;
			clientArea.Y += BorderWidth;

			if (TextAlign == ContentAlignment.TopLeft)
			{
				painter.Paint(e.Graphics, Text, Font, ForeColor, clientArea, GetPaintSize(), LineAlignment, ignoreLeadingWhitespaces);
			}
			else
			{
				// The other alignments place the measured block inside the client area. The
				// measurement already includes margins and borders.
				Size measuredTextSize = TextSize;
				Point textPos = Point.Empty;

				switch (TextAlign)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						textPos.X = marginTopLeft.X;
						break;
					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						// Centred text example: a 100-pixel client width and 60-pixel text give X
						// = 20 plus the left margin. If the text is wider than the client area, X
						// can become negative.
						textPos.X = (ClientWidth - measuredTextSize.Width) / 2 + marginTopLeft.X;
						break;
					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						// Right example: client width 100, measured width 60, left margin 4 gives
						// X = 44.
						textPos.X = ClientWidth - measuredTextSize.Width + marginTopLeft.X;
						break;
				}

				switch (TextAlign)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.TopCenter:
					case ContentAlignment.TopRight:
						textPos.Y = marginTopLeft.Y;
						break;
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.MiddleRight:
						// Middle example: client height 40, measured height 20, top margin 2 gives
						// Y = 12.
						textPos.Y = (ClientHeight - measuredTextSize.Height) / 2 + marginTopLeft.Y;
						break;
					case ContentAlignment.BottomLeft:
					case ContentAlignment.BottomCenter:
					case ContentAlignment.BottomRight:
						textPos.Y = ClientHeight - measuredTextSize.Height + marginTopLeft.Y;
						break;
				}

				// Removing the margins leaves the text size plus both borders as the area passed
				// to the painter. The border is then added to the position.
				measuredTextSize.Width -= marginTopLeft.X + marginBottomRight.X;
				measuredTextSize.Height -= marginTopLeft.Y + marginBottomRight.Y;
				textPos.X += BorderWidth;
				textPos.Y += BorderWidth;

				painter.Paint(e.Graphics, Text, Font, ForeColor, textPos, measuredTextSize, LineAlignment, ignoreLeadingWhitespaces);
			}

			// The focus rectangle is drawn last, over the text, and only when keyboard focus cues
			// are shown.
			if (Focused && ShowFocusCues)
				ControlPaint.DrawFocusRectangle(e.Graphics, ClientRectangle);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Repaints so the focus rectangle appears.
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			// Repaints so the focus rectangle is removed.
			Invalidate();
		}

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues(e);
			if (e.ChangeFocus)
				Invalidate();
		}

		/// <summary>
		/// Raises the <see cref="Control.FontChanged"/> event.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			AdjustSize(false);
			Invalidate();
		}

		/// <summary>
		/// Raises the Layout event.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);

			// Skipped while AdjustSize is setting Size, because that assignment raises layout
			// again.
			if (AutoSize && !inMeasure)
			{
				AdjustSize(false);
				Invalidate();
			}
		}

		/// <summary>
		/// Raises the TextChanged event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			AdjustSize(false);
			Invalidate();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The painter belongs to this label and is disposed with it.
				painter.Dispose();
			}
			base.Dispose(disposing);
		}

		private Size GetPaintSize()
		{
			// Returns the client size minus the margins. A positive MaxWidth replaces the width.
			// With WordWrap off, the width becomes int.MaxValue, so no width limit is passed.
			// Example: client 200x50 with margins (5,3) and (5,3) gives 190x44. MaxWidth 150 gives
			// a width of 140.
			Size result = ClientSize;
			result.Width -= marginTopLeft.X + marginBottomRight.X;
			result.Height -= marginTopLeft.Y + marginBottomRight.Y;
			if (maxWidth > 0)
				result.Width = maxWidth - marginTopLeft.X - marginBottomRight.X;
			if ((internalOpts & InternalOptions.WordWrap) == 0)
				result.Width = int.MaxValue;
			return result;
		}

		/// <summary>
		/// Determines text alignment of a label control.
		/// </summary>
		public ContentAlignment TextAlign
		{
			get
			{
				return textAlign;
			}
			set
			{
				if (textAlign != value)
				{
					textAlign = value;
					AdjustSize(false);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Measures when AutoSize is on or force is true, then adds both margins and the border on
		/// each side. Example: measured 80x16, top-left margin (2,1), bottom-right margin (3,1),
		/// border 1 gives 87x20. The resize keeps the docked dimension: width for Top/Bottom,
		/// height for Left/Right, and the whole current size for Fill.
		/// </summary>
		private void AdjustSize(bool force)
		{
			if (!IsDisposed)
			{
				if (AutoSize || force)
				{
					// Set before measuring, so TextSize will not measure again after this pass.
					textMeasured = true;
					using (Graphics gfx = CreateGraphics())
						textSize = painter.Measure(
							gfx, Text,
							Font, ForeColor,
							marginTopLeft,
							GetPaintSize(),
							LineAlignment, ignoreLeadingWhitespaces);
					textSize.Height += marginBottomRight.Y + BorderWidth;
					textSize.Width += marginBottomRight.X + BorderWidth;
					textSize.Height += marginTopLeft.Y + BorderWidth;
					textSize.Width += marginTopLeft.X + BorderWidth;
					if (AutoSize)
					{
						inMeasure = true;
						Size newSize = textSize;
						switch (Dock)
						{
							case DockStyle.Top:
							case DockStyle.Bottom:
								newSize.Width = Width;
								break;
							case DockStyle.Left:
							case DockStyle.Right:
								newSize.Height = Height;
								break;
							case DockStyle.Fill:
								newSize = Size;
								break;
						}
						Size = newSize;
						inMeasure = false;
					}
				}
				else
					textMeasured = false;
			}
			else
				textMeasured = false;
		}

		/// <summary>
		/// Maps the horizontal part of TextAlign to the painter's line alignment. Values outside
		/// the nine named alignments throw.
		/// </summary>
		private StringAlignment LineAlignment
		{
			get
			{
				switch (textAlign)
				{
					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						return StringAlignment.Center;
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						return StringAlignment.Near;
					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						return StringAlignment.Far;
				}
				throw new InvalidOperationException(textAlign.ToString());
			}
		}

		private void FireWordWrapChanged(EventArgs e)
		{
			OnWordWrapChanged(e);
		}

		private void FireAutoSizeChanged(EventArgs e)
		{
			OnAutoSizeChanged(e);
		}
	}
}
