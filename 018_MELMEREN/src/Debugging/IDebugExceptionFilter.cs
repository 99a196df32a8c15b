using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	/// <summary>
	/// Decides whether a first-chance exception stops the debuggee.
	/// </summary>
	public interface IDebugExceptionFilter
	{
		/// <summary>
		/// Returns <see langword="true"/> when the debuggee is to stop on an exception of
		/// <paramref name="exceptionType"/>.
		/// </summary>
		bool OnExceptionRaised(Debugger debugger, DebugThread thread, ITypeLiteral exceptionType);
	}
}
