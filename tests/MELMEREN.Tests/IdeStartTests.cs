/*
 * Runs the IDE's service registration once for the whole test run and checks what it leaves
 * behind. Each core service must be findable and initialized, and code style settings must survive
 * a partial change. The main window's menus must be built from command names, with the Edit
 * commands routed to an editor's actions. A C# file must open into the text code editor, and the
 * download worker must deliver a file or keep its failure. Tests that create the main window
 * remove the services it registered and dispose it in finally, after which its default actions are
 * gone.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.UICommandManagement;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// The IDE's start registers its services and builds the main window's menus from named commands.
	public class IdeStartTests
	{
		/// <summary>
		/// Guards the flag so that parallel tests call Program.RegisterServices only once; the
		/// other test classes also go through RegisterOnce.
		/// </summary>
		private static readonly object gate = new object();
		private static bool registered;

		internal static void RegisterOnce()
		{
			lock (gate)
			{
				if (!registered)
				{
					Program.RegisterServices();
					registered = true;
				}
			}
		}

		[Fact]
		public void StartLeavesEachServiceFindableAndInitialized()
		{
			RegisterOnce();
			Type[] types = { typeof(IMenuIconService), typeof(IResourceService), typeof(IPropertyService), typeof(MELMEREN.SourceCode.ICodeStyleService),
				typeof(IColorNameService), typeof(IFontsAndColorsService), typeof(IImageEditorService),
				typeof(IDemoUnavailableFunctionNotifierService), typeof(IErrorReportingService), typeof(IUICommandContainerService) };
			foreach (Type type in types)
			{
				object service = XServiceManager.Services[type];
				// The type name is passed as the assertion message, so a failure names the
				// service.
				Assert.True(type.IsInstanceOfType(service), type.Name);
				Assert.True(((IXService)service).IsInitialized, type.Name);
			}
			Assert.NotNull(((IPropertyService)XServiceManager.Services[typeof(IPropertyService)]).RootKey);
			// The Exit command has a menu icon at an index above zero.
			Assert.True(((IMenuIconService)XServiceManager.Services[typeof(IMenuIconService)]).Icons.GetImageIndex("File.Exit") > 0);
		}

		// A code style change keeps the indent size stored meanwhile, which the service reads back.
		[Fact]
		public void CodeStyleChangeKeepsTheOtherStoredSettings()
		{
			RegisterOnce();
			MELMEREN.SourceCode.ICodeStyleService style = (MELMEREN.SourceCode.ICodeStyleService)XServiceManager.Services[typeof(MELMEREN.SourceCode.ICodeStyleService)];
			// The code style service's settings are stored under this subkey of the property root.
			XUserSettings.Key key = ((IPropertyService)XServiceManager.Services[typeof(IPropertyService)]).RootKey.OpenSubKey("CodeStyleService");
			int indent = style.IndentSize;
			bool together = style.BracesLayout.PlaceEmptyTogether;
			try
			{
				// The indent size is written straight into the store, bypassing the service; then
				// a different setting is changed through the service.
				key.SetInt32Value("IndentSize", indent + 3);
				style.BracesLayout.PlaceEmptyTogether = !together;
				Assert.Equal(indent + 3, key.GetInt32Value("IndentSize", 0));
				// The service reads back the stored indent size, and saving the braces change has
				// not overwritten it.
				Assert.Equal(indent + 3, style.IndentSize);
			}
			finally
			{
				// Both values are restored so the shared settings are left as they were found.
				style.BracesLayout.PlaceEmptyTogether = together;
				style.IndentSize = indent;
			}
		}

		[Fact]
		public void MainWindowBuildsItsMenusFromTheCommandNames()
		{
			RegisterOnce();
			IUICommandContainerService commands = (IUICommandContainerService)XServiceManager.Services[typeof(IUICommandContainerService)];
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				Assert.Same(main, ApplicationManager.ApplicationMainForm);
				Assert.NotNull(XServiceManager.Services[typeof(IStatusBarService)]);
				Assert.Equal(new[] { "File", "Edit", "View", "Build", "Debugger", "WWW", "Help" }, main.MainMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text.Replace("&", "")));
				// Index 7 because the File menu holds six items and two separators before Exit.
				MenuItem exit = main.MainMenu.MenuItems[0].MenuItems[7];
				Assert.Equal("Exit", exit.Text.Replace("&", ""));
				Assert.True(exit.Visible);
				Assert.True(exit.Enabled);

				// The Edit commands run the active editor's actions: with none, Undo is hidden.
				IUICommand undo = commands.UICommands["Edit.Undo"];
				Assert.Equal(ActionState.None, undo.State);
				int undone = 0;
				using (ActionContainer editor = new ActionContainer())
				{
					// The container plays an editor supplying its own Undo action. Once it is set
					// as the override provider, the command becomes available and visible and runs
					// that action.
					editor.Add("Edit.Undo", new ManualStateAction(() => undone++));
					commands.SetOverrideActionProvider(editor);
					Assert.Equal(ActionState.IsAvailable | ActionState.IsVisible, undo.State);
					undo.Execute();
					Assert.Equal(1, undone);
					Assert.True(main.MainMenu.MenuItems[1].MenuItems[0].Visible);
					// Reset inside the using block, before the container is disposed.
					commands.ResetOverrideActionProvider();
				}

				IUICommand fullScreen = commands.UICommands["View.Fullscreen"];
				fullScreen.Execute();
				Assert.True(main.IsFullScreen);
				// Full screen is a checked toggle, and only its checked flag is compared.
				Assert.Equal(ActionState.IsChecked, fullScreen.State & ActionState.IsChecked);
			}
			finally
			{
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
			}
			Assert.Null(commands.DefaultActions["File.Exit"]);
			Assert.Null(commands.DefaultActions["Help.Help"]);
		}

		// File>Open's path: the file becomes a document whose editor shows it in a C# text code
		// editor on a new tab, and an edit in the editor reaches the document's text.
		[Fact]
		public void OpenedSourceFileIsEditedInTheTextCodeEditor()
		{
			RegisterOnce();
			// A unique file name in the temp folder; the finally block deletes the file.
			string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Opened" + Guid.NewGuid().ToString("N") + ".cs");
			System.IO.File.WriteAllText(path, "class A\n{\n}\n");
			StandardWorkspace main = Program.CreateMainWindow();
			try
			{
				// As in the running IDE, the main window has its handle, so the parser's reports
				// reach the editor on the window's thread.
				Assert.NotEqual(IntPtr.Zero, main.Handle);
				MELMEREN.IDE.TextEditor.SourceFileDocumentEditor editor = main.OpenDocument(path);
				MELMEREN.IDE.TextEditor.TextCodeEditor control = editor.TextCodeEditor;
				Assert.Same(main.DocumentTabs.SelectedTab, control.Parent);
				Assert.Equal(System.IO.Path.GetFileName(path), main.DocumentTabs.SelectedTab.Text);
				Assert.True(editor.Document.Editors.Contains(editor));
				IDocumentCollection documents = ((IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)]).Documents;
				Assert.True(documents.Contains(editor.Document));
				Assert.Equal(System.IO.Path.GetFullPath(path), editor.BuildSourceFile.FileName);
				Assert.Same(editor.TextDocument, control.Document);
				Assert.IsType<MELMEREN.TextDocument.DefaultHighlightingDecorator>(control.HighlightingDecorator);
				// The file uses "\n" line breaks, and the first line's contents hold no line
				// break.
				Assert.Equal("class A", control.Document.Text.Lines[0].Contents);
				// The parser reads the file as a compilation unit, which holds no error.
				bool parsed = false;
				editor.SyntaxErrorsChanged += delegate { parsed = true; };
				// Waits up to about twenty seconds (400 times 50 ms), pumping messages so that the
				// parser's report can reach the editor.
				for (int i = 0; i < 400 && !parsed; i++)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(50);
				}
				Assert.True(parsed);
				Assert.Empty(editor.SyntaxErrors);
				// Opening is not an undo step.
				Assert.False(editor.UndoRedoBufferController.CanUndo);

				MELMEREN.SourceCode.TextCoordinates at = new MELMEREN.SourceCode.TextCoordinates(0, 7);
				control.Controller.ProcessText(at, at, " : B");
				Assert.Equal("class A : B", editor.TextDocument.Text.Lines[0].Contents);
				Assert.True(editor.UndoRedoBufferController.CanUndo);

				// Removing the document from the collection and disposing it disposes the editor
				// control as well.
				documents.Remove(editor.Document);
				editor.Document.Dispose();
				Assert.True(control.IsDisposed);
			}
			finally
			{
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IXApplicationService)]);
				XServiceManager.Services.RemoveService((IXService)XServiceManager.Services[typeof(IStatusBarService)]);
				main.Dispose();
				System.IO.File.Delete(path);
			}
		}

		// The web download form's worker reads a URL to the end, reporting the bytes so far, or keeps the failure.
		[Fact]
		public void WebDownloadDeliversALocalUrlOrKeepsItsFailure()
		{
			string path = System.IO.Path.GetTempFileName();
			try
			{
				// 3000 bytes of a repeating pattern, written to a temp file and fetched through
				// its file URL.
				byte[] content = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray();
				System.IO.File.WriteAllBytes(path, content);
				MELMEREN.IDE.Internet.DownloadThread download = new MELMEREN.IDE.Internet.DownloadThread();
				download.DownloadUrl = new Uri(path).AbsoluteUri;
				byte[] received = null;
				int lastRead = 0, total = 0, errors = 0;
				download.ProgressCallback += (read, length) => { lastRead = read; total = length; };
				download.CompleteCallback += data => received = data;
				download.ErrorCallback += (sender, e) => errors++;
				// Download has finished by the time it returns, so the callbacks have already
				// fired when the assertions run.
				download.Download();
				Assert.Equal(content, received);
				// The last progress report covers the whole length: 3000 read of 3000.
				Assert.Equal(3000, lastRead);
				Assert.Equal(3000, total);
				Assert.Equal(0, errors);

				// A file that does not exist: no data arrives, the error callback fires once, and
				// the exception is kept on the object.
				download.DownloadUrl = new Uri(path + ".missing").AbsoluteUri;
				received = null;
				download.Download();
				Assert.Null(received);
				Assert.Equal(1, errors);
				Assert.NotNull(download.Exception);
			}
			finally
			{
				System.IO.File.Delete(path);
			}
		}
	}
}
