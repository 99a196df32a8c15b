using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.Baltie2D;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Services.Implementations;
using MELMEREN.ModelEditor;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.XSpace;
using MELMEREN.XUtility;
using Xunit;
using Timer = System.Windows.Forms.Timer;

namespace MELMEREN.Tests
{
	// Editing an icon program in the IDE: the Edit menu runs the icon editor's operations, and
	// the faults of Delete, "Method call", undo of text edits, drags, context menus, the find
	// dialog and the model and tile choosers behind literal icons stay mended; a Conjure program
	// shows its Baltie and ends after its last icon.
	public class IconEditingTests
	{
		private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202, WM_RBUTTONUP = 0x205, WM_KEYDOWN = 0x100;
		private static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

		// Counts the demo notices the IDE would show in a message box.
		private sealed class Notices : AbstractXService, IDemoUnavailableFunctionNotifierService, IDisposable
		{
			private readonly IXService shown = (IXService)XServiceManager.Services[typeof(IDemoUnavailableFunctionNotifierService)];
			public int Count;

			public Notices()
			{
				XServiceManager.Services.RemoveService(shown);
				XServiceManager.Services.AddService(this);
			}

			public void ReportUnavailableFunction() { Count++; }
			public void ReportUnavailableFunction(string message) { Count++; }

			void IDisposable.Dispose()
			{
				XServiceManager.Services.RemoveService(this);
				XServiceManager.Services.AddService(shown);
			}
		}

		// The IDE's main window with a new project of the template open in the icon editor.
		private sealed class Ide : IDisposable
		{
			public readonly StandardWorkspace Main = Program.CreateMainWindow();
			public readonly BaltieEditorControl Editor;
			private bool parsed;

			public Ide(string template)
			{
				Main.Show();
				((AbstractProjectServiceAdapter)XServiceManager.Services[typeof(IProjectService)]).CreateNewProject(template);
				IDocument document = ((IDEBackground)XServiceManager.Services[typeof(IIDEBackground)]).Documents.Cast<IDocument>().Single();
				Editor = ((BaltieEditorDocumentEditor)document.Editors.Cast<object>().Single()).BaltieEditorControl;
				Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
				((IconCode)ProjectItemUtility.GetIconCodeClass(project).Members.Cast<object>().OfType<IconMethod>().Single().Code.Value).Updater.Updated += delegate { parsed = true; };
				Application.DoEvents();
			}

			/// <summary>
			/// Opens the icon's overload chooser, as its double-click does, once the editor's
			/// background parse has taken in the last change (before it the chooser finds no overloads).
			/// </summary>
			public DynamicHelpEditorControl Chooser(IconCommand command)
			{
				for (DateTime end = DateTime.Now.AddSeconds(60); !parsed && DateTime.Now < end; System.Threading.Thread.Sleep(20))
					Application.DoEvents();
				parsed = false;
				Editor.CommandToGlyph(command).BeginEdit();
				return Application.OpenForms.OfType<DynamicHelpEditor>().Single(f => f.Visible).Controls.OfType<DynamicHelpEditorControl>().Single();
			}

			public void Execute(string command)
			{
				((IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)]).UICommands[command].Execute();
			}

			/// <summary>
			/// Brings the glyphs into the method body's empty row, as the palette brings them.
			/// </summary>
			public void Insert(params IconCommand[] commands)
			{
				parsed = false;
				Cursor.Position = new Point(Main.Right + 50, Main.Bottom + 50);
				Editor.SimpleDragDropController.DoDragDrop(Array.ConvertAll(commands, c => GlyphFactory.CreateInstance(c)));
				Release(Editor, Editor, WM_LBUTTONUP, Cell(Editor, 0, 1));
			}

			/// <summary>
			/// A copy of the palette's icon of the type, as the palette hands it out.
			/// </summary>
			public IconCommand Palette<T>() where T : IconCommand
			{
				TabControl pages = Main.DocumentTabs.SelectedTab.Controls.OfType<TabControl>().Single();
				return pages.TabPages.Cast<TabPage>().SelectMany(p => ((GlyphTableControl)p.Controls[0]).Commands).First(c => c is T).Clone();
			}

			public void Dispose()
			{
				AbstractProjectServiceAdapter projects = (AbstractProjectServiceAdapter)XServiceManager.Services[typeof(IProjectService)];
				projects.IsProjectDirty = false; // no question about the changes
				projects.CloseProject();
				Main.Dispose();
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
			}
		}

		// The icon editor alone in a window, showing the commands.
		private sealed class Host : IDisposable
		{
			public readonly Form Form = new Form();
			public readonly BaltieEditorControl Editor = new BaltieEditorControl();
			public readonly IconCode Code = new IconCode(null);

			public Host(params IconCommand[] commands)
			{
				foreach (IconCommand command in commands)
					Code.Icons.Add(command);
				Form.StartPosition = FormStartPosition.Manual;
				Form.Bounds = new Rectangle(100, 100, 640, 480);
				Editor.Dock = DockStyle.Fill;
				Form.Controls.Add(Editor);
				Form.Show();
				Application.DoEvents();
				Editor.CommandManager = new CommandManager();
				Editor.LoadCode(IconCodeGlyphCodeProvider.CreateProvider(Code, false));
			}

			public void Dispose()
			{
				Form.Dispose();
			}
		}

		/// <summary>
		/// Presses the button on the glyph: the editor takes it up for a drag.
		/// </summary>
		private static void Press(Glyph glyph, MouseButtons button)
		{
			BaltieEditorControl editor = glyph.Editor;
			Point at = editor.LogicalToViewport(new Point(glyph.Bounds.X + 5, glyph.Bounds.Y + editor.EditorGridHeight / 2));
			Cursor.Position = editor.PointToScreen(at);
			typeof(Control).GetMethod("OnMouseDown", Private).Invoke(editor, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
		}

		/// <summary>
		/// Moves the mouse to the client point of the target and sends the message there (a button
		/// let go), both through the drag engine of the editor that started the drag.
		/// </summary>
		private static void Release(BaltieEditorControl source, Control target, int message, Point client)
		{
			Cursor.Position = target.PointToScreen(client);
			IntPtr lParam = (IntPtr)((client.Y << 16) | client.X);
			foreach (int msg in new[] { WM_MOUSEMOVE, message })
			{
				Message m = Message.Create(target.Handle, msg, IntPtr.Zero, lParam);
				((IMessageFilter)source.DragDropEngine).PreFilterMessage(ref m);
			}
		}

		/// <summary>
		/// The client point of the grid cell (column, row) of the editor.
		/// </summary>
		private static Point Cell(BaltieEditorControl editor, int column, int row)
		{
			return new Point(editor.AutoScrollMargin.Width + column * editor.EditorGridWidth + 5, row * editor.EditorGridHeight + editor.EditorGridHeight / 2);
		}

		// The Edit menu of the IDE acts on the open icon program: select all and deselect, delete
		// with its undo, find and replace; copy and cut stay a demo limit.
		[Fact]
		public void EditMenuRunsTheIconEditorsOperations()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			using (Notices notices = new Notices())
			{
				BaltieEditorControl editor = ide.Editor;
				Glyph comment = editor.Rows[0][1];
				Assert.IsType<TextCommentGlyph>(comment);

				ide.Execute("Edit.SelectAll");
				Assert.Equal(editor.GetGlyphs().Length, editor.GetSelectedGlyphs().Length);
				ide.Execute("Edit.Deselect");
				Assert.Empty(editor.GetSelectedGlyphs() ?? new Glyph[0]);

				editor.SetSelection(comment, comment);
				ide.Execute("Edit.Copy");
				ide.Execute("Edit.Cut");
				Assert.Equal(2, notices.Count);
				Assert.Same(comment, editor.Rows[0][1]);

				ide.Execute("Edit.Delete");
				Assert.DoesNotContain(editor.GetGlyphs(), g => g is TextCommentGlyph);
				ide.Execute("Edit.Undo");
				Assert.Contains(editor.GetGlyphs(), g => g is TextCommentGlyph);

				ide.Execute("Edit.Find");
				FindAndReplaceForm find = Application.OpenForms.OfType<FindAndReplaceForm>().Single();
				Assert.False(find.ReplaceMode);
				ide.Execute("Edit.Replace");
				Assert.True(find.ReplaceMode);
				find.Close();
			}
		}

		// The Edit menu offers Paste, as it opens, while the clipboard holds something to paste;
		// Paste with nothing on it does nothing.
		[Fact]
		public void EditMenuOffersPasteWhileTheClipboardHoldsSomething()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				MenuItem edit = ide.Main.MainMenu.MenuItems[1];
				MELMEREN.Windows.Forms.UICommandManagement.IAction paste = ((IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)]).UICommands["Edit.Paste"];
				Clipboard.Clear();
				typeof(MenuItem).GetMethod("OnPopup", Private).Invoke(edit, new object[] { EventArgs.Empty });
				Assert.Equal(MELMEREN.Windows.Forms.UICommandManagement.ActionState.Disabled, paste.State);
				int count = ide.Editor.GetGlyphs().Length;
				ide.Execute("Edit.Paste");
				Assert.Equal(count, ide.Editor.GetGlyphs().Length);

				Clipboard.SetText("Go");
				typeof(MenuItem).GetMethod("OnPopup", Private).Invoke(edit, new object[] { EventArgs.Empty });
				Assert.Equal(MELMEREN.Windows.Forms.UICommandManagement.ActionState.Enabled, paste.State);
				Clipboard.Clear();
			}
		}

		/// <summary>
		/// The keys pressed in the control, as the window takes its commands' keys before the
		/// control sees them; true when a command took them.
		/// </summary>
		private static bool Press(Control control, Keys keys)
		{
			Message m = Message.Create(control.Handle, WM_KEYDOWN, (IntPtr)(int)(keys & Keys.KeyCode), IntPtr.Zero);
			return (bool)typeof(Control).GetMethod("ProcessCmdKey", Private).Invoke(control, new object[] { m, keys });
		}

		// Ctrl+Z and Ctrl+Y, the Edit menu's keys, reach the undo and redo of the editor that has
		// the focus: the icon editor's, and a C# file's once a press.
		[Fact]
		public void EditKeysReachTheActiveEditorsUndo()
		{
			IdeStartTests.RegisterOnce();
			string path = Path.Combine(Path.GetTempPath(), "Keys" + Guid.NewGuid().ToString("N") + ".cs");
			File.WriteAllText(path, "class A\n{\n}\n");
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				ide.Insert(new BaltieGoCommand());
				IconCode body = ((IconCodeRowRegion)ide.Editor.Rows[1].RowRegion).IconCode;
				Assert.True(Press(ide.Editor, Keys.Control | Keys.Z));
				Assert.DoesNotContain(body.Icons.ToArray(), c => c is BaltieGoCommand);
				Assert.True(Press(ide.Editor, Keys.Control | Keys.Y));
				Assert.Contains(body.Icons.ToArray(), c => c is BaltieGoCommand);

				MELMEREN.IDE.TextEditor.TextCodeEditor text = ide.Main.OpenDocument(path).TextCodeEditor;
				text.Focus();
				MELMEREN.SourceCode.TextCoordinates at = new MELMEREN.SourceCode.TextCoordinates(0, 7);
				text.Controller.ProcessText(at, at, " : B");
				at = new MELMEREN.SourceCode.TextCoordinates(0, 0);
				text.Controller.ProcessText(at, at, "public ");
				Assert.True(Press(text, Keys.Control | Keys.Z));
				Assert.Equal("class A : B", text.Document.Text.Lines[0].Contents);
			}
			File.Delete(path);
		}

		// A comment in the code, opened for editing, keeps the typing while the tooltip of the
		// icon under the pointer shows: the tooltip's window does not take the focus.
		[Fact]
		public void CommentBeingEditedKeepsTheFocusWhileATooltipShows()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				BaltieEditorControl editor = ide.Editor;
				ide.Insert(new TextCommentCommand("a"));
				Glyph comment = editor.Rows[1][0];
				comment.BeginEdit();
				TextBoxEditor box = editor.Controls.OfType<TextBoxEditor>().Single(c => c.Visible);
				Assert.True(box.ContainsFocus);

				Glyph header = editor.Rows[0][0];
				Cursor.Position = editor.PointToScreen(editor.LogicalToViewport(new Point(header.Bounds.X + 5, header.Bounds.Y + 5)));
				CodeCompletionTests.RenewToolTipWindows();
				editor.HoverGlyph = header;
				Func<bool> shown = () => Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "ToolTipWindow");
				for (int i = 0; i < 200 && !shown(); i++)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.True(shown());
				Assert.True(box.ContainsFocus);
				comment.EndEdit(true);
			}
		}

		// Edit > Delete all empties the program and keeps the template's method header; Undo
		// brings the icons back in their order, on their rows.
		[Fact]
		public void DeleteAllKeepsTheHeaderAndUndoBringsTheIconsBack()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				BaltieEditorControl editor = ide.Editor;
				ide.Insert(new BaltieGoCommand(), new BaltieTurnLeftCommand(), new EndOfLineCommand(), new BaltieGoCommand());
				IconCode body = ((IconCodeRowRegion)editor.Rows[1].RowRegion).IconCode;
				IconCommand[] icons = body.Icons.ToArray();
				Glyph[] header = editor.Rows[0].ToArray();

				ide.Execute("Edit.DeleteAll");
				Assert.Empty(body.Icons.ToArray());
				Assert.Equal(header, editor.GetGlyphs());
				Assert.Same(header[0], editor.CommandToGlyph(header[0].IconCommand));

				ide.Execute("Edit.Undo");
				Assert.Equal(icons, body.Icons.ToArray());
				Assert.Equal(icons, editor.Rows.Skip(1).SelectMany(row => row).Select(g => g.IconCommand));
			}
		}

		// A click takes an icon up; Delete then deletes it, and Undo brings it back.
		[Fact]
		public void DeleteKeyDeletesTheIconTakenUp()
		{
			IdeStartTests.RegisterOnce();
			BaltieGoCommand go = new BaltieGoCommand();
			BaltieTurnLeftCommand turn = new BaltieTurnLeftCommand();
			using (Host host = new Host(go, turn, new EndOfLineCommand()))
			{
				BaltieEditorControl editor = host.Editor;
				Press(editor.Rows[0][0], MouseButtons.Left);
				Release(editor, editor, WM_LBUTTONUP, Cell(editor, 0, 0));
				Assert.True(editor.DragDropEngine.IsActive);
				Message delete = Message.Create(editor.Handle, WM_KEYDOWN, (IntPtr)(int)Keys.Delete, IntPtr.Zero);
				((IMessageFilter)editor.DragDropEngine).PreFilterMessage(ref delete);

				Assert.Equal(new IconCommand[] { turn }, host.Code.Icons.ToArray().Where(c => !(c is EndOfLineCommand)));
				Assert.True(editor.CommandManager.Undo());
				Assert.Same(go, host.Code.Icons.ToArray()[0]);
				Assert.Same(go, editor.Rows[0][0].IconCommand);
			}
		}

		// A method header that cannot be dragged out (the template's locked one) gives no call to
		// drag: "Method call" starts nothing.
		[Fact]
		public void MethodCallOfALockedHeaderStartsNoDrag()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				SourceCodeMethodHeaderGlyph header = Assert.IsType<SourceCodeMethodHeaderGlyph>(ide.Editor.Rows[0][0]);
				Assert.Null(header.CreateDragDropClone());
				ide.Editor.SimpleDragDropController.DoDragDrop(header.CreateDragDropClone());
				Assert.False(ide.Editor.DragDropEngine.IsActive);
			}
		}

		// A text typed in the inline editor, undone and redone, is shown each time: the glyph
		// takes the width of the text the command holds.
		[Fact]
		public void UndoAndRedoOfATextEditShowTheText()
		{
			IdeStartTests.RegisterOnce();
			TextCommentCommand comment = new TextCommentCommand("a");
			using (Host host = new Host(comment, new EndOfLineCommand()))
			{
				Glyph glyph = host.Editor.Rows[0][0];
				double shortWidth = glyph.Width;
				glyph.BeginEdit();
				host.Editor.Controls.OfType<TextBoxEditor>().Single(c => c.Visible).Text = "a comment of many more words";
				glyph.EndEdit(false);
				double longWidth = glyph.Width;
				Assert.True(longWidth > shortWidth);

				Assert.True(host.Editor.CommandManager.Undo());
				Assert.Equal("a", comment.Text.Value);
				Assert.Equal(shortWidth, glyph.Width);
				Assert.True(host.Editor.CommandManager.Redo());
				Assert.Equal(longWidth, glyph.Width);
			}
		}

		// The button-up that follows a drop (a message queued before the drag engine lets go of
		// the messages) is no second drop: the moved icon stays where it was put, once.
		[Fact]
		public void MessagesAfterADropMakeNoSecondDrop()
		{
			IdeStartTests.RegisterOnce();
			BaltieGoCommand go = new BaltieGoCommand();
			BaltieTurnLeftCommand turn = new BaltieTurnLeftCommand();
			BaltieTurnRightCommand right = new BaltieTurnRightCommand();
			using (Host host = new Host(go, turn, new EndOfLineCommand(), right, new EndOfLineCommand()))
			{
				BaltieEditorControl editor = host.Editor;
				Press(editor.Rows[0][0], MouseButtons.Left);
				Release(editor, editor, WM_LBUTTONUP, Cell(editor, 1, 1));
				Glyph moved = editor.Rows[1][1];
				Assert.IsType<BaltieGoCommand>(moved.IconCommand);
				Release(editor, editor, WM_LBUTTONUP, Cell(editor, 0, 0));

				Assert.Same(moved, editor.Rows[1][1]);
				Assert.Same(turn, editor.Rows[0][0].IconCommand);
				Assert.Single(host.Code.Icons.ToArray(), c => c is BaltieGoCommand);
			}
		}

		// Records the glyphs a context menu would be shown for.
		private sealed class MenuRecorder : IContextMenuStrategy
		{
			public Glyph[] Glyphs;
			public void ShowContextMenu(MouseEventArgs e, Glyph[] glyphs) { Glyphs = glyphs; }
			public Glyph[] GetActualGlyphs() { return Glyphs; }
			public MELMEREN.SourceCode.Memorizer Memorizer { get { return null; } }
		}

		// A right click on an icon (a press that takes it up for a copy, let go where it was)
		// opens the icon's menu.
		[Fact]
		public void RightClickOnAnIconOpensItsMenu()
		{
			IdeStartTests.RegisterOnce();
			using (Host host = new Host(new BaltieGoCommand(), new BaltieTurnLeftCommand(), new EndOfLineCommand()))
			{
				BaltieEditorControl editor = host.Editor;
				MenuRecorder menu = new MenuRecorder();
				editor.ContextMenuStrategy = menu;
				Glyph turn = editor.Rows[0][1];
				Press(turn, MouseButtons.Right);
				Point at = editor.PointToClient(Cursor.Position);
				Release(editor, editor, WM_RBUTTONUP, at);
				typeof(Control).GetMethod("OnMouseUp", Private).Invoke(editor, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });

				Assert.Equal(new[] { turn }, menu.Glyphs);
				Assert.False(editor.DragDropEngine.IsActive);
			}
		}

		private static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); ; type = type.BaseType)
			{
				MemberInfo member = type.GetMember(name, Private | BindingFlags.Public).FirstOrDefault();
				if (member is FieldInfo)
					return (T)((FieldInfo)member).GetValue(owner);
				if (member is PropertyInfo)
					return (T)((PropertyInfo)member).GetValue(owner, null);
			}
		}

		// The find dialog as the editor opens it, owned by the editor's window: in replace mode the
		// text replace box lies below the text find box, not over it.
		[Fact]
		public void ReplaceModeLeavesTheTextFindBoxInSight()
		{
			IdeStartTests.RegisterOnce();
			using (Host host = new Host(new BaltieGoCommand(), new EndOfLineCommand()))
			{
				host.Editor.ProcessCommand(BaltieEditorControl.EditorCommand.Replace);
				using (FindAndReplaceForm find = Application.OpenForms.OfType<FindAndReplaceForm>().Single())
				{
					Application.DoEvents();
					Assert.True(find.ReplaceMode);
					Assert.False(Field<Control>(find, "pnlTextReplace").Bounds.IntersectsWith(Field<Control>(find, "cbFindWhat").Bounds));
				}
			}
		}

		// An icon dragged from the program into the find dialog's icon box is copied there; the
		// program keeps it.
		[Fact]
		public void IconDraggedIntoTheFindBoxStaysInTheProgram()
		{
			IdeStartTests.RegisterOnce();
			BaltieGoCommand go = new BaltieGoCommand();
			using (Host host = new Host(go, new BaltieTurnLeftCommand(), new EndOfLineCommand()))
			{
				host.Editor.ProcessCommand(BaltieEditorControl.EditorCommand.Find);
				using (FindAndReplaceForm find = Application.OpenForms.OfType<FindAndReplaceForm>().Single())
				{
					Application.DoEvents();
					BaltieEditorControl box = Field<BaltieEditorControl>(find, "becFindWhat");
					Press(host.Editor.Rows[0][0], MouseButtons.Left);
					Release(host.Editor, box, WM_LBUTTONUP, Cell(box, 0, 0));

					Assert.Same(go, host.Code.Icons.ToArray()[0]);
					Assert.Same(go, host.Editor.Rows[0][0].IconCommand);
					Assert.IsType<BaltieGoCommand>(box.Rows[0][0].IconCommand);
					Assert.NotSame(go, box.Rows[0][0].IconCommand);
				}
			}
		}

		// A Conjure dropped alone into a new 3D Conjure program asks for its model in the model
		// chooser and takes the model picked; 3 ⟳ Go, Turn right, Go, the Conjure and Wait become
		// the calls of the template's Baltie and the program builds.
		[Fact]
		public void ConjureDroppedAloneTakesTheModelChosenAndTheBaltiesProgramBuilds()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				BaltieConjureCommand conjure = new BaltieConjureCommand();
				ide.Insert(conjure);
				XModelViewerForm chooser = Application.OpenForms.OfType<XModelViewerForm>().Single();
				chooser.SelectedModel = XModel.Get("MELMEREN.93.sgpm");
				((Button)chooser.AcceptButton).PerformClick();
				Assert.Equal("MELMEREN.93.sgpm", conjure.ModelName.Value);

				string[] lines = Build(conjure, "Number_Three,CountedCycle,Go,TurnRight,Go", "Wait");
				Assert.Contains("this.baltie0 = this.Baltie;", lines);
				Assert.Contains("for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)", lines);
				Assert.Contains("this.baltie0.TurnRight();", lines);
				Assert.Contains("this.baltie0.Conjure(\"MELMEREN.93.sgpm\");", lines);
			}
		}

		// The overload chooser of a Wait icon in a 3D Conjure program shows the overload's header
		// and its documentation, read from the library's XML documentation file beside it.
		[Fact]
		public void WaitIconsChooserShowsTheOverloadsHeaderAndDocumentation()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				WaitCommand wait = new WaitCommand();
				ide.Insert(wait);
				Glyph glyph = ide.Editor.CommandToGlyph(wait);
				glyph.BeginEdit();
				DynamicHelpEditorControl chooser = Application.OpenForms.OfType<DynamicHelpEditor>().Single(f => f.Visible).Controls.OfType<DynamicHelpEditorControl>().Single();
				Assert.Contains("WaitForKey", chooser.HelpProvider.Documentation);
				Assert.Contains("等待按键", chooser.HelpProvider.Documentation); // the summary of XViewportInputPanel.WaitForKey
				glyph.EndEdit(true);
			}
		}

		// The overload chooser of the palette's Say icon in a new 3D program (its double-click, once
		// the editor's background parse has taken the icon in): the runtime Baltie's Say(object
		// text), taken with OK, puts its brackets after the icon and marks it extended; with the text
		// "Ahoj" between them the program builds with its call.
		[Fact]
		public void OverloadChosenForASayIconTakesItsTextInBracketsAndTheProgramBuilds()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				BaltieSayCommand say = (BaltieSayCommand)ide.Palette<BaltieSayCommand>();
				ide.Insert(say);
				DynamicHelpEditorControl chooser = ide.Chooser(say);
				Assert.Equal(1, chooser.HelpProvider.OverloadCount);
				Assert.Equal("text", chooser.HelpProvider.CurrentCCObject.FormalParameters[0].Name);
				chooser.Commit(false);
				IconCommand[] icons = say.IconCode.Icons.ToArray();
				say.IconCode.Icons.InsertBefore(icons[icons.Length - 1], new LiteralCommand("Ahoj", string.Empty));

				Assert.Equal(new[] { "Say", "RoundBracket", "Literal", "RoundBracket" }, say.IconCode.Icons.ToArray().Select(c => c.GetName()));
				Assert.True(say.IsExtended.Value);
				Assert.Contains("this.baltie0.Say(\"Ahoj\");", Build(say, null, null));
			}
		}

		// The Values page's Color icon in brackets after a Say (extended, as its overload chooser
		// marks it) in a new 3D program: the program builds, saying the icon's colour.
		[Fact]
		public void ColorFromThePaletteBuildsAsItsColourWhereAColourIsTaken()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				BaltieSayCommand say = (BaltieSayCommand)ide.Palette<BaltieSayCommand>();
				IconCommand color = ide.Palette<ColorCommand>();
				say.IsExtended.Value = true;
				ide.Insert(say, new RoundBracketCommand(IconDirection.West), color, new RoundBracketCommand(IconDirection.East));
				Assert.Contains("this.baltie0.Say(System.Drawing.Color.FromArgb(255,255,255));", Build(say, null, null)); // the palette's white
			}
		}

		// The Control page of a new 3D program's palette holds the semicolon For needs: with it,
		// For ( ; ; ) Go builds as C#'s for loop.
		[Fact]
		public void ForWithThePalettesSemicolonBuildsAsAForLoop()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				IconCommand semicolon = ide.Palette<SemiCommaCommand>();
				ide.Insert(semicolon);
				string[] lines = Build(semicolon, "For,RoundBracket_Start", "Semicomma,RoundBracket_End,Go");
				Assert.Contains("for (;;)", lines);
			}
		}

		// The Speed icon's chooser offers the Baltie's SetSpeed(float) beside its Speed; each,
		// taken with OK, builds: SetSpeed with the speed it puts in brackets after the icon, Speed
		// again with the icon's own speed.
		[Fact]
		public void EachOverloadChosenForASpeedIconBuilds()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				BaltieSpeedCommand speed = (BaltieSpeedCommand)ide.Palette<BaltieSpeedCommand>();
				ide.Insert(speed);
				foreach (string call in new[] { "this.baltie0.SetSpeed(0f);", "this.baltie0.Speed = 5;" })
				{
					DynamicHelpEditorControl chooser = ide.Chooser(speed);
					chooser.HelpProvider.CurrentOverload = call.Contains("SetSpeed") ? 1 : 0;
					chooser.Commit(false);
					Assert.Contains(call, Build(speed, null, null));
				}
			}
		}

		// In a 2D Conjure program the tile viewer gives the dropped Conjure its tile.
		[Fact]
		public void ConjureDroppedAloneInA2DProgramTakesTheTileChosen()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 2D Conjure Application"))
			{
				BaltieConjureCommand conjure = new BaltieConjureCommand();
				Baltie2DTile chosen = null;
				using (WhenOpen<Baltie2DTilesViewerForm>(viewer =>
				{
					Control tiles = Field<Control>(viewer, "baltie2DTilesViewerControl");
					typeof(Control).GetMethod("OnMouseMove", Private).Invoke(tiles, new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0) });
					chosen = viewer.SelectedTile;
					typeof(Control).GetMethod("OnKeyDown", Private).Invoke(viewer, new object[] { new KeyEventArgs(Keys.Return) });
				}))
				{
					ide.Insert(conjure);
				}
				Assert.Equal(chosen.BankIndex.ToString(), conjure.ModelName.Value);
				Assert.Contains("this.baltie0.Conjure(" + chosen.BankIndex + ");", Build(conjure, "Go,Go", null));
			}
		}

		// With the model chooser cancelled, the Conjure's select-model prompt comes in brackets;
		// its tooltip (the editor's and the status bar's text) names it.
		[Fact]
		public void ConjureWithTheModelChooserCancelledShowsThePromptsTooltip()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				BaltieConjureCommand conjure = new BaltieConjureCommand();
				ide.Insert(conjure);
				Field<Button>(Application.OpenForms.OfType<XModelViewerForm>().Single(), "btnCancel").PerformClick();
				PrototypeCommand prompt = conjure.IconCode.Icons.ToArray().OfType<PrototypeCommand>().Single();
				Assert.Contains("Select model", ide.Editor.CommandToGlyph(prompt).ToolTip);
			}
		}

		// The Conjure palette offers Show as the full ones do: taken from it into a new 3D Conjure
		// program, it becomes the Show call that makes the program's Baltie visible.
		[Fact]
		public void ShowFromTheConjurePaletteShowsTheProgramsBaltie()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				IconCommand show = ide.Palette<BaltieShowCommand>();
				ide.Insert(show);
				Assert.Contains("this.baltie0.Show();", Build(show, null, null));
			}
		}

		// A 3D Conjure program as File New makes it, with Show, Go and a Wait, ends after its last
		// icon: Build → Start runs it to its end, and it exits with code 0.
		[Fact]
		public void ConjureProgramEndsAfterItsLastIconWithExitCodeZero()
		{
			IdeStartTests.RegisterOnce();
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			try
			{
				using (Ide ide = new Ide("Baltie 3D Conjure Application"))
				{
					// The folder File New is given, where the program is built.
					Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
					project.FullPath = folder;
					((IconCode)ProjectItemUtility.GetIconCodeClass(project).Members.Cast<object>().OfType<IconMethod>().Single().Code.Value).Icons.AddRange(IconCode.FromSourceString("Show,Go,Wait_0.05"));
					ide.Execute("Build.Start");
					Assert.Contains("exit code 0 (0x0).", SolutionDebugRunTests.WaitForOutput(ide.Main, "The program has exited"));
				}
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Runs the action with Ctrl held, as Mono's X11 keyboard keeps it for Control.ModifierKeys.
		/// </summary>
		private static void WithCtrl(Action action)
		{
			object keyboard = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("Keyboard", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			byte[] keys = Field<byte[]>(keyboard, "key_state_table");
			keys[(int)Keys.ControlKey] = 0x80;
			try { action(); }
			finally { keys[(int)Keys.ControlKey] = 0; }
		}

		// The palette's Variable dropped with Ctrl held stays a declaration and opens the field
		// editor on it; named "steps" there, set to 3 with Equals and counted in a cycle of Go, the
		// program builds with its declaration.
		[Fact]
		public void VariableDeclaredFromThePaletteIsNamedSetAndUsed()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				VariableHeaderCommand header = (VariableHeaderCommand)ide.Palette<VariableHeaderCommand>();
				WithCtrl(() => ide.Insert(header));
				FieldEditor editor = Application.OpenForms.OfType<FieldEditor>().Single(f => f.Visible);
				Field<TextBox>(Field<Control>(editor, "fieldEditorControl"), "tbName").Text = "steps";
				for (DateTime end = DateTime.Now.AddSeconds(0.5); DateTime.Now < end; System.Threading.Thread.Sleep(20))
					Application.DoEvents(); // the editor checks the type shown, as while the pupil types
				ide.Editor.CommandToGlyph(header).EndEdit(false);

				IconCollection icons = header.IconCode.Icons;
				icons.AddRange(IconCode.FromSourceString("Equals,Number_Three,EOL"));
				icons.Add(VariableCallCommand.FromVariableHeaderCommand(header));
				string[] lines = Build(header, null, "CountedCycle,Go");
				Assert.Contains("int steps = 3;", lines);
				Assert.Contains("for (int I1 = 0, I2 = steps ; I1 < I2 ; I1++)", lines);
			}
		}

		// A field of the program's class named like a field the class has already (the template's
		// RandomGenerator) is given a name of its own.
		[Fact]
		public void ClassFieldNamedLikeAFieldOfTheClassGetsANameOfItsOwn()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
				VariableHeaderCommand field = new VariableHeaderCommand("RandomGenerator", "int");
				ProjectItemUtility.GetIconCodeClass(project).IconContent.Icons.Add(field);
				Assert.Equal("RandomGenerator2", field.GetUniqueName());
			}
		}

		// The program's method taken out of its class and put back gets its rows again: its header
		// and the row of its code.
		[Fact]
		public void MethodPutBackIntoItsClassGetsItsRowsAgain()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
				IconCodeClass program = ProjectItemUtility.GetIconCodeClass(project);
				IconMethod method = program.Members.Cast<object>().OfType<IconMethod>().Single();
				int index = program.Members.IndexOf(method);
				program.Members.Remove(method);
				program.Members.Insert(index, method);
				Assert.Same(method, ide.Editor.Rows[0].RowRegion.Owner);
				Assert.Same(method.Code.Value, ((IconCodeRowRegion)ide.Editor.Rows[1].RowRegion).IconCode);
			}
		}

		// The palette's Brace and Round bracket each come as an opening and a closing one: with a
		// condition between the brackets and a Go between the braces, after an If, the program
		// builds.
		[Fact]
		public void BracketAndBraceFromThePaletteComeAsPairsAndAnIfOfThemBuilds()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				IconCommand bracket = ide.Palette<RoundBracketCommand>();
				ide.Insert(ide.Palette<BraceCommand>());
				ide.Insert(bracket);
				IconCollection icons = bracket.IconCode.Icons;
				ParenthesisCommand[] pairs = icons.ToArray().OfType<ParenthesisCommand>().ToArray();
				Assert.Equal(new[] { IconDirection.Start, IconDirection.End, IconDirection.Start, IconDirection.End }, pairs.Select(c => c.IconDirection.Value).ToArray());
				foreach (IconCommand icon in IconCode.FromSourceString("Number_Two,OpSymbol_GreaterThan,Number_One"))
					icons.InsertBefore(pairs[1], icon);
				icons.InsertBefore(pairs[3], new BaltieGoCommand());

				string[] lines = Build(bracket, "If", null);
				Assert.Contains("if (2 > 1)", lines);
				Assert.Contains("this.baltie0.Go();", lines);
			}
		}

		/// <summary>
		/// Puts the icons before and after the command, and builds the project: the lines of its
		/// generated code.
		/// </summary>
		private static string[] Build(IconCommand command, string before, string after)
		{
			IconCollection icons = command.IconCode.Icons;
			foreach (IconCommand icon in IconCode.FromSourceString(before))
				icons.InsertBefore(command, icon);
			icons.AddRange(IconCode.FromSourceString(after));
			Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
			StringWriter source = new StringWriter();
			using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
			{
				generator.GenerateRootNamespace(project.ProjectItems[0].RootNamespace);
				generator.Finish();
			}
			project.Solution.SolutionBuild.Build(project, true);
			Assert.False(project.LastBuildInfo.Errors.HasErrors, string.Join("; ", project.LastBuildInfo.Errors.Cast<object>()));
			return source.ToString().Split('\n').Select(l => l.Trim()).ToArray();
		}

		/// <summary>
		/// Runs the action on the first open form of the type once the message loop shows it.
		/// </summary>
		private static Timer WhenOpen<T>(Action<T> action) where T : Form
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form != null)
				{
					timer.Stop();
					action(form);
				}
			};
			timer.Start();
			return timer;
		}

		/// <summary>
		/// Brings Conjure ( literal ) into the program and gives the literal's glyph.
		/// </summary>
		private static LiteralGlyph Conjure(Ide ide, LiteralCommand literal)
		{
			ide.Insert(new BaltieConjureCommand(), new RoundBracketCommand(IconDirection.West), literal, new RoundBracketCommand(IconDirection.East));
			return (LiteralGlyph)ide.Editor.CommandToGlyph(literal);
		}

		// A tile literal of a 2D program opens the tile viewer; the tile chosen there goes into it.
		[Fact]
		public void TileLiteralTakesTheTileChosenInTheTileViewer()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 2D Conjure Application"))
			{
				LiteralCommand literal = new LiteralCommand("0", "Tile");
				LiteralGlyph glyph = Conjure(ide, literal);
				Baltie2DTile chosen = null;
				using (WhenOpen<Baltie2DTilesViewerForm>(viewer =>
				{
					// The pointer over the first tile selects it; Enter takes it.
					Control tiles = Field<Control>(viewer, "baltie2DTilesViewerControl");
					typeof(Control).GetMethod("OnMouseMove", Private).Invoke(tiles, new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0) });
					chosen = viewer.SelectedTile;
					typeof(Control).GetMethod("OnKeyDown", Private).Invoke(viewer, new object[] { new KeyEventArgs(Keys.Return) });
					if (viewer.Visible)
						viewer.Close();
				}))
				{
					glyph.BeginEdit();
				}
				Assert.NotNull(chosen);
				Assert.Equal(chosen.BankIndex.ToString(), literal.Text.Value);
				Assert.Equal(LiteralType.Int32, literal.ImplicitLiteralType.Value);
			}
		}

		// A model literal of a 3D program opens the model chooser; its Edit opens the model editor
		// on the model picked, whose save stays a demo limit, and the model picked goes into the
		// literal.
		[Fact]
		public void ModelLiteralOpensTheModelEditorFromTheModelChooser()
		{
			IdeStartTests.RegisterOnce();
			string folder = Path.Combine(Path.GetTempPath(), "icon-model-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string oldFolder = XFileResourceLocator.ProjectFolder;
			try
			{
				new XScene().Save(Path.Combine(folder, "Group.sgpg"));
				using (Ide ide = new Ide("Baltie 3D Conjure Application"))
				using (Notices notices = new Notices())
				{
					// The user's model lies in the project's folder, which the new project has set.
					XFileResourceLocator.ProjectFolder = folder;
					XModel group = XModel.Get("Group.sgpg");
					LiteralCommand literal = new LiteralCommand("x", "Model");
					Conjure(ide, literal).BeginEdit();
					XModelViewerForm chooser = Application.OpenForms.OfType<XModelViewerForm>().Single();
					chooser.SelectedModel = group;

					XModel edited = null;
					using (WhenOpen<ModelEditorForm>(editor =>
					{
						edited = editor.SelectedModel;
						GroupModelEditorPanel panel = editor.Controls.OfType<TabControl>().Single().SelectedTab.Controls.OfType<GroupModelEditorPanel>().Single();
						typeof(GroupModelEditorPanel).GetMethod("toolBarButtonClick", Private).Invoke(panel,
							new object[] { null, new ToolBarButtonClickEventArgs(Field<ToolBarButton>(panel, "TbbSaveModel")) });
						editor.Close();
					}))
					{
						Field<Button>(chooser, "btnEdit").PerformClick();
					}
					ModelEditorApp.Dispose();
					Assert.Same(group, edited);
					Assert.Equal(1, notices.Count);

					chooser.DialogResult = DialogResult.OK;
					chooser.Close();
					Assert.Equal(group.Name, literal.Text.Value);
				}
			}
			finally
			{
				XFileResourceLocator.ProjectFolder = oldFolder;
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// Clicks the button as the mouse does.
		/// </summary>
		private static void Click(object owner, string button)
		{
			typeof(Control).GetMethod("OnClick", Private).Invoke(Field<Control>(owner, button), new object[] { EventArgs.Empty });
		}

		// The type editor of the method header of a new 3D program: int chosen with its button is
		// the method's type after OK, in the generated C#.
		[Fact]
		public void TypeChosenWithItsButtonIsTheMethodsTypeAfterOK()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				ide.Editor.Rows[0][0].BeginEdit();
				FieldEditorControl field = Field<FieldEditorControl>(Application.OpenForms.OfType<FieldEditor>().Single(f => f.Visible), "fieldEditorControl");
				Click(Field<TypeEditorControl>(field, "typeEditorControl1"), "btnTypeInt");
				// The type box's check runs 200 ms after its change, while the editor is still open.
				for (DateTime end = DateTime.Now.AddMilliseconds(400); DateTime.Now < end; System.Threading.Thread.Sleep(20))
					Application.DoEvents();
				Click(field, "btnOK");

				Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
				StringWriter source = new StringWriter();
				using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
				{
					generator.GenerateRootNamespace(project.ProjectItems[0].RootNamespace);
					generator.Finish();
				}
				Assert.Contains("int MainAnimationThread()", source.ToString());
			}
		}

		// A Wait icon's overload chooser, a popup, once closed leaves the editor's scrolling
		// alone: a long program scrolls down without an error.
		[Fact]
		public void ProgramScrollsAfterAPopupEditorClosed()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Conjure Application"))
			{
				WaitCommand wait = new WaitCommand();
				ide.Insert(new IconCommand[] { wait }.Concat(Enumerable.Range(0, 80).Select(i => new EndOfLineCommand())).ToArray());
				Glyph glyph = ide.Editor.CommandToGlyph(wait);
				glyph.BeginEdit();
				Assert.Single(Application.OpenForms.OfType<DynamicHelpEditor>(), f => f.Visible);
				glyph.EndEdit(true);
				ide.Editor.AutoScrollPosition = new Point(0, 20 * ide.Editor.EditorGridHeight);
				Assert.NotEqual(0, ide.Editor.AutoScrollPosition.Y);
			}
		}

		// A literal's editor shows its number pad as it opens; 4, 2 on the pad and OK make it 42.
		[Fact]
		public void LiteralsNumberPadShowsAsItOpensAndEntersANumber()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				LiteralCommand literal = new LiteralCommand(string.Empty);
				ide.Insert(literal);
				Glyph glyph = ide.Editor.CommandToGlyph(literal);
				glyph.BeginEdit();
				Application.DoEvents();
				TextBoxEditorWithNumericKeyboard box = ide.Editor.Controls.OfType<TextBoxEditorWithNumericKeyboard>().Single(c => c.Visible);
				Control pad = Field<Control>(box, "numericKeyboardControl");
				foreach (string button in new[] { "btnFour", "btnTwo", "btnOK" })
				{
					// The button lies in the editor's bounds, where the mouse reaches it.
					Control key = Field<Control>(pad, button);
					Assert.True(box.ClientRectangle.Contains(box.RectangleToClient(key.RectangleToScreen(key.ClientRectangle))), button);
					Click(pad, button);
				}
				Assert.StartsWith("Literal: 42 (Int)", glyph.ToolTip);
			}
		}

		// A digit typed on the pad over part of a literal's number takes the place of that part:
		// 9 over the "34" of 12345 makes it 1295.
		[Fact]
		public void DigitOnTheNumberPadReplacesThePartOfTheNumberSelected()
		{
			IdeStartTests.RegisterOnce();
			using (Ide ide = new Ide("Baltie 3D Application"))
			{
				LiteralCommand literal = new LiteralCommand("12345");
				ide.Insert(literal);
				ide.Editor.CommandToGlyph(literal).BeginEdit();
				Application.DoEvents();
				TextBoxEditorWithNumericKeyboard box = ide.Editor.Controls.OfType<TextBoxEditorWithNumericKeyboard>().Single(c => c.Visible);
				box.SelectionStart = 2;
				box.SelectionLength = 2;
				Control pad = Field<Control>(box, "numericKeyboardControl");
				Click(pad, "btnNine");
				Click(pad, "btnOK");
				Assert.Equal("1295", literal.Text.Value);
			}
		}

		// A number is brought into the range given: 15 in 0 to 10 becomes 10, and -3 becomes 0.
		[Fact]
		public void NumberOutsideItsRangeIsBroughtIntoIt()
		{
			string above = "15", below = "-3";
			NumericGlyphHelper.EnsureValidity(ref above, 0, 10);
			NumericGlyphHelper.EnsureValidity(ref below, 0, 10);
			Assert.Equal("10", above);
			Assert.Equal("0", below);
		}
	}
}
