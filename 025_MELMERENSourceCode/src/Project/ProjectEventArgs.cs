using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Names the project and the configuration a build, run or debug request is about.
	/// </summary>
	public class ProjectEventArgs : EventArgs
	{
		private Project project;
		private ProjectConfiguration projectConfiguration;

		public ProjectEventArgs(Project project, ProjectConfiguration projectConfiguration)
		{
			this.project = project;
			this.projectConfiguration = projectConfiguration;
		}

		public Project Project
		{
			get { return this.project; }
		}

		public ProjectConfiguration ProjectConfiguration
		{
			get { return this.projectConfiguration; }
		}
	}
}
