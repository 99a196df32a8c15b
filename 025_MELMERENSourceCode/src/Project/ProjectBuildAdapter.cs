using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.UserData;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// Builds a project: generates the source of each project item from its code model, compiles
	/// the sources with the framework's CodeDom compiler of the project's language, and hands the
	/// results to <see cref="Project.LastBuildInfo"/>. Compiler errors carry the generated file and
	/// line; the project item maps them back to the model through its compiled code location table.
	/// </summary>
	internal class ProjectBuildAdapter : IProjectBuildAdapter
	{
		private Project project;
		private bool keepTemporaryFilesAlive;

		public ProjectBuildAdapter(Project project)
		{
			if (project == null)
				throw new ArgumentNullException("project");
			this.project = project;
		}

		/// <summary>
		/// When set, the generated sources and the compiler's temporary files are not deleted
		/// after the build.
		/// </summary>
		public bool KeepTemporaryFilesAlive
		{
			get { return this.keepTemporaryFilesAlive; }
			set { this.keepTemporaryFilesAlive = value; }
		}

		#region Building

		/// <summary>
		/// Builds the project with the given configuration. A project that has never been saved
		/// has no folder of its own and is built into a new folder under the temporary path.
		/// </summary>
		public void Build(ProjectConfiguration config)
		{
			if (config == null)
				throw new ArgumentNullException("config");

			IBatchBuildUIProviderService batchService = (IBatchBuildUIProviderService)XServiceManager.Services[typeof(IBatchBuildUIProviderService)];
			if (batchService != null)
				batchService.OnProjectCompiling(this.project, config);

			ProjectInitializer initializer = this.project.ProjectInitializer;
			string tempDirectory = Path.Combine(GetTempPath(), "MELMEREN." + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tempDirectory);
			TempFileCollection tempFiles = new TempFileCollection(tempDirectory, this.keepTemporaryFilesAlive);

			string outputFile;
			if (this.project.FullPath == null || this.project.FullPath.Length == 0)
			{
				outputFile = Path.Combine(tempDirectory, this.project.Properties.OutputFileName);
				this.project.Properties.IsBuiltToTemporaryLocation = true;
			}
			else
			{
				outputFile = initializer.TranslateSynonyms(config.OutputFullName);
				this.project.Properties.IsBuiltToTemporaryLocation = false;
			}
			string outputDirectory = Path.GetDirectoryName(outputFile);
			if (outputDirectory.Length > 0 && !Directory.Exists(outputDirectory))
				Directory.CreateDirectory(outputDirectory);
			this.project.Properties.BuildFileName = outputFile;

			using (CodeDomProvider provider = CreateProvider(this.project.Language))
			{
				CompilerParameters parameters = CreateParameters(config, outputFile, tempFiles);
				string[] sources = GenerateSources(provider, tempDirectory, tempFiles, parameters, outputDirectory);

				if (batchService != null)
					batchService.SetStatus(this.project, 0.5f, this.project.Name);

				CompilerResults results = provider.CompileAssemblyFromFile(parameters, sources);
				LocalizeErrors(results);
				if (!results.Errors.HasErrors)
					CopyReferences(parameters, outputDirectory);

				if (batchService != null)
					batchService.OnProjectCompiled(this.project, config, results);
				this.project.LastBuildInfo = results;
			}

			if (!this.keepTemporaryFilesAlive)
				tempFiles.Delete();
		}

		/// <summary>
		/// The CodeDom provider of the project's language. J# has no provider.
		/// </summary>
		private static CodeDomProvider CreateProvider(ILanguage language)
		{
			if (language == LanguageManager.CSharpLanguage)
				return new Microsoft.CSharp.CSharpCodeProvider();
			if (language == LanguageManager.VisualBasicLanguage)
				return new Microsoft.VisualBasic.VBCodeProvider();
			throw new NotSupportedException("No compiler is available for " + language.Name + ".");
		}

		/// <summary>
		/// Turns the configuration and the project properties into compiler parameters.
		/// </summary>
		private CompilerParameters CreateParameters(ProjectConfiguration config, string outputFile, TempFileCollection tempFiles)
		{
			ProjectProperties properties = this.project.Properties;
			ProjectInitializer initializer = this.project.ProjectInitializer;
			CompilerParameters parameters = new CompilerParameters();
			parameters.TempFiles = tempFiles;
			parameters.OutputAssembly = outputFile;
			parameters.GenerateInMemory = false;
			parameters.GenerateExecutable = properties.OutputType != OutputType.TypeLibrary;
			parameters.IncludeDebugInformation = config.DebugSymbols;
			parameters.TreatWarningsAsErrors = config.TreatWarningsAsErrors;
			parameters.WarningLevel = config.WarningLevel;
			if (properties.StartupObject != null && properties.StartupObject.Length > 0)
				parameters.MainClass = properties.StartupObject;

			StringBuilder options = new StringBuilder();
			if (properties.OutputType == OutputType.WinExecutable)
				options.Append(" /target:winexe");
			if (config.AllowUnsafeBlocks)
				options.Append(" /unsafe");
			if (config.CheckForOverflowUnderflow)
				options.Append(" /checked+");
			if (config.Optimize)
				options.Append(" /optimize+");
			if (config.DoNotUseMscorlib)
				options.Append(" /nostdlib+");
			if (config.DefineConstants != null && config.DefineConstants.Trim().Length > 0)
				options.Append(" /define:").Append(config.DefineConstants.Replace(" ", string.Empty));
			if (config.Platform != null && config.Platform.Length > 0)
				options.Append(" /platform:").Append(config.Platform);
			if (config.SuppressSpecificWarnings != null && config.SuppressSpecificWarnings.Trim().Length > 0)
				options.Append(" /nowarn:").Append(config.SuppressSpecificWarnings.Replace(" ", string.Empty));
			if (properties.ApplicationIcon != null && properties.ApplicationIcon.Length > 0)
				options.Append(" /win32icon:\"").Append(Path.Combine(this.project.FullPath, initializer.TranslateSynonyms(properties.ApplicationIcon))).Append('"');
			parameters.CompilerOptions = options.ToString();

			foreach (IReference reference in this.project.References)
			{
				string file = GetReferenceFile(reference);
				if (file != null && !parameters.ReferencedAssemblies.Contains(file))
					parameters.ReferencedAssemblies.Add(file);
			}
			return parameters;
		}

		/// <summary>
		/// A reference with a code base is passed by its path, any other by its file name, which
		/// the compiler looks up among the framework's assemblies. mscorlib is always referenced
		/// by the compiler itself.
		/// </summary>
		private static string GetReferenceFile(IReference reference)
		{
			AssemblyName name = null;
			MELMEREN.CodeCompletion.ICodeCompletionReference ccReference = reference as MELMEREN.CodeCompletion.ICodeCompletionReference;
			if (ccReference != null)
				name = ccReference.AssemblyName;
			if (name == null)
				name = new AssemblyName(reference.FullName);
			if (string.Compare(name.Name, "mscorlib", StringComparison.OrdinalIgnoreCase) == 0)
				return null;
			if (name.CodeBase != null && name.CodeBase.Length > 0)
				return new Uri(name.CodeBase).LocalPath;
			return name.Name + ".dll";
		}

		/// <summary>
		/// Puts the referenced assemblies that are not the framework's (in the runtime's folder or
		/// the global cache) beside the output, with the assemblies they reference that lie beside
		/// them and the files of the folders beside them, as a build does, so that the built
		/// program finds them where it runs.
		/// </summary>
		private static void CopyReferences(CompilerParameters parameters, string outputDirectory)
		{
			string runtimeDirectory = Path.GetFullPath(RuntimeEnvironment.GetRuntimeDirectory()).TrimEnd(Path.DirectorySeparatorChar);
			System.Collections.Generic.Queue<string> files = new System.Collections.Generic.Queue<string>();
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			System.Collections.Generic.List<string> folders = new System.Collections.Generic.List<string>();
			foreach (string file in parameters.ReferencedAssemblies)
			{
				if (Path.IsPathRooted(file))
					files.Enqueue(file);
			}
			while (files.Count > 0)
			{
				string file = Path.GetFullPath(files.Dequeue());
				Assembly assembly = Assembly.ReflectionOnlyLoadFrom(file);
				string name = assembly.GetName().Name;
				if (names.Contains(name) || assembly.GlobalAssemblyCache
					|| string.Compare(Path.GetDirectoryName(file), runtimeDirectory, StringComparison.OrdinalIgnoreCase) == 0)
					continue;
				names.Add(name);
				string target = Path.Combine(outputDirectory, Path.GetFileName(file));
				if (string.Compare(Path.GetFullPath(target), file, StringComparison.OrdinalIgnoreCase) != 0)
				{
					File.Copy(file, target, true);
					// The files installed in the folders beside it (the library's shared models
					// and tiles) go with it, as its own build puts them beside its programs.
					string source = Path.GetDirectoryName(file);
					if (!folders.Contains(source))
					{
						folders.Add(source);
						foreach (string folder in Directory.GetDirectories(source))
						{
							string targetFolder = Directory.CreateDirectory(Path.Combine(outputDirectory, Path.GetFileName(folder))).FullName;
							foreach (string data in Directory.GetFiles(folder))
								File.Copy(data, Path.Combine(targetFolder, Path.GetFileName(data)), true);
						}
					}
				}
				foreach (AssemblyName dependency in assembly.GetReferencedAssemblies())
				{
					string beside = Path.Combine(Path.GetDirectoryName(file), dependency.Name + ".dll");
					if (File.Exists(beside))
						files.Enqueue(beside);
				}
			}
		}

		/// <summary>
		/// Writes the source of every item that has a code model into the temporary folder and
		/// records it as the item's build source file, with the code locations of the generated
		/// text. Embedded resources are written out and embedded; content to be copied goes next
		/// to the output.
		/// </summary>
		private string[] GenerateSources(CodeDomProvider provider, string tempDirectory, TempFileCollection tempFiles, CompilerParameters parameters, string outputDirectory)
		{
			System.Collections.ArrayList sources = new System.Collections.ArrayList();
			ProjectItemCollection items = this.project.ProjectItems;
			for (int i = 0; i < items.Count; i++)
			{
				ProjectItem item = items[i];
				if (item.RootNamespace != null)
				{
					string name = SafeFileName(item.Properties.FileName, i);
					string sourceFile = Path.Combine(tempDirectory, Path.ChangeExtension(name, provider.FileExtension));
					using (StreamWriter writer = new StreamWriter(sourceFile, false, Encoding.UTF8))
					using (IGenerator generator = this.project.Language.CreateGenerator(writer))
					{
						generator.GenerateRootNamespace(item.RootNamespace);
						generator.Finish();
						item.CompiledCodeLocation = generator.TopMostCodeLocation;
					}
					tempFiles.AddFile(sourceFile, this.keepTemporaryFilesAlive);
					item.Properties.BuildSourceFile = sourceFile;
					item.generatedToTemporarySourceFile = true;
					sources.Add(sourceFile);
				}
				else if (item.HasEmbeddedContent)
				{
					string name = SafeFileName(item.Properties.FileName, i);
					if (item.Properties.BuildAction == BuildAction.EmbeddedResource)
					{
						string resourceFile = Path.Combine(tempDirectory, name);
						item.EmbeddedContent.SaveAsFile(resourceFile);
						tempFiles.AddFile(resourceFile, this.keepTemporaryFilesAlive);
						parameters.EmbeddedResources.Add(resourceFile);
					}
					else if (item.Properties.BuildAction == BuildAction.Content && item.Properties.CopyToOutput != ProjectItemCopyToOutput.Never)
					{
						item.EmbeddedContent.SaveAsFile(Path.Combine(outputDirectory, name));
					}
				}
			}
			return (string[])sources.ToArray(typeof(string));
		}

		private static string SafeFileName(string fileName, int index)
		{
			if (fileName == null || fileName.Length == 0 || fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				return "Item" + index.ToString(System.Globalization.CultureInfo.InvariantCulture);
			return fileName;
		}

		/// <summary>
		/// Lets the registered localizator translate the compiler's messages.
		/// </summary>
		private void LocalizeErrors(CompilerResults results)
		{
			ICompilerErrorLocalizatorService localizator = (ICompilerErrorLocalizatorService)XServiceManager.Services[typeof(ICompilerErrorLocalizatorService)];
			if (localizator == null)
				return;
			foreach (CompilerError error in results.Errors)
				localizator.Localize(error, this.project.Language);
		}

		#endregion

		#region Output file names

		/// <summary>
		/// A project built to a temporary location shows its output under unnamedValue (or the
		/// output file name when that is empty), so the temporary path is not shown. Any other
		/// file name is returned unchanged.
		/// </summary>
		public string SecureOutputFile(string outputFile, string unnamedValue)
		{
			if (outputFile == null || outputFile.Length == 0 || !this.project.Properties.IsBuiltToTemporaryLocation)
				return outputFile;
			string buildFile = this.project.Properties.BuildFileName;
			if (buildFile == null || buildFile.Length == 0)
				return outputFile;

			bool isBuildFile = Path.IsPathRooted(outputFile)
				? string.Compare(GetLongPathName(outputFile), GetLongPathName(buildFile), StringComparison.OrdinalIgnoreCase) == 0
				: string.Compare(outputFile, Path.GetFileName(buildFile), StringComparison.OrdinalIgnoreCase) == 0;
			if (!isBuildFile)
				return outputFile;
			if (unnamedValue != null && unnamedValue.Length > 0)
				return unnamedValue;
			return this.project.Properties.OutputFileName;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern uint GetLongPathName(string shortPath, StringBuilder longPath, int bufferLength);

		/// <summary>
		/// The full long form of a path. On Windows, short (8.3) names are expanded when the path
		/// exists; other systems have no short names. An empty path is returned unchanged.
		/// </summary>
		public static string GetLongPathName(string path)
		{
			if (path == null || path.Length == 0)
				return path;
			string fullPath = Path.GetFullPath(path);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				StringBuilder longPath = new StringBuilder(2600);
				if (GetLongPathName(fullPath, longPath, longPath.Capacity) != 0)
					return longPath.ToString();
			}
			return fullPath;
		}

		/// <summary>
		/// The long form of the temporary folder.
		/// </summary>
		public static string GetTempPath()
		{
			return GetLongPathName(Path.GetTempPath());
		}

		#endregion
	}
}
