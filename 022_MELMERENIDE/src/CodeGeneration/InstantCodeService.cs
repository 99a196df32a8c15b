/*
 * Regenerates code for a project item in the background, a short and configurable delay after the
 * last change, and shows the parser errors it collects in a highlighter. InstantCodeService is a
 * thin public wrapper, and its nested job driver does the work. Edits, language changes and
 * code-style changes call TryStart, which re-arms a one-shot timer. When the timer fires, Start
 * runs JobRun on the job thread, which writes generator output to a string and collects errors;
 * JobDone then hands those errors to the highlighter and raises CodeOutputAvailable.
 * InstantCodeProperties keeps the delay in user settings and pushes changes to every registered
 * service.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Data;
using MELMEREN.IDE.Services;
using MELMEREN.Parser;

using System.Collections.Generic;

namespace MELMEREN.IDE.CodeGeneration
{
	/// <summary>
	/// Forwards to a single job driver; a null jobDriver marks the service as disposed.
	/// </summary>
	public class InstantCodeService: IDisposable
	{		    
        class InstantCodeServiceJobDriver : BackgroundJobDriver
        {
            /// <summary>
            /// Number of consecutive failed runs after which the error is shown instead of
            /// retrying.
            /// </summary>
            const long exceptionMaxLimit = 10;

            private InstantCodeService instantCodeService;
            private ParserErrorHandler errorHandler;

            /// <summary>
            /// Filled by generator_Error during a run and cleared at the start of each JobRun;
            /// Errors hands out this same list instance.
            /// </summary>
            private List<ParserError> collectedErrors = new List<ParserError>();
            private SourceCode.Project.ProjectItem projectItem;
            private ICodeErrorHighlighter highlighter;
            /// <summary>
            /// One-shot debounce timer; it is restarted on every request rather than queued.
            /// </summary>
            private System.Timers.Timer timer = new System.Timers.Timer();


            /// <summary>
            /// Set by TryStart and by the retry path, and cleared when JobRun begins generating;
            /// JobRun returns without work unless it is set, so a timer fire with no pending
            /// request produces nothing.
            /// </summary>
            private volatile bool generatePermition = false;

            /// <summary>
            /// Suspend nesting depth; while it is above zero, TryStart only records forceStart.
            /// </summary>
            private int suspendCounter = 0;
            private bool forceStart = false;
            /// <summary>
            /// False while the interval is -1 (see TimerInternal); TryStart and the retry path then
            /// do nothing.
            /// </summary>
            private bool enabled = true;

            /// <summary>
            /// Set by SignalTermination, reset at the start of each generation and exposed through
            /// CheckAbort.
            /// </summary>
            private volatile bool toAbort = false;
            /// <summary>
            /// True while JobRun executes; timer_Elapsed reads it to postpone instead of calling
            /// Start again.
            /// </summary>
            private bool running = false;

            private string codeOutput = null;

            private object highlighterSync = new object();
            private object projectItemSync = new object();

            public InstantCodeServiceJobDriver(InstantCodeService instantCodeService)
            {
                this.instantCodeService = instantCodeService;
                // With AutoReset off, each arming produces at most one Elapsed event.
                timer.AutoReset = false;
                timer.Interval = InstantCodeProperties.DefaultInterval;
                // Goes through the setter, so a stored value of -1 starts the driver disabled.
                TimerInternal = InstantCodeProperties.TimerInternal;

                ICodeStyleService codeStyleService = (ICodeStyleService)XServiceManager.Services[typeof(ICodeStyleService)];
                // A code style change regenerates the code, since it can change the output.
                codeStyleService.CodeStyleChanged += new EventHandler(service_CodeStyleChanged);

                timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
                // Created once and passed to every generator, so all runs report into
                // collectedErrors.
                errorHandler = new ParserErrorHandler(generator_Error);
            }

            /// <summary>
            /// Unsubscribes from the code style service only if that service is still registered.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                ICodeStyleService codeStyleService = (ICodeStyleService)XServiceManager.Services[typeof(ICodeStyleService)];
                if (codeStyleService != null)
                    codeStyleService.CodeStyleChanged -= new EventHandler(service_CodeStyleChanged);

                base.Dispose(disposing);
            }

            public void TryStart()
            {
                // Calls from the job thread itself and calls made while no project item is set are
                // ignored, so nothing raised during generation re-arms the timer.
                if (!( Thread.CurrentThread == JobThread || projectItem == null ))
                {
                    lock (this)
                    {
                        lock (timer)
                        {
                            if (enabled)
                            {
                                // While suspended, the request is remembered and replayed by the
                                // Resume that brings the counter back to zero.
                                if (suspendCounter > 0)
                                {
                                    forceStart = true;
                                }
                                else
                                {
					                generatePermition = true;
					                // Disabling then enabling restarts the countdown, so bursts
					                // are debounced: with the 250 ms default, calls at 0, 100 and
					                // 200 ms lead to one fire at about 450 ms.
					                timer.Enabled = false;
					                timer.Enabled = true;
                                }
                            }
                        }
                    }
                }
            }

            public void Suspend()
            {
                // Calls nest; each Suspend needs a matching Resume.
                suspendCounter++;
            }
            public void Resume()
            {
                if (suspendCounter >= 0)
                {
                    suspendCounter--;
                    // Only the outermost Resume starts generation, and only if a request arrived
                    // while suspended.
                    if (suspendCounter == 0 && forceStart)
                        TryStart();
                }
            }

            protected override void SignalTermination()
            {
                toAbort = true;
            }
            protected override void OnWaiting()
            {
            }

            public string CodeOutput
            {
                get
                {
                    return codeOutput;
                }
            }

            public List<ParserError> Errors
            {
                get
                {
                    return collectedErrors;
                }
            }

            protected bool CheckAbort()
            {
                return toAbort;
            }

            protected override void JobInit()
            {
            }
            /// <summary>
            /// Runs after a job; both locks are held so neither the highlighter nor the project
            /// item is swapped while errors are drawn.
            /// </summary>
            protected override void JobDone()
            {
                Form mainForm;
                try
                {
                    lock (projectItemSync)
                    {
                        lock (highlighterSync)
                        {
                            if (highlighter != null && projectItem != null)
                            {
                                // Clearing first removes marks from the previous run before the
                                // new error list is shown.
                                highlighter.Clear();
                                highlighter.ShowErrors(collectedErrors, projectItem.LastCodeLocation, projectItem);
                            }
                        }
                    }
                    if(codeOutputAvailable != null)
                        codeOutputAvailable(this, EventArgs.Empty);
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

                    // The error is shown on the main form's thread through BeginInvoke, and only
                    // when that form still has a live window handle.
                    mainForm = Windows.Forms.ApplicationManager.ApplicationMainForm;
                    if (mainForm != null && !mainForm.IsDisposed && mainForm.IsHandleCreated)
                        mainForm.BeginInvoke(new ShowErrorInvoker(ShowError), new object[] { ex });
                }
            }
            /// <summary>
            /// The whole generation runs inside the projectItemSync lock, so a ProjectItem change
            /// waits until the current run finishes.
            /// </summary>
            protected override void JobRun()
            {
                try
                {
                    running = true;

                    lock (projectItemSync)
                    {
                        // Nothing happens without a project item, a pending request and a root
                        // namespace to generate from.
                        if (projectItem == null || !generatePermition || projectItem.RootNamespace == null)
                            return;

                        // Cleared before generating, so a TryStart that arrives during this run
                        // sets it again and the next timer fire regenerates.
                        generatePermition = false;
                        toAbort = false;

                    collectedErrors.Clear();
                    codeOutput = null;

                    try
                    {
                        // Output goes to an in-memory StringBuilder and is published as codeOutput
                        // only after Finish succeeds; on failure codeOutput stays null.
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        using (System.IO.TextWriter writer = new System.IO.StringWriter(sb))
                        {
                            using (IGenerator generator = projectItem.Project.Language.CreateGenerator(writer, errorHandler))
                            {
                                try
                                {
                                    instantCodeService.Generate(generator, projectItem);
                                }
                                finally
                                {
                                    // Records the generator's location even when Generate throws;
                                    // the catch blocks below then overwrite it with null.
                                    projectItem.LastCodeLocation = generator.TopMostCodeLocation;
                                }

                                generator.Finish();
                            }
                        }

                        codeOutput = sb.ToString();
                        // A successful run resets the consecutive failure count.
                        exceptionCount = 0;
                    }
                    catch (System.Threading.ThreadStateException tstx)
                    {
                        // A ThreadStateException is logged but neither counted nor retried.
                        ErrorReportingLogger.ReportNonfatalException(tstx);
                        if (projectItem != null)
                            projectItem.LastCodeLocation = null;
                        codeOutput = null;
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
                        exceptionCount++;

                        if (projectItem != null)
                            projectItem.LastCodeLocation = null;

                        codeOutput = null;

                        // With the limit of 10, failures one to nine each re-arm the timer; the
                        // tenth is shown to the user and resets the count to 0 without re-arming,
                        // so generation waits for the next TryStart.
                        if (exceptionMaxLimit <= exceptionCount)
                        {
                            // BeginInvoke posts the error to the active form without blocking the
                            // job thread.
                            Form activeForm = Form.ActiveForm;
                            if (activeForm != null)
                                activeForm.BeginInvoke(new ShowErrorInvoker(ShowError), new object[] { ex });
                            exceptionCount = 0;
                        }
                        else
                        {
                            // Mirrors TryStart so a failed run is retried after one interval,
                            // unless suspended or disabled.
                            lock (timer)
                            {
                                if (enabled)
                                {
                                    if (suspendCounter > 0)
                                    {
                                        forceStart = true;
                                    }
                                    else
                                    {
                                        forceStart = false;
                                        generatePermition = true;
                                        timer.Enabled = false;
                                        timer.Enabled = true;
                                    }
                                }
                            }
                        }
                    }
                    }
                }
                finally
                {
                    running = false;
                }
            }

            private delegate void ShowErrorInvoker(Exception e);
            /// <summary>
            /// Routes the exception through the WinForms thread exception handler, so it is
            /// reported like an unhandled UI error.
            /// </summary>
            private void ShowError(Exception e)
            {
                Application.OnThreadException(e);
            }

            protected override string JobName
            {
                get
                {
                    return "Code Generation";
                }
            }

            #region Timer management

            /// <summary>
            /// Runs on a timer thread; the timer is disabled first so it does not fire again while
            /// this handler decides what to do.
            /// </summary>
            private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
            {
                lock (timer)
                    timer.Enabled = false;

                if (projectItem != null && !IsDisposed)
                {
                    // If a run is still in progress, the timer is re-armed so the request is
                    // checked again after another interval, instead of starting an overlapping
                    // job.
                    if (!running)
                    {
                        Start();
                    }
                    else
                    {
                        lock (timer)
                        {
                            timer.Enabled = false;
                            timer.Enabled = true;
                        }
                    }
                }
            }

            private void generator_Error(object sender, ParserErrorArgs e)
            {
                // Appends in the order the generator reports errors; the list is only cleared at
                // the start of JobRun.
                collectedErrors.Add(e.Error);
            }

            #endregion

            public SourceCode.Project.ProjectItem ProjectItem
            {
                get
                {
                    return projectItem;
                }
                // Moves the LanguageChanged and Changed subscriptions from the old item to the new
                // one and then requests generation; setting the same item again does nothing.
                set
                {
                    lock (projectItemSync)
                    {
                        if (projectItem != value)
                        {
                            if (projectItem != null)
                            {
                                if (projectItem.Project != null)
                                    projectItem.Project.LanguageChanged -= new EventHandler(project_LanguageChanged);

                                projectItem.Changed -= new ChangeEventHandler(projectItem_Changed);
                            }

                            projectItem = value;

                            if (projectItem != null)
                            {
                                if (projectItem.Project != null)
                                    projectItem.Project.LanguageChanged += new EventHandler(project_LanguageChanged);

                                projectItem.Changed += new ChangeEventHandler(projectItem_Changed);
                            }

                            TryStart();
                        }
                    }
                }
            }
            private void project_LanguageChanged(object sender, EventArgs e)
            {
                TryStart();
            }
            private void projectItem_Changed(object sender, ChangeEventArgs e)
            {
                // Changes whose arguments implement ISuppressDirtyChange do not trigger
                // regeneration.
                if (!(e is SourceCode.Project.ISuppressDirtyChange))
                    TryStart();
            }

            public ICodeErrorHighlighter Highlighter
            {
                get
                {
                    return highlighter;
                }
                // Clears the old highlighter's marks before replacing it; a non-null highlighter
                // triggers a run so it gets current errors.
                set
                {
                    lock (highlighterSync)
                    {
                        if (highlighter != null)
                            highlighter.Clear();

                        highlighter = value;

                        if (highlighter != null)
                            TryStart();
                    }
                }
            }

            private void service_CodeStyleChanged(object sender, EventArgs e)
            {
                TryStart();
            }

            private static long counter = 0;

            private long exceptionCount = 0;

            #region Timer event handling

            private event EventHandler codeOutputAvailable;
            public event EventHandler CodeOutputAvailable
            {
                add
                {
                    codeOutputAvailable += value;
                }
                remove
                {
                    codeOutputAvailable -= value;
                }
            }
            #endregion

            /// <summary>
            /// -1 means disabled both ways: the getter returns -1 when disabled, and setting -1
            /// disables without touching the stored interval.
            /// </summary>
            public int TimerInternal
            {
                get
                {
                    if (!enabled)
                        return -1;

                    return (int)timer.Interval;
                }
                set
                {
                        if (value == -1)
                        {
                            enabled = false;
                            return;
                        }

                        // Any value other than -1 becomes the interval and enables generation
                        // again.
                        timer.Interval = value;
                        enabled = true;
                }
            }
        }

        /// <summary>
        /// Overridable hook called by JobRun on the job thread with a generator writing to a
        /// StringWriter; the default generates only the project item's root namespace.
        /// </summary>
        protected virtual void Generate(IGenerator generator, SourceCode.Project.ProjectItem projectItem)
        {
            if (projectItem == null)
                throw new ArgumentNullException("projectItem");
            if (generator == null)
                throw new ArgumentNullException("generator");
            generator.GenerateRootNamespace(projectItem.RootNamespace);
        }

        private InstantCodeServiceJobDriver jobDriver;

        /// <summary>
        /// Registers first so global interval changes reach this instance; ProjectItem is set
        /// before Highlighter because TryStart ignores requests while no project item is set.
        /// </summary>
        public InstantCodeService(SourceCode.Project.ProjectItem projectItem, ICodeErrorHighlighter highlighter)
		{
            InstantCodeProperties.AddService(this);

            jobDriver = new InstantCodeServiceJobDriver(this);
            jobDriver.ProjectItem = projectItem;
            jobDriver.Highlighter = highlighter;
		}

        /// <summary>
        /// Uses the same -1 convention as the driver: reading gives -1 when disabled, and writing
        /// -1 disables generation.
        /// </summary>
        public int TimerInternal
		{
            get
            {
                return jobDriver.TimerInternal;
            }
            set
            {
                jobDriver.TimerInternal = value;
            }
        }

		public bool IsDisposed
		{
			get
			{
				return jobDriver == null;
			}
		}
		/// <summary>
		/// Unregisters, then disposes the driver and nulls it; afterwards IsDisposed is true, and
		/// Refresh, Suspend, Resume and the event accessors do nothing.
		/// </summary>
		public void Dispose()
		{
            InstantCodeProperties.RemoveService(this);

			if (jobDriver != null)
			{
				jobDriver.Dispose();
				jobDriver = null;
			}
		}

        /// <summary>
        /// Forces a new debounced run without any change to the project item.
        /// </summary>
        public void Refresh()
        {
            if (jobDriver != null)
                jobDriver.TryStart();
        }

        public void Suspend()
        {
            if (jobDriver != null)
                jobDriver.Suspend();
        }
        public void Resume()
        {
            if (jobDriver != null)
                jobDriver.Resume();
        }

		public ICodeErrorHighlighter Highlighter
		{
			get
			{
				return jobDriver.Highlighter;
			}
			set
			{
				jobDriver.Highlighter = value;
			}
		}

		public SourceCode.Project.ProjectItem ProjectItem
		{
			get
			{
				return jobDriver.ProjectItem;
			}
			set
			{
				jobDriver.ProjectItem = value;
			}
		}

		public string CodeOutput
		{
			get
			{
				return jobDriver.CodeOutput;
			}
		}
        /// <summary>
        /// Derived from TimerInternal, so it is false exactly when the interval is -1.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return TimerInternal != -1;
            }
        }

		/// <summary>
		/// Handlers are attached to the driver, which raises the event from JobDone after each run.
		/// </summary>
		public event EventHandler CodeOutputAvailable
		{
			add
			{
				if (jobDriver != null)
					jobDriver.CodeOutputAvailable += value;
			}
			remove
			{
				if (jobDriver != null)
					jobDriver.CodeOutputAvailable -= value;
			}
		}

		/// <summary>
		/// Returns the driver's live list, which the next run clears and refills.
		/// </summary>
		public List<ParserError> Errors
		{
			get
			{
				return jobDriver.Errors;
			}
		}
	}

	/// <summary>
	/// Stores the shared generation delay in user settings and applies it to every live
	/// InstantCodeService.
	/// </summary>
	public class InstantCodeProperties
	{
		const string TimerInternalStr = "TimerInterval";
		const string TimerInternalPathStr = "InstantCodeProperties";

		/// <summary>
		/// Registry of live services, added in their constructors and removed in Dispose, guarded
		/// by SyncRoot.
		/// </summary>
		static List<InstantCodeService> arrayList = new List<InstantCodeService>();

		internal static void AddService(InstantCodeService service)
		{
            lock (SyncRoot)
			    arrayList.Add(service);
		}
		internal static void RemoveService(InstantCodeService service)
		{
            lock (SyncRoot)
			    arrayList.Remove(service);
		}
		private static IPropertyService propertyService = (IPropertyService)XServiceManager.Services[typeof(IPropertyService)];

		/// <summary>
		/// Subscribes to the settings key so values changed elsewhere are pushed to the live
		/// services.
		/// </summary>
		static InstantCodeProperties()
		{
			propertyService.RootKey.OpenSubKey(TimerInternalPathStr).KeyValueChanged +=
				new XUserSettingsKeyValueEventHandler(InstantCodeProperties_KeyValueChanged);
		}

        /// <summary>
        /// The type object serves as the lock for the registry and for reads and writes of the
        /// setting.
        /// </summary>
        public static object SyncRoot
        {
            get
            {
                return typeof(InstantCodeProperties);
            }
        }

		public static readonly int DefaultInterval = 250;

		/// <summary>
		/// Reads the stored interval, falling back to DefaultInterval when no value is stored.
		/// </summary>
		public static int TimerInternal
		{
			get
			{
				int value;
				lock (SyncRoot)
					value = propertyService.RootKey.OpenSubKey(TimerInternalPathStr).GetInt32Value(TimerInternalStr, DefaultInterval);
				return value;
			}
			// Pushes the value to each registered service first, then persists it; suspChange is
			// set around the write so the change handler ignores this class's own write.
			set
			{
				lock (SyncRoot)
				{
					foreach (InstantCodeService service in arrayList)
						service.TimerInternal = value;

					try
					{
						suspChange = true;
						propertyService.RootKey.OpenSubKey(TimerInternalPathStr).SetInt32Value(TimerInternalStr, value);
					}
					finally
					{
						suspChange = false;
					}
				}
			}
		}
		private static bool suspChange = false;
		/// <summary>
		/// For a change made elsewhere, TimerInternal = TimerInternal reads the stored value and
		/// pushes it to every service; its write-back runs with suspChange set, so it does not
		/// trigger this handler again.
		/// </summary>
		private static void InstantCodeProperties_KeyValueChanged(object sender, XUserSettingsKeyValueEventArgs e)
		{
			if (e.Name == TimerInternalStr && !suspChange)
				TimerInternal = TimerInternal;
		}
	}
}
