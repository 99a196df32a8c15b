/*
 * Acts as the central IDE object, holding the current solution, open documents, main window,
 * debugger, code navigator and compiler-error controller. The static constructor registers shared
 * services with XServiceManager. It also loads assembly search directories from the
 * "AssemblyDirectories" user setting and reloads them whenever that setting changes. Each instance
 * creates its helpers, passing itself to them, and registers them and itself as services. Setting
 * Solution raises SolutionChanging before the switch and SolutionChanged after it, and forwards
 * the new solution to the compiler-error controller.
 */
using System;

using System.Windows.Forms;

using MELMEREN.IDE.DocumentManagement;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;
using MELMEREN.IDE.CodeNavigator;
using MELMEREN.IDE.Debugger;
using MELMEREN.SourceCode.Project;
using MELMEREN.GAC;

namespace MELMEREN.IDE
{
	public class IDEBackground : IIDEBackground, ISolutionService
	{
		private SolutionCompilerErrorController solutionCompilerErrorController;
		private SolutionDebugRunBinder solutionDebugRunBinder;
		private CorDebugger debugger;
		private ICodeNavigator codeNavigator;
		private IDocumentCollection documentCollection;
		private Solution solution;

		/// <summary>
		/// The body is empty; calling it still runs the static constructor first, which is where
		/// the services are registered.
		/// </summary>
		public static void LoadServices()
		{
		}

		static IDEBackground()
		{
			XServiceManager.Services.AddService(new MenuIconService());
			XServiceManager.Services.AddService(new ResourceService());
			XServiceManager.Services.AddService(new ClassBrowserIconService());

			IPropertyService propertySvc = new PropertyService();
			XServiceManager.Services.AddService(propertySvc);
			XServiceManager.Services.AddService(new CodeStyleService());
			XServiceManager.Services.AddService(new ColorNameService());
			XServiceManager.Services.AddService(new FontsAndColorsService());
			XServiceManager.Services.AddService(new MELMEREN.IDE.Services.Implementations.MSPaintImageEditorAdapter());
			XServiceManager.Services.AddService(new MELMEREN.IDE.Services.Implementations.ProjectInitializerProviderService());



			// The handler is attached to the root key of the property service, so later edits of
			// the setting reload the directories, while the call below performs the initial load.
			XUserSettings.Key rootKey = propertySvc.RootKey;
			rootKey.KeyValueChanged += new XUserSettingsKeyValueEventHandler(propertySvc_KeyValueChanged);

			LoadAssemblyDirectories( rootKey );
		}

		/// <summary>
		/// When the setting is absent, the lookup returns null and nothing is added; found
		/// directories are added at the end of the framework assembly locations (PosType.Last).
		/// </summary>
		private static void LoadAssemblyDirectories( XUserSettings.Key key )
		{
			// Check to see if a configuration was stored that key that we would like to load now.
			System.Collections.Specialized.StringCollection projectDictColl = key.GetStringCollectionValue("AssemblyDirectories", null);
			if( projectDictColl != null )
				AssemblyLocations.InstanceFramework.AddAssemblyLocation( projectDictColl, PosType.Last );
		}

		private static void propertySvc_KeyValueChanged(object sender, XUserSettingsKeyValueEventArgs e)
		{
			// Other settings under the key are ignored.
			if(e.Name=="AssemblyDirectories")
			{
				LoadAssemblyDirectories( e.Key );
			}
		}

		#region Constructor and main properties

		/// <summary>
		/// Each helper receives this instance before the services are registered, and this instance
		/// is registered too, as it implements ISolutionService.
		/// </summary>
		public IDEBackground()
		{
			documentCollection = new DocumentCollection();
			codeNavigator = new CodeNavigator.CodeNavigator(this);
			debugger = new CorDebugger(this);
			solutionCompilerErrorController = new SolutionCompilerErrorController(this);
			solutionDebugRunBinder = new SolutionDebugRunBinder(this);

			XServiceManager.Services.AddService(codeNavigator);
			XServiceManager.Services.AddService(solutionCompilerErrorController);
			XServiceManager.Services.AddService(this);
			XServiceManager.Services.AddService(debugger);
		}

		internal SolutionDebugRunBinder SolutionDebugRunBinder {get{return this.solutionDebugRunBinder;}}
		internal SolutionCompilerErrorController SolutionCompilerErrorController {get{return solutionCompilerErrorController;}}
		public IDebugger Debugger {get {return this.debugger;}}
		public IFontsAndColorsService FontsAndColors {get {return null;}}
		public ICodeNavigator CodeNavigator {get{return this.codeNavigator;}}
		#endregion

		#region Solution
		public event EventHandler SolutionChanged;
		public event EventHandler SolutionChanging;

		public Solution Solution
		{
			get
			{
				return this.solution;
			}
			set
			{
				// Assigning the current solution again raises no events. Handlers of
				// SolutionChanging still see the old solution, and handlers of SolutionChanged see
				// the new one.
				if(this.solution!=value)
				{
					this.OnSolutionChanging(EventArgs.Empty);
					this.solution=value;
					this.solutionCompilerErrorController.Solution = value;
					this.OnSolutionChanged(EventArgs.Empty);
				}
			}
		}

		protected virtual void OnSolutionChanging(EventArgs e)
		{
			if(SolutionChanging!=null)
				SolutionChanging(this, e);
		}

		protected virtual void OnSolutionChanged(EventArgs e)
		{
			if(SolutionChanged!=null)
				SolutionChanged(this, e);
		}
		#endregion

		#region Main Form
		private Form mainForm;

		public Form MainWindow {get{return this.mainForm;} set{this.mainForm = value;}}
		#endregion


		#region Documents
		public IDocumentCollection Documents {get{return this.documentCollection;}}
		#endregion

		#region IService Members
		public void Dispose()
		{
			// Clearing Solution first raises the change events and clears the error controller's
			// solution while the other members are still set. Only the debugger is disposed; the
			// navigator, document collection and form are just dropped.
			Solution = null;
			if(debugger!=null)
				debugger.Dispose();
			debugger=null;
			codeNavigator=null;
			documentCollection=null;
			mainForm=null;
		}

		/// <summary>
		/// Only Dispose sets codeNavigator to null, so this becomes true after Dispose.
		/// </summary>
		public bool IsDisposed {get{return this.codeNavigator==null;}}

		public void InitializeService()
		{
		}

		public bool IsInitialized {get{return true;}}
		#endregion
	}
}
