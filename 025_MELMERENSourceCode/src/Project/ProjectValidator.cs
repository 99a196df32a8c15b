using System;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Checks that a loaded project is usable. Its callers run it in throwing mode after a load
	/// and in non-throwing mode to get a message to show when a load failed.
	/// </summary>
	public abstract class ProjectValidator
	{
		private Project project;

		protected ProjectValidator(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			this.project = project;
		}

		public Project Project
		{
			get { return this.project; }
		}

		/// <summary>
		/// Validates the project; see <see cref="Validate(bool, out string)"/>.
		/// </summary>
		public bool Validate(bool throwException)
		{
			string message;
			return Validate(throwException, out message);
		}

		/// <summary>
		/// Returns true when the project is valid. Otherwise message receives the reason and, with
		/// throwException set, an <see cref="InvalidProjectException"/> carrying it is thrown.
		/// </summary>
		public bool Validate(bool throwException, out string message)
		{
			message = ValidateImpl(new ProjectValidatorEventArgs(this.project));
			if (message == null)
				return true;
			if (throwException)
				throw new InvalidProjectException(message);
			return false;
		}

		/// <summary>
		/// Returns null for a valid project, else the reason it is not valid.
		/// </summary>
		protected abstract string ValidateImpl(ProjectValidatorEventArgs e);
	}
}
