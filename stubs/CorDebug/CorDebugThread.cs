// Stands in for a managed thread under the CLR debugging services (ICorDebugThread of mscordbi):
// the debuggee's main thread, whose stack the stand-in cannot see.
using System;
using System.Runtime.InteropServices;

namespace MELMEREN.CorDebugApi
{
	/// <summary>
	/// The main thread of a debuggee. It has no chains (an empty stack) and cannot evaluate code.
	/// </summary>
	[CLSCompliant(false)]
	public sealed class CorDebugThread : ICorDebugThread
	{
		private const int E_NOTIMPL = unchecked((int)0x80004001);

		private readonly CorDebugProcess process;
		private readonly uint id;
		private CorDebugThreadState debugState = CorDebugThreadState.THREAD_RUN;

		internal CorDebugThread(CorDebugProcess process, uint id)
		{
			this.process = process;
			this.id = id;
		}

		public uint GetID()
		{
			return this.id;
		}

		public IntPtr GetHandle()
		{
			return IntPtr.Zero;
		}

		public CorDebugThreadState GetDebugState()
		{
			return this.debugState;
		}

		public void SetDebugState(CorDebugThreadState state)
		{
			this.debugState = state;
		}

		public CorDebugUserState GetUserState()
		{
			return CorDebugUserState.USER_NONE;
		}

		public ICorDebugChain GetActiveChain()
		{
			return null;
		}

		public ICorDebugEval CreateEval()
		{
			throw new COMException("The stand-in debugging services do not evaluate code.", E_NOTIMPL);
		}

		public ICorDebugStepper CreateStepper()
		{
			throw new COMException("The stand-in debugging services do not step.", E_NOTIMPL);
		}

		public ICorDebugValue GetObject()
		{
			throw new COMException("The stand-in debugging services do not read values.", E_NOTIMPL);
		}
	}
}
