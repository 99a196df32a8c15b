using System;
using System.Collections;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// The debuggee's threads, in the order the debugger reports them.
	/// </summary>
	public class ThreadCollection : CollectionBase, IThreadCollection
	{
		public IThread this[int index]
		{
			get { return (IThread)List[index]; }
		}

		public int Add(IThread value)
		{
			return List.Add(value);
		}

		public bool Contains(IThread value)
		{
			return List.Contains(value);
		}

		public int IndexOf(IThread value)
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
