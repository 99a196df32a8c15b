/*
 * Growable list backed by a plain array. data holds the elements in its first count slots, and the
 * rest of the array is spare capacity. Add, Insert and AddRange grow it through ExpandArray, which
 * sets Capacity, while RemoveAt shifts later elements down. The list is not synchronized, and its
 * enumerator reads the list's current count on each step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN
{
    internal sealed partial class FastArray<T> : IList<T>, ICollection<T>, IEnumerable<T>, IEnumerable
    {
        private const float expandFactor = 2f;

        private T[] data;

        private int count;

        /// <summary>
        /// The interface Clear is the full clear, which also wipes the used slots.
        /// </summary>
        void System.Collections.Generic.ICollection<T>.Clear()
        {
            this.Clear(false);
            return;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new FastArray<T>.FastArrayEnumerator<T>(this);
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new FastArray<T>.FastArrayEnumerator<T>(this);
        }

        public FastArray() : this(16)
        {
            return;
        }

        /// <summary>
        /// A capacity below 1 throws; otherwise the list starts empty with that many slots.
        /// </summary>
        public FastArray(int capacity)
        {
            if (capacity < 1)
            {
                throw new ArgumentOutOfRangeException("capacity", capacity, string.Empty);
            }
            this.data = new T[capacity];
            this.count = 0;
            return;
        }

        /// <summary>
        /// Doubles the array length, treating any length below 2 as 2: 16 becomes 32 and 1 becomes
        /// 4.
        /// </summary>
        private void ExpandArray()
        {
            int length;
            length = (this.data == null ? 2 : Math.Max(this.data.Length, 2));
            this.Capacity = (int)(length * 2f);
            return;
        }

        /// <summary>
        /// Grows until count plus the new items is strictly below the capacity, so one slot stays
        /// free after the copy. For example, with count 14, capacity 16 and 2 items, 16 &gt;= 16
        /// grows the array to 32; the items then go to slots 14 and 15 and count becomes 16.
        /// </summary>
        public void AddRange(params T[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            while (this.count + (int)value.Length >= (int)this.data.Length)
            {
                this.ExpandArray();
            }
            Array.Copy(value, 0, this.data, this.count, (int)value.Length);
            this.count += (int)value.Length;
            return;
        }

        /// <summary>
        /// The setter accepts only indexes 0 to count - 1, so it replaces elements but never
        /// appends.
        /// </summary>
        public T this[int index]
        {
            get
            {
                T t;
                t = this.data[index];
                return t;
            }
            set
            {
                if (index < 0)
                {
                    throw new ArgumentOutOfRangeException("index", index, string.Empty);
                }
                if (index >= this.count)
                {
                    throw new ArgumentOutOfRangeException("index", index, string.Empty);
                }
                this.data[index] = value;
                return;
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
        /// MemberwiseClone copies count, and the array is cloned so the two lists can change
        /// independently; the elements themselves are shared, because Array.Clone is shallow.
        /// </summary>
        public FastArray<T> Clone()
        {
            FastArray<T> fastArray;
            fastArray = (FastArray<T>)base.MemberwiseClone();
            fastArray.data = (T[])this.data.Clone();
            return fastArray;
        }

        /// <summary>
        /// An index equal to count appends through Add. Otherwise the array grows when count + 1
        /// reaches its length, and the tail from index moves up one slot; inserting at 1 in [a,b,c]
        /// moves b and c to slots 2 and 3.
        /// </summary>
        public void Insert(int index, T value)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            if (index > this.count)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            if (index == this.count)
            {
                this.Add(value);
                return;
            }
            if (this.count + 1 >= (int)this.data.Length)
            {
                this.ExpandArray();
            }
            Array.Copy(this.data, index, this.data, index + 1, this.count - index);
            this.data[index] = value;
            this.count++;
            return;
        }

        /// <summary>
        /// Returns false when IndexOf gives a negative position; otherwise removes the element
        /// there and returns true.
        /// </summary>
        public bool Remove(T value)
        {
            int num;
            bool flag;
            num = this.IndexOf(value);
            if (num < 0)
            {
                flag = false;
                return flag;
            }
            else
            {
                this.RemoveAt(num);
                flag = true;
            }
            return flag;
        }

        public T[] ToArray()
        {
            T[] tArray;
            tArray = new T[this.count];
            Array.Copy(this.data, 0, tArray, 0, this.count);
            return tArray;
        }

        /// <summary>
        /// Checks index before array. Each element goes through Array.SetValue, so a target that is
        /// too short throws partway through, after the earlier elements have been copied.
        /// </summary>
        public void CopyTo(T[] array, int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            for (int i = 0; i < this.count; i++)
            {
                array.SetValue(this.data[i], index + i);
            }
            return;
        }

        /// <summary>
        /// Grows only when every slot is used, then writes at the old count.
        /// </summary>
        public void Add(T value)
        {
            if (this.count == (int)this.data.Length)
            {
                this.ExpandArray();
            }
            this.count++;
            this.data[this.count - 1] = value;
            return;
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Elements after index move down one slot. When the removed element is the last one, its
        /// slot is reset to default instead, because there is nothing to shift.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
            if (index >= this.count)
            {
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            }
			int num = this.count - index - 1;
            if (num != 0)
            {
                Array.Copy(this.data, index + 1, this.data, index, this.count - index - 1);
            }
            else
            {
                this.data[index] = default(T);
            }
            this.count--;
            return;
        }

        /// <summary>
        /// With fastClear true only count is reset, and the old elements stay in the array; with
        /// false the used slots are cleared first.
        /// </summary>
        public void Clear(bool fastClear)
        {
            if (!fastClear)
            {
                Array.Clear(this.data, 0, this.count);
            }
            this.count = 0;
            return;
        }

        public int Capacity
        {
            get
            {
                int length;
                length = (int)this.data.Length;
                return length;
            }
            // Setting the current length does nothing, and negative values throw. Otherwise a new
            // array receives the first min(value, count) elements: with count 5 and value 32, five
            // are copied.
            set
            {
                if ((int)this.data.Length != value)
                {
                    if (value < 0)
                    {
                        throw new ArgumentOutOfRangeException("value", value, string.Empty);
                    }
                    T[] tArray;
                    tArray = new T[value];
                    if (this.count != 0)
                    {
                        Array.Copy(this.data, 0, tArray, 0, Math.Min(value, this.count));
                    }
                    this.data = tArray;
                }
                return;
            }
        }

        public int Count
        {
            get
            {
                int num;
                num = this.count;
                return num;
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
        /// Nested generic enumerator, created with T2 equal to T; index starts at -1, before the
        /// first element.
        /// </summary>
        private class FastArrayEnumerator<T2> : IEnumerator<T2>, IDisposable, IEnumerator
        {
            private FastArray<T2> array;

            private int index;

            /// <summary>
            /// After Dispose the list reference is gone, so further calls to MoveNext or Current
            /// fail.
            /// </summary>
            public void Dispose()
            {
                this.array = null;
                return;
            }

            public FastArrayEnumerator(FastArray<T2> array)
            {
                this.array = array;
                this.index = -1;
                return;
            }

            public void Reset()
            {
                this.index = -1;
                return;
            }

            public T2 Current
            {
                get
                {
                    return this.array[this.index];
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.array[this.index];
                }
            }

            /// <summary>
            /// Advances first, then tests the new index against the list's count at that moment;
            /// with count 3 it returns true for indexes 0, 1 and 2 and false at 3.
            /// </summary>
            public bool MoveNext()
            {
                bool num;
                int num1 = this.index + 1;
                int num2 = num1;
                this.index = num1;
                num = num2 < this.array.count;
                return num;
            }
        }
    }
}
