using System.CodeDom.Compiler;
using System.Linq;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode.Project;
using Xunit;

namespace MELMEREN.Tests
{
	// "New project from a template": each template names its project file, which opens through
	// Project.LoadProject and, for the templates that make programs, builds against the runtime
	// library.
	public class TemplateProjectTests
	{
		[Fact]
		public void EveryTemplateOpensAsANewProjectAndItsProgramBuilds()
		{
			Assert.Equal(16, TemplateManager.Templates.Length);
			int built = 0;
			foreach (Template template in TemplateManager.Templates)
			{
				Project project = template.ProjectTemplate.FileTemplate.LoadTemplate();
				Assert.NotNull(project.ActiveConfiguration);
				// The file's %AutoGenerate% gives each new project a GUID of its own.
				Assert.StartsWith("{", project.Guid);
				if (template.ProjectTemplate.GenerateFileFormat != "EXE" || project.ProjectItems.Count == 0)
					continue;

				Solution solution = new Solution(null, template.Name);
				solution.Projects.Add(project);
				solution.SolutionBuild.Build(project, true);
				Assert.True(!project.LastBuildInfo.Errors.HasErrors,
					template.Name + ": " + string.Join("; ", project.LastBuildInfo.Errors.Cast<CompilerError>().Select(e => e.ToString())));
				built++;
			}
			// Icon programs (2D, 3D, console, Windows) and C# programs; not the HTML page, the text
			// file or the empty C# project.
			Assert.Equal(13, built);
		}
	}
}
