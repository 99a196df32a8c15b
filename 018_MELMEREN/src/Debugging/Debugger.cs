using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MELMEREN.CodeCompletion;
using MELMEREN.CorDebugApi;
using MELMEREN.MetadataApi;
using MELMEREN.SymbolStoreApi;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// Runs a program under the CLR debugging services and keeps its threads, modules and
	/// breakpoints. The services' events are handled on the debugger's own thread
	/// (<see cref="safeDispatcher"/>), where all calls into the services run, and are passed on as
	/// the events of this class.
	/// </summary>
	[CLSCompliant(false)]
	public class Debugger : DebugBaseObject
	{
		#region Fields

		/// <summary>
		/// The type that provides the debugging services where the runtime does not host them.
		/// </summary>
		private const string ServicesTypeName = "MELMEREN.CorDebugApi.CorDebug, MELMEREN.CorDebug";

		/// <summary>
		/// How long an evaluation may run before it counts as timed out.
		/// </summary>
		private const int EvalTimeoutMilliseconds = 5000;

		internal readonly SafeDispatcher safeDispatcher = new SafeDispatcher();

		/// <summary>
		/// Set when an evaluation timed out; no further evaluations are tried until the debuggee
		/// stops again.
		/// </summary>
		internal bool evalTimeOut;

		private readonly bool unmanaged;
		private ICorDebug icdServices;
		private ICorDebugProcess icdProcess;
		private System.Diagnostics.Process process;
		private int processId;
		private string processName;

		private bool isDebugging;
		private bool isStopped;
		private DebugStopReason stopReason = DebugStopReason.None;
		private DebugThread stoppedThread;

		private readonly MapTable<DebugThread, ICorDebugThread> threads = new MapTable<DebugThread, ICorDebugThread>();
		private readonly MapTable<DebugModule, ICorDebugModule> modules = new MapTable<DebugModule, ICorDebugModule>();
		private readonly List<DebugBreakpoint> breakpoints = new List<DebugBreakpoint>();
		private IDebugExceptionFilter exceptionFilter = new DebugEFNever();

		private ICorDebugEval runningEval;
		private readonly ManualResetEvent evalDone = new ManualResetEvent(false);
		private bool evalFailed;

		#endregion

		#region Constructor and Dispose

		/// <summary>
		/// Creates a debugger.
		/// </summary>
		/// <param name="unmanaged"><see langword="true"/> to ask for unmanaged debugging as well; the
		/// services used here debug managed code only, so the flag is only kept.</param>
		public Debugger(bool unmanaged)
		{
			this.unmanaged = unmanaged;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.isDebugging) StopDebugging(true);
				foreach (DebugBreakpoint breakpoint in this.breakpoints)
					breakpoint.Dispose();
				this.breakpoints.Clear();
				this.threads.Dispose();
				this.modules.Dispose();
				this.safeDispatcher.Dispose();
				this.evalDone.Close();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Events

		public event StepEventHandler StepComplete;
		public event BreakpointEventHandler BreakpointHit;
		public event EventHandler AfterBreakAll;
		public event EventHandler AfterStopDebugging;
		public event CannotStopDebuggeeEventHandler CannotStopDebuggee;
		public event ProcessExitedEventHandler ProcessExited;
		public event ProcessDetachedEventHandler ProcessDetached;
		public event ExceptionEventHandler ExceptionUnhandled;
		public event LogMessageEventHandler LogMessage;
		public event UnmanagedOutputStringEventHandler UnmanagedOutputString;
		public event LoadDebugDocumentEventHandler LoadDebugDocument;
		public event ThreadEventHandler ThreadCreated;
		public event ThreadExitedEventHandler ThreadExited;
		public event AssemblyEventHandler LoadAssembly;
		public event AssemblyEventHandler UnloadAssembly;
		public event ModuleEventHandler LoadModule;
		public event ModuleEventHandler UnloadModule;

		internal void OnLoadDebugDocument(DebugDocument document)
		{
			LoadDebugDocumentEventHandler handler = LoadDebugDocument;
			if (handler != null) handler(this, new LoadDebugDocumentEventArgs(document));
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the filter that decides whether first-chance exceptions stop the debuggee.
		/// </summary>
		public IDebugExceptionFilter ExceptionFilter
		{
			get { return this.exceptionFilter; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				this.exceptionFilter = value;
			}
		}

		/// <summary>
		/// Gets whether a program is being debugged.
		/// </summary>
		public bool IsDebugging
		{
			get { return this.isDebugging; }
		}

		/// <summary>
		/// Gets whether no program is being debugged (none started yet, or the last one ended).
		/// </summary>
		public bool IsFinished
		{
			get { return !this.isDebugging; }
		}

		/// <summary>
		/// Gets whether the debuggee is stopped (at a breakpoint, after a step or a break).
		/// </summary>
		public bool IsStopped
		{
			get { return this.isDebugging && this.isStopped; }
		}

		/// <summary>
		/// Gets why the debuggee last stopped; <see cref="DebugStopReason.None"/> while it runs.
		/// </summary>
		public DebugStopReason StopReason
		{
			get { return this.stopReason; }
		}

		/// <summary>
		/// Gets or sets the thread the debugger works on while the debuggee is stopped.
		/// </summary>
		public DebugThread StoppedThread
		{
			get { return this.stoppedThread; }
			set { this.stoppedThread = value; }
		}

		/// <summary>
		/// Gets the operating system's id of the debuggee process.
		/// </summary>
		public int ProcessId
		{
			get { return this.processId; }
		}

		/// <summary>
		/// Gets the name of the debuggee process: its program's file name without the extension.
		/// </summary>
		public string ProcessName
		{
			get { return this.processName; }
		}

		/// <summary>
		/// Gets the number of the debuggee's managed threads.
		/// </summary>
		public int ThreadCount
		{
			get { return GetThreads().Length; }
		}

		/// <summary>
		/// Gets the debuggee's managed thread at <paramref name="index"/>.
		/// </summary>
		public DebugThread GetThread(int index)
		{
			return GetThreads()[index];
		}

		private DebugThread[] GetThreads()
		{
			List<DebugThread> list = new List<DebugThread>();
			lock (this.threads.SyncRoot)
			{
				foreach (DebugThread thread in this.threads)
					list.Add(thread);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets the breakpoints added to the debugger.
		/// </summary>
		public DebugBreakpoint[] GetBreakpoints()
		{
			lock (this.breakpoints)
			{
				return this.breakpoints.ToArray();
			}
		}

		#endregion

		#region Running

		/// <summary>
		/// Starts <paramref name="application"/> with the arguments <paramref name="commandLine"/>
		/// in <paramref name="directory"/> under the debugger. Its events arrive afterwards.
		/// </summary>
		public void DebugProcess(string application, string commandLine, string directory)
		{
			if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
			if (application == null) throw new ArgumentNullException("application");
			if (this.isDebugging) throw new InvalidOperationException("A program is being debugged already.");

			this.safeDispatcher.Invoke(delegate
			{
				if (this.icdServices == null)
				{
					this.icdServices = CreateServices();
					this.icdServices.Initialize();
					this.icdServices.SetManagedHandler(new ManagedCallback(this));
				}
				this.isDebugging = true;
				this.isStopped = false;
				this.stopReason = DebugStopReason.None;
				this.evalTimeOut = false;
				this.processName = Path.GetFileNameWithoutExtension(application);
				this.icdProcess = this.icdServices.CreateProcess(application,
					"\"" + application + "\" " + (commandLine ?? string.Empty), IntPtr.Zero, IntPtr.Zero,
					false, 0, IntPtr.Zero, directory, IntPtr.Zero, IntPtr.Zero, 0);
			});
		}

		/// <summary>
		/// Creates the debugging services. The runtime's own services are COM objects of Windows;
		/// where they are missing the stand-in named by <see cref="ServicesTypeName"/> serves.
		/// </summary>
		private static ICorDebug CreateServices()
		{
			Type services = Type.GetType(ServicesTypeName, false);
			if (services == null)
				throw new NotSupportedException("The CLR debugging services are not available.");
			return (ICorDebug)Activator.CreateInstance(services);
		}

		/// <summary>
		/// Lets the stopped debuggee run on. Returns <see langword="false"/> when it is not stopped.
		/// </summary>
		public bool Go()
		{
			if (!IsStopped) return false;
			this.safeDispatcher.Invoke(delegate { Continue(); });
			return true;
		}

		/// <summary>
		/// Stops the running debuggee. Returns <see langword="false"/> when it does not run.
		/// </summary>
		public bool BreakAll()
		{
			if (!this.isDebugging || this.isStopped) return false;
			this.safeDispatcher.Invoke(delegate
			{
				this.icdProcess.Stop(0);
				Stopped(DebugStopReason.Break, this.stoppedThread);
			});
			EventHandler handler = AfterBreakAll;
			if (handler != null) handler(this, EventArgs.Empty);
			return true;
		}

		public bool StepIn()
		{
			return Step(delegate(ICorDebugStepper stepper) { stepper.Step(true); });
		}

		public bool StepOver()
		{
			return Step(delegate(ICorDebugStepper stepper) { stepper.Step(false); });
		}

		public bool StepOut()
		{
			return Step(delegate(ICorDebugStepper stepper) { stepper.StepOut(); });
		}

		/// <summary>
		/// Starts a step on the stopped thread and lets the debuggee run; the step ends with
		/// <see cref="StepComplete"/>. Returns <see langword="false"/> when no step could be started.
		/// </summary>
		private bool Step(SafeDispatcher.SingleArgMethodInvoker<ICorDebugStepper> start)
		{
			if (!IsStopped || this.stoppedThread == null) return false;
			return this.safeDispatcher.Invoke(delegate
			{
				try
				{
					start(this.stoppedThread.icdThread.CreateStepper());
				}
				catch (COMException)
				{
					return false;
				}
				Continue();
				return true;
			});
		}

		/// <summary>
		/// Ends debugging: terminates the debuggee when <paramref name="terminate"/> is true.
		/// Returns <see langword="false"/> when nothing is being debugged.
		/// </summary>
		public bool StopDebugging(bool terminate)
		{
			if (!this.isDebugging) return false;
			bool stopped = this.safeDispatcher.Invoke(delegate
			{
				try
				{
					if (terminate) this.icdProcess.Terminate(0);
					return true;
				}
				catch (COMException)
				{
					return false;
				}
			});
			if (!stopped)
			{
				CannotStopDebuggeeEventHandler cannotStop = CannotStopDebuggee;
				if (cannotStop != null) cannotStop(this, new CannotStopDebuggeeEventArgs());
				return false;
			}
			EventHandler handler = AfterStopDebugging;
			if (handler != null) handler(this, EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Runs <paramref name="code"/> on the debugger's thread and waits for it.
		/// </summary>
		public void InvokeOnSafeThread(CodeDelegate code)
		{
			this.safeDispatcher.Invoke(code);
		}

		private void Continue()
		{
			this.isStopped = false;
			this.stopReason = DebugStopReason.None;
			this.icdProcess.Continue(false);
		}

		private void Stopped(DebugStopReason reason, DebugThread thread)
		{
			this.isStopped = true;
			this.stopReason = reason;
			this.stoppedThread = thread;
			this.evalTimeOut = false;
		}

		#endregion

		#region Breakpoints

		/// <summary>
		/// Adds a breakpoint; while a program is debugged it is set in the loaded code at once,
		/// otherwise when modules load.
		/// </summary>
		public void AddBreakpoint(DebugBreakpoint breakpoint)
		{
			if (breakpoint == null) throw new ArgumentNullException("breakpoint");
			lock (this.breakpoints)
			{
				if (this.breakpoints.Contains(breakpoint)) return;
				this.breakpoints.Add(breakpoint);
			}
			if (this.isDebugging) breakpoint.Attach(this);
		}

		/// <summary>
		/// Removes a breakpoint and clears it from the debuggee's code.
		/// </summary>
		public void RemoveBreakpoint(DebugBreakpoint breakpoint)
		{
			if (breakpoint == null) throw new ArgumentNullException("breakpoint");
			lock (this.breakpoints)
			{
				if (!this.breakpoints.Remove(breakpoint)) return;
			}
			if (breakpoint.IsValid) breakpoint.Detach();
		}

		/// <summary>
		/// Sets the breakpoints not set yet; called when a module loads.
		/// </summary>
		private void AttachBreakpoints()
		{
			foreach (DebugBreakpoint breakpoint in GetBreakpoints())
			{
				if (!breakpoint.IsValid) breakpoint.Attach(this);
			}
		}

		#endregion

		#region Modules, documents and classes

		/// <summary>
		/// Gets the module of the services' module, creating it when first met.
		/// </summary>
		internal DebugModule GetModule(ICorDebugModule icdModule)
		{
			lock (this.modules.SyncRoot)
			{
				DebugModule module = this.modules[icdModule];
				if (module == null)
				{
					module = new DebugModule(this, icdModule);
					this.modules.Add(module);
				}
				return module;
			}
		}

		private DebugModule[] GetModules()
		{
			List<DebugModule> list = new List<DebugModule>();
			lock (this.modules.SyncRoot)
			{
				foreach (DebugModule module in this.modules)
					list.Add(module);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gets the loaded module of a file, or <see langword="null"/> when it is not loaded.
		/// </summary>
		internal DebugModule GetModule(string fileName)
		{
			foreach (DebugModule module in GetModules())
			{
				if (string.Equals(Path.GetFullPath(module.Name), Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase))
					return module;
			}
			return null;
		}

		/// <summary>
		/// Gets the class of a class of the services.
		/// </summary>
		internal DebugClass GetClassFrom(ICorDebugClass icdClass)
		{
			return GetModule(icdClass.GetModule()).GetClass(icdClass);
		}

		/// <summary>
		/// Gets the document of a source file from the symbols of the loaded modules, or
		/// <see langword="null"/> when no module was built from it.
		/// </summary>
		public DebugDocument GetDocument(string fileName)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			return this.safeDispatcher.Invoke(delegate
			{
				foreach (DebugModule module in GetModules())
				{
					if (module.symReader == null) continue;
					ISymUnmanagedDocument isuDoc;
					try
					{
						isuDoc = module.symReader.GetDocument(fileName, Guid.Empty, Guid.Empty, Guid.Empty);
					}
					catch (COMException)
					{
						continue;
					}
					if (isuDoc != null) return module.GetDocument(isuDoc);
				}
				return null;
			});
		}

		/// <summary>
		/// Gets a class of the runtime library (mscorlib) by its full name.
		/// </summary>
		public DebugClass GetClassFromRTL(string typeName)
		{
			mdToken token;
			return GetClassFromRTL(typeName, out token).GetClass(token);
		}

		/// <summary>
		/// Finds a class of the runtime library (mscorlib) by its full name: gives its TypeDef
		/// token and returns the library's module.
		/// </summary>
		public DebugModule GetClassFromRTL(string typeName, out mdToken token)
		{
			if (typeName == null) throw new ArgumentNullException("typeName");
			foreach (DebugModule module in GetModules())
			{
				if (module.mdImport == null ||
					!string.Equals(Path.GetFileName(module.Name), "mscorlib.dll", StringComparison.OrdinalIgnoreCase))
					continue;
				module.mdImport.FindTypeDefByName(typeName, mdToken.Nil, out token);
				return module;
			}
			throw new InvalidOperationException("The runtime library is not loaded in the debuggee.");
		}

		#endregion

		#region Evaluation and formatting

		/// <summary>
		/// Runs a queued evaluation: lets the debuggee run (only <paramref name="thread"/> when
		/// <paramref name="stopOtherThreads"/>) until the evaluation finishes or times out.
		/// </summary>
		internal DebugValueResult Evaluate(ICorDebugEval eval, DebugThread thread, bool stopOtherThreads)
		{
			List<DebugThread> held = new List<DebugThread>();
			if (stopOtherThreads)
			{
				foreach (DebugThread other in GetThreads())
				{
					if (other != thread && other.DebugState == DebugThreadDebugState.Normal)
					{
						other.DebugState = DebugThreadDebugState.Suspended;
						held.Add(other);
					}
				}
			}
			try
			{
				this.safeDispatcher.Invoke(delegate
				{
					this.runningEval = eval;
					this.evalFailed = false;
					this.evalDone.Reset();
					this.icdProcess.Continue(false);
				});
				if (!this.evalDone.WaitOne(EvalTimeoutMilliseconds, false))
				{
					this.safeDispatcher.Invoke(delegate
					{
						this.evalTimeOut = true;
						this.runningEval = null;
						this.icdProcess.Stop(0);
					});
					return new DebugValueResult(DebugValueStatus.ErrorTimeout);
				}
				return this.safeDispatcher.Invoke(delegate
				{
					ICorDebugValue result = eval.GetResult();
					DebugValueDynamic value = new DebugValueDynamic(this, new DebugValueDynamic.StaticValueProvider(result));
					return this.evalFailed ?
						new DebugValueResult(value, DebugValueStatus.ErrorException) :
						new DebugValueResult(value);
				});
			}
			finally
			{
				foreach (DebugThread other in held)
					other.DebugState = DebugThreadDebugState.Normal;
			}
		}

		/// <summary>
		/// Writes a type for display; the IDE writes it in the language of the program.
		/// </summary>
		protected internal virtual string FormatTypeLiteral(ITypeLiteral typeLiteral)
		{
			return typeLiteral == null ? string.Empty : typeLiteral.ToString();
		}

		/// <summary>
		/// Writes a primitive value or a string for display.
		/// </summary>
		protected internal virtual string FormatValue(object value)
		{
			if (value == null) return "null";
			if (value is string) return "\"" + value + "\"";
			if (value is char) return "'" + value + "'";
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
		}

		#endregion

		#region Helpers of the services

		/// <summary>
		/// Gets the operating system's id of a thread.
		/// </summary>
		internal static uint GetID(ICorDebugThread icdThread)
		{
			return icdThread.GetID();
		}

		/// <summary>
		/// Gets the name of a local variable from the symbols.
		/// </summary>
		internal static string GetName(ISymUnmanagedVariable variable)
		{
			uint length;
			variable.GetName(0, out length, null);
			StringBuilder name = new StringBuilder((int)length);
			variable.GetName(length, out length, name);
			return name.ToString();
		}

		private static string GetName(ICorDebugAppDomain appDomain)
		{
			uint length;
			appDomain.GetName(0, out length, null);
			StringBuilder name = new StringBuilder((int)length);
			appDomain.GetName(length, out length, name);
			return name.ToString();
		}

		private DebugThread GetThread(ICorDebugThread icdThread)
		{
			lock (this.threads.SyncRoot)
			{
				return icdThread == null ? null : this.threads[icdThread];
			}
		}

		#endregion

		#region Events of the services

		private void OnCreateProcess(ICorDebugProcess icdProcess)
		{
			this.icdProcess = icdProcess;
			this.processId = (int)icdProcess.GetID();
			try
			{
				this.process = System.Diagnostics.Process.GetProcessById(this.processId);
			}
			catch (ArgumentException)
			{
				this.process = null;
			}
			icdProcess.Continue(false);
		}

		private void OnLoadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly)
		{
			uint length;
			assembly.GetName(0, out length, null);
			StringBuilder name = new StringBuilder((int)length);
			assembly.GetName(length, out length, name);
			AssemblyEventHandler handler = LoadAssembly;
			if (handler != null) handler(this, new AssemblyEventArgs(GetName(appDomain), name.ToString()));
			appDomain.Continue(false);
		}

		private void OnLoadModule(ICorDebugAppDomain appDomain, ICorDebugModule icdModule)
		{
			DebugModule module = GetModule(icdModule);
			ModuleEventHandler handler = LoadModule;
			if (handler != null) handler(this, new ModuleEventArgs(GetName(appDomain), module));
			AttachBreakpoints();
			appDomain.Continue(false);
		}

		private void OnCreateThread(ICorDebugAppDomain appDomain, ICorDebugThread icdThread)
		{
			DebugThread thread = new DebugThread(this, icdThread);
			lock (this.threads.SyncRoot)
			{
				this.threads.Add(thread);
			}
			ThreadEventHandler handler = ThreadCreated;
			if (handler != null) handler(this, new ThreadEventArgs(thread));
			appDomain.Continue(false);
		}

		private void OnExitThread(ICorDebugAppDomain appDomain, ICorDebugThread icdThread)
		{
			DebugThread thread = GetThread(icdThread);
			if (thread != null)
			{
				ThreadExitedEventHandler handler = ThreadExited;
				if (handler != null) handler(this, new ThreadExitedEventArgs(thread, 0));
				lock (this.threads.SyncRoot)
				{
					this.threads.Remove(thread);
				}
				if (this.stoppedThread == thread) this.stoppedThread = null;
				thread.Dispose();
			}
			appDomain.Continue(false);
		}

		private void OnLogMessage(ICorDebugAppDomain appDomain, ICorDebugThread icdThread, int level, string logSwitchName, string message)
		{
			LogMessageEventHandler handler = LogMessage;
			if (handler != null) handler(this, new LogMessageEventArgs(GetThread(icdThread), level, logSwitchName, message));
			appDomain.Continue(false);
		}

		private void OnBreakpoint(ICorDebugAppDomain appDomain, ICorDebugThread icdThread, ICorDebugBreakpoint icdBreakpoint)
		{
			DebugThread thread = GetThread(icdThread);
			DebugBreakpoint hit = null;
			foreach (DebugBreakpoint breakpoint in GetBreakpoints())
			{
				if (breakpoint.icdBreakpoint == icdBreakpoint) hit = breakpoint;
			}
			if (hit == null || thread == null || !hit.OnBreakpointRaised(thread))
			{
				appDomain.Continue(false);
				return;
			}
			Stopped(DebugStopReason.Breakpoint, thread);
			BreakpointEventHandler handler = BreakpointHit;
			if (handler != null) handler(this, new BreakpointEventArgs(thread, hit));
		}

		private void OnStepComplete(ICorDebugAppDomain appDomain, ICorDebugThread icdThread)
		{
			DebugThread thread = GetThread(icdThread);
			Stopped(DebugStopReason.StepComplete, thread);
			StepEventHandler handler = StepComplete;
			if (handler != null && thread != null)
				handler(this, new StepEventArgs(thread, thread.CurrentFrame.IPPos.ToDocumentPosition()));
		}

		private void OnBreak(ICorDebugAppDomain appDomain, ICorDebugThread icdThread)
		{
			Stopped(DebugStopReason.Break, GetThread(icdThread));
			EventHandler handler = AfterBreakAll;
			if (handler != null) handler(this, EventArgs.Empty);
		}

		private void OnEvalDone(ICorDebugEval eval, bool failed)
		{
			if (eval != this.runningEval) return;
			this.runningEval = null;
			this.evalFailed = failed;
			this.evalDone.Set();
		}

		private void OnExitProcess(ICorDebugProcess icdProcess)
		{
			int exitCode = 0;
			if (this.process != null)
			{
				this.process.WaitForExit();
				exitCode = this.process.ExitCode;
				this.process.Dispose();
				this.process = null;
			}
			foreach (DebugThread thread in GetThreads())
				thread.Dispose();
			this.threads.Clear();
			foreach (DebugModule module in GetModules())
				module.Dispose();
			this.modules.Clear();
			foreach (DebugBreakpoint breakpoint in GetBreakpoints())
			{
				if (breakpoint.IsValid) breakpoint.Detach();
			}
			this.stoppedThread = null;
			this.isStopped = false;
			this.stopReason = DebugStopReason.None;
			this.isDebugging = false;
			this.icdProcess = null;

			ProcessExitedEventHandler handler = ProcessExited;
			if (handler != null) handler(this, new ProcessExitedEventArgs(this.processId, exitCode));
		}

		/// <summary>
		/// Receives the services' events on their thread and handles each on the debugger's thread.
		/// </summary>
		private sealed class ManagedCallback : ICorDebugManagedCallback
		{
			private readonly Debugger debugger;

			public ManagedCallback(Debugger debugger)
			{
				this.debugger = debugger;
			}

			public void CreateProcess(ICorDebugProcess process)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnCreateProcess(process); });
			}

			public void ExitProcess(ICorDebugProcess process)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnExitProcess(process); });
			}

			public void CreateAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain)
			{
				debugger.safeDispatcher.Invoke(delegate { appDomain.Continue(false); });
			}

			public void LoadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnLoadAssembly(appDomain, assembly); });
			}

			public void LoadModule(ICorDebugAppDomain appDomain, ICorDebugModule module)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnLoadModule(appDomain, module); });
			}

			public void CreateThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnCreateThread(appDomain, thread); });
			}

			public void ExitThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnExitThread(appDomain, thread); });
			}

			public void LogMessage(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, string logSwitchName, string message)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnLogMessage(appDomain, thread, level, logSwitchName, message); });
			}

			public void Breakpoint(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnBreakpoint(appDomain, thread, breakpoint); });
			}

			public void StepComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugStepper stepper, int reason)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnStepComplete(appDomain, thread); });
			}

			public void Break(ICorDebugAppDomain appDomain, ICorDebugThread thread)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnBreak(appDomain, thread); });
			}

			public void EvalComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnEvalDone(eval, false); });
			}

			public void EvalException(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval)
			{
				debugger.safeDispatcher.Invoke(delegate { debugger.OnEvalDone(eval, true); });
			}
		}

		#endregion
	}
}
