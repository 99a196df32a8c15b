using System;
using System.Diagnostics;
using System.IO;
using System.CodeDom.Compiler;

using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;

using MELMEREN;
using MELMEREN.Localization;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.Tools
{
    /// <summary>
    /// Base for running an external tool as a child process. Its standard output is read line by
    /// line and turned into CompilerResults errors by the subclass.
    /// </summary>
    public abstract class AbstractTool : DisposableObject
    {
        /// <summary>
        /// Create the command line arguments.
        /// </summary>
        /// <param name="tempFiles">Collection of temporary files.</param>
        /// <param name="options">Parameters for command line argument creation.</param>
        /// <returns>Command line arguments.</returns>
        protected abstract string CmdArgsFromParameters(TempFileCollection tempFiles, object options);

        protected abstract string ToolName
        {
            get;
        }

        /// <summary>
        /// Overridden in subclass to create a compiler error or warning from string.
        /// </summary>
        /// <param name="errorLine">Compiler output text.</param>
        /// <returns>Error or Warning. <c>null</c> if not errors and warnings.</returns>
        protected abstract CompilerError CreateErrorFromString(string errorLine);


        protected virtual string RuntimeInstallDirectory
        {
            get
            {
                // The return value is discarded; only GetRuntimeDirectory below supplies the path.
                RuntimeEnvironment.GetSystemVersion();
                string directory = RuntimeEnvironment.GetRuntimeDirectory();
                // The trailing separator is removed first so GetDirectoryName returns the parent
                // of the runtime folder instead of the folder itself.
                if (directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    directory = directory.Substring(0, directory.Length - 1);
                }

                // For example, a runtime directory ending in "Framework\v4.0.30319\" becomes
                // "Framework", and then "Framework\v3.5\".
                directory = Path.GetDirectoryName(directory);
                directory = Path.Combine(directory, "v3.5");
                // The trailing separator is required because ToolFullName appends the tool name by
                // plain concatenation.
                return directory + Path.DirectorySeparatorChar;
            }
        }

        protected virtual string ToolFullName
        {
            get
            {
                // Mono keeps the tools it has (mcs.exe, al.exe) in its runtime directory itself.
                if (Type.GetType("Mono.Runtime") != null)
                    return Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), ToolName);
                return RuntimeInstallDirectory + ToolName;
            }
        }

        protected virtual Encoding Encoding
        {
            get
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Gets or sets the timeout in milliseconds for the process of the tool.
        /// </summary>
        /// <value>The timeout in millisecond to wait for the process of the tool. If the value is smaller or equals 0,
        /// no timeout is applied.</value>
        public int Timeout
        {
            get
            {
                return this.timeout;
            }
            set
            {
                // Zero or a negative value is stored as int.MaxValue, so WaitForExit waits about
                // 24.8 days, which in practice means no timeout.
                if (value <= 0)
                {
                    value = int.MaxValue;
                }
                this.timeout = value;
            }
        }

        private int timeout = 300000; // Default is 5 minutes

        /// <summary>
        /// Runs the tool
        /// </summary>
        /// <param name="tempFiles">Collection of temporary files.</param>
        /// <param name="options">Options for command line argument creation.</param>
        /// <returns>Results of the tool.</returns>
        protected CompilerResults RunTool(TempFileCollection tempFiles, object options)
        {
            using (Process process = new Process())
            {
                CompilerResults results = new CompilerResults(tempFiles);

                // Initialize the process object with the right information
                string output = null;
                // The tool runs inside the install directory, so relative paths in its arguments
                // resolve from there.
                process.StartInfo.WorkingDirectory = this.RuntimeInstallDirectory;
                process.StartInfo.FileName = this.ToolFullName;
                process.StartInfo.Arguments = CmdArgsFromParameters(tempFiles, options);
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.UseShellExecute = false;
                // Only standard output is redirected and parsed. Standard error is not captured.
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.LoadUserProfile = false;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // Execute the process and capture the output
                process.Start();
                process.PriorityClass = ProcessPriorityClass.High;
                try
                {
                    MemoryStream ms = new MemoryStream(1024);
                    // Output is drained on a separate task while waiting for exit. Otherwise a
                    // full pipe buffer could block the child and the wait would time out.
                    Task copyTask = Task.Factory.StartNew(() => XIOUtility.Copy(ms, process.StandardOutput.BaseStream));
                    // On timeout the process is killed and an exception is thrown. The finally
                    // block still reads ExitCode after Kill.
                    if (!process.WaitForExit(this.timeout))
                    {
                        process.Kill();
                        throw new InvalidOperationException("Killing process");
                    }

                    // The copy must finish before the buffer is read, or the tail of the output
                    // could be lost.
                    copyTask.Wait();
                    // GetBuffer can be longer than the data written, so only ms.Length bytes are
                    // decoded.
                    output = XStringUtility.FromBuffer(ms.GetBuffer(), 0, (int)ms.Length, this.Encoding);
                }
                finally
                {
                    results.NativeCompilerReturnValue = process.ExitCode;
                    process.Close();
                }


                // Splitting on both CR and LF leaves empty entries between them.
                // OnProcesssStandardOutput skips those.
                string[] lines = output.Split(Environment.NewLine.ToCharArray());
                OnProcesssStandardOutput(lines, results);

                return results;
            }
        }


        /// <summary>
        /// Blank and whitespace-only lines are ignored. Any other line for which
        /// CreateErrorFromString returns null is dropped silently.
        /// </summary>
        protected virtual void OnProcesssStandardOutput(string[] compilerOutputLines, CompilerResults results)
        {
            if (compilerOutputLines != null)
            {
                foreach (string outputLine in compilerOutputLines)
                {
                    if (outputLine.Trim().Length != 0)
                    {
                        // try to create an error, if there is one
                        CompilerError error = this.CreateErrorFromString(outputLine);
                        if (error != null)
                        {
                            results.Errors.Add(error);
                        }
                    }
                }
            }
        }
    }
}
