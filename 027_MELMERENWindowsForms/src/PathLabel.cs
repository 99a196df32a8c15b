/*
 * Draws a single-line label that fits a file path into the control's width, inserting the path
 * into Text used as a format pattern. Changes to Path, Text, TextAlign or size clear the cached
 * displayText and invalidate. The next OnPaint then rebuilds the shortened string before drawing
 * it through the GDI helpers. TextAlign and UseMnemonic become DrawText flags, and a mnemonic in
 * Text moves focus to the next control.
 */
namespace MELMEREN.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Globalization;
	using System.Windows.Forms;
	using System.Runtime.CompilerServices;
	using MELMEREN.Win32;

	public class PathLabel : Control
	{
		/// <summary>
		/// The label never takes focus itself, so it is kept out of tab order and is not
		/// selectable.
		/// </summary>
		public PathLabel() : base() 
		{
			base.TabStop = false ;
			SetStyle( ControlStyles.Selectable, false ) ;
			displayText = null ;
			path = String.Empty ;
			textAlign = ContentAlignment.TopLeft ;
		}

		[ DefaultValue( false ) ]
		public new bool TabStop
		{
			get { return base.TabStop ; }
			// Assignments are ignored, so TabStop stays false and ProcessMnemonic's focus handoff
			// keeps working.
			set {}
		}

		[ Category( "Appearance" ), DefaultValue( "" ) ]
		public string Path
		{
			get { return path ; }
			set 
			{
				if ( value == null )
				{
					value = string.Empty ;
				}
				if ( value != path )
				{
					path = value ;
					OnPathChanged( EventArgs.Empty ) ;
				}
			}
		}

		[ Category( "Appearance" ), DefaultValue( ContentAlignment.TopLeft ) ]
		public ContentAlignment TextAlign
		{
			get { return textAlign ; }
			set 
			{
				if ( value != textAlign )
				{
					textAlign = value ;
					OnTextAlignChanged( EventArgs.Empty ) ;
				}
			}
		}

		[ Category( "Appearance" ), DefaultValue( false ) ]
		public bool UseMnemonic
		{
			get { return useMnemonic ; }
			set
			{
				if ( value != useMnemonic )
				{
					useMnemonic = value ;
					Invalidate() ;
				}
			}
		}

		[ Category( "Property Changed" ) ]
		public event EventHandler PathChanged ;

		[ Category( "Property Changed" ) ]
		public event EventHandler TextAlignChanged ;

		protected virtual void OnPathChanged( EventArgs e )
		{
			// A null displayText marks the cached shortened text as stale, and OnPaint rebuilds it
			// on the next paint.
			displayText = null ;
			Invalidate() ;

			if ( PathChanged != null )
			{
				PathChanged( this, e ) ;
			}
		}

		protected virtual void OnTextAlignChanged( EventArgs e )
		{
			displayText = null ;
			Invalidate() ;

			if ( TextAlignChanged != null )
			{
				TextAlignChanged( this, e ) ;
			}
		}

		protected override void OnTextChanged( EventArgs e )
		{
			displayText = null ;
			Invalidate() ;

			base.OnTextChanged( e ) ;
		}

		protected override void OnResize( EventArgs e )
		{
			// Width changed, so the shortened path is stale and the whole label must be repainted.
			displayText = null ;
			Invalidate() ;
			
			base.OnResize( e ) ;
		}

		/// <summary>
		/// Turns the nine ContentAlignment values into DrawText flags. Vertical placement comes
		/// from the first switch and horizontal from the second, and left and top need no flag.
		/// </summary>
		private Utilities.DrawTextFlags GetCurrentGDITextFlags()
		{
			Utilities.DrawTextFlags flags = Utilities.DrawTextFlags.DT_SINGLELINE
				| Utilities.DrawTextFlags.DT_EXTERNALLEADING
				;

			switch ( textAlign )
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					break ;

				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					flags |= Utilities.DrawTextFlags.DT_VCENTER ;
					break ;

				// Only the three Bottom values reach this branch.
				default:
					flags |= Utilities.DrawTextFlags.DT_BOTTOM ;
					break ;
			}

			switch ( textAlign )
			{
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					flags |= Utilities.DrawTextFlags.DT_CENTER ;
					break ;

				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					flags |= Utilities.DrawTextFlags.DT_RIGHT ;
					break ;
			}

			// Without this flag, an ampersand in the path or pattern would be drawn as an
			// underline prefix.
			if ( !useMnemonic )
			{
				flags |= Utilities.DrawTextFlags.DT_NOPREFIX ;
			}

			return flags ;
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			if ( displayText == null )
			{
				RefreshDisplayText( e.Graphics ) ;
			}
			Utilities.DrawTextFlags flags = GetCurrentGDITextFlags() ;
			// Prefix underlines are hidden while Windows says keyboard cues are off, and
			// OnChangeUICues repaints when that changes.
			if ( !ShowKeyboardCues )
			{
				flags |= Utilities.DrawTextFlags.DT_HIDEPREFIX ;
			}
			Utilities.GDIDrawText( e.Graphics, this.Font, displayText,
				ClientRectangle, ForeColor, BackColor, flags ) ;
			base.OnPaint( e ) ;
		}

		protected override void OnChangeUICues( UICuesEventArgs e )
		{
			Invalidate() ;
			base.OnChangeUICues( e ) ;
		}

		/// <summary>
		/// Because the label cannot hold focus, a matching mnemonic passes focus to the next
		/// control in tab order, usually the field it captions.
		/// </summary>
		protected override bool ProcessMnemonic( char charCode )
		{
			if ( !TabStop && IsMnemonic( charCode, this.Text ) )
			{
				Parent.SelectNextControl( this, true, true, true, true ) ;
				return true ;
			}
			return false ;
		}

		private void RefreshDisplayText( Graphics g )
		{
			// We use the original Text as format pattern.
			// E.G. "Label width = {0}"

			Utilities.DrawTextFlags flags = GetCurrentGDITextFlags() ;
			// Measures the pattern with an empty argument, giving the width taken by its fixed
			// text alone.
			int formatLength = Utilities.GDIMeasureText( g, this.Font,
				string.Format( CultureInfo.CurrentUICulture, Text, string.Empty ),
				Size.Empty, flags
				).Width ;
			displayText = this.path ;
			int pathLength = Utilities.GDIMeasureText( g, this.Font, this.path,
				Size.Empty, flags
				).Width ;
			Size size = this.ClientSize ;
			// Only the space left over is given to the path. For example, a 300 px client and 100
			// px of fixed text leave 200 px for the shortened path.
			size = new Size( size.Width - formatLength, size.Height ) ;
			// DT_PATH_ELLIPSIS may not work with slash-type character
			// so that DT_END_ELLIPSIS also gets applied.
			Utilities.GDIMeasureTextModify( g, this.Font, ref displayText,
				size, flags | Utilities.DrawTextFlags.DT_PATH_ELLIPSIS ) ;
			Utilities.GDIMeasureTextModify( g, this.Font, ref displayText,
				size, flags | Utilities.DrawTextFlags.DT_END_ELLIPSIS ) ;
			// The fitted path is put back into the pattern in place of its placeholder.
			displayText = string.Format( Text, displayText ) ;
		}

		private ContentAlignment textAlign ;
		private bool useMnemonic ;
		private string displayText ;
		private string path ;
	}
}
