using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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
	// debugging, SolutionDebugRunBinder starts the built program under CorDebugger, and what the
	// program writes and its exit reach the window's output panel. The breakpoint list shows the debugger's
	// breakpoints and removes them, and the main window's breakpoint panel lists those an editor's gutter toggles.
	public class SolutionDebugRunTests
	{
		private static Project MakeProject(string body)
		{
			Project project = new Project(null, "Hello.proj");
			project.Properties.AssemblyName = "Hello";
			RootNamespace root = new RootNamespace((MELMEREN.SourceCode.UserData.DataObject)null);
			project.ProjectItems.Add(new ProjectItem(project, root));
			Class program = Class.CreateClass(root);
			program.Name.Value = "Program";
			root.Members.Add(program);
			TextCode code = new TextCode(null, new MELMEREN.Threading.ReaderWriterLock());
			code.Text = body;
			program.Members.Add(new Method(program, "Main", LanguageManager.CSharpLanguage.BuiltinTypes.voidT,
				MemberAccess.Public, MemberScope.Static, CodeLinkage.None, false, code));
			project.Configurations.Add(new ProjectConfiguration("Debug", null, "bin", project));
			project.Properties.OutputType = OutputType.Executable;
			return project;
		}

		[Fact]
		public void BuildStartRunsTheBuiltProgramAndItsOutputAndExitReachTheOutputPanel()
		{
			IdeStartTests.RegisterOnce();
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			string directory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
			System.IO.Directory.CreateDirectory(directory);
			try
			{
				// The debugger's output is handed to the main window's thread.
				Assert.NotEqual(IntPtr.Zero, main.Handle);
				Project project = MakeProject("System.Console.WriteLine(\"hello from the debuggee\");");
				// A saved project: it is built into its bin folder and run from there.
				project.FullPath = directory;
				Solution solution = new Solution(null, "Hello");
				solution.Projects.Add(project);
				solution.StartUpProject = project;
				ide.Solution = solution;

				commands.UICommands["Build.Start"].Execute();
				Assert.False(project.LastBuildInfo.Errors.HasErrors);

				// The debugger's events come from its own thread and are written on the window's.
				DateTime end = DateTime.Now.AddSeconds(60);
				while (!main.OutputPanel.FormatOutput().Contains("The program has exited") && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				string output = main.OutputPanel.FormatOutput();
				Assert.StartsWith("hello from the debuggee", output);
				Assert.Contains("The program has exited", output);
				Assert.False(ide.Debugger.IsDebugging);
			}
			finally
			{
				ide.Solution = null;
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
				System.IO.Directory.Delete(directory, true);
			}
		}

		// The modules list shows the debuggee's main module with its address range, process and
		// symbols, and Debugger → Stop ends the program.
		[Fact]
		public void ModulesListShowsTheMainModuleAndStopEndsTheProgram()
		{
			IdeStartTests.RegisterOnce();
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			DebuggerModulesControl modules = new DebuggerModulesControl();
			string directory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
			System.IO.Directory.CreateDirectory(directory);
			try
			{
				TabPage page = new TabPage("Modules");
				page.Controls.Add(modules);
				main.DocumentTabs.TabPages.Add(page);
				Assert.NotEqual(IntPtr.Zero, main.Handle);
				Assert.NotEqual(IntPtr.Zero, modules.Handle);
				ListView list = modules.Controls.OfType<ListView>().Single();
				Project project = MakeProject("System.Console.WriteLine(\"waiting\"); System.Threading.Thread.Sleep(60000);");
				project.FullPath = directory;
				Solution solution = new Solution(null, "Hello");
				solution.Projects.Add(project);
				solution.StartUpProject = project;
				ide.Solution = solution;

				commands.UICommands["Build.Start"].Execute();
				DateTime end = DateTime.Now.AddSeconds(60);
				while (list.Items.Count == 0 && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				ListViewItem row = Assert.Single(list.Items.Cast<ListViewItem>());
				string exe = project.Properties.BuildFileName;
				Assert.Equal("Hello.exe", row.Text);
				Assert.Equal("00000000-" + new System.IO.FileInfo(exe).Length.ToString("X8"), row.SubItems[1].Text);
				Assert.Equal(exe, row.SubItems[2].Text);
				Assert.Equal("[" + ((CorDebugger)ide.Debugger).CorDebuggerImpl.ProcessId + "] Hello", row.SubItems[5].Text);
				Assert.Equal("No symbols loaded", row.SubItems[7].Text);

				commands.UICommands["Build.Stop"].Execute();
				while (!main.OutputPanel.FormatOutput().Contains("The program has exited") && DateTime.Now < end)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Assert.Contains("The program has exited", main.OutputPanel.FormatOutput());
				Assert.False(ide.Debugger.IsDebugging);
			}
			finally
			{
				ide.Solution = null;
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				modules.Dispose();
				main.Dispose();
				System.IO.Directory.Delete(directory, true);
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
