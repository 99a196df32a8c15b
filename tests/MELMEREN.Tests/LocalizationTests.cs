using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// Every screen's text comes from LocalizationManager.GetString over the shipped string table.
	public class LocalizationTests
	{
		private static readonly Assembly Library = typeof(LocalizationManager).Assembly;

		[Fact]
		public void ShippedTableAnswersKeysAndFormatsArguments()
		{
			Assert.Equal("Copy", LocalizationManager.GetString(Library, "MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Copy"));
			Assert.Equal("More: 3", LocalizationManager.GetString(Library, "MELMEREN.Baltie4.Editor.Glyphs.Design.FindAndReplaceForm.lblOccurrence.More", 3));
		}

		[Fact]
		public void MissingKeyThrowsUnlessTheCallerAllowsIt()
		{
			Assert.Throws<LocalizationNotFoundException>(() => LocalizationManager.GetString(Library, "No.Such.Key"));
			Assert.Null(LocalizationManager.GetString(Library, "No.Such.Key", false));
		}

		// A command whose caption joins a localized text to a fixed one (as the text editor's
		// "Parameter info\tCtrl+Shift+Space") hears of a culture change after its caption was
		// shown, also when the joined text it was given has been collected since.
		[Fact]
		public void JoinedCaptionReportsACultureChangeAfterItsShownTextWasCollected()
		{
			MutableString caption = new LocalizedString(Library, "MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.Copy") + new ImmutableString("\tCtrl+C");
			CultureInfo culture = LocalizationManager.CurrentUICulture;
			using (LocalizedDefaultUICommand command = new LocalizedDefaultUICommand(caption, null))
			{
				int changes = 0;
				command.CaptionChanged += delegate { changes++; };
				string shown = null;
				Thread menu = new Thread(() => shown = string.Copy(command.Caption));
				menu.Start();
				menu.Join();
				Assert.Equal("Copy\tCtrl+C", shown);
				GC.Collect();
				GC.WaitForPendingFinalizers();
				GC.Collect();
				try
				{
					LocalizationManager.CurrentUICulture = new CultureInfo(culture.Name);
					Assert.Equal(1, changes);
				}
				finally
				{
					LocalizationManager.CurrentUICulture = culture;
				}
			}
		}

		// The dialogs the IDE's jobs open read all their texts from the table: File → Open of a
		// file that is no project (the handled-error dialog), File → New, View → Options with
		// each page selected, Build → Build project (the build dialog) and the icon editor's find
		// and replace. A key missing from the table throws, whether on the caller's stack or
		// through Application.ThreadException, where the forms send what their texts throw.
		[Fact]
		public void DialogsOfTheIdesJobsFindEveryKey()
		{
			IdeStartTests.RegisterOnce();
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			System.Action restoreSettings = IconProjectTests.KeepingUserSettings(IconProjectTests.ProjectSettingsKeys);
			List<string> thrown = new List<string>();
			List<string> titles = new List<string>();
			List<string> pages = new List<string>();
			ThreadExceptionEventHandler record = (sender, e) => thrown.Add(e.Exception.Message);
			// The modal dialogs are answered as a user would: the options after each page was
			// looked at, the error after it was read; the build dialog closes when the build ends.
			System.Windows.Forms.Timer user = new System.Windows.Forms.Timer();
			user.Interval = 50;
			user.Tick += delegate
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if (form == main || !form.Visible || titles.Contains(form.GetType().Name + ": " + form.Text))
						continue;
					titles.Add(form.GetType().Name + ": " + form.Text);
					if (form is EnvironmentOptionsForm)
					{
						TreeView tree = AllControls(form).OfType<TreeView>().Single();
						foreach (TreeNode node in AllNodes(tree.Nodes))
						{
							tree.SelectedNode = node;
							pages.Add(node.Text);
						}
						form.Close();
					}
					else if (form is HandledExceptionForm)
					{
						form.Close();
					}
					else if (form is NewProjectForm)
					{
						((NewProjectForm)form).ProjectLocation = System.IO.Path.GetTempPath();
						((NewProjectForm)form).ProjectName = "Keys" + System.Guid.NewGuid().ToString("N");
						((Button)form.AcceptButton).PerformClick();
					}
				}
			};
			string notAProject = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(notAProject, "not a project");
			Application.ThreadException += record;
			try
			{
				main.Show();
				user.Start();
				projects.LoadProject(notAProject);
				commands.UICommands["File.New"].Execute();
				commands.UICommands["View.Options"].Execute();
				commands.UICommands["Build.BuildProject"].Execute();
				BaltieEditorControl editor = (BaltieEditorControl)main.DocumentTabs.SelectedTab.Controls[0];
				editor.FindAndReplaceStrategy.Find();
				Application.DoEvents();
				FindAndReplaceForm find = Application.OpenForms.OfType<FindAndReplaceForm>().Single(f => f.Owner == main);
				string findTitle = find.Text;
				editor.FindAndReplaceStrategy.Replace();
				Application.DoEvents();
				string replaceTitle = find.Text;
				find.Close();

				Assert.Empty(thrown);
				Assert.Contains("HandledExceptionForm: Bad file formant", titles);
				Assert.Contains("EnvironmentOptionsForm: Options", titles);
				Assert.Contains("Icon editor", pages);
				Assert.Contains("General", pages);
				Assert.Contains("CompileSolutionModalForm: Compiling...", titles);
				Assert.Equal("Find", findTitle);
				Assert.Equal("Find and replace", replaceTitle);
			}
			finally
			{
				Application.ThreadException -= record;
				user.Dispose();
				((MELMEREN.IDE.Services.Implementations.AbstractProjectServiceAdapter)projects).IsProjectDirty = false;
				projects.CloseProject();
				ide.Solution = null;
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
				System.IO.File.Delete(notAProject);
				restoreSettings();
			}
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in AllControls(child))
					yield return grandChild;
			}
		}

		private static IEnumerable<TreeNode> AllNodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode child in AllNodes(node.Nodes))
					yield return child;
			}
		}
	}
}
