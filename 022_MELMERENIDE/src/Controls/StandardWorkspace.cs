using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE.Actions;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Services.Implementations;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.MenuManagement;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// The main window of the IDE. Its menus and toolbar are built from UI commands named as in
	/// the menu icon strip ("File.Exit", "Edit.Undo" ...); each command runs the action of that
	/// name in the UI command container service, so the active editor's actions (set there as
	/// the override provider) answer the Edit commands, and the window's own default actions
	/// answer the rest. Below them lies the document area; the status bar adds itself at the
	/// bottom when the status bar service is created over this window.
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.StandardWorkspace")]
	public class StandardWorkspace : PersistForm
	{
		/// <summary>
		/// The menus in order, each with its command names; an empty name is a separator.
		/// </summary>
		private static readonly string[][] MenuLayout = new string[][]
		{
			new string[] { "File", "File.New", "File.Open", "File.OpenFile", "", "File.Save", "File.SaveAs", "", "File.Exit" },
			new string[] { "Edit", "Edit.Undo", "Edit.Redo", "", "Edit.Cut", "Edit.Copy", "Edit.Paste", "Edit.Delete", "",
				"Edit.SelectAll", "Edit.Deselect", "Edit.DeleteAll", "", "Edit.Find", "Edit.Replace", "", "Edit.Properties" },
			new string[] { "View", "View.Fullscreen", "View.ObjectBrowser", "", "View.OutputWindow", "View.BreakpointsWindow", "View.StackCallWindow",
				"View.ThreadsWindow", "View.ModulesWindow", "View.WatchLocalsWindow", "View.WatchThisWindow", "", "View.Options" },
			new string[] { "Build", "Build.BuildProject", "", "Build.Start", "Build.StartWithoutDebugging" },
			new string[] { "Debugger", "Build.BreakAll", "Build.Stop", "", "Build.StepIn", "Build.StepOver", "Build.StepOut" },
			new string[] { "WWW", "WWW.SendFeedback" },
			new string[] { "Help", "Help.Help" },
		};

		/// <summary>
		/// The commands whose actions the window registers itself.
		/// </summary>
		private static readonly string[] DefaultActionNames = new string[]
		{
			"File.New", "File.Open", "File.OpenFile", "File.Save", "File.SaveAs", "File.Exit", "Edit.Properties", "View.Fullscreen", "View.ObjectBrowser", "View.Options", "WWW.SendFeedback",
			"Help.Help", "Build.BuildProject", "Build.Start", "Build.StartWithoutDebugging",
			"Build.BreakAll", "Build.Stop", "Build.StepIn", "Build.StepOver", "Build.StepOut",
			"View.OutputWindow", "View.BreakpointsWindow", "View.StackCallWindow", "View.ThreadsWindow", "View.ModulesWindow",
			"View.WatchLocalsWindow", "View.WatchThisWindow"
		};

		/// <summary>
		/// The debugger's windows the View menu opens on a tab of the document area, by command.
		/// </summary>
		private static readonly object[][] DebuggerWindows = new object[][]
		{
			new object[] { "View.StackCallWindow", typeof(DebuggerStackCallControlPanel) },
			new object[] { "View.ThreadsWindow", typeof(DebuggerThreadControlPanel) },
			new object[] { "View.ModulesWindow", typeof(DebuggerModulesControl) },
			new object[] { "View.WatchLocalsWindow", typeof(DebuggerWatchLocalsControl) },
			new object[] { "View.WatchThisWindow", typeof(DebuggerWatchThisControl) },
		};

		/// <summary>
		/// The commands on the toolbar.
		/// </summary>
		private static readonly string[] ToolbarLayout = new string[]
		{
			"File.New", "File.Open", "", "Edit.Undo", "Edit.Redo", "", "Edit.Cut", "Edit.Copy", "Edit.Paste", "", "Build.Start", "Build.BreakAll", "Build.Stop",
			"", "Build.StepIn", "Build.StepOver", "Build.StepOut", "", "View.Fullscreen"
		};

		/// <summary>
		/// The keys of the commands, as the library's editors give them (StructureControl's edit
		/// commands, the icon editor's find and replace); the active editor's actions answer them.
		/// </summary>
		private static readonly Dictionary<string, Shortcut> Shortcuts = new Dictionary<string, Shortcut>
		{
			{ "Edit.Undo", Shortcut.CtrlZ }, { "Edit.Redo", Shortcut.CtrlY }, { "Edit.Cut", Shortcut.CtrlX }, { "Edit.Copy", Shortcut.CtrlC },
			{ "Edit.Paste", Shortcut.CtrlV }, { "Edit.Find", Shortcut.CtrlF }, { "Edit.Replace", Shortcut.CtrlH },
		};

		private readonly IUICommandContainerService commandService;
		private readonly MainMenu mainMenu;
		private readonly MenuExtender menuExtender;
		private readonly ToolBar toolBar;
		private readonly TabControl documentTabs;
		private readonly DebuggerOutputControlPanel outputPanel;
		private readonly DebuggerBreakpointControl breakpointPanel;
		private readonly MELMEREN.IDE.Debugger.IDebugger debugger;
		private readonly MenuBuilder menuBuilder;
		private readonly ToolbarBuilder toolbarBuilder;
		private readonly PrimitivePredicate isFullScreen = new PrimitivePredicate(false);
		private readonly IIDEBackground ide;
		private readonly IProjectService projectService;
		private readonly PrimitivePredicate hasSolution = new PrimitivePredicate(false);
		private ActionContainer iconProgramActions;
		private TabPage iconProgramPage;
		private MethodInvoker showPasteState;

		/// <summary>
		/// Registers the window's own actions in the command service, then builds the menus and
		/// the toolbar with the icons of the menu icon service.
		/// </summary>
		public StandardWorkspace(IUICommandContainerService commandService, IMenuIconService menuIcons)
		{
			if (commandService == null) throw new ArgumentNullException("commandService");
			if (menuIcons == null) throw new ArgumentNullException("menuIcons");
			this.commandService = commandService;
			ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			if (ide == null) throw new InvalidOperationException("IDEBackground is not registered.");
			ide.SolutionChanged += new EventHandler(ide_SolutionChanged);
			projectService = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			if (projectService == null) throw new InvalidOperationException("No project service is registered.");
			projectService.ProjectChanged += new EventHandler(projectService_ProjectChanged);
			projectService.ClosingProject += new CancelEventHandler(projectService_ClosingProject);
			hasSolution.Value = ide.Solution != null;

			SuspendLayout();
			Text = ApplicationManager.ApplicationName;
			ClientSize = new Size(1000, 700);
			StartPosition = FormStartPosition.CenterScreen;

			documentTabs = new TabControl();
			documentTabs.Dock = DockStyle.Fill;
			Controls.Add(documentTabs);

			// The debugger's output (what the debugged program writes, its exit) below the documents.
			System.Windows.Forms.Splitter outputSplitter = new System.Windows.Forms.Splitter();
			outputSplitter.Dock = DockStyle.Bottom;
			Controls.Add(outputSplitter);
			outputPanel = new DebuggerOutputControlPanel();
			outputPanel.Dock = DockStyle.Bottom;
			outputPanel.Height = 150;
			Controls.Add(outputPanel);
			// The debugger's breakpoints, as the editors' gutter clicks and F9 toggle them, below the output.
			System.Windows.Forms.Splitter breakpointSplitter = new System.Windows.Forms.Splitter();
			breakpointSplitter.Dock = DockStyle.Bottom;
			Controls.Add(breakpointSplitter);
			breakpointPanel = new DebuggerBreakpointControl();
			breakpointPanel.Dock = DockStyle.Bottom;
			breakpointPanel.Height = 120;
			Controls.Add(breakpointPanel);
			debugger = (MELMEREN.IDE.Debugger.IDebugger)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Debugger.IDebugger)];
			if (debugger != null) debugger.OutputListeners.Add(outputPanel);

			toolBar = new ToolBar();
			toolBar.Appearance = ToolBarAppearance.Flat;
			toolBar.Dock = DockStyle.Top;
			toolBar.ShowToolTips = true;
			Controls.Add(toolBar);

			mainMenu = new MainMenu();
			Menu = mainMenu;
			menuExtender = new MenuExtender();
			menuExtender.ImageList = menuIcons.Icons.ImageList;
			ResumeLayout(false);

			RegisterDefaultActions();

			MenuTemplate menus = new MenuTemplate();
			foreach (string[] menu in MenuLayout)
			{
				MenuTemplate items = new MenuTemplate();
				for (int i = 1; i < menu.Length; i++)
				{
					items.Add(CreateItem(menu[i]));
				}
				menus.Add(new MenuTemplateSubmenu(LocalizationManager.GetString("MELMEREN.IDE.Controls.StandardWorkspace.Menu." + menu[0]), items));
			}
			menuBuilder = new MenuBuilder(mainMenu, 0, menuExtender, menuIcons.Icons.NameMap, menus);
			// The Edit menu offers the icon editor's Paste as its context menu does, as it opens.
			mainMenu.MenuItems[1].Popup += delegate { if (showPasteState != null) showPasteState(); };

			MenuTemplate buttons = new MenuTemplate();
			foreach (string name in ToolbarLayout)
			{
				buttons.Add(CreateItem(name));
			}
			toolbarBuilder = new ToolbarBuilder(toolBar, menuIcons.Icons);
			toolbarBuilder.Template = buttons;
		}

		/// <summary>
		/// The tabs that show the open documents' editors.
		/// </summary>
		public TabControl DocumentTabs
		{
			get { return documentTabs; }
		}

		/// <summary>
		/// The panel that shows the debugger's output.
		/// </summary>
		public DebuggerOutputControlPanel OutputPanel
		{
			get { return outputPanel; }
		}

		/// <summary>
		/// The panel that lists the debugger's breakpoints.
		/// </summary>
		public DebuggerBreakpointControl BreakpointPanel
		{
			get { return breakpointPanel; }
		}

		public MainMenu MainMenu
		{
			get { return mainMenu; }
		}

		public ToolBar ToolBar
		{
			get { return toolBar; }
		}

		/// <summary>
		/// The actions the window runs itself: a new project from a template, opening a project,
		/// saving it to its file or another, leaving the IDE, the open project's properties, switching to full screen, the
		/// options, sending feedback, opening the application's help; building, running and
		/// debugging the IDE's solution and the debugger's break, stop and steps (these while there
		/// is a solution); showing the debugger's windows.
		/// </summary>
		private void RegisterDefaultActions()
		{
			ActionContainer actions = commandService.DefaultActions;
			actions.Add("File.New", new ManualStateAction(new MethodInvoker(NewProject)));
			actions.Add("File.Open", new ManualStateAction(delegate { projectService.LoadProject(); }));
			actions.Add("File.OpenFile", new ManualStateAction(new MethodInvoker(OpenFile)));
			actions.Add("File.Save", new AutomaticStateAction(hasSolution, delegate { projectService.SaveProject(); ShowProjectName(); }));
			actions.Add("File.SaveAs", new AutomaticStateAction(hasSolution, delegate { projectService.SaveProjectAs(); ShowProjectName(); }));
			actions.Add("File.Exit", new ManualStateAction(new MethodInvoker(Close)));
			actions.Add("Edit.Properties", new AutomaticStateAction(hasSolution, new MethodInvoker(ShowProjectProperties)));
			actions.Add("View.Fullscreen", new AutomaticStateAction(PrimitivePredicate.True, isFullScreen, new MethodInvoker(ToggleFullScreen)));
			actions.Add("View.ObjectBrowser", new ManualStateAction(new MethodInvoker(ShowObjectBrowser)));
			actions.Add("View.Options", new ManualStateAction(new MethodInvoker(ShowOptions)));
			actions.Add("WWW.SendFeedback", new ManualStateAction(delegate { ((IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)]).ShowFeedback(); }));
			actions.Add("Help.Help", new ManualStateAction(new MethodInvoker(ApplicationManager.ShowHelp)));
			actions.Add("Build.BuildProject", new AutomaticStateAction(hasSolution, delegate { ide.Solution.SolutionBuild.Build(); }));
			actions.Add("Build.Start", new AutomaticStateAction(hasSolution, delegate { ide.Solution.SolutionBuild.Debug(); }));
			actions.Add("Build.StartWithoutDebugging", new AutomaticStateAction(hasSolution, delegate { ide.Solution.SolutionBuild.Run(); }));
			actions.Add("Build.BreakAll", new AutomaticStateAction(hasSolution, delegate { ide.Debugger.Break(); }));
			actions.Add("Build.Stop", new AutomaticStateAction(hasSolution, delegate { ide.Debugger.Stop(); }));
			actions.Add("Build.StepIn", new AutomaticStateAction(hasSolution, delegate { ide.Debugger.StepInto(); }));
			actions.Add("Build.StepOver", new AutomaticStateAction(hasSolution, delegate { ide.Debugger.StepOver(); }));
			actions.Add("Build.StepOut", new AutomaticStateAction(hasSolution, delegate { ide.Debugger.StepOut(); }));
			actions.Add("View.OutputWindow", new ManualStateAction(delegate { outputPanel.Visible = true; outputPanel.Focus(); }));
			actions.Add("View.BreakpointsWindow", new ManualStateAction(delegate { breakpointPanel.Visible = true; breakpointPanel.Focus(); }));
			foreach (object[] window in DebuggerWindows)
			{
				string name = (string)window[0];
				Type type = (Type)window[1];
				actions.Add(name, new ManualStateAction(delegate { ShowDebuggerWindow(name, type); }));
			}
		}

		/// <summary>
		/// Selects the tab of the debugger's window of the command, made on first use.
		/// </summary>
		private void ShowDebuggerWindow(string name, Type type)
		{
			TabPage page = documentTabs.TabPages[name];
			if (page == null)
			{
				page = new TabPage(LocalizationManager.GetString("MELMEREN.IDE.Controls.StandardWorkspace." + name));
				page.Name = name;
				Control window = (Control)Activator.CreateInstance(type);
				window.Dock = DockStyle.Fill;
				page.Controls.Add(window);
				documentTabs.TabPages.Add(page);
			}
			documentTabs.SelectedTab = page;
		}

		/// <summary>
		/// The properties of the solution's start-up project.
		/// </summary>
		private void ShowProjectProperties()
		{
			if (ide.Solution.StartUpProject == null)
				return;
			using (ProjectPropertiesForm form = new ProjectPropertiesForm(ide.Solution.StartUpProject))
			{
				form.ShowDialog(this);
			}
		}

		private void ShowOptions()
		{
			using (EnvironmentOptionsForm form = new EnvironmentOptionsForm())
			{
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Asks for the template, name and location of a new project, makes the project from the
		/// template and names its file after it in that location.
		/// </summary>
		private void NewProject()
		{
			using (NewProjectForm form = new NewProjectForm())
			{
				form.FileExtension = IconCodeProjectService.ProjectFileExtension;
				form.TemplateName = projectService.DefaultTemplateName;
				if (form.ShowDialog(this) == DialogResult.OK && projectService.CreateNewProject(form.TemplateName))
				{
					AbstractProjectServiceAdapter projects = (AbstractProjectServiceAdapter)projectService;
					projects.UpdateProjectFileName(System.IO.Path.ChangeExtension(form.ProjectName, form.FileExtension), form.ProjectLocation, form.ProjectName);
					projects.IsProjectDirty = false;
					ShowProjectName();
				}
			}
		}

		/// <summary>
		/// The icon program's tab shows the project's name, as File New gave it or Save as took it
		/// from the file.
		/// </summary>
		private void ShowProjectName()
		{
			if (iconProgramPage != null)
				iconProgramPage.Text = projectService.CurrentProject.Name;
		}

		/// <summary>
		/// Before the project closes (for a new one, another one opened, or with the window), a
		/// changed project is offered to be saved; Cancel keeps it open.
		/// </summary>
		private void projectService_ClosingProject(object sender, CancelEventArgs e)
		{
			if (e.Cancel || !projectService.IsProjectDirty)
				return;
			switch (MessageBox.Show(this, LocalizationManager.GetString("MELMEREN.IDE.Controls.StandardWorkspace.SaveChanges", projectService.CurrentProject.Name),
				ApplicationManager.ApplicationName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					e.Cancel = !projectService.SaveProject();
					break;
				case DialogResult.Cancel:
					e.Cancel = true;
					break;
			}
		}

		/// <summary>
		/// The open project closes with the window, a changed one offered to be saved first.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (projectService.CurrentProject != null && !projectService.CloseProject())
				e.Cancel = true;
			base.OnClosing(e);
		}

		private void ide_SolutionChanged(object sender, EventArgs e)
		{
			hasSolution.Value = ide.Solution != null;
		}

		/// <summary>
		/// The documents of the previous project close; the icon program of the new one opens.
		/// </summary>
		private void projectService_ProjectChanged(object sender, EventArgs e)
		{
			CloseDocuments();
			if (projectService.CurrentProject != null)
			{
				OpenIconProgram(projectService.CurrentProject);
			}
		}

		/// <summary>
		/// Opens the project's icon program in the icon editor on a new document tab and activates
		/// it; the editor's own operations answer the Edit menu. Null when the project has no icon
		/// program.
		/// </summary>
		public BaltieEditorDocumentEditor OpenIconProgram(MELMEREN.SourceCode.Project.Project project)
		{
			MELMEREN.SourceCode.Project.ProjectItem item = ProjectItemUtility.GetIconCodeProjectItem(project);
			IconCodeClass iconCodeClass = ProjectItemUtility.GetIconCodeClass(item);
			if (iconCodeClass == null)
			{
				return null;
			}
			Document document = new Document(item);
			ide.Documents.Add(document);
			BaltieEditorControl control = new BaltieEditorControl();
			TabPage page = iconProgramPage = new TabPage(project.Name);
			control.Dock = DockStyle.Fill;
			page.Controls.Add(control);
			documentTabs.TabPages.Add(page);
			documentTabs.SelectedTab = page;
			control.CommandManager = new CommandManager();
			control.LoadCode(RootNamespaceGlyphCodeProvider.CreateProvider(item.RootNamespace));
			Control palette = CreatePalette(iconCodeClass.Template, control);
			palette.Dock = DockStyle.Right;
			page.Controls.Add(palette);
			BaltieEditorDocumentEditor editor = new BaltieEditorDocumentEditor(document, control, iconCodeClass);
			document.Editors.Add(editor);

			iconProgramActions = new ActionContainer();
			iconProgramActions.Add("Edit.Undo", new CommandManagerUndoAction(control.CommandManager));
			iconProgramActions.Add("Edit.Redo", new CommandManagerRedoAction(control.CommandManager));
			iconProgramActions.Add("Edit.Cut", new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Cut); }));
			iconProgramActions.Add("Edit.Copy", new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Copy); }));
			ManualStateAction paste = new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Paste); });
			iconProgramActions.Add("Edit.Paste", paste);
			// Paste is offered while the clipboard holds something to paste.
			showPasteState = delegate { paste.State = control.ClipboardEngine.CanPaste() ? ActionState.Enabled : ActionState.Disabled; };
			showPasteState();
			iconProgramActions.Add("Edit.Delete", new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Delele); }));
			iconProgramActions.Add("Edit.SelectAll", new ManualStateAction(new MethodInvoker(control.SelectAll)));
			iconProgramActions.Add("Edit.Deselect", new ManualStateAction(new MethodInvoker(control.Deselect)));
			iconProgramActions.Add("Edit.DeleteAll", new ManualStateAction(new MethodInvoker(control.RemoveAllGlyphs)));
			iconProgramActions.Add("Edit.Find", new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Find); }));
			iconProgramActions.Add("Edit.Replace", new ManualStateAction(delegate { control.ProcessCommand(BaltieEditorControl.EditorCommand.Replace); }));
			commandService.SetOverrideActionProvider(iconProgramActions);
			// Given the focus again (after a C# file's editor), the editor's actions answer again.
			control.Enter += delegate { if (iconProgramActions != null) commandService.SetOverrideActionProvider(iconProgramActions); };
			editor.Activate();
			return editor;
		}

		/// <summary>
		/// The icon palette beside the icon editor: a page for each command placement of the
		/// template's table panel (those of the template, then the user's own of its category),
		/// each a glyph table of the placement's commands, with its character commands from the
		/// character offset on, as many to a line as it says. An icon dragged from a table goes
		/// into the editor; the tables' context menu opens the table design form on the template.
		/// </summary>
		private TabControl CreatePalette(Template template, BaltieEditorControl editor)
		{
			TabControl palette = new TabControl();
			ContextMenu menu = new ContextMenu();
			menu.MenuItems.Add(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.GlyphTableDesignForm.Text") + "...",
				delegate { DesignPaletteTable((GlyphTableControl)menu.SourceControl, template); });
			List<Template.CommandPlacementValue> placements = new List<Template.CommandPlacementValue>();
			if (template.ProjectTemplate.TablePanel.CommandPlacement != null)
				placements.AddRange(template.ProjectTemplate.TablePanel.CommandPlacement);
			placements.AddRange(template.GetUserCommandPlacements());
			int width = 0;
			foreach (Template.CommandPlacementValue placement in placements)
			{
				List<IconCommand> commands = new List<IconCommand>(placement.Commands);
				if (placement.CharacterCommandNames != null)
					commands.InsertRange(Math.Min(placement.CharacterOffset, commands.Count), placement.CharacterCommands);
				GlyphTableControl table = new GlyphTableControl();
				table.AutoSize = false;
				table.Dock = DockStyle.Fill;
				table.SimpleDragDropController = editor.SimpleDragDropController;
				table.ContextMenu = menu;
				table.InitializeCells(commands.ToArray(), Math.Max(placement.CommandsPerLine, 1));
				TabPage page = new TabPage(placement.Identifier);
				page.Controls.Add(table);
				palette.TabPages.Add(page);
				width = Math.Max(width, table.GlyphsPerLine * table.EditorGridWidth);
			}
			palette.Width = width + 24;
			return palette;
		}

		/// <summary>
		/// Opens the table design form on the template and its category; on OK the palette's
		/// table shows the designed commands.
		/// </summary>
		private void DesignPaletteTable(GlyphTableControl table, Template template)
		{
			using (GlyphTableDesignForm form = new GlyphTableDesignForm())
			{
				form.CurrentTemplate = template.Name;
				form.CurrentCategory = template.Category;
				if (form.ShowDialog(this) == DialogResult.OK && form.GlyphsPerLine > 0)
					table.InitializeCells(form.Commands, form.GlyphsPerLine);
			}
		}

		/// <summary>
		/// Closes every document tab and the IDE's documents with their editors.
		/// </summary>
		private void CloseDocuments()
		{
			if (iconProgramActions != null)
			{
				commandService.ResetOverrideActionProvider();
				iconProgramActions.Dispose();
				iconProgramActions = null;
				showPasteState = null;
			}
			iconProgramPage = null;
			System.Collections.ArrayList documents = new System.Collections.ArrayList();
			foreach (IDocument document in ide.Documents)
			{
				documents.Add(document);
			}
			foreach (IDocument document in documents)
			{
				// The icon editor lets go of its code first, so the code's background updater no
				// longer calls into the closed editor.
				foreach (IDocumentEditor editor in document.Editors)
				{
					if (editor is BaltieEditorDocumentEditor)
						((BaltieEditorDocumentEditor)editor).BaltieEditorControl.LoadCode(null);
				}
				ide.Documents.Remove(document);
				document.Dispose();
			}
			// No page stays selected while the pages go (Mono's tab control would look up the gone
			// selected page when the focus moves on).
			documentTabs.SelectedIndex = -1;
			System.Collections.ArrayList pages = new System.Collections.ArrayList(documentTabs.TabPages);
			foreach (TabPage page in pages)
			{
				// The debugger's windows stay; they let go of the project themselves. Mono's tab
				// control leaves shown the page it deselects for none, and would draw it over the
				// next page selected, so they are hidden.
				if (!page.Name.StartsWith("View.", StringComparison.Ordinal))
					page.Dispose();
				else
					page.Hide();
			}
		}

		/// <summary>
		/// Asks for a C# source file and opens it in a document tab.
		/// </summary>
		private void OpenFile()
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Filter = "C# (*.cs)|*.cs";
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					OpenDocument(dialog.FileName);
				}
			}
		}

		/// <summary>
		/// Opens a C# source file as one of the IDE's documents, in the text code editor on a new
		/// document tab, and activates it.
		/// </summary>
		public SourceFileDocumentEditor OpenDocument(string fileName)
		{
			SourceFileDocumentEditor editor = SourceFileDocumentEditor.Open(fileName);
			ide.Documents.Add(editor.Document);
			TabPage page = new TabPage(System.IO.Path.GetFileName(fileName));
			editor.TextCodeEditor.Dock = DockStyle.Fill;
			// While the editor has the focus, the Edit commands run its actions.
			editor.TextCodeEditor.Enter += delegate { commandService.SetOverrideActionProvider(editor.TextCodeEditor.UIActions); };
			editor.TextCodeEditor.Leave += delegate { commandService.ResetOverrideActionProvider(); };
			page.Controls.Add(editor.TextCodeEditor);
			documentTabs.TabPages.Add(page);
			documentTabs.SelectedTab = page;
			editor.Activate();
			return editor;
		}

		private void ToggleFullScreen()
		{
			IsFullScreen = !IsFullScreen;
			isFullScreen.Value = IsFullScreen;
		}

		/// <summary>
		/// Shows the object browser, a window owned by this one, with the current project's
		/// references added as the editor's "show in object browser" does.
		/// </summary>
		private void ShowObjectBrowser()
		{
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			if (projects != null && projects.CurrentProject != null)
				ObjectBrowser.ObjectBrowser.Instance.AddReferences(projects.CurrentProject.References);
			ObjectBrowser.ObjectBrowser.Instance.Show(this);
		}

		/// <summary>
		/// The command of a name, created on first use with its localized caption, its key and its
		/// icon and bound to the service's action of the same name.
		/// </summary>
		private MenuTemplateItem CreateItem(string name)
		{
			if (name.Length == 0)
			{
				return MenuTemplateSeparator.DefaultInstance;
			}
			UICommandContainer commands = commandService.UICommands;
			IUICommand command = commands[name];
			if (command == null)
			{
				Shortcut shortcut;
				Shortcuts.TryGetValue(name, out shortcut);
				command = new LocalizedDefaultUICommand(new LocalizedString("MELMEREN.IDE.Controls.StandardWorkspace." + name), name, shortcut, commandService.Actions[name]);
				commands.Add(name, command);
			}
			return new MenuTemplateCommand(command);
		}

		/// <summary>
		/// The window's own actions leave the command service with it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseDocuments();
				foreach (string name in DefaultActionNames)
				{
					commandService.DefaultActions.Remove(name);
				}
				ide.SolutionChanged -= new EventHandler(ide_SolutionChanged);
				projectService.ProjectChanged -= new EventHandler(projectService_ProjectChanged);
				projectService.ClosingProject -= new CancelEventHandler(projectService_ClosingProject);
				hasSolution.Dispose();
				menuBuilder.Dispose();
				toolbarBuilder.Dispose();
				menuExtender.Dispose();
				isFullScreen.Dispose();
				if (debugger != null) debugger.OutputListeners.Remove(outputPanel);
			}
			base.Dispose(disposing);
		}
	}
}
