using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Tracks whether a project changed since its last successful build. A new tracker counts as
	/// changed, since nothing has been built yet; changes that do not make the project dirty are
	/// not counted.
	/// </summary>
	internal class ProjectIsDirtyTracker : IIsDirtyTracker
	{
		private Project project;
		private bool isDirtyTracked = true;

		public ProjectIsDirtyTracker(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			this.project = project;
			this.project.Changed += new ChangeEventHandler(this.Project_Changed);
		}

		private void Project_Changed(object sender, ChangeEventArgs e)
		{
			if (!(e is ISuppressDirtyChange))
				this.isDirtyTracked = true;
		}

		/// <summary>
		/// Records a change made by responsibleObject (null when unknown).
		/// </summary>
		public void UpdateTracker(object responsibleObject)
		{
			this.isDirtyTracked = true;
		}

		/// <summary>
		/// Called after a successful build: the project counts as unchanged from then on.
		/// </summary>
		public void ResetTracker()
		{
			this.isDirtyTracked = false;
		}

		public bool IsDirtyTracked
		{
			get { return this.isDirtyTracked; }
		}

		public void Dispose()
		{
			if (this.project != null)
			{
				this.project.Changed -= new ChangeEventHandler(this.Project_Changed);
				this.project = null;
			}
		}
	}
}
