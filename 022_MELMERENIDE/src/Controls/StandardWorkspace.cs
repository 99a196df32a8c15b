using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.IDE.Services;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.MenuManagement;
using MELMEREN.Windows.Forms.UICommandManagement;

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
			new string[] { "File", "File.Open", "", "File.Exit" },
			new string[] { "Edit", "Edit.Undo", "Edit.Redo", "", "Edit.Cut", "Edit.Copy", "Edit.Paste", "Edit.Delete", "",
				"Edit.SelectAll", "Edit.Deselect", "Edit.DeleteAll", "", "Edit.Find", "Edit.Replace" },
			new string[] { "View", "View.Fullscreen" },
			new string[] { "Help", "Help.Help" },
		};

		/// <summary>
		/// The commands on the toolbar.
		/// </summary>
		private static readonly string[] ToolbarLayout = new string[]
		{
			"Edit.Undo", "Edit.Redo", "", "Edit.Cut", "Edit.Copy", "Edit.Paste", "", "View.Fullscreen"
		};

		private readonly IUICommandContainerService commandService;
		private readonly MainMenu mainMenu;
		private readonly MenuExtender menuExtender;
		private readonly ToolBar toolBar;
		private readonly TabControl documentTabs;
		private readonly MenuBuilder menuBuilder;
		private readonly ToolbarBuilder toolbarBuilder;
		private readonly PrimitivePredicate isFullScreen = new PrimitivePredicate(false);

		/// <summary>
		/// Registers the window's own actions in the command service, then builds the menus and
		/// the toolbar with the icons of the menu icon service.
		/// </summary>
		public StandardWorkspace(IUICommandContainerService commandService, IMenuIconService menuIcons)
		{
			if (commandService == null) throw new ArgumentNullException("commandService");
			if (menuIcons == null) throw new ArgumentNullException("menuIcons");
			this.commandService = commandService;

			SuspendLayout();
			Text = ApplicationManager.ApplicationName;
			ClientSize = new Size(1000, 700);
			StartPosition = FormStartPosition.CenterScreen;

			documentTabs = new TabControl();
			documentTabs.Dock = DockStyle.Fill;
			Controls.Add(documentTabs);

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

		public MainMenu MainMenu
		{
			get { return mainMenu; }
		}

		public ToolBar ToolBar
		{
			get { return toolBar; }
		}

		/// <summary>
		/// The actions the window runs itself: leaving the IDE, switching to full screen and opening
		/// the application's help.
		/// </summary>
		private void RegisterDefaultActions()
		{
			ActionContainer actions = commandService.DefaultActions;
			actions.Add("File.Open", new ManualStateAction(new MethodInvoker(OpenFile)));
			actions.Add("File.Exit", new ManualStateAction(new MethodInvoker(Close)));
			actions.Add("View.Fullscreen", new AutomaticStateAction(PrimitivePredicate.True, isFullScreen, new MethodInvoker(ToggleFullScreen)));
			actions.Add("Help.Help", new ManualStateAction(new MethodInvoker(ApplicationManager.ShowHelp)));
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
		/// Opens a C# source file in the text code editor on a new document tab and activates it.
		/// </summary>
		public SourceFileDocumentEditor OpenDocument(string fileName)
		{
			SourceFileDocumentEditor editor = SourceFileDocumentEditor.Open(fileName);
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
		/// The command of a name, created on first use with its localized caption and its icon and
		/// bound to the service's action of the same name.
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
				command = new LocalizedDefaultUICommand(new LocalizedString("MELMEREN.IDE.Controls.StandardWorkspace." + name), name, Shortcut.None, commandService.Actions[name]);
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
				commandService.DefaultActions.Remove("File.Open");
				commandService.DefaultActions.Remove("File.Exit");
				commandService.DefaultActions.Remove("View.Fullscreen");
				commandService.DefaultActions.Remove("Help.Help");
				menuBuilder.Dispose();
				toolbarBuilder.Dispose();
				menuExtender.Dispose();
				isFullScreen.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
