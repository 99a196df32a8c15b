/*
 * Single-line inline text editor for glyph text, with C# highlighting and code completion.
 * Assigning EditingTextGlyph also derives the inline command, which in turn swaps in a
 * code-completion connection or clears it. Key and character input reaches the glyph through the
 * nested keyboard controller, and every document text change notifies the glyph and sets the
 * Modified flag. The private connection class redirects completion for inline code: typed keywords
 * complete in type context, and a prefix statement's type is found by parsing the icon code that
 * precedes the command.
 */
using System;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Windows.Forms.Editor;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Windows.Forms;
using MELMEREN.CSharpParser;
using MELMEREN.CSharpParser.TextEditor;
using MELMEREN.TextDocument;
using MELMEREN.CodeCompletion.TextEditor;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class TextEditorInline : TextEditorBase
	{
		/// <summary>
		/// Claims every key and character (both IsAwaited overloads return true) and forwards each
		/// one not already processed to the editing glyph. It assumes the editor is a
		/// TextEditorInline, so any other editor type fails the cast.
		/// </summary>
		public class MyKeyboardController : DisposableObject, IKeyboardController
		{
			#region IKeyboardController Members
			public KeyboardProcessResult ProcessChar (MELMEREN.Windows.Forms.Editor.TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
			{
				if (!alreadyProcessed && ((TextEditorInline)editor).EditingTextGlyph != null)
				{
					((TextEditorInline)editor).EditingTextGlyph.EditKeyPress(
                        new System.Windows.Forms.KeyPressEventArgs(charCode));
				}
				
				// Each handler returns Dump whether or not the glyph was called.
				return KeyboardProcessResult.Dump;
			}
			
			public KeyboardProcessResult ProcessUp (MELMEREN.Windows.Forms.Editor.TextEditor editor, System.Windows.Forms.Keys keyData, bool alreadyProcessed)
			{
				if (!alreadyProcessed && ((TextEditorInline)editor).EditingTextGlyph != null)
				{
					((TextEditorInline)editor).EditingTextGlyph.EditKeyUp(
                        new KeyEventArgs(keyData));
				}
				
				return KeyboardProcessResult.Dump;
			}
			
			public KeyboardProcessResult ProcessDown (MELMEREN.Windows.Forms.Editor.TextEditor editor, System.Windows.Forms.Keys keyData, bool alreadyProcessed)
			{
				if (!alreadyProcessed && ((TextEditorInline)editor).EditingTextGlyph != null)
				{
					((TextEditorInline)editor).EditingTextGlyph.EditKeyDown(
                        new KeyEventArgs(keyData));
				}
				
				return KeyboardProcessResult.Dump;
			}
			
			public bool IsAwaited (MELMEREN.Windows.Forms.Editor.TextEditor editor, char charCode, Keys modifierKeys)
			{
				return true;
			}
			
			public bool IsAwaited (MELMEREN.Windows.Forms.Editor.TextEditor editor, Keys keyData)
			{
				return true;
			}
			#endregion
		}

		private ITextEditableGlyph editingTextGlyph;
		private bool modified;

		public TextEditorInline ()
		{
			this.SingleLine = true;
			this.Document = new Document (new SinglelineText ());
			this.HighlightingDecorator = new DefaultHighlightingDecorator(new CSharpHighlightingProvider());

			// Hooked on the document's text, so programmatic and typed changes alike raise
			// text_Changed.
			Document.Text.Changed += new MELMEREN.TextDocument.TextReplaceEventHandler (text_Changed);

			this.Controller.LineDelimiterService = EnvironmentLineDelimiterService.Instance;

			this.AddKeyboardController(new MyKeyboardController(), 5);
		}

		public bool Modified {
			get { return modified; }
			set { modified = value; }
		}

		public ITextEditableGlyph EditingTextGlyph {
			get { return this.editingTextGlyph; }
			set {
				this.editingTextGlyph = value;
				// A null glyph, or one whose IconCommand is not an InlineCodeCommand, clears the
				// inline command and with it the completion connection.
				InlineCodeCommand = value != null ? value.IconCommand as InlineCodeCommand : null;
			}
		}

		private InlineCodeCommand inlineCommand;

		public MELMEREN.Baltie4.IconCode.InlineCodeCommand InlineCodeCommand
		{
			get { return inlineCommand; }
			set {
				inlineCommand = value;

                CCConnectionProvider = inlineCommand != null ? new PrivateCCConnection(inlineCommand) : null;
			}
		}

		private class PrivateCCConnection : TextEditorCSharpCCConnectionUpdater, ICCConnectionProvider
		{
            private readonly InlineCodeCommand inlineCommand;

            /// <summary>
            /// Runs inside the base constructor call, so a null command raises
            /// ArgumentNullException before .Updater is read.
            /// </summary>
            private static InlineCodeCommand CheckCommandExists(InlineCodeCommand inlineCommand)
            {
                if (inlineCommand == null)
                    throw new ArgumentNullException("inlineCommand");

                return inlineCommand;
            }

			public PrivateCCConnection (InlineCodeCommand inlineCommand) : base(CheckCommandExists(inlineCommand).Updater)
			{
                this.inlineCommand = inlineCommand;
			}

			protected override MELMEREN.CodeCompletion.TypeExpression CurrentPrefixTypeExpression {
				get {
					// Typed keywords get no prefix type. Otherwise the command's index in its icon
					// list drives the search, and a missing icon code or an index of -1 falls back
					// to the base result.
					if (inlineCommand is TypedKeywordCommand)
						return null;
					
					IconCode.IconCode iconCode = inlineCommand.IconCode;
					if (iconCode != null)
					{
						int iconPosition = iconCode.Icons.IndexOf(inlineCommand);
	                    if (iconPosition >= 0)
	                    {
		                    // The tokenizer uses the first command's current template, or null
		                    // when the list has no first command; FindInStatements fills the
		                    // preceding text bounds used below.
		                    IconCodeActivePointFinder activePtFinder = new IconCodeActivePointFinder(iconPosition, new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, iconCode.Icons, iconCode.Icons.FirstCommand != null ? iconCode.Icons.FirstCommand.CurrentTemplate : null));
		                    activePtFinder.FindInStatements();
		                    if(iconCode.GetActivePoint(iconPosition, iconCode.Icons.FirstCommand != null ? iconCode.Icons.FirstCommand.CurrentTemplate : null) == ActivePoint.PrefixStatement)
		                    {
		                        IconCodeParser testParser = new IconCodeParser();
		                        // Only the tokens between PrecedingTextStart and PrecedingTextEnd
		                        // are parsed, so a start of 10 and an end of 18 give a length of
		                        // 8. The run's result type is returned as is, even when it is
		                        // null.
		                        IconCodeTypeExpressionRun run = new IconCodeTypeExpressionRun(
							                                     iconCode,
							                                     testParser,
							                                     !(iconCode.Parent is IMethod),
							                                     new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, iconCode.Icons, iconCode.Icons.FirstCommand != null ? iconCode.Icons.FirstCommand.CurrentTemplate : null, activePtFinder.PrecedingTextStart, activePtFinder.PrecedingTextEnd - activePtFinder.PrecedingTextStart),
							                                     false,
							                                     IconCodeParserBase.DefaultInitConf);
		                        run.Start();
		
		                        return run.ResultTypeExpression;
		                    }
	                    }
					}
					return base.CurrentPrefixTypeExpression;
				}
			}

			protected override bool FindActivePoint (CSharpActivePointFinder activePtFinder)
			{
				// Typed keywords are completed in type context, and the base search is skipped.
				if (inlineCommand is TypedKeywordCommand)
				{
					activePtFinder.FindInType();
					return true;
				}

				return base.FindActivePoint (activePtFinder);
			}
		}

		private void text_Changed (object sender, TextReplaceEventArgs e)
		{
            if (EditingTextGlyph != null)
			    EditingTextGlyph.EditTextChanged();
			// Set on every change; within this class, only the Modified setter clears it.
			this.modified = true;
		}
	}
}
