/*
 * Turns build, run and debug requests into calls on the solution's projects. Each Build overload
 * funnels into the four-argument form, which falls back to the project's active configuration and
 * calls Project.Build. Run and Debug take the start-up project and build it synchronously when its
 * change tracker reports a difference from the last build. They raise RunRequest or DebugRequest
 * only when that last build reports no errors.
 */
using System;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.Project
{
    public class SolutionBuild
    {
        private Solution solution;

        internal SolutionBuild(Solution solution)
        {
            if (solution == null)
            {
                throw new ArgumentNullException("solution");
            }
            this.solution = solution;
        }

        /// <summary>
        /// Raised by Run. Handlers receive the start-up project and its active configuration.
        /// </summary>
        public event ProjectEventHandler RunRequest;
        protected void OnRunRequest(ProjectEventArgs e)
        {
            if (this.RunRequest != null)
            {
                this.RunRequest(this, e);
            }
        }
        public event ProjectEventHandler DebugRequest;
        protected void OnDebugRequest(ProjectEventArgs e)
        {
            if (this.DebugRequest != null)
            {
                this.DebugRequest(this, e);
            }
        }

        #region Build
        public void Build(Project project)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            this.Build(project, false);
        }
        public void Build(Project project, bool waitForBuild)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            this.Build(project, null, waitForBuild);
        }
        public void Build(Project project, ProjectConfiguration projectConfiguration)
        {
            this.Build(project, projectConfiguration, false);
        }
        /// <summary>
        /// A null configuration means the project's ActiveConfiguration, and waitForBuild is passed
        /// through unchanged.
        /// </summary>
        public void Build(Project project, ProjectConfiguration projectConfiguration, bool waitForBuild)
        {
            if (project == null)
            {
                throw new ArgumentNullException("project");
            }
            if (projectConfiguration == null)
            {
                projectConfiguration = project.ActiveConfiguration;
            }
            project.Build(projectConfiguration, waitForBuild);
        }

        /// <summary>
        /// Builds the start-up project. With no start-up project set, the chained overload throws
        /// ArgumentNullException.
        /// </summary>
        public void Build(bool waitForBuild)
        {
            this.Build(this.solution.StartUpProject, waitForBuild);
        }
        public void Build()
        {
            this.Build(false);
        }
        #endregion
        #region Debug
        /// <summary>
        /// Returns quietly when there is no start-up project, no build info or no error list.
        /// DebugRequest is raised with the start-up project and its active configuration only when
        /// the error list has no errors.
        /// </summary>
        public void Debug()
        {
            Project prj = this.solution.StartUpProject;
            if (prj == null)
            {
                return;
            }
            if (prj.ChangedFromLastBuild.IsDirtyTracked)
            {
                // The build's result decides below, so it is waited for.
                this.Build(prj, true);
            }
            if (prj.LastBuildInfo == null || prj.LastBuildInfo.Errors == null)
            {
                return;
            }
            if(!prj.LastBuildInfo.Errors.HasErrors)
            {
                this.OnDebugRequest(new ProjectEventArgs(this.solution.StartUpProject, this.solution.StartUpProject.ActiveConfiguration));
            }
        }
        #endregion

        #region Run
        /// <summary>
        /// Uses the same gate as Debug: no start-up project, no build info or no error list ends
        /// the call. RunRequest fires only when the last build is free of errors.
        /// </summary>
        public void Run()
        {
            Project prj = this.solution.StartUpProject;
            if (prj == null)
            {
                return;
            }
            if (prj.ChangedFromLastBuild.IsDirtyTracked)
            {
                // The build's result decides below, so it is waited for.
                this.Build(prj, true);
            }
            if (prj.LastBuildInfo == null || prj.LastBuildInfo.Errors == null)
            {
                return;
            }
            if (!prj.LastBuildInfo.Errors.HasErrors)
            {
                this.OnRunRequest(new ProjectEventArgs(this.solution.StartUpProject, this.solution.StartUpProject.ActiveConfiguration));
            }
        }
        #endregion
    }
}
