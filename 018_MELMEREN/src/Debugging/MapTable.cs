/*
 * Thread-safe dictionary from COM objects to the managed wrappers that expose them, keyed by each
 * wrapper's ComObject. Every member locks SyncRoot and throws ObjectDisposedException after
 * disposal. Disposing the table disposes every wrapper it still holds and then drops the
 * dictionary.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.Debugging
{
	/// <summary>Maps unmanaged COM objects to managed debugging
	/// objects, that will be reported to client code.</summary>
	internal sealed class MapTable<TItem, TCom> : DisposableObject
		where TItem : IDisposable, IComWrapper<TCom>
		where TCom : class
	{
		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				DisposeItems();
				
				table = null;
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Basic stuff

		private Dictionary<TCom, TItem> table =
			new Dictionary<TCom, TItem>();

		private readonly object _syncRoot = new object();

		public object SyncRoot { get { return _syncRoot; } }

		public void Add(TItem elem)
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				// Dictionary.Add throws ArgumentException if the same COM object is already
				// mapped.
				table.Add(elem.ComObject, elem);
			}
		}

		public void Remove(TItem elem)
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				// Removing a key that is not present does nothing.
				table.Remove(elem.ComObject);
			}
		}

		public void Remove(TCom key)
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				table.Remove(key);
			}
		}

		public TItem this[TCom key]
		{
			get
			{
				lock (SyncRoot)
				{
					if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

					TItem item;
					table.TryGetValue(key, out item);
					// don't throw exception here, otherwise we would
					// have to write try/catch clauses everywhere to
					// gain a bit of performance: just return null if
					// not found
					return item;
				}
			}
		}

		public bool Contains(TCom key)
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				return table.ContainsKey(key);
			}
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				// The lock covers only creating the enumerator, not the iteration the caller does
				// afterwards.
				return table.Values.GetEnumerator();
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);
				
				table.Clear();
			}
		}

		public void DisposeItems()
		{
			// GetEnumerator takes this lock again on the same thread, which Monitor allows.
			lock (SyncRoot)
			{
				if (IsDisposed) throw new ObjectDisposedException(GetType().FullName);

				// Wrappers are disposed but left in the dictionary; they are dropped only by Clear
				// or when the table itself is disposed.
				IEnumerator<TItem> en = GetEnumerator();
				while (en.MoveNext())
					en.Current.Dispose();
			}
		}

		#endregion
	}
}
