using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN
{
	/// <summary>
	///  Represents a strongly-typed, dynamically sized list of objects that is optimized for high execution speed. Unlike .NET
	///  <see cref="T:System.Collections.ArrayList"/> and <see cref="T:System.Collections.Generic.List{T}"/>,
	///  this implementation does not attempt to provide thread-safety, offers no support for iterator invalidation detection and performs no
	///	 boundary checks in all cases.
	/// </summary>
	/// <typeparam name="T">
	///  The element type.
	/// </typeparam>
	/// <seealso cref="T:System.Collections.ArrayList"/>
	/// <seealso cref="T:System.Collections.Generic.List{T}"/> 
	internal sealed partial class FastArray<T> : IList<T>
	{
		/// <summary>
		///  The factor by which the array size will be multiplied when expading.
		/// </summary>
		/// <seealso cref="M:ExpandArray"/>
		private const float expandFactor = 2.0F;

		/// <summary>
		///  The physical array of elements.
		/// </summary>
		private T[] data;
		/// <summary>
		///  The number of elements in this array.
		/// </summary>
		private int count;

		void ICollection<T>.Clear()
		{
			// The interface Clear always resets the used slots to default, so references held by
			// the array are released.
			Clear(false);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return new FastArrayEnumerator<T>(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new FastArrayEnumerator<T>(this);
		}

		/// <summary>
		///  Initializes a new instance of FastArray with a default capacity. 
		/// </summary>
		public FastArray() : this(16)
		{
		}

		/// <summary>
		///  Initializes a new instance of FastArray with the specified initial capacity.
		/// </summary>
		/// <param name="capacity">
		///  The initial capacity. Must be non-zero.
		/// </param>
		public FastArray(int capacity)
		{
			if (capacity < 1)
				throw new ArgumentOutOfRangeException("capacity", capacity, string.Empty);
			data = new T[capacity];
			count = 0;
		}

		/// <summary>
		///  Expands the capacity of this array.
		/// </summary>
		/// <seealso cref="P:Capacity"/>
		private void ExpandArray()
		{
			// Growth doubles the length, but never from below 2. Lengths 0 and 1 both become 4,
			// and 16 becomes 32.
			int sz = (data == null) ? 2 : Math.Max(data.Length, 2);
			Capacity = (int)(sz * expandFactor);
		}

		public void AddRange(params T[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			// Growth repeats until more than count + value.Length slots exist, so one slot stays
			// free after the copy. With count 10, capacity 16 and 6 values, 16 >= 16 triggers
			// growth to 32.
			while (count + value.Length >= data.Length)
				ExpandArray();
			Array.Copy(value, 0, data, count, value.Length);
			count += value.Length;
		}

		public T this[int index]
		{
			get
			{
				return data[index];
			}
			set
			{
				// Writes are limited to the used range 0..count-1. The setter never grows the
				// array.
				if (index < 0)
					throw new ArgumentOutOfRangeException("index", index, string.Empty);
				if (index >= count)
					throw new ArgumentOutOfRangeException("index", index, string.Empty);
				data[index] = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		///  Clones this array, creating a new FastArray which contains the same elements.
		/// </summary>
		/// <returns>
		///  The new instance of FastArray, with the same count and a similar capacity.
		/// </returns>
		public FastArray<T> Clone()
		{
			// MemberwiseClone copies count, then the element array is cloned so the two instances
			// do not share storage. The elements themselves are copied by reference.
			FastArray<T> clone = (FastArray<T>)MemberwiseClone();
			clone.data = (T[])data.Clone();
			return clone;
		}

		/// <summary>
		///  Inserts a value into this array on the specified index. All indices
		///  greater than or equal to the index of the inserted value will be increased
		///  by one.
		/// </summary>
		/// <param name="index">
		///  The index where to place the value.
		/// </param>
		/// <param name="value">
		///  The value to be inserted.
		/// </param>
		public void Insert(int index, T value)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			if (index > count)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			
			// Inserting at count is an append and follows Add's growth rule.
			if (index == count)
			{
				Add(value);
				return;
			}

			// Growth happens once count + 1 reaches capacity, leaving a free slot after the shift.
			if (count + 1 >= data.Length)
				ExpandArray();

			// Elements index..count-1 move up by one. Array.Copy handles the overlapping source
			// and destination.
			Array.Copy(data, index, data, index + 1, count - index);
			data[index] = value;
			count++;
		}

		/// <summary>
		///  Removes the first occurrence of the specified value from this array.
		/// </summary>
		/// <param name="value">
		///  The value to be removed.
		/// </param>
		/// <returns>
		/// <code>true</code>, if the value was found, otherwise <code>false</code> is returned.
		/// </returns>
		public bool Remove(T value)
		{
			int index = IndexOf(value);
			if (index >= 0)
			{
				RemoveAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		///  Copies the elements of this array into a new T array.
		/// </summary>
		/// <returns>
		///  The new array, containing the same elements in the same order.
		/// </returns>
		public T[] ToArray()
		{
			var clone = new T[count];
			Array.Copy(data, 0, clone, 0, count);
			return clone;
		}

		public void CopyTo(T[] array, int index)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			if (array == null)
				throw new ArgumentNullException("array");
			// Each element goes through Array.SetValue. A destination that is too short or of the
			// wrong type throws partway, after earlier elements were already written.
			for (int i = 0; i < count; i++)
				array.SetValue(data[i], index + i);
		}

		/// <summary>
		///  Adds an value to this array on the first free position.
		/// </summary>
		/// <param name="value">
		///  The value to be appended.
		/// </param>
		public void Add(T value)
		{
			// Add grows only when every slot is used, while Insert and AddRange grow earlier to
			// keep one slot free.
			if (count == data.Length)
				ExpandArray();

			count++;
			data[count - 1] = value;
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		///  Removes the element at the specified index from this array.
		///  All indices greater than the specified index will be decreased by
		///  one.
		/// </summary>
		/// <param name="index">
		///  The index from where to remove the element.
		/// </param>
		public void RemoveAt(int index)
		{
			if (index < 0)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			if (index > count)
				throw new ArgumentOutOfRangeException("index", index, string.Empty);
			// Removing the last element sets its slot to default so the reference is released.
			// Otherwise the following elements are shifted down by one.
			if (count - index - 1 != 0)
				Array.Copy(data, index + 1, data, index, count - index - 1);
			else
				data[index] = default(T);
			count--;
		}


		/// <summary>
		///  Removes all elements from this array. All elements higher
		///  than or equal to the current count are considered free.
		/// </summary>
		/// <param name="fastClear">
		///  <code>true</code>, if the stored elements should not be
		///  reset to their default value.
		/// </param>
		public void Clear(bool fastClear)
		{
			// With fastClear the old elements stay in their slots and remain referenced until
			// overwritten.
			if (!fastClear)
				Array.Clear(data, 0, count);
			count = 0;
		}

		/// <summary>
		///  Gets or sets the capacity of this array (the combined size
		///  of element and free space).
		/// </summary>
		public int Capacity
		{
			get
			{
				return data.Length;
			}
			set
			{
				if (data.Length != value)
				{
					if (value < 0)
						throw new ArgumentOutOfRangeException("value", value, string.Empty);
					var newData = new T[value];
					// When shrinking, only the first value elements are copied.
					if (count != 0)
						Array.Copy(data, 0, newData, 0, Math.Min(value, count));
					data = newData;
				}
			}
		}

		/// <summary>
		///  Gets the number of elements contained in this array.
		/// </summary>
		public int Count
		{
			get
			{
				return count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		/// <summary>
		///  Enumerator type for FastArray.
		/// </summary>
		/// <typeparam name="T2">
		///  The enumerated type.
		/// </typeparam>
		private class FastArrayEnumerator<T2> : IEnumerator<T2>
		{
			/// <summary>
			///  The FastArray instance to be enumerated.
			/// </summary>
			private FastArray<T2> array;
			/// <summary>
			///  The current element index.
			/// </summary>
			private int index;

			public void Dispose()
			{
				array = null;
			}

			/// <summary>
			///  Creates a new instance of FastarrayEnumerator to enumerate
			///  the specified FastArray instance.
			/// </summary>
			/// <param name="array">
			///  The FastArray instance to be enumerated.
			/// </param>
			public FastArrayEnumerator(FastArray<T2> array)
			{
				this.array = array;
				index = -1;
			}

			public void Reset()
			{
				index = -1;
			}

			public T2 Current
			{
				get
				{
					return array[index];
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return array[index];
				}
			}

			public bool MoveNext()
			{
				// count is read on every step, so elements added during enumeration are visited
				// and changes are not detected.
				return ++index < array.count;
			}
		}
	}
}
