using System;
using System.Runtime.InteropServices;
using System.Text;
using MELMEREN.MetadataApi;

namespace MELMEREN.CorDebugApi
{
	#region Based on cordebug.idl
	/// <summary>
	/// A chain of frames of a thread's stack.
	/// </summary>
	[CLSCompliant(false)]
	[Guid("CC8BCE6D-7B86-11d2-9C6D-00A0C9B0E7E9")]
	public interface ICorDebugChain
	{
		/// <summary>
		/// Gets why the chain was started.
		/// </summary>
		CorDebugChainReason GetReason();

		/// <summary>
		/// True when the chain holds managed frames.
		/// </summary>
		bool IsManaged();

		/// <summary>
		/// Gets the innermost frame of the chain.
		/// </summary>
		ICorDebugFrame GetActiveFrame();

		/// <summary>
		/// Gets the chain that called this one.
		/// </summary>
		ICorDebugChain GetCaller();
	}
	#endregion
}
