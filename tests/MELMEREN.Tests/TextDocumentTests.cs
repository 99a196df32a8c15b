using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using MELMEREN.Windows.Forms.Editor;
using Xunit;

namespace MELMEREN.Tests
{
	// The text engine driven the way the editor drives it: a Document edited through its
	// DocumentController, with the undo buffer and folds following the edits.
	public class TextDocumentTests
	{
		static TextCoordinates At(int line, int character)
		{
			return new TextCoordinates(line, character);
		}

		static DocumentController Open(string text)
		{
			Document document = new Document();
			document.Load(text);
			DocumentController controller = new DocumentController(new DefaultTextCaret(), null);
			controller.Document = document;
			return controller;
		}

		static string[] Lines(Document document)
		{
			ITextLineCollection lines = document.Text.Lines;
			string[] result = new string[lines.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = lines[i].Contents;
			}
			return result;
		}

		[Fact]
		public void InsertAndDeleteAcrossLines()
		{
			DocumentController controller = Open("abc\ndef\nghi");
			Document document = controller.Document;

			Assert.Equal(ProcessResult.Success, controller.ProcessText(At(0, 1), At(0, 1), "X\nY"));
			Assert.Equal(new[] { "aX", "Ybc", "def", "ghi" }, Lines(document));
			// The caret follows the inserted text.
			Assert.Equal(At(1, 1), controller.TextCursor.Coordinates);

			// From the middle of the second line to the middle of the last one.
			Assert.Equal(ProcessResult.Success, controller.ProcessText(At(1, 1), At(3, 1), ""));
			Assert.Equal(new[] { "aX", "Yhi" }, Lines(document));
			Assert.Equal("aX", document.Text.Substring(At(0, 0), At(1, 0)).TrimEnd('\r', '\n'));
		}

		[Fact]
		public void UndoOfAReplaceRestoresTheTextAndRedoRepeatsIt()
		{
			DocumentController controller = Open("int x = 1;\nx++;");
			Document document = controller.Document;

			controller.ProcessText(At(0, 4), At(0, 5), "count");
			Assert.Equal(new[] { "int count = 1;", "x++;" }, Lines(document));
			Assert.True(controller.UndoRedoBuffer.CanUndo);

			controller.UndoRedoBuffer.Undo(controller);
			Assert.Equal(new[] { "int x = 1;", "x++;" }, Lines(document));
			Assert.False(controller.UndoRedoBuffer.CanUndo);
			Assert.True(controller.UndoRedoBuffer.CanRedo);

			controller.UndoRedoBuffer.Redo(controller);
			Assert.Equal(new[] { "int count = 1;", "x++;" }, Lines(document));
		}

		[Fact]
		public void AFoldFollowsAnEditBeforeItAndHidesItsLines()
		{
			DocumentController controller = Open("a\n{\n  b\n  c\n}\nd");
			Document document = controller.Document;
			controller.ProcessText(At(0, 0), At(0, 0), "first\n");

			// Fold the block, which now starts on line 2.
			controller.Selection.Select(At(2, 1), At(5, 1));
			Assert.Equal(ProcessResult.Success, controller.ProcessCommand(DocumentControllerCommand.FoldSelection));
			IMarkerSet folds = document.FoldingManager.Folds;
			Assert.Equal(1, folds.Count);
			// Lines 3 to 5 are hidden inside the fold.
			Assert.Equal(7 - 3, document.FoldingManager.FoldedLineCount);

			// An edit before the fold moves it down with the text.
			controller.Selection.Deselect();
			controller.ProcessText(At(0, 0), At(0, 0), "zero\n");
			Assert.Equal(At(3, 1), folds[0].Start);
			Assert.Equal(At(6, 1), folds[0].End);
			Assert.Equal(8 - 3, document.FoldingManager.FoldedLineCount);
		}

		// The document read through a TextReader, whole, by characters or a line after a block
		// read, gives its text as it is: no line is skipped and no break follows the last line.
		[Fact]
		public void TheDocumentReaderGivesTheTextAsItIs()
		{
			Document document = new Document();
			document.Load("ab\ncd");
			Assert.Equal("ab\ncd", new DocumentTextReader(document.Text, "\n").ReadToEnd());

			DocumentTextReader reader = new DocumentTextReader(document.Text, "\n");
			StringBuilder read = new StringBuilder();
			for (int c; (c = reader.Read()) >= 0; )
				read.Append((char)c);
			Assert.Equal("ab\ncd", read.ToString());

			reader = new DocumentTextReader(document.Text, "\n");
			Assert.Equal(2, reader.Read(new char[2], 0, 2));
			Assert.Equal("", reader.ReadLine());
			Assert.Equal("cd", reader.ReadLine());
		}

		// The editor control with its keys reachable from the test.
		class KeyedEditor : TextEditor
		{
			public void Down(Keys keyData)
			{
				OnKeyDown(new KeyEventArgs(keyData));
			}

			public void Type(string text)
			{
				foreach (char c in text)
					OnKeyPress(new KeyPressEventArgs(c));
			}

			public void PaintTo(Bitmap bitmap)
			{
				using (Graphics graphics = Graphics.FromImage(bitmap))
					OnPaint(new PaintEventArgs(graphics, new Rectangle(0, 0, bitmap.Width, bitmap.Height)));
			}
		}

		[Fact]
		public void TheEditorTypesMovesUndoesAndDrawsTheText()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.Size = new Size(300, 200);
				form.Controls.Add(editor);
				editor.Document.Load("class A\n{\n}");

				editor.Controller.ProcessMovement(At(1, 1), false, false);
				editor.Down(Keys.Return);
				editor.Type("int x;");
				Assert.Equal(new[] { "class A", "{", "int x;", "}" }, Lines(editor.Document));

				// Shift+Home selects back to the line start, typing replaces the selection.
				editor.Down(Keys.Shift | Keys.Home);
				editor.Type("y");
				Assert.Equal("y", editor.Document.Text.Lines[2].Contents);

				editor.Down(Keys.Control | Keys.Z);
				Assert.Equal("int x;", editor.Document.Text.Lines[2].Contents);

				// The first line is drawn in the text colour on the window background, and the
				// undo restored the selection over the whole third line.
				using (Bitmap bitmap = new Bitmap(300, 200))
				{
					editor.PaintTo(bitmap);
					int lineHeight = (int)editor.LineHeight;
					bool ink = false;
					for (int x = 0; x < 100 && !ink; x++)
						for (int y = 0; y < lineHeight && !ink; y++)
							ink = bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
					Assert.True(ink);
					int selected = 0;
					for (int x = 0; x < 100; x++)
						if (bitmap.GetPixel(x, 2 * lineHeight + 1).ToArgb() == SystemColors.Highlight.ToArgb())
							selected++;
					Assert.InRange(selected, 30, 80);
				}
			}
		}

		// After an edit, the editor shows a longer document: each line is coloured from its own
		// words, not from those of another line.
		[Fact]
		public void EachLineKeepsItsOwnHighlightingWhenTheEditorShowsALongerDocument()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.HighlightingDecorator = new DefaultHighlightingDecorator(new CSharpHighlightingProvider());
				editor.Document.Load("a\nb\nc");
				editor.Controller.ProcessMovement(At(0, 1), false, false);
				editor.Down(Keys.Return);
				Document longer = new Document();
				longer.Load("a\nb\ncc\nd\neeee\nf");
				editor.Document = longer;

				IHighlightedLineCollection lines = editor.HighlightingDecorator.Lines;
				for (int i = 0; i < 6; i++)
				{
					IHighlightedWord last = lines[i][lines[i].Count - 1];
					Assert.Equal(longer.Text.Lines[i].Length, last.Index + last.Length);
				}
			}
		}

		// The find window's operator finds the next match after the caret and replaces whole
		// words in the matching case only.
		[Fact]
		public void FindSelectsTheNextMatchAndReplaceAllTakesWholeWordsOfTheCase()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (FindWindow window = new FindWindow())
			{
				editor.Size = new Size(300, 200);
				form.Controls.Add(editor);
				editor.Document.Load("int count;\ncount = count + 1;\nCount = recount;");
				window.FindOperator = DefaultFindController.DefaultFindOperator;
				window.Editor = editor;
				window.FindWhat = "count";
				window.ReplaceWith = "n";
				window.MatchCase = true;
				window.MatchWholeWord = true;
				window.SearchUp = false;
				window.Method = FindMethod.Exact;

				editor.Controller.ProcessMovement(At(0, 0), false, false);
				DefaultFindController.DefaultFindOperator.FindNext(window, editor);
				Assert.Equal(At(0, 4), editor.Controller.Selection.Start);
				Assert.Equal(At(0, 9), editor.Controller.Selection.End);

				DefaultFindController.DefaultFindOperator.ReplaceAll(window, editor);
				Assert.Equal(new[] { "int n;", "n = n + 1;", "Count = recount;" }, Lines(editor.Document));
			}
		}

		// Ctrl+F after the find window's Close button shows it again: closing leaves the window
		// its owner, since Mono no more shows a form whose owner was cleared.
		[Fact]
		public void TheFindWindowComesBackAfterItsCloseButton()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (FindWindow window = new FindWindow())
			{
				form.Controls.Add(editor);
				form.Show();
				window.FindOperator = DefaultFindController.DefaultFindOperator;
				DefaultFindController find = new DefaultFindController(editor, window);
				find.Find();
				Assert.True(window.Visible);
				((Button)window.CancelButton).PerformClick();
				Assert.False(window.Visible);
				Assert.Null(window.Editor);
				Assert.Same(form, window.Owner);
				find.Find();
				Assert.True(window.Visible);
				Assert.Same(editor, window.Editor);
			}
		}

		[Fact]
		public void ClipboardKeysOfTheEditorStayADemoLimitation()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.Document.Load("abc");
				int limitations = 0;
				editor.Controller.DemoLimitationOccurred += (sender, e) => limitations++;
				editor.Controller.Selection.Select(At(0, 0), At(0, 3));

				editor.Down(Keys.Control | Keys.X);
				editor.Down(Keys.Control | Keys.V);
				Assert.Equal(2, limitations);
				Assert.Equal(new[] { "abc" }, Lines(editor.Document));
			}
		}

		[Fact]
		public void TheFoldingGutterFoldsTheBlockOfTheClickedLineAfterAnEdit()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.Controller.FoldingStrategy = LineFoldingStrategy.Default;
				FoldingGutterBar bar = new FoldingGutterBar(false);
				editor.GutterBars.Insert(0, bar);
				editor.Document.Load("class A\n{\n\tvoid M()\n\t{\n\t}\n}");
				editor.Controller.ProcessMovement(At(0, 0), false, false);
				editor.Type("// top");
				editor.Down(Keys.Return);
				Assert.Equal("// top", editor.Document.Text.Lines[0].Contents);

				// The indented block under "{" now follows line 2; folding it hides lines 3 to 5.
				bar.ProcessMouseClick(new GutterBarMouseEventArgs(MouseButtons.Left, 1, 2, 0, 0, 2));
				IMarkerSet folds = editor.Document.FoldingManager.Folds;
				Assert.Equal(1, folds.Count);
				Assert.Equal(2, folds[0].Start.Line);
				Assert.Equal(7 - 3, editor.Document.FoldingManager.FoldedLineCount);

				bar.ProcessMouseClick(new GutterBarMouseEventArgs(MouseButtons.Left, 1, 2, 0, 0, 2));
				Assert.Equal(0, folds.Count);
			}
		}

		// Swallows the character 'x' before the editor's own typing sees it.
		class SwallowX : IKeyboardController
		{
			public bool IsAwaited(TextEditor editor, Keys keyData) { return false; }
			public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys) { return charCode == 'x'; }
			public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed) { return KeyboardProcessResult.NoAction; }
			public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed) { return KeyboardProcessResult.NoAction; }
			public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed) { return charCode == 'x' ? KeyboardProcessResult.Dump : KeyboardProcessResult.NoAction; }
			public void Dispose() {}
		}

		[Fact]
		public void AnAddedKeyboardControllerIsAskedBeforeTheEditorsOwnTyping()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.AddKeyboardController(new SwallowX(), 10);
				editor.Type("axb");
				Assert.Equal(new[] { "ab" }, Lines(editor.Document));
			}
		}

		// Records the document's line each time it is asked about a typed character.
		class Follower : IKeyboardController
		{
			public readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();
			public bool IsAwaited(TextEditor editor, Keys keyData) { return false; }
			public bool IsAwaited(TextEditor editor, char charCode, Keys modifierKeys) { return false; }
			public KeyboardProcessResult ProcessDown(TextEditor editor, Keys keyData, bool alreadyProcessed) { return KeyboardProcessResult.NoAction; }
			public KeyboardProcessResult ProcessUp(TextEditor editor, Keys keyData, bool alreadyProcessed) { return KeyboardProcessResult.NoAction; }
			public KeyboardProcessResult ProcessChar(TextEditor editor, char charCode, Keys modifierKeys, bool alreadyProcessed)
			{
				Seen.Add(editor.Document.Text.Lines[0].Contents + (alreadyProcessed ? "" : "?"));
				return KeyboardProcessResult.NoAction;
			}
			public void Dispose() {}
		}

		// A controller below the editor's typing (as the member list) is asked about every
		// character, also one it does not claim, after the editor typed it.
		[Fact]
		public void AControllerBelowTheEditorsTypingSeesEachTypedCharacter()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				Follower follower = new Follower();
				editor.AddKeyboardController(follower, -9);
				editor.Type("ab");
				Assert.Equal(new[] { "a", "ab" }, follower.Seen);
			}
		}

		class ListItem : IListWindowItem
		{
			readonly string text;
			public ListItem(string text) { this.text = text; }
			public string Text { get { return text; } }
			public string Description { get { return text; } }
			public void Measure(ListWindow window, MELMEREN.Windows.Forms.ListBoxMeasureItemEventArgs e) { e.ItemHeight = window.Font.Height + 2; }
			public void Draw(ListWindow window, MELMEREN.Windows.Forms.ListBoxDrawItemEventArgs e) { e.Graphics.DrawString(text, window.Font, Brushes.Black, e.Bounds.Location); }
		}

		[Fact]
		public void TheMemberListCompletesTheEditedWordWithTheChosenItem()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (ListWindow list = new ListWindow())
			{
				editor.Dock = DockStyle.Fill;
				form.Controls.Add(editor);
				form.Show();
				editor.Document.Load("x.Fo");
				editor.Controller.ProcessMovement(At(0, 4), false, false);
				list.Editor = editor;
				editor.AddKeyboardController(list.KeyboardController, 10);
				list.Items.Add(new ListItem("Bar"));
				list.Items.Add(new ListItem("Foo"));
				list.AnchorCoordinates = At(0, 2);
				list.SelectedIndex = 0;
				list.Show();

				// Down moves in the list, not the caret; Return replaces "Fo" with the item.
				editor.Down(Keys.Down);
				Assert.Equal(1, list.SelectedIndex);
				Assert.Equal(At(0, 4), editor.Controller.TextCursor.Coordinates);
				editor.Down(Keys.Return);
				Assert.False(list.Visible);
				Assert.Equal(new[] { "x.Foo" }, Lines(editor.Document));
			}
		}

		[Fact]
		public void TheMemberListLeavesTheFocusInTheEditorWhenItIsShown()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (ListWindow list = new ListWindow())
			{
				form.Controls.Add(editor);
				form.Show();
				editor.Focus();
				Assert.True(editor.Focused);
				list.Editor = editor;
				list.Items.Add(new ListItem("Foo"));
				list.Show();
				Assert.True(list.Visible);
				Assert.True(editor.Focused);
			}
		}

		class Overload : IParameterListWindowItem
		{
			public void AppendText(StringBuilder output, int parameterIndex) { output.Append("M(int a, int b)"); }
			public void AppendDocumentationText(StringBuilder output, int parameterIndex) {}
		}

		class CallTip : ParameterListWindow
		{
			public int Escaped;
			protected override void OnVisibilityRegionEscaped(TextPointCoordinatesEventArgs e) { Escaped++; }
		}

		[Fact]
		public void TheParameterTipFollowsTypingInTheCallAndClosesOutsideIt()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (CallTip tip = new CallTip())
			{
				form.Controls.Add(editor);
				form.Show();
				editor.Document.Load("M(1, 2);");
				tip.Editor = editor;
				tip.Items.Add(new Overload());
				tip.VisibilityRegionSet(At(0, 2), At(0, 6));
				tip.ParameterRegionSet(At(0, 2), At(0, 3));
				editor.Controller.ProcessMovement(At(0, 6), false, false);
				tip.Show();

				// Typing at the end of the call widens it; leaving it closes the tip.
				editor.Type("0");
				editor.Controller.ProcessMovement(At(0, 7), false, false);
				Assert.True(tip.Visible);
				editor.Controller.ProcessMovement(At(0, 9), false, false);
				Assert.False(tip.Visible);
				Assert.Equal(1, tip.Escaped);
			}
		}

		[Fact]
		public void TheEditorCommandsFollowTheUndoBufferAndKeepTheClipboardLimited()
		{
			using (KeyedEditor editor = new KeyedEditor())
			{
				editor.Document.Load("abc");
				Assert.False(editor.UIPredicates["Edit.UndoAvailable"].Value);
				editor.Type("x");
				Assert.True(editor.UIPredicates["Edit.UndoAvailable"].Value);
				editor.UIActions["Edit.Undo"].Execute();
				Assert.Equal(new[] { "abc" }, Lines(editor.Document));

				int limitations = 0;
				editor.Controller.DemoLimitationOccurred += (sender, e) => limitations++;
				editor.Controller.Selection.Select(At(0, 0), At(0, 2));
				editor.UIActions["Edit.Copy"].Execute();
				Assert.Equal(1, limitations);

				editor.ReadOnly = true;
				Assert.False(editor.UIPredicates["Controller.NotReadOnly"].Value);
			}
		}

		[Fact]
		public void AClearedMemberListScrollsOnlyOverItsNewItems()
		{
			using (ListWindow list = new ListWindow())
			{
				list.Items.Add(new ListItem("Bar"));
				list.Items.Add(new ListItem("Foo"));
				list.Show();
				MELMEREN.Windows.Forms.ListBox box = (MELMEREN.Windows.Forms.ListBox)list.Controls[0];
				Size twoItems = box.AutoScrollMaximum;

				// The list is cleared and filled again for each completion.
				for (int i = 0; i < 20; i++)
					list.Items.Add(new ListItem("Item" + i));
				list.Items.Clear();
				list.Items.Add(new ListItem("Bar"));
				list.Items.Add(new ListItem("Foo"));
				Assert.Equal(twoItems.Height, box.AutoScrollMaximum.Height);
			}
		}

		static void ReplaceAll(FindWindow window, KeyedEditor editor, string text, FindMethod method, string findWhat, string replaceWith, bool searchUp)
		{
			editor.Document.Load(text);
			window.Method = method;
			window.FindWhat = findWhat;
			window.ReplaceWith = replaceWith;
			window.SearchUp = searchUp;
			editor.Controller.ProcessMovement(At(0, searchUp ? text.Length : 0), false, false);
			DefaultFindController.DefaultFindOperator.ReplaceAll(window, editor);
		}

		// Replace All goes once over the text: an empty match moves on a character, and searching
		// up from the end goes on before the text just put in, even where it holds the pattern.
		// An empty bracket pair is searched for as it stands.
		[Fact]
		public void ReplaceAllEndsAfterEveryMatchAndTakesEmptyBracketsAsTheyStand()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (FindWindow window = new FindWindow())
			{
				form.Controls.Add(editor);
				window.FindOperator = DefaultFindController.DefaultFindOperator;
				window.Editor = editor;
				window.MatchCase = true;

				ReplaceAll(window, editor, "abc", FindMethod.RegularExpressions, "b*", "-", false);
				Assert.Equal(new[] { "-a--c-" }, Lines(editor.Document));
				ReplaceAll(window, editor, "a x a", FindMethod.Exact, "a", "aa", true);
				Assert.Equal(new[] { "aa x aa" }, Lines(editor.Document));

				ReplaceAll(window, editor, "x[]y [!]", FindMethod.RegularExpressions, "[]", "r", false);
				Assert.Equal(new[] { "xry [!]" }, Lines(editor.Document));
				ReplaceAll(window, editor, "x[]y [!]", FindMethod.Wildcards, "[!]", "w", false);
				Assert.Equal(new[] { "x[]y w" }, Lines(editor.Document));
			}
		}

		// A method chosen before the find window first opens stays chosen.
		[Fact]
		public void AMethodChosenBeforeTheFindWindowOpensStaysChosen()
		{
			using (Form form = new Form())
			using (KeyedEditor editor = new KeyedEditor())
			using (FindWindow window = new FindWindow())
			{
				form.Controls.Add(editor);
				form.Show();
				window.Method = FindMethod.Wildcards;
				window.Editor = editor;
				Assert.True(window.Visible);
				Assert.Equal(FindMethod.Wildcards, window.Method);
			}
		}
	}
}
