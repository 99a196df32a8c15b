using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Arguments of a project validation event: the project being validated.
	/// </summary>
	public class ProjectValidatorEventArgs : EventArgs
	{
		private Project project;

		public ProjectValidatorEventArgs(Project project)
		{
			this.project = project;
		}

		public Project Project
		{
			get { return this.project; }
		}
	}
}
