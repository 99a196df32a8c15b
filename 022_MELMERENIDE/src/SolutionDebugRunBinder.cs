/*
 * Routes run and debug requests from the open solution's build to the IDE debugger. The
 * constructor hooks the IDE's solution-changing and solution-changed events. While a solution is
 * current, its RunRequest and DebugRequest handlers are attached; they are detached when the
 * solution is about to change. Each request goes through PerformRequest, which picks a URL or
 * executable launch from the start action and project type, and both launchers expand synonyms
 * before calling RunProcess.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;

using MELMEREN.SourceCode.Project;
using MELMEREN.IDE.Controls;
using MELMEREN.Localization;
using MELMEREN.XUtility;

namespace MELMEREN.IDE
{
	/// <summary>
	/// Summary description for SolutionDebugRunBinder.
	/// </summary>
	internal class SolutionDebugRunBinder
	{
		IIDEBackground ideBackground;
		
		public SolutionDebugRunBinder(IIDEBackground ideBackground)
		{
			if (ideBackground == null)
			{
				throw new ArgumentNullException("ideBackground");
			}
			this.ideBackground = ideBackground;
			this.ideBackground.SolutionChanging += new EventHandler(ideBackground_SolutionChanging);
			this.ideBackground.SolutionChanged += new EventHandler(ideBackground_SolutionChanged);
		}

		private void ideBackground_SolutionChanged(object sender, EventArgs e)
		{
			Solution solution = ideBackground.Solution;
			if (solution != null)
			{
				solution.SolutionBuild.RunRequest += new ProjectEventHandler(SolutionBuild_RunRequest);
				solution.SolutionBuild.DebugRequest += new ProjectEventHandler(SolutionBuild_DebugRequest);
			}
		}

		private void ideBackground_SolutionChanging(object sender, EventArgs e)
		{
			Solution solution = ideBackground.Solution;
			if (solution != null)
			{
				// Unsubscribing with a fresh delegate works because delegates compare equal by
				// target and method, so the handlers added in ideBackground_SolutionChanged are
				// the ones removed.
				solution.SolutionBuild.RunRequest -= new ProjectEventHandler(SolutionBuild_RunRequest);
				solution.SolutionBuild.DebugRequest -= new ProjectEventHandler(SolutionBuild_DebugRequest);
			}
		}
		enum RunMode
		{
			Debug,
			Run
		}
		private void PerformActionURL(RunMode mode, string startPage, ProjectConfiguration config, Project project)
		{
			startPage = project.ProjectInitializer.TranslateSynonyms(startPage);
			// A relative page is placed under the system temp folder only when the project builds
			// to a temporary location, so "index.htm" becomes the temp path plus "index.htm". Path
			// methods throw ArgumentException on invalid path characters; that is reported as
			// nonfatal, and the page is still launched as it stands.
			try
			{
				if (!Path.IsPathRooted(startPage) && project.Properties.IsBuiltToTemporaryLocation)
				{
					startPage = Path.Combine(Path.GetTempPath(), startPage);
				}
			}
			catch (ArgumentException ex)
			{
				ErrorReportingLogger.ReportNonfatalException(ex);
			}
			ideBackground.Debugger.RunProcess(startPage, string.Empty, string.Empty, false);
		}

		private void PerformActionEXE(RunMode mode, string runProgram, ProjectConfiguration config, Project project, bool debugProcessOrAttach)
		{
			if (config.CommandLineArguments == null)
			{
				throw new ArgumentNullException("config.CommandLineArguments");
			}
			if (runProgram == null)
			{
				throw new ArgumentNullException("runProgram");
			}
			string args = project.ProjectInitializer.TranslateSynonyms(config.CommandLineArguments);
			runProgram = project.ProjectInitializer.TranslateSynonyms(runProgram);
			string wdir;
			// A rooted working directory is used as is. Otherwise a temporary build runs from the
			// entry assembly's folder, and a normal build combines project path, output path and
			// working directory, so "C:\p", "bin\Debug" and "" give "C:\p\bin\Debug".
			if (Path.IsPathRooted(config.WorkingDirectory))
			{
				wdir = config.WorkingDirectory;
			}
			else
			{
				if (project.Properties.IsBuiltToTemporaryLocation)
				{
					wdir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				}
				else
				{
					wdir = Path.Combine(project.ProjectInitializer.TranslateSynonyms(project.FullPath),
						Path.Combine(project.ProjectInitializer.TranslateSynonyms(config.OutputPath),
						project.ProjectInitializer.TranslateSynonyms(config.WorkingDirectory)));
				}
			}
			// The final RunProcess flag is true only for a Debug request whose caller allowed it.
			// External programs and every URL launch always pass false.
			if (debugProcessOrAttach && mode == RunMode.Debug)
			{
				ideBackground.Debugger.RunProcess(runProgram, args, wdir, true);
			}
			else
			{
				ideBackground.Debugger.RunProcess(runProgram, args, wdir, false);
			}
		}

		private void PerformRequest(RunMode mode, Project project, ProjectConfiguration config)
		{
			// StartAction.None, and a Library project with StartAction.Project, only show a
			// localized message. Web and X projects open StartPage as a URL, and CLI and _11
			// projects run BuildFileName. Other project types, and start actions not listed here,
			// do nothing.
			switch (config.StartAction)
			{
				case StartAction.None:
					HandledExceptionForm.ShowHandledException(LocalizationManager.GetString("MELMEREN.IDE.SolutionDebugRunBinder.CannotDebugWhenStartActionNone"));
					return;
				case StartAction.Project:
					if (project.Properties.OutputType == OutputType.Library)
					{
						HandledExceptionForm.ShowHandledException(LocalizationManager.GetString("MELMEREN.IDE.SolutionDebugRunBinder.CannotDebugStartActionProjectWhenTypeLibrary"));
					}
					else
					{
						switch (project.Properties.ProjectType)
						{
							case ProjectType.Web:
							case ProjectType.X:
							{
								PerformActionURL(mode, config.StartPage, config, project);
								break;
							}
							case ProjectType.CLI:
							case ProjectType._11:
							{
								PerformActionEXE(mode, project.Properties.BuildFileName, config, project, true);
								break;
							}
						}
					}
					return;
				case StartAction.ExternalProgram:
				{
					PerformActionEXE(mode, config.StartProgram, config, project, false);
					return;
				}
				case StartAction.URL:
				{
					PerformActionURL(mode, config.StartURL, config, project);
					return;
				}
			}
		}

		/// <summary>
		/// Run and debug requests differ only in the RunMode passed on.
		/// </summary>
		private void SolutionBuild_RunRequest(object sender, ProjectEventArgs e)
		{
			PerformRequest(RunMode.Run, e.Project, e.ProjectConfiguration);
		}

		private void SolutionBuild_DebugRequest(object sender, ProjectEventArgs e)
		{
			PerformRequest(RunMode.Debug, e.Project, e.ProjectConfiguration);
		}
	}
}
