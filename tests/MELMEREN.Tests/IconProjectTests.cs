using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode.Project;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// Icon projects in the IDE's main window: the palette beside the icon editor, File New, Save
	// and Open, and the question before a changed project closes.
	public class IconProjectTests
	{
		private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202;

		private static IProjectService Projects
		{
			get { return (IProjectService)XServiceManager.Services[typeof(IProjectService)]; }
		}

		private static IconCollection Icons(Project project)
		{
			IconCodeClass form = ProjectItemUtility.GetIconCodeClass(project);
			return ((IconCode)form.Members.Cast<object>().OfType<IconMethod>().Single().Code.Value).Icons;
		}

		/// <summary>
		/// Runs the action, answering the first dialog of the type name that opens meanwhile.
		/// </summary>
		private static void Answering(string dialog, Action<Form> answer, Action action)
		{
			using (Timer timer = new Timer())
			{
				timer.Interval = 50;
				timer.Tick += delegate
				{
					Form open = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == dialog);
					if (open == null)
						return;
					timer.Stop();
					answer(open);
				};
				timer.Start();
				action();
			}
		}

		/// <summary>
		/// The user settings keys the IDE's File New and Save change: the new-project dialog's
		/// folder and layout, the project service's recent projects and Save as folder.
		/// </summary>
		internal static readonly string[] ProjectSettingsKeys = { typeof(NewProjectForm).FullName, typeof(MELMEREN.IDE.Services.Implementations.IconCodeProjectService).FullName };

		/// <summary>
		/// Takes down the keys' values (and those of their subkeys) and returns what puts them
		/// back: the settings file is that of the machine's user, who should not find in it the
		/// folders of a test.
		/// </summary>
		internal static Action KeepingUserSettings(params string[] keyNames)
		{
			Action restore = null;
			foreach (string name in keyNames)
				restore += Restoring(XUserSettings.OpenKey(name));
			return restore;
		}

		private static Action Restoring(XUserSettings.Key key)
		{
			Dictionary<string, object> values = new Dictionary<string, object>(key.Values);
			Dictionary<string, Action> subKeys = key.SubKeys.ToDictionary(k => k.Key, k => Restoring(k.Value));
			return delegate
			{
				foreach (string name in key.Values.Keys.Union(values.Keys).ToArray())
				{
					object value;
					values.TryGetValue(name, out value);
					if (value is string[])
					{
						StringCollection items = new StringCollection();
						items.AddRange((string[])value);
						key.SetStringCollectionValue(name, items);
					}
					else
						key.SetValue(name, (string)value);
				}
				foreach (string name in key.SubKeys.Keys.ToArray())
				{
					if (subKeys.ContainsKey(name))
						subKeys[name]();
					else
						key.SubKeys.Remove(name);
				}
			};
		}

		private Action restoreSettings;

		private StandardWorkspace Start()
		{
			IdeStartTests.RegisterOnce();
			restoreSettings = KeepingUserSettings(ProjectSettingsKeys);
			StandardWorkspace main = Program.CreateMainWindow();
			main.Show();
			return main;
		}

		private void Stop(StandardWorkspace main)
		{
			if (Projects.CurrentProject != null)
				Projects.CurrentProject = null;
			XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
			XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
			main.Dispose();
			restoreSettings();
		}

		[Fact]
		public void IconDraggedFromThePaletteGoesIntoTheProgram()
		{
			StandardWorkspace main = Start();
			try
			{
				Projects.CreateNewProject(TemplateManager.Baltie3DApplicationTemplate);
				TabPage document = main.DocumentTabs.SelectedTab;
				TabControl palette = document.Controls.OfType<TabControl>().Single();
				Assert.Equal(new[] { "Baltie", "Control", "Numbers", "Operators", "Values" }, palette.TabPages.Cast<TabPage>().Select(p => p.Text));
				// A variable is called from its declaration, so the Values page holds no nameless call.
				Assert.DoesNotContain(((GlyphTableControl)palette.TabPages[4].Controls[0]).Commands, c => c is VariableCallCommand);
				palette.SelectedIndex = 2;
				GlyphTableControl numbers = (GlyphTableControl)palette.SelectedTab.Controls[0];
				Assert.Equal(11, numbers.GlyphsPerLine);
				BaltieEditorControl editor = document.Controls.OfType<BaltieEditorControl>().Single();
				IconCollection icons = Icons(Projects.CurrentProject);
				int count = icons.Count;

				// A press on the sixth number starts the drag; it is let go over the editor's
				// second row, in front of the method's end.
				Cursor.Position = new System.Drawing.Point(main.Right + 50, main.Bottom + 50);
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(numbers, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5 * numbers.EditorGridWidth + 5, 5, 0) });
				System.Drawing.Point client = new System.Drawing.Point(editor.AutoScrollMargin.Width + 5, editor.EditorGridHeight * 3 / 2);
				Cursor.Position = editor.PointToScreen(client);
				IntPtr lParam = (IntPtr)((client.Y << 16) | client.X);
				Message move = Message.Create(editor.Handle, WM_MOUSEMOVE, IntPtr.Zero, lParam);
				((IMessageFilter)editor.DragDropEngine).PreFilterMessage(ref move);
				Message up = Message.Create(editor.Handle, WM_LBUTTONUP, IntPtr.Zero, lParam);
				((IMessageFilter)editor.DragDropEngine).PreFilterMessage(ref up);

				Assert.Equal(count + 1, icons.Count);
				NumeralCommand five = Assert.IsType<NumeralCommand>(icons.ToArray()[0]);
				Assert.NotSame(numbers.Commands[5], five);
				Assert.Equal(numbers.Commands[5].GetName(), five.GetName());
				Assert.True(Projects.IsProjectDirty);
			}
			finally
			{
				Stop(main);
			}
		}

		// The palette's context menu opens the table design form; an available icon pressed there
		// shows as the selected command. (Refresh lists them with no profile chosen; a profile
		// asks for its template file.)
		[Fact]
		public void IconPressedInTheTableDesignFormIsTheSelectedCommand()
		{
			StandardWorkspace main = Start();
			try
			{
				Projects.CreateNewProject(TemplateManager.Baltie3DApplicationTemplate);
				TabControl palette = main.DocumentTabs.SelectedTab.Controls.OfType<TabControl>().Single();
				IconCommand pressed = null;
				IconCommand[] shown = null;
				Exception error = null;
				Answering("GlyphTableDesignForm", dialog =>
				{
					try
					{
						((Button)dialog.Controls.Find("btnRefresh", true).Single()).PerformClick();
						Func<string, GlyphTableControl> table = name => (GlyphTableControl)typeof(GlyphTableDesignForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
						pressed = table("commandsTableControl").Commands[0];
						typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
							.Invoke(table("commandsTableControl"), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
						shown = table("selectedCommandTableControl").Commands;
					}
					catch (Exception e)
					{
						error = e;
					}
					dialog.Close();
				}, () => palette.SelectedTab.Controls[0].ContextMenu.MenuItems[0].PerformClick());
				Assert.Null(error);
				Assert.Same(pressed, Assert.Single(shown));
			}
			finally
			{
				Stop(main);
			}
		}

		// A group pressed in the table design form's list marks every group of its name, also past
		// an empty cell of the list.
		[Fact]
		public void GroupPressedInTheTableDesignFormIsMarkedPastAnEmptyCell()
		{
			IdeStartTests.RegisterOnce();
			GraphicsTheme.Initialize();
			using (GlyphTableDesignForm form = new GlyphTableDesignForm())
			{
				GlyphTableControl list = (GlyphTableControl)typeof(GlyphTableDesignForm).GetField("listGroupsTableControl", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
				list.InitializeCells(new IconCommand[] { new BaltieGoCommand(), null, new BaltieGoCommand() }, 3);
				list.GlyphClicked = list.GetCellInfoAtCoordinate(0, 0).Glyph;
				MethodInfo finished = list.GetType().GetMethod("DragDropFinishedFunc", BindingFlags.Instance | BindingFlags.NonPublic);
				Assert.True(Task.Run(() => finished.Invoke(list, new object[] { new DragDropFinishedArgs(null, SpecialDragDropEffects.Cancel) })).Wait(10000));
				Assert.True(list.GetCellInfoAtCoordinate(2, 0).Glyph.IsSelected);
			}
		}

		// A new project's page shows over a debugger window's page that was selected before.
		[Fact]
		public void NewProjectPageIsShownOverADebuggerWindow()
		{
			StandardWorkspace main = Start();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			try
			{
				commands.UICommands["View.ThreadsWindow"].Execute();
				Projects.CreateNewProject(TemplateManager.Baltie3DApplicationTemplate);
				Assert.True(main.DocumentTabs.SelectedTab.Visible);
				Assert.False(main.DocumentTabs.TabPages["View.ThreadsWindow"].Visible);
			}
			finally
			{
				Stop(main);
			}
		}

		[Fact]
		public void NewProjectSavedByFileSaveOpensWithTheSameProgram()
		{
			string folder = Path.Combine(Path.GetTempPath(), "IconProject" + Guid.NewGuid().ToString("N"));
			StandardWorkspace main = Start();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			try
			{
				// File New: a new user is offered the projects folder under the home folder; an
				// empty name is refused; a template, a name and a folder of this system are taken.
				XUserSettings.OpenKey(typeof(NewProjectForm).FullName).SetValue("DefaultDirectory", "");
				string offered = null;
				bool refusedEmpty = false;
				Answering("NewProjectForm", dialog =>
				{
					NewProjectForm form = (NewProjectForm)dialog;
					offered = form.ProjectLocation;
					form.TemplateName = TemplateManager.Baltie2DApplicationTemplate;
					form.ProjectLocation = folder;
					form.ProjectName = "";
					refusedEmpty = !((Button)form.AcceptButton).Enabled;
					form.ProjectName = "Pupil";
					((Button)form.AcceptButton).PerformClick();
				}, () => commands.UICommands["File.New"].Execute());
				Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MELMEREN", "Projects"), offered);
				Assert.True(refusedEmpty);
				Project project = Projects.CurrentProject;
				Assert.Equal(TemplateManager.Baltie2DApplicationTemplate, ProjectItemUtility.GetIconCodeClass(project).TemplateName.Value);
				Assert.Equal("Pupil", project.Name);
				Assert.Equal("Pupil", main.DocumentTabs.SelectedTab.Text);
				Assert.False(Projects.IsProjectDirty);

				Icons(project).AddRange(IconCode.FromSourceString("Go,Number_Two,Literal"));
				Assert.True(Projects.IsProjectDirty);
				commands.UICommands["File.Save"].Execute();
				string file = project.FullName;
				Assert.StartsWith(folder, file);
				Assert.True(File.Exists(file));
				Assert.False(Projects.IsProjectDirty);

				// Opened anew (File Open after its dialog), the program is the same; the loader
				// reads a run of number icons as one number literal.
				Projects.CurrentProject = null;
				Assert.True(Projects.LoadProject(file));
				Project opened = Projects.CurrentProject;
				Assert.NotSame(project, opened);
				Assert.Equal("Pupil", opened.Name);
				IconCommand[] icons = Icons(opened).ToArray();
				Assert.Equal(new[] { "Go", "Literal", "Literal" }, icons.Select(c => c.GetName()));
				Assert.Equal("2", ((LiteralCommand)icons[1]).Text.Value);
				// The template's Baltie, the new project's character, is saved and the Go is its.
				Assert.Same(ProjectItemUtility.GetIconCodeClass(opened).Characters[0], ((CharacterCommand)icons[0]).Character);
				Assert.False(Projects.IsProjectDirty);
			}
			finally
			{
				Stop(main);
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void FileNewMakesAProjectOfTheEmptyTemplate()
		{
			// "C# Empty Application" makes a project of no items: it opens, with no icon program.
			StandardWorkspace main = Start();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			try
			{
				Answering("NewProjectForm", dialog =>
				{
					NewProjectForm form = (NewProjectForm)dialog;
					form.TemplateName = TemplateManager.CSharpEmptyApplication;
					form.ProjectLocation = Path.GetTempPath();
					form.ProjectName = "Empty";
					((Button)form.AcceptButton).PerformClick();
				}, () => commands.UICommands["File.New"].Execute());
				Assert.Equal("Empty", Projects.CurrentProject.Name);
				Assert.Equal(0, Projects.CurrentProject.ProjectItems.Count);
				Assert.Equal(0, main.DocumentTabs.TabCount);
			}
			finally
			{
				Stop(main);
			}
		}

		[Fact]
		public void SaveAsNamesTheProjectAfterItsNewFile()
		{
			string folder = Path.Combine(Path.GetTempPath(), "IconProject" + Guid.NewGuid().ToString("N"));
			string file = Path.Combine(folder, "Other.melproj");
			Directory.CreateDirectory(folder);
			StandardWorkspace main = Start();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			try
			{
				Projects.CreateNewProject(TemplateManager.Baltie3DApplicationTemplate);
				// The save dialog (Mono's own form) is given a file of another name.
				Answering("DialogForm", dialog =>
				{
					dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
					dialog.Controls.OfType<Button>().Single(b => b.Text == "Save").PerformClick();
				}, () => commands.UICommands["File.SaveAs"].Execute());
				Assert.True(File.Exists(file));
				Assert.Equal(file, Projects.CurrentProject.FullName);
				Assert.Equal("Other", Projects.CurrentProject.Name);
				Assert.Equal("Other", main.DocumentTabs.SelectedTab.Text);
				Assert.StartsWith("Other - ", main.Text);
			}
			finally
			{
				Stop(main);
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ChangedProjectIsOfferedToBeSavedBeforeTheWindowCloses()
		{
			StandardWorkspace main = Start();
			try
			{
				Projects.CreateNewProject(TemplateManager.Baltie3DApplicationTemplate);
				Project project = Projects.CurrentProject;
				Icons(project).AddRange(IconCode.FromSourceString("Go"));

				// Cancel keeps the window and the project; No closes both without saving.
				bool asked = false;
				Answering("MessageBoxForm", box => { asked = true; Click(box, "Cancel"); }, main.Close);
				Assert.True(asked);
				Assert.False(main.IsDisposed);
				Assert.Same(project, Projects.CurrentProject);
				Answering("MessageBoxForm", box => Click(box, "No"), main.Close);
				Assert.True(main.IsDisposed);
				Assert.Null(Projects.CurrentProject);
				Assert.False(project.IsSaved);
			}
			finally
			{
				Stop(main);
			}
		}

		private static void Click(Form box, string button)
		{
			box.Controls.OfType<Button>().Single(b => b.Text.Replace("&", "") == button).PerformClick();
		}
	}
}
