/*
 * Checks the IDE hub that the service manager returns after the shared one-time registration. It
 * covers which services the hub stands for, how the project service swaps the solution, and how
 * the project properties dialogs write back. It also covers the background job driver, the
 * settings tree, the options dialog, and which Build and Debugger commands depend on an open
 * solution. All tests share the same registered services. Each test that creates the main window
 * removes the application and status bar services and disposes the window in a finally block, and
 * tests that set a solution clear it again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.IDE.CodeNavigator;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Services.Implementations;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Project;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The start through IDEBackground: its hub services, the project service keeping the IDE's
	// solution, and the Build and Debugger menus following it.
	public class IdeBackgroundTests
	{
		/// <summary>
		/// Registration runs only once per test run, so every test gets the same IDEBackground
		/// instance and shares its state with the others.
		/// </summary>
		private static IDEBackground Start()
		{
			IdeStartTests.RegisterOnce();
			return (IDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
		}

		[Fact]
		public void StartRegistersTheHubWithItsParts()
		{
			IDEBackground ide = Start();
			// The hub itself serves as the solution service, while the navigator and debugger are
			// separate parts registered under their own interfaces.
			Assert.Same(ide, XServiceManager.Services[typeof(ISolutionService)]);
			Assert.Same(ide.CodeNavigator, XServiceManager.Services[typeof(ICodeNavigator)]);
			Assert.Same(ide.Debugger, XServiceManager.Services[typeof(IDebugger)]);
			Assert.NotNull(ide.Documents);
			Assert.True(((IClassBrowserIconService)XServiceManager.Services[typeof(IClassBrowserIconService)]).ImageList.Images.Count > 0);
			object projects = XServiceManager.Services[typeof(IProjectService)];
			// One IconCodeProjectService object is registered under both the general and the
			// icon-code project interfaces.
			Assert.IsType<IconCodeProjectService>(projects);
			Assert.Same(projects, XServiceManager.Services[typeof(IIconCodeProjectService)]);
		}

		[Fact]
		public void OpenProjectBecomesTheStartUpProjectOfTheIdesSolution()
		{
			IDEBackground ide = Start();
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			// This holds only when no earlier test left a solution open on the shared hub.
			Assert.Null(ide.Solution);

			Project project = new Project(null, "Pupil");
			project.ProjectItems.Add(new ProjectItem(project));
			int changes = 0;
			EventHandler counted = (s, e) => changes++;
			ide.SolutionChanged += counted;
			try
			{
				// Setting the current project wraps it in a new solution as its start-up project
				// and raises SolutionChanged. Clearing it drops the solution and raises the event
				// again, hence two changes.
				projects.CurrentProject = project;
				Assert.Same(project, ide.Solution.StartUpProject);
				Assert.Same(ide.Solution, project.Solution);
				projects.CurrentProject = null;
				Assert.Null(ide.Solution);
				Assert.Equal(2, changes);
			}
			finally
			{
				// Unhooked so that later tests on the shared hub do not keep incrementing this
				// counter.
				ide.SolutionChanged -= counted;
			}
		}

		// The project properties dialog writes its pages back on OK; the advanced options copy
		// between projects.
		[Fact]
		public void ProjectPropertiesGoBackIntoTheProject()
		{
			Start();
			Project project = new Project(null, "Pupil");
			project.ProjectItems.Add(new ProjectItem(project));
			project.Properties.AssemblyName = "Pupil";
			project.Properties.OutputType = OutputType.TypeLibrary;
			// A reference to the Windows Forms assembly, so the dialog has a reference object to
			// carry through unchanged.
			IReference reference = new MELMEREN.SourceCode.UserData.AssemblyReference(null, typeof(Form).Assembly.GetName());
			project.References.Add(reference);
			using (ProjectPropertiesForm form = new ProjectPropertiesForm(project))
			{
				form.Show();
				((Button)form.AcceptButton).PerformClick();
				// OK is pressed without touching any page, so the project must come back with the
				// same values and the very same reference object.
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
			Assert.Equal("Pupil", project.Properties.AssemblyName);
			Assert.Equal(OutputType.TypeLibrary, project.Properties.OutputType);
			Assert.Same(reference, Assert.Single(project.References.Cast<IReference>()));

			project.Properties.DefaultNamespace = "Pupil.Code";
			project.Properties.RunPostBuildEvent = RunPostBuildEvent.Always;
			Project other = new Project(null, "Other");
			using (ProjectAdvancedPropertiesForm form = new ProjectAdvancedPropertiesForm())
			{
				// FromProject fills the form from one project and ToProject writes it into
				// another, so the copy needs no shown dialog.
				form.FromProject(project);
				form.ToProject(other);
			}
			Assert.Equal("Pupil.Code", other.Properties.DefaultNamespace);
			Assert.Equal(RunPostBuildEvent.Always, other.Properties.RunPostBuildEvent);
		}

		// A new project from the default template becomes the IDE's solution, and its icon program
		// opens in the icon editor on a document tab; closing the project closes it.
		[Fact]
		public void NewProjectOpensItsIconProgramInTheEditor()
		{
			IDEBackground ide = Start();
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			// The finally block below removes the application and status bar services again and
			// disposes this window.
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				// Shown as the IDE shows it: the editor lets go of its message filter through its window.
				main.Show();
				// The default template yields exactly one document. Its only editor is the icon
				// editor, placed as the first control of the selected tab.
				projects.CreateNewProject();
				Project project = projects.CurrentProject;
				Assert.Same(project, ide.Solution.StartUpProject);
				IDocument document = Assert.Single(ide.Documents.Cast<IDocument>());
				BaltieEditorDocumentEditor editor = Assert.IsType<BaltieEditorDocumentEditor>(Assert.Single(document.Editors.Cast<object>()));
				Assert.Same(editor.BaltieEditorControl, main.DocumentTabs.SelectedTab.Controls[0]);
				Assert.NotEmpty(editor.BaltieEditorControl.Rows);
				// With the icon program freshly opened there is nothing to undo, so Undo is
				// present but disabled. After closing, its state falls back to None.
				Assert.Equal(ActionState.Disabled, commands.UICommands["Edit.Undo"].State);

				projects.CloseProject();
				// Processes pending window messages before checking the solution, documents and
				// tabs.
				Application.DoEvents();
				Assert.Null(ide.Solution);
				Assert.Empty(ide.Documents.Cast<IDocument>());
				Assert.Equal(0, main.DocumentTabs.TabCount);
				Assert.Equal(ActionState.None, commands.UICommands["Edit.Undo"].State);
			}
			finally
			{
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
		}

		/// <summary>
		/// A job driver that only counts its runs. It exposes starting and joining the worker, a
		/// direct call of the job routine, and the worker thread.
		/// </summary>
		private sealed class CountingJob : BackgroundJobDriver
		{
			public int Runs;

			protected override void OnWaiting() { }
			protected override void SignalTermination() { }
			protected override void JobInit() { }
			protected override void JobRun() { Runs++; }
			protected override void JobDone() { }
			/// <summary>
			/// Starts the worker and waits for it, so the run has happened when this returns.
			/// </summary>
			public void Run() { Start(); Join(); }
			/// <summary>
			/// Runs the job routine on whatever thread calls it, not on the worker.
			/// </summary>
			public void RunHere() { InternalCallRoutine(); }
			public System.Threading.Thread Worker { get { return JobThread; } }
		}

		// A job runs on its worker or, forced, on the caller's thread and returns; disposing it
		// ends the worker.
		[Fact]
		public void BackgroundJobRunsAndItsWorkerEndsOnDispose()
		{
			CountingJob job = new CountingJob();
			job.Run();
			// A separate background thread calls RunHere, so a hang cannot block longer than the
			// five-second join.
			System.Threading.Thread caller = new System.Threading.Thread(job.RunHere) { IsBackground = true };
			caller.Start();
			Assert.True(caller.Join(5000));
			// One run on the worker plus one forced on the caller's thread.
			Assert.Equal(2, job.Runs);
			job.Dispose();
			// The worker thread must end within five seconds of Dispose.
			Assert.True(job.Worker.Join(5000));
		}

		/// <summary>
		/// Counts commits, so the options test can see that OK commits a dirty page exactly once.
		/// </summary>
		private sealed class CountingPage : SettingsPageControl
		{
			public int Commits;

			protected internal override void OnCommit() { Commits++; }
		}

		// A hidden page gets no node in the options tree, and the visible pages after it still do.
		[Fact]
		public void SettingsTreeShowsTheVisiblePagesAfterAHiddenOne()
		{
			Start();
			using (SettingsControl control = new SettingsControl())
			{
				SettingsPageControl hidden = new SettingsPageControl();
				hidden.PageVisible = false;
				SettingsPageControl group = new SettingsPageControl();
				SettingsPageControl hiddenChild = new SettingsPageControl();
				hiddenChild.PageVisible = false;
				group.SettingsPageCollection.Add(hiddenChild);
				group.SettingsPageCollection.Add(new SettingsPageControl());
				control.SettingsPageCollection.Add(hidden);
				control.SettingsPageCollection.Add(group);
				// The tree is a private field of SettingsControl, read by reflection under its
				// field name.
				TreeView tree = (TreeView)typeof(SettingsControl).GetField("treeView1", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(control);
				// Only the group gets a root node, and under it only its visible child; hidden
				// pages and hidden children are both skipped.
				Assert.Equal(1, Assert.Single(tree.Nodes.Cast<TreeNode>()).Nodes.Count);
			}
		}

		// The options dialog shows the environment pages, commits the changed ones on OK and
		// leaves them to their group.
		[Fact]
		public void OptionsCommitTheEnvironmentPages()
		{
			Start();
			CountingPage page = new CountingPage();
			// The page is added to the shared environment group, so the finally block must take it
			// out again and dispose it itself.
			SettingsPageGroups.EnvironmentSettingsPageGroup.Add(page);
			try
			{
				using (EnvironmentOptionsForm form = new EnvironmentOptionsForm())
				{
					form.Show();
					page.IsDirty = true;
					((Button)form.AcceptButton).PerformClick();
				}
				Assert.Equal(1, page.Commits);
				// Disposing the dialog leaves the page alive, because it still belongs to the
				// group.
				Assert.False(page.IsDisposed);
			}
			finally
			{
				SettingsPageGroups.EnvironmentSettingsPageGroup.Remove(page);
				page.Dispose();
			}
		}

		[Fact]
		public void BuildAndDebuggerMenusFollowTheSolution()
		{
			IDEBackground ide = Start();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Assert.Same(main, ide.MainWindow);
				// Three groups of command names: general, Build, and debugging. Each name must
				// have both a command and a default action while the main window exists.
				string[][] expected =
				{
					new[] { "File.New", "File.Open", "File.Exit", "Edit.Properties", "View.Options", "WWW.SendFeedback" },
					new[] { "Build.BuildProject", "Build.Start", "Build.StartWithoutDebugging" },
					new[] { "Build.BreakAll", "Build.Stop", "Build.StepIn", "Build.StepOver", "Build.StepOut" },
				};
				foreach (string[] names in expected)
				{
					foreach (string name in names)
					{
						Assert.NotNull(commands.UICommands[name]);
						Assert.NotNull(commands.DefaultActions[name]);
					}
				}
				// The File menu in order, with the ampersand access-key markers stripped and "-"
				// standing for the separators.
				Assert.Equal(new[] { "New project", "Open project...", "Open C# file...", "-", "Save project", "Save project as...", "-", "Exit" },
					main.MainMenu.MenuItems[0].MenuItems.Cast<MenuItem>().Select(m => m.Text.Replace("&", "")));

				IUICommand start = commands.UICommands["Build.Start"];
				IUICommand step = commands.UICommands["Build.StepOver"];
				// Masking with IsAvailable ignores the other flags, such as visibility.
				Assert.Equal(ActionState.None, start.State & ActionState.IsAvailable);
				Assert.Equal(ActionState.None, step.State & ActionState.IsAvailable);
				// Any solution, even an empty one, makes Start and stepping available.
				ide.Solution = new Solution(null, "s");
				Assert.Equal(ActionState.IsAvailable, start.State & ActionState.IsAvailable);
				Assert.Equal(ActionState.IsAvailable, step.State & ActionState.IsAvailable);
				// The fourth top-level menu is Build; its third item is enabled once a solution
				// exists.
				Assert.True(main.MainMenu.MenuItems[3].MenuItems[2].Enabled);
				ide.Solution = null;
				Assert.Equal(ActionState.None, start.State & ActionState.IsAvailable);
			}
			finally
			{
				// Cleared again so that a failing assertion does not leave the shared hub holding
				// a solution.
				ide.Solution = null;
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
			// The default actions are gone once the main window is disposed.
			Assert.Null(commands.DefaultActions["Build.Start"]);
		}
	}
}
