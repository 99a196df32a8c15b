namespace MELMEREN.Windows.Forms
{
	#region NameSpaces

	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using MELMEREN.Win32;
	
	#endregion

	/// <summary>
    /// Represents a control that can host other controls and provides easy
    /// linking of container-level events related to scrolling, validation,
    /// and so on, with the events and logic of its constituent controls.</summary>
	[
	DefaultEvent("Load"),
	Designer("System.Windows.Forms.Design.UserControlDocumentDesigner, System.Design, " +
	"Culture=neutral", typeof(System.ComponentModel.Design.IRootDesigner))
	]
	public class UserControl : AutoScrollableControl
	{
		/// <summary>
		///    Represents the Load event. </summary>
		private EventHandler Key_Ld = null;

		/// <summary>
		///    Initializes a new instance of the UserControl class.</summary>
		///
		public UserControl(): base()
		{
			// This matches the DefaultValue(true) on the property, so the designer does not
			// serialize it.
			AutoHideScrollBars = true;
		}

		#region Scrolling - Handling

		#region Properties

		/// <summary>
		///    Gets or sets a value indicating whether the scrollbars are hidden when
		///    they are not needed.</summary>
		[
		Category("Appearance"),
		DefaultValue(true)
		]
		public new bool AutoHideScrollBars
		{
			get
			{
				return base.AutoHideScrollBars;
			}

			set
			{
				base.AutoHideScrollBars = value;
			}
		}

		/// <summary>
		///    This property should not be visible to the designer.</summary>
		[
		Browsable(false)
		]
		public override Point AutoScrollPosition
		{
			get
			{
				Point p = base.AutoScrollPosition;
				// The base position is kept negative when scrolled, and the sign is flipped here,
				// so callers read positive offsets. The setter passes values through unchanged, so
				// a value that was read is not a valid value to write back.
				return new Point(-p.X,-base.AutoScrollPosition.Y);
			}

			set
			{
				base.AutoScrollPosition = value;
			}
		}

		private Size autoScrollMargin = new Size(0,0);

		/// <summary>
        /// Gets or sets the size of the auto-scroll margin.</summary>
		[
		Browsable(false)
		]
		public Size AutoScrollMargin
		{
			get
			{
				return autoScrollMargin;
			}

			set
			{
				autoScrollMargin = value;
			}
		}

		private void ResetAutoScrollMargin()
		{
			AutoScrollMargin = new Size(0,0);
		}

		private bool ShouldSerializeAutoScrollMargin()
		{
			return AutoScrollMargin != new Size(0,0);
		}

		#endregion

		#region Methods - Overridable

		/// <summary>
		///     Gets how much the form should scroll when the mouse wheel is
		///     rolled one click.</summary>
		protected override int ScrollStep
		{
			get
			{
				// One wheel click scrolls by a fixed 120 pixels, whatever the system wheel setting
				// is.
				int scrollWheelSettings = 120;
				return scrollWheelSettings;
			}
		}

		#endregion
		
		#region Methods - Supporting

		/// <summary>
		///    Determins if the focus is inside the control.</summary>
		private bool FocusInside()
		{
			// focused if this control or one of its children has focus
			if (!IsHandleCreated) 
			{
				return false;
			}
			IntPtr focusHandle = NativeMethods.GetFocus();
			if (focusHandle == IntPtr.Zero) 
			{
				return false;
			}
			// Reading Handle is safe here because the check above ensures it already exists and so
			// will not force creation.
			IntPtr ownHandle = this.Handle;
			if ((ownHandle != focusHandle) && 
				!NativeMethods.IsChild(new HandleRef(this, ownHandle), new HandleRef(null, focusHandle))) 
			{
				return false;
			}
			return true;
		}

		/// <summary>
		///    Performs the focus method.</summary>
		[
		EditorBrowsable(EditorBrowsableState.Advanced)
		]
		protected override void OnMouseDown(MouseEventArgs e) 
		{
			// The mouse-down is skipped when a child already holds focus, so that focus is not
			// taken from it.
			if (!FocusInside()) 
			{
				// make sure we're focused so that we can process keyboard scrolling
				Focus();
			}
			base.OnMouseDown(e);
		}


		/// <summary>
		///    Permits specialized processing when scrolling occurs.</summary>
		protected virtual void OnUserScroll(int deltaX, int deltaY)
		{
		}

		/// <summary>
		///    Called when [autoscroll Position changed].</summary>
		protected override void OnAutoScrollPositionChanged(AutoScrollEventArgs e)
		{
			base.OnAutoScrollPositionChanged(e);
			// The old minus the new position gives the pixel shift that ScrollWindowEx expects.
			// For example, moving from 0 to 40 yields -40, which moves the contents up.
			int deltaX = e.OldValue.X - e.NewValue.X;
			int deltaY = e.OldValue.Y - e.NewValue.Y;
			
			NativeMethods.RECT rc = new NativeMethods.RECT(AutoScrollClientRectangle);
			NativeMethods.RECT r;
			
			// Without a window handle there is nothing to scroll, and OnUserScroll is not raised
			// either.
			if (IsHandleCreated)
			{
				NativeMethods.ScrollWindowEx(
					Handle,
					deltaX,
					deltaY,
					IntPtr.Zero,
					ref rc,
					IntPtr.Zero,
					out r,
					(AutoScrollChildrenControls ? NativeMethods.SW_SCROLLCHILDREN : ((uint)(0))) 
					| NativeMethods.SW_INVALIDATE
					| NativeMethods.SW_ERASE);
				OnUserScroll(deltaX, deltaY);
			}
		}

		#endregion

		#endregion

		#region Load - Handling

		/// <summary>
		///    Occurs when the control is loaded for the first time.</summary>
		public new event EventHandler Load
		{
			// Synchronized locks this instance, so handler changes made from different threads do
			// not lose updates.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				Key_Ld +=value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				Key_Ld -=value;
			}
		}

		/// <summary>
		///    Raises the Load event.</summary>
		protected virtual void OnLoad(EventArgs e)
		{
			if (null != Key_Ld)
				Key_Ld(this, e);
		}

		/// <summary>
		///    Calls the Load method when the control is loaded for the first time.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// OnCreateControl runs only once per control, which makes Load a first-time event. It
			// is raised after the base work so that the handle and children already exist.
			OnLoad(EventArgs.Empty);
		}

		#endregion

		#region Parent Form / User Control

		/// <summary>
		/// Gets the parent form of this form.  This retrieves all the controls and
		/// finds the parent form that this form belongs to.
		/// </summary>
		[
		Browsable(false)
		]
		public Form ParentForm
		{
			get
			{
				Control p = this;
				while ((p != null) && !(p is Form))
				{
					p = p.Parent;
				}

				// When no Form exists among the ancestors, the loop ends on null and the result is
				// null.
				return (Form)p;
			}
		}
		#endregion

		/// <summary>
		///    Updates the auto Scroll page.</summary>
		protected virtual void UpdateAutoScrollPage() 
		{
			Size page;
			page = AutoScrollClientRectangle.Size;
			// With auto-hide on, the page is measured as if the visible bars were gone. If the
			// content then fits, those bars can be hidden without losing any scroll range.
			if (ScrollBars.AutoHide)
			{
				Size max = AutoScrollMaximum;
				// The maximum is widened by one pixel on each axis so that content exactly as
				// large as the full area still counts as needing a bar.
				max.Width+=1;
				max.Height+=1;
				bool horzVisible = false;
				bool vertVisible = false;
				if (ScrollBars.CurrentVertVisible) 
				{
					page.Width += SystemInformation.VerticalScrollBarWidth;
					vertVisible = true;
				}
				if (ScrollBars.CurrentHorzVisible) 
				{
					page.Height += SystemInformation.HorizontalScrollBarHeight;
					horzVisible = true;
				}
				
				
				// Any size shortfall still needs scrolling, so the page falls back to the bare
				// client area and each slot without a visible bar is shrunk by that bar's
				// thickness. Example: client 300x200 with no bars gives a 283x183 page when bars
				// are 17 pixels.
				if (page.Width < max.Width || page.Height < max.Height)
				{
					page = AutoScrollClientRectangle.Size;
					if (!vertVisible)
						page.Width -= SystemInformation.VerticalScrollBarWidth;
					if (!horzVisible)
						page.Height -= SystemInformation.HorizontalScrollBarHeight;
				}
			}
			AutoScrollPage = page;
		}

        /// <summary>
        ///    Generates a Change event for each control, indicating that the layout
        ///    of the control has changed.</summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            // The page is recomputed after the base layout, since the layout may change the client
            // area and the scroll maximum.
            UpdateAutoScrollPage();
        }
	}
}
