using System;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.IDE.Services;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie2D;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Dialog that searches icon commands by name and lets the user pick one.
	/// </summary>
	[PersistFormKey("MELMEREN.Baltie4.Editor.Glyphs.Design.FindGlyphForm")]
	public class FindGlyphForm : MELMEREN.Windows.Forms.PersistForm
	{
		#region Components
		/// <summary>
		/// Dialog result is set only after a glyph is picked, and it is read through SelectedGlyph.
		/// </summary>
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private GlyphTableControl glyphTableControl;
		private System.Windows.Forms.Panel pnlName;
		private System.Windows.Forms.Panel pnlGlyphs;
		private System.Windows.Forms.Panel pnlButtons;
		private System.Windows.Forms.TextBox tbIconName;
		private System.Windows.Forms.Label lbIconName;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label lbMessage;

		private System.ComponentModel.IContainer components;
		#endregion

		#region Constants
		/// <summary>
		/// The search stops once count exceeds this value, so up to 51 matches can be queued for
		/// display.
		/// </summary>
		private const int maxCount = 50;
		#endregion

		#region Fields
		private int count;
		private bool breakSearch;
		private string searchText;
		private System.Exception exception;
		private System.Threading.Thread backgroundJobThread;
		private System.Windows.Forms.Control invoker;
		private Glyph selectedGlyph;
		private IEnumerable searchCommands;
		/// <summary>
		/// Serves as both the lock and the monitor. It guards searchText and breakSearch between
		/// the UI thread and the search thread.
		/// </summary>
		private object startNewSearch = new object( );
		#endregion

		#region Delegates
		delegate void AddGlyphDelegate( IconCommand command );
		#endregion

		#region Constructors
		public FindGlyphForm( )
		{
			InitializeComponent( );

			// A hidden control whose handle is created here, on the UI thread. BeginInvoke on it
			// from the search thread runs the callbacks on the UI thread. It must exist before the
			// thread starts, because the thread uses it.
			invoker = new Control( );
			invoker.CreateControl( );

			// Start the background thread.
			backgroundJobThread = new Thread( new ThreadStart( ThreadProcedure ) );
			// A background thread, so an open dialog never keeps the process alive.
			backgroundJobThread.IsBackground = true;
			backgroundJobThread.Start( );

			// To reset all cells .
			SearchCommands = null;

			// Shows the "name too short" message for the empty text box at start.
			tbIconName_TextChanged( null, null );

		}
		#endregion

		#region Properties
		public Glyph SelectedGlyph
		{
			get { return selectedGlyph; }
		}

		public IEnumerable SearchCommands
		{
			get { return searchCommands; }
			set
			{
				searchCommands = value;
				// Without a command list there is nothing to search, so input and selection are
				// disabled.
				btnOK.Enabled = tbIconName.Enabled = glyphTableControl.Enabled = value != null;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// This is the thread for the background find routines, which waits for search requests.
		/// </summary>
		void ThreadProcedure( )
		{
			while ( true )
			{
				// The lock is held for the whole search, so StartSearch on the UI thread waits
				// until a running search ends. Monitor.Wait releases the lock while sleeping.
				lock ( startNewSearch )
				{
					// Wait for the command to search for an icon.
					if ( searchText == null )
					{
						// No command so go to sleep.
						Monitor.Wait( startNewSearch );
					}

					// Search for icons.
					try
					{
						SearchIcons( );
					}
					catch ( System.Threading.ThreadAbortException )
					{
						// Rethrown so the Abort from Dispose ends the thread instead of being
						// reported as an error.
						throw;
					}
					catch ( System.Exception ex )
					{
						// Something went wrong. Store the exception and report it on the user interface thread.
						exception = ex;
						invoker.BeginInvoke( new MethodInvoker( OnError ) );
					}

					// Reset the search state.
					breakSearch = false;
					// With searchText cleared, the next pass sleeps until StartSearch pulses.
					searchText = null;
				}
			}
		}


		/// <summary>
		/// Walks the list recursively. A provider is matched itself only when RealCommandItself is
		/// set, and its child commands are always walked. Null items are skipped.
		/// </summary>
		void ProcessList( IEnumerable searchCommands )
		{
			foreach ( IconCommand command in searchCommands )
			{
				// Item is not null but it is only a item that is at the end of the list and actually shouldn't be there.
				// It should break goes of this loop.
				if ( command != null )
				{
					// If the appliciation windows is closed while tracing, in most of the cases,the enumerator of the list returns a 
					// item which also gives Object referance not set to instance. Maybe we have to catch it within a try catch block again.
					ICommandsProvider provider;

					// Check, if the command is a wrapper for other commands.
					if ( command is ICommandsProvider )
					{
						provider = (ICommandsProvider) command;

						// Realcommand of the CommandStack is its stack it self, so it must be also processed.
						if ( provider.RealCommandItself )
						{
							ProcessCommand( command );
						}

						IEnumerable commands = ( (ICommandsProvider) command ).Commands;

						if ( commands != null )
						{
							ProcessList( commands );
						}
					}
					else
					{
						// Other items we need.
						ProcessCommand( command );
					}
				}

				// Break the loop if there are more than maxcount icons or if we have to break.
				if ( count > maxCount || breakSearch == true )
				{
					// This leaves only the current level. The caller's loop checks the same
					// condition after returning, so the whole walk unwinds.
					break;
				}
			}
		}

		/// <summary>
		/// Search for the icons with the name that is entered.
		/// </summary>
		void SearchIcons( )
		{
			// Reset count.
			count = 0;
			// Clear old icons.
			invoker.BeginInvoke( new MethodInvoker( OnClearSearch ) );

			// Clear, adds and finish are queued with BeginInvoke on one control, so they run on
			// the UI thread in that order.
			ProcessList( searchCommands );

			// Send finished search, to display (or notshow) warning.
			invoker.BeginInvoke( new MethodInvoker( OnSearchFinished ) );
		}

		bool MatchCommandName( IconCommand command, string text )
		{
			// Get the correct string to match.
			string toolTip = command.ToolTip;
			string toolTipDescription = command.ToolTipDescription;

			if ( toolTip != null && Compare( toolTip, text ) )
				return true;

			if ( toolTipDescription != null && Compare( toolTipDescription, text ) )
				return true;

			return false;
		}

		/// <summary>
		/// Case-insensitive substring test that skips colour codes written as text between two
		/// backslashes. pattern must be non-empty and already normalized, as StartSearch does.
		/// Example: source "aab", pattern "ab". The match fails at index 1, the scan restarts from
		/// index 1 and succeeds at index 2.
		/// </summary>
		bool Compare( string source, string pattern )
		{
			int idxPattern = 0;
			int idx = 0;

			// Ignore color coding.
			for ( int i = 0; i < source.Length; i++ )
			{
				if ( source[ i ] == '\\' )
				{
					i++;

					for ( ; i < source.Length && source[ i ] != '\\'; i++ ) { }

					i++;

					// Malformed string.
					if ( i >= source.Length )
					{
						// A colour code that reaches the end of the string cannot contain the
						// pattern.
						return false;
					}
				}

				if ( pattern[ idxPattern ] == Scrambler.RemoveCulture( char.ToLower( source[ i ] ) ) )
				{
					if ( idxPattern == 0 )
					{
						idx = i;
					}

					if ( idxPattern + 1 == pattern.Length )
					{
						return true;
					}

					idxPattern++;
				}
				else if ( idxPattern != 0 )
				{
					// Return at the current searching position.
					i = idx;
					idxPattern = 0;
				}
			}
			return false;
		}

		void ProcessCommand( IconCommand command )
		{
			if ( MatchCommandName( command, searchText ) )
			{
				// count is written on the search thread and read by OnSearchFinished on the UI
				// thread. That read happens only after this add has been queued.
				count++;
				invoker.BeginInvoke( new AddGlyphDelegate( AddGlyph ), new object[ ] { command } );
			}
		}

		/// <summary>
		/// Clear the found glyphs.
		/// </summary>
		void OnClearSearch( )
		{
			// No icons.
			glyphTableControl.InitializeCells( (Glyph[])null, 12 );

			lbMessage.Visible = false;
		}

		/// <summary>
		/// Display warning when no found glyphs.
		/// </summary>
		void OnSearchFinished( )
		{
			// If count = 0, tell that nothing was found.
			if ( count == 0 )
			{
				lbMessage.Text = GetString( "NothingFound" );
				lbMessage.Visible = true;
			}
		}

		/// <summary>
		/// Add Glyph to cell and overide the other glyph that is on its cell.
		/// </summary>
		/// <param name="command"></param>
		void AddGlyph( IconCommand command )
		{
			lbMessage.Visible = false;

			// Clone needed or all found commands are the same and you have a conflict in the cells.
			glyphTableControl.AddGlyph( GlyphFactory.CreateInstance( command.Clone( ) ) );
		}

		void StartSearch( string text )
		{
			lock ( startNewSearch )
			{
				breakSearch = false;
				// Normalized once here, so Compare only needs to normalize the source characters.
				searchText = Scrambler.RemoveCulture( text, true );
				Monitor.PulseAll( startNewSearch );
			}
		}

		void OnError( )
		{
			// Some error occured in the thread. Present it.
			if ( exception != null )
			{
				Application.OnThreadException( exception );
				exception = null;
			}
		}
		#endregion

		#region Framework Methods

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if( components != null )
					components.Dispose();

				// Stop the background thread.
				if ( backgroundJobThread != null )
				{
					// Join waits for the thread to end, so no BeginInvoke reaches the invoker
					// after it is disposed below.
					backgroundJobThread.Abort( );
					backgroundJobThread.Join( );
					backgroundJobThread = null;
				}

				// Has to be invoke after abortion of the background thread.
				if ( invoker != null )
				{
					invoker.Dispose( );
					invoker = null;
				}
			}

			base.Dispose( disposing );
		}

		protected override void OnLocalizationChanged( EventArgs e )
		{
			base.OnLocalizationChanged( e );

			btnCancel.Text = GetString( "btnCancel.Text" );
			btnOK.Text = GetString( "btnOK.Text" );
			lbIconName.Text = GetString( "lbIconName.Text" );
			Text = GetString( "Text" );
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent( )
		{
			this.components = new System.ComponentModel.Container( );
			this.btnOK = new System.Windows.Forms.Button( );
			this.btnCancel = new System.Windows.Forms.Button( );
			this.tbIconName = new System.Windows.Forms.TextBox( );
			this.lbIconName = new System.Windows.Forms.Label( );
			this.glyphTableControl = new GlyphTableControl( );
			this.pnlName = new System.Windows.Forms.Panel( );
			this.pnlGlyphs = new System.Windows.Forms.Panel( );
			this.lbMessage = new System.Windows.Forms.Label( );
			this.pnlButtons = new System.Windows.Forms.Panel( );
			this.timer1 = new System.Windows.Forms.Timer( this.components );
			this.pnlName.SuspendLayout( );
			this.pnlGlyphs.SuspendLayout( );
			this.pnlButtons.SuspendLayout( );
			this.SuspendLayout( );
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right );
			this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOK.Location = new System.Drawing.Point( 416, 8 );
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right );
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.Location = new System.Drawing.Point( 328, 8 );
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler( this.btnCancel_Click );
			// 
			// tbIconName
			// 
			this.tbIconName.Location = new System.Drawing.Point( 136, 8 );
			this.tbIconName.Name = "tbIconName";
			this.tbIconName.Size = new System.Drawing.Size( 232, 20 );
			this.tbIconName.TabIndex = 1;
			this.tbIconName.Text = "";
			this.tbIconName.TextChanged += new System.EventHandler( this.tbIconName_TextChanged );
			// 
			// lbIconName
			// 
			this.lbIconName.Location = new System.Drawing.Point( 16, 8 );
			this.lbIconName.Name = "lbIconName";
			this.lbIconName.Size = new System.Drawing.Size( 112, 23 );
			this.lbIconName.TabIndex = 2;
			this.lbIconName.Text = "Name";
			this.lbIconName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// glyphTableControl
			// 
			this.glyphTableControl.AutoScroll = true;
			this.glyphTableControl.AutoSize = false;
			this.glyphTableControl.BackColor = System.Drawing.Color.Black;
			this.glyphTableControl.BitmapCaching = false;
			this.glyphTableControl.BorderColor = System.Drawing.SystemColors.Control;
			this.glyphTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
			this.glyphTableControl.EditorGridHeight = 29;
			this.glyphTableControl.EditorGridWidth = 40;
			this.glyphTableControl.GlyphBackground = System.Drawing.Color.Empty;
			this.glyphTableControl.HighlightCell = null;
			this.glyphTableControl.IsMouseWheelEnhancedScrollingEnabled = true;
			this.glyphTableControl.Location = new System.Drawing.Point( 7, 0 );
			this.glyphTableControl.MoveSubstitutionGlyph = null;
			this.glyphTableControl.Name = "glyphTableControl";
			this.glyphTableControl.PopupFakeUnionGlyphs = false;
			this.glyphTableControl.ReorderMode = false;
			this.glyphTableControl.SimpleDragDropController = null;
			this.glyphTableControl.Size = new System.Drawing.Size( 482, 133 );
			this.glyphTableControl.TabIndex = 3;
			this.glyphTableControl.TestIfCellIsMoveable = null;
			this.glyphTableControl.TransparentGlyphBackground = System.Drawing.Color.Black;
			this.glyphTableControl.VisualStyleEnabled = false;
			this.glyphTableControl.CellClicked += new System.Windows.Forms.MouseEventHandler( this.glyphTableControl_CellClicked );
			// 
			// pnlName
			// 
			this.pnlName.Controls.Add( this.tbIconName );
			this.pnlName.Controls.Add( this.lbIconName );
			this.pnlName.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlName.Location = new System.Drawing.Point( 0, 0 );
			this.pnlName.Name = "pnlName";
			this.pnlName.Size = new System.Drawing.Size( 496, 40 );
			this.pnlName.TabIndex = 4;
			// 
			// pnlGlyphs
			// 
			this.pnlGlyphs.Controls.Add( this.lbMessage );
			this.pnlGlyphs.Controls.Add( this.glyphTableControl );
			this.pnlGlyphs.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlGlyphs.Location = new System.Drawing.Point( 0, 40 );
			this.pnlGlyphs.Name = "pnlGlyphs";
			this.pnlGlyphs.Size = new System.Drawing.Size( 496, 133 );
			this.pnlGlyphs.TabIndex = 5;
			// 
			// lbMessage
			// 
			this.lbMessage.BackColor = System.Drawing.Color.Black;
			this.lbMessage.ForeColor = System.Drawing.Color.White;
			this.lbMessage.Location = new System.Drawing.Point( 72, 48 );
			this.lbMessage.Name = "lbMessage";
			this.lbMessage.Size = new System.Drawing.Size( 352, 40 );
			this.lbMessage.TabIndex = 4;
			this.lbMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Controls.Add( this.btnOK );
			this.pnlButtons.Controls.Add( this.btnCancel );
			this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlButtons.Location = new System.Drawing.Point( 0, 173 );
			this.pnlButtons.Name = "pnlButtons";
			this.pnlButtons.Size = new System.Drawing.Size( 496, 40 );
			this.pnlButtons.TabIndex = 5;
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
			// 
			// FindGlyphForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size( 5, 13 );
			this.ClientSize = new System.Drawing.Size( 496, 213 );
			this.Controls.Add( this.pnlGlyphs );
			this.Controls.Add( this.pnlName );
			this.Controls.Add( this.pnlButtons );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindGlyphForm";
			this.ShowInTaskbar = false;
			this.Text = "FindGlyphForm";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler( this.FindGlyphForm_KeyDown );
			this.pnlName.ResumeLayout( false );
			this.pnlGlyphs.ResumeLayout( false );
			this.pnlButtons.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion

		#region Event Handlers
		private void btnCancel_Click( object sender, System.EventArgs e )
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close( );
		}

		private void btnOK_Click( object sender, System.EventArgs e )
		{
			if ( glyphTableControl.HighlightCell != null && glyphTableControl.HighlightCell.Glyph != null )
			{
				selectedGlyph = glyphTableControl.HighlightCell.Glyph;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close( );
			}
		}

		private void tbIconName_TextChanged( object sender, System.EventArgs e )
		{
			// Searches need at least two characters. Shorter text clears the table at once
			// instead.
			if ( tbIconName.Text != null && tbIconName.TextLength >= 2 )
			{
				// Search after a short delay.
				timer1.Enabled = true;
				return;
			}

			if ( glyphTableControl.CommandsCount != 0 )
			{
				glyphTableControl.ClearCommands( );
			}

			lbMessage.Text = GetString( "NameTooShort" );
			lbMessage.Visible = true;
		}

		private void glyphTableControl_CellClicked( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			if ( glyphTableControl.HighlightCell != null && glyphTableControl.HighlightCell.Glyph != null )
			{
				selectedGlyph = glyphTableControl.HighlightCell.Glyph;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close( );
			}
		}

		private void timer1_Tick( object sender, System.EventArgs e )
		{
			timer1.Enabled = false;

			// The text may have changed since the timer was started, so the length is checked
			// again.
			if ( tbIconName.Text != null && tbIconName.TextLength >= 2 )
			{
				StartSearch( tbIconName.Text );
				return;
			}

			lbMessage.Text = GetString( "NameTooShort" );
			lbMessage.Visible = true;
		}

		private void FindGlyphForm_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			if ( e.Handled )
			{
				return;
			}

			if ( e.KeyData == System.Windows.Forms.Keys.Escape )
			{
				btnCancel_Click( sender, e );
				e.Handled = true;
				return;
			}

			// Return in the name box moves to the first result and accepts it only when it is the
			// sole match. Elsewhere Return acts as OK.
			if ( e.KeyData == System.Windows.Forms.Keys.Return )
			{
				if ( tbIconName.Focused )
				{
					int commandsCount = glyphTableControl.CommandsCount;

					if ( commandsCount != 0 )
					{
						// Move to the first found glyph and take it directly if it is the only one.
						glyphTableControl.Focus( );
						// Cell (0,0) holds the first glyph added.
						glyphTableControl.HighlightCell = glyphTableControl.GetCellInfoAtCoordinate( 0, 0 );

						if ( commandsCount == 1 )
						{
							btnOK_Click( sender, e );
						}
					}
				}
				else
				{
					btnOK_Click( sender, e );
				}

				e.Handled = true;
			}
		}
		#endregion
	}
}
