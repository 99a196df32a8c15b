// Stands in for an application domain under the CLR debugging services (ICorDebugAppDomain of
// mscordbi): the one domain of a stand-in debuggee.
using System;
using System.Text;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// The default domain of a debuggee; running and stopping go to its process.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebugAppDomain : ICorDebugAppDomain
	{
		private readonly CorDebugProcess process;
		private readonly string name;

		internal CorDebugAppDomain(CorDebugProcess process, string name)
		{
			this.process = process;
			this.name = name;
		}

		public ICorDebugProcess GetProcess()
		{
			return this.process;
		}

		public void GetName(uint cchName, out uint pcchName, StringBuilder szName)
		{
			CorDebugModule.CopyName(this.name, cchName, out pcchName, szName);
		}

		public void Stop(uint timeout)
		{
			this.process.Stop(timeout);
		}

		public void Continue(bool isOutOfBand)
		{
			this.process.Continue(isOutOfBand);
		}

		public bool IsRunning()
		{
			return this.process.IsRunning();
		}

		public void Terminate(uint exitCode)
		{
			this.process.Terminate(exitCode);
		}
	}
}
