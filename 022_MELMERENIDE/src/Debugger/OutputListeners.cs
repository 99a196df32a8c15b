using System;
using System.Collections;

namespace MELMEREN.IDE.Debugger
{
	/// <summary>
	/// The listeners the debugger's log output is written to. The logging thread enumerates the
	/// list while the UI thread may add or remove a panel, so enumeration goes over a copy taken
	/// under SyncRoot.
	/// </summary>
	public class OutputListeners : CollectionBase
	{
		public int Add(IOutputListener listener)
		{
			if (listener == null) throw new ArgumentNullException("listener");
			lock (SyncRoot)
			{
				if (InnerList.Contains(listener)) return InnerList.IndexOf(listener);
				return InnerList.Add(listener);
			}
		}

		public void Remove(IOutputListener listener)
		{
			lock (SyncRoot)
			{
				InnerList.Remove(listener);
			}
		}

		public bool Contains(IOutputListener listener)
		{
			lock (SyncRoot)
			{
				return InnerList.Contains(listener);
			}
		}

		public object SyncRoot
		{
			get { return ((ICollection)InnerList).SyncRoot; }
		}

		public new IEnumerator GetEnumerator()
		{
			lock (SyncRoot)
			{
				return ((ArrayList)InnerList.Clone()).GetEnumerator();
			}
		}
	}
}
