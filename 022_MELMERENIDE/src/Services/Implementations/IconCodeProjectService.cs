using System.Collections.Specialized;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Localization;
using MELMEREN.SourceCode.Project;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.XSpace;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// The IDE's project service: new projects come from the icon-code templates of the
	/// <see cref="TemplateManager"/>, the projects loaded last are remembered in the settings, and
	/// the open project becomes the start-up project of the IDE's solution.
	/// </summary>
	public class IconCodeProjectService : AbstractProjectServiceAdapter, IIconCodeProjectService
	{
		private const string RecentProjectsValueName = "RecentProjects";
		private const int RecentProjectsCount = 8;

		/// <summary>
		/// The extension of the project files, without its dot.
		/// </summary>
		public const string ProjectFileExtension = "melproj";

		// The template TemplateManager starts with.
		private string defaultTemplateName = TemplateManager.Baltie3DConjureApplicationTemplate;

		/// <summary>
		/// The icon code's elements are made known to the project loader before a project is read.
		/// </summary>
		protected override void LoadProjectThreadWork()
		{
			IconCode.Initialize();
			base.LoadProjectThreadWork();
		}

		protected override string SaveProjectFilter
		{
			get { return GetSpecificString("ProjectFilter"); }
		}

		protected override string LoadProjectFilter
		{
			get { return GetSpecificString("ProjectFilter"); }
		}

		public Template CurrentTemplate
		{
			get { return TemplateManager.CurrentTemplate; }
		}

		public override string CurrentTemplateName
		{
			get { return CurrentTemplate == null ? null : CurrentTemplate.Name; }
		}

		public override string CurrentTemplateCategory
		{
			get { return CurrentTemplate == null ? null : CurrentTemplate.Category; }
		}

		public IconCodeClass CurrentIconCodeClass
		{
			get { return CurrentProject == null ? null : ProjectItemUtility.GetIconCodeClass(CurrentProject); }
		}

		public override string DefaultTemplateName
		{
			get { return defaultTemplateName; }
			set { defaultTemplateName = value; }
		}

		protected override string GetSpecificString(string value)
		{
			return LocalizationManager.GetString("MELMEREN.IDE.Services.Implementations.IconCodeProjectService." + value);
		}

		/// <summary>
		/// The template of the default name becomes the current one and its project file is loaded.
		/// </summary>
		protected override Project CreateTemplateProject()
		{
			Template template = TemplateManager.TemplateFromName(DefaultTemplateName);
			if (template == null)
			{
				throw new System.ArgumentException("Unknown template " + DefaultTemplateName);
			}
			TemplateManager.CurrentTemplate = template;
			return template.ProjectTemplate.FileTemplate.LoadTemplate();
		}

		/// <summary>
		/// The icon class of a template that supports characters gets the template's default
		/// character as its first one: the program's own Baltie, whose icons the palette holds.
		/// </summary>
		protected override void InitializeTemplateProject(Project project)
		{
			IconCodeClass iconClass = ProjectItemUtility.GetIconCodeClass(project);
			if (iconClass != null && CurrentTemplate.ProjectTemplate.SupportsCharacters)
			{
				iconClass.Characters.Add(CharacterManager.CreateCharacter(CurrentTemplate.ProjectTemplate.DefaultCharacter, iconClass, "baltie0", string.Empty));
			}
		}

		protected override ProjectValidator CreateProjectValidator(Project project)
		{
			return new IconCodeProjectValidator(project);
		}

		/// <summary>
		/// The variable that names the folder of the example projects, where Open starts.
		/// </summary>
		protected override string ExamplesPath
		{
			get { return "MELMEREN:ExamplesPath"; }
		}

		protected override XUserSettings.Key DirectoryKey
		{
			get { return XUserSettings.OpenKey(XUserSettings.GetUserSettingsKeyName(this)); }
		}

		/// <summary>
		/// The most recently loaded project comes first; the list keeps a few.
		/// </summary>
		protected override void AddMostRecetlyLoadedProject(string fileName)
		{
			StringCollection recent = RecentProjects;
			recent.Remove(fileName);
			recent.Insert(0, fileName);
			while (recent.Count > RecentProjectsCount)
			{
				recent.RemoveAt(recent.Count - 1);
			}
			DirectoryKey.SetStringCollectionValue(RecentProjectsValueName, recent);
		}

		protected override void RemoveMostRecetlyLoadedProject(string fileName)
		{
			StringCollection recent = RecentProjects;
			recent.Remove(fileName);
			DirectoryKey.SetStringCollectionValue(RecentProjectsValueName, recent);
		}

		private StringCollection RecentProjects
		{
			get { return DirectoryKey.GetStringCollectionValue(RecentProjectsValueName, new StringCollection()); }
		}

		/// <summary>
		/// The main window's title names the open project.
		/// </summary>
		protected override void OnUpdateName()
		{
			if (ApplicationManager.ApplicationMainForm != null)
			{
				ApplicationManager.ApplicationMainForm.Text = CurrentProject == null
					? ApplicationManager.ApplicationName
					: CurrentProject.Name + " - " + ApplicationManager.ApplicationName;
			}
		}

		/// <summary>
		/// The project's scenes, tiles and models are looked up in its folder under its file's
		/// name; the window's title follows the project's name.
		/// </summary>
		protected override void OnUpdateFileResourceLocator(string projectName, string projectFolder)
		{
			XFileResourceLocator.ProjectName = projectName == null ? null : System.IO.Path.GetFileNameWithoutExtension(projectName);
			XFileResourceLocator.ProjectFolder = projectFolder;
			OnUpdateName();
		}

		/// <summary>
		/// The project as it stands is the clean state.
		/// </summary>
		protected override void OnSetLastCleanCommand()
		{
			IsProjectDirty = false;
		}

		/// <summary>
		/// The open project becomes the start-up project of its solution (one is made for a
		/// project that has none), and that solution the IDE's.
		/// </summary>
		protected override void OnProjectChanged(System.EventArgs e)
		{
			Project project = CurrentProject;
			Solution solution = null;
			if (project != null)
			{
				solution = project.Solution;
				if (solution == null)
				{
					solution = new Solution(null, project.Name);
					solution.Projects.Add(project);
				}
				solution.StartUpProject = project;
			}
			IIDEBackground ide = (IIDEBackground)XServiceManager.Services[typeof(IIDEBackground)];
			if (ide != null)
			{
				ide.Solution = solution;
			}
			OnUpdateName();
			base.OnProjectChanged(e);
		}
	}
}
