/*
 * Keeps the IDE's breakpoint collection and the runtime debugger in step. The constructor
 * subscribes to collection inserts and removals, to process exit, debug document loads and
 * breakpoint hits from the implementation, and to debugger start; Dispose undoes all of these. A
 * breakpoint gets its runtime counterpart when its document is loaded into the debuggee or, during
 * a session, when it is inserted. It loses that counterpart on removal or process exit. Hits are
 * mapped back to IDE breakpoints and counted, then remembered both as the last hit and in a
 * per-session set that is reset on each start.
 */
using System;
using MELMEREN.Debugging;
using MELMEREN.IDE.CodeNavigator;
using System.Diagnostics;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;
using MELMEREN.IDE.DocumentManagement;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.IDE.Debugger {
    internal class CorDebuggerBreakpointCotroller : IDisposable {
        private CorDebuggerController controller;

		/// <summary>
		/// Breakpoints hit at least once since the debugger last started, each held once.
		/// </summary>
		BreakpointCollection allBreakpointsLastHit;
        Breakpoint breakpointLastHit;

        internal CorDebuggerController CorDebuggerController {
            get {
                return this.controller;
            }
        }

		/// <summary>
		/// Read under the controller lock; the hit and start handlers assign the field.
		/// </summary>
		public Breakpoint BreakpointLastHit {
			get {
                lock (this.controller) {
                    return this.breakpointLastHit;
                }
			}
		}

        internal CorDebuggerBreakpointCotroller(CorDebuggerController controller) {
            this.controller = controller;

            // Separate collection for the per-session hit set; the handler casts below assume the
            // debugger's Breakpoints is a BreakpointCollection and throw otherwise.
            this.allBreakpointsLastHit = new BreakpointCollection(this.controller.CorDebugger);

            // set handlers
            ((BreakpointCollection) this.controller.CorDebugger.Breakpoints).Inserted += new CollectionChangeHandler(CorDebuggerBreakpointController_Inserted);
            ((BreakpointCollection) this.controller.CorDebugger.Breakpoints).Removed += new CollectionChangeHandler(CorDebuggerBreakpointController_Removed);

            this.controller.CorDebuggerImpl.ProcessExited += new ProcessExitedEventHandler(CorDebuggerImpl_ExitProcess);
            this.controller.CorDebuggerImpl.LoadDebugDocument += new MELMEREN.Debugging.LoadDebugDocumentEventHandler(CorDebuggerImpl_LoadDebugDocument);
            this.controller.CorDebuggerImpl.BreakpointHit += new MELMEREN.Debugging.BreakpointEventHandler(CorDebuggerImpl_BreakpointHit);

            this.controller.CorDebugger.Starting += Debugger_Stating;
        }

        #region process

        /// <summary>
        /// After the debuggee exits, each breakpoint drops its runtime part but stays in the
        /// collection.
        /// </summary>
        private void CorDebuggerImpl_ExitProcess(object sender, ProcessExitedEventArgs args) {
            lock (this.controller.CorDebugger.Breakpoints) {
                lock (this.controller.CorDebugger.Breakpoints.SyncRoot) {
                    foreach (CorDebuggerBreakpoint breakpoint in this.controller.CorDebugger.Breakpoints) {
                        breakpoint.DisposeCorBreakpoint(true);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a loaded debug document to the project file it came from. An empty URL yields null,
        /// a file URI is reduced to its local path, and any other scheme keeps the absolute URI as
        /// the lookup name. A disposed document throws.
        /// </summary>
        internal IBuildSourceFile GetBuildSourceFileForDocument(DebugDocument document) {
            if (document.IsDisposed) {
                throw new ObjectDisposedException("document");
            }

            string url = document.URL;
            if (url.Length == 0) {
                return null;
            }

            System.Uri uri = new System.Uri(url);

            string fileName;
            if (uri.Scheme == System.Uri.UriSchemeFile) {
                fileName = uri.LocalPath;
            } else {
                fileName = uri.AbsoluteUri;
            }

            return this.CorDebuggerController.CorDebugger.IdeBackground.CodeNavigator.GetBuildSourceFileFromFileName(fileName);
        }

        internal DebugDocument GetDocumentForBuildSourceFile(IBuildSourceFile buildSourceFile) {
            if (buildSourceFile == null) {
                throw new ArgumentNullException("buildSourceFile");
            }

            return this.CorDebuggerController.CorDebuggerImpl.GetDocument(buildSourceFile.FileName);
        }

        /// <summary>
        /// When the runtime loads a document, binds each breakpoint whose editor refers to the same
        /// build source file: it creates the runtime breakpoint for that document and registers it
        /// with the debugger. Breakpoints whose editor has no document are skipped.
        /// </summary>
        private void CorDebuggerImpl_LoadDebugDocument(object sender, LoadDebugDocumentEventArgs args) {
            lock (this.controller.CorDebugger.Breakpoints.SyncRoot) {
                if (args.Doc.IsDisposed == false) {
                    IBuildSourceFile buildSourceFile = this.GetBuildSourceFileForDocument(args.Doc);
                    if (buildSourceFile != null) {
                        ICodeNavigator codeNavigator = this.CorDebuggerController.CorDebugger.IdeBackground.CodeNavigator;
                        foreach (CorDebuggerBreakpoint breakpoint in this.controller.CorDebugger.Breakpoints) {
							if (breakpoint.DocumentEditor.Document != null) {
								if (codeNavigator.IsBuildSourceFile(breakpoint.DocumentEditor.BuildSourceFile, buildSourceFile)) {
									breakpoint.InitializeCorBreakpoint(args.Doc);
									breakpoint.AddBreakpoint(controller.CorDebugger);
								}
							}
						}
                    }
                }
            }
        }

        #endregion // process

        #region IDisposable Members

        /// <summary>
        /// Locks itself, then the controller, and rechecks the field inside; once controller is
        /// null, later calls do nothing. Breakpoints are disposed rather than removed, and the
        /// controller is cleared before the hit set.
        /// </summary>
        public void Dispose() {
            lock (this) {
                if (this.controller != null) {
                    lock (this.controller) {
                        if (this.controller != null) {
                            this.controller.CorDebuggerImpl.ProcessExited -= new ProcessExitedEventHandler(CorDebuggerImpl_ExitProcess);
                            this.controller.CorDebuggerImpl.LoadDebugDocument -= new MELMEREN.Debugging.LoadDebugDocumentEventHandler(CorDebuggerImpl_LoadDebugDocument);
                            this.controller.CorDebuggerImpl.BreakpointHit -= new MELMEREN.Debugging.BreakpointEventHandler(CorDebuggerImpl_BreakpointHit);
                            this.controller.CorDebugger.Starting -= Debugger_Stating;
                            ((BreakpointCollection) this.controller.CorDebugger.Breakpoints).Inserted -= new CollectionChangeHandler(CorDebuggerBreakpointController_Inserted);
                            ((BreakpointCollection) this.controller.CorDebugger.Breakpoints).Removed -= new CollectionChangeHandler(CorDebuggerBreakpointController_Removed);

                            lock (this.controller.CorDebugger.Breakpoints.SyncRoot) {
                                foreach (CorDebuggerBreakpoint breakpoint in this.controller.CorDebugger.Breakpoints) {
                                    // don't remove the breakpoint, because the clr will die
                                    breakpoint.Dispose();
                                }
                            }

                            this.controller = null;

                            this.allBreakpointsLastHit.Clear();
                            this.allBreakpointsLastHit = null;
                        }
                    }
                }
            }
        }

        #endregion

        #region allbreakpoints

        /// <summary>
        /// Linear search for the IDE breakpoint that owns a runtime breakpoint; returns null when
        /// none claims it.
        /// </summary>
        private Breakpoint GetBreakpointForDebugBreakpoint(DebugBreakpoint debugBreakpoint) {
            lock (this.controller.CorDebugger.Breakpoints.SyncRoot) {
                foreach (CorDebuggerBreakpoint breakpoint in this.controller.CorDebugger.Breakpoints) {
                    if (breakpoint.ContainsDebugCodeBreakpoint(debugBreakpoint)) {
                        return breakpoint;
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// A hit without a runtime breakpoint counts as a plain break. Otherwise the owning
        /// breakpoint, if one is found, gets a hit counted and joins the session set once. The
        /// last-hit field takes the lookup result even when it is null. The hitting thread becomes
        /// the preferred thread before the stop is announced.
        /// </summary>
        private void CorDebuggerImpl_BreakpointHit(object sender, MELMEREN.Debugging.BreakpointEventArgs args) {
			try {
				if (args.Breakpoint == null) {
					this.breakpointLastHit = null;
					this.CorDebuggerController.CorDebugger.breakReason = BreakReason.Break;
				} else {
					Breakpoint breakpoint = GetBreakpointForDebugBreakpoint(args.Breakpoint);
					if (breakpoint != null) {
						breakpoint.AddHit();

						if (allBreakpointsLastHit.Contains(breakpoint) == false) {
							allBreakpointsLastHit.Add(breakpoint);
						}
					}

					this.breakpointLastHit = breakpoint;
					// we may be on a step out or step into when hitting a breakpoint
					this.CorDebuggerController.CorDebugger.breakReason = BreakReason.Breakpoint;
				}

				this.CorDebuggerController.CorDebuggerNavigator.PreferDebugThread = args.Thread;
				this.CorDebuggerController.OnDebuggerStopped();
			} catch (System.Threading.ThreadAbortException) {
				throw;
			} catch (System.Threading.ThreadInterruptedException) {
				throw;
			} catch (XThreadAbortException) {
				throw;
			} catch (Exception exc) {
				// Any other exception is logged as non-fatal so it does not escape the debugger
				// event; the thread-abort and interrupt kinds above are rethrown so that
				// cancellation still unwinds.
				ErrorReportingLogger.ReportNonfatalException(exc);
			}
        }

		/// <summary>
		/// On each debugger start, hit counts, the last hit and the session set are all reset.
		/// </summary>
		void Debugger_Stating(object sender, EventArgs e) {
			lock (this.controller.CorDebugger.Breakpoints.SyncRoot) {
				foreach (Breakpoint brk in this.controller.CorDebugger.Breakpoints) {
					brk.ResetHit();
				}
			}

			this.breakpointLastHit = null;
			this.allBreakpointsLastHit.Clear();
		}

		public BreakpointCollection AllBreakpointsLastHit {
			get { return this.allBreakpointsLastHit; }
		}

		#region event handlers

		/// <summary>
		/// During a live session a newly inserted breakpoint is bound at once, with its runtime
		/// document looked up by file name; outside a session nothing happens here. A build source
		/// file without a file name gives no debug document, and a COMException from the lookup or
		/// binding is logged.
		/// </summary>
		private void CorDebuggerBreakpointController_Inserted(object sender, CollectionChangeArgs e) {
            // the CorDebuggerBreakpointCollection is a dynamic one
            // the xml load events are processed in the main reader thread
            // it's too complicated and since the containing function checks if it's disposed
            // and dynamic collections don't know events
            // I apply a simple transaction
            if (this.controller.CorDebugger.IsDebugging) {
                CorDebuggerBreakpoint breakpoint = (CorDebuggerBreakpoint) e.Item;
                if (breakpoint != null && breakpoint.IsDisposed == false) {
                    try {
                        IBuildSourceFile buildSourceFile = breakpoint.DocumentEditor.BuildSourceFile;
                        // if the buildSourceFile is not set (like in a new project) the breakpoints debugdocument might be null
                        DebugDocument debugDocument = (buildSourceFile.FileName != null) ? this.GetDocumentForBuildSourceFile(buildSourceFile) : null;
                        if (debugDocument != null) {
                            // check if when initializing we added the breakpoint
                            // set to the debug code 
                            breakpoint.InitializeCorBreakpoint(debugDocument);

                            // in case we aborted the operation before
                            if (breakpoint != null && breakpoint.IsDisposed == false) {
                                breakpoint.AddBreakpoint(controller.CorDebugger);
                            }
                        }
                    } catch (System.Runtime.InteropServices.COMException exc) {
                        // when the document is not realized in the DebugCode, one could successfully remove and add it
                        // a COMException is thrown, with resource not found --- it's not a bug, so just log anyway.
                        ErrorReportingLogger.ReportNonfatalException(exc);
                    }
                }
            }
        }

        /// <summary>
        /// During a session a removed breakpoint is unregistered from the debugger and its runtime
        /// part is disposed.
        /// </summary>
        private void CorDebuggerBreakpointController_Removed(object sender, CollectionChangeArgs e) {
            if (this.controller.CorDebugger.IsDebugging) {
                CorDebuggerBreakpoint breakpoint = (CorDebuggerBreakpoint) e.Item;

                breakpoint.RemoveBreakpoint(this.CorDebuggerController.CorDebugger);
                breakpoint.DisposeCorBreakpoint(true);
            }
        }

        #endregion // event handlers

    }
}
