/*
 * Exception filter that answers false for every exception, whatever debugger, thread or exception
 * type is passed.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.Debugging
{
	public sealed class DebugEFNever : IDebugExceptionFilter
	{
		#region IDebugExceptionFilter implementation
		
		public bool OnExceptionRaised(Debugger debugger, DebugThread thread, ITypeLiteral exceptionType)
		{
			return false;
		}
		
		#endregion
	}
}
