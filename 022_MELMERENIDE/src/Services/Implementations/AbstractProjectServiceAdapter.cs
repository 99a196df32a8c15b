/*
 * Base for a project service that loads, validates, saves, creates and closes the IDE's current
 * project, leaving dialogs, strings, templates, validators and the recent-file list to subclasses.
 * A load stores its source in file, runs LoadProjectThread (on a please-wait worker by default),
 * where a temporarily registered listener collects non-fatal reports into loaderReports and any
 * failure lands in loadException. The caller then reads tmpProject, loadException and the reports
 * to show errors, install the project through ValidateLoadedProject, or fall back to
 * OnLoadingProjectFailed. Each load, new project or close first raises ClosingProject, and any
 * handler can cancel it. CurrentProject keeps the dirty-change subscription on whichever project
 * is current and raises ProjectChanging and ProjectChanged around the swap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using MELMEREN.Collections;
using MELMEREN.Localization;
using MELMEREN.IDE.Controls;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode.Project;
using MELMEREN.IDE.Services;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;
using MELMEREN.TextDocument;

namespace MELMEREN.IDE.Services.Implementations
{
	public abstract class AbstractProjectServiceAdapter : IProjectService
	{
		private OpenFileDialog ofdOpenProject;
		/// <summary>
		/// Source of the pending load: a path string, a TextReader or a Stream, set by
		/// LoadProjectInternal and read by LoadProjectThreadWork.
		/// </summary>
		protected object file;
		/// <summary>
		/// Project produced by the last load, typed as object and cast to Project by readers; it is
		/// null whenever the load threw.
		/// </summary>
		protected object tmpProject;
		/// <summary>
		/// Exception caught during the last load, read by LoadProjectInternal after the load
		/// returns.
		/// </summary>
		private Exception loadException = null;
		/// <summary>
		/// Non-fatal reports gathered during the last load; cleared at the start of each load.
		/// </summary>
		private List<Report> loaderReports = new List<Report>();

		public AbstractProjectServiceAdapter()
		{
			ofdOpenProject = new System.Windows.Forms.OpenFileDialog();
		}

		/// <summary>
		/// Backing field of CurrentProject; SaveProject, FullName, FileName and TestRestriction
		/// read it directly and assume it is set.
		/// </summary>
		private Project project;

		private CancelEventHandler _closingProject;
		public event CancelEventHandler ClosingProject
		{
			add
			{
				_closingProject += value;
			}
			remove
			{
				_closingProject -= value;
			}
		}

		protected virtual void OnValidate(Project value)
		{
			CreateProjectValidator(value).Validate(true);
		}

		protected virtual void ShowLoadingErrorMessage(Exception e)
		{
			HandledExceptionForm.ShowHandledException(e, GetSpecificString("LoadProjectLoading"),
				string.Format(LocalizationManager.CurrentUICulture, GetSpecificString("LoadProjectLoadingError") + "\n\n{0}", e.Message));
		}

		public abstract string CurrentTemplateName
		{ get; }

		public abstract string CurrentTemplateCategory
		{get;}

		protected abstract string GetSpecificString(string value);

		protected virtual string SaveProjectFilter
		{ get { return String.Empty; } }
		protected virtual string LoadProjectFilter
		{ get { return String.Empty; } }

		/// <summary>
		/// Raises ClosingProject first; a cancel there or in the open dialog returns false without
		/// touching the current project.
		/// </summary>
		public bool LoadProject()
		{
			CancelEventArgs e = new CancelEventArgs(false);
			OnClosingProject(e);
			if (!(e.Cancel))
			{
				ofdOpenProject.Filter = LoadProjectFilter;
				if (new PersistFileDialog(DirectoryKey, "OpenDirectory", XVars.Default.GetVar(ExamplesPath)).ShowDialog(ofdOpenProject) == DialogResult.OK)
				{
					return LoadProjectInternal(ofdOpenProject.FileName);
				}
			}
			return false;
		}

		/// <summary>
		/// Chooses the Project.LoadProject overload by the runtime type of file; LoadingEncoding is
		/// applied only to paths and streams, since a TextReader already decodes its text.
		/// </summary>
		protected virtual void LoadProjectThreadWork()
		{
			if (file is string)
			{
				if (loadingEncoding != null)
					tmpProject = Project.LoadProject((string)file, loadingEncoding);
				else
					tmpProject = Project.LoadProject((string)file);
			}
			else if (file is TextReader)
			{
				tmpProject = Project.LoadProject((TextReader)file);
			}
			else if (file is Stream)
			{
				if (loadingEncoding != null)
					tmpProject = Project.LoadProject((Stream)file, loadingEncoding);
				else
					tmpProject = Project.LoadProject((Stream)file);
			}
			else
			{
				// Any other type throws here and, like a null file failing in GetType, is caught
				// by LoadProjectThread and recorded as the load error.
				throw new NotSupportedException(file.GetType().ToString());
			}
		}

		/// <summary>
		/// Listener registered for the duration of a load so that loader reports are appended to
		/// the owning adapter's loaderReports.
		/// </summary>
		private class ProjectLoaderReportListenerService : IProjectLoaderReportListenerService
		{
			AbstractProjectServiceAdapter adapter;

			public ProjectLoaderReportListenerService(AbstractProjectServiceAdapter adapter)
			{
				this.adapter = adapter;
			}

			#region IReportListenerService Members

			void IReportListenerService.AddReport(Report report)
			{
				adapter.loaderReports.Add(report);
			}

			#endregion

			#region IXService Members

			public bool IsInitialized
			{
				get
				{
					return true;
				}
			}

			public bool IsDisposed
			{
				get
				{
					return false;
				}
			}

			public void InitializeService()
			{
				// Empty
			}

			public void Dispose()
			{
				adapter = null;
			}

			#endregion
		}

		/// <summary>
		/// Resets the shared load state first so results of a previous load cannot be mistaken for
		/// this one.
		/// </summary>
		private void LoadProjectThread()
		{
			tmpProject = null;
			loadException = null;
			loaderReports.Clear();
			using (IProjectLoaderReportListenerService listenerService = new ProjectLoaderReportListenerService(this))
			{
				XServiceManager.Services.AddService(listenerService, typeof(IProjectLoaderReportListenerService));
				try
				{
					// Sets the executing thread's UI culture to the IDE culture, since this may
					// run on a worker thread.
					System.Threading.Thread.CurrentThread.CurrentUICulture = LocalizationManager.CurrentUICulture;
					LoadProjectThreadWork();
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
					// Other failures are stored rather than thrown, so LoadProjectInternal can
					// classify and show them after the worker finishes.
					tmpProject = null;
					loadException = e;
				}
				finally
				{
					// The listener is unregistered even when the load fails or the thread is
					// aborted.
					XServiceManager.Services.RemoveService(listenerService);
				}
			}
		}

		public bool LoadProject(string fileName)
		{
			CancelEventArgs e = new CancelEventArgs(false);
			OnClosingProject(e);
			if (e.Cancel)
				return false;
			return LoadProjectInternal(fileName);
		}

		public bool LoadProject(TextReader textReader)
		{
			CancelEventArgs e = new CancelEventArgs(false);
			OnClosingProject(e);
			if (e.Cancel)
				return false;
			return LoadProjectInternal(textReader);
		}

		/// <summary>
		/// Every handler receives the same CancelEventArgs, so a handler can see and overwrite a
		/// Cancel set by an earlier one.
		/// </summary>
		protected virtual void OnClosingProject(CancelEventArgs e)
		{
			if (_closingProject != null)
				_closingProject(this, e);
		}

		protected virtual void OnSavingProject(EventArgs e)
		{
		}

		/// <summary>
		/// Saves the current project to its file; a project that has no file yet is saved as a
		/// file the user chooses. False when the user cancels or the file cannot be written.
		/// </summary>
		public bool SaveProject()
		{
			// Throws InvalidOperationException when there is no current project.
			CanBeProjectSaved();
			// A project missing either its file name or its folder has never been saved, so the
			// user is asked for a file.
			if (project.FileName == null || project.FileName.Length == 0 || project.FullPath == null || project.FullPath.Length == 0)
				return SaveProjectAs();
			return SaveProject(project.FullName);
		}

		/// <summary>
		/// Asks for a file of the project's type and saves the current project to it; the project
		/// takes the file's name, as a new project takes that of its file.
		/// </summary>
		public bool SaveProjectAs()
		{
			CanBeProjectSaved();
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				dialog.Filter = SaveProjectFilter;
				dialog.FileName = project.FileName;
				if (new PersistFileDialog(DirectoryKey, "OpenDirectory").ShowDialog(dialog, ApplicationManager.ApplicationMainForm) == DialogResult.OK)
				{
					// For a chosen file "C:\work\Demo.proj" the project gets FileName "Demo.proj",
					// FullPath "C:\work" and AssemblyName "Demo", before the write is attempted.
					UpdateProjectFileName(Path.GetFileName(dialog.FileName), Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName));
					return SaveProject(dialog.FileName);
				}
			}
			return false;
		}

		/// <summary>
		/// Writes the project to the file in the saving encoding (UTF-8 where none is set); the
		/// project as saved is the clean state and becomes the most recent one.
		/// </summary>
		private bool SaveProject(string fileName)
		{
			OnSavingProject(EventArgs.Empty);
			try
			{
				project.SaveAs(fileName, savingEncoding);
			}
			catch (System.IO.IOException exc)
			{
				HandledExceptionForm.ShowHandledException(exc);
				return false;
			}
			catch (UnauthorizedAccessException exc)
			{
				HandledExceptionForm.ShowHandledException(exc);
				return false;
			}
			AddMostRecetlyLoadedProject(fileName);
			OnSetLastCleanCommand();
			OnUpdateFileResourceLocator(project.FileName, project.FullPath);
			return true;
		}

		protected virtual bool LoadProjectInServiceThread
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// fileName is non-null only when the source is a path; it feeds the recent-file list and
		/// the project folder.
		/// </summary>
		private bool LoadProjectInternal(object reader)
		{
			string fileName = reader as string;
			file = reader;
			if (LoadProjectInServiceThread)
			{
				PleaseWaitForm.WaitUntil(new MethodInvoker(LoadProjectThread), GetSpecificString("LoadProjectPleaseWait"));
			}
			else
			{
				LoadProjectThread();
			}
			// Kept separately so ValidateLoadedProject can replace it with an error raised while
			// installing the project.
			Exception e = loadException;
			if (loadException != null)
			{
				// Version-too-old and version-too-new load errors get their own message types;
				// other load errors are shown as miscellaneous, XML and project format errors as
				// bad format, and anything else through ShowLoadingErrorMessage.
				if (loadException is ProjectLoadException)
				{
					HandledExceptionType oneType;
					if (loadException is ProjectLoadVersionMinException)
						oneType = HandledExceptionType.ProjectLoadVersionMin;
					else if (loadException is ProjectLoadVersionMaxException)
						oneType = HandledExceptionType.ProjectLoadVersionMax;
					else
						oneType = HandledExceptionType.MiscellaneousError;
					HandledExceptionForm.ShowHandledException(loadException, oneType);
				}
				else if (loadException is XMLException || loadException is XmlException || loadException is ProjectException)
					HandledExceptionForm.ShowHandledException(loadException, HandledExceptionType.BadFileFormat);
				else
					ShowLoadingErrorMessage(loadException);
			}
			else
			{
				// report non-fatal errors
				if (loaderReports.Count > 0)
				{
					using (SourceCodeReportForm form = new SourceCodeReportForm())
					{
						form.Reports = LoaderReports;
						form.ShowDialog(ApplicationManager.ApplicationMainForm);
					}
				}
			}

			// tmpProject is null after any load failure, so only a successful load reaches
			// validation.
			if (tmpProject != null
				&& ValidateLoadedProject(fileName, ref e))
			{
				return true;
			}

			// A path that failed to load or validate is dropped from the recent list before the
			// fallback runs.
			if (fileName != null)
			{
				RemoveMostRecetlyLoadedProject(fileName);
			}
			return OnLoadingProjectFailed(e);
		}

		protected abstract void RemoveMostRecetlyLoadedProject(string fileName);

		protected abstract void AddMostRecetlyLoadedProject(string fileName);

		/// <summary>
		/// The outer handlers see only failures from OnValidate, because the inner catch-all
		/// absorbs everything from the install steps except thread aborts and interrupts.
		/// </summary>
		protected virtual bool ValidateLoadedProject(string fileName, ref Exception exception)
		{
			try
			{
				OnValidate(((Project)tmpProject));
				try
				{
					if (fileName != null)
					{
						AddMostRecetlyLoadedProject(fileName);
					}
					this.CurrentProject = ((Project)tmpProject);
					OnUpdateFileResourceLocator(((Project)tmpProject).Properties.FileName, fileName != null ? Path.GetDirectoryName(fileName) : null);
					// The project as opened (its editors too) is the clean state.
					OnSetLastCleanCommand();
					TestRestriction();
					return true;
				}
				catch (System.IO.IOException exc)
				{
					exception = exc;
					HandledExceptionForm.ShowHandledException(exc);
				}
				catch (System.ArgumentNullException exc)
				{
					// Argument, arithmetic and cast errors go to the application's
					// thread-exception handler and leave the exception reference unchanged.
					System.Windows.Forms.Application.OnThreadException(exc);
				}
				catch (System.ArgumentException exc)
				{
					System.Windows.Forms.Application.OnThreadException(exc);
				}
				catch (System.ArithmeticException exc)
				{
					System.Windows.Forms.Application.OnThreadException(exc);
				}
				catch (System.InvalidCastException exc)
				{
					System.Windows.Forms.Application.OnThreadException(exc);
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
				catch (Exception exc)
				{
					exception = exc;
					HandledExceptionForm.ShowHandledException(exc, HandledExceptionType.BadFileFormat);
				}
			}
			catch (InvalidProjectException exc)
			{
				// A validator message is shown as is; an empty one falls back to the bad-format
				// message.
				exception = exc;

				if (exc.Message != null && exc.Message.Length > 0)
					HandledExceptionForm.ShowHandledException(exc.Message);
				else
					HandledExceptionForm.ShowHandledException(HandledExceptionType.BadFileFormat);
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
			catch (Exception exc)
			{
				exception = exc;

				Trace.WriteLine(exc.ToString());
				// Re-runs the validator without throwing, only to get a message; when it reports
				// the project valid, nothing is shown.
				ProjectValidator validator = CreateProjectValidator(((Project)tmpProject));
				if (validator != null)
				{
					string message;
					if (!validator.Validate(false, out message))
					{
						if (message != null && message.Length > 0)
							HandledExceptionForm.ShowHandledException(message);
						else
							HandledExceptionForm.ShowHandledException(HandledExceptionType.BadFileFormat);
					}
				}
			}
			return false;
		}

		protected abstract MELMEREN.SourceCode.Project.ProjectValidator CreateProjectValidator(MELMEREN.SourceCode.Project.Project project);

		protected virtual bool OnLoadingProjectFailed(Exception exc)
		{
			return this.OnLoadingProjectFailed(exc, ((Project)tmpProject));
		}

		/// <summary>
		/// By default clears the current project and builds a new one from DefaultTemplateName,
		/// returning that result (which raises ClosingProject again); with the fallback off it
		/// returns true.
		/// </summary>
		protected virtual bool OnLoadingProjectFailed(Exception exc, Project project)
		{
			if (this.NewProjectIfLoadingFailed)
			{
				this.CurrentProject = null;
				return this.CreateNewProject(DefaultTemplateName);
			}
			return true;
		}

		protected virtual bool NewProjectIfLoadingFailed
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// The template project is prepared by the hook before assignment, so the CurrentProject
		/// setter validates the finished project.
		/// </summary>
		protected virtual void LoadDefaultTemplate()
		{
			Project project = CreateTemplateProject();
			OnLoadDefaultTemplateProject(project);
			CurrentProject = project;
		}

		protected abstract MELMEREN.SourceCode.Project.Project CreateTemplateProject();

		protected virtual void OnLoadDefaultTemplateProject(Project project)
		{
			InitializeTemplateProject(project);
		}

		public bool CreateNewProject(string template)
		{
			CancelEventArgs e = new CancelEventArgs(false);
			OnClosingProject(e);
			if (!(e.Cancel))
			{
				// Stored before loading, so later parameterless CreateNewProject calls reuse this
				// template.
				this.DefaultTemplateName = template;
				LoadDefaultTemplate();
				if (this.CurrentProject != null)
				{
					OnUpdateFileResourceLocator(CurrentProject.Properties.FileName, null);
					// The project as its template made it (its editors too) is the clean state.
					OnSetLastCleanCommand();
				}
				// Returns true whenever closing was not cancelled, even if no project resulted.
				return true;
			}
			return false;
		}

		public virtual void RefreshFileResourceLocator()
		{
			if (CurrentProject == null)
				throw new InvalidOperationException("Invalid project");
			OnUpdateFileResourceLocator(CurrentProject.Properties.FileName, CurrentProject.FullPath);
		}

		/// <summary>
		/// Throws InvalidOperationException when there is no current project; the name without
		/// extension becomes the assembly name.
		/// </summary>
		public void UpdateProjectFileName(string fileName, string folder, string assemblyName)
		{
			if (CurrentProject == null)
				throw new InvalidOperationException("Invalid project");
			CurrentProject.FileName = fileName;
			CurrentProject.Properties.AssemblyName = assemblyName;
			CurrentProject.FullPath = folder;
			OnUpdateFileResourceLocator(fileName, folder);
		}

		protected virtual void InitializeTemplateProject(Project project)
		{ }

		protected virtual void CanBeProjectSaved()
		{
			if (project == null)
				throw new InvalidOperationException("CurrentProject is null");
		}

		public virtual string FullName
		{
			get
			{
				return project.FullName;
			}
		}
		public virtual string FileName
		{
			get
			{
				return project.FileName;
			}
		}

		public abstract string DefaultTemplateName
		{
			get;
			set;
		}

		public bool CloseProject()
		{
			// Throws when there is no project, before any handler is asked.
			CanBeProjectSaved();
			CancelEventArgs e = new CancelEventArgs(false);
			OnClosingProject(e);
			if (!e.Cancel)
			{
				CurrentProject = null;
				OnUpdateFileResourceLocator(null, null);
				return true;
			}
			return false;
		}

		protected abstract string ExamplesPath
		{
			get;
		}

		protected abstract XUserSettings.Key DirectoryKey
		{
			get;
		}

		protected abstract void OnUpdateName();

		/// <summary>
		/// Called after a successful load; shows a warning when the project's output path is not
		/// unrestricted.
		/// </summary>
		protected virtual void TestRestriction()
		{
			if (!project.IsUnrestrictedOutputPath)
				MessageBox.Show(GetString("NotFullyTrustedMessage"), GetString("NotFullyTrustedCaption"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		public bool CreateNewProject()
		{
			return CreateNewProject(DefaultTemplateName);
		}

		protected abstract void OnSetLastCleanCommand();

		private string GetString(string str)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Services.Implementations.AbstractProjectServiceAdapter." + (str));
		}

		public bool IsDisposed
		{
			get
			{
				return false;
			}
		}

		public virtual void InitializeService()
		{
			// Empty
		}

		public Project CurrentProject
		{
			get
			{
				return project;
			}
			set
			{
				// Assigning the current instance again does nothing and raises no events.
				if (value != project)
				{
					// Validation runs first, so a value rejected by throwing leaves the old
					// project in place and raises no events.
					if (value != null)
						OnValidate(value);
					OnProjectChanging(EventArgs.Empty);
					if (project != null)
						project.IsDirtyChanged -= new EventHandler(project_IsDirtyChanged);
					project = value;
					if (project != null)
						project.IsDirtyChanged += new EventHandler(project_IsDirtyChanged);
					OnProjectChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Passed to Project.SaveAs unchanged, including null when never set.
		/// </summary>
		private System.Text.Encoding savingEncoding;

		public System.Text.Encoding SavingEncoding
		{
			get
			{
				return savingEncoding;
			}
			set
			{
				savingEncoding = value;
			}
		}

		/// <summary>
		/// When null, loads use the LoadProject overloads without an encoding.
		/// </summary>
		private System.Text.Encoding loadingEncoding;

		public System.Text.Encoding LoadingEncoding
		{
			get
			{
				return loadingEncoding;
			}
			set
			{
				loadingEncoding = value;
			}
		}

		private EventHandler _projectChanged;
		public event EventHandler ProjectChanged
		{
			add
			{
				_projectChanged += value;
			}
			remove
			{
				_projectChanged -= value;
			}
		}

		private EventHandler _projectChanging;
		public event EventHandler ProjectChanging
		{
			add
			{
				_projectChanging += value;
			}
			remove
			{
				_projectChanging -= value;
			}
		}

		public bool IsInitialized
		{
			get
			{
				return true;
			}
		}

		#region Services

		/// <summary>
		/// Reads false when there is no project; setting it then has no effect.
		/// </summary>
		public virtual bool IsProjectDirty
		{
			get
			{
				MELMEREN.SourceCode.Project.Project curProject = CurrentProject;
				return curProject != null && curProject.IsDirty;
			}
			set
			{
				MELMEREN.SourceCode.Project.Project curProject = CurrentProject;
				if (curProject != null)
					curProject.IsDirty = value;
			}
		}

		public virtual void Dispose()
		{ }

		#endregion

		#region Events

		protected virtual void OnProjectChanged(EventArgs e)
		{
			if (_projectChanged != null)
				_projectChanged(this, e);
			// Clearing the project also clears the file resource locator.
			if (CurrentProject == null)
			{
				OnUpdateFileResourceLocator(null, null);
			}
		}

		protected virtual void OnUpdateFileResourceLocator(string projectName, string projectFolder)
		{
		}

		protected virtual void OnProjectChanging(EventArgs e)
		{
			if (_projectChanging != null)
				_projectChanging(this, e);
		}
		#endregion

		/// <summary>
		/// Returns a copy, so callers cannot change the collected reports.
		/// </summary>
		public Report[] LoaderReports
		{
			get
			{
				return loaderReports.ToArray();
			}
		}

		private void project_IsDirtyChanged(object sender, EventArgs e)
		{
			OnProjectDirtyChanged(e);
		}

		private EventHandler _projectDirtyChanged;
		public event EventHandler ProjectDirtyChanged
		{
			add
			{
				_projectDirtyChanged += value;
			}
			remove
			{
				_projectDirtyChanged -= value;
			}
		}

		protected virtual void OnProjectDirtyChanged(EventArgs e)
		{
			if (_projectDirtyChanged != null)
				_projectDirtyChanged(this, e);
		}
	}
}
