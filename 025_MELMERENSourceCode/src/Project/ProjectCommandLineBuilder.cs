using System.IO;
using System.CodeDom.Compiler;

namespace MELMEREN.SourceCode.Project
{
	/// <summary>
	/// This class is a helper class for starting the build procedure from a commandline.
	/// </summary>
	public class ProjectCommandLineBuilder
	{
		/// <summary>
		/// Tag opening each log line, so the build script can tell errors, fatal failures and
		/// warnings apart.
		/// </summary>
		public const string ErrorSign = "E";
		public const string FatalErrorSign = "F";
		public const string WarningSign = "W";

		#region Fields
		private static bool buildingFromCommandLine;
		private string fileName;
		private bool createLogFile;
		#endregion

		#region Properties
		public static bool BuildingFromCommandLine
		{
			get { return buildingFromCommandLine; }
			set { buildingFromCommandLine = value; }
		}
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}
		public bool CreateLogFile
		{
			get { return createLogFile; }
			set { createLogFile = value; }
		}
		#endregion

		public ProjectCommandLineBuilder (string fileName)
		{
			this.fileName = fileName;
		}


		#region Methods
		public void BuildProject ()
		{
			CompilerResults results = null;

			// if project file exists try to load it
			if (File.Exists (fileName))
			{
				// Static, so the flag is visible process-wide while the project loads and builds.
				buildingFromCommandLine = true;
				Project p = Project.LoadProject (fileName);
				if (p != null)
				{
					ProjectConfiguration cfg = p.Configurations ["Release"];
					// create a release-config if not found
					if (cfg == null)
					{
						p.Configurations.Add (cfg = new ProjectConfiguration ("Release", new string[] {"TRACE"}, "", null));
						cfg.Optimize = true;
						cfg.DebugSymbols = false;
						cfg.Platform = "x86";
					}

					// Output goes beside the project file, and the assembly takes its name, e.g.
					// C:\src\Demo.proj builds Demo into C:\src.
					cfg.OutputPath = Path.GetDirectoryName (Path.GetFullPath (fileName));
					p.ActiveConfiguration = cfg;
					p.Properties.AssemblyName = Path.GetFileNameWithoutExtension (fileName);
					p.Properties.FullPath = Path.GetDirectoryName (Path.GetFullPath (fileName));
					p.Build (cfg, true);
					results = p.LastBuildInfo;
				}
				buildingFromCommandLine = false;
			}
			
			// if created log file flag is set, write a log file notifiying the MAKE script about the 
			// build errors and warnings.
			if (CreateLogFile)
			{
				// The extension is replaced, e.g. Demo.proj gives Demo.exe.log, and an existing
				// log is overwritten. An empty log means a build without errors or warnings.
				string logfileName = Path.ChangeExtension (fileName, ".exe.log");
				using (StreamWriter log = new StreamWriter (logfileName))
				{
					// if results are null we have a fatal project file loading error.
					if (results == null)
					{
						// Reached when the file is missing or loading returned null; the log then
						// holds only this line.
						log.WriteLine (string.Format ("{0}\tFatal error: can't load project.", ProjectCommandLineBuilder.FatalErrorSign));
					}
					else // write error description
					{  	// create error/warning level (E/W)
						// line number
						// column
						// error number
						// error text
						foreach (CompilerError error in results.Errors)
							log.WriteLine (string.Format ("{0}\t{1}\t{2}\t{3}\t{4}",
								error.IsWarning ? ProjectCommandLineBuilder.WarningSign : ProjectCommandLineBuilder.ErrorSign,
								error.Line, error.Column, error.ErrorNumber, error.ErrorText));
					}
				}
			}
		}
		#endregion
	}
}
