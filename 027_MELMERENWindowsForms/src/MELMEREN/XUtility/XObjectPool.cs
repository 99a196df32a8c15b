using System;
using System.Collections.Generic;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Loaded objects kept by the key they were loaded from, such as textures by their file, so a
	/// second request reuses the first object. Values are found back by reference. Callers that
	/// look up and then add hold <see cref="SyncRoot"/> across both.
	/// </summary>
	public class XObjectPool<K, V>
	{
		private readonly Dictionary<K, V> objects = new Dictionary<K, V>();
		private readonly object syncRoot = new object();

		/// <summary>
		/// The lock every operation of the pool takes.
		/// </summary>
		public object SyncRoot
		{
			get { return this.syncRoot; }
		}

		/// <summary>
		/// The object pooled under <paramref name="key"/>, or the default (null) when there is
		/// none. Setting replaces the object.
		/// </summary>
		public V this[K key]
		{
			get { return GetObject(key); }
			set { AddObject(key, value); }
		}

		/// <summary>
		/// The object pooled under <paramref name="key"/>, or the default (null) when there is none.
		/// </summary>
		public V GetObject(K key)
		{
			lock (this.syncRoot)
			{
				V value;
				this.objects.TryGetValue(key, out value);
				return value;
			}
		}

		/// <summary>
		/// Pools <paramref name="value"/> under <paramref name="key"/>, replacing the object pooled
		/// there before.
		/// </summary>
		public void AddObject(K key, V value)
		{
			lock (this.syncRoot)
			{
				this.objects[key] = value;
			}
		}

		/// <summary>
		/// A key <paramref name="value"/> is pooled under, or the default (null) when it is not in
		/// the pool.
		/// </summary>
		public K GetKey(V value)
		{
			lock (this.syncRoot)
			{
				foreach (KeyValuePair<K, V> entry in this.objects)
				{
					if (object.ReferenceEquals(entry.Value, value))
					{
						return entry.Key;
					}
				}
				return default(K);
			}
		}

		public void Remove(K key)
		{
			lock (this.syncRoot)
			{
				this.objects.Remove(key);
			}
		}

		/// <summary>
		/// Removes <paramref name="value"/> under every key it is pooled under.
		/// </summary>
		public void RemoveValue(V value)
		{
			lock (this.syncRoot)
			{
				List<K> keys = new List<K>();
				foreach (KeyValuePair<K, V> entry in this.objects)
				{
					if (object.ReferenceEquals(entry.Value, value))
					{
						keys.Add(entry.Key);
					}
				}
				foreach (K key in keys)
				{
					this.objects.Remove(key);
				}
			}
		}

		/// <summary>
		/// Empties the pool; the objects themselves are not disposed.
		/// </summary>
		public void Clear()
		{
			lock (this.syncRoot)
			{
				this.objects.Clear();
			}
		}
	}
}
