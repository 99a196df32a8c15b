using System;
using System.Text;
using System.CodeDom.Compiler;

namespace MELMEREN.SourceCode.Tools
{
	public class AssemblyLinkerTool: AbstractTool
	{
		public CompilerResults Compile(AssemblyLinkerToolOptions options)
		{
			if (options == null) throw new ArgumentNullException("options");

			// The temporary files from the options are passed to the base class along with the
			// options.
			CompilerResults results = base.RunTool(options.TempFiles, options);

			if (results.Errors.HasErrors)
			{
				// The linker writes to disk, so there is never an in-memory assembly. On success
				// only the output path is reported.
				results.CompiledAssembly = null;
			}
			else
			{
				results.CompiledAssembly = null;
				results.PathToAssembly = options.OutputAssembly;
			}

			return results;
		}

		/// <summary>
		/// Takes the pars string array and joins it correctly according to the assembly generator
		/// tool syntax.
		/// </summary>
		/// <param name="sa">String array to join.</param>
		/// <param name="separator">Seperator to insert between string[] items.</param>
		/// <returns>String that is composed of all string array entries, seperated by a seperator.</returns>
		protected static string JoinStringArray(string[] sa, string separator)
		{
			StringBuilder sb = new StringBuilder();
			bool hadentry = false;
			foreach (string s in sa)
			{
				// Null and empty entries are skipped, so they never produce empty quoted slots.
				// Double quotes are stripped because each entry is wrapped in quotes later.
				if ((s == null) || (s.Length == 0)) continue;
				if (!hadentry) hadentry = true;
				else sb.Append(separator);
				sb.Append(s.Replace("\"", ""));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Use this method to compose a tool command line option.
		/// </summary>
		/// <param name="option">The tool option to add.</param>
		/// <param name="pars">The tool parameters to apply to the option.</param>
		/// <returns>The complete composed tool option in syntax: ' /option:"p1","p2" '.</returns>
		protected string FormatToolOption(string option, params string[] pars)
		{
			string parameters = null;
			string options = null;

			// if option name is null than just return the parameter string:
			if ((option != null) && (option.Length != 0)) options = " /" + option;
			else options = " ";

			if ((pars != null) && (pars.Length != 0))
			{
				// Example: ("embedresource", "a.res", "A") gives ` /embedresource:"a.res","A" `.
				// With a null option, ("m.netmodule", null) gives `  "m.netmodule" `.
				parameters = JoinStringArray(pars, "\",\"");
				if ((parameters != null) && (parameters.Length != 0))
				{
					// if options composed than add seperator char:
					if (options.Length != 1) options += ":";
					return options + "\"" + parameters + "\" ";
				}
				else return "";
			}
			return options;
		}

		protected override string CmdArgsFromParameters(TempFileCollection tempFiles, object _options)
		{
			AssemblyLinkerToolOptions options = (AssemblyLinkerToolOptions) _options;

			StringBuilder arguments = new StringBuilder();

			// the items
			foreach (AssemblyLinkerToolOptions.SourceEntry entry in options.GetSourceFiles)
			{
				arguments.Append(FormatToolOption(null, entry.File, entry.Target));
			}

			foreach (AssemblyLinkerToolOptions.ResourceEntry entry in options.GetResourceFiles)
			{
				string resourceOption = FormatToolOption("embedresource", entry.FullName, entry.Alias);
				// This appends a third field to the quoted embedresource value, giving
				// "file","alias",private.
				if (entry.IsPrivate)
				{
					resourceOption = resourceOption.TrimEnd() + ",private ";
				}
				arguments.Append(resourceOption);
			}

			// don't show the banner
			arguments.Append(FormatToolOption("nologo"));

			if ((options.Culture != null) && (options.Culture.Length > 0))
			{
				arguments.Append(FormatToolOption("culture", options.Culture));
			}

			if ((options.Main != null) && (options.Main.Length > 0))
			{
				arguments.Append(FormatToolOption("main", options.Main));
			}

			if ((options.OutputAssembly != null) && (options.OutputAssembly.Length > 0))
			{
				arguments.Append(FormatToolOption("out", options.OutputAssembly));
			}

			if ((options.Target != null) && (options.Target.Length > 0))
			{
				arguments.Append(FormatToolOption("target", options.Target));
			}

			if ((options.Template != null) && (options.Template.Length > 0))
			{
				arguments.Append(FormatToolOption("template", options.Template));
			}

			if ((options.Win32Ico != null) && (options.Win32Ico.Length > 0))
			{
				arguments.Append(FormatToolOption("win32ico", options.Win32Ico));
			}

			if ((options.Win32Res != null) && (options.Win32Res.Length > 0))
			{
				arguments.Append(FormatToolOption("win32res", options.Win32Res));
			}

			return arguments.ToString();
		}

		/// <summary>
		/// The linker's output lines are not parsed. Each line becomes an error with no file,
		/// position or error number.
		/// </summary>
		protected override CompilerError CreateErrorFromString(string errorLine)
		{
			return new CompilerError(null, 0, 0, null, errorLine);
		}

		protected override string ToolName
		{
			get
			{
				return "al.exe";
			}
		}
	}
}
