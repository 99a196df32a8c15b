// Stands in for a process under the CLR debugging services (ICorDebugProcess of mscordbi): a
// Mono child process whose creation, main module, output and exit are reported as managed events.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// A debuggee process. Its events go to the callback one at a time from a thread of its own;
	/// after each event the process waits for <see cref="Continue"/>, as under the real services
	/// (only the reporting waits: the child runs on).
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebugProcess : ICorDebugProcess
	{
		private readonly ICorDebugManagedCallback callback;
		private readonly CorDebugAppDomain appDomain;
		private readonly CorDebugAssembly assembly;
		private readonly CorDebugModule module;
		private CorDebugThread thread;
		private Process process;

		private readonly Queue<string> output = new Queue<string>();
		private int openStreams = 2;
		private readonly object sync = new object();
		private bool continued;
		private bool stopped;

		internal CorDebugProcess(ICorDebugManagedCallback callback, string fileName)
		{
			this.callback = callback;
			this.appDomain = new CorDebugAppDomain(this, "DefaultDomain");
			this.assembly = new CorDebugAssembly(this.appDomain, fileName);
			this.module = new CorDebugModule(this.assembly, fileName);
		}

		internal void Start(ProcessStartInfo startInfo)
		{
			this.process = new Process();
			this.process.StartInfo = startInfo;
			this.process.OutputDataReceived += OnOutput;
			this.process.ErrorDataReceived += OnOutput;
			this.process.Start();
			this.thread = new CorDebugThread(this, (uint)this.process.Id);
			this.process.BeginOutputReadLine();
			this.process.BeginErrorReadLine();

			Thread reporter = new Thread(Report);
			reporter.IsBackground = true;
			reporter.Name = "CorDebug events " + this.process.Id;
			reporter.Start();
		}

		/// <summary>
		/// Collects a line the debuggee wrote; a null line ends one of its two streams.
		/// </summary>
		private void OnOutput(object sender, DataReceivedEventArgs e)
		{
			lock (this.sync)
			{
				if (e.Data == null) this.openStreams--;
				else this.output.Enqueue(e.Data + Environment.NewLine);
				Monitor.PulseAll(this.sync);
			}
		}

		/// <summary>
		/// Reports creation, the main module and thread, each output line as a log message, and
		/// the exit once both streams are closed and the child has ended.
		/// </summary>
		private void Report()
		{
			Raise(delegate { this.callback.CreateProcess(this); });
			Raise(delegate { this.callback.CreateAppDomain(this, this.appDomain); });
			Raise(delegate { this.callback.LoadAssembly(this.appDomain, this.assembly); });
			Raise(delegate { this.callback.LoadModule(this.appDomain, this.module); });
			Raise(delegate { this.callback.CreateThread(this.appDomain, this.thread); });
			while (true)
			{
				string line;
				lock (this.sync)
				{
					while (this.output.Count == 0 && this.openStreams > 0)
						Monitor.Wait(this.sync);
					if (this.output.Count == 0) break;
					line = this.output.Dequeue();
				}
				Raise(delegate { this.callback.LogMessage(this.appDomain, this.thread, 0, string.Empty, line); });
			}
			this.process.WaitForExit();
			Raise(delegate { this.callback.ExitThread(this.appDomain, this.thread); });
			this.callback.ExitProcess(this);
		}

		/// <summary>
		/// Raises one event and waits until the receiver lets the process go on.
		/// </summary>
		private void Raise(ThreadStart raise)
		{
			lock (this.sync)
			{
				this.continued = false;
			}
			raise();
			lock (this.sync)
			{
				while (!this.continued || this.stopped)
					Monitor.Wait(this.sync);
			}
		}

		public uint GetID()
		{
			return (uint)this.process.Id;
		}

		/// <summary>
		/// Holds the reporting of events until <see cref="Continue"/>.
		/// </summary>
		public void Stop(uint timeout)
		{
			lock (this.sync)
			{
				this.stopped = true;
			}
		}

		public void Continue(bool isOutOfBand)
		{
			lock (this.sync)
			{
				this.stopped = false;
				this.continued = true;
				Monitor.PulseAll(this.sync);
			}
		}

		public bool IsRunning()
		{
			lock (this.sync)
			{
				return !this.stopped && !this.process.HasExited;
			}
		}

		public void Terminate(uint exitCode)
		{
			if (!this.process.HasExited)
				this.process.Kill();
			Continue(false);
		}
	}
}
