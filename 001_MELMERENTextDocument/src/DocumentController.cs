using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Diagnostics;
using System.Globalization;

using MELMEREN.TextDocument.Editor;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// Controls and manipulates contents of a <see cref="Document"/>.
	/// It performs basic processing on documents, handles text cursor and selection.
	/// </summary>
	public class DocumentController : IDisposable, IUndoRedoInvoker, ISynchronized
	{
		#region Inner Types
		/// <summary>
		/// Flags that express requirements that are checked against an instance
		/// of undo/redo buffer.
		/// </summary>
		[Flags]
		private enum UndoRedoFlags
		{
			None = 0,
			/// <summary>
			/// Set when the controller must keep an undo/redo buffer even if the document supplies
			/// none; it is on by default.
			/// </summary>
			ForceUndoRedoSupport = 1,
			/// <summary>
			/// Set only while _undoRedoBuffer is the DefaultUndoRedoBuffer created by this
			/// controller, not one supplied by a caller or by the document.
			/// </summary>
			ActiveUndoRedoBufferForced = 2
		}

		/// <summary>
		/// Exposes the caret as an ITextPoint under the controller's lock and raises the caret's
		/// coordinate events again with itself as the sender. Its SyncLock is the controller's own
		/// lock, so taking the cursor lock after the controller lock acquires the same lock a
		/// second time.
		/// </summary>
		private class PrivateTextCursor : ITextPoint, ISynchronized
		{
			private DocumentController _controller;
			private ITextCaretController _textCaret;

			public PrivateTextCursor( DocumentController controller, ITextCaretController textCaret )
			{
				if( controller == null )
				{
					throw new ArgumentNullException( "controller" );
				}
				if( textCaret == null )
				{
					throw new ArgumentNullException( "textCaret" );
				}

				_controller = controller;
				_textCaret = textCaret;
				// The handlers wrap the caret's event arguments, so listeners get this cursor
				// rather than the caret as the source.
				_textCaret.CoordinatesChanging += new
					TextCaretCoordinatesEventHandler( textCaret_CoordinatesChanging );
				_textCaret.CoordinatesChanged += new
					TextCaretCoordinatesEventHandler( textCaret_CoordinatesChanged );
			}

			public IReaderWriterLock SyncLock
			{
				get
				{
					return _controller.SyncLock;
				}
			}
			
			public TextCoordinates Coordinates
			{
				get
				{
					TextCoordinates textCoords;

					using( _controller.SyncLock.AcquireReader() )
					{
						textCoords = _textCaret.Coordinates;
					}

					return textCoords;
				}
				set
				{
					using( _controller.SyncLock.AcquireWriter() )
					{
						_textCaret.Coordinates = value;
					}
				}
			}

			public event TextPointCoordinatesEventHandler CoordinatesChanging;
			public event TextPointCoordinatesEventHandler CoordinatesChanged;
			public event TextPointChangeEventHandler InformationChanged;

			internal void NotifyDocumentChanged()
			{
				// Sets the caret directly instead of through Coordinates. It runs from
				// _setDocument, where the controller writer lock is already held.
				_textCaret.Coordinates = TextCoordinates.Zero;
			}

			internal void NotifyDocumentTextChanged( TextReplaceEventArgs e )
			{
				// Lets the caret follow a text replacement. It is called from text_Changed before
				// the folding strategy is told.
				_textCaret.Replace( e.Start, e.End, e.NewEnd );
			}

			private void FireCoordinatesChanging( TextPointCoordinatesEventArgs e )
			{
				TextPointCoordinatesEventHandler handler = CoordinatesChanging;
				if( handler != null )
				{
					handler( this, e );
				}
			}

			private void FireCoordinatesChanged( TextPointCoordinatesEventArgs e )
			{
				TextPointCoordinatesEventHandler handler = CoordinatesChanged;
				if( handler != null )
				{
					handler( this, e );
				}
			}

			private void FireInformationChanged( TextPointChangeEventArgs e )
			{
				TextPointChangeEventHandler handler = InformationChanged;
				if( handler != null )
				{
					handler( this, e );
				}
			}

			private void textCaret_CoordinatesChanging( object sender,
				TextCaretCoordinatesEventArgs e )
			{
				FireCoordinatesChanging( new TextPointCoordinatesEventArgs(
					this, e.OldCoordinates, e.NewCoordinates ) );
			}

			private void textCaret_CoordinatesChanged( object sender,
				TextCaretCoordinatesEventArgs e )
			{
				FireCoordinatesChanged( new TextPointCoordinatesEventArgs(
					this, e.OldCoordinates, e.NewCoordinates ) );
			}
		}
		#endregion

		#region Variable Members
		private readonly IReaderWriterLock _syncLock = new ReaderWriterLock();
		private Document _document;
		private IUndoRedoBufferController _undoRedoBuffer;
		private readonly PrivateTextCursor _textCursor;
		private readonly ITextEditorConnection _textEditorConnection;
		private readonly DefaultSelection _selection;
		private bool _virtualSpaceEnabled;
		private bool _readOnly;
		private bool _disableNewLines;
		private ILineDelimiterService _lineDelimiterService;
		private IWordBoundaryStrategy _wordBoundaryStrategy;
		private IIndentationStrategy _indentationStrategy;
		private IFoldingStrategy _foldingStrategy;
		private uint _undoTransactionCounter;
		private UndoRedoFlags _undoRedoFlags =
			UndoRedoFlags.ForceUndoRedoSupport;
		/// <summary>
		/// -1 means no limit; see MaximumBufferLength.
		/// </summary>
		private int _maximumBufferLength = -1;
		private readonly List<ClipboardControllerEntry> _clipboardControllers =
			new List<ClipboardControllerEntry>();
		#endregion

		#region Events
		/// <summary>
		/// Raised when the document is about to be changed.
		/// </summary>
		public event EventHandler DocumentChanging;
		/// <summary>
		/// Raised when the document is changed.
		/// </summary>
		public event EventHandler DocumentChanged;
		/// <summary>
		/// Raised when the undo/redo buffer of the current <see cref="Document"/> is changed.
		/// </summary>
		public event UndoRedoBufferChangeHandler UndoRedoBufferChanged;
		/// <summary>
		/// Raised when virtual space is enabled or disabled.
		/// </summary>
		public event EventHandler VirtualSpaceEnabledChanged;
		/// <summary>
		/// Raised when a folding strategy is changed.
		/// </summary>
		public event EventHandler FoldingStrategyChanged;
		/// <summary>
		/// Raised when the controller becomes read only or not.
		/// </summary>
		public event EventHandler ReadOnlyChanged;
		/// <summary>
		/// Raised when the ability to copy text
		/// is changed.
		/// </summary>
		public event EventHandler CanClipboardCopyChanged;
		/// <summary>
		/// Raised when the ability to paste text
		/// is changed.
		/// </summary>
		public event EventHandler CanClipboardPasteChanged;		
		/// <summary>
		/// Raised when an operation would make the document grow over
		/// <see cref="MaximumBufferLength"/>.
		/// </summary>
		public event EventHandler MaximumBufferLengthExceeded;
		/// <summary>
		/// Raised when <see cref="DemoLimitation"/> is called.
		/// </summary>
		public event EventHandler DemoLimitationOccurred;
		#endregion


		#region Constructor/Destructor
		public DocumentController( ITextCaretController textCaret,
			ITextEditorConnection textEditorConnection )
		{
			this._textEditorConnection = textEditorConnection;
			// The selection is given this controller's SyncLock as well.
			_textCursor = new PrivateTextCursor( this, textCaret );
			_selection = new DefaultSelection( SyncLock );

			// The default clipboard controller sits at priority 0, so others can be added above or
			// below it.
			AddClipboardController( DefaultClipboardController.Instance, 0 );
		}

		~DocumentController()
		{
			Dispose( false );
		}

		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			using( SyncLock.AcquireWriter() )
			{
				Dispose( true );
			}

			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Releases the resources used by this object.
		/// </summary>
		/// <param name="disposing">
		/// <b>true</b> to release both managed and unmanaged resources;
		/// <b>false</b> to release only unmanaged resources.
		/// </param>
		protected virtual void Dispose( bool disposing )
		{
			if( disposing )
			{
				DisposeClipboardControllers();
				// Detaches from the document's events and drops the undo/redo buffer through the
				// normal setter, which raises DocumentChanging and DocumentChanged.
				Document = null;
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the synchronization object that synchronizes access to the controller.
		/// </summary>
		public IReaderWriterLock SyncLock
		{
			get
			{
				return _syncLock;
			}
		}

		/// <summary>
		/// Gets the text cursor of the controller. The text cursor
		/// indicates position that later can be used for text editing or
		/// as start position for selection.
		/// </summary>
		public ITextPoint TextCursor
		{
			get
			{
				return _textCursor;
			}
		}

		/// <summary>
		/// Gets the undo/redo buffer for the current <see cref="Document"/>.
		/// </summary>
		public IUndoRedoBuffer UndoRedoBuffer
		{
			get
			{
				IUndoRedoBuffer undoRedoBuffer;

				using( _syncLock.AcquireReader() )
				{
					// Callers never get null; without a buffer they get the shared
					// NullUndoRedoBufferController.
					undoRedoBuffer = _undoRedoBuffer != null ?
						_undoRedoBuffer : NullUndoRedoBufferController.Instance;
				}

				return undoRedoBuffer;
			}
		}

		/// <summary>
		/// Gets the interaface to the current selection of the associated <see cref="Document"/>.
		/// </summary>
		public ISelection Selection
		{
			get
			{
				return _selection;
			}
		}
		
		/// <summary>
		/// Gets or sets the document that is processed and manipulated by this controller.
		/// </summary>
		public Document Document
		{
			get
			{
				Document value;

				using( _syncLock.AcquireReader() )
				{
					value = _document;
				}

				return value;
			}
			set
			{
				SetDocument( value, null );
			}
		}

		/// <summary>
		/// Sets the document together with the undo/redo buffer controller to use for it.
		/// </summary>
		/// <param name="document">Document</param>
		/// <param name="undoRedoBuffer">Undo/Redo buffer controller</param>
		public void SetDocument( Document document,
			IUndoRedoBufferController undoRedoBuffer )
		{
			// A buffer without a document is rejected before any lock is taken. A null document
			// with a null buffer is allowed and detaches the controller.
			if( document == null && undoRedoBuffer != null )
			{
				throw new ArgumentException( "It is invalid to set an undo/redo buffer " +
					"when the document is not specified.", "undoRedoBuffer" );
			}

			using( _syncLock.AcquireWriter() )
			{
				// The outgoing document's writer lock is held during the swap, so no edit on it
				// runs while its handlers are detached.
				if( this._document != null )
				{
					using( this._document.SyncLock.AcquireWriter() )
					{
						_setDocument( document, undoRedoBuffer );
					}
				}
				else
				{
					_setDocument( document, undoRedoBuffer );
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the controller must have an undo/redo buffer.
		/// When its value is changed to <b>true</b> an undo/redo buffer is
		/// created if it does not already exist.
		/// </summary>
		public bool ForceUndoRedoSupport
		{
			get
			{
				bool value;

				using( _syncLock.AcquireReader() )
				{
					value = ( _undoRedoFlags & UndoRedoFlags.ForceUndoRedoSupport ) != 0;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					if( value != ( ( _undoRedoFlags & UndoRedoFlags.ForceUndoRedoSupport ) != 0 ) )
					{
						if( value )
						{
							_undoRedoFlags |= UndoRedoFlags.ForceUndoRedoSupport;
						}
						else
						{
							_undoRedoFlags &= ~UndoRedoFlags.ForceUndoRedoSupport;
						}

						// When the current buffer is the auto-created one, null is passed so the
						// buffer is dropped (force off) or kept (force on). A buffer from a caller
						// or from the document is passed back as explicit and is kept either way.
						// Turning support on with no buffer creates one when a document is set.
						UpdateUndoRedoBufferSupport( false,
							( _undoRedoFlags & UndoRedoFlags.ActiveUndoRedoBufferForced ) != 0 ?
							null : _undoRedoBuffer );
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether virtual space is enabled.
		/// </summary>
		public bool VirtualSpaceEnabled
		{
			get
			{
				bool value;

				using( _syncLock.AcquireReader() )
				{
					value = _virtualSpaceEnabled;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					if( _virtualSpaceEnabled != value )
					{
						_virtualSpaceEnabled = value;
						// VirtualSpaceEnabledChanged handlers run before the cursor is clamped
						// again below.
						FireVirtualSpaceEnabledChanged();

						// update text cursor coordinates:
						SetTextCursor( _textCursor.Coordinates );
					}

					// Runs even when the value did not change, keeping the selection in step
					// whenever a document is attached.
					if( _document != null )
					{
						// update selection:
						_selection.VirtualSpaceEnabled = value;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the document is read only.
		/// If it is set to true no changes are allowed.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				bool value;

				using( _syncLock.AcquireReader() )
				{
					value = _readOnly;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					if( _readOnly != value )
					{
						_readOnly = value;
						FireReadOnlyChanged();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the document is allowed to contain
		/// new-lines.
		/// </summary>
		public bool DisableNewLines
		{
			get
			{
				bool value;
				
				using( _syncLock.AcquireReader() )
				{
					value = _disableNewLines;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					_disableNewLines = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets maximum buffer length. This property defines maximum buffer size to which
		/// the document can grow. If this value is exceeded and something is being inserted, insertion
		/// is disabled and <see cref="MaximumBufferLengthExceeded"/> is fired.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">Value is less than -1.</exception>
		public int MaximumBufferLength
		{
			get
			{
				int value;

				using( _syncLock.AcquireReader() )
				{
					value = _maximumBufferLength;
				}

				return value;
			}
			set
			{
				// -1 disables the limit, and 0 or above is a cap checked only when an edit grows
				// the text.
				if( value < -1)
				{
					throw new ArgumentOutOfRangeException();
				}

				using( _syncLock.AcquireWriter() )
				{
					_maximumBufferLength = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the new-line service.
		/// </summary>
		public ILineDelimiterService LineDelimiterService
		{
			get
			{
				ILineDelimiterService value;

				using( _syncLock.AcquireReader() )
				{
					value = _lineDelimiterService;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					_lineDelimiterService = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the word boundaty strategy used by this controller instance.
		/// This property can be <b>null</b> if word boundaries cannot be determined.
		/// This may happen when there is no language specified for the
		/// <see cref="Document"/>.
		/// </summary>
		public IWordBoundaryStrategy WordBoundaryStrategy
		{
			get
			{
				IWordBoundaryStrategy value;

				using( _syncLock.AcquireReader() )
				{
					value = _wordBoundaryStrategy;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					_wordBoundaryStrategy = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the indetation strategy used by this controller instance.
		/// This property can be <b>null</b> if the indetation provider of the
		/// language is undefined. This may happen when there is no language specified for
		/// the <see cref="Document"/>.
		/// </summary>
		public IIndentationStrategy IndentationStrategy
		{
			get
			{
				IIndentationStrategy value;

				using( _syncLock.AcquireReader() )
				{
					value = _indentationStrategy;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					_indentationStrategy = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets <see cref="IFoldingStrategy" /> which is used to
		/// process folding.
		/// </summary>
		public IFoldingStrategy FoldingStrategy
		{
			get
			{
				IFoldingStrategy value;

				using( _syncLock.AcquireReader() )
				{
					value = _foldingStrategy;
				}

				return value;
			}
			set
			{
				using( _syncLock.AcquireWriter() )
				{
					_foldingStrategy = value;

					FireFoldingStrategyChanged();
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Raises <see cref="DemoLimitationOccurred"/>.
		/// </summary>
		public void DemoLimitation()
		{
			EventHandler handler = DemoLimitationOccurred;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Sets the text cursor coordinates to the specified value.
		/// </summary>
		/// <param name="value">
		/// Coordinates to set to.
		/// </param>
		public void SetTextCursor( TextCoordinates value )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					using( _document.SyncLock.AcquireReader() )
					{
						ITextLineCollection lines = _document.Text.Lines;

						// The line is clamped first, so the character clamp below works on a real
						// line.
						value = _document.ClipLine( value );

						// Without virtual space the column is kept within the line. With it,
						// columns past the line end are allowed and only negative values are
						// raised to 0.
						if( !_virtualSpaceEnabled )
						{
							value = _document.ClipCharacter( value );
						}
						else if( value.Character < 0 )
						{
							value.Character = 0;
						}

						_textCursor.Coordinates = value;
					}
				}
				else
				{
					// With no document, the cursor rests at the origin.
					_textCursor.Coordinates = TextCoordinates.Zero;
				}
			}
		}

		/// <summary>
		/// Gets the text of the document between the specified coordinates.
		/// </summary>
		/// <param name="start">The zero-based position in text at which
		/// the substring	begins.</param>
		/// <param name="end">The zero-based position in text at which
		/// the substring where the substring ends.</param>
		/// <returns> 
		/// A string equal to the substring of the document text
		/// from the position <i>start</i> up to the position <i>end</i> if any.
		/// If this does not exist we return an empty string.
		/// </returns> 
		/// <exception cref="ArgumentOutOfRangeException">
		/// Position found in <i>end</i> is lower than the start.
		/// </exception>
		public string Substring( TextCoordinates start, TextCoordinates end )
		{
			if( start > end )
			{
				throw new ArgumentOutOfRangeException( "end" );
			}

			using( _syncLock.AcquireReader() )
			{
				if( _document == null )
				{
					return string.Empty;
				}

				using( _document.SyncLock.AcquireReader() )
				{
					// Coordinates past the last line or inside virtual space are mapped onto real
					// text, so the substring never reads past a line end.
					start = _document.ClipLine( start );
					end = _document.ClipLine( end );
					_document.FilterVirtualSpace( ref start );
					_document.FilterVirtualSpace( ref end );

					return _document.Text.Substring( start, end );
				}
			}
		}

		/// <summary>
		/// Commences grouping of undo/redo operations into a batches. Undo/redo operations
		/// are grouped into batches that are undone and redone together. For example all
		/// key press actions, resulting in multiple text insert actions, within a single
		/// transaction would be undone together.
		/// Note that only the outermost transaction is relevant.
		/// Calls to this method can be nested.
		/// </summary>
		public void BeginUndoTransaction()
		{
			using( _syncLock.AcquireWriter() )
			{
				// Refuses to wrap the nesting counter instead of restarting it at 0.
				if( _undoTransactionCounter == uint.MaxValue )
				{
					throw new InvalidOperationException();
				}

				// Every nested begin is also forwarded to the buffer, and each must be matched by
				// one EndUndoTransaction.
				_undoTransactionCounter++;

				if( _undoRedoBuffer != null )
				{
					_undoRedoBuffer.BeginTransaction();
				}
			}
		}

		/// <summary>
		/// Completes the grouping of undo/redo operations into a transaction.
		/// </summary>
		public void EndUndoTransaction()
		{
			EndUndoTransaction( false );
		}

		/// <summary>
		/// Completes the grouping of undo/redo operations into a transaction.
		/// </summary>
		/// <param name="rollback">If it is true, all operations wrapped in
		/// current transaction will be rolled back. Otherwise all operations wrapped
		/// within a transaction will be grouped into a single undo/redo batch and
		/// undone/redone together.</param>
		public void EndUndoTransaction( bool rollback )
		{
			using( _syncLock.AcquireWriter() )
			{
				// An end without a matching begin throws and leaves the buffer untouched.
				if( _undoTransactionCounter == 0 )
				{
					throw new InvalidOperationException();
				}
				_undoTransactionCounter--;

				if( _undoRedoBuffer != null )
				{
					using( _undoRedoBuffer.SyncLock.AcquireWriter() )
					{
						if( rollback )
						{
							_undoRedoBuffer.RollbackTransaction( this );
						}
						else
						{
							_undoRedoBuffer.CommitTransaction( this );
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks if text cursor position and New position, set it and make selection.
		/// </summary>
		/// <param name="newTextCoords">New position to which text cursor is set.</param>
		/// <param name="select">If true, selection is made.</param>
		/// <returns>Return true if the text cursor position was changed, otherwise false.</returns>
		public bool ProcessMovement( TextCoordinates newTextCoords, bool select,
			bool handleFoldings )
		{
			// The controller, selection and cursor locks are the same lock (see the constructor).
			// The document lock is taken after them.
			using( _syncLock.AcquireWriter() )
			using( _selection.SyncLock.AcquireWriter() )
			using( _textCursor.SyncLock.AcquireWriter() )
			{
				if( _document == null )
				{
					return false;
				}

				using( _document.SyncLock.AcquireWriter() )
				{
					if( handleFoldings )
					{
						// With folding handled, the target is moved out of hidden text onto
						// folded-view text coordinates.
						newTextCoords = _document.CoordinatesTranslator.ToFolded(
							newTextCoords, false ).TextCoordinates;
					}

					if( select )
					{
						// The anchor is the old cursor when nothing is selected, and otherwise the
						// existing anchor, so repeated selecting moves extend from the same point.
						_selection.Select(
							_selection.IsEmpty ? _textCursor.Coordinates : _selection.From,
							newTextCoords );
					}
					else
					{
						_selection.Deselect();
					}

					// The selection is updated above even when the cursor does not move; the
					// return value reports only cursor movement.
					if( TextCursor.Coordinates != newTextCoords )
					{
						_textCursor.Coordinates = newTextCoords;
						ScrollToCursor();
						return true;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Processes text cursor movement.
		/// </summary>
		/// <param name="movement">Description of movement.</param>
		/// <param name="select">Flag, select text?</param>
		/// <param name="handleFoldings">
		/// Flag, should HideFolding be extended or not.
		/// </param>
		/// <returns>True, when the movement has been carried out, false otherwise</returns>
		public bool ProcessMovement( DocumentControllerMovement movement,
			bool select, bool handleFoldings )
		{
			using( _syncLock.AcquireWriter() )
			using( _selection.SyncLock.AcquireWriter() )
			using( _textCursor.SyncLock.AcquireWriter() )
			{
				if( _document == null )
				{
					return false;
				}
				using( _document.SyncLock.AcquireWriter() )
				{
					ITextLineCollection lines = _document.Text.Lines;
					// coords is the position before the move, and the return value compares
					// against it.
					TextCoordinates coords = _textCursor.Coordinates;
					TextCoordinates newCoords;
					bool virtualize = false;

					switch( movement )
					{
						case DocumentControllerMovement.LeftCharacter:
							{
								// Character moves come back already clamped by
								// GetSiblingCoordinates and skip the clip at the end of the
								// default branch. Leftward and upward moves set virtualize, which
								// is passed to ToFolded after the switch.
								newCoords = GetSiblingCoordinates( coords, false, false, false );
								virtualize = true;
								break;
							}

						case DocumentControllerMovement.RightCharacter:
							{
								newCoords = GetSiblingCoordinates( coords, true, false, false );
								break;
							}

						case DocumentControllerMovement.LeftCharacterLineFall:
							{
								newCoords = GetSiblingCoordinates( coords, false, false, true );
								virtualize = true;
								break;
							}

						case DocumentControllerMovement.RightCharacterLineFall:
							{
								newCoords = GetSiblingCoordinates( coords, true, false, true );
								break;
							}

						default:
							{
								// Every other move starts from a cursor whose line is inside the
								// document.
								newCoords = _document.ClipLine( coords );

								switch( movement )
								{
									case DocumentControllerMovement.LeftWord:
										{
											// Without a word strategy, word moves keep the
											// cursor's column apart from the clip below.
											IWordBoundaryStrategy wordStrategy = _wordBoundaryStrategy;
											if( wordStrategy != null )
											{
												newCoords = wordStrategy.GetWordBoundaryOnLeft(
													_document, newCoords,
													WordBoundaryOptions.ExcludeRelCoords |
													WordBoundaryOptions.IgnoreWhitespaceAfter );
											}
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.RightWord:
										{
											IWordBoundaryStrategy wordStrategy = _wordBoundaryStrategy;
											if( wordStrategy != null )
											{
												newCoords = wordStrategy.GetWordBoundaryOnRight(
													_document, newCoords,
													WordBoundaryOptions.ExcludeRelCoords |
													WordBoundaryOptions.IgnoreWhitespaceAfter );
											}
											break;
										}

									case DocumentControllerMovement.LeftWordLineFall:
										{
											IWordBoundaryStrategy wordStrategy = _wordBoundaryStrategy;
											if( wordStrategy != null )
											{
												newCoords = wordStrategy.GetWordBoundaryOnLeft(
													_document, newCoords,
													WordBoundaryOptions.ExcludeRelCoords |
													WordBoundaryOptions.LineFall |
													WordBoundaryOptions.IgnoreWhitespaceAfter );
											}
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.RightWordLineFall:
										{
											IWordBoundaryStrategy wordStrategy = _wordBoundaryStrategy;
											if( wordStrategy != null )
											{
												newCoords = wordStrategy.GetWordBoundaryOnRight(
													_document, newCoords,
													WordBoundaryOptions.ExcludeRelCoords |
													WordBoundaryOptions.LineFall |
													WordBoundaryOptions.IgnoreWhitespaceAfter );
											}
											break;
										}

									case DocumentControllerMovement.LineStart:
										{
											// Branches that resolve folding themselves clear
											// handleFoldings, so the ToFolded step after the
											// switch is skipped.
											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													GetFoldedLineStart( newCoords.Line );
												handleFoldings = false;
											}
											else
											{
												newCoords.Character = 0;
											}
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.LineEnd:
										{
											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													GetFoldedLineEnd( newCoords.Line );
												handleFoldings = false;
											}
											else
											{
												newCoords.Character = lines[newCoords.Line].Length;
											}
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.LineHome:
										{
											int character = 0;

											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													GetFoldedLineStart( newCoords.Line );
											}

											ITextLine line = lines[newCoords.Line];
											int end = line.Length;

											if( handleFoldings )
											{
												// A fold that starts on this line cuts the scan
												// short, so the home column is searched only in the
												// text before the fold.
												AbstractMarker fold = _document.FoldingManager.FindNearestFold( newCoords );

												if( fold != null )
												{
													TextCoordinates foldStart = fold.Start;

													if( foldStart.Line == newCoords.Line )
													{
														if( foldStart.Character < end )
														{
															end = foldStart.Character;
														}
													}
												}

												handleFoldings = false;
											}

											// Skips leading white space, and a line that is white
											// space up to end falls back to column 0. Example: "
											// foo" gives 4 and "    " gives 0.
											while( character < end && Char.IsWhiteSpace( line[character] ) )
											{
												character++;
											}
											newCoords.Character = ( character < end ? character : 0 );
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.TogglingHome:
										{
											// The column from before any folding translation
											// decides the toggle.
											int oldColumn = newCoords.Character;

											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													GetFoldedLineStart( newCoords.Line );
											}

											ITextLine line = lines[newCoords.Line];
											int character = 0;
											int end = line.Length;

											if( handleFoldings )
											{
												AbstractMarker fold = _document.FoldingManager.FindNearestFold( newCoords );

												if( fold != null )
												{
													TextCoordinates foldStart = fold.Start;

													if( foldStart.Line == newCoords.Line )
													{
														if( foldStart.Character < end )
														{
															end = foldStart.Character;
														}
													}
												}

												handleFoldings = false;
											}

											while( character < end && Char.IsWhiteSpace( line[character] ) )
											{
												character++;
											}
											// At the first non-white column the cursor goes to 0,
											// and anywhere else it goes to that column. Example:
											// on "    foo", column 4 goes to 0, and columns 0 or 7
											// go to 4.
											newCoords.Character = ( oldColumn != character ? character : 0 );
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.LineUp:
										{
											if( handleFoldings )
											{
												// Stepping through folded lines treats a collapsed
												// region as one line. The result is then mapped back
												// to text coordinates.
												newCoords = _document.CoordinatesTranslator.
													ToFolded( newCoords, true ).FoldedCoordinates;;

												if( newCoords.Line > 0 )
												{
													newCoords.Line--;
												}
												
												newCoords = _document.CoordinatesTranslator.
													ToText( newCoords ).TextCoordinates;
												handleFoldings = false;
											}
											else if( newCoords.Line > 0 )
											{
												newCoords.Line--;
											}
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.LineDown:
										{
											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													ToFolded( newCoords, true ).FoldedCoordinates;;

												// The cursor stays on the last folded line when it
												// is already there.
												if( newCoords.Line + 1 < _document.FoldingManager.FoldedLineCount )
												{
													newCoords.Line++;
												}
												
												newCoords = _document.CoordinatesTranslator.
													ToText( newCoords ).TextCoordinates;
												handleFoldings = false;
											}
											else if( newCoords.Line + 1 < lines.Count )
											{
												newCoords.Line++;
											}
											break;
										}

									case DocumentControllerMovement.PageUp:
										{
											// Without an editor connection, a page is one line.
											int pageLines = _textEditorConnection != null ?
												_textEditorConnection.PageLines : 1;

											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													ToFolded( newCoords, true ).FoldedCoordinates;

												newCoords.Line = newCoords.Line > pageLines ?
													newCoords.Line - pageLines : 0;
												
												newCoords = _document.CoordinatesTranslator.
													ToText( newCoords ).TextCoordinates;
												handleFoldings = false;
											}
											else
											{
												newCoords.Line = newCoords.Line > pageLines ?
													newCoords.Line - pageLines : 0;
											}

											// The view is also scrolled by a page, in addition to
											// moving the cursor.
											if( _textEditorConnection != null )
											{
												_textEditorConnection.ScrollVertical( true,
													TextEditorScrollUnit.Page );
											}
											virtualize = true;
											break;

										}

									case DocumentControllerMovement.PageDown:
										{
											int pageLines = _textEditorConnection != null ?
												_textEditorConnection.PageLines : 1;

											if( handleFoldings )
											{
												newCoords = _document.CoordinatesTranslator.
													ToFolded( newCoords, true ).FoldedCoordinates;

												newCoords.Line += pageLines;

												int maxFolded = _document.FoldingManager.FoldedLineCount;
												if( newCoords.Line >= maxFolded )
												{
													newCoords.Line = maxFolded - 1;
												}

												newCoords = _document.CoordinatesTranslator.
													ToText( newCoords ).TextCoordinates;
												handleFoldings = false;
											}
											else
											{
												// The unfolded case clamps to the last text line in
												// the same way.
												newCoords.Line += pageLines;

												if( newCoords.Line >= lines.Count )
												{
													newCoords.Line = lines.Count - 1;
												}
											}

											if( _textEditorConnection != null )
											{
												_textEditorConnection.ScrollVertical( false,
													TextEditorScrollUnit.Page );
											}
											break;
										}

									case DocumentControllerMovement.AbsoluteTop:
										{
											newCoords = TextCoordinates.Zero;
											virtualize = true;
											break;
										}

									case DocumentControllerMovement.AbsoluteBottom:
										{
											// Goes to the end of the last line.
											newCoords.Line = lines.Count - 1;
											newCoords.Character = lines[newCoords.Line].Length;
											virtualize = true;
											break;
										}

									default:
										{
											// not implemented or invalid move specified
											return false;
										}
								}

								// fix new coordinates to be inside the document:
								if( !_virtualSpaceEnabled )
								{
									// Final clamp for the moves other than character moves.
									// Without virtual space the column stays inside the line; with
									// it the column can be 0 or past the line end.
									newCoords = _document.ClipCharacter( newCoords );
								}
								else if( newCoords.Character < 0 )
								{
									newCoords.Character = 0;
								}
								break;
							}
					}

					// handle span hiding:
					if( handleFoldings )
					{
						// Applies only when the case did not resolve folding itself, and moves a
						// target inside hidden text onto folded-view coordinates.
						newCoords = _document.CoordinatesTranslator.ToFolded(
							newCoords, virtualize ).TextCoordinates;
					}

					// select:
					if( select )
					{
						_selection.Select(
							_selection.IsEmpty ? _textCursor.Coordinates : _selection.From,
							newCoords );
					}
					else
					{
						_selection.Deselect();
					}

					// finish
					_textCursor.Coordinates = newCoords;
					// ScrollToCursor takes the controller writer lock again. When folds are
					// displayed, it runs ProcessCommand to unfold around the new cursor.
					ScrollToCursor();

					// True only when the cursor moved, so a selection change alone returns false.
					return newCoords != coords;
				}
			}
		}

		/// <summary>
		/// Processes command that relates to code folding.
		/// </summary>
		/// <param name="topLevelMode">
		/// True to fold and unfold top-level first. If it is set to true 
		/// the text cursor will be moved to the first character in the document.
		/// False is useful when this method is executed during the process of loading
		/// a document to hide all separator marks without setting the text cursor
		/// position.
		/// </param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// When the specified command is not a folding command.
		/// </exception>
		public ProcessResult ProcessCommandFolding( DocumentControllerCommand command,
			bool topLevelMode )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					ProcessResult result = ProcessResult.NoChange;

					switch( command )
					{
						case DocumentControllerCommand.FoldSelection:
							{
								// Without a folding strategy, any non-empty selection may be
								// folded.
								if( _foldingStrategy == null ||
									_foldingStrategy.FoldingSelectionAllowed )
								{
									using( _selection.SyncLock.AcquireWriter() )
									using( _textCursor.SyncLock.AcquireWriter() )
									using( _document.SyncLock.AcquireWriter() )
									using( _document.FoldingManager.SyncLock.AcquireWriter() )
									using( _document.FoldingManager.Folds.SyncLock.AcquireWriter() )
									{
										TextCoordinates start = _selection.Start;
										TextCoordinates end = _selection.End;

										// An empty selection creates no fold.
										if( start < end )
										{
											IMarkerSet folds = _document.FoldingManager.Folds;

											// fold exist?
											TextCoordinates oldStart, oldEnd;
											// A fold is added unless the fold found at start
											// begins at or before the selection start and ends at
											// or before its end, an identical fold for example.
											if( ( _document.FoldingManager.GetFoldAt( start,
												out oldStart, out oldEnd ) == null )
												||
												( start < oldStart || end < oldEnd ) )
											{
												// no exists exact fold
												FoldMarker marker = new FoldMarker( _document.MarkerGroup, start, end );
												folds.Add( marker );

												// The marker is added before the undo step is
												// recorded. If recording throws, the marker is
												// removed again and the exception passes on, so the
												// folds and the undo history stay in step.
												try
												{
													if( _undoRedoBuffer != null )
													{
														_undoRedoBuffer.Folding( marker, start, end );
													}
												}
												catch
												{
													// undone
													folds.Remove( marker );
													throw;
												}

												result = ProcessResult.Success;
											}
										}
									}
								}
								break;
							}

						case DocumentControllerCommand.Unfold:
							{
								using( _selection.SyncLock.AcquireWriter() )
								using( _textCursor.SyncLock.AcquireWriter() )
								using( _document.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.Folds.SyncLock.AcquireWriter() )
								{
									IMarkerSet folds = _document.FoldingManager.Folds;

									// find fold at the text cursor
									TextCoordinates coords = _textCursor.Coordinates;
									// An index equal to Count means there is no candidate fold.
									int index = folds.StartIndex.FindNearest( coords, true );
									if( index < folds.StartIndex.Count )
									{
										AbstractMarker marker = folds.StartIndex[index];
										using( marker.SyncLock.AcquireWriter() )
										{
											TextCoordinates start = marker.Start;
											// Only a fold that starts exactly at the cursor is
											// unfolded.
											if( start == coords )
											{
												TextCoordinates end = marker.End;

												// Removed before recording, and added back if
												// recording throws, as in FoldSelection.
												folds.Remove( marker );

												try
												{
													if( _undoRedoBuffer != null )
													{
														_undoRedoBuffer.Unfolding( marker, start, end );
													}
												}
												catch
												{
													// undone
													folds.Add( marker );
													throw;
												}

												result = ProcessResult.Success;
											}
										}
									}
								}
								break;
							}

						case DocumentControllerCommand.FoldLevel:
						case DocumentControllerCommand.UnfoldLevel:
						case DocumentControllerCommand.FoldAtDeepestLevel:
						case DocumentControllerCommand.UnfoldAtDeepestLevel:
						case DocumentControllerCommand.FoldRecursively:
						case DocumentControllerCommand.UnfoldRecursively:
							// no need to move the text cursor because we move to the
							// beginning of the block if the text cursor is within a fold
							if( _foldingStrategy != null )
							{
								using( _selection.SyncLock.AcquireWriter() )
								using( _textCursor.SyncLock.AcquireWriter() )
								using( _document.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.Folds.SyncLock.AcquireWriter() )
								{
									// The null buffer controller keeps one code path whether or
									// not undo is on.
									IUndoRedoBufferController undoRedoBuffer =
										( _undoRedoBuffer != null ) ?
										_undoRedoBuffer : NullUndoRedoBufferController.Instance;

									using( undoRedoBuffer.SyncLock.AcquireWriter() )
									{
										// safe state
										ControllerState beforeState =
											new ControllerState( _textCursor.Coordinates,
											_selection.From, _selection.To );

										// break continuous insert
										undoRedoBuffer.BreakContinuousInsertBuffers();
										// The state from before the fold change is captured above
										// and recorded after it, so undo restores the cursor and
										// selection as well.
										undoRedoBuffer.BeginTransaction();

										try
										{
											TextCoordinates oldPosition = _textCursor.Coordinates;
											FoldingMode type;

											switch( command )
											{
												case DocumentControllerCommand.FoldLevel:
												case DocumentControllerCommand.UnfoldLevel:
													type = FoldingMode.SingleLevel;
													break;
												case DocumentControllerCommand.FoldAtDeepestLevel:
												case DocumentControllerCommand.UnfoldAtDeepestLevel:
													type = FoldingMode.DeepestLevels;
													break;
												case DocumentControllerCommand.FoldRecursively:
												case DocumentControllerCommand.UnfoldRecursively:
													type = FoldingMode.Recursively;
													break;
												default:
													throw new InvalidOperationException();
											}

											bool succeed;
											switch( command )
											{
												case DocumentControllerCommand.FoldLevel:
												case DocumentControllerCommand.FoldAtDeepestLevel:
												case DocumentControllerCommand.FoldRecursively:
													// topLevelMode folds the whole document; otherwise
													// the strategy works around the cursor position.
													succeed = topLevelMode ? _foldingStrategy.Fold( this, undoRedoBuffer, type )
														: _foldingStrategy.Fold( this, undoRedoBuffer,
														oldPosition, type );

													if( succeed )
													{
														// After a top-level fold, the cursor moves to the
														// document start.
														if( topLevelMode )
														{
															SetTextCursor( TextCoordinates.Zero );
														}
													}
													break;
												case DocumentControllerCommand.UnfoldLevel:
												case DocumentControllerCommand.UnfoldAtDeepestLevel:
												case DocumentControllerCommand.UnfoldRecursively:
													succeed = topLevelMode ? _foldingStrategy.Unfold( this, undoRedoBuffer, type )
														: _foldingStrategy.Unfold( this, undoRedoBuffer,
														oldPosition, type );
													break;
												default:
													throw new InvalidOperationException();
											}

											// A failed strategy call is rolled back and leaves the
											// result as NoChange.
											if( succeed )
											{
												_selection.Deselect();
												ScrollToCursor();

												undoRedoBuffer.ControllerState( beforeState,
													new ControllerState( _textCursor.Coordinates,
													_selection.From, _selection.To ) );

												undoRedoBuffer.CommitTransaction( this );

												result = ProcessResult.Success;
											}
											else
											{
												undoRedoBuffer.RollbackTransaction( this );
											}
										}
										catch
										{
											// Exceptions from the strategy are rolled back and not
											// rethrown, so the caller sees NoChange.
											undoRedoBuffer.RollbackTransaction( this );
										}
									}
								}
							}
							break;
						case DocumentControllerCommand.UnfoldTextCursor:
						case DocumentControllerCommand.UnfoldTextCursorEvenTouch:
							{
								using( _selection.SyncLock.AcquireWriter() )
								using( _textCursor.SyncLock.AcquireWriter() )
								using( _document.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.SyncLock.AcquireWriter() )
								using( _document.FoldingManager.Folds.SyncLock.AcquireWriter() )
								{
									IUndoRedoBufferController undoRedoBuffer =
										( _undoRedoBuffer != null ) ?
										_undoRedoBuffer : NullUndoRedoBufferController.Instance;

									using( undoRedoBuffer.SyncLock.AcquireWriter() )
									{
										TextCoordinates start, end;

										// The range to reveal is the selection, or the bare cursor
										// when nothing is selected.
										if( _selection.IsEmpty )
										{
											start = end = _textCursor.Coordinates;
										}
										else
										{
											start = _selection.Start;
											end = _selection.End;
										}

										IMarkerSet folds = _document.FoldingManager.Folds;
										bool even = ( command == DocumentControllerCommand.UnfoldTextCursorEvenTouch );
										// even also counts folds that only touch the position at
										// an edge.
										int startIndex = folds.StartIndex.FindNearest( start, even );
										int endIndex = folds.EndIndex.FindNearest( start, even );
										// each start index node is greater than or equal to end index node
										startIndex -= endIndex;
										// startIndex minus endIndex sizes the array and caps how
										// many enclosing folds the loop may collect.
										AbstractMarker[] removed = new AbstractMarker[startIndex];
										int removedCount = 0;

										// Walks folds by end position from endIndex. It stops at
										// the first fold that ends before the range, or once the
										// cap is reached.
										while( startIndex > 0 && endIndex < folds.EndIndex.Count )
										{
											AbstractMarker test = folds.EndIndex[endIndex];
											TextCoordinates testEnd = test.End;
											// With even, a fold that ends exactly at start still
											// counts; without it, such a fold stops the walk.
											if( even ? testEnd < start : testEnd <= start )
											{
												break;
											}
											// Without even, a bare cursor must be strictly inside
											// a fold, so a cursor on a fold edge leaves that fold
											// closed. With even, or with a real range, the edges
											// count as inside.
											if( ( even || start < end ) ? test.Start <= start && end <= testEnd :
												test.Start < start && end < testEnd )
											{
												startIndex--;
												removed[removedCount++] = test;
											}
											endIndex++;
										}

										if( removedCount > 0 )
										{
											undoRedoBuffer.BreakContinuousInsertBuffers();
											undoRedoBuffer.BeginTransaction();

											try
											{
												// Folds are removed in reverse order of collection.
												// Each removal is undone if its undo step fails, and
												// the whole transaction is then rolled back.
												while( removedCount-- > 0 )
												{
													AbstractMarker marker = removed[removedCount];
													TextCoordinates mStart = marker.Start;
													TextCoordinates mEnd = marker.End;

													folds.Remove( marker );

													try
													{
														undoRedoBuffer.Unfolding( marker, mStart, mEnd );
													}
													catch
													{
														// undone
														folds.Add( marker );
														throw;
													}
												}

												undoRedoBuffer.CommitTransaction( this );
												result = ProcessResult.Success;
											}
											catch
											{
												// The exception is not rethrown, so the result stays
												// NoChange.
												undoRedoBuffer.RollbackTransaction( this );
											}
										}
									}
								}
								break;
							}

						default:
							throw new ArgumentOutOfRangeException( "command", "Not a folding command." );
					}

					return result;
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Processes command.
		/// </summary>
		/// <param name="command">Commands.</param>
		/// <returns>True if command has action </returns>
		public ProcessResult ProcessCommand( DocumentControllerCommand command )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					ProcessResult result = ProcessResult.NoChange;

					switch( command )
					{
						// intdent
						case DocumentControllerCommand.IncreaseIndent:
						case DocumentControllerCommand.DecreaseIndent:
						case DocumentControllerCommand.IncreaseIndentTabs:
						case DocumentControllerCommand.DecreaseIndentTabs:
							{
								if( _readOnly )
								{
									throw new InvalidOperationException(
										"DocumentController set to readonly mode." );
								}

								using( _selection.SyncLock.AcquireWriter() )
								using( _textCursor.SyncLock.AcquireWriter() )
								{
									TextCoordinates start;
									TextCoordinates end;

									if( _selection.IsEmpty )
									{
										start = end = _textCursor.Coordinates;
									}
									else
									{
										start = _selection.Start;
										end = _selection.End;
									}

									bool useTabsInIndent = command == DocumentControllerCommand.IncreaseIndentTabs ||
										command == DocumentControllerCommand.DecreaseIndentTabs;

									bool increaseIndent = command == DocumentControllerCommand.IncreaseIndent ||
										command == DocumentControllerCommand.IncreaseIndentTabs;

									// The tab stop width is the step, so one command indents or
									// outdents by one tab stop.
									result = ProcessBlockIndent( start, end, useTabsInIndent, _document.TabStop,
										( increaseIndent ? 1 : -1 ) );
								}
							}
							break;

						// comments
						case DocumentControllerCommand.Comment:
						case DocumentControllerCommand.Uncomment:
							{
								if( _readOnly )
								{
									throw new InvalidOperationException(
										"DocumentController set to readonly mode." );
								}

								using( _selection.SyncLock.AcquireWriter() )
								using( _textCursor.SyncLock.AcquireWriter() )
								using( _document.SyncLock.AcquireWriter() )
								{
									// Without a comment strategy or a line comment, the command
									// does nothing.
									string prefix = (
										_document.CommentStrategy != null ?
										_document.CommentStrategy.LineComment : String.Empty );

									if( prefix != null && prefix.Length > 0 )
									{
										TextCoordinates start;
										TextCoordinates end;

										if( _selection.IsEmpty )
										{
											start = end = _textCursor.Coordinates;
										}
										else
										{
											start = _selection.Start;
											end = _selection.End;
										}

										result = ProcessTextPrefix( start, end, prefix,
											command == DocumentControllerCommand.Uncomment,
											ProcessTextOptions.MoveCursor | ProcessTextOptions.RecordControllerState );
									}
								}
							}
							break;

						// the line of the text cursor, with its delimiter
						case DocumentControllerCommand.SelectLine:
							using( _selection.SyncLock.AcquireWriter() )
							using( _textCursor.SyncLock.AcquireWriter() )
							using( _document.SyncLock.AcquireReader() )
							{
								ITextLineCollection lines = _document.Text.Lines;
								int line = _textCursor.Coordinates.Line;
								TextCoordinates to = ( line + 1 < lines.Count ) ? new TextCoordinates( line + 1, 0 )
									: new TextCoordinates( line, lines[line].Length );
								_selection.Select( new TextCoordinates( line, 0 ), to );
								SetTextCursor( to );
								result = ProcessResult.Success;
							}
							break;

						case DocumentControllerCommand.FoldSelection:
						case DocumentControllerCommand.Unfold:
						case DocumentControllerCommand.FoldLevel:
						case DocumentControllerCommand.UnfoldLevel:
						case DocumentControllerCommand.FoldAtDeepestLevel:
						case DocumentControllerCommand.UnfoldAtDeepestLevel:
						case DocumentControllerCommand.FoldRecursively:
						case DocumentControllerCommand.UnfoldRecursively:
						case DocumentControllerCommand.UnfoldTextCursor:
						case DocumentControllerCommand.UnfoldTextCursorEvenTouch:
							using( _textCursor.SyncLock.AcquireWriter() )
							{
								// Folding commands run in top-level mode only when the cursor is
								// at the document start.
								result = ProcessCommandFolding( command,
									_textCursor.Coordinates == TextCoordinates.Zero );
							}
							break;
					}

					return result;
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Indents block of rows by <i>useTabsInIndent</i>.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <i>end</i> is lover than <i>start</i>.
		/// </exception>
		public ProcessResult ProcessBlockIndent( TextCoordinates start, TextCoordinates end,
			bool useTabsInIndent, int factor, int amount )
		{
			// Records the controller state by default.
			return ProcessBlockIndent( start, end, useTabsInIndent, factor, amount, true );
		}

		/// <summary>
		/// Indents block of rows by <i>useTabsInIndent</i>.
		/// </summary>
		/// <param name="start">Start of indentation.</param>
		/// <param name="end">End of indentation. It cannot be lower than start.</param>
		/// <param name="useTabsInIndent">If true, tabulators are used to indent block.</param>
		/// <param name="factor">
		/// Number of columns of one indentation step.
		/// </param>
		/// <param name="amount">Amount to use when indenting or dedenting by the tabstops.</param>
		/// <param name="recordControllerState">If false, controller state is not recorded.</param>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <i>end</i> is lover than <i>start</i>.
		/// </exception>
		public ProcessResult ProcessBlockIndent( TextCoordinates start, TextCoordinates end,
			bool useTabsInIndent, int factor, int amount, bool recordControllerState )
		{
			if( start > end )
			{
				throw new ArgumentOutOfRangeException( "end" );
			}

			if( factor <= 0 )
			{
				throw new ArgumentOutOfRangeException( "factor" );
			}

			if( amount == 0 )
			{
				return ProcessResult.NoChange;
			}

			using( _syncLock.AcquireWriter() )
			{
				if( _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				if( _document != null )
				{
					using( _selection.SyncLock.AcquireWriter() )
					using( _textCursor.SyncLock.AcquireWriter() )
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					using( _document.Text.Lines.SyncLock.AcquireWriter() )
					{
						IUndoRedoBufferController undoRedoBuffer =
							( _undoRedoBuffer != null ) ? _undoRedoBuffer : NullUndoRedoBufferController.Instance;

						using( undoRedoBuffer.SyncLock.AcquireWriter() )
						{
							int endLine = ( start.Line == end.Line || end.Character > 0 ) ? end.Line : end.Line - 1;
							if( start.Line <= endLine )
							{
								ProcessResult result;
								// Paired with EndMassiveChanges in the finally block, even when
								// the edit fails.
								_document.BeginMassiveChanges();
								try
								{
									ControllerState beforeState = ( recordControllerState ) ?
										new ControllerState( _textCursor.Coordinates, _selection.From,
										_selection.To ) : null;
									bool defaultAction = false;
									// Any continuous-insert run is ended before the command, so
									// the indent is recorded as its own step inside one
									// transaction.
									undoRedoBuffer.BreakContinuousInsertBuffers();
									undoRedoBuffer.BeginTransaction();

									try
									{
										ITextLineCollection lines = _document.Text.Lines;
										int tabStop = _document.TabStop;
										// One entry per line in the range, holding the column
										// change.
										int[] differences = new int[endLine - start.Line + 1];

										for( int index = start.Line; index <= endLine; index++ )
										{
											ITextLine line = lines[index];
											int lineIndex = 0;
											int column = 0;
											int lineLength = line.Length;

											// Measures the leading white space in columns, with a
											// tab jumping to the next tab stop. Example: with
											// tabStop 4, " \t" gives column 4.
											while( lineIndex < lineLength && Char.IsWhiteSpace( line[lineIndex] ) )
											{
												if( line[lineIndex] == '\t' )
												{
													column += tabStop - ( column % tabStop );
												}
												else
												{
													column++;
												}
												lineIndex++;
											}

											// Lines that are empty or white space only keep their
											// indentation and record a difference of 0.
											if( lineIndex < lineLength )
											{
												// Snaps to the indent grid. Indenting rounds up to
												// the next stop and outdenting rounds down to the
												// previous one, and the result never goes below 0.
												// Example: with factor 4, column 6 becomes 8 for
												// amount 1 and 4 for amount -1. Column 8 becomes 12
												// and 4. Column 2 with amount -1 becomes 0.
												int rest = column % factor;
												int newColumn = Math.Max( column - ( amount < 0 && rest > 0 ? rest - factor : rest ) + amount * factor, 0 );
												
												if( newColumn != column )
												{
													string before = line.Substring( 0, lineIndex );
													// The whole leading white space is rebuilt, so mixed
													// tabs and spaces come out in the chosen style.
													string after = BuildIndentationText( newColumn, useTabsInIndent );

													// Growing past MaximumBufferLength fires the event.
													// The throw is then caught below, which rolls back
													// every line already changed and returns Failure.
													if( MaximumBufferLengthExceed( before.Length, after.Length ) )
													{
														FireMaximumBufferLengthExceeded();
														throw new Exception();
													}

													line.Replace( 0, lineIndex, after, out TextCoordinates replaceEnd );
													
													// The state from before the command travels with the
													// first replacement only, and beforeState is cleared
													// after it.
													undoRedoBuffer.Replacement( new TextCoordinates( index, 0 ),
														new TextCoordinates( index, lineIndex ), before, replaceEnd, after, beforeState, null );
													defaultAction = true;
													beforeState = null;
												}

												differences[index - start.Line] = newColumn - column;
											}
											else
											{
												differences[index - start.Line] = 0;
											}
										}

										if( defaultAction )
										{
										    // By now beforeState is null because the first
										    // replacement took it, so only the after state is
										    // added here.
										    if( recordControllerState ) 
                                                undoRedoBuffer.ControllerState( beforeState,
											    new ControllerState( _textCursor.Coordinates, 
                                                _selection.From, _selection.To ) );
											// Raised with the buffer passed along, while the
											// transaction is still open and before commit.
											FireControllerOperation( new DocumentControllerTextIndentation(
												this, undoRedoBuffer, useTabsInIndent, start.Line,
												differences ) );
											undoRedoBuffer.CommitTransaction( this );
											result = ProcessResult.Success;
										}
										else
										{
											// Nothing changed, so the empty transaction is rolled
											// back and no undo step appears.
											undoRedoBuffer.RollbackTransaction( this );
											result = ProcessResult.NoChange;
										}
									}
									catch
									{
										undoRedoBuffer.RollbackTransaction( this );
										result = ProcessResult.Failure;
									}

									// The continuous-insert run is also ended after the command,
									// so later typing starts a new step.
									undoRedoBuffer.BreakContinuousInsertBuffers();
								}
								finally
								{
									_document.EndMassiveChanges();
								}

								return result;
							}
						}
					}
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Process all lines in the selection. Check, whether the attached text prefix is,
		/// or is not, inserted, and execute this action.
		/// </summary>
		/// <param name="start">Start coordinates of the selection.</param>
		/// <param name="end">End coordinates of the sekection.</param>
		/// <param name="prefix">Text of the prefix. If it is unassigned
		/// or empty, nothing happens.</param>
		/// <param name="removePrefix">True to remove prefix,
		/// false to insert prefix.</param>
		/// <returns>With success true, it fails with false.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// The coordinates <param name="end"></param> are lower
		/// than the coordinates <param name="start"></param>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Controller set to readonly mode.
		/// </exception>
		public ProcessResult ProcessTextPrefix( TextCoordinates start, TextCoordinates end,
			string prefix, bool removePrefix )
		{
			// Blank lines are skipped by default.
			return ProcessTextPrefix( start, end, prefix, removePrefix, ProcessTextPrefixOptions.SkipBlankLines,
				ProcessTextOptions.Default );
		}

		/// <summary>
		/// Process all lines in the selection. Check, whether the attached text prefix is,
		/// or is not, inserted, and execute this action.
		/// Text cursor will be set to the end of the selection and text insertion point
		/// will be scrolled to the cursor.
		/// </summary>
		/// <param name="start">Start coordinates of the selection.</param>
		/// <param name="end">End coordinates of the sekection.</param>
		/// <param name="prefix">Text of the prefix. If it is unassigned
		/// or empty, nothing happens.</param>
		/// <param name="removePrefix">True to remove prefix,
		/// false to insert prefix.</param>
		/// <param name="options">Processing options.</param>
		/// <returns>With success true, it fails with false.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// The coordinates <param name="end"></param> are lower
		/// than the coordinates <param name="start"></param>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Controller set to readonly mode.
		/// </exception>
		public ProcessResult ProcessTextPrefix( TextCoordinates start, TextCoordinates end,
			string prefix, bool removePrefix, ProcessTextOptions options )
		{
			return ProcessTextPrefix( start, end, prefix, removePrefix, ProcessTextPrefixOptions.SkipBlankLines,
				options );
		}

		/// <summary>
		/// Process all lines in the selection. Check, whether the attached text prefix is,
		/// or is not, inserted, and execute this action.
		/// Text cursor will be set to the end of the selection and text insertion point
		/// will be scrolled to the cursor.
		/// </summary>
		/// <param name="start">Start coordinates of the selection.</param>
		/// <param name="end">End coordinates of the sekection.</param>
		/// <param name="prefix">Text of the prefix. If it is unassigned
		/// or empty, nothing happens.</param>
		/// <param name="removePrefix">True to remove prefix,
		/// false to insert prefix.</param>
		/// <param name="prefixOptions">Prefixing options while the prefix is inserted.</param>
		/// <param name="options">Processing options.</param>
		/// <returns>With success true, it fails with false.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// The coordinates <param name="end"></param> are lower
		/// than the coordinates <param name="start"></param>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Controller set to readonly mode.
		/// </exception>
		public ProcessResult ProcessTextPrefix( TextCoordinates start, TextCoordinates end,
			string prefix, bool removePrefix, ProcessTextPrefixOptions prefixOptions, ProcessTextOptions options )
		{
			if( start > end )
			{
				throw new ArgumentOutOfRangeException( "end" );
			}

			if( prefix == null )
			{
				throw new ArgumentNullException( "prefix" );
			}

			// An empty prefix is no change, while null throws instead.
			if( prefix.Length <= 0 )
			{
				return ProcessResult.NoChange;
			}

			using( _syncLock.AcquireWriter() )
			{
				if( _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				if( _document != null )
				{
					using( _selection.SyncLock.AcquireWriter() )
					using( _textCursor.SyncLock.AcquireWriter() )
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					using( _document.Text.Lines.SyncLock.AcquireWriter() )
					{
						IUndoRedoBufferController undoRedoBuffer =
							( _undoRedoBuffer != null ) ? _undoRedoBuffer : NullUndoRedoBufferController.Instance;

						using( undoRedoBuffer.SyncLock.AcquireWriter() )
						{
							int endLine = ( start.Line == end.Line || end.Character > 0 ) ? end.Line : end.Line - 1;
							if( start.Line <= endLine )
							{
								ProcessResult result;
								_document.BeginMassiveChanges();
								try
								{
									bool record = ( options & ProcessTextOptions.RecordControllerState ) != 0;
									TextCoordinates coords = _textCursor.Coordinates;
									TextCoordinates anchor = _selection.From;
									TextCoordinates active = _selection.To;
									ControllerState beforeState = ( record ? new ControllerState( coords,
										anchor, active ) : null );
									bool defaultAction = false;
									undoRedoBuffer.BreakContinuousInsertBuffers();
									undoRedoBuffer.BeginTransaction();

									try
									{
										ITextLineCollection lines = _document.Text.Lines;

										// Whole lines are processed, so the later selection starts
										// at column 0.
										start.Character = 0;

										if( start.Line == end.Line || end.Character > 0 )
										{
											end = ( end.Line < _document.ClipLine( new TextCoordinates( end.Line + 1, 0 ) ).Line ) ?
												new TextCoordinates( end.Line + 1, 0 ) :
												_document.ClipCharacter( new TextCoordinates( end.Line, int.MaxValue ) );
										}

										// One bit per line, set for each line the prefix was added
										// to or removed from.
										BitArray differences = new BitArray( endLine - start.Line + 1 );
										TextCoordinates tmpStart = start;
										while( tmpStart.Line <= endLine )
										{
											ITextLine line = lines[tmpStart.Line];
											int column = 0;
											int lineLength = line.Length;

											// Removal always looks past leading white space.
											// Insertion does too, unless PreferFirstColumn puts
											// the prefix at column 0.
											if( removePrefix || ( prefixOptions & ProcessTextPrefixOptions.PreferFirstColumn ) == 0 )
											{
												while( column < lineLength && Char.IsWhiteSpace( line[column] ) )
												{
													column++;
												}
											}

											if( removePrefix )
											{
												int i = 0;
												int j = column;
												// Counts how much of the prefix matches after the
												// white space, and removal needs a full match.
												// Example: prefix "//" on "  /x" matches 1
												// character, so the line is left alone.
												while( i < prefix.Length && j < lineLength && line[j] == prefix[i] )
												{
													i++;
													j++;
												}

												if( i == prefix.Length )
												{
													line.Replace( column, i, String.Empty,
														out TextCoordinates removeEnd );

													undoRedoBuffer.Replacement( new TextCoordinates( tmpStart.Line, column ),
														new TextCoordinates( tmpStart.Line, j ), prefix,
														removeEnd, String.Empty, beforeState, null );

													// update coordinates
													if( end.Character > 0 && tmpStart.Line == end.Line )
													{
														// After the extension above, only an end inside the
														// last line of the document keeps a column. That
														// column shifts with the text, so the selection
														// still covers the whole line.
														end.Character -= i;
													}

													defaultAction = true;
													beforeState = null;

													differences[tmpStart.Line - start.Line] = true;
												}
											}
											else if( column < lineLength || ( prefixOptions & ProcessTextPrefixOptions.SkipBlankLines ) == 0 )
											{
												// insert prefix
												TextCoordinates coords2 = new TextCoordinates( tmpStart.Line, column );

												// Reaching here needs text after the white space, or
												// SkipBlankLines turned off so that blank lines are
												// prefixed too.
												line.Replace( column, 0, prefix, out TextCoordinates insertEnd );

												undoRedoBuffer.Replacement( coords2, coords2,
													String.Empty, insertEnd, prefix, beforeState, null );

												// update coordinates
												if( end.Character > 0 && coords2.Line == end.Line )
												{
													// Same shift for an inserted prefix on the last line
													// of the document.
													end.Character += prefix.Length;
												}

												defaultAction = true;
												beforeState = null;

												differences[tmpStart.Line - start.Line] = true;
											}

											tmpStart.Line++;
										}

										// The cursor goes to the adjusted end of the range.
										if( ( options & ProcessTextOptions.MoveCursor ) != 0 )
										{
											SetTextCursor( end );
											ScrollToCursor();
										}

										// Without Deselect or NoSelectionChanges, the processed
										// lines end up selected.
										if( ( options & ProcessTextOptions.NoSelectionChanges ) == 0 )
										{
											if( ( options & ProcessTextOptions.Deselect ) != 0 )
											{
												_selection.Deselect();
											}
											else
											{
												_selection.Select( start, end );
											}
										}

										// A cursor or selection change on its own still commits,
										// so undo restores it. With no change at all, the
										// transaction is rolled back.
										TextCoordinates afterCoords = _textCursor.Coordinates;
										TextCoordinates afterAnchor = _selection.From;
										TextCoordinates afterActive = _selection.To;

										if( defaultAction || afterCoords != coords || afterAnchor != anchor ||
											afterActive != active )
										{
											// successfull insert
											if( record )
											{
												undoRedoBuffer.ControllerState( beforeState,
													new ControllerState( afterCoords, afterAnchor, afterActive ) );
											}

											if( defaultAction )
											{
												FireControllerOperation(
													new DocumentControllerTextPrefixing( this, undoRedoBuffer,
													prefix, removePrefix, start.Line, differences, prefixOptions, options ) );
											}

											undoRedoBuffer.CommitTransaction( this );

											result = ProcessResult.Success;
										}
										else
										{
											undoRedoBuffer.RollbackTransaction( this );

											result = ProcessResult.NoChange;
										}
									}
									catch
									{
										undoRedoBuffer.RollbackTransaction( this );
										result = ProcessResult.Failure;
									}

									undoRedoBuffer.BreakContinuousInsertBuffers();
								}
								finally
								{
									_document.EndMassiveChanges();
								}

								return result;
							}
						}
					}
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Changes the case of selected letters in the current selection.
		/// </summary>
		/// <param name="start">Coordinates of changing case start.</param>
		/// <param name="end">Coordinates of changing case end.</param>
		/// <param name="changeToUppercase">True to change to uppercase,
		/// false to change to lowercase.</param>
		/// <returns>With success true, it fails with false.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// The coordinates <param name="end"></param> are lower
		/// than the coordinates <param name="start"></param>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Controller set to readonly mode.
		/// </exception>
		public ProcessResult ProcessTextCase( TextCoordinates start, TextCoordinates end,
			bool changeToUppercase )
		{
			return ProcessTextCase( start, end, changeToUppercase, ProcessTextOptions.Default );
		}

		/// <summary>
		/// Changes the case of selected parts of the document.
		/// </summary>
		/// <param name="start">Change case start.</param>
		/// <param name="end">Change case end.</param>
		/// <param name="changeToUppercase">True to change to uppercase,
		/// false to change to lowercase.</param>
		/// <param name="options">ProcessTextOptions.</param>
		/// <returns>With success true, it fails with false.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// The coordinates <param name="end"></param> are lower
		/// than the coordinates <param name="start"></param>.
		/// </exception>
		/// <exception cref="System.InvalidOperationException">
		/// Controller set to readonly mode.
		/// </exception>
		public ProcessResult ProcessTextCase( TextCoordinates start, TextCoordinates end,
			bool changeToUppercase, ProcessTextOptions options )
		{
			if( start > end )
			{
				throw new ArgumentOutOfRangeException( "end" );
			}

			// An empty range changes nothing, and the read-only check is not reached.
			if( start == end )
			{
				return ProcessResult.NoChange;
			}

			using( _syncLock.AcquireWriter() )
			{
				if( _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				if( _document != null )
				{
					using( _selection.SyncLock.AcquireWriter() )
					using( _textCursor.SyncLock.AcquireWriter() )
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					using( _document.Text.Lines.SyncLock.AcquireWriter() )
					{
						IUndoRedoBufferController undoRedoBuffer =
							( _undoRedoBuffer != null ) ? _undoRedoBuffer : NullUndoRedoBufferController.Instance;

						using( undoRedoBuffer.SyncLock.AcquireWriter() )
						{
							bool record = ( options & ProcessTextOptions.RecordControllerState ) != 0;
							TextCoordinates coords = _textCursor.Coordinates;
							ControllerState beforeState = ( record ? new ControllerState( coords,
								_selection.From, _selection.To ) : null );
							// The original text is kept for the undo step.
							string before = _document.Text.Substring( start, end );

							if( MaximumBufferLengthExceed( before.Length, before.Length ) )
							{
								FireMaximumBufferLengthExceeded();
								return ProcessResult.Failure;
							}

							// Case rules follow the current culture.
							string after = ( changeToUppercase ?
								before.ToUpper( CultureInfo.CurrentCulture ) :
								before.ToLower( CultureInfo.CurrentCulture ) );

							undoRedoBuffer.BreakContinuousInsertBuffers();
							undoRedoBuffer.BeginTransaction();

							try
							{
								_document.Text.Replace( start, end, after, out TextCoordinates replaceEnd );

								if( ( options & ProcessTextOptions.MoveCursor ) != 0 )
								{
									// With MoveCursor the cursor goes to end. Otherwise it is put
									// back at coords after the replacement, which has notified the
									// caret through text_Changed.
									SetTextCursor( end );
									ScrollToCursor();
								}
								else
								{
									SetTextCursor( coords );
								}

								// Deselect applies only when NoSelectionChanges is not also set.
								if( ( options & ( ProcessTextOptions.Deselect | ProcessTextOptions.NoSelectionChanges ) )
									== ProcessTextOptions.Deselect )
								{
									_selection.Deselect();
								}

								// The state is taken after the cursor and selection have settled,
								// so undo and redo restore both.
								ControllerState afterState = ( record ? new ControllerState(
									_textCursor.Coordinates, _selection.From, _selection.To ) : null );

								undoRedoBuffer.Replacement( start, end, before,
									replaceEnd, after, beforeState, afterState );

								undoRedoBuffer.CommitTransaction( this );

								return ProcessResult.Success;
							}
							catch
							{
								undoRedoBuffer.RollbackTransaction( this );

								return ProcessResult.Failure;
							}
						}
					}
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Replaces the text of the document between <i>start</i> and <i>end</i>
		/// by <i>replaceWithText</i>. Also invokes default event.
		/// </summary>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessText( TextCoordinates start, TextCoordinates end,
			string replaceWithText )
		{
			return ProcessText( start, end, replaceWithText, ProcessTextOptions.Default );
		}

		/// <summary>
		/// Replaces the text of the document between <i>start</i> and <i>end</i>
		/// by <i>replaceWithText</i>. This text will be "grown" up to the size
		/// of [end.Line, end.Character] if virtualSpace. Also invokes default event.
		/// </summary>
		/// <param name="options">Bitmask of options.</param>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessText( TextCoordinates start, TextCoordinates end,
			string replaceWithText, ProcessTextOptions options )
		{
			// The results are written into the by-value parameters and dropped.
			return ProcessText( start, end, replaceWithText, options,
				out start, out end );
		}

		public ProcessResult ProcessText( TextCoordinates start, TextCoordinates end,
			string replaceWithText, ProcessTextOptions options,
			out TextCoordinates resultStart, out TextCoordinates resultEnd )
		{
			if( replaceWithText == null )
			{
				throw new ArgumentNullException( "replaceWithText" );
			}

			int coordsComparison = TextCoordinates.Compare( start, end );
			// An empty range with empty text is no change and reports the origin as its result. An
			// empty range with text is an insertion.
			if( coordsComparison == 0 && replaceWithText.Length == 0 )
			{
				resultStart = resultEnd = TextCoordinates.Zero;
				return ProcessResult.NoChange;
			}
			else if( coordsComparison > 0 )
			{
				throw new ArgumentOutOfRangeException( "end" );
			}

			using( _syncLock.AcquireWriter() )
			{
				if( _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				if( _document != null )
				{
					using( _selection.SyncLock.AcquireWriter() )
					using( _textCursor.SyncLock.AcquireWriter() )
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					{			
						IUndoRedoBufferController undoRedoBuffer =
							( _undoRedoBuffer != null ) ? _undoRedoBuffer : NullUndoRedoBufferController.Instance;

						using( undoRedoBuffer.SyncLock.AcquireWriter() )
						{
							bool setCaretToPosAfter = false;
							ControllerState beforeState = new ControllerState( _textCursor.Coordinates,
								_selection.From, _selection.To );

							// Thrown before the transaction begins, so it reaches the caller
							// instead of becoming Failure.
							if( _disableNewLines && IsMultiline( replaceWithText ) )
							{
								throw new ArgumentException( "Text being inserted is not allowed " +
									"to contain more lines (DisableNewLines is set).", "replaceWithText" );
							}

							undoRedoBuffer.BeginTransaction();
							try
							{
								// The returned prefix is used below as the number of spaces to pad
								// and as the column shift for the cursor.
								int prefix = _document.FilterVirtualSpace( ref start );
								_document.FilterVirtualSpace( ref end, out int suffix );

								// handle virtual space enabled and "prefix"
								if( _virtualSpaceEnabled && prefix > 0 )
								{
									// With virtual space on, the text is padded with prefix
									// spaces. Text holding a line delimiter is padded only if the
									// delimiter is not at index 0. Empty text is padded only when
									// end.Character < suffix, which also marks the cursor to be
									// placed afterwards. Any other text is always padded. Example:
									// prefix 3 turns "x" into "   x".
									if( _document.Text.LineDelimiterFinder.FindDelimiter( replaceWithText, 0,
										out int newLineIndex, out int newLineLength ) ?
										  newLineIndex > 0 :
										  ( replaceWithText.Length <= 0 ? ( setCaretToPosAfter =
											  end.Character < suffix ) : true ) )
									{
										replaceWithText = new string( ' ', prefix ) + replaceWithText;
									}
								}


								// Normally text cursor is moved to the replacement area.
								// We don't want text cursor to move if the replacement area
								// is not visible opposed to currently visible text.
								if( ( options & ProcessTextOptions.MoveCursor ) == 0 )
								{
									// Without MoveCursor, the cursor is not positioned here at
									// all.
									setCaretToPosAfter = false;
								}
								else if( !setCaretToPosAfter )
								{
									// Non-empty text puts the cursor at start before the
									// replacement. A deletion repositions it afterwards instead.
									if( replaceWithText.Length > 0 )
									{
										SetTextCursor( start );
									}
									else
									{
										setCaretToPosAfter = true;
									}
								}

								// get formatted string
								string replacedText = _document.Text.Substring( start, end );

								// do not exceed maximumBufferLength in grow.
								if( MaximumBufferLengthExceed( replacedText.Length,
									replaceWithText.Length ) )
								{
									// Caught by the catch below, which rolls back the transaction
									// and returns Failure.
									FireMaximumBufferLengthExceeded();
									throw new Exception();
								}

								// insertion or attempt to insert
								bool textChanged = replacedText != replaceWithText;

								// textChanged above decides whether a text step or only a state
								// step is recorded.
								_document.Text.Replace( start, end, replaceWithText,
									out TextCoordinates setCaretToPos );

								resultStart = start;
								resultEnd = setCaretToPos;

								if( ( options & ProcessTextOptions.NoSelectionChanges ) == 0 )
								{
									if( ( options & ProcessTextOptions.Select ) != 0 )
									{
										_selection.Select( resultStart, resultEnd );
									}
									else if( ( options & ProcessTextOptions.Deselect ) != 0 )
									{
										_selection.Deselect();
									}
								}

								// With setCaretToPosAfter, the after state uses the cursor set
								// below: start, moved right by prefix under virtual space.
								ControllerState afterState = new ControllerState( setCaretToPosAfter ?
									_virtualSpaceEnabled ? new TextCoordinates( start.Line, start.Character + prefix ) :
									start : _textCursor.Coordinates,
									_selection.From, _selection.To );

								if( textChanged )
								{
									// default insertion
									undoRedoBuffer.Replacement( start, end, replacedText, resultEnd,
										replaceWithText, beforeState, afterState );
								}
								else if( !ControllerState.Equals( beforeState, afterState ) )
								{
									// Identical text still records a cursor or selection change.
									undoRedoBuffer.ControllerState( beforeState, afterState );
								}

								if( setCaretToPosAfter )
								{
									if( _virtualSpaceEnabled )
									{
										start.Character += prefix;
									}
									SetTextCursor( start );
								}

								ScrollToCursor();

								// Raised with the filtered start and end and the replaced text,
								// before commit.
								FireControllerOperation( new DocumentControllerTextReplacement(
									this, undoRedoBuffer, start, end, setCaretToPos, replacedText ) );

								undoRedoBuffer.CommitTransaction( this );

								return ProcessResult.Success;
							}
							catch
							{
								undoRedoBuffer.RollbackTransaction( this );

								resultStart = resultEnd = TextCoordinates.Zero;

								return ProcessResult.Failure;
							}
						}
					}
				}
				resultStart = resultEnd = TextCoordinates.Zero;
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Replaces 'tab' keypress with spaces.
		/// </summary>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextTab( TextCoordinates start, TextCoordinates end )
		{
			return ProcessTextTab( start, end, ProcessTextOptions.Default );
		}

		/// <summary>
		/// Replaces 'tab' keypress with spaces.
		/// </summary>
		/// <param name="options">Bitmask of options.</param>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextTab( TextCoordinates start, TextCoordinates end,
			ProcessTextOptions options )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					{
						string spaces = String.Empty;

						ITextLineCollection lines = _document.Text.Lines;
						using( lines.SyncLock.AcquireWriter() )
						{
							int tabStop = _document.TabStop;
							// A line outside the document yields no spaces, so the range is
							// deleted or nothing happens.
							if( start.Line >= 0 && start.Line < lines.Count )
							{
								ITextLine line = lines[start.Line];

								int column = 0;
								// Counts columns up to the cursor, with a tab going to the next
								// stop. A cursor past the line end counts only the real
								// characters.
								for( int i = 0, end2 = Math.Min( start.Character, line.Length );
									i < end2; i++ )
								{
									if( line[i] == '\t' )
									{
										column += tabStop - column % tabStop;
									}
									else
									{
										column++;
									}
								}

								// Spaces needed to reach the next tab stop, which is a full stop
								// when the cursor is already on one. Example: with tabStop 4,
								// "\tab" and the cursor at 3 is column 6, giving 2 spaces.
								spaces = new string( ' ', tabStop - column % tabStop );
							}

							// ProcessText takes the controller and document locks again while they
							// are already held here.
							ProcessResult result = ProcessText( start, end, spaces, options );

							return result;
						}
					}
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Replaces 'untab' keypress.
		/// </summary>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextUntab( TextCoordinates beforeCoords )
		{
			return ProcessTextUntab( beforeCoords, ProcessTextOptions.Default );
		}

		/// <summary>
		/// Replaces 'untab' keypress.
		/// </summary>
		/// <param name="options">Bitmask of options.</param>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextUntab( TextCoordinates beforeCoords,
			ProcessTextOptions options )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					{
						ITextLineCollection lines = _document.Text.Lines;
						using( lines.SyncLock.AcquireWriter() )
						{
							int tabStop = _document.TabStop;
							TextCoordinates start = beforeCoords;
							if( start.Line >= 0 && start.Line < lines.Count )
							{
								ITextLine line = lines[start.Line];

								int column = 0;
								for( int i = 0, end = Math.Min( start.Character, line.Length );
									i < end; i++ )
								{
									// Remembers the last tab-stop boundary before the cursor. A
									// non-white character moves the limit just past itself, so
									// only white space is deleted. Example: with tabStop 4, "ab
									// x" and the cursor at 6 deletes columns 4 to 6.
									if( column % tabStop == 0 )
									{
										start.Character = i;
									}

									char c = line[i];
									if( c == '\t' )
									{
										column += tabStop - column % tabStop;
									}
									else
									{
										column++;
										if( !Char.IsWhiteSpace( c ) )
										{
											start.Character = i + 1;
										}
									}
								}
							}

							// A cursor at column 0, or on a line outside the document, gives an
							// empty range and NoChange.
							ProcessResult result = ProcessText( start, beforeCoords, String.Empty, options );

							return result;
						}
					}
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Replaces 'new line' keypress with proper text and basic indentation.
		/// </summary>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextNewLine( TextCoordinates start, TextCoordinates end,
			bool useTabsInIndent )
		{
			return ProcessTextNewLine( start, end, useTabsInIndent, ProcessTextOptions.Default );
		}

		/// <summary>
		/// Replaces 'new line' keypress with proper text and basic indentation.
		/// </summary>
		/// <param name="start">Start.</param>
		/// <param name="end">End.</param>
		/// <param name="useTabsInIndent">True if indentation with tabs is required.</param>
		/// <param name="options">Bitmask of options.</param>
		/// <returns>True if succeed; false otherwise.</returns>
		public ProcessResult ProcessTextNewLine( TextCoordinates start, TextCoordinates end,
			bool useTabsInIndent, ProcessTextOptions options )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document != null )
				{
					ProcessResult result;

					using( _document.SyncLock.AcquireWriter() )
					using( _document.Text.SyncLock.AcquireWriter() )
					{
						IUndoRedoBufferController undoRedoBuffer =
							( _undoRedoBuffer != null ) ? _undoRedoBuffer : NullUndoRedoBufferController.Instance;

						using( undoRedoBuffer.SyncLock.AcquireWriter() )
						{
							// Continuous-insert runs are ended on both sides, so the new line is
							// its own undo step.
							undoRedoBuffer.BreakContinuousInsertBuffers();

							string input;
							ITextLineCollection lines = _document.Text.Lines;
							using( lines.SyncLock.AcquireWriter() )
							{
								input = GetActiveLineDelimiterService().NewLine;

								// autoindent
								IIndentationStrategy localIndentationStrategy =
									_indentationStrategy;
								if( localIndentationStrategy != null )
								{
									// The new line is followed by indentation for the column the
									// strategy computes at start. Without a strategy, only the
									// delimiter is inserted.
									input = BuildIndentationText( input, _indentationStrategy.
										GetIndentationColumn( _document, _document.TabStop, start ), useTabsInIndent );
								}

								result = ProcessText( start, end, input, options );
							}

							undoRedoBuffer.BreakContinuousInsertBuffers();
						}
					}

					return result;
				}
				return ProcessResult.NoChange;
			}
		}

		/// <summary>
		/// Gets coordinates to next/before neighbour to the cursor (expressed in character unit).
		/// </summary>
		/// <param name="textCoords">Starting position.</param>
		/// <param name="right">
		/// If true, next neighbour is returned, otherwise previous one.
		/// </param>
		/// <param name="word">
		/// If true, next/previous character is returned
		/// (^ stands for the line start coordinates):
		/// "a^b, a^ ^b, a ^b, a b.^c.^d, ^a" for the right value,
		/// "c.^d., b.^c., a.b.^c, a.b .^c, a .b .^c, a ^ b^.c., a^ b .c., ^a ., ^ ." for
		/// the left value.
		/// </param>
		/// <param name="lineFall">
		/// True, if the value is supposed to return at least coordinates of the next line
		/// or previous line instead of the same line for textCoords couple.
		/// </param>
		public TextCoordinates GetSiblingCoordinates( TextCoordinates textCoords, bool right,
			bool word, bool lineFall )
		{
			return GetSiblingCoordinates( textCoords, right, word, lineFall,
				_virtualSpaceEnabled );
		}

		/// <summary>
		/// Gets coordinates to next/before neighbour to the cursor (expressed in character unit).
		/// </summary>
		/// <param name="textCoords">Starting position.</param>
		/// <param name="right">
		/// If true, next neighbour is returned, otherwise previous one.
		/// </param>
		/// <param name="word">
		/// If true, next/previous character is returned
		/// (^ stands for the line start coordinates):
		/// "a^b, a^ ^b, a ^b, a b.^c.^d, ^a" for the right value,
		/// "c.^d., b.^c., a.b.^c, a.b .^c, a .b .^c, a ^ b^.c., a^ b .c., ^a ., ^ ." for
		/// the left value.
		/// </param>
		/// <param name="lineFall">
		/// True, if the value is supposed to return at least coordinates of the next line
		/// or previous line instead of the same line for textCoords couple.
		/// </param>
		/// <param name="virtualSpace">
		/// If true, it allow twist line navigaton -
		/// i.e. line after the last character - and vice versa - first character on
		/// the line after the last character on the line.
		/// </param>
		public TextCoordinates GetSiblingCoordinates( TextCoordinates textCoords, bool right,
			bool word, bool lineFall, bool virtualSpace )
		{
			using( _syncLock.AcquireReader() )
			{
				if( _document == null )
				{
					return TextCoordinates.Zero;
				}
				using( _document.SyncLock.AcquireReader() )
				{
					ITextLineCollection lines = _document.Text.Lines;

					// verify coordinates
					textCoords = _document.ClipLine( textCoords );

					if( right )
					{
						// move textCoords after next texel
						int actualLineLength = lines[textCoords.Line].Length;
						// Moving right goes one column when inside the line, or anywhere with
						// virtual space. At the line end with lineFall it goes to the start of the
						// next line; otherwise it stays at the line end.
						if( textCoords.Character < actualLineLength || virtualSpace )
						{
							textCoords.Character++;
						}
						else if( lineFall && textCoords.Line + 1 < lines.Count )
						{
							textCoords = new TextCoordinates( textCoords.Line + 1, 0 );
						}
						else
						{
							textCoords.Character = actualLineLength;
						}
					}
					else
					{
						// move textCoords before previous texel
						if( textCoords.Character > 0 )
						{
							// Past the line end without virtual space, the first step left lands
							// on the line end. Example: with length 5, column 9 gives 5.
							textCoords.Character = ( !virtualSpace &&
								textCoords.Character > lines[textCoords.Line].Length ) ?
								lines[textCoords.Line].Length : textCoords.Character - 1;
						}
						else if( lineFall && textCoords.Line > 0 )
						{
							// At column 0 with lineFall, the cursor goes to the end of the
							// previous line.
							textCoords.Line--;
							ITextLine line = lines[textCoords.Line];
							textCoords.Character = line.Length;
						}
						else
						{
							textCoords.Character = 0;
						}
					}
				}
			}
			return textCoords;
		}

		/// <summary>
		/// Creates text valid for inserting.
		/// </summary>
		/// <param name="text">Text</param>
		/// <returns>Text that might be inserted.</returns>
		public string MakeValidForInsert( string text )
		{
			if( text == null )
			{
				throw new ArgumentNullException( "text" );
			}

			using( _syncLock.AcquireReader() )
			{
				if( _disableNewLines && _document != null )
				{
					using( _document.SyncLock.AcquireReader() )
					{
						// With DisableNewLines, the text is cut at the first line delimiter, so
						// "a", a delimiter and "b" become "a".
						if( GetActiveLineDelimiterService().FindDelimiter( text, 0,
							out int index, out int _ ) )
						{
							text = text.Substring( 0, index );
						}
					}
				}
			}

			return text;
		}

		/// <summary>
		/// Selects the entire document.
		/// </summary>
		public void SelectAll()
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _document == null )
				{
					return;
				}

				_selection.SelectAll();
				// The cursor goes to the end of the selection.
				SetTextCursor( _selection.End );
				ScrollToCursor();
			}
		}

		/// <summary>
		/// Scrolls text view perspective to compatible perspective of new carret position.
		/// Unfold folded text, if necessary.
		/// </summary>
		public void ScrollToCursor()
		{
			ScrollToCursor( false );
		}

		/// <summary>
		/// Scrolls text view perspective to compatible perspective of new carret position.
		/// Unfold folded text, if necessary.
		/// </summary>
		/// <param name="unfoldEvenTouches">
		/// If true, it will open fold segments, where the text cursor segment
		/// touches any fold segment edge.
		/// </param>
		public void ScrollToCursor( bool unfoldEvenTouches )
		{
			using( _syncLock.AcquireWriter() )
			{
				if( _textEditorConnection != null )
				{
					// When folds are displayed, the folds hiding the cursor are opened before the
					// view scrolls to it.
					if( _textEditorConnection.FoldsDisplaying )
					{
						ProcessCommand( unfoldEvenTouches ?
							DocumentControllerCommand.UnfoldTextCursorEvenTouch :
							DocumentControllerCommand.UnfoldTextCursor );
					}
					_textEditorConnection.ScrollToCaret();
				}
			}
		}

		/// <summary>
		/// Adds an <see cref="IClipboardController"/> with the specified priority.
		/// </summary>
		/// <param name="clipboardController">
		/// Controller of a clipboard format which can be copied to a clipboard
		/// and/or pasted from a clipboard.
		/// </param>
		/// <param name="priority">
		/// Controllers with higher value of this parameter are used before controllers
		/// with lower priority.
		/// </param>
		/// <exception cref="ArgumentNullException">
		/// <i>clipboardController</i> is <b>null</b>.
		/// </exception>
		/// <exception cref="OutOfMemoryException">
		/// Unable to allocate storage for a clipboard controller wrapper.
		/// </exception>
		public void AddClipboardController( IClipboardController clipboardController,
			int priority )
		{
			if( clipboardController == null )
			{
				throw new ArgumentNullException( "clipboardController" );
			}

			using( SyncLock.AcquireWriter() )
			{
				// remove clipboard controller (if exists) to re-define priority
				for( int i = 0, count = _clipboardControllers.Count; i < count; i++ )
				{
					ClipboardControllerEntry instance = _clipboardControllers[i];

					if( instance.Controller == clipboardController )
					{
						// An existing entry is taken out and inserted again with the new priority;
						// its instance and event hooks are kept.
						_clipboardControllers.RemoveAt( i );

						try
						{
							instance.Priority = priority;
							InsertClipboardController( instance );
						}
						catch
						{
							// The entry is already out of the list, so on failure it is unhooked
							// and disposed before rethrowing.
							IClipboardControllerInstance controllerRef = instance.Instance;
							controllerRef.CanCopyChanged -= clipboardInstance_CanCopyChanged;
							controllerRef.CanPasteChanged -= clipboardInstance_CanPasteChanged;
							instance.Dispose();

							throw;
						}

						return;
					}
				}

				// A new entry creates a controller instance for this controller and hooks its
				// change events.
				IClipboardControllerInstance controllerInstance = InsertClipboardController(
					clipboardController, priority ).Instance;
				controllerInstance.CanCopyChanged += clipboardInstance_CanCopyChanged;
				controllerInstance.CanPasteChanged += clipboardInstance_CanPasteChanged;
			}
		}

		/// <summary>
		/// Removes a clipboard controller.
		/// </summary>
		/// <param name="clipboardController">
		/// Controller of a clipboard format which can be copied to a clipboard
		/// and/or pasted from a clipboard.
		/// </param>
		public void RemoveClipboardController( IClipboardController clipboardController )
		{
			if( clipboardController == null )
			{
				throw new ArgumentNullException( "clipboardController" );
			}

			using( SyncLock.AcquireWriter() )
			{
				for( int i = 0, count = _clipboardControllers.Count; i < count; i++ )
				{
					ClipboardControllerEntry instance = _clipboardControllers[i];

					if( instance.Controller == clipboardController )
					{
						_clipboardControllers.RemoveAt( i );

						IClipboardControllerInstance controllerRef = instance.Instance;
						controllerRef.CanCopyChanged -= clipboardInstance_CanCopyChanged;
						controllerRef.CanPasteChanged -= clipboardInstance_CanPasteChanged;
						instance.Dispose();

						break;
					}
				}
			}
		}

		/// <summary>
		/// Determines whether this controller allows selected area
		/// be copied to a clipboard.
		/// </summary>
		public bool CanClipboardCopy
		{
			get
			{
				using( SyncLock.AcquireReader() )
				{
					bool canCopy = false;

					for( int i = 0; i < _clipboardControllers.Count; i++ )
					{
						IClipboardControllerInstance controllerInstance =
							_clipboardControllers[i].Instance;
						canCopy |= controllerInstance.CanCopy;
					}

					return canCopy;
				}
			}
		}

		/// <summary>
		/// Copies selected area to a clipboard.
		/// </summary>
		/// <param name="copyToClipboard">
		/// If true, copies selected area to a system clipboard.
		/// </param>
		/// <param name="deleteAfterCopy">
		/// If true, deletes selected area after copy.
		/// </param>
		/// <returns>True if succeed.</returns>
		public bool ClipboardCopy( bool copyToClipboard, bool deleteAfterCopy )
		{
			// The writer lock is taken only when deleting, since the deletion goes through
			// ProcessText.
			using( deleteAfterCopy ?
				SyncLock.AcquireWriter() : SyncLock.AcquireReader() )
			{
				if( deleteAfterCopy && _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				Document document = _document;
				if( document == null )
				{
					return false;
				}

				document.BeginMassiveChanges();
				try
				{
					using( deleteAfterCopy ?
						_selection.SyncLock.AcquireWriter() : _selection.SyncLock.AcquireReader() )
					{
						if( copyToClipboard )
						{
							bool result = false;

							for( int i = 0; i < _clipboardControllers.Count; i++ )
							{
								IClipboardControllerInstance controllerInstance =
									_clipboardControllers[i].Instance;
								// Controllers run in priority order, highest first, and each is
								// told whether an earlier one has already copied.
								result |= controllerInstance.Copy( result );
							}

							// If none copied, nothing is deleted.
							if( !result )
							{
								return false;
							}
						}

						if( deleteAfterCopy )
						{
							// With copyToClipboard false, this only deletes the selection.
							ProcessText( _selection.Start, _selection.End, String.Empty );
						}

						return true;
					}
				}
				finally
				{
					document.EndMassiveChanges();
				}
			}
		}

		/// <summary>
		/// Determines whether data from clipboard can be pasted to selected
		/// area.
		/// </summary>
		public bool CanClipboardPaste
		{
			get
			{
				using( SyncLock.AcquireReader() )
				{
					// Read-only mode blocks pasting regardless of the controllers.
					if( _readOnly )
					{
						return false;
					}

					bool canPaste = false;

					for( int i = 0; i < _clipboardControllers.Count; i++ )
					{
						IClipboardControllerInstance controllerInstance =
							_clipboardControllers[i].Instance;
						canPaste |= controllerInstance.CanPaste;
					}

					return canPaste;
				}
			}
		}

		/// <summary>
		/// Pastes data from clipboard to selected area.
		/// </summary>
		/// <param name="hideSelection">
		/// If true, hides selection before paste operation begins.
		/// This may increase performance.
		/// </param>
		/// <returns>True if succeed.</returns>
		public bool ClipboardPaste( bool hideSelection )
		{
			using( SyncLock.AcquireWriter() )
			{
				if( _readOnly )
				{
					throw new InvalidOperationException(
						"DocumentController set to readonly mode." );
				}

				Document document = _document;
				if( document == null )
				{
					return false;
				}

				document.BeginMassiveChanges();
				try
				{
					bool result = false;

					for( int i = 0; i < _clipboardControllers.Count; i++ )
					{
						IClipboardControllerInstance controllerInstance =
							_clipboardControllers[i].Instance;
						// The raw buffer is passed, which is null when undo is off, rather than
						// the null controller.
						result |= controllerInstance.Paste( _undoRedoBuffer,
							hideSelection, result );
					}

					return result;
				}
				finally
				{
					document.EndMassiveChanges();
				}
			}
		}

		private ClipboardControllerEntry InsertClipboardController(
			IClipboardController clipboardController, int priority )
		{
			ClipboardControllerEntry instance = new ClipboardControllerEntry(
				this, clipboardController, priority );
			try
			{
				InsertClipboardController( instance );
			}
			catch
			{
				instance.Dispose();
				throw;
			}
			return instance;
		}

		private void InsertClipboardController( ClipboardControllerEntry entry )
		{
			// Entries are ordered by descending priority. An entry with an equal priority is
			// placed after the existing ones, keeping insertion order.
			int index = _clipboardControllers.BinarySearch( entry );
			if( index < 0 )
			{
				index = ~index;
			}
			else
			{
				while( index < _clipboardControllers.Count &&
					entry.CompareTo( _clipboardControllers[index] ) == 0 )
				{
					index++;
				}
			}

			_clipboardControllers.Insert( index, entry );
		}

		private void DisposeClipboardControllers()
		{
			// Unhooks and disposes every instance, then empties the list.
			for( int i = 0, count = _clipboardControllers.Count; i < count; i++ )
			{
				ClipboardControllerEntry clipboardController = _clipboardControllers[i];

				IClipboardControllerInstance controllerInstance = clipboardController.Instance;
				controllerInstance.CanCopyChanged -= clipboardInstance_CanCopyChanged;
				controllerInstance.CanPasteChanged -= clipboardInstance_CanPasteChanged;
				clipboardController.Dispose();
			}
			_clipboardControllers.Clear();
		}
		#endregion

		#region Private Methods
		private void clipboardInstance_CanCopyChanged( object sender, EventArgs e )
		{
			FireCanClipboardCopyChanged();
		}

		private void clipboardInstance_CanPasteChanged( object sender, EventArgs e )
		{
			FireCanClipboardPasteChanged();
		}

		private void _setDocument( Document value, IUndoRedoBufferController undoRedoBuffer )
		{
			// Setting the same document again does nothing: no events and no buffer change.
			if( value != _document )
			{
				// DocumentChanging is raised while the old document is still attached.
				FireDocumentChanging();

				// detach from exsisting document
				TextReplaceEventHandler changeHandler = text_Changed;
				EventHandler loadHandler = document_Loaded;
				if( _document != null )
				{
					_document.Text.Changed -= changeHandler;
					_document.Loaded -= loadHandler;
				}

				// attach to new document
				_document = value;
				// The selection follows the new document, and takes the virtual space setting when
				// a document is attached.
				_selection.Document = value;
				if( _document != null )
				{
					_document.Loaded += loadHandler;
					_document.Text.Changed += changeHandler;
					_selection.VirtualSpaceEnabled = _virtualSpaceEnabled;
				}

				// update current undo/redo buffer
				UpdateUndoRedoBufferSupport( true, undoRedoBuffer );

				// The cursor is reset to the origin after the DocumentChanged handlers have run.
				FireDocumentChanged();

				_textCursor.NotifyDocumentChanged();
			}
		}

		private void UpdateUndoRedoBufferSupport( bool recreateAutoUndoRedoBuffer,
			IUndoRedoBufferController explicitUndoRedoBuffer )
		{
			IUndoRedoBufferController oldUndoRedoBuffer = _undoRedoBuffer;

			// The buffer is chosen in this order: the given buffer, the document's own controller,
			// a DefaultUndoRedoBuffer when support is forced, and otherwise none.
			if( explicitUndoRedoBuffer == null && _document != null )
			{
				explicitUndoRedoBuffer = _document.UndoRedoBufferController;
			}

			if( explicitUndoRedoBuffer != null )
			{
				_undoRedoBuffer = explicitUndoRedoBuffer;
				_undoRedoFlags &= ~UndoRedoFlags.ActiveUndoRedoBufferForced;
			}
			else if( _document != null && ( _undoRedoFlags & UndoRedoFlags.ForceUndoRedoSupport ) != 0 )
			{
				// An auto-created buffer is kept across calls unless recreation is requested, as
				// on a document change.
				if( _undoRedoBuffer == null || recreateAutoUndoRedoBuffer )
				{
					_undoRedoBuffer = new DefaultUndoRedoBuffer( _document );
				}
				_undoRedoFlags |= UndoRedoFlags.ActiveUndoRedoBufferForced;
			}
			else
			{
				_undoRedoBuffer = null;
				_undoRedoFlags &= ~UndoRedoFlags.ActiveUndoRedoBufferForced;
			}

			// A reference comparison, so listeners hear only of a real switch.
			if(_undoRedoBuffer != oldUndoRedoBuffer )
			{
				// notify undo/redo buffer has been changed
				FireUndoRedoBufferChanged( new UndoRedoBufferChangeArgs(
					oldUndoRedoBuffer, _undoRedoBuffer ) );
			}
		}

		string BuildIndentationText( int column, bool useTabs )
		{
			return BuildIndentationText( String.Empty, column, useTabs );
		}

		string BuildIndentationText( string prefixText, int column, bool useTabs )
		{
			// Column 0 returns the prefix text unchanged.
			if( column == 0 )
			{
				return prefixText;
			}

			// Needs a document for its tab stop.
			int tabStop = _document.TabStop;
			StringBuilder stringBuilder = new StringBuilder( prefixText );

			if( useTabs )
			{
				// With tabs, whole tab stops become tabs and the remainder becomes spaces.
				// Example: with tabStop 4, column 10 gives two tabs and two spaces; without tabs
				// it gives ten spaces.
				for( ; column >= tabStop; column -= tabStop )
				{
					stringBuilder.Append( '\t' );
				}
			}

			for( ; column-- > 0; )
			{
				stringBuilder.Append( ' ' );
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Checks whether <i>text</i> contains line breaks.
		/// </summary>
		private bool IsMultiline( string text )
		{
			return GetActiveLineDelimiterService().FindDelimiter( text, 0,
				out int _, out int _ );
		}

		private ILineDelimiterService GetActiveLineDelimiterService()
		{
			// Needs a document when no service is set.
			return _lineDelimiterService == null ? _document.Text.LineDelimiterFinder : _lineDelimiterService;
		}

		private bool MaximumBufferLengthExceed( int replacedTextLength, int replaceWithTextLength )
		{
			int maxLength = _maximumBufferLength;
			// Only growth is checked, so a shrinking or equal-length edit always passes, even over
			// the limit.
			if( maxLength >= 0 && replaceWithTextLength > replacedTextLength )
			{
				int length = _document.Text.Length;

				// Example: with length 100 and limit 100, replacing 3 characters with 5 gives 102,
				// which exceeds the limit.
				if( length - replacedTextLength + replaceWithTextLength > maxLength )
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Notify that document is being changed.
		/// </summary>
		private void FireDocumentChanging()
		{
			EventHandler handler = DocumentChanging;

			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notify that document has been changed.
		/// </summary>
		private void FireDocumentChanged()
		{
			EventHandler handler = DocumentChanged;

			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notify that undo/redo buffer has been changed.
		/// </summary>
		private void FireUndoRedoBufferChanged( UndoRedoBufferChangeArgs e )
		{
			UndoRedoBufferChangeHandler handler = UndoRedoBufferChanged;

			if( handler != null )
			{
				handler( this, e );
			}
		}

		/// <summary>
		/// Notifies about <see cref="VirtualSpaceEnabled"/> change.
		/// </summary>
		private void FireVirtualSpaceEnabledChanged()
		{
			EventHandler handler = VirtualSpaceEnabledChanged;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notifies about operation on controller directly.
		/// </summary>
		private void FireControllerOperation( DocumentControllerTextOperation operation )
		{
			if( _foldingStrategy != null )
			{
				_foldingStrategy.HandleDocumentControllerOperation( operation );
			}
		}

		/// <summary>
		/// Notifies about <see cref="FoldingStrategy"/> change.
		/// </summary>
		private void FireFoldingStrategyChanged()
		{
			EventHandler handler = FoldingStrategyChanged;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notifies about <see cref="ReadOnly"/> change.
		/// </summary>
		private void FireReadOnlyChanged()
		{
			EventHandler handler = ReadOnlyChanged;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notifies about <see cref="CanClipboardCopy"/> change.
		/// </summary>
		private void FireCanClipboardCopyChanged()
		{
			EventHandler handler = CanClipboardCopyChanged;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notifies about <see cref="CanClipboardPaste"/> change.
		/// </summary>
		private void FireCanClipboardPasteChanged()
		{
			EventHandler handler = CanClipboardPasteChanged;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Notifies about <see cref="MaximumBufferLength"/> exeeded.
		/// </summary>
		private void FireMaximumBufferLengthExceeded()
		{
			EventHandler handler = MaximumBufferLengthExceeded;
			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		private void document_Loaded( object sender, EventArgs e )
		{
			using( SyncLock.AcquireWriter() )
			{
				// clear undo/redo if auto-created
				if( _undoRedoBuffer != null &&
					( _document == null || _document.UndoRedoBufferController == null ) )
				{
					// Clears the history when the document supplies no controller of its own, as
					// with the auto-created buffer.
					_undoRedoBuffer.Clear();
				}
			}
		}

		private void text_Changed( object sender, TextReplaceEventArgs e )
		{
			// The cursor is adjusted before the folding strategy sees the change.
			_textCursor.NotifyDocumentTextChanged( e );

			// notify folding manager
			if( _foldingStrategy != null )
			{
				_foldingStrategy.TextChangeNotification( this, e.Start, e.End, e.NewEnd );
			}
		}
		#endregion

		#region IUndoRedoInvoker Members
		void IUndoRedoInvoker.Select( TextCoordinates start, TextCoordinates end )
		{
			// select
			_selection.Select( start, end );
		}
		#endregion

		/// <summary>
		/// Pairs a registered clipboard controller with the instance it created for this
		/// DocumentController and with its priority.
		/// </summary>
		private class ClipboardControllerEntry : IComparable, IDisposable
		{
			public readonly IClipboardController Controller;
			public readonly IClipboardControllerInstance Instance;
			/// <summary>
			/// Changing Priority in place would break the list order, so AddClipboardController
			/// removes the entry first.
			/// </summary>
			public int Priority;

			public ClipboardControllerEntry(
				DocumentController documentController,
				IClipboardController controller, int priority )
			{
				Controller = controller;
				Priority = priority;
				// One instance per registration, owned and disposed by this entry.
				Instance = Controller.CreateInstance( documentController );
			}

			public void Dispose()
			{
				Instance.Dispose();
			}

			public int CompareTo( object obj )
			{
				ClipboardControllerEntry other = ( ClipboardControllerEntry )obj;
				// Descending order: priority 10 sorts before 0, because 0 - 10 is negative.
				return other.Priority - Priority;
			}
		}
	}
}
