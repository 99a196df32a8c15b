/*
 * Break-instruction filter whose answer is true for every call, whatever debugger or thread is
 * passed.
 */
namespace MELMEREN.Debugging
{
	public sealed class DebugBIFAlways : IDebugBreakInstructionFilter
	{
		#region IDebugBreakInstructionFilter implementation
		
		public bool OnBreakInstructionRaised(Debugger debugger, DebugThread thread)
		{
			return true;
		}
		
		#endregion
	}
}
