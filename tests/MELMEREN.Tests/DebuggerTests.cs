/*
 * Compiles a tiny console program into a fresh temporary directory, starts it through the
 * debugging services with a Recorder as the managed callback handler, and checks what reached the
 * handler. Services must be initialized and given the handler before CreateProcess, so the first
 * callback is already recorded. The test thread blocks on Recorder.Exited and only then calls
 * Terminate and reads the recorded events, output and exit code. The directory is always deleted
 * afterwards, whether the assertions pass or not.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using MELMEREN.CorDebugApi;
using Microsoft.CSharp;
using Xunit;

namespace MELMEREN.Tests
{
	// The debugging services start the program under the debugger and report, in order, its
	// creation, its main module, what it writes and its exit; the debugger lets it go on after
	// each event. Under Mono the stand-in services run it as a child process.
	public class DebuggerTests
	{
		/// <summary>
		/// Records each callback's name in the order received and, except in ExitProcess, resumes
		/// the debuggee, because the process stays stopped after a callback until Continue is
		/// called.
		/// </summary>
		private sealed class Recorder : ICorDebugManagedCallback
		{
			public readonly List<string> Events = new List<string>();
			public readonly StringBuilder Output = new StringBuilder();
			/// <summary>
			/// Signalled only by ExitProcess, after ExitCode has been stored, so the test never
			/// reads ExitCode before it is set.
			/// </summary>
			public readonly ManualResetEvent Exited = new ManualResetEvent(false);
			/// <summary>
			/// Filled in CreateProcess from the debuggee's ID; ExitProcess depends on CreateProcess
			/// having run first, or this is still null.
			/// </summary>
			public System.Diagnostics.Process Debuggee;
			/// <summary>
			/// Stays -1 until ExitProcess copies the real code, so a -1 in the assertion means the
			/// exit was never reported.
			/// </summary>
			public int ExitCode = -1;

			public void CreateProcess(ICorDebugProcess process)
			{
				Events.Add("CreateProcess");
				Debuggee = System.Diagnostics.Process.GetProcessById((int)process.GetID());
				process.Continue(false);
			}

			public void ExitProcess(ICorDebugProcess process)
			{
				Events.Add("ExitProcess");
				// Process.ExitCode can only be read once the process has ended, so this waits for
				// the operating system process before reading it.
				Debuggee.WaitForExit();
				ExitCode = Debuggee.ExitCode;
				Exited.Set();
			}

			public void CreateAppDomain(ICorDebugProcess process, ICorDebugAppDomain appDomain)
			{
				Events.Add("CreateAppDomain");
				appDomain.Continue(false);
			}

			public void LoadAssembly(ICorDebugAppDomain appDomain, ICorDebugAssembly assembly)
			{
				Events.Add("LoadAssembly");
				appDomain.Continue(false);
			}

			public void LoadModule(ICorDebugAppDomain appDomain, ICorDebugModule module)
			{
				uint length;
				// Two-call pattern: a null buffer of size 0 returns the needed length, and the
				// second call fills a builder of that capacity.
				module.GetName(0, out length, null);
				StringBuilder name = new StringBuilder((int)length);
				module.GetName(length, out length, name);
				// Only the file name is kept, so the expected "LoadModule Debuggee.exe" does not
				// depend on the random temporary path.
				Events.Add("LoadModule " + Path.GetFileName(name.ToString()));
				appDomain.Continue(false);
			}

			public void CreateThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
			{
				Events.Add("CreateThread");
				appDomain.Continue(false);
			}

			public void ExitThread(ICorDebugAppDomain appDomain, ICorDebugThread thread)
			{
				Events.Add("ExitThread");
				appDomain.Continue(false);
			}

			// The stand-in never hits breakpoints, steps, breaks or evaluates.
			public void Breakpoint(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugBreakpoint breakpoint) { Events.Add("Breakpoint"); }
			public void StepComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugStepper stepper, int reason) { Events.Add("StepComplete"); }
			public void Break(ICorDebugAppDomain appDomain, ICorDebugThread thread) { Events.Add("Break"); }
			public void EvalComplete(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval) { Events.Add("EvalComplete"); }
			public void EvalException(ICorDebugAppDomain appDomain, ICorDebugThread thread, ICorDebugEval eval) { Events.Add("EvalException"); }

			public void LogMessage(ICorDebugAppDomain appDomain, ICorDebugThread thread, int level, string logSwitchName, string message)
			{
				// Messages are appended as they come, with no separator, so the newlines in the
				// expected output come from the messages themselves.
				Output.Append(message);
				appDomain.Continue(false);
			}
		}

		/// <summary>
		/// Builds Debuggee.exe in the given directory; the program prints "hello " plus its first
		/// argument and then "bye", and returns 3; with no argument args[0] would throw.
		/// </summary>
		private static string CompileProgram(string directory)
		{
			string exe = Path.Combine(directory, "Debuggee.exe");
			CompilerParameters parameters = new CompilerParameters();
			parameters.GenerateExecutable = true;
			parameters.OutputAssembly = exe;
			CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
				"class Program { static int Main(string[] args) { " +
				"System.Console.WriteLine(\"hello \" + args[0]); System.Console.WriteLine(\"bye\"); return 3; } }");
			Assert.False(results.Errors.HasErrors);
			return exe;
		}

		[Fact]
		public void TheProgramsCreationModuleOutputAndExitReachTheDebugger()
		{
			// A random name under the temp path keeps concurrent runs from sharing or deleting
			// each other's executable.
			string directory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(directory);
			try
			{
				string exe = CompileProgram(directory);
				ICorDebug services = new CorDebug();
				services.Initialize();
				Recorder recorder = new Recorder();
				services.SetManagedHandler(recorder);

				// The quoted executable path is the first word of the command line, so "debugger"
				// becomes args[0] and the program prints "hello debugger"; the new directory is
				// also the working directory.
				services.CreateProcess(exe, "\"" + exe + "\" debugger", IntPtr.Zero, IntPtr.Zero, false, 0,
					IntPtr.Zero, directory, IntPtr.Zero, IntPtr.Zero, 0);

				// A 60-second limit turns a lost ExitProcess callback into a test failure instead
				// of a hang.
				Assert.True(recorder.Exited.WaitOne(TimeSpan.FromSeconds(60)));
				services.Terminate();
				// Order and count both matter: exactly one of each event, from creation through
				// module load and the one thread to exit.
				Assert.Equal(new[] { "CreateProcess", "CreateAppDomain", "LoadAssembly", "LoadModule Debuggee.exe",
					"CreateThread", "ExitThread", "ExitProcess" }, recorder.Events.ToArray());
				Assert.Equal("hello debugger" + Environment.NewLine + "bye" + Environment.NewLine, recorder.Output.ToString());
				// 3 is the value Main returns.
				Assert.Equal(3, recorder.ExitCode);
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}
	}
}
