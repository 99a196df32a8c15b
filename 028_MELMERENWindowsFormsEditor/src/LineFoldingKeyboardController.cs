namespace MELMEREN.Windows.Forms.Editor
{
	using System;
	using System.Windows.Forms;
	
	using MELMEREN.TextDocument;
	using MELMEREN.TextDocument.Editor;
	using MELMEREN.SourceCode;
	
  /// <summary>
  /// A keyboard controller that allows moving the cursor through the parent-child-hierarchy 
	/// of indented lines.
  /// </summary>
	public class LineFoldingKeyboardController : DisposableObject, IKeyboardController
	{
		private readonly DocumentController documentController;
		private readonly ITextEditorConnection textEditorConnection;

		/// <see cref="LineFoldingKeyboardController(DocumentController, ITextEditorConnection)"/>
		public LineFoldingKeyboardController(DocumentController documentController)
			: this(documentController, null)
		{
		}

		/// <see cref="LineFoldingKeyboardController(DocumentController)"/>
		public LineFoldingKeyboardController(DocumentController documentController, ITextEditorConnection textEditorConnection)
		{
			if (documentController == null) throw new ArgumentNullException("documentController");

			this.documentController = documentController;
			this.textEditorConnection = textEditorConnection;
		}
		
		/// <see cref="IKeyboardController.IsAwaited(TextEditor,Keys)"/>
		public bool IsAwaited(TextEditor editor, Keys keyData)
		{
			switch (keyData)
			{
				case Keys.Left | Keys.Alt:
				case Keys.Up | Keys.Alt:
				case Keys.Down | Keys.Alt:
					return true;
				default:
					return false;
			}
		}

		/// <see cref="IKeyboardController.IsAwaited(TextEditor,char,Keys)"/>
		public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys)
		{
			return false;
		}

		#region IKeyboardController Members

		/// <see cref="IKeyboardController.ProcessDown(TextEditor,Keys,bool)"/>
		public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed)
		{
			if (!alreadyProcessed)
			{
				// Shift only switches on selection extension. Stripping it lets the same cases
				// match Alt+Shift+arrow.
				bool extend = ((keyData & Keys.Shift) != 0);
				keyData &= ~Keys.Shift;
				switch (keyData)
				{
					case Keys.Left | Keys.Alt:
					case Keys.Up | Keys.Alt:
					case Keys.Down | Keys.Alt:
						// Writer locks are taken in the order controller, document, lines, and are
						// held across both the search and the movement.
						using (documentController.SyncLock.AcquireWriter())
						{
							Document document = documentController.Document;
							if (document != null)
							{
								using (document.SyncLock.AcquireWriter())
								using (document.Text.Lines.SyncLock.AcquireWriter())
								{
									ITextLineCollection lines = document.Text.Lines;
									int tabStop = document.TabStop;

									// currentCursor.Character must be converted to character index *without* folded characters
									DocumentCoordinates cc = document.CoordinatesTranslator.ToFolded(documentController.TextCursor.Coordinates, true);
									TextCoordinates currentCursor = new TextCoordinates(cc.TextCoordinates.Line, cc.FoldedCoordinates.Character);

									// Clamp line index in case we are in the whitespace region behind line bounds.
									if (currentCursor.Line >= lines.Count) currentCursor.Line = lines.Count - 1;
									// An empty document clamps to -1 and nothing happens.
									if (currentCursor.Line >= 0)
									{
										// The finally closes the transaction on every path,
										// including the return after a move.
										documentController.BeginUndoTransaction();
										try
										{
											TextCoordinates cursorTo;
											bool found;
											int nonwhiteChar;
											switch (keyData)
											{
												case Keys.Up | Keys.Alt:
													found = FindUpperSibling(lines, currentCursor, tabStop, out currentCursor.Line, out nonwhiteChar);
													cursorTo = new TextCoordinates(currentCursor.Line, nonwhiteChar);
													break;

												case Keys.Down | Keys.Alt:
													found = FindLowerSibling(lines, currentCursor, tabStop, out currentCursor.Line, out nonwhiteChar);
													cursorTo = new TextCoordinates(currentCursor.Line, nonwhiteChar);
													break;

												case Keys.Left | Keys.Alt:
													int indentation, currentNonwhiteChar, parentIndentation;
													found = FindParent(lines, currentCursor.Line, tabStop, out indentation, out currentNonwhiteChar, out currentCursor.Line, out parentIndentation, out nonwhiteChar);
													if (found)
													{
														// Alt+Left acts only while the caret is within the
														// current line's leading whitespace. On "    foo",
														// caret 2 jumps and caret 6 yields NoAction.
														found = currentCursor.Character <= currentNonwhiteChar;
													}
													cursorTo = new TextCoordinates(currentCursor.Line, nonwhiteChar);
													break;

												default:
													// The outer switch admits only the three keys
													// handled above.
													throw new InvalidOperationException();
											}

											if (found)
											{
												// The order is move, then scroll, then select, so
												// SelectLine runs with the caret already on the
												// parent line.
												documentController.ProcessMovement(cursorTo, extend, true);

												// This is null when the one-argument constructor was
												// used.
												if (textEditorConnection != null)
												{
													textEditorConnection.ScrollToCaret();
												}

												// keyData has had Shift removed, so this also
												// matches with Shift held.
												if (keyData == (Keys.Left | Keys.Alt))
												{
													documentController.ProcessCommand(DocumentControllerCommand.SelectLine);
												}
												return KeyboardProcessResult.Processed;
											}
										}
										finally
										{
											documentController.EndUndoTransaction();
										}
									} // if
								} // using
							} // if
						}
						// No target was found, so the key is reported as NoAction.
						break;
				}
			}
			return KeyboardProcessResult.NoAction;
		}

		/// <see cref="IKeyboardController.ProcessUp(TextEditor,Keys,bool)"/>
		public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed)
		{
			return KeyboardProcessResult.NoAction;
		}

		/// <see cref="IKeyboardController.ProcessChar(TextEditor,char,Keys,bool)"/>
		public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
		{
			return KeyboardProcessResult.NoAction;
		}

		#endregion

		#region Find method overloads

		/// <summary>
		/// Attempts to find the current parent sibling.
		/// </summary>
		/// <param name="lines">A line collection instance.</param>
		/// <param name="fromLine">An initial index of searched-after line.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		/// <param name="currentIndentation">An indentation of current line.</param>
		/// <param name="currentNonwhiteChar">An index of first non-whitespace character on current line.</param>
		/// <param name="lineIndex">An index of found parent line.</param>
		/// <param name="lineIndentation">An indentation of found parent line.</param>
		/// <param name="lineNonwhiteChar">An index of first non-whitespace character on found parent line.</param>
		/// <returns>`true` if parent found.</returns>
		private bool FindParent(ITextLineCollection lines, int fromLine,  int documentTabStop, out int currentIndentation, out int currentNonwhiteChar, out int lineIndex, out int lineIndentation, out int lineNonwhiteChar)
		{
			// Get indentation, if line does not contain non-whitespace character get max-int.
			int checkIndentation = this.GetIndentation(lines[fromLine], documentTabStop, out currentNonwhiteChar);
			// With int.MaxValue, any earlier non-blank line qualifies as the parent of a blank
			// line.
			if (checkIndentation < 0 || currentNonwhiteChar < 0)
			{
				// treat all white lines as sibling of this line
				checkIndentation = currentNonwhiteChar = int.MaxValue;
			}

			currentIndentation = lineIndentation = checkIndentation;
			lineNonwhiteChar = currentNonwhiteChar;

			// Check indentation for every line in reversed order.
			while ((lineIndentation < 0 || lineIndentation >= checkIndentation) && fromLine-- > 0)
			{
				lineIndentation = this.GetIndentation(lines[fromLine], documentTabStop, out lineNonwhiteChar);
			}

			return (lineIndex = fromLine) >= 0;
		}


		/// <summary>
		/// Attempts to find the current parent sibling.
		/// </summary>
		/// <param name="lines">A line collection instance.</param>
		/// <param name="fromLine">An initial index of searched-after line.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		/// <param name="currentIndentation">An indentation of current line.</param>
		/// <param name="lineIndex">An index of found parent line.</param>
		/// <param name="lineIndentation">An indentation of found parent line.</param>
		/// <param name="lineNonwhiteChar">An index of first non-whitespace character on found parent line.</param>
		/// <returns>`true` if parent found.</returns>
		private bool FindParent(ITextLineCollection lines, int fromLine, int documentTabStop, out int currentIndentation, out int lineIndex, out int lineIndentation, out int lineNonwhiteChar)
		{
			// fromLine is reused as the out target, which discards the current line's first
			// non-whitespace index.
			return this.FindParent(lines, fromLine, documentTabStop, out currentIndentation, out fromLine, out lineIndex, out lineIndentation, out lineNonwhiteChar);
		}

		/// <summary>
		/// Attempts to find the current parent sibling.
		/// </summary>
		/// <param name="lines">A line collection instance.</param>
		/// <param name="from">An initial search position coordinates.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		/// <param name="currentIndentation">An indentation of current line.</param>
		/// <param name="currentNonwhiteChar">An index of first non-whitespace character on current line.</param>
		/// <param name="lineIndex">An index of found parent line.</param>
		/// <param name="lineIndentation">An indentation of found parent line.</param>
		/// <param name="lineNonwhiteChar">An index of first non-whitespace character on found parent line.</param>
		/// <returns>`true` if parent found.</returns>
		private bool FindParent(ITextLineCollection lines, TextCoordinates from, int documentTabStop, out int currentIndentation, out int currentNonwhiteChar, out int lineIndex, out int lineIndentation, out int lineNonwhiteChar)
		{
			bool found = this.FindParent(lines, from.Line, documentTabStop, out currentIndentation, out currentNonwhiteChar, out lineIndex, out lineIndentation, out lineNonwhiteChar);
			// Climbs further while the found parent starts right of the caret column. A caret at 2
			// under parents starting at 4 and 0 ends on the parent at 0.
			while(found && from.Character < lineNonwhiteChar)
			{
				found = this.FindParent(lines, lineIndex, documentTabStop, out lineIndentation, out lineIndex, out lineIndentation, out lineNonwhiteChar);
			}

			return found;
		}


		/// <summary>
		/// Attempts to find the upper sibling of the current line.
		/// </summary>
		/// <param name="lines">A line collection instance.</param>
		/// <param name="from">An initial search position coordinates.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		/// <param name="lineIndex">An index of line which found as sibling, otherwise parent index.</param>
		/// <param name="lineNonwhiteChar">An index of first non-whitespace character on found sibling.</param>
		/// <returns>`true` if sibling found.</returns>
		private bool FindUpperSibling(ITextLineCollection lines, TextCoordinates from, int documentTabStop, out int lineIndex, out int lineNonwhiteChar)
		{
			int indentTo, indentFrom, currentFrom, nonwhiteChar, parentLine; 
			if(!this.FindParent(lines, from, documentTabStop, out indentTo, out indentFrom, out parentLine, out currentFrom, out lineNonwhiteChar))
				parentLine = -1; 
			// indentFrom holds the current line's first non-whitespace index and currentFrom the
			// parent's indentation. On a blank line indentFrom is int.MaxValue, so the parent
			// itself is returned.
			lineIndex = parentLine;

			// Return current parent, if cursor is before the line's first non-whitespace character.
			if(from.Character < indentFrom)
				return parentLine >= 0;

			bool found = false;
			while(--from.Line > parentLine)
			{
				ITextLine line = lines[from.Line];
				int currentIndentation = this.GetIndentation(line, documentTabStop, out nonwhiteChar);
			 
				if(currentIndentation >= 0)
				{
					// If not found or line indent level is smaller, take this line.
					if(!found || currentIndentation < currentFrom)
					{
						lineIndex = from.Line;
						currentFrom = currentIndentation;
						lineNonwhiteChar = nonwhiteChar;
						found = true;
					}
				}
			}

			return found;
		}
		
		
		/// <summary>
		/// Attempts to find the lower sibling of the current line.
		/// </summary>
		/// <param name="lines">A line collection instance.</param>
		/// <param name="from">An initial search position coordinates.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		/// <param name="lineIndex">An index of line which found as sibling, otherwise parent index.</param>
		/// <param name="lineNonwhiteChar">An index of first non-whitespace character on found sibling.</param>
		/// <returns>`true` if sibling found.</returns>
		private bool FindLowerSibling(ITextLineCollection lines, TextCoordinates from, int documentTabStop, out int lineIndex, out int lineNonwhiteChar)
		{ 
			int indentTo, indentFrom, currentFrom, nonwhiteChar;
			// Here indentFrom is the current line's first non-whitespace index and currentFrom the
			// parent's indentation.
			bool found = this.FindParent(lines, from, documentTabStop, out indentTo, out indentFrom, out lineIndex, out currentFrom, out lineNonwhiteChar);
				   
			int nonwhiteCharFrom;
			// indentTo is measured over only the first from.Character characters, so the caret
			// column caps the deepest indentation accepted as a sibling.
			indentTo = IndentationUtilities.CalcIndentation(lines[from.Line], from.Character, documentTabStop, out nonwhiteCharFrom, out lineNonwhiteChar);

			// With the caret before the first non-whitespace character, the grandparent's
			// indentation becomes the boundary, widening the search by one level.
			if(from.Character < indentFrom && found)
				found = FindParent(lines, lineIndex, documentTabStop, out indentFrom, out lineIndex, out currentFrom, out lineNonwhiteChar);

			// With no parent, -1 lets no non-blank line end the scan, so it can run to the last
			// line.
			if(!found)
				currentFrom = -1;

			while(++from.Line < lines.Count)
			{	 
				ITextLine line = lines[from.Line];
				int currentIndentation = this.GetIndentation(line, documentTabStop, out nonwhiteChar);
				if(currentIndentation >= 0)
				{
					// A line at or above the boundary level closes the block. The first non-blank
					// line deeper than that but no deeper than indentTo is the sibling. Under "a"
					// with the caret on "    c", "      d" is skipped and "    e" is returned.
					if(currentIndentation <= currentFrom)
					{ 
						break; // It's a parent of our sibling. No sibling found.
					}
					else if(currentIndentation <= indentTo)
					{
						lineIndex = from.Line;
						lineNonwhiteChar = nonwhiteChar;
						return true;
					}
				}
			}

			return false;

		}
		#endregion

		#region Private methods

		private int GetIndentation(ITextLine line, int documentTabStop)
		{
			// documentTabStop doubles as the out target, which discards nonwhiteChar.
			return this.GetIndentation(line, documentTabStop, out documentTabStop);
		}

		private int GetIndentation(ITextLine line, int documentTabStop, out int nonwhiteChar)
		{
			// int.MaxValue lets the whole line be scanned.
			return this.GetIndentation(line, int.MaxValue, documentTabStop, out nonwhiteChar);
		}

		/// <summary>
		/// Calculates the indentation of the line.
		/// </summary>
		/// <param name="maxLength">A max length of scanned characters.</param>
		/// <param name="documentTabStop">the document's tabstop.</param>
		private int GetIndentation(ITextLine line, int maxLength, int documentTabStop, out int nonwhiteChar)
		{
			int indentation = IndentationUtilities.CalcIndentation(line, maxLength, documentTabStop, out nonwhiteChar, out documentTabStop);
			// A line whose nonwhiteChar reaches the second value CalcIndentation reports counts as
			// blank. The assignment inside the conditional then makes both the result and
			// nonwhiteChar -1, which callers test with "< 0".
			return nonwhiteChar >= documentTabStop ? nonwhiteChar = -1 : indentation;
		}

		#endregion
	}

}
