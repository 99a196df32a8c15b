using System;
using System.Collections;
using System.Reflection;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A list of delegates that does not keep their targets alive: each delegate is held as a weak
	/// reference to its target plus its method. Delegates whose target has been collected are
	/// dropped the next time the list is invoked; static methods are held for good.
	/// </summary>
	public class WeakDelegateList
	{
		/// <summary>
		/// One delegate of the list, without a strong reference to its target.
		/// </summary>
		private sealed class Entry
		{
			public readonly WeakReference Target;
			public readonly MethodInfo Method;

			public Entry(Delegate d)
			{
				this.Target = d.Target == null ? null : new WeakReference(d.Target);
				this.Method = d.Method;
			}

			public bool Matches(Delegate d)
			{
				return this.Method == d.Method && (this.Target == null ? d.Target == null : this.Target.Target == d.Target);
			}
		}

		private readonly ArrayList entries = new ArrayList();

		/// <summary>
		/// Adds every delegate of the invocation list of d.
		/// </summary>
		public void Add(Delegate d)
		{
			if (d == null)
				throw new ArgumentNullException("d");

			lock (entries)
			{
				foreach (Delegate single in d.GetInvocationList())
				{
					entries.Add(new Entry(single));
				}
			}
		}

		/// <summary>
		/// Removes the last added occurrence of each delegate of the invocation list of d; a
		/// delegate that is not in the list is ignored.
		/// </summary>
		public void Remove(Delegate d)
		{
			if (d == null)
				throw new ArgumentNullException("d");

			lock (entries)
			{
				foreach (Delegate single in d.GetInvocationList())
				{
					for (int i = entries.Count - 1; i >= 0; i--)
					{
						if (((Entry)entries[i]).Matches(single))
						{
							entries.RemoveAt(i);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Calls the live delegates in the order they were added, with args as their
		/// parameters, and drops the ones whose target is gone. The list is copied first, so a
		/// delegate may add or remove delegates while it runs.
		/// </summary>
		public void Invoke(object[] args)
		{
			ArrayList live = new ArrayList();
			ArrayList targets = new ArrayList();
			lock (entries)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					Entry entry = (Entry)entries[i];
					object target = entry.Target == null ? null : entry.Target.Target;
					if (entry.Target != null && target == null)
					{
						entries.RemoveAt(i--);
						continue;
					}
					live.Add(entry);
					targets.Add(target);
				}
			}
			for (int i = 0; i < live.Count; i++)
			{
				try
				{
					((Entry)live[i]).Method.Invoke(targets[i], args);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			}
		}
	}
}
