using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Passed to <see cref="ProjectInitializer.InitializeImpl"/> for the project being initialized.
	/// </summary>
	public class ProjectInitializerEventArgs : EventArgs
	{
		private Project project;

		public ProjectInitializerEventArgs(Project project)
		{
			this.project = project;
		}

		public Project Project
		{
			get { return this.project; }
		}
	}
}
