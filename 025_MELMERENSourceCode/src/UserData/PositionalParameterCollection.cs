/*
 * A typed list of PositionalParameter items, owned by any DataObject and used by
 * AttributeParameterList for its positional arguments. The interface members cast to
 * PositionalParameter and delegate to the typed methods over List. OnValidate keeps out everything
 * else.
 */
using System;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    public class PositionalParameterCollection : DataObject.DataObjectCollection, IPositionalParameterCollection
    {
        #region Constructors

        public PositionalParameterCollection(DataObject owner)
            : base(owner)
        { }

        #endregion

        #region Typed Collection Members (IPositionalParameterCollection)

        IPositionalParameter IPositionalParameterCollection.this[int index] { get { return (IPositionalParameter)GetAt(index); } }
        /// <summary>
        /// Casts the stored item, which succeeds for every index in range because OnValidate admits
        /// only PositionalParameter and its subclasses.
        /// </summary>
        public PositionalParameter this[int index] { get { return (PositionalParameter)GetAt(index); } }

        /// <summary>
        /// Copies straight from List; the array needs room for Count items starting at index.
        /// </summary>
        void IPositionalParameterCollection.CopyTo(IPositionalParameter[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        /// <summary>
        /// The cast throws InvalidCastException for any other IPositionalParameter implementation.
        /// Null passes the cast and is then rejected by the OnValidate check.
        /// </summary>
        int IPositionalParameterCollection.Add(IPositionalParameter value)
        {
            return this.Add((PositionalParameter)value);
        }
        bool IPositionalParameterCollection.Contains(IPositionalParameter value)
        {
            return this.Contains((PositionalParameter)value);
        }
        int IPositionalParameterCollection.IndexOf(IPositionalParameter value)
        {
            return this.IndexOf((PositionalParameter)value);
        }
        void IPositionalParameterCollection.Insert(int index, IPositionalParameter value)
        {
            this.Insert(index, (PositionalParameter)value);
        }
        void IPositionalParameterCollection.Remove(IPositionalParameter value)
        {
            this.Remove((PositionalParameter)value);
        }

        public void CopyTo(PositionalParameter[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        /// <summary>
        /// Returns the index at which the item was added.
        /// </summary>
        public int Add(PositionalParameter value)
        {
            return this.List.Add(value);
        }
        public bool Contains(PositionalParameter value)
        {
            return this.List.Contains(value);
        }
        public int IndexOf(PositionalParameter value)
        {
            return this.List.IndexOf(value);
        }
        public void Insert(int index, PositionalParameter value)
        {
            this.List.Insert(index, value);
        }
        public void Remove(PositionalParameter value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// The is-test also admits NamedParameter, because it derives from PositionalParameter, so
        /// a named parameter can be stored here. Null is rejected.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is PositionalParameter))
            {
                throw new ArgumentOutOfRangeException("value", "PositionalParameter expected.");
            }
            base.OnValidate(value);
        }

        #endregion
    }
}
