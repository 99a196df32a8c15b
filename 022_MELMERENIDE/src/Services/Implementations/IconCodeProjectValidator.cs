using MELMEREN.Localization;
using MELMEREN.SourceCode.Project;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// A project the IDE opens must hold at least one item: the editor opens the project's items.
	/// </summary>
	public class IconCodeProjectValidator : ProjectValidator
	{
		public IconCodeProjectValidator(Project project) : base(project)
		{
		}

		protected override string ValidateImpl(ProjectValidatorEventArgs e)
		{
			if (e.Project.ProjectItems.Count == 0)
			{
				return LocalizationManager.GetString("MELMEREN.IDE.Services.Implementations.IconCodeProjectValidator.NoProjectItems");
			}
			return null;
		}
	}
}
