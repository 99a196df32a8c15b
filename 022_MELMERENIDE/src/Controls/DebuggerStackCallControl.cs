/*
 * Shows the debugger's call stack as an owner-drawn list with one row per frame, and folds each
 * run of frames without debug info into a single placeholder row unless ShowNonUserCode is on.
 * Debugger and project events only set a pending-load flag or move row markers. The rebuild in
 * LoadDebugStackCall runs later, from a paint, a visibility change or the flag's setter, and only
 * while visible and stopped. Each row copies its frame's data when built and formats its text from
 * the control's current flags. Those flags are read from user settings in OnLoad and saved
 * whenever the control is hidden.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using MELMEREN.Windows.Forms;
	using MELMEREN.Localization;
	using MELMEREN.IDE.Debugger;
	using MELMEREN.IDE.Services;
	using MELMEREN.XUtility;

	public class DebuggerStackCallControl : MELMEREN.Windows.Forms.UserControl
	{
		/// <summary>
		/// Owner-drawn list. Each entry is a DebugStackFrameListItem whose own DrawItem and
		/// MeasureItem do the painting and sizing.
		/// </summary>
		private MELMEREN.Windows.Forms.ListBox		    lbStackCallView;
		private System.ComponentModel.Container components = null;
        private IProjectService projectService;
        /// <summary>
        /// Both services are resolved once in the constructor, and their events are unsubscribed
        /// again in Dispose.
        /// </summary>
        private IDebugger debugger;
        /// <summary>
        /// Pending-rebuild flag. It is set when the stack should be reloaded and cleared by
        /// CheckLoadDebugInfo only after a load runs, so a stop that arrives while the control is
        /// hidden is served when it is next shown or painted.
        /// </summary>
        private bool forceLoadingDebugInfo;
		
		/// <summary>
		/// Display flags read by DebugStackFrameListItem.ToString at draw time. These initializers
		/// only apply until OnLoad replaces them from user settings.
		/// </summary>
		private bool showLineNumbers   = true;
		private bool showParameters    = true;
		private bool showParameterValues    = true;
		private bool showByteOffsets;
		private bool showParameterTypes;
	    private bool showNonUserCode;
		private bool showModuleNames;
		
		public DebuggerStackCallControl()
		{
			InitializeComponent();

		    // Gives Ctrl+C copy and Enter-as-double-click on the list.
		    lbStackCallView.KeyDown += lbStackCallView_KeyDown;
            debugger = debugger = (IDebugger)XServiceManager.Services.GetService(typeof(IDebugger));
            if (debugger != null)
            {
                // Terminated shares the Started handler: in both cases the stack on screen no
                // longer belongs to a stopped process, so the execution-point marks are cleared
                // and any pending load is dropped.
                debugger.CurrentThreadChanged += debugger_CurrentThreadChanged;
                debugger.CurrentStackFrameChanged += debugger_CurrentStackFrameChanged;
                debugger.HexDisplayModeChanged += debugger_HexDisplayModeChanged;
                debugger.Stopped += debugger_Stopped;
                debugger.Started += debugger_Started;
                debugger.Terminated += debugger_Started;
                
                // Aligns the control with a session that already existed when it was created. A
                // stopped session schedules a load; any other state is treated like a start.
                if (debugger.IsDebugging && debugger.IsStopped)
                {
                    debugger_Stopped(this, EventArgs.Empty);
                }
                else
                {
                    debugger_Started(this, EventArgs.Empty);
                }
            }

			// ProjectChanged empties the list, since the frames shown belong to the previous
			// project.
			projectService = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			if (projectService != null)
			{
                projectService.ProjectChanged += service_ProjectChanged;
            }
			
			BackColor = Color.White;
		}


		#region Properties

        /// <summary>
        /// The DefaultValue here matches the White set at the end of the constructor.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "White")]
        public override Color BackColor
		{
			get { return base.BackColor; }
			set { base.BackColor = value; }
		}

		/// <summary>
		/// Text-only flags just remeasure rows, because ToString reads the flag on every draw. Each
		/// setter does nothing when the value is unchanged; the same pattern repeats for the flags
		/// below.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowLineNumbers
		{
			get 
			{ 
				return showLineNumbers; 
			}
			set 
			{
				if (showLineNumbers != value)
				{
					showLineNumbers = value;
					lbStackCallView.RemeasureContent();
				}
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(false)]
		public bool ShowByteOffsets
		{
			get 
			{ 
				return showByteOffsets; 
			}
			set 
			{
				if (showByteOffsets != value)
				{
					showByteOffsets = value;
					lbStackCallView.RemeasureContent();
				}
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowParameters
		{
			get
			{ 
				return showParameters; 
			}
			set 
			{
				if (showParameters != value)
				{
					showParameters = value;
					lbStackCallView.RemeasureContent();
				}
			}
		}

        [DefaultValue(true)]
        [Category("Appearance")]
        public bool ShowParameterValues
        {
            get
            { 
	            return showParameterValues; 
            }
            set 
		    {
			    if (showParameterValues != value)
			    {
				    showParameterValues = value;
                lbStackCallView.RemeasureContent();
			    }
            }
        }

		[Category("Appearance")]
		[DefaultValue(false)]		
		public bool ShowParameterTypes
		{
			get
			{ 
				return showParameterTypes; 
			}
			set 
			{
				if (showParameterTypes != value)
				{
					showParameterTypes = value;
					lbStackCallView.RemeasureContent();
				}
			}
		}

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool ShowNonUserCode
        {
            get 
            { 
                return showNonUserCode; 
            }
            set 
            {
                // Unlike the other flags, this one changes which frames get rows, not how rows
                // read, so it schedules a full rebuild instead of a remeasure.
                if (showNonUserCode != value)
                {
	                showNonUserCode = value;
                    RepopulateList();
                }
            }
        }        

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool ShowModuleNames
        {
            get 
            { 
                return showModuleNames; 
            }
            set 
            {
                if (showModuleNames != value)
                {
                    showModuleNames = value;
                    lbStackCallView.RemeasureContent();
                }
            }
        }		
		#endregion 

        /// <summary>
        /// Handles both Started and Terminated. Rows are kept but lose their execution-point mark,
        /// and a pending rebuild is cancelled so no load runs against a running or ended session;
        /// Invalidate repaints the icons.
        /// </summary>
        private void debugger_Started(object sender, EventArgs e)
        {
            ForceLoadingDebugInfo = false;
            foreach (DebugStackFrameListItem item in lbStackCallView.Items)
            {
                item.isOnTop = false;
            }
            lbStackCallView.Invalidate();
        }

        /// <summary>
        /// Setting true tries a rebuild at once. CheckLoadDebugInfo declines when the control is
        /// hidden or the debugger is not stopped, and the flag then stays set for a later paint or
        /// visibility change. Setting false only cancels.
        /// </summary>
        private bool ForceLoadingDebugInfo
        {
            get
            {
                return forceLoadingDebugInfo;
            }
            set
            {
                forceLoadingDebugInfo = value;
                if (value)
                {
                    CheckLoadDebugInfo();
                }
            }
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			// Paint doubles as a trigger for a deferred rebuild, so a stop that happened while the
			// control was hidden is loaded as soon as the control is drawn.
			CheckLoadDebugInfo();
			base.OnPaint(e);
		}
		
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			CheckLoadDebugInfo();
			
			// Settings are saved on every hide, under the same key and value names that OnLoad
			// reads, so the two lists must be kept in step.
			if (!Visible)
			{
				XUserSettings.Key key = XUserSettings.OpenKey("MELMEREN.IDE.Controls.DebuggerStackCallControl");
				
				key.SetBooleanValue("ShowLineNumbers", showLineNumbers);
				key.SetBooleanValue("ShowByteOffsets", showByteOffsets);
				key.SetBooleanValue("ShowParameters", showParameters);
				key.SetBooleanValue("ShowModuleNames", showModuleNames);
				key.SetBooleanValue("ShowParameterValues", showParameterValues);
				key.SetBooleanValue("ShowParameterTypes", showParameterTypes);
				key.SetBooleanValue("ShowNonUserCode", showNonUserCode);
			}
		}

        private void service_ProjectChanged(object sender, EventArgs e)
        {
            lbStackCallView.Items.Clear();
        }

        /// <summary>
        /// The only path into LoadDebugStackCall. Because the flag is cleared only after a load, a
        /// refused attempt stays pending. The IsDisposed check keeps frames from being read from a
        /// debugger that has been disposed.
        /// </summary>
        private void CheckLoadDebugInfo()
        {
            if (IsVisibleExtended && forceLoadingDebugInfo && debugger != null && debugger.IsStopped && !debugger.IsDisposed)
            {
                LoadDebugStackCall();
                forceLoadingDebugInfo = false;
            }
        }

		protected override void OnLoad(EventArgs e)
		{

			XUserSettings.Key key = XUserSettings.OpenKey("MELMEREN.IDE.Controls.DebuggerStackCallControl");
			
			// Fields are set directly rather than through the properties, so no remeasure or
			// rebuild is triggered here. The fallback values match the field initializers and
			// DefaultValue attributes.
			showLineNumbers     = key.GetBooleanValue("ShowLineNumbers", true);
			showByteOffsets     = key.GetBooleanValue("ShowByteOffsets", false);
			showParameters      = key.GetBooleanValue("ShowParameters", true);
			showModuleNames     = key.GetBooleanValue("ShowModuleNames", false);
			showParameterValues = key.GetBooleanValue("ShowParameterValues", true);
			showParameterTypes  = key.GetBooleanValue("ShowParameterTypes", false);
			showNonUserCode     = key.GetBooleanValue("ShowNonUserCode", false);
			
			base.OnLoad (e);
		}

        /// <summary>
        /// Public entry for a full rebuild. It only sets the pending flag, so the rebuild may wait
        /// until the control is visible and the debugger is stopped.
        /// </summary>
        public void RepopulateList()
        {
            ForceLoadingDebugInfo = true;
        }
		
		/// <summary>
		/// Factory hooks for subclasses. Returning null from either makes LoadDebugStackCall skip
		/// that frame.
		/// </summary>
		protected virtual DebugStackFrameListItem CreateNonUserCodeItem(IStackFrame stackFrame)
		{
			return new NonUserCodeListItem(this, stackFrame);
		}
		
		protected virtual DebugStackFrameListItem CreateListItem(IStackFrame stackFrame)
		{
			return new DebugStackFrameListItem(this, stackFrame);
		}

        /// <summary>
        /// Rebuilds all rows from debugger.CurrentStackFrames. Frames are visited in collection
        /// order and each row is inserted at index 0, so the collection's last frame becomes the
        /// first row. Frames with debug info, or every frame when ShowNonUserCode is on, get their
        /// own row; each run of consecutive frames without debug info gets one placeholder row.
        /// </summary>
        private void LoadDebugStackCall()
        {
            if (debugger == null)
                return;

            // BeginUpdate and EndUpdate suppress repaints while rows are cleared and inserted, and
            // both return paths below reach EndUpdate.
            lbStackCallView.BeginUpdate();
            lbStackCallView.Items.Clear();

            IStackFrameCollection stackFrameCollection = debugger.CurrentStackFrames;
            if (stackFrameCollection == null)
            {
                lbStackCallView.EndUpdate();
                return;
            }

            // top is the row count at which the last frame will be inserted; that frame is the one
            // marked as the execution point. It drops by one for each frame folded into an
            // existing placeholder. Example: frames A(user), B(none), C(none), D(user) give top 3,
            // C lowers it to 2, and D is inserted when two rows exist, so D is marked.
            int top = stackFrameCollection.Count - 1;
            bool foundNonUserCode = false;

            foreach (StackFrame stackFrame in stackFrameCollection)
            {
                if (showNonUserCode || stackFrame.HasDebugInfo == true)
                {
                    DebugStackFrameListItem item = CreateListItem(stackFrame);
                    if (item != null)
                    {
                        item.listBox = lbStackCallView;
                        // Only the last frame visited can find the row count equal to top. When
                        // that frame is folded or becomes a placeholder, no row is marked here.
                        if (lbStackCallView.Items.Count == top)
                        {
                            item.isOnTop = true;
                        }
                        item.isCurrentFrame = (debugger.CurrentStackFrame == stackFrame);
                        lbStackCallView.Items.Insert(0, item);
                        // A user row ends the current run, so the next frame without debug info
                        // starts a new placeholder.
                        foundNonUserCode = false;
                    }
                }
                else if (!foundNonUserCode)
                {
                    // First frame of a run without debug info. One placeholder stands for the
                    // whole run and is never marked as current frame or execution point.
                    foundNonUserCode = true;
                    DebugStackFrameListItem item = CreateNonUserCodeItem(stackFrame);
                    if (item != null)
                    {
                        item.listBox = lbStackCallView;
                        item.isCurrentFrame = false;
                        item.isOnTop = false;
                        lbStackCallView.Items.Insert(0, item);
                    }
                }
                else
                {
                    // Later frames of the same run add no row, so top is lowered to keep matching
                    // the row count at which the last frame arrives.
                    top--;
                }
            }

            lbStackCallView.EndUpdate();
        }

        private void debugger_Stopped(object sender, EventArgs e)
        {
            // Each stop schedules a rebuild, since the stack has changed.
            ForceLoadingDebugInfo = true;
        }

        /// <summary>
        /// One list row. The constructor copies the frame's names, location, offset and arguments,
        /// so drawing does not go back to the frame. The frame itself is kept for NavigateTo and
        /// for identity checks against the debugger's current frame.
        /// </summary>
        public class DebugStackFrameListItem
		{
			/// <summary>
			/// Width in pixels of the left column that holds the frame icons. Text is drawn to its
			/// right, and measured widths include it.
			/// </summary>
			protected const int IconBarWidth = 25;
			/// <summary>
			/// Localized labels loaded once per type in the static constructor and shared by all
			/// rows.
			/// </summary>
			private static string strLine;
			private static string strColumn;
            private static string strBytes;
            internal MELMEREN.Windows.Forms.ListBox listBox;
            /// <summary>
            /// The icon service and image indexes are shared by all rows and resolved by the first
            /// row constructed.
            /// </summary>
            private static IMenuIconService menuIconService;
            private static int indexCurrentFrame;
            private static int indexExecutionPoint;
            private static int indexEmpty;

			static DebugStackFrameListItem()
			{
				strLine   = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControl.Line");
				strColumn = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControl.Column");
				strBytes  = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControl.Bytes");
			}

			public MELMEREN.Windows.Forms.ListBox ListBox
			{
				get
				{
					return listBox;
				}
			}

			private IStackFrame stackFrame;

			/// <summary>
			/// Set by the owning control. isCurrentFrame marks the frame the debugger is
			/// inspecting, and isOnTop marks the thread's execution point; both are drawn as icons.
			/// </summary>
			internal bool isCurrentFrame;
			internal bool isOnTop;
			private string moduleName;
			private string methodFullName;
			private int editorLocationX;
			private int editorLocationY;
			private uint ilOffset;
			private bool hasDebugInfo;

			private string[] paramNames;
			private string[] paramTypes;
			private string[] paramValues;
			private DebuggerStackCallControl debuggerStackCallControl;

			public bool IsCurrentFrame
			{
				get
				{
					return isCurrentFrame;
				}
			}

            public bool IsOnTop
            {
                get
                {
                    return isOnTop;
                }
            }

            public string ModuleName
			{
				get
				{
					return moduleName;
				}
			}
			
			public string MethodFullName
			{
				get
				{
					return methodFullName;
				}
			}
			
			public int EditorLocationY
			{
				get
				{
					return editorLocationY;
				}
			}
			
			public int EditorLocationX
			{
				get
				{
					return editorLocationX;
				}
			}
			
			public uint ILOffset
			{
				get
				{
					return ilOffset;
				}
			}
			
			public bool HasDebugInfo
			{
				get
				{
					return hasDebugInfo;
				}
			}

			/// <summary>
			/// Builds the row text from the owner's current flags, so toggling a flag only needs a
			/// remeasure. Order: optional Module!, method name, a parenthesized argument list when
			/// any argument flag is on, optional location, optional offset. Example with one
			/// argument: all three flags give Foo(int a = 5), values only give Foo(5), and all
			/// three off give Foo with no parentheses.
			/// </summary>
			public override string ToString()
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder();
				
				if (debuggerStackCallControl.ShowModuleNames && ModuleName != null && ModuleName.Length > 0)
				{
                    text.Append(ModuleName + "!");
				}
				
				text.Append(MethodFullName);

				bool showParams  = debuggerStackCallControl.ShowParameters;
				bool showTypes   = debuggerStackCallControl.ShowParameterTypes;
				bool showValues  = debuggerStackCallControl.ShowParameterValues;
				
				if (showParams || showTypes || showValues)
				{
					text.Append("(");
					
					// Each argument prints type, name and value in that order. A space goes
					// between type and name, and " = " precedes the value only when something
					// comes before it. Arguments are separated by a comma without a space.
					for (int i = 0; i < paramNames.Length; ++i)
					{
						if (i != 0)
						{
							text.Append(",");
						}
						
						if (showTypes)
						{
							text.Append(paramTypes[i]);
						}

						if (showParams)
						{
							if (showTypes)
							{
								text.Append(" ");
							}
							text.Append(paramNames[i]);
						}

                        if (showValues)
                        {
                            if (showParams || showTypes)
                            {
                                text.Append(" = ");
                            }
                            text.Append(paramValues[i]);
                        }
						
					}
					
					text.Append(")");
				}
				
				if (debuggerStackCallControl.ShowLineNumbers == true && HasDebugInfo)
				{
					text.Append(String.Format(LocalizationManager.CurrentUICulture,
                                              ", ({2} {0}, {3} {1})",
                                              EditorLocationY + 1,
                                              EditorLocationX + 1,
                                              strLine,
                                              strColumn));
				}
				
				// The offset follows the debugger's hex display mode: 26 prints as 1a in hex mode
				// and as 26 otherwise.
				if (debuggerStackCallControl.ShowByteOffsets == true)
				{
					text.Append(" + " + 
                                ILOffset.ToString(debuggerStackCallControl.debugger.HexDisplayMode ? "x" : "d") + 
                                " " + 
                                strBytes);
				}

				return text.ToString();
			}
			
			/// <summary>
			/// Makes this frame the debugger's current frame, then asks the frame to navigate to
			/// its source location.
			/// </summary>
			public virtual void NavigateTo()
			{
				debuggerStackCallControl.debugger.CurrentStackFrame = stackFrame;
				stackFrame.NavigateTo();
			}

            /// <summary>
            /// Rows without debug info use the system gray text colour. Text is drawn with GDI into
            /// the bounds minus the icon column, on one vertically centred line, with prefix
            /// processing off so ampersands in names show literally. Icons are drawn after the
            /// text.
            /// </summary>
            protected internal virtual void DrawItem(DrawItemEventArgs e)
            {
                e.DrawBackground();

                Color foreColor = e.ForeColor;

                if (HasDebugInfo == false)
                {
                    foreColor = SystemColors.GrayText;
                }

                Rectangle rectangle = e.Bounds;
                rectangle.X += IconBarWidth;
                rectangle.Width -= IconBarWidth;

                Win32.Utilities.GDIDrawText(e.Graphics, 
                                            e.Font, 
                                            ToString(), 
                                            rectangle, 
                                            foreColor,
                                            Win32.Utilities.DrawTextFlags.LEFT | 
                                            Win32.Utilities.DrawTextFlags.SINGLE_LINE | 
                                            Win32.Utilities.DrawTextFlags.VCENTER | 
                                            Win32.Utilities.DrawTextFlags.NOPREFIX);

                DrawCurrentFrameArrow(e);

                // Both icons are drawn at the same spot. When a row is both current and on top,
                // the execution-point icon is painted over the current-frame icon.
                DrawFrameOnTopArrow(e);
            }

            protected void DrawCurrentFrameArrow(DrawItemEventArgs e)
            {
                if (IsCurrentFrame)
                {
                    menuIconService.Icons.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y, indexCurrentFrame);
                }                
            }

            protected virtual void DrawFrameOnTopArrow(DrawItemEventArgs e)
            {
                if (IsOnTop)
                {
                    menuIconService.Icons.ImageList.Draw(e.Graphics, e.Bounds.X + 1, e.Bounds.Y, indexExecutionPoint);
                }
            }

            /// <summary>
            /// Measures the same ToString text that DrawItem draws, using the list font, then adds
            /// 4 pixels of height, and the icon column plus 5 pixels of width. Because the text
            /// depends on the display flags, RemeasureContent must run after any flag change.
            /// </summary>
            protected internal virtual void MeasureItem(MeasureItemEventArgs e)
            {
                Size size = Win32.Utilities.GDIMeasureText(e.Graphics,
                                                           listBox.Font,
                                                           ToString(),
                                                           Size.Empty,
                                                           Win32.Utilities.DrawTextFlags.LEFT | 
                                                           Win32.Utilities.DrawTextFlags.NOPREFIX);
                e.ItemHeight = size.Height + 4;
                e.ItemWidth = size.Width + IconBarWidth + 5;
            }

            public IStackFrame StackFrame
            {
                get
                {
                    return stackFrame;
                }
            }

			public DebuggerStackCallControl DebuggerStackCallControl
			{
				get
				{
					return debuggerStackCallControl;
				}
			}

			public DebugStackFrameListItem(DebuggerStackCallControl debuggerStackCallControl, IStackFrame stackFrame)
			{
				if (debuggerStackCallControl == null)
				{
					throw new ArgumentNullException("debuggerStackCall");
				}
				
				if (stackFrame == null)
				{
					throw new ArgumentNullException("stackFrame");
				}

				this.debuggerStackCallControl = debuggerStackCallControl;

				this.stackFrame    = stackFrame;
				moduleName         = stackFrame.ModuleName;
				methodFullName     = stackFrame.MethodFullName;
				editorLocationX    = stackFrame.EditorLocationStart.X;
				editorLocationY    = stackFrame.EditorLocationStart.Y;
				ilOffset           = stackFrame.ILOffset;
				hasDebugInfo       = stackFrame.HasDebugInfo;

			    // The first row built resolves the icon service and indexes for all later rows.
			    if (menuIconService == null)
			    {
			        menuIconService =
			            (IMenuIconService) XServiceManager.Services.GetService(typeof (IMenuIconService));
			        indexCurrentFrame = menuIconService.Icons.GetImageIndex("Debugger.CurrentFrame");
			        indexExecutionPoint = menuIconService.Icons.GetImageIndex("Debugger.ExecutionPoint");
			        indexEmpty = menuIconService.Icons.GetImageIndex("");
			    }

				// Arguments are split into three parallel arrays of equal length, which ToString
				// indexes together.
				var args = stackFrame.Arguments;

				paramNames  = new string[args.Count];
				paramTypes  = new string[args.Count];
				paramValues = new string[args.Count];
				
				int index = 0;
				
				foreach (IValueExpression expression in args)
				{				
					paramNames[index]  = expression.Name;
					paramTypes[index]  = expression.Type;
					paramValues[index++] = expression.Value;
				}
			}
		}

		/// <summary>
		/// Placeholder for a run of frames without debug info. It keeps the first frame of the run
		/// but shows only a fixed localized label. Double-clicking it turns on ShowNonUserCode
		/// instead of navigating.
		/// </summary>
		public class NonUserCodeListItem : DebugStackFrameListItem
		{
			private static string nonUserCode;

			static NonUserCodeListItem()
			{
				nonUserCode = LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControl.NonUserCode");
			}

			public NonUserCodeListItem(DebuggerStackCallControl debuggerStackCallControl, IStackFrame stackFrame) 
				: base(debuggerStackCallControl, stackFrame)
			{
			}

            protected internal override void DrawItem(DrawItemEventArgs e)
            {
                base.DrawItem(e);
            }

			public override string ToString()
			{
				return nonUserCode;
			}
			
			/// <summary>
			/// There is no single frame to show; the double-click handler deals with this row type
			/// separately.
			/// </summary>
			public override void NavigateTo()
			{
			}
		}
					
		#region Windows Forms Designer generated code
		
		/// <summary>
		/// Unsubscribes every handler attached in the constructor so the services no longer call
		/// into this control after disposal, then drops the references.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

			    if (debugger != null)
			    {
			        debugger.CurrentThreadChanged -= debugger_CurrentThreadChanged;
			        debugger.CurrentStackFrameChanged -= debugger_CurrentStackFrameChanged;
			        debugger.HexDisplayModeChanged -= debugger_HexDisplayModeChanged;
			        debugger.Stopped -= debugger_Stopped;
                    debugger.Terminated -= debugger_Started;
			        debugger.Started -= debugger_Started;
			        debugger = null;
			    }

			    if (projectService != null)
				{
					projectService.ProjectChanged -= service_ProjectChanged;
					projectService = null;
				}
			}
			base.Dispose(disposing);
		}
		
		private void InitializeComponent()
		{
            this.lbStackCallView = new MELMEREN.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // lbStackCallView
            // 
            this.lbStackCallView.BackColor = System.Drawing.Color.White;
            this.lbStackCallView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbStackCallView.Location = new System.Drawing.Point(0, 0);
            this.lbStackCallView.Name = "lbStackCallView";
            this.lbStackCallView.SelectedIndex = -1;
            this.lbStackCallView.SelectedValue = null;
            this.lbStackCallView.Size = new System.Drawing.Size(392, 272);
            this.lbStackCallView.TabIndex = 0;
            this.lbStackCallView.DrawItem += new MELMEREN.Windows.Forms.ListBoxDrawItemEventHandler(this.lbStackCallView_DrawItem);
            this.lbStackCallView.MeasureItem += new MELMEREN.Windows.Forms.ListBoxMeasureItemEventHandler(this.lbStackCallView_MeasureItem);
            this.lbStackCallView.DoubleClick += new System.EventHandler(this.lbStackCallView_DoubleClick);
            this.lbStackCallView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lbStackCallView_MouseUp);
            // 
            // DebuggerStackCallControl
            // 
            this.Controls.Add(this.lbStackCallView);
            this.Name = "DebuggerStackCallControl";
            this.Size = new System.Drawing.Size(392, 272);
            this.ResumeLayout(false);

		}
		
		#endregion

        #region lbStackCallView Event handlers

        /// <summary>
        /// Shared by double-click, Enter and the context menu's switch item. It acts only on a
        /// selected row while the debugger is stopped. A placeholder row reveals the hidden frames
        /// through ShowNonUserCode; any other row navigates to its frame.
        /// </summary>
        private void lbStackCallView_DoubleClick(object sender, EventArgs e)
        {
            if (lbStackCallView.SelectedIndex != -1  &&  debugger.IsStopped)
            {
                if (lbStackCallView.SelectedValue is NonUserCodeListItem)
                {
                    ShowNonUserCode = true;
                }
                else
                {
                    ((DebugStackFrameListItem) lbStackCallView.SelectedValue).NavigateTo();
                }
            }
        }

        private void lbStackCallView_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            // The index can be -1 or out of range, for example on an empty list, so it is checked
            // before the row is cast.
            if (e.Index >= 0 && lbStackCallView.Items.Count > e.Index)
            {
                ((DebugStackFrameListItem)lbStackCallView.Items[e.Index]).DrawItem(e);
            }
        }

        private void lbStackCallView_MeasureItem(object sender, ListBoxMeasureItemEventArgs e)
        {
            if (e.Index >= 0 && lbStackCallView.Items.Count > e.Index)
            {
                ((DebugStackFrameListItem)lbStackCallView.Items[e.Index]).MeasureItem(e);
            }
        }

        private void debugger_HexDisplayModeChanged(object sender, EventArgs e)
        {
            // Hex mode changes the offset text, so rows are remeasured.
            lbStackCallView.RemeasureContent();
        }

        /// <summary>
        /// Recomputes both markers on every row without rebuilding. A row is on top when its frame
        /// is the last entry in the current thread's stack, which matches the row
        /// LoadDebugStackCall marks. A null thread, a null stack or an empty stack leaves every row
        /// unmarked.
        /// </summary>
        private void debugger_CurrentStackFrameChanged(object sender, EventArgs e)
        {
            foreach (DebugStackFrameListItem item in lbStackCallView.Items)
            {
                item.isCurrentFrame = debugger.CurrentStackFrame == item.StackFrame;
                item.isOnTop = debugger.CurrentThread != null && 
                               debugger.CurrentThread.CurrentStackFrames != null && 
                               debugger.CurrentThread.CurrentStackFrames.Count > 0 && 
                               debugger.CurrentThread.CurrentStackFrames[debugger.CurrentThread.CurrentStackFrames.Count - 1] == item.StackFrame;
            }
            lbStackCallView.Invalidate();
        }

        private void debugger_CurrentThreadChanged(object sender, EventArgs e)
        {
            // Another thread has another stack, so a full rebuild is scheduled.
            RepopulateList();
        }

        private void lbStackCallView_KeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+C does not copy.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                miCopyName_Click(sender, e);
                return;
            }
            if (e.KeyCode == Keys.Return)
            {
                lbStackCallView_DoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Toggle handlers for the context menu. Each flips a property so that its setter decides
        /// between a remeasure and a rebuild.
        /// </summary>
        private void btnShowNonUserCode_Click(object sender, EventArgs e)
        {
            ShowNonUserCode = !ShowNonUserCode;
        }

        private void btnShowModuleName_Click(object sender, EventArgs e)
        {
            ShowModuleNames = !ShowModuleNames;
        }

        private void btnShowLocation_Click(object sender, EventArgs e)
        {
            ShowLineNumbers = !ShowLineNumbers;
        }

        private void btnShowOffset_Click(object sender, EventArgs e)
        {
            ShowByteOffsets = !ShowByteOffsets;
        }

        private void btnShowParameterNames_Click(object sender, EventArgs e)
        {
            ShowParameters = !ShowParameters;
        }

        private void btnShowParameterTypes_Click(object sender, EventArgs e)
        {
            ShowParameterTypes = !ShowParameterTypes;
        }

        private void btnShowParameterValues_Click(object sender, EventArgs e)
        {
            ShowParameterValues = !ShowParameterValues;
        }

        /// <summary>
        /// On a right click, builds a fresh context menu. Every item needs a stopped debug session.
        /// Switching frames also needs a selected row that is not already the current frame, and
        /// copying the name needs a selection. Each check mark mirrors its display flag.
        /// </summary>
        private void lbStackCallView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu menu = new ContextMenu();
                using (MenuExtender menuExtender = new MenuExtender())
                {
                    menuExtender.ImageList = ((IMenuIconService) XServiceManager.Services[typeof (IMenuIconService)]).Icons.ImageList;
                    bool active = debugger.IsDebugging && debugger.IsStopped;

                    MenuItem menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.miSwitchToFrame.ToolTip"),
                                                new EventHandler(lbStackCallView_DoubleClick));
                    menuItem.Enabled = active && lbStackCallView.SelectedIndex != -1 && (lbStackCallView.SelectedValue is DebugStackFrameListItem && !((DebugStackFrameListItem)lbStackCallView.SelectedValue).IsCurrentFrame);
                    menuExtender.SetExtEnable(menuItem, true);
                    menu.MenuItems.Add(menuItem);
                    menu.MenuItems.Add("-");

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowNonUserCode.ToolTip"),
                                       new EventHandler(btnShowNonUserCode_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowNonUserCode;
                    menu.MenuItems.Add(menuItem);
                    menu.MenuItems.Add("-");

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowModuleName.ToolTip"),
                                               new EventHandler(btnShowModuleName_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowModuleNames;
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowLocation.ToolTip"),
                                               new EventHandler(btnShowLocation_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowLineNumbers;
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowOffset.ToolTip"),
                                               new EventHandler(btnShowOffset_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowByteOffsets;
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowParameterValues.ToolTip"),
                                               new EventHandler(btnShowParameterValues_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowParameterValues;
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowParameterTypes.ToolTip"),
                                               new EventHandler(btnShowParameterTypes_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuItem.Checked = ShowParameterTypes;
                    menu.MenuItems.Add(menuItem);

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.btnShowParameterNames.ToolTip"),
                                               new EventHandler(btnShowParameterNames_Click));
                    menuItem.Enabled = active;
                    menuItem.Checked = ShowParameters;
                    menuExtender.SetExtEnable(menuItem, true);
                    menu.MenuItems.Add(menuItem);

                    menu.MenuItems.Add("-");

                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.miCopyName.ToolTip"),
                                                new EventHandler(miCopyName_Click));
                    menuItem.Enabled = active && lbStackCallView.SelectedIndex != -1;
                    menuExtender.SetExtEnable(menuItem, true);
                    menuExtender.SetImageIndex(menuItem, ((IMenuIconService)XServiceManager.Services[typeof(IMenuIconService)]).Icons.GetImageIndex("Edit.Copy"));
                    menu.MenuItems.Add(menuItem);


                    menuItem = new MenuItem(LocalizationManager.GetString("MELMEREN.IDE.Controls.DebuggerStackCallControlPanel.miCopyAll.ToolTip"),
                                                new EventHandler(miCopyAll_Click));
                    menuItem.Enabled = active;
                    menuExtender.SetExtEnable(menuItem, true);
                    menu.MenuItems.Add(menuItem);

                    menu.Show(lbStackCallView, new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Copies the selected row's ToString text, so the copy matches the display under the
        /// current flags. Thread abort and interrupt exceptions are rethrown; any other failure,
        /// such as the clipboard rejecting the data, is shown to the user instead of leaving the
        /// handler.
        /// </summary>
        private void miCopyName_Click(object sender, EventArgs e)
        {
            object item = lbStackCallView.SelectedValue;
            if (item != null)
            {
                try
                {
                    DataObject dataObject = new DataObject(DataFormats.Text, item.ToString());
                    Clipboard.SetDataObject(dataObject);
                }
                catch (System.Threading.ThreadAbortException)
                {                    
                    throw;
                }
                catch(System.Threading.ThreadInterruptedException)
                {                    
                    throw;
                }
                catch (XThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    HandledExceptionForm.ShowHandledException(ex);
                }                
            }
        }

        /// <summary>
        /// Joins every row's text with line breaks, with none after the last row; placeholder rows
        /// contribute their label. Exceptions are handled as in miCopyName_Click.
        /// </summary>
        private void miCopyAll_Click(object sender, EventArgs e)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int count = 0;
                foreach (object item in lbStackCallView.Items)
                {
                    if (count != 0)
                    {
                        sb.Append(Environment.NewLine);
                    }
                    sb.Append(item.ToString());
                    count++;
                }
                DataObject dataObject = new DataObject(DataFormats.Text, sb.ToString());
                Clipboard.SetDataObject(dataObject);
            }
            catch (System.Threading.ThreadAbortException)
            {                    
                throw;
            }
            catch(System.Threading.ThreadInterruptedException)
            {                    
                throw;
            }
            catch (XThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandledExceptionForm.ShowHandledException(ex);
            }
        }

        #endregion

    }
}
