/*
 * Ends the editor's in-progress glyph edit when the user presses a mouse button anywhere else in
 * the same top-level window. While Running is true, the filter is registered application-wide, so
 * PreFilterMessage sees every client and non-client button-down and double-click message. Presses
 * inside the editor control or its child windows are left alone, and no message is ever consumed.
 */
using System;
using System.Windows.Forms;
using MELMEREN.Win32;
using MELMEREN.Baltie4.Editor.Glyphs;

namespace MELMEREN.Baltie4.Editor
{
	internal class BaltieEditorControlMessageFilter : IMessageFilter
	{
		private const int WM_NCLBUTTONDOWN = 0x00A1 ;
		private const int WM_NCLBUTTONDBLCLK = 0x00A3 ;
		private const int WM_NCRBUTTONDOWN = 0x00A4 ;
		private const int WM_NCRBUTTONDBLCLK = 0x00A6 ;
		private const int WM_NCMBUTTONDOWN = 0x00A7 ;
		private const int WM_NCMBUTTONDBLCLK = 0x00A9 ;
		private const int WM_LBUTTONDOWN = 0x0201 ;
		private const int WM_LBUTTONDBLCLK = 0x0203 ;
		private const int WM_RBUTTONDOWN = 0x0204 ;
		private const int WM_RBUTTONDBLCLK = 0x0206 ;
		private const int WM_MBUTTONDOWN = 0x0207 ;
		private const int WM_MBUTTONDBLCLK = 0x0209 ;

		private readonly BaltieEditorControl control ;
		/// <summary>
		/// Tracks whether this filter is currently registered with Application.
		/// </summary>
		private bool running ;

		public BaltieEditorControl Control
		{
			get
			{
				return control ;
			}
		}

		public BaltieEditorControlMessageFilter ( BaltieEditorControl control )
		{
			this.control = control ;
		}

		public bool Running
		{
			get
			{
				return running ;
			}
			set
			{
				// Only a real change adds or removes the filter, so setting the same value again
				// never registers it twice.
				if(running != value)
				{
					running = value ;
					if(running)
					{
						Application.AddMessageFilter ( this ) ;
					}
					else
					{
						RemoveFilter () ;
					}
				}
			}
		}

		private void RemoveFilter ()
		{
			if(control != null && control.IsHandleCreated && !control.IsDisposed)
			{
				// Removal is posted instead of done at once, since this may run inside
				// PreFilterMessage while the filter list is being walked; without a live handle
				// the filter is removed at once.
				control.BeginInvoke ( new MethodInvoker ( _RemoveFilter ) ) ;
			}
			else
			{
				_RemoveFilter () ;
			}
		}

		private void _RemoveFilter ()
		{
			Application.RemoveMessageFilter ( this ) ;
		}

		public bool PreFilterMessage ( ref Message m )
		{
			switch ( m.Msg )
			{
				case WM_NCLBUTTONDOWN:
				case WM_NCLBUTTONDBLCLK:
				case WM_NCRBUTTONDOWN:
				case WM_NCRBUTTONDBLCLK:
				case WM_NCMBUTTONDOWN:
				case WM_NCMBUTTONDBLCLK:
				case WM_LBUTTONDOWN:
				case WM_LBUTTONDBLCLK:
				case WM_RBUTTONDOWN:
				case WM_RBUTTONDBLCLK:
				case WM_MBUTTONDOWN:
				case WM_MBUTTONDBLCLK:
					// A disposed editor, or one without a handle, cannot contain the click, so the
					// message falls through to the top-level test.
					if(!control.IsDisposed && control.IsHandleCreated)
					{
						IntPtr handle = control.Handle ;
						if(handle == m.HWnd || Utilities.IsChildWindow ( handle , m.HWnd ))
						{
							// the click is inside the editor itself
							break ;
						}
					}

					System.Windows.Forms.Control topLevel = control.TopLevelControl ;
					// Clicks that Utilities.IsChildWindow does not place under the top-level
					// control's handle leave the edit open.
					if(topLevel != null && !topLevel.IsDisposed && topLevel.IsHandleCreated
						&& Utilities.IsChildWindow ( topLevel.Handle , m.HWnd ))
					{
						Glyph editingGlyph = control.EditingGlyph ;
						if(editingGlyph != null)
						{
							editingGlyph.EndEdit ( true ) ;
						}
					}
					break ;
			}
			// Returning false lets every message, including the tested clicks, go on to normal
			// dispatch.
			return false ;
		}
	}
}
