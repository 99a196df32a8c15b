/*
 * Turns keyboard events from a text editor into calls on a DocumentController. ProcessDown handles
 * navigation, editing keys, undo and redo, case changes, folding and a two-key Ctrl+K chord.
 * ProcessChar inserts printable characters, and the two IsAwaited overloads report which keys and
 * characters the controller wants. The private keyChord field is the state shared between calls:
 * Ctrl+K sets it, and the next ProcessDown or ProcessChar that gets past its early checks reads it
 * and clears it. Edits run under the controller's writer lock, which is always taken before the
 * selection, cursor, undo-buffer or document locks.
 */
using System;
using System.Windows.Forms;
using MELMEREN.TextDocument;
using MELMEREN.TextDocument.Editor;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
#region Class DefaultKeyboardController

namespace MELMEREN.Windows.Forms.Editor
{
	/// <summary>
	/// The key methods return NoAction when they do nothing with a key, Processed when they act on
	/// it or swallow it, and Disabled when an edit is refused, for example because the controller
	/// is read-only.
	/// </summary>
	public class DefaultKeyboardController : DisposableObject, IKeyboardController
	{
		/// <summary>
		/// Chains with no editor connection, so Ctrl+Up and Ctrl+Down are still reported as
		/// Processed but scroll nothing.
		/// </summary>
		public DefaultKeyboardController(DocumentController documentController)
			:this(documentController, null)
		{
		}
		/// <summary>
		/// documentController is required and a null one throws ArgumentNullException;
		/// textEditorConnection may be null and is only used for Ctrl+Up and Ctrl+Down scrolling.
		/// </summary>
		public DefaultKeyboardController(DocumentController documentController, ITextEditorConnection textEditorConnection)
		{
			if(documentController==null)
				throw new ArgumentNullException("documentController");
			this.documentController = documentController;
			this.textEditorConnection = textEditorConnection;
		}

		#region Properties

		/// <summary>
		/// When false, Tab with any modifiers is not awaited and ProcessDown returns NoAction for
		/// it; Ctrl+Tab is refused even when this is true.
		/// </summary>
		public bool AcceptsTab
		{
			get { return acceptsTab; }
			set { acceptsTab = value; }
		}

		/// <summary>
		/// Works like AcceptsTab for Return: when false, every Return combination is not awaited
		/// and ProcessDown ignores it, and Ctrl+Return is refused regardless.
		/// </summary>
		public bool AcceptsReturn
		{
			get { return acceptsReturn; }
			set { acceptsReturn = value; }
		}

		/// <summary>
		/// When true, Tab inserts a literal tab passed through MakeValidForInsert, and the value is
		/// also handed to ProcessTextNewLine and ProcessBlockIndent; when false, ProcessTextTab
		/// handles Tab. Defaults to false.
		/// </summary>
		public bool KeepTabs
		{
			get { return keepTabs; }
			set { keepTabs = value; }
		}

		/// <summary>
		/// When true, Tab on a multi-line selection never block-indents, and the Ctrl+K comment
		/// chord beeps instead of editing. Defaults to false.
		/// </summary>
		public bool SingleLine
		{
			get { return singleLine; }
			set { singleLine = value; }
		}

		/// <summary>
		/// Passed to every ProcessMovement call; when true, the Backspace and Delete ranges are
		/// mapped through CoordinatesTranslator.ToFolded before deletion. Defaults to true.
		/// </summary>
		public bool FoldingEnabled
		{
			get { return foldingEnabled; }
			set { foldingEnabled = value; }
		}
		#endregion

		#region Operations
		/// <summary>
		/// Applies the same Tab and Return gates as ProcessDown, then accepts the exact shortcut
		/// combinations ProcessDown handles plus any navigation or editing key, whatever its
		/// modifiers.
		/// </summary>
		public bool IsAwaited(TextEditor editor, Keys keyData)
		{
			// Masking with Keys.KeyCode strips modifiers, so Shift+Tab counts as Tab; the exact
			// Ctrl+Tab comparison fails for Ctrl+Shift+Tab, which therefore stays awaited.
			if((keyData & Keys.KeyCode)==Keys.Tab)
			{
				if(!acceptsTab || keyData==(Keys.Control | Keys.Tab))
					return false;
			}
			else
			if((keyData & Keys.KeyCode)==Keys.Return)
			{
				if(!acceptsReturn || keyData==(Keys.Control | Keys.Return))
					return false;
			}
			// Exact combinations are tried first and anything else falls back to its bare key
			// code, so Shift+Home, Ctrl+Left and Alt+Up are awaited while Ctrl+B is not.
			switch(keyData)
			{
			case Keys.Control | Keys.K:
			case Keys.Control | Keys.A:
			case Keys.Control | Keys.X:
			case Keys.Control | Keys.C:
			case Keys.Control | Keys.V:
			case Keys.Shift | Keys.Delete:
			case Keys.Control | Keys.Insert:
			case Keys.Shift | Keys.Insert:
			case Keys.Control | Keys.Z:
			case Keys.Control | Keys.Y:
			case Keys.Control | Keys.U:
			case Keys.Alt | Keys.Back:
			case Keys.Alt | Keys.Shift | Keys.Back:
			case Keys.Control | Keys.Shift | Keys.U:
				return true;
			default:
				switch(keyData & Keys.KeyCode)
				{
				case Keys.Back:
				case Keys.Tab:
				case Keys.Return:
				case Keys.Prior:
				case Keys.Next:
				case Keys.End:
				case Keys.Home:
				case Keys.Left:
				case Keys.Up:
				case Keys.Right:
				case Keys.Down:
				case Keys.Delete:
					return true;
				default:
					return false;
				}
			}
		}


		/// <summary>
		/// Only Ctrl alone refuses a tab character here; Ctrl+Shift with a tab still passes this
		/// check.
		/// </summary>
		public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys)
		{
			if(charCode=='\t')
			{
				if(!acceptsTab || modifierKeys==Keys.Control)
					return false;
			}

			//execute on KeyDown event instead of KeyChar event because control keychars are not
			//available in the KeyChar event
			return Control.ModifierKeys!=Keys.Control;
		}
		#endregion

		#region Operations

		/// <summary>
		/// Every ProcessDown call that passes the early returns consumes any pending chord. It then
		/// acts on either the first key or the second key of a chord, returning Processed unless a
		/// branch lowers the result.
		/// </summary>
		public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed)
		{
			// A key already handled elsewhere is ignored completely, and a pending chord is left
			// as it was.
			if(alreadyProcessed)
				return KeyboardProcessResult.NoAction;

			if((keyData & Keys.KeyCode)==Keys.Tab)
			{
				if(!acceptsTab || keyData==(Keys.Control | Keys.Tab))
					return KeyboardProcessResult.NoAction;
			}
			else
			if((keyData & Keys.KeyCode)==Keys.Return)
			{
				if(!acceptsReturn || keyData==(Keys.Control | Keys.Return))
					return KeyboardProcessResult.NoAction;
			}

			// Bare modifier presses return before the chord is read, so pressing or holding Ctrl
			// between Ctrl+K and the second key leaves the chord pending.
			switch(keyData & Keys.KeyCode)
			{
			case Keys.ShiftKey:
			case Keys.ControlKey:
			case Keys.Menu:
				//the other modifier keys
				return KeyboardProcessResult.NoAction;
			default:
			{
				// Branches only lower this to NoAction or Disabled. Most edits map only
				// ProcessResult.Disabled, so an edit that returns NoAction is still reported as
				// Processed.
				KeyboardProcessResult result = KeyboardProcessResult.Processed;

				// The chord is copied and cleared before dispatch, so any key that reaches here
				// ends a pending Ctrl+K, and only the Ctrl+K branch sets it again. Example: Ctrl+K
				// then Left returns Processed and does not move the cursor.
				KeyChord keyChord = this.keyChord;
				this.keyChord = KeyChord.None;
				{
					switch(keyChord)
					{
					case KeyChord.None:
						switch(keyData)
						{
						case Keys.Control | Keys.K:
							//Ctrl + K ...
							this.keyChord = KeyChord.CtrlK;
							return result;
						case Keys.Control | Keys.A:
							//Ctrl + A
							documentController.SelectAll();
							return result;
						// These three key pairs only call DemoLimitation and report Processed;
						// this method makes no text change for them.
						case Keys.Control | Keys.X:
						case Keys.Shift | Keys.Delete:
							//Ctrl + X or Shift + Delete
							documentController.DemoLimitation();
							return result;
						case Keys.Control | Keys.C:
						case Keys.Control | Keys.Insert:
							//Ctrl + C or Ctrl + Insert
							documentController.DemoLimitation();
							return result;
						case Keys.Control | Keys.V:
						case Keys.Shift | Keys.Insert:
							//Ctrl + V or Shift + Insert
							documentController.DemoLimitation();
							return result;
						// Locks the controller and then the undo buffer. Read-only gives Disabled;
						// an empty undo history beeps and still reports Processed.
						case Keys.Control | Keys.Z:
						case Keys.Alt | Keys.Back:
							//Ctrl + Z or Alt + Back
							using(documentController.SyncLock.AcquireWriter())
							using(documentController.UndoRedoBuffer.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								if(documentController.UndoRedoBuffer.CanUndo)
									documentController.UndoRedoBuffer.Undo(documentController);
								else
									XApplicationUtility.Beep();
							}
							return result;
						// Mirrors the undo branch: Disabled when read-only, otherwise Redo when
						// CanRedo is true, and a beep with Processed when it is false.
						case Keys.Control | Keys.Y:
						case Keys.Shift | Keys.Alt | Keys.Back:
							//Ctrl + Y or alt + shift + back
							using(documentController.SyncLock.AcquireWriter())
							using(documentController.UndoRedoBuffer.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								if(documentController.UndoRedoBuffer.CanRedo)
									documentController.UndoRedoBuffer.Redo(documentController);
								else
									XApplicationUtility.Beep();
							}
							return result;
						// The Shift state becomes the flag passed to ProcessTextCase. A selection
						// is processed over its own range. With no selection, the range runs from
						// the cursor to the sibling position found by GetSiblingCoordinates, and
						// the Cursor option is added.
						case Keys.Control | Keys.U:
						case Keys.Shift | Keys.Control | Keys.U:
							//Ctrl + U
							using(documentController.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								{
									using(documentController.Selection.SyncLock.AcquireWriter())
									using(documentController.TextCursor.SyncLock.AcquireWriter())
									{
										ProcessResult processResult;
										if(!documentController.Selection.IsEmpty)
										{
											ISelection selection = documentController.Selection;

											processResult = documentController.ProcessTextCase(selection.Start, selection.End,
												(keyData & Keys.Shift)!=0, ProcessTextOptions.Undoable | ProcessTextOptions.Selection);
										}
										else
										{
											TextCoordinates textCursor = documentController.TextCursor.Coordinates;
											TextCoordinates coordinates = documentController.GetSiblingCoordinates(textCursor,
												true, false, !documentController.VirtualSpaceEnabled);

											processResult = documentController.ProcessTextCase(textCursor, coordinates,
												(keyData & Keys.Shift)!=0, ProcessTextOptions.Undoable | ProcessTextOptions.Selection
												| ProcessTextOptions.Cursor);
										}

										// Only Disabled is mapped; any other ProcessResult leaves
										// Processed.
										if(processResult==ProcessResult.Disabled)
											result = KeyboardProcessResult.Disabled;
									}
								}
							}
							return result;
						}

						// Only keys that matched none of the exact combinations above reach here,
						// and they are dispatched by bare key code.
						switch(keyData & Keys.KeyCode)
						{
						// Alt without Ctrl returns NoAction. Ctrl, with or without Alt, scrolls
						// one unit. Any other combination moves with the Shift flag, and NoAction
						// is returned when ProcessMovement returns false.
						case Keys.Up:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
								//do nothing
								result = KeyboardProcessResult.NoAction;
							else
							if((keyData & Keys.Control)!=0)
							{
								//scroll up

								if(textEditorConnection!=null)
									textEditorConnection.ScrollVertical(true, TextEditorScrollUnit.Unit);
							}
							else
							{
								//up

								if(!documentController.ProcessMovement(DocumentControllerMovement.Up,
									(keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						case Keys.Down:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
								//do nothing
								result = KeyboardProcessResult.NoAction;
							else
							if((keyData & Keys.Control)!=0)
							{
								//scroll down

								if(textEditorConnection!=null)
									textEditorConnection.ScrollVertical(false, TextEditorScrollUnit.Unit);
							}
							else
							{
								//down
								if(!documentController.ProcessMovement(DocumentControllerMovement.Down,
									(keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						// Alt without Ctrl runs FoldAllTopLevel under the controller lock when a
						// FoldingStrategy exists, and returns NoAction when none exists. Otherwise
						// Ctrl selects ViewTop, and plain or Shift selects PageUp.
						case Keys.Prior:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
							{
								//fold all top-level

								using(documentController.SyncLock.AcquireWriter())
								{
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommand(DocumentControllerCommand.FoldAllTopLevel))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
							}
							else
							{
								DocumentControllerMovement movement;
								if((keyData & Keys.Control)!=0)
									movement = DocumentControllerMovement.ViewTop;
								else
									movement = DocumentControllerMovement.PageUp;

								if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						// Mirrors Page Up with UnfoldAllTopLevel, ViewBottom and PageDown.
						case Keys.Next:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
							{
								//unfold all top-level
								using(documentController.SyncLock.AcquireWriter())
								{
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommand(DocumentControllerCommand.UnfoldAllTopLevel))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
							}
							else
							{
								DocumentControllerMovement movement;
								if((keyData & Keys.Control)!=0)
									movement = DocumentControllerMovement.ViewBottom;
								else
									movement = DocumentControllerMovement.PageDown;

								if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						// Alt without Ctrl calls ProcessCommandFolding with FoldAllTopLevel and
						// true rather than ProcessCommand. Otherwise Ctrl selects DocumentTop and
						// no Ctrl selects LineHome.
						case Keys.Home:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
							{
								//fold all sub-level
								using(documentController.SyncLock.AcquireWriter())
								{
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommandFolding(DocumentControllerCommand.FoldAllTopLevel,
										true))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
							}
							else
							{
								DocumentControllerMovement movement;
								if((keyData & Keys.Control)!=0)
									movement = DocumentControllerMovement.DocumentTop;
								else
									movement = DocumentControllerMovement.LineHome;

								if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						// Mirrors Home with UnfoldAllTopLevel passed to ProcessCommandFolding, and
						// with DocumentBottom or LineEnd for movement.
						case Keys.End:
							if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
							{
								//unfold all sub-level
								using(documentController.SyncLock.AcquireWriter())
								{
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommandFolding(DocumentControllerCommand.UnfoldAllTopLevel,
										true))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
							}
							else
							{
								DocumentControllerMovement movement;
								if((keyData & Keys.Control)!=0)
									movement = DocumentControllerMovement.DocumentBottom;
								else
									movement = DocumentControllerMovement.LineEnd;

								if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
									result = KeyboardProcessResult.NoAction;
							}
							break;
						// Unlike Up and Down, this branch holds the controller's writer lock
						// around both the fold command and the movement.
						case Keys.Left:
							using(documentController.SyncLock.AcquireWriter())
							{
								if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
								{
									//fold
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommand(DocumentControllerCommand.Fold))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
								else
								{
									DocumentControllerMovement movement;
									// Virtual space picks WordPrevious or CharacterPrevious;
									// without it the Wordprevious and Characterprevious values are
									// used.
									if(documentController.VirtualSpaceEnabled)
									{
										if((keyData & Keys.Control)!=0)
											movement = DocumentControllerMovement.WordPrevious;
										else
											movement = DocumentControllerMovement.CharacterPrevious;
									}
									else
									{
										if((keyData & Keys.Control)!=0)
											movement = DocumentControllerMovement.Wordprevious;
										else
											movement = DocumentControllerMovement.Characterprevious;
									}

									if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
										result = KeyboardProcessResult.NoAction;
								}
							}
							break;
						// Mirrors Left: Alt without Ctrl unfolds, otherwise a next-word or
						// next-character movement is chosen by VirtualSpaceEnabled and Ctrl.
						case Keys.Right:
							using(documentController.SyncLock.AcquireWriter())
							{
								if((keyData & (Keys.Control | Keys.Alt))==Keys.Alt)
								{
									//unfold
									if(documentController.FoldingStrategy==null)
										result = KeyboardProcessResult.NoAction;
									else
									switch(documentController.ProcessCommand(DocumentControllerCommand.Unfold))
									{
									case ProcessResult.NoAction:
										result = KeyboardProcessResult.NoAction;
										break;
									case ProcessResult.Disabled:
										result = KeyboardProcessResult.Disabled;
										break;
									}
								}
								else
								{
									DocumentControllerMovement movement;
									if(documentController.VirtualSpaceEnabled)
									{
										if((keyData & Keys.Control)!=0)
											movement = DocumentControllerMovement.WordNext;
										else
											movement = DocumentControllerMovement.CharacterNext;
									}
									else
									{
										if((keyData & Keys.Control)!=0)
											movement = DocumentControllerMovement.Wordnext;
										else
											movement = DocumentControllerMovement.Characternext;
									}

									if(!documentController.ProcessMovement(movement, (keyData & Keys.Shift)!=0, foldingEnabled))
										result = KeyboardProcessResult.NoAction;
								}
							}
							break;
						// Keys.Enter has the same value as Keys.Return, so the Return gate above
						// has already run. Any Alt returns NoAction; Shift+Enter and
						// Ctrl+Shift+Enter get here, while bare Ctrl+Enter was rejected earlier.
						case Keys.Enter:
							if((keyData & Keys.Modifiers & ~(Keys.Shift | Keys.Control))!=0)
								//do nothing
								return KeyboardProcessResult.NoAction;
							else
							{
								//new line
								using(documentController.SyncLock.AcquireWriter())
								{
									// Read-only is checked first and gives Disabled; after that
									// DisableNewLines returns NoAction directly.
									if(documentController.ReadOnly)
										result = KeyboardProcessResult.Disabled;
									else
									if(documentController.DisableNewLines)
										return KeyboardProcessResult.NoAction;
									else
									{
										ProcessResult processResult;

										using(documentController.Selection.SyncLock.AcquireWriter())
										{
											// With no selection the cursor is both ends of the
											// range, so the new line is inserted there; otherwise
											// it replaces the selection.
											if(documentController.Selection.IsEmpty)
											{
												TextCoordinates textCursor = documentController.TextCursor.Coordinates;

												processResult = documentController.ProcessTextNewLine(textCursor, textCursor, keepTabs);
											}
											else
											{
												ISelection selection = documentController.Selection;

												processResult = documentController.ProcessTextNewLine(selection.Start, selection.End,
													keepTabs);
											}
										}

										if(processResult==ProcessResult.Disabled)
											result = KeyboardProcessResult.Disabled;
									}
								}
							}
							break;
						// Without a selection, the range runs from the sibling position to the
						// cursor and is replaced by an empty string. The word flag is true only
						// when Ctrl is the sole modifier, so Ctrl+Shift+Back passes false.
						case Keys.Back:
							//back
							using(documentController.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								{
									ProcessResult processResult;

									using(documentController.Selection.SyncLock.AcquireWriter())
									{
										if(documentController.Selection.IsEmpty)
										{
											TextCoordinates textCursor = documentController.TextCursor.Coordinates;
											TextCoordinates coordinates = documentController.GetSiblingCoordinates(textCursor,
												false, (keyData & Keys.Modifiers)==Keys.Control, true);

											// The start is moved out of folded text with the flag
											// true; Delete uses false for the same call.
											if(foldingEnabled)
												coordinates = documentController.Document.CoordinatesTranslator.ToFolded(coordinates, true).TextCoordinates;

											processResult = documentController.ProcessText(coordinates, textCursor, string.Empty);
										}
										else
										{
											ISelection selection = documentController.Selection;

											processResult = documentController.ProcessText(selection.Start, selection.End, string.Empty);
										}
									}

									if(processResult==ProcessResult.Disabled)
										result = KeyboardProcessResult.Disabled;
								}
							}
							break;
						// Mirrors Backspace but deletes from the cursor to a sibling position
						// found with true in place of false, plus a fifth false argument, and maps
						// that end through ToFolded with false.
						case Keys.Delete:
							//delete
							using(documentController.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								{
									ProcessResult processResult;

									using(documentController.Selection.SyncLock.AcquireWriter())
									{
										if(documentController.Selection.IsEmpty)
										{
											TextCoordinates textCursor = documentController.TextCursor.Coordinates;
											TextCoordinates coordinates = documentController.GetSiblingCoordinates(textCursor,
												true, (keyData & Keys.Modifiers)==Keys.Control, true, false);

											if(foldingEnabled)
												coordinates = documentController.Document.CoordinatesTranslator.ToFolded(coordinates, false).TextCoordinates;

											processResult = documentController.ProcessText(textCursor, coordinates, string.Empty);
										}
										else
										{
											ISelection selection = documentController.Selection;

											processResult = documentController.ProcessText(selection.Start, selection.End, string.Empty);
										}
									}

									if(processResult==ProcessResult.Disabled)
										result = KeyboardProcessResult.Disabled;
								}
							}
							break;
						case Keys.Tab:
							using(documentController.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								{
									ProcessResult processResult;
									using(documentController.Selection.SyncLock.AcquireWriter())
									{
										if(documentController.Selection.IsEmpty)
										{
											// With no selection, Shift unindents at the cursor;
											// otherwise a tab is inserted, either as a literal tab
											// or through ProcessTextTab depending on keepTabs.
											TextCoordinates textCursor = documentController.TextCursor.Coordinates;

											if((keyData & Keys.Shift)!=0)
												processResult = documentController.ProcessTextUntab(textCursor);
											else
											if(keepTabs)
												processResult = documentController.ProcessText(textCursor, textCursor,
													documentController.MakeValidForInsert("\t"));
											else
												processResult = documentController.ProcessTextTab(textCursor, textCursor);
										}
										else
										{
											ISelection selection = documentController.Selection;
											TextCoordinates start = selection.Start;
											TextCoordinates end = selection.End;

											// Starts as NoAction, so Shift+Tab on a selection
											// within one line, or on a multi-line selection when
											// Document is null, changes nothing and still reports
											// Processed.
											processResult = ProcessResult.NoAction;
											if(start.Line<end.Line && !singleLine)
											{
												//multi-line selection
												if(documentController.Document!=null)
													processResult = documentController.ProcessBlockIndent(start, end, keepTabs,
														documentController.Document.TabStop, (keyData & Keys.Shift)!=0 ? (-1) : (+1));
											}
											else
											if((keyData & Keys.Shift)==0)
											{
												if(keepTabs)
													processResult = documentController.ProcessText(start, end,
														documentController.MakeValidForInsert("\t"));
												else
													processResult = documentController.ProcessTextTab(start, end);
											}
										}

										if(processResult==ProcessResult.Disabled)
											result = KeyboardProcessResult.Disabled;
									}
								}
							}
							break;
						default:
							//unknown key
							return KeyboardProcessResult.NoAction;
						}
						break;
					// Only Ctrl+U and Ctrl+C complete the chord; any other key ends it and is
					// swallowed.
					case KeyChord.CtrlK:
						//Ctrl + K ...
						switch(keyData)
						{
						case Keys.Control | Keys.U:
						case Keys.Control | Keys.C:
							// Both keys call ProcessTextPrefix with the comment strategy's
							// LineComment, and the boolean passed is true only for U. Locks are
							// taken in the order controller, selection, cursor, document.
							using(documentController.SyncLock.AcquireWriter())
							{
								if(documentController.ReadOnly)
									result = KeyboardProcessResult.Disabled;
								else
								if(singleLine)
									XApplicationUtility.Beep(); //sound to notify the user of the keystroke being ignored
								else
								{
									string startLineComment;
									using(documentController.Selection.SyncLock.AcquireWriter())
									using(documentController.TextCursor.SyncLock.AcquireWriter())
									using(documentController.Document.SyncLock.AcquireWriter())
									{
										// Without a CommentStrategy, or with a null or empty
										// LineComment, nothing changes and the key still reports
										// Processed.
										startLineComment = documentController.Document.CommentStrategy!=null ?
											documentController.Document.CommentStrategy.LineComment :
											string.Empty;

										if(startLineComment!=null && startLineComment.Length>0)
										{
											TextCoordinates start;
											TextCoordinates end;

											ISelection selection = documentController.Selection;
											// An empty selection uses the cursor for both ends, so
											// only the cursor's position is passed.
											if(selection.IsEmpty)
												start = end = documentController.TextCursor.Coordinates;
											else
											{
												start = selection.Start;
												end = selection.End;
											}

											ProcessResult processResult = documentController.ProcessTextPrefix(start, end, startLineComment,
												(keyData & Keys.KeyCode)==Keys.U, ProcessTextOptions.Undoable | ProcessTextOptions.Selection
												| ProcessTextOptions.Cursor);

											if(processResult==ProcessResult.Disabled)
												result = KeyboardProcessResult.Disabled;
										}
									}
								}
							}
							break;
						default:
							//terminate the key chord
							return KeyboardProcessResult.Processed;
						}
						break;
					default:
						//terminate the key chord
						return KeyboardProcessResult.Processed;
					}
				}

				return result;
				}
			}
		}

		/// <summary>
		/// Key releases are never acted on; every call returns NoAction.
		/// </summary>
		public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed)
		{
			return KeyboardProcessResult.NoAction;
		}

		public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
		{
			// This reads the live Control.ModifierKeys rather than the modifierKeys argument,
			// matching IsAwaited(char), so characters typed with Ctrl alone are left to
			// ProcessDown.
			if(alreadyProcessed || Control.ModifierKeys==Keys.Control)
				return KeyboardProcessResult.NoAction;

			// Control characters such as tab, carriage return and backspace return NoAction here,
			// because ProcessDown handles those keys.
			if(!char.IsControl(charCode))
			{
				// The chord is cleared here too, so Ctrl+K followed by typing 'a' returns
				// Processed and inserts nothing.
				KeyChord keyChord = this.keyChord;
				KeyboardProcessResult result = KeyboardProcessResult.Processed;
				this.keyChord = KeyChord.None;

				switch(keyChord)
				{
				case KeyChord.None:
					// Read-only gives Disabled. Otherwise the character, passed through
					// MakeValidForInsert, is inserted at the cursor or replaces the selection.
					using(documentController.SyncLock.AcquireWriter())
					{
						if(documentController.ReadOnly)
							result = KeyboardProcessResult.Disabled;
						else
						{
							ProcessResult processResult;

							using(documentController.Selection.SyncLock.AcquireWriter())
							{
								if(documentController.Selection.IsEmpty)
								{
									TextCoordinates textCursor = documentController.TextCursor.Coordinates;

									processResult = documentController.ProcessText(textCursor, textCursor,
										documentController.MakeValidForInsert(charCode.ToString()));
								}
								else
								{
									ISelection selection = documentController.Selection;

									processResult = documentController.ProcessText(selection.Start, selection.End,
										documentController.MakeValidForInsert(charCode.ToString()));
								}
							}

							if(processResult==ProcessResult.Disabled)
								result = KeyboardProcessResult.Disabled;
						}
					}
					break;
				default:
					//terminate the key chord
					return KeyboardProcessResult.Processed;
				}

				return result;
			}

			return KeyboardProcessResult.NoAction;
		}
		#endregion

		/// <summary>
		/// Records whether a Ctrl+K has been pressed and is waiting for its second key.
		/// </summary>
		private enum KeyChord
		{
			None,
			CtrlK
		}

		private readonly DocumentController documentController;
		private readonly ITextEditorConnection textEditorConnection;
		private bool keepTabs;
		private bool singleLine;
		/// <summary>
		/// Set only by the Ctrl+K branch of ProcessDown. It is cleared by every ProcessDown call
		/// that gets past the modifier-key check and by every ProcessChar call with a non-control
		/// character.
		/// </summary>
		private KeyChord keyChord;

		/// <summary>
		/// Tab, Return and folding support start enabled; keepTabs and singleLine start false.
		/// </summary>
		private bool acceptsTab = true;
		private bool acceptsReturn = true;
		private bool foldingEnabled = true;
	}
}
#endregion
