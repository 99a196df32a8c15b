using System;
using System.Collections;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// The frames of one thread, innermost first.
	/// </summary>
	public class StackFrameCollection : CollectionBase, IStackFrameCollection
	{
		public IStackFrame this[int index]
		{
			get { return (IStackFrame)List[index]; }
		}

		public int Add(IStackFrame value)
		{
			return List.Add(value);
		}

		public bool Contains(IStackFrame value)
		{
			return List.Contains(value);
		}

		public int IndexOf(IStackFrame value)
		{
			return List.IndexOf(value);
		}

		/// <summary>
		/// The object to lock while enumerating a list the debugger thread may change.
		/// </summary>
		public object SyncRoot
		{
			get { return ((ICollection)this).SyncRoot; }
		}
	}
}
