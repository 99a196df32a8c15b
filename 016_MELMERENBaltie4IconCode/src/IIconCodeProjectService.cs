namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The service (registered with XServiceManager by the IDE) that tells icon commands and the
	/// editor which template and icon class the open project works with.
	/// </summary>
	public interface IIconCodeProjectService
	{
		/// <summary>
		/// The template of the open project, or null if there is none.
		/// </summary>
		Template CurrentTemplate
		{
			get;
		}

		/// <summary>
		/// The category of <see cref="CurrentTemplate"/>, or null if there is no template.
		/// </summary>
		string CurrentTemplateCategory
		{
			get;
		}

		/// <summary>
		/// The open project; prototypes resolve their types in its references.
		/// </summary>
		MELMEREN.SourceCode.Project.Project CurrentProject
		{
			get;
		}

		/// <summary>
		/// The icon class being edited, or null.
		/// </summary>
		IconCodeClass CurrentIconCodeClass
		{
			get;
		}
	}
}
