using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE.Services;
using MELMEREN.IDE.Services.Implementations;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// A project made in code (025's Project/Solution over the user-data model): saved to its XML
	// project file and loaded back, built by Project.Build through ProjectBuildAdapter into an exe
	// that Mono runs, a Baltie's say icon built into its call, and a compile error mapped back
	// into the method text as the IDE does it.
	public class ProjectBuildTests
	{
		// One item holding class Program with static void Main() { body }.
		static Project MakeProject(string body)
		{
			Project project = new Project(null, "Hello.proj");
			RootNamespace root = new RootNamespace(null);
			project.ProjectItems.Add(new ProjectItem(project, root));
			Class program = Class.CreateClass(root);
			program.Name.Value = "Program";
			root.Members.Add(program);
			TextCode code = new TextCode(null, new MELMEREN.Threading.ReaderWriterLock());
			code.Text = body;
			program.Members.Add(new Method(program, "Main", LanguageManager.CSharpLanguage.BuiltinTypes.voidT,
				MemberAccess.Public, MemberScope.Static, CodeLinkage.None, false, code));
			project.Configurations.Add(new ProjectConfiguration("Debug", null, "bin", project));
			project.Properties.OutputType = OutputType.Executable;
			return project;
		}

		static Project Build(Project project, Solution solution)
		{
			solution.Projects.Add(project);
			solution.StartUpProject = project;
			solution.SolutionBuild.Build(project, true);
			return project;
		}

		[Fact]
		public void ProjectMadeInCodeIsSavedAndLoadedBackEqual()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			MakeProject("System.Console.WriteLine(\"hello\");").SaveAs(Path.Combine(folder, "Hello.proj"));
			Project loaded = Project.LoadProject(Path.Combine(folder, "Hello.proj"));
			// A project read through a text reader takes its encoding from it; saved as UTF-8 again,
			// under its name (the assembly name it takes from it is then left out again).
			loaded.SaveAs(Path.Combine(folder, "Again", "Hello.proj"), Encoding.UTF8);

			Assert.Equal("Hello", loaded.Name);
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "Hello.proj")), File.ReadAllText(Path.Combine(folder, "Again", "Hello.proj")));
			Method main = (Method)((Class)loaded.ProjectItems[0].RootNamespace.Members[0]).Members[0];
			Assert.Equal("System.Console.WriteLine(\"hello\");", ((TextCode)main.Code.Value).Text);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void BuiltProjectIsRunByMonoWhenTheSolutionRunsIt()
		{
			Solution solution = new Solution(null, "Hello");
			Project project = Build(MakeProject("System.Console.WriteLine(\"hello from the project\");"), solution);
			Assert.False(project.LastBuildInfo.Errors.HasErrors);

			// With nothing changed since the build, Run asks for the run without building again.
			string output = null;
			solution.SolutionBuild.RunRequest += (sender, e) =>
			{
				ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + e.Project.Properties.BuildFileName + "\"");
				start.UseShellExecute = false;
				start.RedirectStandardOutput = true;
				using (Process process = Process.Start(start))
				{
					output = process.StandardOutput.ReadToEnd();
					process.WaitForExit();
				}
			};
			solution.SolutionBuild.Run();
			Assert.Equal("hello from the project", output.Trim());
		}

		// A Baltie's say icon in the icon method of a new 3D (2D) project as File New makes it: the
		// Baltie of the template is a field of the form, set to the form's Baltie, the icon its
		// Say call with the icon's text; after it each other Baltie icon of the template's palette
		// (the model icon has tests of its own), and the program builds.
		[Theory]
		[InlineData(TemplateManager.Baltie3DApplicationTemplate, "MELMEREN.Baltie.Baltie")]
		[InlineData(TemplateManager.Baltie2DApplicationTemplate, "MELMEREN.Baltie2D.Baltie2D")]
		public void SayIconOfABaltieBecomesItsSayCallAndTheProgramBuilds(string template, string baltie)
		{
			IdeStartTests.RegisterOnce();
			IProjectService projects = (IProjectService)XServiceManager.Services[typeof(IProjectService)];
			projects.CreateNewProject(template);
			Project project = projects.CurrentProject;
			try
			{
				IconCodeClass form = ProjectItemUtility.GetIconCodeClass(project);
				IconCollection icons = ((IconCode)form.Members.Cast<object>().OfType<IconMethod>().Single().Code.Value).Icons;
				icons.Add(new BaltieSayCommand("Ahoj \"Baltie\""));
				foreach (IconCommand icon in form.Template.ProjectTemplate.TablePanel.CommandPlacement[0].CharacterCommands)
					if (!(icon is BaltieModelCommand))
						icons.Add(icon.Clone());

				StringWriter source = new StringWriter();
				using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
				{
					generator.GenerateRootNamespace(project.ProjectItems[0].RootNamespace);
					generator.Finish();
				}
				string[] lines = source.ToString().Split('\n').Select(l => l.Trim()).ToArray();
				Assert.Contains("private " + baltie + " baltie0;", lines);
				Assert.Contains("this.baltie0 = this.Baltie;", lines);
				Assert.Contains("this.baltie0.Say(\"Ahoj \\\"Baltie\\\"\");", lines);
				project.Solution.SolutionBuild.Build(project, true);
				Assert.False(project.LastBuildInfo.Errors.HasErrors, string.Join("; ", project.LastBuildInfo.Errors.Cast<object>()));
			}
			finally
			{
				((AbstractProjectServiceAdapter)projects).IsProjectDirty = false; // no question about the changes
				projects.CloseProject();
			}
		}

		// The debugger passes each module name it shows through every project of the solution,
		// built or not.
		[Fact]
		public void ModuleNameIsKeptByAProjectNotYetBuilt()
		{
			Assert.Equal("Other.exe", MakeProject("").InternalSecureOutputFile("Other.exe"));
		}

		// A build writes an item's embedded content to a file; a project file may hold it as XML.
		[Fact]
		public void EmbeddedXmlContentIsWrittenToItsFile()
		{
			Project project = Project.LoadProjectFromXml("<MELMERENProject SchemaVersion=\"4.15\"><Project Guid=\"{0}\"><ProjectItem>" +
				"<EmbeddedContent Type=\"xml\"><Data><Item /></Data></EmbeddedContent></ProjectItem></Project></MELMERENProject>");
			string file = Path.GetTempFileName();
			project.ProjectItems[0].EmbeddedContent.SaveAsFile(file);
			Assert.Equal("<Data><Item /></Data>", File.ReadAllText(file));
			File.Delete(file);
		}

		// Bytes written to an item's embedded content are kept once the writer is closed.
		[Fact]
		public void BytesWrittenToEmbeddedContentAreKeptWhenTheWriterIsClosed()
		{
			ProjectItemEmbeddedContent content = new ProjectItemEmbeddedContent(ProjectItemEmbeddedContentType.Base64);
			using (Stream writer = content.Base64Writer)
				writer.Write(new byte[] { 1, 2, 3 }, 0, 3);
			MemoryStream read = new MemoryStream();
			content.Base64Reader.CopyTo(read);
			Assert.Equal(new byte[] { 1, 2, 3 }, read.ToArray());
		}

		[Fact]
		public void CompileErrorComesBackAtItsLineOfTheMethodText()
		{
			Project project = Build(MakeProject("int a = 1;\nint b = ;"), new Solution(null, "Broken"));
			CompilerError error = (CompilerError)Assert.Single(project.LastBuildInfo.Errors);
			Assert.False(error.IsWarning);

			// The IDE finds the item by the error's file name, then the method text's place in the
			// generated file, and turns the file line into a line of that text.
			ProjectItem item = project.ProjectItems[0];
			Assert.Equal(((IBuildSourceFile)item).FileName, error.FileName);
			Method main = (Method)((Class)item.RootNamespace.Members[0]).Members[0];
			CodeLocation text = item.LocateObjectInCompiledTable(((TextCode)main.Code.Value).Document);
			Assert.Equal(1, text.ToLocal(error.Line, error.Column).Line);
		}

		// A text whose own coordinates start at an origin other than (0, 0): a place on its first
		// line goes to the text and back to the same file column.
		[Fact]
		public void FirstLineOfATextWithAnOriginMapsBackToItsFileColumn()
		{
			CodeLocation text = new CodeLocation(new ResponsibleObjectExtender("text", 2, 1), null, 4);
			text.StartLocation = new Location(10, 5);
			Location local = text.ToLocal(5, 12);
			Assert.Equal(new Location(4, 1), local);
			Assert.Equal(new Location(12, 5), text.ToFile(local.Line, local.Column));
		}

		private sealed class RegistrationArguments : MELMEREN.SourceCode.Tools.AssemblyRegistrationTool
		{
			public string For(MELMEREN.SourceCode.Tools.AssemblyRegistrationToolOptions options) { return CmdArgsFromParameters(null, options); }
		}

		// regasm's /codebase is a switch: the assembly is named once, before it.
		[Fact]
		public void AssemblyRegisteredWithItsCodebaseIsNamedOnce()
		{
			MELMEREN.SourceCode.Tools.AssemblyRegistrationToolOptions options = new MELMEREN.SourceCode.Tools.AssemblyRegistrationToolOptions();
			options.AssemblyFile = "Game.dll";
			options.Codebase = "Game.dll";
			Assert.Equal(" /s /nologo \"Game.dll\"  /codebase ", new RegistrationArguments().For(options));
		}
	}
}
