using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// Build → Start of the IDE's main window: the solution builds its start-up project and asks for
	// debugging, SolutionDebugRunBinder starts the built program under CorDebugger (the stand-in the
	// IDE itself references), and what the program writes and its exit reach the window's output
	// panel; the debugger's windows open from the View menu. Build → Build project reports a compile
	// error at its icon and a syntax error with the parser's message, and builds the call an icon's
	// overload chooser makes; the icon editor's background check marks the icons of syntax errors.
	// The breakpoint list shows the debugger's breakpoints and removes them, and the main window's
	// breakpoint panel lists those an editor's gutter toggles.
	public class SolutionDebugRunTests
	{
		// A new project of the template with the icons in its icon method, opened in the IDE's
		// main window as File.New opens one: it becomes the IDE's solution, its icon program a
		// document in the icon editor. Saved in a folder of its own, it is built into its bin folder.
		private static BaltieEditorDocumentEditor Open(StandardWorkspace main, string template, string icons)
		{
			Project project = TemplateManager.TemplateFromName(template).ProjectTemplate.FileTemplate.LoadTemplate();
			project.FullPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
			IconCodeClass program = (IconCodeClass)((NestedNamespace)project.ProjectItems[0].RootNamespace.Members[0]).Members[0];
			IconMethod method = program.Members.Cast<object>().OfType<IconMethod>().Single();
			((IconCode)method.Code.Value).Icons.AddRange(IconCode.FromSourceString(icons));
			main.Show();
			((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject = project;
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			return ide.Documents.Cast<IDocument>().Single().Editors.Cast<object>().OfType<BaltieEditorDocumentEditor>().Single();
		}

		private static void Close(StandardWorkspace main)
		{
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			if (projects.CurrentProject != null && System.IO.Directory.Exists(projects.CurrentProject.FullPath))
				System.IO.Directory.Delete(projects.CurrentProject.FullPath, true);
			((MELMEREN.IDE.Services.Implementations.AbstractProjectServiceAdapter)projects).IsProjectDirty = false; // no question about the changes
			projects.CloseProject();
			XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
			XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
			main.Dispose();
		}

		internal static string WaitForOutput(StandardWorkspace main, string text)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!main.OutputPanel.FormatOutput().Contains(text) && DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return main.OutputPanel.FormatOutput();
		}

		// Build → Start builds the icon program of a new console project (a counted loop writing
		// its counter and waiting, the wait on the library's console utility) into a folder of its
		// own with the library beside it, runs it under the debugger and its lines and exit code
		// reach the output panel.
		[Fact]
		public void BuildStartRunsTheIconProgramAndItsOutputAndExitCodeReachTheOutputPanel()
		{
			IdeStartTests.RegisterOnce();
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Open(main, "Console Application", "Number_Three,CountedCycle,Brace_Start,WriteLine,RoundBracket_Start,CountedCounter,RoundBracket_End,EOL,Wait_0.05,Brace_End");
				commands.UICommands["Build.Start"].Execute();
				Project project = ide.Solution.StartUpProject;
				Assert.False(project.LastBuildInfo.Errors.HasErrors);
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(project.Properties.BuildFileName), "MELMEREN.dll")));

				string output = WaitForOutput(main, "The program has exited");
				Assert.StartsWith("0\n1\n2\n", output.Replace("\r", ""));
				Assert.Contains("The program has exited: '[" + ((CorDebugger)ide.Debugger).CorDebuggerImpl.ProcessId + "] ', exit code 0 (0x0).", output);
				Assert.False(ide.Debugger.IsDebugging);
			}
			finally
			{
				Close(main);
			}
		}

		// The debugger's windows open from the View menu on tabs of the main window; during a run
		// of an icon program that loops and waits, the modules window lists the main module with
		// its address range, process and symbols while the program runs, the threads window the
		// main thread once it is broken into, and Debugger → Stop ends the program.
		[Fact]
		public void ViewMenuOpensTheDebuggerWindowsAndStopEndsTheProgram()
		{
			IdeStartTests.RegisterOnce();
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Open(main, "Console Application", "Number_Two,Number_Zero,CountedCycle,Brace_Start,WriteLine,RoundBracket_Start,CountedCounter,RoundBracket_End,EOL,Wait_-1,Brace_End");
				foreach (string name in new[] { "View.StackCallWindow", "View.WatchLocalsWindow", "View.WatchThisWindow", "View.ThreadsWindow", "View.ModulesWindow" })
				{
					commands.UICommands[name].Execute();
					Assert.Equal(name, main.DocumentTabs.SelectedTab.Name);
				}
				commands.UICommands["Build.Start"].Execute();
				WaitForOutput(main, "0");
				ListView modules = main.DocumentTabs.SelectedTab.Controls[0].Controls.OfType<ListView>().Single();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (modules.Items.Count == 0 && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				ListViewItem row = Assert.Single(modules.Items.Cast<ListViewItem>());
				string exe = ide.Solution.StartUpProject.Properties.BuildFileName;
				Assert.Equal("ConsoleProject.exe", row.Text);
				Assert.Equal("00000000-" + new System.IO.FileInfo(exe).Length.ToString("X8"), row.SubItems[1].Text);
				Assert.Equal(exe, row.SubItems[2].Text);
				Assert.Equal("[" + ((CorDebugger)ide.Debugger).CorDebuggerImpl.ProcessId + "] ConsoleProject", row.SubItems[5].Text);
				Assert.Equal("No symbols loaded", row.SubItems[7].Text);
				Assert.False(ide.Debugger.IsStopped);

				// Broken into, the threads window lists the main thread once the threads without
				// debugging information are shown (as a double-click on their row does).
				commands.UICommands["Build.BreakAll"].Execute();
				DebuggerThreadViewControl threads = (DebuggerThreadViewControl)main.DocumentTabs.TabPages["View.ThreadsWindow"].Controls[0].Controls[0];
				threads.ShowNonUserThreads = true;
				ListViewItem thread = Assert.Single(threads.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>());
				Assert.Equal(((CorDebugger)ide.Debugger).CorDebuggerImpl.ProcessId.ToString(), thread.SubItems[1].Text);

				commands.UICommands["Build.Stop"].Execute();
				Assert.Contains("The program has exited", WaitForOutput(main, "The program has exited"));
				Assert.False(ide.Debugger.IsDebugging);
			}
			finally
			{
				Close(main);
			}
		}

		// Build → Build project builds under the compile dialog; a call that does not compile (Pow
		// with one argument) shows the compiler's message at its icon, and the failed build says so
		// in the output panel.
		[Fact]
		public void CompileErrorShowsItsMessageAtItsIconAndInTheOutputPanel()
		{
			IdeStartTests.RegisterOnce();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				BaltieEditorDocumentEditor editor = Open(main, "Console Application", "WriteLine,RoundBracket_Start,Pow,RoundBracket_Start,Number_Two,RoundBracket_End,RoundBracket_End");
				IconCommand pow = editor.BaltieEditorControl.Rows.Cast<GlyphCollection>().SelectMany(r => r.Cast<Glyph>())
					.Select(g => g.IconCommand).Single(c => c is PrototypeCommand && ((PrototypeCommand)c).IconPrototype.PrototypeName == "Pow");
				commands.UICommands["Build.BuildProject"].Execute();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (!pow.HasError && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				System.CodeDom.Compiler.CompilerError error = Assert.Single(pow.Errors.Cast<System.CodeDom.Compiler.CompilerError>());
				Assert.Contains("Pow", error.ErrorText);
				Assert.Contains(error.ErrorText, editor.BaltieEditorControl.CommandToGlyph(pow).ToolTip);
				Assert.Contains("ConsoleProject: build error: " + error.ErrorText, main.OutputPanel.FormatOutput());
			}
			finally
			{
				Close(main);
			}
		}

		// A syntax error (a counted cycle with nothing to repeat) builds into an #error whose build
		// line in the output panel carries the parser's message.
		[Fact]
		public void SyntaxErrorBuildsIntoTheParsersMessageInTheOutputPanel()
		{
			IdeStartTests.RegisterOnce();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Open(main, "Console Application", "Number_Three,CountedCycle");
				commands.UICommands["Build.BuildProject"].Execute();
				Assert.Contains("ConsoleProject: build error: #error: 'Unexpected end of input", WaitForOutput(main, "build error"));
			}
			finally
			{
				Close(main);
			}
		}

		// The overload chooser that a Wait icon opens for editing (its double-click): WaitForKey(double
		// secondTimeout), taken with OK, puts its call after the icon, Wait ( 0 ), and the program builds.
		[Fact]
		public void OverloadChosenForAWaitIconBecomesItsCallInBracketsAndTheProgramBuilds()
		{
			IdeStartTests.RegisterOnce();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				BaltieEditorDocumentEditor editor = Open(main, "Console Application", "Wait");
				editor.BaltieEditorControl.Rows.Cast<GlyphCollection>().SelectMany(r => r.Cast<Glyph>()).Single(g => g.IconCommand is WaitCommand).BeginEdit();
				DynamicHelpEditorControl chooser = Application.OpenForms.OfType<DynamicHelpEditor>().Single(f => f.Visible).Controls.OfType<DynamicHelpEditorControl>().Single();
				for (int i = 0; i < chooser.HelpProvider.OverloadCount && !(chooser.HelpProvider.CurrentCCObject.FormalParameters.Count == 1
					&& chooser.HelpProvider.CurrentCCObject.FormalParameters[0].Name == "secondTimeout"); i++)
					chooser.RotateNext();
				chooser.Commit(false);

				Project project = ((IProjectService)XServiceManager.Services[typeof(IProjectService)]).CurrentProject;
				IconCommand[] icons = ((IconCode)ProjectItemUtility.GetIconCodeClass(project).Members.Cast<object>().OfType<IconMethod>().Single().Code.Value).Icons.ToArray();
				Assert.Equal(new[] { "Wait", "RoundBracket", "Literal", "RoundBracket" }, icons.Select(c => c.GetName()));
				Assert.Equal(IconDirection.Start, ((ParenthesisCommand)icons[1]).IconDirection.Value);
				Assert.Equal("0", ((LiteralCommand)icons[2]).Text.Value);
				Assert.Equal(IconDirection.End, ((ParenthesisCommand)icons[3]).IconDirection.Value);
				commands.UICommands["Build.BuildProject"].Execute();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (project.LastBuildInfo == null && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Assert.False(project.LastBuildInfo.Errors.HasErrors, main.OutputPanel.FormatOutput());
			}
			finally
			{
				Close(main);
			}
		}

		// The icon editor's background check: the code generated from the icons after each change
		// is parsed, and a syntax error in it marks the icon it comes from (here C# written into a
		// code icon) with the parser's message.
		[Fact]
		public void BackgroundCheckMarksTheIconOfASyntaxErrorInTheGeneratedCode()
		{
			IdeStartTests.RegisterOnce();
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				BaltieEditorDocumentEditor editor = Open(main, "Console Application", "Code_int x = ;");
				IconCommand code = editor.BaltieEditorControl.Rows.Cast<GlyphCollection>().SelectMany(r => r.Cast<Glyph>())
					.Select(g => g.IconCommand).OfType<InlineCodeCommand>().Single();
				Func<MELMEREN.Baltie4.IconCode.SyntaxError[]> checks = () => code.SyntaxErrors.Cast<MELMEREN.Baltie4.IconCode.SyntaxError>()
					.Where(e => e.ReporterIdentifier == editor).ToArray();
				DateTime end = DateTime.Now.AddSeconds(30);
				while (checks().Length == 0 && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Assert.StartsWith("Unexpected", Assert.Single(checks()).ErrorText);
			}
			finally
			{
				Close(main);
			}
		}

		// An editor as far as a breakpoint needs one: the breakpoint keeps it and asks nothing.
		private sealed class Editor : IDocumentEditor
		{
			public void Activate() { }
			public IDocument Document { get { return null; } }
			public bool ReadOnly { get; set; }
			public IBuildSourceFile BuildSourceFile { get { return null; } }
			public ProjectItem ProjectItem { get { return null; } }
			public void HighlightCompilerError(System.CodeDom.Compiler.CompilerError[] error) { }
			public object MarkSelection(Point pointStart, Point pointEnd, MarkSelectionStyle style) { return null; }
			public void UnmarkSelection(object uniqueHandle) { }
			public void NavigateTo() { }
			public void NavigateTo(int line) { }
			public void NavigateTo(int line, int column) { }
			public void NavigateTo(Point location) { }
			public Point ConvertToLocalCoordinates(int line, bool designMode) { return new Point(0, line); }
			public Point ConvertToLocalCoordinates(int line, int column, bool designMode) { return new Point(column, line); }
			public Point ConvertToLocalCoordinates(int line, int column, bool designMode, out int fileLine, out int fileColumn)
			{
				fileLine = line;
				fileColumn = column;
				return new Point(column, line);
			}
			public Point[] ConvertToFileCoordinates(ref int line, ref int column, bool designMode) { return new[] { new Point(column, line) }; }
			public int GetInterestingLevel(int line, int column, bool designMode) { return 0; }
			public void Dispose() { }
		}

		[Fact]
		public void BreakpointListTakesAndRemovesABreakpoint()
		{
			// The list shows the breakpoints of the IDE's debugger.
			IdeStartTests.RegisterOnce();
			CorDebugger debugger = (CorDebugger)XServiceManager.Services[typeof(IDebugger)];
			DebuggerBreakpointControl control = null;
			Form window = new Form();
			try
			{
				control = new DebuggerBreakpointControl();
				window.Controls.Add(control);
				window.Show();
				ListView list = control.Controls.OfType<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.OfType<Control>()))
					.OfType<ListView>().Single();

				IBreakpoint breakpoint = CorDebuggerBreakpoint.FromCodeLocation(new Editor(), 4, 0);
				debugger.Breakpoints.Add(breakpoint);
				ListViewItem row = Assert.Single(list.Items.Cast<ListViewItem>());
				Assert.Equal("Line 5, column 1", row.Text);
				Assert.True(row.Checked);

				// Delete in the list removes the selected breakpoint from the debugger.
				row.Selected = true;
				typeof(DebuggerBreakpointControl).GetMethod("RemoveSelected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, null);
				Assert.Empty(list.Items);
				Assert.Equal(0, debugger.Breakpoints.Count);
			}
			finally
			{
				if (control != null) control.Dispose();
				window.Dispose();
			}
		}

		// In the IDE's main window, a click in the breakpoint gutter of a C# file opened as File → Open
		// opens it sets a breakpoint on that line, which the breakpoint panel below the documents
		// lists; a second click there takes it off the debugger and the list.
		[Fact]
		public void GutterClickInTheOpenedFileTogglesABreakpointInTheBreakpointPanel()
		{
			IdeStartTests.RegisterOnce();
			CorDebugger debugger = (CorDebugger)XServiceManager.Services[typeof(IDebugger)];
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Breakpoint" + Guid.NewGuid().ToString("N") + ".cs");
			System.IO.File.WriteAllText(path, "class A\n{\n\tvoid M()\n\t{\n\t}\n}\n");
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Assert.NotEqual(IntPtr.Zero, main.Handle);
				Assert.Same(main, main.BreakpointPanel.Parent);
				Assert.Equal(DockStyle.Bottom, main.BreakpointPanel.Dock);
				ListView list = main.BreakpointPanel.Controls.OfType<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.OfType<Control>()))
					.OfType<ListView>().Single();
				MELMEREN.IDE.TextEditor.SourceFileDocumentEditor editor = main.OpenDocument(path);
				MELMEREN.IDE.TextEditor.TextCodeEditor control = editor.TextCodeEditor;
				Assert.True(control.TextArea.Height > 0);
				// A left click in the standard gutter bar (the first, at the left edge) on the third line.
				MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 2, (int)(control.LineHeight * 2.5f), 0);
				MethodInfo onMouseClick = typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic);

				onMouseClick.Invoke(control, new object[] { click });
				IBreakpoint breakpoint = Assert.Single(debugger.Breakpoints.Cast<IBreakpoint>());
				Assert.Same(editor, breakpoint.DocumentEditor);
				ListViewItem row = Assert.Single(list.Items.Cast<ListViewItem>());
				// The breakpoint starts after the line's indent: line 3, column 2.
				Assert.Equal("Line 3, column 2", row.Text);
				Assert.True(row.Checked);

				onMouseClick.Invoke(control, new object[] { click });
				Assert.Equal(0, debugger.Breakpoints.Count);
				Assert.Empty(list.Items);

				IDocumentCollection documents = ((IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)]).Documents;
				documents.Remove(editor.Document);
				editor.Document.Dispose();
			}
			finally
			{
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
				System.IO.File.Delete(path);
			}
		}
	}
}
