/*
 * Maps COM objects to managed wrappers like MapTable, but holds each wrapper through a
 * WeakReference so that a wrapper no other code references can be collected. The nested WeakTable
 * does the storage, and the outer class locks the same SyncRoot. A disposingItems flag makes Add,
 * Remove and Clear throw while DisposeItems walks the entries. Collected entries keep their key
 * but are reported as absent or skipped.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.Debugging
{
	internal sealed class WeakMapTable<TItem, TCom> : DisposableObject
		where TItem : class, IDisposable, IComWrapper<TCom>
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

		/// <summary>Weak table: maps object keys to weak references with weak values.</summary>
		internal class WeakTable<TKey, TValue>
			where TKey : class
			where TValue : class
		{
			/// <summary>
			/// Keys are held strongly and only values are weak, so a collected entry stays in the
			/// dictionary until it is removed, cleared or refilled by Add.
			/// </summary>
			private readonly Dictionary<TKey, WeakReference> table =
				new Dictionary<TKey, WeakReference>();

			public object SyncRoot { get { return this; } }

			public void Add(TKey key, TValue value)
			{
				if (key == null) throw new ArgumentNullException("key");

				lock (SyncRoot)
				{
					WeakReference cref;
					// A key whose target was collected is reused by retargeting its WeakReference;
					// Add throws only when the existing target is still alive.
					if (!table.TryGetValue(key, out cref))
						table.Add(key, new WeakReference(value));
					else if (cref.Target == null)
						cref.Target = value;
					else
						throw new ArgumentException("key is already in table", "key");
				}
			}

			public void Remove(TKey key)
			{
				if (key == null) throw new ArgumentNullException("key");
				
				lock (SyncRoot)
				{
					table.Remove(key);
				}
			}

			public bool Contains(TKey key)
			{
				if (key == null) throw new ArgumentNullException("key");
				
				lock (SyncRoot)
				{
					WeakReference cref;
					// True only when the key exists and its value has not been collected.
					return (table.TryGetValue(key, out cref) &&
						cref.Target != null);
				}
			}

			public TValue this[TKey key]
			{
				get
				{
					if (key == null) throw new ArgumentNullException("key");

					lock (SyncRoot)
					{
						WeakReference cref;
						// A missing key and a collected target both yield null.
						return !table.TryGetValue(key, out cref) ?
							default(TValue) :
							(TValue)cref.Target;
					}
				}
				set
				{
					if (key == null) throw new ArgumentNullException("key");

					lock (SyncRoot)
					{
						WeakReference cref;
						// Unlike Add, the setter overwrites a live value without throwing.
						if (!table.TryGetValue(key, out cref))
							table.Add(key, new WeakReference(value));
						else
							cref.Target = value;
					}
				}
			}

			public void Clear()
			{
				lock (SyncRoot)
				{
					table.Clear();
				}
			}

			/// <summary>
			/// This is an iterator, so nothing runs until MoveNext, and the loop takes no lock
			/// itself. Each target is read once into current, so a collection between the check and
			/// the cast cannot yield null.
			/// </summary>
			public IEnumerator<TValue> GetEnumerator()
			{
				IEnumerator<KeyValuePair<TKey, WeakReference>> en =
					table.GetEnumerator();
				while (en.MoveNext())
				{
					WeakReference cref = en.Current.Value;
					object current = cref.Target;
					if (current != null)
						yield return (TValue)current;
				}
			}
		}

		private WeakTable<TCom, TItem> table = new WeakTable<TCom, TItem>();

		public object SyncRoot { get { return table.SyncRoot; } }

		public void Add(TItem elem)
		{
			lock (SyncRoot)
			{
				if (disposingItems)
					throw new InvalidOperationException("Cannot insert element while disposing items.");

				table.Add(elem.ComObject, elem);
			}
		}

		public void Remove(TItem elem)
		{
			lock (SyncRoot)
			{
				if (disposingItems)
					throw new InvalidOperationException("Cannot remove element while disposing items.");

				table.Remove(elem.ComObject);
			}
		}

		public void Remove(TCom key)
		{
			lock (SyncRoot)
			{
				if (disposingItems)
					throw new InvalidOperationException("Cannot remove element while disposing items.");

				table.Remove(key);
			}
		}

		public TItem this[TCom key]
		{
			get 
			{
				lock (SyncRoot)
				{
					// The indexer and Contains do not check disposingItems, so lookups still work
					// during DisposeItems.
					return table[key];
				}
			}
		}

		public bool Contains(TCom key)
		{
			lock (SyncRoot)
			{
				return table.Contains(key);
			}
		}

		public IEnumerator<TItem> GetEnumerator()
		{
			lock (SyncRoot)
			{
				return table.GetEnumerator();
			}
		}

		public void Clear()
		{
			lock (SyncRoot)
			{
				if (disposingItems)
					throw new InvalidOperationException("Cannot clear collection while disposing items.");

				table.Clear();
			}
		}

		#endregion

		#region Dispose of items

		/// <summary>While disposing items, this flag is set to <c>true</c>,
		/// in order to prevent from inserting or removing items from
		/// the table. Instead, an exception is thrown.</summary>
		/// <remarks>Accessing this field should be done with the <see cref="SyncRoot"/>
		/// locked.</remarks>
		private bool disposingItems;

		public void DisposeItems()
		{
			lock (SyncRoot)
			{
				// Skips a re-entrant call from a wrapper's Dispose on the same thread, since
				// Monitor lets that thread re-enter the lock while the flag is still set.
				if (!disposingItems)
				{
					try
					{
						disposingItems = true;

						IEnumerator<TItem> en = GetEnumerator();
						while (en.MoveNext())
							en.Current.Dispose();
					}
					finally
					{
						// Reset in finally so that a Dispose that throws does not leave the table
						// refusing every later Add, Remove or Clear.
						disposingItems = false;
					}
				}
			}
		}

		#endregion
	}
}
