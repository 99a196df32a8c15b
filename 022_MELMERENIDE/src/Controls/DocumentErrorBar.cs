/*
 * Draws a narrow vertical bar that summarises analyser results for a document. At the top is a
 * square status box filled according to the analyser state, and below it is a 2-pixel mark for
 * each error or warning, placed in proportion to its line within the row count. An
 * IDocumentErrorBarExchanger drives the bar. AnalyserStarted switches the box to the processing
 * colour. AnalyserFinished clears the list, reads the row count and hands the bar to GetErrors so
 * that entries can arrive through AddError, then picks the final state and lays out the marks.
 * DoResize turns lines into pixel rows and OnPaint only draws the stored rows. A mouse hit test
 * finds the mark under the pointer, shows its text as a tooltip, and a left click navigates to its
 * line.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
    public class DocumentErrorBar : MELMEREN.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Insets of the status box from the control edges; its side length is the client width
        /// minus the left and right insets, so the box is square and grows with the control width.
        /// </summary>
        private const int BoxTopSpan = 2;
        private const int BoxLeftSpan = 2;
        private const int BoxRightSpan = 2;
        /// <summary>
        /// Insets of the error and warning marks; a mark spans the client width minus both bar
        /// insets, and BarTopSpan shifts every mark down one pixel below the status box.
        /// </summary>
        private const int BarLeftSpan = 3;
        private const int BarRightSpan = 3;
        private const int BarTopSpan = 1;
        private const int BarBottomSpan = 1;

        /// <summary>
        /// Number of document rows the mark area stands for; it is the divisor of the
        /// pixels-per-row scale in DoResize.
        /// </summary>
        int rowTotalCount;

        System.Drawing.Brush errorBrush;
        System.Drawing.Brush warningBrush;
        

        System.Drawing.Brush okBrush;
        System.Drawing.Brush processingBrush;

        private Brush ErrorBrush {
            get { return this.errorBrush; }
        }

        private Brush WarningBrush {
            get { return this.warningBrush; }
        }

        private Brush OKBrush {
            get { return this.okBrush; }
        }

        private Brush ProcessingBrush {
            get { return this.processingBrush; }
        }

        private System.Windows.Forms.ToolTip toolTip1;

        private IDocumentErrorBarExchanger exchanger;
        private List<ErrorInfo> errors;
        private IComparer<ErrorInfo> positionComparer;

        /// <summary>
        /// One reported entry: text, line and kind are fixed at construction, while ScreenPosition
        /// is the pixel row assigned by DoResize and read by OnPaint and the hit test.
        /// </summary>
        private class ErrorInfo {
            private string errorText;
            private int line;
            private bool isWarning;
            public int ScreenPosition;

            public string ErrorText {
                get { return this.errorText; }
            }

            public int Line {
                get { return this.line; }
            }

            public bool IsWarning {
                get { return this.isWarning; }
            }

            public ErrorInfo(string errorText, int line, bool isWarning) {
                this.errorText = errorText;
                this.line = line;
                this.isWarning = isWarning;
            }
        }

        /// <summary>
        /// Hit-test comparer for List.BinarySearch, which passes a list element as x and the probe
        /// as y; the probe carries the mouse Y in its Line field. It matches when the mouse is on
        /// the mark's row or the row below, which fits the 2-pixel mark height: for a mark at 100,
        /// Y 100 and 101 give 0, Y 99 gives 1 so the search moves up, and Y 102 gives -1.
        /// </summary>
        private class ScreenPositionComparer : IComparer<ErrorInfo> {
            #region Comparer<ErrorInfo> Members

            public int Compare(ErrorInfo x, ErrorInfo y) {
                int val = y.Line;
                if (val < x.ScreenPosition) { return 1; }
                if ((val - 1) > x.ScreenPosition) { return -1; }

                return 0;
            }

            #endregion
        }

        /// <summary>
        /// Orders entries by ascending line; while the DoResize scale is positive this is also
        /// screen order, which the hit-test binary search relies on.
        /// </summary>
        private class PositionComparer : IComparer<ErrorInfo> {
            #region Comparer<ErrorInfo> Members

            public int Compare(ErrorInfo x, ErrorInfo y) {
                return x.Line - y.Line;
            }

            #endregion
        }

        /// <summary>
        /// Selects the status box colour in OnPaint; Inactive is both the initial state and the
        /// state without an exchanger.
        /// </summary>
        private enum AnalyserStateEnum { FinishedOK, FinishedHasErrors, FinishedHasWarnings, Processing, Inactive }
        private AnalyserStateEnum analyserState = AnalyserStateEnum.Inactive;

        #region ctor / dtor

        public DocumentErrorBar()
        {
            this.errorCount = 0;
            this.warningCount = 0;
            this.errorBrush = System.Drawing.Brushes.Red;
            this.warningBrush = System.Drawing.Brushes.Orange;

            this.okBrush = System.Drawing.Brushes.Green;
            this.analyserState = AnalyserStateEnum.Inactive;
            this.processingBrush = System.Drawing.Brushes.White;
            this.errors = new List<ErrorInfo>();
            this.positionComparer = new PositionComparer();

            this.exchanger = null;

            // The bar takes no focus, repaints on every resize, and erases its background inside
            // WM_PAINT to reduce flicker.
            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			this.InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
			// Unhooks from the exchanger so that it no longer holds delegates into this control
			// and cannot raise events into a disposed bar.
			if (disposing) {
                this.errors.Clear();
                this.errors = null;

                if (this.exchanger != null) {
                    this.exchanger.AnalyserFinished -= new EventHandler(exchanger_AnalyserFinished);
                    this.exchanger.AnalyserStarted -= new EventHandler(exchanger_AnalyserStarted);
                }
                this.exchanger = null;

                if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #endregion // ctor / dtor
#region Property Exchanger

        public IDocumentErrorBarExchanger Exchanger {
            get {
                return this.exchanger;
            }
            set {
                // Both event subscriptions move to the new exchanger; removing with a fresh
                // delegate works because delegates compare equal by target and method. Any change
                // clears the existing entries, and setting null also returns the box to the
                // inactive colour.
                if (this.exchanger != value) {
                    if (this.exchanger != null) {
                        this.exchanger.AnalyserFinished -= new EventHandler(exchanger_AnalyserFinished);
                        this.exchanger.AnalyserStarted -= new EventHandler(exchanger_AnalyserStarted);
                    }

                    this.exchanger = value;
                    if (this.exchanger != null) {
                        this.exchanger.AnalyserFinished += new EventHandler(exchanger_AnalyserFinished);
                        this.exchanger.AnalyserStarted += new EventHandler(exchanger_AnalyserStarted);
                    } else {
                        this.AnalyserState = AnalyserStateEnum.Inactive;
                    }
                    this.ClearErrors();
                }
            }
        }
				

#endregion // Property Exchanger

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container ();
			this.toolTip1 = new System.Windows.Forms.ToolTip (this.components);
			// 
			// DocumentErrorBar
			// 
			this.toolTip1.InitialDelay = 100;
			this.toolTip1.AutomaticDelay = 100;
			this.toolTip1.ReshowDelay = 100;
			this.Name = "DocumentErrorBar";
			this.Size = new System.Drawing.Size(248, 544);

		}
		#endregion

        /// <summary>
        /// Records one entry and bumps the matching counter. Unless sorting is suppressed, the list
        /// is re-sorted by line after every add so the hit test stays valid. A line beyond the
        /// current row count raises RowCount, which recomputes every mark position.
        /// </summary>
        public void AddError(string errorText, int line, bool isWarning) {
            this.errors.Add(new ErrorInfo(errorText, line, isWarning));
            if (isWarning) {
                this.warningCount++;
            } else {
                this.errorCount++;
            }

            if (this.supressSortAndInvalidate == false) {
                this.errors.Sort(this.positionComparer);
                if (line > this.rowTotalCount) {
                    this.RowCount = line;
                }

                // line up with cross-thread applications
                if ((this.IsHandleCreated) && (this.IsDisposed == false)) {
                    // BeginInvoke needs a window handle, hence the handle check; off the UI thread
                    // the repaint is queued onto it instead of touching the control directly.
                    if (this.InvokeRequired) {
                        this.BeginInvoke(new MethodInvoker(this.Invalidate));
                    } else {
                        this.Invalidate();
                    }
                }
            }
        }

		private int errorCount;
		private int warningCount;

        [System.ComponentModel.Browsable(false)]
            public int RowCount {
            get { return this.rowTotalCount; }
            // A new row count rescales all marks through DoResize; assigning the same value does
            // nothing.
            set {
                if (this.rowTotalCount != value) {
                    this.rowTotalCount = value;
                    this.DoResize();
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int WarningCount {
            get { return this.warningCount; }
        }

        [System.ComponentModel.Browsable(false)]
        public int ErrorCount {
            get { return this.errorCount; }
        }

        [System.ComponentModel.Browsable(false)]
        public bool HasErrors {
            get { return (this.ErrorCount > 0); }
        }

        [System.ComponentModel.Browsable(false)]
        public bool HasWarnings {
            get { return (this.WarningCount > 0); }
        }

        /// <summary>
        /// Paints from stored state only: first the status box in the state colour, then each entry
        /// as a 2-pixel band at its ScreenPosition, red for errors and orange for warnings with the
        /// constructor's brushes.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint (e);

            System.Drawing.Graphics g = e.Graphics;

            int width = this.ClientSize.Width - BoxLeftSpan - BoxRightSpan;

            Brush curBrush = null;
            switch (this.analyserState) {
                case AnalyserStateEnum.FinishedHasErrors : curBrush = this.ErrorBrush; break;
                case AnalyserStateEnum.FinishedHasWarnings : curBrush = this.WarningBrush; break;
                case AnalyserStateEnum.FinishedOK : curBrush = this.OKBrush; break;
                case AnalyserStateEnum.Inactive : curBrush = System.Drawing.SystemBrushes.Control; break;
                case AnalyserStateEnum.Processing : curBrush = this.ProcessingBrush; break;
            }
            Rectangle errRect = new Rectangle(BoxLeftSpan, BoxTopSpan, width, width);
            g.FillRectangle(curBrush, errRect);
            ControlPaint.DrawBorder3D(g, errRect, Border3DStyle.SunkenOuter);

            width = this.ClientSize.Width - BarLeftSpan - BarRightSpan;

            foreach (ErrorInfo error in errors) {
                if (error.IsWarning) {
                    curBrush = this.WarningBrush;
                } else {
                    curBrush = this.ErrorBrush;
                }

                g.FillRectangle(curBrush, BarLeftSpan, error.ScreenPosition, width, /* y+1-y+1+1*/ 2);
            }
        }

        ErrorInfo highlightErrorInfo = null;
        /// <summary>
        /// Entry under the mouse; cursor and tooltip change only when it changes, so repeated moves
        /// over the same mark do not reset the tooltip.
        /// </summary>
        ErrorInfo HighlightErrorInfo {
            get { return this.highlightErrorInfo; }
            set {
                if (this.highlightErrorInfo != value) {
                    this.highlightErrorInfo = value;
                    if (value != null) {
                        this.Cursor = Cursors.Hand;
                        this.toolTip1.SetToolTip(this, value.ErrorText);
                    } else {
                        this.Cursor = Cursors.Default;
                        this.toolTip1.SetToolTip(this, string.Empty);
                    }
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e) {
            base.OnMouseLeave (e);

            // Leaving the control drops the highlight, which restores the default cursor and
            // clears the tooltip.
            this.HighlightErrorInfo = null;
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove (e);

            if (this.errors.Count > 0) {
                // The probe reuses the line slot to carry the mouse Y for ScreenPositionComparer;
                // BinarySearch returns a negative value when no mark covers that row, and that
                // clears the highlight.
                int val = this.errors.BinarySearch(new ErrorInfo(null, e.Y, false), new ScreenPositionComparer());

                if (val > -1 && val < this.errors.Count) {
                    this.HighlightErrorInfo = this.errors[val];
                } else {
                    this.HighlightErrorInfo = null;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown (e);

            // Only a left click on a highlighted mark navigates, and only while an exchanger is
            // attached.
            if ((e.Button == MouseButtons.Left) && (this.HighlightErrorInfo != null)) {
                if (this.Exchanger != null) {
                    this.Exchanger.NavigateLine(this.HighlightErrorInfo.Line);
                }                
            }
        }

        /// <summary>
        /// Rebuilds the list after an analyser run, with layout suspended throughout. It clears the
        /// entries and assigns the row count to the field directly, so no intermediate resize runs.
        /// It then collects entries through the exchanger and sorts them once by line. Errors win
        /// over warnings when choosing the state, otherwise the state is OK, and finally the marks
        /// are laid out and repainted.
        /// </summary>
        private void exchanger_AnalyserFinished(object sender, EventArgs e) {
            base.SuspendLayout();
            this.ClearErrors();

            try {
                this.supressSortAndInvalidate = false;
                this.rowTotalCount = this.exchanger.GetRowCount;
                this.exchanger.GetErrors(this);
                this.errors.Sort(this.positionComparer);
            } finally {
                this.supressSortAndInvalidate = false;
            }

            if (this.HasErrors) {
                this.AnalyserState = AnalyserStateEnum.FinishedHasErrors;
            } else if (this.HasWarnings) {
                this.AnalyserState = AnalyserStateEnum.FinishedHasWarnings;
            } else {
                this.AnalyserState = AnalyserStateEnum.FinishedOK;
            }

            this.DoResize();
            base.ResumeLayout();
        }

        private void DoResize() {
            int width = this.ClientSize.Height - this.ClientSize.Width - 1 - 1 - BoxTopSpan - BoxLeftSpan - BoxRightSpan;

            double quota = ((double) width) / this.rowTotalCount;

            foreach (ErrorInfo error in this.errors) {
                error.ScreenPosition = (int) (error.Line * quota) + 
                    (this.ClientSize.Width - BoxLeftSpan - BoxRightSpan /* variable box heigth */) + BarTopSpan + BoxLeftSpan;

            }
            // line up with cross-thread applications
            if ((this.IsHandleCreated) && (this.IsDisposed == false)) {
                if (this.InvokeRequired) {
                    this.BeginInvoke(new MethodInvoker(this.Invalidate));
                } else {
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Mark positions depend on both client dimensions, so every size change recomputes them.
        /// </summary>
        protected override void  OnSizeChanged(EventArgs e) {
            base.OnSizeChanged (e);

            this.DoResize();
        }

        /// <summary>
        /// While a run is in progress the box shows the processing colour; existing marks stay
        /// until the run finishes.
        /// </summary>
        private void exchanger_AnalyserStarted(object sender, EventArgs e) {
            this.AnalyserState = AnalyserStateEnum.Processing;
        }

        private AnalyserStateEnum AnalyserState {
            get {
                return this.analyserState;
            }
            set {
                // Repaints only on an actual state change, marshalled to the UI thread like the
                // other invalidations.
                if (this.analyserState != value) {
                    this.analyserState = value;
                    // line up with cross-thread applications
                    if ((this.IsHandleCreated) && (this.IsDisposed == false)) {
                        if (this.InvokeRequired) {
                            this.BeginInvoke(new MethodInvoker(this.Invalidate));
                        } else {
                            this.Invalidate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When true, AddError skips its per-entry sort, row-count growth and repaint.
        /// </summary>
        private bool supressSortAndInvalidate;

		/// <summary>
		/// Resets the counters and entries and repaints; the row count and the current highlight
		/// are left as they are.
		/// </summary>
		public void ClearErrors() {
			this.errorCount = 0;
			this.warningCount = 0;
			this.errors.Clear();
            
            // line up with cross-thread applications
            if ((this.IsHandleCreated) && (this.IsDisposed == false)) {
                if (this.InvokeRequired) {
                    this.BeginInvoke(new MethodInvoker(this.Invalidate));
                } else {
                    this.Invalidate();
                }
            }

        }
    }
}
