using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN{
  /// <summary>This is the inner array type of <see cref="FastArray&lt;T&gt;"/>.</summary>
  /// <typeparam name="T">The type of the elements in this array</typeparam>
  internal sealed partial class FastArray<T> : IList<T>{

    /// <summary>
    /// Enumerates against the live count with no change check. Modifications during enumeration are
    /// seen rather than reported. Reading Current before MoveNext reads index -1 and throws.
    /// </summary>
    private class FastArrayEnumerator<T2> : IEnumerator<T2>{
      private FastArray<T2> array;
      private int index;

      #region IDisposable Members
      public void Dispose() {
        array = null;
      }
      #endregion

      #region IEnumerator Members
      public FastArrayEnumerator(FastArray<T2> array) {
        this.array = array;
        index = -1;
      }
      
      public void Reset() {
        index = -1;
      }

      public T2 Current {
        get { return array[index]; }
      }

      object IEnumerator.Current {
        get { return array[index]; }
      }

      public bool MoveNext() {
        return ++index < array.count;
      }

      #endregion
    }

    const float expandFactor = 2.0f;
    T[] data;
    int count;

    #region ICollection<T> Members

    /// <summary>
    /// The interface Clear always does a full clear, so the released references can be collected.
    /// </summary>
    void ICollection<T>.Clear() {
      Clear(false);
    }

    #endregion
    
    #region IEnumerable<T> Members

    public IEnumerator<T> GetEnumerator() {
      return new FastArrayEnumerator<T>(this);
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator() {
      return new FastArrayEnumerator<T>(this);
    }

    #endregion

    /// <summary>Creates a FastArray with 16 elements</summary>
    public FastArray() : this(16) {
    }

    /// <summary>Creates a FastArray with a specific capacity</summary>
    /// <param name="capacity">The count of elements</param>
    public FastArray(int capacity) {
      // Capacity must be at least 1. The default constructor uses 16.
      if (capacity < 1) {
        throw new ArgumentOutOfRangeException("capacity", capacity, string.Empty);
      }
      data = new T[capacity];
      count = 0;
    }

    /// <summary>
    /// The new capacity is max(length, 2) * 2, for example 16 to 32 and 1 to 4. Assigning Capacity
    /// copies the existing elements.
    /// </summary>
    void ExpandArray() {
      int newSize = data == null ? (int)expandFactor : System.Math.Max(data.Length, (int)expandFactor);
      Capacity = (int)(newSize * expandFactor);
    }

    /// <summary>Adds a range of array elements to the end of this array</summary>
    /// <param name="value">An array of elements to add</param>
    public void AddRange(params T[] value) {   
      if (value == null) {
        throw new ArgumentNullException("value");
      }
      // Grows until at least one slot stays free past the added range. With count 10 and length
      // 16, adding 6 gives 16 >= 16, so the capacity becomes 32.
      while (count + value.Length >= data.Length) {
        ExpandArray();
      }
      
      Array.Copy(value, 0, data, count, value.Length);
      count += value.Length;
    }

    /// <summary>Gets/sets a specific array element</summary>
    /// <value>The value of the array at the specific index.</value>
    public T this[int index] {
      get {
        return data[index];
      }
      set {
        if (index < 0) {
          throw new ArgumentOutOfRangeException("index", index, string.Empty);
        }
        if (index >= count) {
          throw new ArgumentOutOfRangeException("index", index, string.Empty);
        }
        data[index] = value;
      }
    }

    /// <summary>A value indicating whether this array is readonly.</summary>
    /// <value>Always false.</value>
    public bool IsReadOnly {
      get {
        return false;
      }
    }

    /// <summary>Makes a copy of this array</summary>
    /// <returns>A FastArray with the same data and count.</returns>
    public FastArray<T> Clone() {
      // MemberwiseClone copies count, and data is cloned so the two arrays do not share storage.
      // The elements themselves are copied shallowly.
      FastArray<T> clone = (FastArray<T>)this.MemberwiseClone();
      clone.data = (T[])this.data.Clone();
      return clone;
    }

    /// <summary>Inserts an array element at a specific index</summary>
    /// <param name="index">The index of the array.</param>
    /// <param name="value">The new array element.</param>
    public void Insert(int index, T value) {
      if (index < 0) {
        throw new ArgumentOutOfRangeException("index", index, string.Empty);
      }
      if (index > count) {
        throw new ArgumentOutOfRangeException("index", index, string.Empty);
      }
      // Inserting at count is an append.
      if (index == count) {
        this.Add(value);
      } else {
        // Ensures a free slot exists before the tail is shifted right by one.
        if (count + 1 >= data.Length) {
          this.ExpandArray();
        }
        Array.Copy(data, index, data, index + 1, count - index);
        data[index] = value;
        count++;
      }
    }

    /// <summary>Removes the first occurence of a specific object.</summary>
    /// <param name="value">The object to remove</param>
    /// <value>True, if the object could be removed, otherwise false</value>
    public bool Remove(T value) {
      int indexOf = IndexOf(value);
      if (indexOf >= 0) {
        RemoveAt(indexOf);
        return true;
      }
      return false;
    }

    /// <summary>Copies the value of this array to a new array</summary>
    /// <returns>A new array with the same values.</returns>
    public T[] ToArray() {
      T[] newArray = new T[count];
      Array.Copy(data, 0, newArray, 0, count);
      return newArray;
    }

    /// <summary>Copies the values of this array to another array</summary>
    /// <param name="array">The target array</param>
    /// <param name="index">Index of the first target element</param>
    public void CopyTo(T[] array, int index) {
      if (index < 0) {
        throw new ArgumentOutOfRangeException("index", index, string.Empty);
      }
      if (array == null) {
        throw new ArgumentNullException("array");
      }
      // The target must have room for count elements starting at index. Otherwise SetValue throws.
      for (int i = 0; i < this.count; i++) {
        array.SetValue(data[i], index + i);
      }
    }

    /// <summary>Adds an element to the end of this array.</summary>
    /// <param name="value">The element to add</param>
    public void Add(T value) {
      // Grows only when full, so count never exceeds data.Length.
      if (count == data.Length) {
        ExpandArray();
      }
      count++;
      data[count - 1] = value;
    }

    /// <summary>Returns a value indicating whether this array has a fixed size (always false)</summary>
    public bool IsFixedSize {
      get {
        return false;
      }
    }

    /// <summary>Removes a specific element of this array.</summary>
    /// <param name="index">The index of the element</param>
    public void RemoveAt(int index) {
      if (index < 0) {
        throw new ArgumentOutOfRangeException("index", index, string.Empty);
      }
      if (index > count) {
        throw new ArgumentOutOfRangeException("index", index, string.Empty);
      }
      
      // Shifts the tail left over the removed slot. When removing the last element, its slot is
      // cleared so the reference can be collected.
      if(this.count - index - 1 != 0) {
        Array.Copy(data, index + 1, data, index, count - index - 1);
      } else {
        data[index] = default(T);
      }        
      count--;
    }

    /// <summary>Removes all elements from this array clearing the memory for GC if fastClear is false.</summary>
    public void Clear(bool fastClear) {
      // With fastClear true, the old references stay in their slots until overwritten and cannot
      // be collected before then.
      if (fastClear == false) {
        Array.Clear(data, 0, count);
      }
      count = 0;
    }

    /// <summary>Gets/Sets the size of the array</summary>
    /// <value>The size of the inner array</value>
    public int Capacity {
      get {
        return data.Length;
      }
      // Assigning the current length does nothing. Otherwise a new array is allocated and the
      // first min(value, count) elements are copied into it.
      set {
        if (data.Length != value) {
          if (value < 0) {
            throw new ArgumentOutOfRangeException("value", value, string.Empty);
          }
          T[] newData = new T[value];
          if (count != 0) {
            Array.Copy(data, 0, newData, 0, System.Math.Min(value, count));
          }
          data = newData;
        }
      }
    }

    /// <summary>Gets the number of elements that are stored in this array.</summary>    
    public int Count {
      get {
        return count;
      }
    }

    /// <summary>Returns a value indicating whether this array is synchronized (to be used for thread-safety)</summary>
    /// <value>Always false</value>
    public bool IsSynchronized {
      get {
        return false;
      }
    }

    /// <summary>Gets an synchronization object that can be used to synchronize access.</summary>
    public object SyncRoot {
      // The array itself serves as the lock object; nothing here takes the lock.
      get {
        return this;
      }
    }


  }
}
