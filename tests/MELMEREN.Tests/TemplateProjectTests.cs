using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.UserData;
using Xunit;

namespace MELMEREN.Tests
{
	// "New project from a template": each template names its project file, which opens through
	// Project.LoadProject and, for the templates that make programs, builds against the runtime
	// library; an icon program put into such a project is saved, loaded and built with it.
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

		[Fact]
		public void TablePanelContainsOnlyThePlacementsItNames()
		{
			// The 3D template's palette pages are Baltie, Control, Numbers, Operators and Values,
			// matched whatever the case; FromName still falls back to the first.
			Template._TablePanel panel = TemplateManager.TemplateFromName("Baltie 3D Application").ProjectTemplate.TablePanel;
			Assert.True(panel.Contains("control"));
			Assert.False(panel.Contains("Loops"));
			Assert.Equal("Baltie", panel.FromName("Loops").Identifier);
			// A template whose table panel has no placements contains none.
			Template empty = Template.LoadTemplate(new MemoryStream(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<Template Name=\"Empty\" Language=\"Text\" Category=\"TextEditor\"><ProjectTemplate><TablePanel><CommandPlacement /></TablePanel></ProjectTemplate></Template>")));
			Assert.False(empty.ProjectTemplate.TablePanel.Contains("Baltie"));
		}
	
		static string Save(Project project)
		{
			MemoryStream stream = new MemoryStream();
			project.Save(stream, Encoding.UTF8);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		[Fact]
		public void IconProgramMadeFromCommandsIsSavedLoadedBackAndBuiltIntoTheForm()
		{
			// 3 times { if (counter == 1) break } in the main icon method of a new 3D project.
			Project project = TemplateManager.TemplateFromName("Baltie 3D Application").ProjectTemplate.FileTemplate.LoadTemplate();
			RootNamespace root = project.ProjectItems[0].RootNamespace;
			IconCodeClass form = (IconCodeClass)((NestedNamespace)root.Members[0]).Members[0];
			IconMethod main = form.Members.Cast<object>().OfType<IconMethod>().Single();
			((IconCode)main.Code.Value).Icons.AddRange(IconCode.FromSourceString(
				"Number_Three,CountedCycle,Brace_Start,If,RoundBracket_Start,CountedCounter,OpSymbol_Equality,Number_One,RoundBracket_End,Break,Brace_End"));

			string xml = Save(project);
			Project loaded = Project.LoadProject(new MemoryStream(Encoding.UTF8.GetBytes(xml)), Encoding.UTF8);
			Assert.Equal(xml, Save(loaded));

			StringWriter source = new StringWriter();
			using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
			{
				generator.GenerateRootNamespace(loaded.ProjectItems[0].RootNamespace);
				generator.Finish();
			}
			string[] lines = source.ToString().Split('\n').Select(l => l.Trim()).ToArray();
			Assert.Contains("for (int I1 = 0, I2 = 3 ; I1 < I2 ; I1++)", lines);
			Assert.Contains("if (I1 == 1)", lines);
			Assert.Contains("break;", lines);

			Solution solution = new Solution(null, "Icons");
			solution.Projects.Add(loaded);
			solution.SolutionBuild.Build(loaded, true);
			Assert.False(loaded.LastBuildInfo.Errors.HasErrors);
		}

		[Fact]
		public void StaticMemberIconsBecomeTheCallsTheirCommandsNameAndTheProgramBuilds()
		{
			// Beep (a static-property icon) and WriteLine(Pow(Pi, 2)) (static-method prototype
			// icons, one the argument of the other, and a constant icon) in the icon method of a
			// new console project.
			Project project = TemplateManager.TemplateFromName("Console Application").ProjectTemplate.FileTemplate.LoadTemplate();
			IconCodeClass program = (IconCodeClass)((NestedNamespace)project.ProjectItems[0].RootNamespace.Members[0]).Members[0];
			IconMethod main = program.Members.Cast<object>().OfType<IconMethod>().Single();
			((IconCode)main.Code.Value).Icons.AddRange(IconCode.FromSourceString(
				"RENSANIA.Beep,EOL,WriteLine,RoundBracket_Start,Pow,RoundBracket_Start,VarCall_Constant~Pi,Comma,Number_Two,RoundBracket_End,RoundBracket_End"));

			StringWriter source = new StringWriter();
			using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
			{
				generator.GenerateRootNamespace(project.ProjectItems[0].RootNamespace);
				generator.Finish();
			}
			string[] lines = source.ToString().Split('\n').Select(l => l.Trim()).ToArray();
			Assert.Contains("MELMEREN.XUtility.XApplicationUtility.Beep();", lines);
			Assert.Contains("System.Console.WriteLine(System.Math.Pow(System.Math.PI,2));", lines);

			Solution solution = new Solution(null, "Console");
			solution.Projects.Add(project);
			solution.SolutionBuild.Build(project, true);
			Assert.True(!project.LastBuildInfo.Errors.HasErrors,
				string.Join("; ", project.LastBuildInfo.Errors.Cast<CompilerError>().Select(e => e.ToString())));
		}

		[Fact]
		public void ObjectMemberAndTransformationIconsBecomeTheCallsOfTheirCommandsAndTheProgramBuilds()
		{
			// table[0] go (an object-method icon), table[0] visibility(false),
			// table[0] phase(ToInt32 Sqrt(4)) (an object-property icon, and a transformation icon
			// made in the editor's way, from a prototype) and table[0].phase(ToInt32(2)) in
			// the icon method of a new 2D project, with table[0] loop count(2), phase loop count(2),
			// loop time(4) and rewind.
			Project project = TemplateManager.TemplateFromName("Baltie 2D Application").ProjectTemplate.FileTemplate.LoadTemplate();
			IconCodeClass form = (IconCodeClass)((NestedNamespace)project.ProjectItems[0].RootNamespace.Members[0]).Members[0];
			IconMethod main = form.Members.Cast<object>().OfType<IconMethod>().Single();
			IconPrototypeManager.IconPrototype toInt32 = new IconPrototypeManager.IconPrototype();
			toInt32.PrototypeName = "ToInt32";
			toInt32.MethodCall = "System.Convert.ToInt32({0})";
			toInt32.ReturnType = "System.Int32";
			toInt32.PrototypeType = PrototypeType.Transformation;
			IconCollection icons = ((IconCode)main.Code.Value).Icons;
			icons.AddRange(IconCode.FromSourceString(
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationGo,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationLoopCount,RoundBracket_Start,Number_Two,RoundBracket_End,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationPhaseLoopCount,RoundBracket_Start,Number_Two,RoundBracket_End,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationLoopTime,RoundBracket_Start,Number_Four,RoundBracket_End,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationRewind,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationVisibility,RoundBracket_Start,VarCall_Constant~False,RoundBracket_End,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,AnimationPhase,RoundBracket_Start"));
			icons.AddRange(new IconCommand[] { new PrototypeCommand(toInt32) });
			icons.AddRange(IconCode.FromSourceString("Sqrt,RoundBracket_Start,Number_Four,RoundBracket_End,RoundBracket_End,EOL," +
				"AnimationTable,SquareBracket_Start,Number_Zero,SquareBracket_End,Number_Dot,AnimationPhase,RoundBracket_Start"));
			icons.AddRange(new IconCommand[] { new PrototypeCommand(toInt32) });
			icons.AddRange(IconCode.FromSourceString("RoundBracket_Start,Number_Two,RoundBracket_End,RoundBracket_End"));

			StringWriter source = new StringWriter();
			using (IGenerator generator = LanguageManager.CSharpLanguage.CreateGenerator(source))
			{
				generator.GenerateRootNamespace(project.ProjectItems[0].RootNamespace);
				generator.Finish();
			}
			string[] lines = source.ToString().Split('\n').Select(l => l.Trim()).ToArray();
			Assert.Contains("this.BaltieArea.AnimationTable[0].Start();", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].LoopCount = 2;", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].PhaseLoopCount = 2;", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].Duration = 4;", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].Rewind();", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].Sprite.Visible = false;", lines);
			Assert.Contains("this.BaltieArea.AnimationTable[0].CurrentFrame = System.Convert.ToInt32(System.Math.Sqrt(4));", lines);
			// The dot icon between the object and its member; one value in brackets after a
			// transformation icon is the bracketed value the icon transforms.
			Assert.Contains("this.BaltieArea.AnimationTable[0].CurrentFrame = System.Convert.ToInt32((2));", lines);

			Solution solution = new Solution(null, "Animation");
			solution.Projects.Add(project);
			solution.SolutionBuild.Build(project, true);
			Assert.True(!project.LastBuildInfo.Errors.HasErrors,
				string.Join("; ", project.LastBuildInfo.Errors.Cast<CompilerError>().Select(e => e.ToString())));
		}
	}
}
