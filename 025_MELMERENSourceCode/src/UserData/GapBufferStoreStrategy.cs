using System;
using System.Collections;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	public class GapBufferStoreStrategy: IList, ICloneable
	{
		#region Gap buffer constants

		/// <summary>
		/// Minimum size of the gap buffer, might be changed automaticaly, depending on load. (It's because insering/removing at non-gap-buffer blocks copy many data)
		/// </summary>
		const int _minGapBuffer = 1;

		/// <summary>
		/// Default size of the gap buffer.
		/// </summary>
		const int _midGapBuffer = 36;

		/// <summary>
		/// Maximum size of the gap buffer, might be changed automaticaly, depending on load. (It's because insering/removing at non-gap-buffer blocks copy many data)
		/// </summary>
		const int _maxGapBuffer = 256;

		/// <summary>
		/// Default number of elements that the store can contain.
		/// </summary>
		const int _defaultCapacity = 36;

		/// <summary>
		/// The beginning position of the gap.
		/// </summary>
		int _gabBeginOffset = 0;
		/// <summary>
		/// The ending position of the gap.
		/// </summary>
		int _gabEndOffset = 0;
		/// <summary>
		/// Current size of the gap..
		/// </summary>
		public int GabLength { get { return _gabEndOffset - _gabBeginOffset;  } }
		#endregion
		#region Item store
		
		/// <summary>
		/// Dynamic array used internaly to keep objects.
		/// </summary>
		object[] _array;

		/// <summary>
		/// Number of elements in the array, used internaly to keep objects.
		/// </summary>
		int _count;
		#endregion

		/// <summary>
		/// This field is used to keep track of the number of
		/// times the list has been modified, which is used
		/// to check whether an enumerator has been invalidated.
		/// </summary>
		[NonSerialized]
		int _version;
		
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the GapBufferStoreStrategy class that is
		/// empty and has the specified initial capacity.
		/// </summary>
		/// <param name="count">The number of elements that the 
		/// GapBufferStoreStrategy can initially store.</param>
		public GapBufferStoreStrategy(int count)
		{
			// Here count is the initial capacity, not the number of elements. The gap starts empty
			// at offset 0.
			_array = new object[count];
		}

		/// <summary>
		/// Initializes a new instance of the GapBufferStoreStrategy class that is
		/// empty and has the default initial capacity.
		/// </summary>
		public GapBufferStoreStrategy()
		{
			// GabLength is 0 at this point, so the capacity is 36.
			_array = new object[_defaultCapacity + GabLength];
		}
		#endregion

		#region Common Properties

		protected virtual object[] InnerArray
		{
			get { return _array; }
		}

		/// <summary>
		/// Gets or sets the number of elements that the GapBufferStoreStrategy can contain.
		/// </summary>
		public virtual int Capacity
		{
			get { return _array.Length; }
			set
			{
				if (value == _array.Length)
					return;

				// Setting zero resets the capacity to the default of 36 rather than emptying the
				// array.
				if (value == 0)
				{
					_array = new object[_defaultCapacity];
					return;
				}
				
				object[] newArray = new object[value];
				
				// This copies the elements plus the gap. A value below that total makes Array.Copy
				// throw ArgumentException.
				Array.Copy(_array, newArray, _count + GabLength);
				
				_array = newArray;
			}
		}

		/// <summary>
		/// Gets the number of elements contained in the System.Collections.ICollection.
		/// </summary>
		public virtual int Count
		{
			get { return _count;  }
		}
		/// <summary>
		/// Gets a value indicating whether the store has a fixed size.
		/// </summary>
		public virtual bool IsFixedSize
		{
			get { return false; } // The gap buffer store's size is dynamic.
		}

		/// <summary>
		/// Gets a value indicating whether the store is read-only.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get { return false; } // The gap buffer store's elements do not have
								  // to be read-only.
		}

		/// <summary>
		/// Gets a value indicating whether access to the store is synchronized (thread-safe).
		/// </summary>
		public virtual bool IsSynchronized
		{
			get { return false; } // Gap buffer store does not provide synchronization.
		}

		/// <summary>
		/// Gets or sets the element at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element that gets or
		/// sets the element.</param>
		/// <returns>The element at the specified index.</returns>
		public virtual object this[int index]
		{
			// A logical index past the gap start skips the gap. For example, with the gap at 3..5,
			// index 4 maps to slot 6.
			get { return _array[GetGabIndex(index)];  }
			set
			{
				_version++;
				_array[GetGabIndex(index)] = value;
			}
		}
		#endregion
		
		#region Methods to manipulate with gap
		
		/// <summary>
		/// The copy direction keeps overlapping ranges intact: a left shift copies forward, a right
		/// shift copies backward. Vacated slots are nulled.
		/// </summary>
		private void MoveArray(int start, int length, int delta)
		{
			if (delta == 0)
				return;

			if (delta < 0)
			{
				for (int i = 0; i < length; i++)
				{
					_array[start + i + delta] = _array[i + start];
					_array[i + start] = null;
				}
				return;
			}
			for (int i = length - 1; i >= 0; --i)
			{
				_array[start + i + delta] = _array[i + start];
				_array[i + start] = null;
			}
		}

		/// <summary>
		/// Moves gap to the specified possition.
		/// </summary>
		/// <param name="index">The index to which gap is moved.</param>
		private void PlaceGab(int index)
		{
			
			// No move is needed when the gap already starts at index and its size lies strictly
			// between the bounds.
			if (index == _gabBeginOffset && GabLength > _minGapBuffer && GabLength < _maxGapBuffer)
				return;
			int newGabBeginOffset = index;
			
			// Change the gap size depending on if the gap will be used or not
			if (GabLength > _minGapBuffer && GabLength < _maxGapBuffer)
				newGabBeginOffset += GabLength;
			else
				newGabBeginOffset += _midGapBuffer;

			int oldGapLength = GabLength;
			int delta = newGabBeginOffset - index;
			
			// The old gap length cancels out, so this equals _count + delta.
			int minimalCapacity = _count + oldGapLength + delta - oldGapLength;
			if (minimalCapacity > Capacity)
				Capacity = minimalCapacity;
			
			if (index < _gabBeginOffset)
			{
				MoveArray(_gabEndOffset, _count + oldGapLength - _gabEndOffset, delta - oldGapLength);
				MoveArray(index, _gabBeginOffset - index, delta);
			}
			else
			{
				MoveArray(_gabEndOffset, index - _gabBeginOffset, -oldGapLength);
				int newGabEndOffset = _gabEndOffset + index - _gabBeginOffset;
				MoveArray(newGabEndOffset, _count + oldGapLength - newGabEndOffset, newGabBeginOffset - newGabEndOffset);
			}
			_gabBeginOffset = index;
			_gabEndOffset = newGabBeginOffset;
		}

		/// <summary>
		/// Gets corrent store index, for given index as gap is also indexed.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private int GetGabIndex(int index)
		{
			// Indexes before the gap map directly, and later ones are shifted by the gap length.
			if (index < _gabBeginOffset)
				return index;
			
			return index + GabLength;
		}
		#endregion
		#region Explicit interface members

		object IList.this[int index]
		{
			get { return this[index]; }
			set
			{
				this[index] = value;
			}
		}
		#endregion
		#region Common interface implementations

		public virtual object SyncRoot
		{
			get { return this; }
		}

		public virtual int Add(object value)
		{
			if (_count + GabLength == _array.Length)
				EnsureCapacity(_count + 1);
			_version++;
			if (_count == _gabBeginOffset)
			{
				_gabBeginOffset = 0;
				_gabEndOffset = 0;
			}
			_array[_count + GabLength] = value;
			return _count++;
		}

		int IList.Add(object value)
		{
			return Add(value);
		}

		public virtual void Clear()
		{
			if (_count == 0)
				return;

			_version++;
			Array.Clear(_array, 0, _count);
			_gabBeginOffset = 0;
			_gabEndOffset = 0;
			_count = 0;
		}

		/// <summary>
		/// Creates a shallow copy of the GapBufferStoreStrategy.
		/// </summary>
		/// <returns>A shallow copy of the GapBufferStoreStrategy.</returns>
		public virtual object Clone()
		{
			// This is a shallow copy, so the elements are the same references. The capacity is
			// trimmed to the count plus the gap.
			GapBufferStoreStrategy clone = new GapBufferStoreStrategy(_count + GabLength);
			
			Array.Copy(_array, 0, clone._array, 0, _count + GabLength);

			clone._gabBeginOffset = _gabBeginOffset;
			clone._gabEndOffset = _gabEndOffset;
			clone._count = _count;
			clone._version = _version;
			return clone;
		}

		public bool Contains(object value)
		{
			return (IndexOf(value) >= 0);
		}

		bool IList.Contains(object value)
		{
			return Contains(value);
		}

		public virtual void CopyTo(object[] array)
		{
			CopyTo(array, 0);
		}

		public virtual void CopyTo(object[] array, int arrayIndex)
		{
			Array.Copy(_array, 0, array, arrayIndex, _gabBeginOffset);
			if (_count > _gabBeginOffset)
				Array.Copy(_array, _gabEndOffset, array, arrayIndex + _gabBeginOffset, _count - _gabBeginOffset);
		}

		void ICollection.CopyTo(Array array, int arrayIndex)
		{
			CopyTo((object[])array, arrayIndex);
		}

		[Serializable]
		private sealed class Enumerator: IEnumerator
		{
			private readonly GapBufferStoreStrategy _collection;
			private readonly int            _version;
			private int              _index;
			
			internal Enumerator(GapBufferStoreStrategy collection)
			{
				_collection = collection;
				_version = collection._version;
				_index = -1;
			}

			public object Current
			{
				get
				{
					// Any change to the store since the enumerator was created throws
					// InvalidOperationException.
					_collection.CheckEnumVersion(_version);
					return _collection[_index];
				}
			}

			object IEnumerator.Current
			{
				get
				{
					return Current;
				}
			}

			public bool MoveNext()
			{
				_collection.CheckEnumVersion(_version);
				return ++_index < _collection.Count;
			}

			public void Reset()
			{
				_collection.CheckEnumVersion(_version);
				_index = -1;
			}
		}
		
		/// <summary>
		/// Get an System.Collections.IEnumerator for this GapBufferStoreStrategy.
		/// </summary>
		/// <returns>An System.Collections.IEnumerator for this 
		/// GapBufferStoreStrategy.</returns>
		public virtual IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		
		public virtual int IndexOf(object value)
		{
			// The raw array is scanned with the gap skipped. Matching uses reference equality
			// (==), not Equals.
			for (int i = 0; i < _array.Length; ++i)
			{
				if (i == _gabBeginOffset && GabLength > 0)
				{
					i += GabLength - 1;
					continue;
				}
				if (_array[i] == value)
				{
					// A raw slot after the gap maps back by subtracting the gap length. For
					// example, with a gap of 3 at 2, slot 6 gives index 3.
					if (i < _gabBeginOffset)
						return i;
					return i - GabLength;
				}
			}
			return -1;
		}

		int IList.IndexOf(object value)
		{
			return IndexOf(value);
		}

		/// <summary>
		/// Inserts an element into the store at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be
		/// inserted.</param>
		/// <param name="value">The object to insert into the store.</param>
		public virtual void Insert(int index, object value)
		{
			if (_count == _array.Length)
				EnsureCapacity(_count + 1);
			_version++;
			PlaceGab(index);
			_gabBeginOffset++;
			_array[index] = value;
			_count++;
		}

		void IList.Insert(int index, object value)
		{
			Insert(index, value);
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the store.
		/// </summary>
		/// <param name="value">The object to remove from the store.</param>
		public virtual void Remove(object value)
		{
			int index = IndexOf(value);
			if (index >= 0)
			{
				RemoveAt(index);
			}
		}

		void IList.Remove(object value)
		{
			Remove(value);
		}

		/// <summary>
		/// Removes the store item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		public virtual void RemoveAt(int index)
		{
			_version++;
			
			if (_gabBeginOffset == index + 1)
			{
				_count--;
				_array[--_gabBeginOffset] = null;
				PlaceGab(_gabBeginOffset);

				return;
			}
			PlaceGab(index);
			_array[_gabEndOffset++] = null;
			_count--;
		}

		private void CheckEnumVersion(int value)
		{
			if (_version != value)
			{
				throw new InvalidOperationException("Collection have been changed.");
			}
		}
		
		/// <summary>
		/// Copies the GapBufferStoreStrategy store to a new array.
		/// </summary>
		/// <returns>A new array containing the elements copied from the GapBufferStoreStrategy.</returns>
		public virtual object[] ToArray()
		{
			// The gap is left out by copying the parts before and after it separately.
			object[] returnArray = new object[_count];

			Array.Copy(_array, 0, returnArray, 0, _gabBeginOffset);
			if (_count > _gabBeginOffset)
				Array.Copy(_array, _gabEndOffset, returnArray, _gabBeginOffset, _count - _gabBeginOffset);
			return returnArray;
		}

		private void EnsureCapacity(int minimum)
		{
			// An empty array grows to the default size. Any other array doubles, e.g. 36 becomes
			// 72.
			int newCapacity = _array.Length == 0 ? _defaultCapacity + GabLength : _array.Length * 2;
			if (newCapacity < minimum)
				newCapacity = minimum + GabLength;
			Capacity = newCapacity;
		}
        #endregion
    }
}
