using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.IDE;
using MELMEREN.IDE.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Services.Implementations;
using MELMEREN.IDE.Utilities;
using MELMEREN.XUtility;

// PropertyService roots the IDE's settings at the key this attribute of the entry assembly names.
[assembly: PropertyServiceKey(typeof(MELMEREN.IDE.Program))]
[assembly: AssemblyTitle("MELMEREN IDE")]
[assembly: AssemblyProduct("MELMEREN IDE")]

namespace MELMEREN.IDE
{
	/// <summary>
	/// The start of the IDE: shows the splash, registers the services, creates the main window
	/// and runs it; at exit the assembly caches and the settings are saved.
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

			XSplashLauncher splash = new XSplashLauncher(Application.ProductName);
			splash.Launch();
			splash.WaitUntilDrawn();

			RegisterServices();
			StandardWorkspace mainWindow = CreateMainWindow();
			splash.Release();
			splash.Terminate(mainWindow);

			Application.Run(mainWindow);

			MELMEREN.GAC.AssemblyLocations.FlushCaches();
			SettingsPageGroups.Dispose();
			XUserSettings.Save();
			((IDEBackground)XServiceManager.Services[typeof(IIDEBackground)]).Dispose();
			splash.Dispose();
		}

		/// <summary>
		/// Registers the services the IDE needs before its main window exists.
		/// </summary>
		public static void RegisterServices()
		{
			// The shared services (menu and class browser icons, resources, properties, code style,
			// colours, fonts, image editor, project initializers) come from IDEBackground's static
			// constructor.
			IDEBackground.LoadServices();
			// The reflected assemblies' cache joins the code completion's compilation unit chain,
			// so completion finds the types of a project's references.
			MELMEREN.SourceCode.ReflectedData.RootNamespaceCache.Initialize();
			XServiceManager services = XServiceManager.Services;

			// Services with no implementation of their own in the parts.
			services.AddService(new DemoUnavailableFunctionNotifierService());
			services.AddService(new ErrorReportingService());
			services.AddService(new MELMEREN.IDE.Services.Implementations.DefaultUICommandContainerService());
			CompileSolutionModalForm.InstallBatchBuildUIProviderService();
			IconCodeProjectService projects = new IconCodeProjectService();
			services.AddService(projects);
			services.AddService(projects, typeof(MELMEREN.Baltie4.IconCode.IIconCodeProjectService));

			// The IDE's hub registers itself with its documents, code navigator, compiler error
			// controller and debugger.
			new IDEBackground();

			// The editors' static constructors add their options pages, which View > Options shows
			// before any editor is made.
			RuntimeHelpers.RunClassConstructor(typeof(MELMEREN.IDE.TextEditor.TextEditorBase).TypeHandle);
			RuntimeHelpers.RunClassConstructor(typeof(MELMEREN.Baltie4.Editor.BaltieEditorControl).TypeHandle);
		}

		/// <summary>
		/// Creates the main window over the registered command and icon services, and registers
		/// the services that belong to it: the application service naming it the main form, and
		/// the status bar at its bottom.
		/// </summary>
		public static StandardWorkspace CreateMainWindow()
		{
			XServiceManager services = XServiceManager.Services;
			StandardWorkspace mainWindow = new StandardWorkspace(
				(IUICommandContainerService)services[typeof(IUICommandContainerService)],
				(IMenuIconService)services[typeof(IMenuIconService)]);
			((IDEBackground)services[typeof(IIDEBackground)]).MainWindow = mainWindow;
			// The help lies beside the program, under the names the 2D tiles editor's help has; where
			// it cannot be shown, the help viewer says so.
			services.AddService(new IDEApplicationService(mainWindow, Application.ProductName,
				new Uri(Path.Combine(Application.StartupPath, "help.chm")), new Uri(Path.Combine(Application.StartupPath, "help.index"))));
			services.AddService(new StatusBarServiceAdapter(mainWindow));
			return mainWindow;
		}

		/// <summary>
		/// An exception no one caught on the UI thread is shown by the error reporting service.
		/// </summary>
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			IErrorReportingService errorReporting = (IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)];
			if (errorReporting != null)
			{
				errorReporting.ShowException(e.Exception);
			}
			else
			{
				HandledExceptionForm.ShowHandledException(e.Exception);
			}
		}
	}
}
