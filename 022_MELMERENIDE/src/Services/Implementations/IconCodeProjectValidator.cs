using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// The IDE opens any project it can read, one with no items too (as the template
	/// "C# Empty Application" makes it); the editor opens the items that hold an icon program.
	/// </summary>
	public class IconCodeProjectValidator : ProjectValidator
	{
		public IconCodeProjectValidator(Project project) : base(project)
		{
		}

		protected override string ValidateImpl(ProjectValidatorEventArgs e)
		{
			return null;
		}
	}
}
