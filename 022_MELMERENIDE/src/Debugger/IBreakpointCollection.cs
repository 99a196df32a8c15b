/*
 * Declares a change-reporting breakpoint collection whose indexer is get-only, so entries change
 * only through Add, Insert and Remove.
 */
using System.Collections;

using MELMEREN.SourceCode;

namespace MELMEREN.IDE.Debugger
{
	public interface IBreakpointCollection : IChangeReportingCollection, ICollection
	{
		int Add(IBreakpoint breakpoint);
		void Remove(IBreakpoint breakpoint);
		void Insert(int index, IBreakpoint breakpoint);
		IBreakpoint this[int index]
		{
			get;
		}
	}
}
