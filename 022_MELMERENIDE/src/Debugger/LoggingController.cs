/*
 * Turns debugger events into localized text and sends it to the IDE's output listeners. The events
 * handled are process exit, log messages, unhandled exceptions, thread exit, assembly and module
 * loads and unloads, and unmanaged output strings. Each handler builds a line and passes it, with
 * a filter, to WriteToListeners. That method queues the item under writeLock and, if no drain is
 * running, starts __WriteToListeners on the main window's thread, posting it with BeginInvoke when
 * called from another thread. The drain writes to each listener only the messages whose filter
 * accepts that listener's settings, and it repeats until the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using MELMEREN.Debugging;
using MELMEREN.IDE.Utilities;
using Environment = System.Environment;
using MELMEREN.Localization;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Debugger {
	/// <summary>
	/// Handlers are attached in the constructor and detached in Dispose, so an instance keeps
	/// receiving debugger events until it is disposed.
	/// </summary>
	internal class LoggingController : IDisposable {
		/// <summary>
		/// Decides from a listener's settings whether a queued message goes to that listener; a
		/// null filter sends the message to every listener.
		/// </summary>
		internal delegate bool OutputWriterFilter( OutputListenerSettings settings );
		/// <summary>
		/// One queued message together with the filter chosen by the handler that produced it.
		/// </summary>
		private class OutputItem {
			public string Message;
			public OutputWriterFilter Filter;
		}

		private CorDebuggerController controller;
		/// <summary>
		/// True while a drain is running, so WriteToListeners does not start a second one.
		/// </summary>
		private bool processing;
		private object writeLock = new object();
		/// <summary>
		/// Messages waiting to be written; guarded by writeLock and emptied by each drain pass.
		/// </summary>
		private List<OutputItem> outputList = new List<OutputItem>();

		internal LoggingController( CorDebuggerController controller ) {
			if(controller == null)
				throw new ArgumentNullException("controller");
			this.controller = controller;

			//Attach to debugger's process events
			this.controller.CorDebuggerImpl.LogMessage				+= new LogMessageEventHandler(debugger_LogMessage);
			this.controller.CorDebuggerImpl.ProcessExited			+= new ProcessExitedEventHandler(debugger_ExitProcess);
			this.controller.CorDebuggerImpl.ExceptionUnhandled		+= new ExceptionEventHandler(CorDebuggerImpl_ExceptionUnhandled);
			this.controller.CorDebuggerImpl.LoadDebugDocument		+= new LoadDebugDocumentEventHandler(CorDebuggerImpl_LoadDebugDocument);
			this.controller.CorDebuggerImpl.ThreadCreated			+= new ThreadEventHandler(CorDebuggerImpl_ThreadCreated);
			this.controller.CorDebuggerImpl.LoadAssembly			+= new AssemblyEventHandler(CorDebuggerImpl_LoadAssembly);
			this.controller.CorDebuggerImpl.LoadModule				+= new ModuleEventHandler(CorDebuggerImpl_LoadModule);
			this.controller.CorDebuggerImpl.UnloadModule			+= new ModuleEventHandler(CorDebuggerImpl_UnloadModule);
			this.controller.CorDebuggerImpl.ThreadExited			+= new ThreadExitedEventHandler(CorDebuggerImpl_ThreadExited);
			this.controller.CorDebuggerImpl.UnmanagedOutputString	+= new UnmanagedOutputStringEventHandler(CorDebuggerImpl_UnmanagedOutputString);
		}

		/// <summary>
		/// Clearing controller makes repeat calls do nothing, and it makes a drain that is still
		/// running stop at its next null check.
		/// </summary>
		public void Dispose() {
			if( controller != null ) {
				//Detach from debugger's process events
				controller.CorDebuggerImpl.LogMessage				-= new LogMessageEventHandler(debugger_LogMessage);
				controller.CorDebuggerImpl.ProcessExited			-= new ProcessExitedEventHandler(debugger_ExitProcess);
				controller.CorDebuggerImpl.ExceptionUnhandled		-= new ExceptionEventHandler(CorDebuggerImpl_ExceptionUnhandled);
				controller.CorDebuggerImpl.LoadDebugDocument		-= new LoadDebugDocumentEventHandler(CorDebuggerImpl_LoadDebugDocument);
				controller.CorDebuggerImpl.ThreadCreated			-= new ThreadEventHandler(CorDebuggerImpl_ThreadCreated);
				controller.CorDebuggerImpl.LoadAssembly				-= new AssemblyEventHandler(CorDebuggerImpl_LoadAssembly);
				controller.CorDebuggerImpl.UnloadAssembly			-= new AssemblyEventHandler(CorDebuggerImpl_UnloadAssembly);
				controller.CorDebuggerImpl.LoadModule				-= new ModuleEventHandler(CorDebuggerImpl_LoadModule);
				controller.CorDebuggerImpl.UnloadModule				-= new ModuleEventHandler(CorDebuggerImpl_UnloadModule);
				controller.CorDebuggerImpl.ThreadExited				-= new ThreadExitedEventHandler(CorDebuggerImpl_ThreadExited);
				controller.CorDebuggerImpl.UnmanagedOutputString	-= new UnmanagedOutputStringEventHandler(CorDebuggerImpl_UnmanagedOutputString);
				controller = null;
			}
		}

		internal void WriteToListeners( string message, OutputWriterFilter filter ) {
			// Append message to the list of messages to write.
			// Start output writer if idle.
			bool writerIdle = true;
			// Queue length after this item was added, read inside the lock so that it matches the
			// add.
			int queuedCount = 0;
			OutputItem item = new OutputItem();
			item.Message = message;
			item.Filter = filter;
			lock( writeLock ) {
				outputList.Add( item );
				queuedCount = outputList.Count;
				if( processing ) 
					writerIdle = false;
			}
			if( writerIdle ) {
				Form window = controller.CorDebugger.IdeBackground.MainWindow;
				// If the main window has no handle or is disposed, the item stays queued and is
				// written by the next drain that runs.
				if( window.IsHandleCreated && !window.IsDisposed ) {
					// From another thread, a drain is posted only when this item made the queue
					// length 1. A longer queue means an earlier call already posted a drain that
					// has not yet run. For example, three events before the UI thread runs give
					// counts 1, 2 and 3, so there is one BeginInvoke and it writes all three.
					if( window.InvokeRequired ) {
						// ignore, if already queued (into the MainWindow message queue) for output writing
						if( queuedCount == 1 )
							window.BeginInvoke( new MethodInvoker( __WriteToListeners ) );
					} else {
						// Already on the UI thread and idle, so the queue is drained
						// synchronously.
						__WriteToListeners();
					}
				}
			}
		}

		private void __WriteToListeners() {
			try {
				OutputItem[] items = null;
				while( true ) {
					lock( writeLock ) {
						// The queue is copied and cleared under the lock, so producers can keep
						// adding while the slow writing happens outside it.
						items = outputList.ToArray();
						outputList.Clear();
						processing = true;
					}
					StringBuilder buffer = new StringBuilder();
					foreach( IOutputListener listener in controller.CorDebugger.OutputListeners ) {
						// The buffer is reused for each listener and reset so that every listener
						// gets only its own filtered messages.
						buffer.Length = 0;
						for( int i = 0; i < items.Length; i++ ) {
							OutputItem item = items[ i ];
							// If the controller was disposed or the listeners went away mid-drain,
							// the rest of the snapshot is dropped.
							if( controller == null || controller.CorDebugger == null || controller.CorDebugger.OutputListeners == null ) {
								processing = false;
								return;
							}
							try {
								// Thread-abort kinds are rethrown. Any other filter failure is
								// written as error text and reported, so one bad filter does not
								// stop the other messages.
								if( (item.Filter == null) || item.Filter(listener.Settings) )
									buffer.Append( item.Message );
							} catch( System.Threading.ThreadAbortException ) {
								throw;
							} catch( System.Threading.ThreadInterruptedException ) {
								throw;
							} catch( XThreadAbortException ) {
								throw;
							} catch( System.Exception ex ) {
								buffer.Append( "MELMEREN Debugger error: " + ex.ToString() );
								ErrorReportingLogger.ReportNonfatalException( ex );
							}
						}
						// Each listener gets at most one Write per pass, and none when no message
						// passed its filter.
						if( buffer.Length > 0 ) {
							listener.OutputWriter.Write( buffer.ToString() );
						}
					}
					// Items added while writing cause another pass. The flag is cleared only when
					// the queue is empty, so no item is left without a drain to write it.
					lock( writeLock ) {
						if( outputList.Count > 0 )
							continue;
						processing = false;
						break;
					}
				}
			} catch( System.Threading.ThreadAbortException ) {
				throw;
			} catch( System.Threading.ThreadInterruptedException ) {
				throw;
			} catch( XThreadAbortException ) {
				throw;
			} catch( System.Exception ex ) {
				// After an unexpected failure the queue is discarded and the flag reset, so a
				// later WriteToListeners call can start a fresh drain.
				lock( writeLock ) {
					outputList.Clear();
					processing = false;
				}
				ErrorReportingLogger.ReportNonfatalException( ex );
			}
		}

		/// <summary>
		/// Passes the name through each project's InternalSecureOutputFile in solution order, each
		/// result feeding the next.
		/// </summary>
		private string Secure( string name ) {
			foreach( Project project in controller.CorDebugger.IdeBackground.Solution.Projects )
				name = project.InternalSecureOutputFile( name, FileNameUtility.GetSafeFileName( null ) );
			return name;
		}
		
		private void debugger_ExitProcess(object sender, ProcessExitedEventArgs args) {
			string targetName = string.Empty;
			// targetName is empty, so process 1234 formats as "'[1234] '".
			string processData = string.Format( CultureInfo.InvariantCulture, "'[{0}] {1}'", args.ProcessId.ToString( CultureInfo.CurrentUICulture ), targetName );
			// Exit code in decimal and hex, e.g. 255 becomes "255 (0xff)".
			string exitCode = args.ExitCode.ToString( CultureInfo.CurrentUICulture ) + " (0x" + args.ExitCode.ToString( "x", CultureInfo.CurrentUICulture ) + ")";
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.TheProgramHasExited", processData, exitCode ) + Environment.NewLine, new OutputWriterFilter( this.ExitProcessFilter ) );
		}

		private void debugger_LogMessage(object sender, LogMessageEventArgs args) {
			WriteToListeners(args.Message, new OutputWriterFilter(LogMessageFilter));
		}

		private void CorDebuggerImpl_ExceptionUnhandled( object sender, ExceptionEventArgs args ) {
			string exceptionHelp = null;
			// Evaluates the exception's string form in the current frame of the thread that raised
			// it.
			DebugValueResult evaluationResult = args.Exception.EvaluateToString( args.Thread.CurrentFrame );
			if( evaluationResult.Status == DebugValueStatus.OK ) {
				// reading exception
				if( evaluationResult.Value.Category == DebugTypeCategory.Object ) {
					exceptionHelp = evaluationResult.Value.GetStringValue();
				} else {
					exceptionHelp = evaluationResult.Value.FormatValue();
				}
			} else {
				// evaluation of exception message failed
				exceptionHelp = "";
			}
			string type = LanguageManager.CurrentLanguage.FormatType( args.Exception.ValueType.CodeCompletionType );
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.ExceptionUnhandledOccurred", type, exceptionHelp ), new OutputWriterFilter( this.LogExceptionUnhandledFilter ) );
		}
		
		private void CorDebuggerImpl_LoadDebugDocument(object sender, MELMEREN.Debugging.LoadDebugDocumentEventArgs args) {
		}

		private void CorDebuggerImpl_ThreadCreated( object sender, ThreadEventArgs args ) {
		}

		private void CorDebuggerImpl_ThreadExited( object sender, ThreadExitedEventArgs args ) {
			// Disposed threads are skipped. A null name becomes empty, so unnamed thread 7 shows
			// as "'[7] '".
			if( args.Thread.IsDisposed ) return;
			string threadName = args.Thread.Name;
			string threadData = string.Format( CultureInfo.InvariantCulture, "'[{0}] {1}'", args.Thread.Id.ToString( CultureInfo.CurrentUICulture ), ( threadName == null ) ? "" : threadName );
			string exitCode = args.ExitCode.ToString( CultureInfo.CurrentUICulture ) + " (0x" + args.ExitCode.ToString( "x", CultureInfo.CurrentUICulture ) + ")";
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.ThreadExited", threadData, exitCode ) + Environment.NewLine, new OutputWriterFilter( this.ThreadExitFilter ) );
		}

		private void CorDebuggerImpl_LoadAssembly( object sender, AssemblyEventArgs args ) {
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.LoadAssembly", Secure( args.AppDomain ), Secure( args.AssemblyName ) ) + Environment.NewLine, new OutputWriterFilter( this.LoadAssemblyFilter ) );
		}

		private void CorDebuggerImpl_LoadModule( object sender, ModuleEventArgs args ) {
			// Disposed modules are skipped; the message key depends on whether the module has
			// debug info.
			if( args.Module.IsDisposed ) return;
			if( args.Module.HasDebugInfo ) {
				WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.LoadModule.HasDebugInfo", Secure( args.AppDomain ), Secure( args.Module.Name ) ) + Environment.NewLine, new OutputWriterFilter( this.LoadModuleFilter ) );
			} else {
				WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.LoadModule.HasNoDebugInfo", Secure( args.AppDomain ), Secure( args.Module.Name ) ) + Environment.NewLine, new OutputWriterFilter( this.LoadModuleFilter ) );
			}
		}

		private void CorDebuggerImpl_UnloadModule( object sender, ModuleEventArgs args ) {
			if( args.Module.IsDisposed ) return;
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.UnloadModule", Secure( args.AppDomain ), Secure( args.Module.Name ) ) + Environment.NewLine, new OutputWriterFilter( this.UnloadModuleFilter ) );
		}

		private void CorDebuggerImpl_UnloadAssembly( object sender, AssemblyEventArgs args ) {
			WriteToListeners( LocalizationManager.GetString( "MELMEREN.IDE.Debugger.Debugger.UnloadAssembly", Secure( args.AppDomain ), Secure( args.AssemblyName ) ) + Environment.NewLine, new OutputWriterFilter( this.UnloadAssemblyFilter ) );
		}

		/// <summary>
		/// Each filter ties one kind of event to the matching switch in a listener's settings.
		/// </summary>
		private bool LogExceptionUnhandledFilter( OutputListenerSettings settings ) { return settings.LogExceptionUnhandled; }
		private bool LogMessageFilter( OutputListenerSettings settings ) { return settings.LogMessage; }
		private bool ThreadExitFilter( OutputListenerSettings settings ) { return settings.LogThreadExited; }
		private bool LoadAssemblyFilter( OutputListenerSettings settings ) { return settings.LogLoadAssembly; }
		private bool ExitProcessFilter( OutputListenerSettings settings ) { return settings.LogExitProcess; }
		private bool LoadModuleFilter( OutputListenerSettings settings ) { return settings.LogLoadModule; }
		private bool UnloadModuleFilter( OutputListenerSettings settings ) { return settings.LogUnloadModule; }
		private bool UnloadAssemblyFilter( OutputListenerSettings settings ) { return settings.LogUnloadAssembly; }

		private void CorDebuggerImpl_UnmanagedOutputString(object sender, UnmanagedOutputStringEventArgs args)
		{
			// Unmanaged output strings use the same LogMessage switch as managed log messages.
			WriteToListeners(args.Message, new OutputWriterFilter(LogMessageFilter));
		}
	}
}
