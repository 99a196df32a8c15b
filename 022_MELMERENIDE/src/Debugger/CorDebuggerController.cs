/*
 * Connects a lazily created debugger engine to the IDE-facing CorDebugger object. Engine events
 * record a break reason on CorDebugger, then post a notification to the main window's thread, and
 * CorDebugger raises its own events there. After each stop, the thread list is marked stale and
 * rebuilt on demand, keeping the wrapper objects of engine threads that still exist. An unhandled
 * exception is captured into three fields that the stop handler later shows in a dialog and then
 * clears. Dispose releases the breakpoint and logging controllers before the engine, under the
 * same lock used for creation.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.Project;
using MELMEREN.Debugging;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.IDE.Controls;
using MELMEREN.Localization;

namespace MELMEREN.IDE.Debugger
{
	internal sealed class CorDebuggerController : IDisposable
	{
		/// <summary>
		/// Returns null until the engine exists. Reading CorDebuggerImpl here creates the engine if
		/// needed, and creating the engine also creates this controller.
		/// </summary>
		public CorDebuggerBreakpointCotroller CorDebuggerBreakpointCotrollerImpl
		{
			get
			{
				if (CorDebuggerImpl == null)
					return null;
				return corDebuggerBreakpointCotrollerImpl;
			}
		}
		
		internal CorDebuggerNavigator CorDebuggerNavigator
		{
			get{return corDebuggerNavigator;}
		}
		
		private CorDebuggerNavigator corDebuggerNavigator;
		private CorDebuggerBreakpointCotroller corDebuggerBreakpointCotrollerImpl;
		
		public bool CorDebuggerImplCreated
		{
			get{return corDebuggerImplCreated;}
		}

		private bool corDebuggerImplCreated = false;
		private MELMEREN.Debugging.Debugger corDebuggerImpl;
		private LoggingController loggingController;

		/// <summary>
		/// Double-checked lazy creation locked on this: the inner null check stops two threads that
		/// both saw null from each building an engine. UnmanagedDebugging is read once, defaulting
		/// to false. If construction throws, the error is shown to the user and the getter returns
		/// whatever had been assigned, so callers can get null.
		/// </summary>
		internal MELMEREN.Debugging.Debugger CorDebuggerImpl
		{
			get
			{
				if (corDebuggerImpl == null)
				{
					lock (this)
					{
						try
						{
							if (corDebuggerImpl == null)
							{
								bool unmanaged = XApplicationSettings.GetBoolean("UnmanagedDebugging"
									, false);
								
								corDebuggerImpl = new CustomizedDebugger(unmanaged);
								corDebuggerImpl.ExceptionFilter = new DebuggerExceptionFilter();
								corDebuggerImpl.StepComplete += new StepEventHandler(debugger_StepComplete);
								corDebuggerImpl.AfterStopDebugging += new EventHandler(debugger_AfterStopDebugging);
								corDebuggerImpl.AfterBreakAll += new EventHandler(debugger_AfterBreakAll);
								corDebuggerImpl.CannotStopDebuggee += new CannotStopDebuggeeEventHandler(corDebuggerImpl_CannotStopDebuggee);
								corDebuggerImpl.ProcessExited += new ProcessExitedEventHandler(debugger_ExitProcess);
								corDebuggerImpl.ProcessDetached += new ProcessDetachedEventHandler(debugger_DetachProcess);
								corDebuggerImpl.ExceptionUnhandled += new ExceptionEventHandler(corDebuggerImpl_ExceptionUnhandled);
									
								// Both controllers are built after the engine's handlers are
								// attached and before corDebuggerImplCreated is set, so a true
								// flag means the whole set exists.
								corDebuggerBreakpointCotrollerImpl = new CorDebuggerBreakpointCotroller(this);
								loggingController = new LoggingController(this);
								
								corDebuggerImplCreated = true;
							}
						}
						catch(ThreadAbortException)
						{
							// Thread abort and interrupt signals, including XThreadAbortException,
							// are rethrown unchanged so that only ordinary exceptions reach the
							// general handler; the same pattern recurs in the handlers below.
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception ex)
						{
							HandledExceptionForm.ShowHandledException(ex);
						}
					}
				}
				
				return corDebuggerImpl;
			}
		}
		
		/// <summary>
		/// A detach records the same ProcessExit break reason as a real exit; only the notification
		/// raised on the UI thread differs. Other exceptions are reported and then rethrown to the
		/// engine.
		/// </summary>
		private void debugger_DetachProcess(object sender, ProcessDetachedEventArgs args)
		{
			try
			{
				this.CorDebugger.breakReason = BreakReason.ProcessExit;

				OnDebuggerDetachProcess();
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException (e);
				
				throw;
			}
		}
		
		private void debugger_ExitProcess(object sender, ProcessExitedEventArgs args)
		{
			try
			{
				this.CorDebugger.breakReason = BreakReason.ProcessExit;

				OnDebuggerExitProcess();
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException (e);
				
				throw;
			}
		}

		private void debugger_AfterBreakAll(object sender, EventArgs args)
		{
			try
			{
				// An engine stop with no recorded reason is labelled FirstThreadCreate; any other
				// reason counts as a break request.
				if (CorDebuggerImpl.StopReason == DebugStopReason.None)
				{
					this.CorDebugger.breakReason = BreakReason.FirstThreadCreate;
				}
				else
				{
					this.CorDebugger.breakReason = BreakReason.Break;
				}
				
				OnDebuggerStopped ();
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException (e);
				
				throw;
			}
		}

		private void debugger_AfterStopDebugging(object sender, EventArgs args)
		{
		}

		internal CorDebugger CorDebugger
		{
			get
			{
				return corDebugger;
			}
		}
		
		private CorDebugger corDebugger;
		
		/// <summary>
		/// One collection instance for the controller's lifetime; RebuildThreadCollectionImpl
		/// empties and refills it in place rather than replacing it.
		/// </summary>
		private ThreadCollection threadCollection = new ThreadCollection();

		/// <summary>
		/// Only the navigator is built here; the engine waits for the first read of
		/// CorDebuggerImpl.
		/// </summary>
		internal CorDebuggerController(CorDebugger corDebugger)
		{
			this.corDebugger = corDebugger;
			corDebuggerNavigator = new CorDebuggerNavigator(corDebugger);
		}

		private void debugger_StepComplete(object sender, StepEventArgs args)
		{
			try
			{
				this.CorDebugger.breakReason = BreakReason.Step;

				// Marks the thread that finished stepping as the one the navigator should prefer
				// when it positions on the stop.
				this.CorDebuggerNavigator.PreferDebugThread = args.Thread;
				
				OnDebuggerStopped();
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception e)
			{
				ErrorReportingLogger.ReportNonfatalException (e);
			
				throw;
			}
		}
		
		/// <summary>
		/// Locks on this, like engine creation, so disposal cannot interleave with it. The
		/// controllers go before the engine. Because the field is nulled, a later read of
		/// CorDebuggerImpl would build a new engine.
		/// </summary>
		public void Dispose()
		{
			lock (this)
			{
				if (corDebuggerBreakpointCotrollerImpl != null)
				{
					corDebuggerBreakpointCotrollerImpl.Dispose();
					corDebuggerBreakpointCotrollerImpl = null;
				}
				
				if (loggingController != null)
				{
					loggingController.Dispose();
					loggingController = null;
				}

				if (corDebuggerImpl != null)
				{
					corDebuggerImpl.StepComplete -= new StepEventHandler(debugger_StepComplete);
					corDebuggerImpl.AfterStopDebugging -= new EventHandler(debugger_AfterStopDebugging);
					corDebuggerImpl.AfterBreakAll -= new EventHandler(debugger_AfterBreakAll);
					corDebuggerImpl.ProcessExited -= new ProcessExitedEventHandler(debugger_ExitProcess);
					corDebuggerImpl.ProcessDetached -= new ProcessDetachedEventHandler(debugger_DetachProcess);
					corDebuggerImpl.Dispose();
					corDebuggerImpl = null;
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread. rebuildThreads is set before the events fire, so handlers that
		/// read CurrentThreads or CurrentThread see a fresh list. A non-null
		/// lastExceptionObjectValue means an unhandled exception is pending and the dialog is
		/// shown.
		/// </summary>
		private void _OnDebuggerStoppedImpl()
		{
			if (corDebugger == null || corDebuggerNavigator == null)
				return;
			
			if (corDebugger.IsDisposed)
				return;
			
			try
			{
				rebuildThreads = true;
				
				corDebugger.OnDebuggerStopped(EventArgs.Empty);

				corDebugger.OnCurrentThreadChanged(EventArgs.Empty);
				corDebugger.OnCurrentStackFrameChanged(EventArgs.Empty);
				
				if (lastExceptionObjectValue != null)
				{
					using(DebuggerExceptionForm dlg = new DebuggerExceptionForm())
					{
						dlg.ExceptionName = lastExceptionObjectName;
						// Single-line details get the current thread's stack trace appended; for
						// example "Boom" becomes "Boom", a newline, then the trace.
						if (lastExceptionObjectValue == null || lastExceptionObjectValue.IndexOf('\n') == -1)
						{
							if (CurrentThread != null)
							{
								if(lastExceptionObjectValue == null)
								{
									lastExceptionObjectValue = CurrentThread.FormatStackTrace();
								}
								else
								{
									lastExceptionObjectValue = lastExceptionObjectValue + Environment.NewLine + CurrentThread.FormatStackTrace();
								}
							}
						}
						dlg.Message = lastExceptionObjectMessage;
						dlg.Details = lastExceptionObjectValue;
						
						if (ApplicationManager.ApplicationMainForm != null)
							ApplicationManager.ApplicationMainForm.Activate();
						
						DialogResult res = dlg.ShowDialog(ApplicationManager.ApplicationMainForm);
						
						// Cleared as soon as the dialog closes so that the next ordinary stop does
						// not show the same exception again.
						lastExceptionObjectValue = null;
						
						// Retry resumes the debuggee and Ignore leaves it stopped; any other
						// result, including closing the dialog, stops debugging.
						switch(res)
						{
							case DialogResult.Retry:
							{
								corDebugger.Go();
							}
							break;
							case DialogResult.Ignore:
							{
							}
							break;
							default:
							{
								corDebugger.Stop();
							}
							break;
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				// Failures go to Application.OnThreadException, so the application's
				// ThreadException handling deals with them instead of the BeginInvoke caller.
				Application.OnThreadException(ex);
			}
		}

		private void _OnDebuggerDetachProcess()
		{
			if (corDebugger == null || corDebuggerNavigator == null || corDebugger.IsDisposed)
				return;

			try
			{
				corDebuggerNavigator.UnmarkSelection();

				this.CorDebugger.OnDetach(EventArgs.Empty);
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}

		private void _OnDebuggerExitProcess()
		{
			if (corDebugger == null || corDebuggerNavigator == null || corDebugger.IsDisposed)
				return;

			try
			{
				corDebuggerNavigator.UnmarkSelection();

				this.CorDebugger.OnTerminate(EventArgs.Empty);
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Application.OnThreadException(ex);
			}
		}

		/// <summary>
		/// Engine callbacks can arrive off the UI thread. In that case the work is posted
		/// asynchronously with BeginInvoke and dropped if the window is disposed or has no handle.
		/// With no main window, or already on the UI thread, it runs inline.
		/// </summary>
		internal void OnDebuggerExitProcess()
		{
			Form mainWindow = corDebugger.IdeBackground.MainWindow;
			
			if (mainWindow != null && mainWindow.InvokeRequired)
			{
				if (!mainWindow.IsDisposed && mainWindow.IsHandleCreated)
				{
					mainWindow.BeginInvoke(new MethodInvoker(_OnDebuggerExitProcess));
				}
			}
			else
			{
				_OnDebuggerExitProcess();
			}
		}

		internal void OnDebuggerDetachProcess()
		{
			Form mainWindow = corDebugger.IdeBackground.MainWindow;
			
			if (mainWindow != null && mainWindow.InvokeRequired)
			{
				if (!mainWindow.IsDisposed && mainWindow.IsHandleCreated)
				{
					mainWindow.BeginInvoke(new MethodInvoker(_OnDebuggerDetachProcess));
				}
			}
			else
			{
				_OnDebuggerDetachProcess();
			}
		}

		internal void OnDebuggerStopped()
		{
			Form mainWindow = corDebugger.IdeBackground.MainWindow;
			
			if (mainWindow != null && mainWindow.InvokeRequired)
			{
				if (!mainWindow.IsDisposed && mainWindow.IsHandleCreated )
				{
					mainWindow.BeginInvoke(new MethodInvoker(_OnDebuggerStoppedImpl));
				}
			}
			else
			{
				_OnDebuggerStoppedImpl();
			}
		}
		
		/// <summary>
		/// A stale list is rebuilt on read, so the first access after a stop pays for the rebuild.
		/// </summary>
		public IThreadCollection CurrentThreads
		{
			get
			{
				if (rebuildThreads)
					RebuildThreadCollection();
				
				return threadCollection;
			}
		}
		
		/// <summary>
		/// Conditional on DEBUG, so calls to it are removed from other builds. It walks the caller
		/// chain and stops once the text passes 10000 characters.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		internal void TraceFrame (DebugFrame frame)
		{
			StringBuilder str = new StringBuilder();
			while (!frame.IsNull)
			{
				String typeName = LanguageManager.CurrentLanguage.FormatName (frame.IPPos.Method.Class.GetTypeName (frame.GenericTypeArguments));
				String methodName = LanguageManager.CurrentLanguage.FormatName (frame.IPPos.Method.GetName (frame.GenericMemberArguments));
				
				if (frame.HasDebugInfo)
				{
					str.Append (String.Format(CultureInfo.InvariantCulture, "{0}!{1}.{2}({3},{4})+{5}", Path.GetFileName (frame.IPPos.Method.Module.Name), typeName, methodName, frame.DocPos.Line, frame.DocPos.Column, frame.IPPos.Offset));
				}
				else
				{
					str.Append (String.Format(CultureInfo.InvariantCulture, "{0}!{1}.{2}+{3}", Path.GetFileName (frame.IPPos.Method.Module.Name), typeName, methodName, frame.IPPos.Offset));
				}
				
				str.Append (Environment.NewLine);
				
				frame = frame.CallerFrame;
				
				if (str.Length > 10000)
					break;
			}
			
			str.Append ("\n\n\n\n");
			int x = str.Length;
		}
		
		/// <summary>
		/// Runs through InvokeOnSafeThread. A matched wrapper is refreshed and moved out of the old
		/// collection, so afterwards it holds only wrappers for threads that no longer exist, and
		/// those are disposed. Example: old [A,B] and engine [B,C] give B refreshed, C created, A
		/// disposed, and the result [B,C] in engine order.
		/// </summary>
		private void RebuildThreadCollectionImpl()
		{
			int threadCount = CorDebuggerImpl.ThreadCount;
			List<Thread> threads = new List<Thread>(threadCount);
			// ThreadCount is re-read each pass; the earlier read only sizes the list.
			for (int i=0; i<CorDebuggerImpl.ThreadCount; ++i)
			{
				DebugThread debugThread = CorDebuggerImpl.GetThread(i);
				bool found = false;
				for (int j=0; j<threadCollection.Count; ++j)
				{
					CorDebuggerThread thread = (CorDebuggerThread)threadCollection[j];
					
					if (thread.DebugThread == debugThread)
					{
						thread.UpdateFrames ();
						threads.Add (thread);
						threadCollection.RemoveAt (j);
						found = true;
						break;
					}
				}
			
				if (!found)
				{
					Thread thread = CorDebuggerThread.CreateThread(this.CorDebugger, debugThread);
					threads.Add (thread);
				}
			}
			
			while (threadCollection.Count > 0)
			{
				((CorDebuggerThread)threadCollection[0]).Dispose();
				threadCollection.RemoveAt (0);
			}
			
			for (int i=0; i<threads.Count; ++i)
			{
				threadCollection.Add (threads[i]);
			}
		}

		/// <summary>
		/// Rebuilds the threads...
		/// </summary>
		private void RebuildThreadCollection()
		{
			// The flag is cleared before rebuilding, so nested reads of CurrentThreads or
			// CurrentThread during the rebuild return at once. currentThread is reset because its
			// wrapper may be disposed by the rebuild.
			if (!rebuildThreads)
			{
				return;
			}
			
			rebuildThreads = false;
			currentThread = null;
			
			CorDebuggerImpl.InvokeOnSafeThread( new CodeDelegate(RebuildThreadCollectionImpl));
		}

		bool rebuildThreads = false;
		
		private IThread currentThread;
		
		public IThread CurrentThread
		{
			get
			{
				if (rebuildThreads)
					RebuildThreadCollection();
				
				// With no thread chosen, the first thread is used, which also points the engine's
				// StoppedThread at it.
				if (currentThread == null && threadCollection.Count > 0)
				{
					InternalSetCurrentThread(threadCollection[0]);
				}
				
				return currentThread;
			}
			// Assigning the current value does nothing and null throws. The engine's StoppedThread
			// is set before any pending rebuild and before the membership check. The cast means an
			// IThread that is not a CorDebuggerThread raises InvalidCastException.
			set
			{
				if (currentThread != value)
				{
					if (value == null)
						throw new ArgumentNullException("value");
					
					CorDebuggerImpl.StoppedThread = ((CorDebuggerThread)value).DebugThread;
					
					if (rebuildThreads)
						RebuildThreadCollection();
					
					if (!threadCollection.Contains(value))
					{
						throw new ArgumentOutOfRangeException("Thread is not valid for this location");
					}
			
					currentThread = value;
					
					this.CorDebugger.OnCurrentThreadChanged(EventArgs.Empty);
					this.CorDebugger.OnCurrentStackFrameChanged(EventArgs.Empty);
				}
			}
		}
		
		/// <summary>
		/// Reading CurrentThreads may trigger a rebuild first; the search then compares DebugThread
		/// references under the collection's SyncRoot and returns null if there is no match.
		/// </summary>
		internal IThread FromDebugThread(DebugThread debugThread)
		{
			IThreadCollection threads = CurrentThreads;
			if (threads == null)
				return null;
			
			lock (threads.SyncRoot)
			{
				foreach (CorDebuggerThread thread in threads)
				{
					if (thread.DebugThread == debugThread)
					{
						return thread;
					}
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Uses the field rather than the lazy property, so the engine must already exist or this
		/// throws.
		/// </summary>
		public void InternalSetCurrentThread(IThread thread)
		{
			currentThread = thread;
			corDebuggerImpl.StoppedThread = ((CorDebuggerThread)thread).DebugThread;
		}
		
		/// <summary>
		/// Filled by corDebuggerImpl_ExceptionUnhandled and read by _OnDebuggerStoppedImpl, which
		/// treats a non-null value as the signal to show the dialog.
		/// </summary>
		private string lastExceptionObjectName;
		private string lastExceptionObjectMessage;
		private string lastExceptionObjectValue;
		
		private void corDebuggerImpl_ExceptionUnhandled(object sender, ExceptionEventArgs args)
		{
			try
			{
				this.CorDebugger.breakReason = BreakReason.ExceptionNotHandled;

				lastExceptionObjectValue = "";
				lastExceptionObjectName = "";
				lastExceptionObjectMessage = null;
				
				IDebugValue value = args.Exception;
				IDebugType type = (value != null ? value.ValueType : null);
				if (value != null && type != null)
				{
					// The message is read from the exception object's "_message" field. A
					// string-typed value has one character trimmed from each end, so a formatted
					// "\"Boom\"" becomes Boom, and a result of two characters or fewer becomes
					// null.
					DebugField field = type.Class.FindField("_message", true);
					if (field != null)
					{
						IDebugValue fieldValue = value.GetObjectFieldValue(field);
						if (fieldValue == null || fieldValue.IsNull)
						{
							lastExceptionObjectMessage = null;
						}
						else
						{
							lastExceptionObjectMessage = fieldValue.FormatValue();
							if(fieldValue.Category == DebugTypeCategory.StringObject)
							{
								if(lastExceptionObjectMessage != null && lastExceptionObjectMessage.Length > 2)
								{
									lastExceptionObjectMessage = lastExceptionObjectMessage.Substring(1, lastExceptionObjectMessage.Length - 2);
								}
								else
								{
									lastExceptionObjectMessage = null;
								}
							}
						}
					}
				}
				else
				{
					lastExceptionObjectMessage = null;
				}
				
				// A missing or empty message is replaced by a localized text built from the
				// exception's formatted type name, or "<???>" if the type is unknown.
				if (lastExceptionObjectMessage == null || lastExceptionObjectMessage.Length == 0)
				{
					string flatType;
					if (value != null && type != null)
					{
						flatType = MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage.FormatType(type.CodeCompletionType);
					}
					else
					{
						flatType = "<???>";
					}
					this.lastExceptionObjectMessage = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.IDE.Debugger.CorDebuggerController.ExceptionWasThrown", flatType);
				}
				
				// The details come from evaluating ToString in the throwing thread's current
				// frame. If that thread is disposing or has no frame, the message is used instead.
				// A failed evaluation leaves the details empty.
				if (value != null && !args.Thread.IsDisposing && !args.Thread.IsDisposed && !args.Thread.CurrentFrame.IsNull)
				{
					DebugValueResult strVal = value.EvaluateToString(args.Thread.CurrentFrame);
					
					if (strVal.Status == DebugValueStatus.OK)
					{
						if (strVal.Value.Category == DebugTypeCategory.StringObject)
						{
							lastExceptionObjectValue = strVal.Value.GetStringValue();
						}
						else
						{
							lastExceptionObjectValue = strVal.Value.FormatValue();
						}
					}
					else
					{
						lastExceptionObjectValue = "";
					}
				}
				else
				{
					lastExceptionObjectValue = lastExceptionObjectMessage;
				}
				
				lock (this.CorDebugger.IdeBackground.Solution.Projects.SyncRoot)
				{
					// filters any refs to the added temp file...
					foreach (MELMEREN.SourceCode.Project.Project project in this.CorDebugger.IdeBackground.Solution.Projects)
					{
						lock (project.ProjectItems.SyncRoot)
						{
							foreach (ProjectItem projectItem in project.ProjectItems)
							{
								string buildSourceFile = projectItem.Properties.BuildSourceFile;
								if (buildSourceFile != null)
								{
									// file names are all lower in debug interface...
									if (buildSourceFile.Length > 1)
									{
										buildSourceFile = buildSourceFile[0].ToString(System.Globalization.CultureInfo.InvariantCulture).ToLower(System.Globalization.CultureInfo.InvariantCulture) + buildSourceFile.Substring(1);
									}
									
									if (projectItem.GeneratedToTemporarySourceFile)
									{
										lastExceptionObjectValue = lastExceptionObjectValue.Replace(buildSourceFile + ":", "");
									}
								}
							}
						}
					}
				}
				
				// Caps the details at 10000 characters plus "..." before they are shown in the
				// dialog.
				if (lastExceptionObjectValue.Length > 10000)
				{
					lastExceptionObjectValue = lastExceptionObjectValue.Substring(0, 10000) + "...";
				}
				
				try
				{
					if (value != null && type != null)
					{
						lastExceptionObjectName = MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage.FormatType(type.CodeCompletionType);
					}
					else
					{
						lastExceptionObjectName = "<???>";
					}
				}
				catch (ObjectDisposedException ex)
				{
					ErrorReportingLogger.ReportNonfatalException (ex);
					lastExceptionObjectName = "<???>";
				}
				
				// The throwing thread becomes the navigator's preference before the stop
				// notification is queued.
				this.CorDebugger.CorDebuggerNavigator.PreferDebugThread = args.Thread;
				OnDebuggerStopped();
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		private DebuggerCannotTerminate dlg;
		private CannotStopDebuggeeEventArgs args;
		/// <summary>
		/// The process id is read before the modal dialog opens. If Kill fails, for example because
		/// GetProcessById finds no running process, the error is only reported as non-fatal.
		/// </summary>
		private void corDebuggerImpl_CannotStopDebuggee(object sender, CannotStopDebuggeeEventArgs args)
		{
			this.args = args;
			
			try
			{
				using (dlg = new DebuggerCannotTerminate())
				{
					int id = corDebuggerImpl.ProcessId;
					if (dlg.ShowDialog(null) == DialogResult.OK)
					{
						try
						{
							System.Diagnostics.Process.GetProcessById(id).Kill();
						}
						catch (ThreadAbortException)
						{
							throw;
						}
						catch (ThreadInterruptedException)
						{
							throw;
						}
						catch (XThreadAbortException)
						{
							throw;
						}
						catch (Exception ex)
						{
							ErrorReportingLogger.ReportNonfatalException(ex);
						}
					}
				}
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
		}
		
		private void Application_Idle(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// Formats type names and values through the current language. A formatter failure is
		/// reported, and the base engine's formatting is used instead.
		/// </summary>
		class CustomizedDebugger : MELMEREN.Debugging.Debugger
		{
			public CustomizedDebugger(bool unmanaged) : base(unmanaged)
			{}
			
			protected internal override string FormatTypeLiteral(ITypeLiteral typeLiteral)
			{
				return MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage.FormatType(typeLiteral);
			}
			
			protected internal override string FormatValue(object value)
			{
				try
				{
					return MELMEREN.SourceCode.Languages.LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(value);
				}
				catch(Exception ex)
				{
					XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
					return base.FormatValue(value);
				}
			}
		}
	}

	/// <summary>
	/// Returns false for the two type names listed below, compared lexically, and true for every
	/// other type, including a null type.
	/// </summary>
	internal class DebuggerExceptionFilter : IDebugExceptionFilter
	{
		/// <summary>
		/// Each full name is split on '.' into the segments GeneralName is built from.
		/// </summary>
		private static readonly ITypeLiteral[] IgnoredExceptionTypes = new ITypeLiteral[]
		{
			new DefaultTypeLiteralName(new GeneralName("System.Threading.ThreadAbortException".Split('.'))),
			
			new DefaultTypeLiteralName(new GeneralName("MELMEREN.XUtility.XThreadAbortException".Split('.'))),
		};

		public bool OnExceptionRaised(MELMEREN.Debugging.Debugger debugger, DebugThread thread, ITypeLiteral exceptionType)
		{
			if (exceptionType == null)
			{
				return true;
			}
			
			for (int n=0, count=IgnoredExceptionTypes.Length; n<count; ++n)
			{
				if (CodeCompletion.Utility. LexicallyEquals (exceptionType, IgnoredExceptionTypes[n]))
					return false;
			}
			
			return true;
		}
	}
}
