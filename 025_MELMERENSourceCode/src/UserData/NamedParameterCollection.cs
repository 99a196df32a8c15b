/*
 * A typed list of NamedParameter items owned by an AttributeParameterList. The interface members
 * cast their argument to NamedParameter and delegate to the public typed methods, which work on
 * List. OnValidate rejects any other object, null included.
 */
using System;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.UserData
{
    [Serializable]
    public class NamedParameterCollection : DataObject.DataObjectCollection, INamedParameterCollection
    {
        #region Constructors

        public NamedParameterCollection(AttributeParameterList owner)
            : base(owner)
        { }

        #endregion

        #region Typed Collection Members

        INamedParameter INamedParameterCollection.this[int index] { get { return (INamedParameter)GetAt(index); } }
        /// <summary>
        /// Casts the stored item, which succeeds for every index in range because OnValidate admits
        /// only NamedParameter.
        /// </summary>
        public NamedParameter this[int index] { get { return (NamedParameter)GetAt(index); } }

        /// <summary>
        /// Copies straight from List; the array needs room for Count items starting at index.
        /// </summary>
        void INamedParameterCollection.CopyTo(INamedParameter[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        /// <summary>
        /// The cast throws InvalidCastException for an INamedParameter that is not a
        /// NamedParameter. A null value passes the cast and is then rejected by the OnValidate
        /// check.
        /// </summary>
        int INamedParameterCollection.Add(INamedParameter value)
        {
            return this.Add((NamedParameter)value);
        }
        bool INamedParameterCollection.Contains(INamedParameter value)
        {
            return this.Contains((NamedParameter)value);
        }
        int INamedParameterCollection.IndexOf(INamedParameter value)
        {
            return this.IndexOf((NamedParameter)value);
        }
        void INamedParameterCollection.Insert(int index, INamedParameter value)
        {
            this.Insert(index, (NamedParameter)value);
        }
        void INamedParameterCollection.Remove(INamedParameter value)
        {
            this.Remove((NamedParameter)value);
        }

        public void CopyTo(NamedParameter[] array, int index)
        {
            this.List.CopyTo(array, index);
        }
        public int Add(NamedParameter value)
        {
            return this.List.Add(value);
        }
        public bool Contains(NamedParameter value)
        {
            return this.List.Contains(value);
        }
        public int IndexOf(NamedParameter value)
        {
            return this.List.IndexOf(value);
        }
        public void Insert(int index, NamedParameter value)
        {
            this.List.Insert(index, value);
        }
        public void Remove(NamedParameter value)
        {
            this.List.Remove(value);
        }

        /// <summary>
        /// A plain PositionalParameter fails this check, even though NamedParameter derives from
        /// it.
        /// </summary>
        protected override void OnValidate(object value)
        {
            if (!(value is NamedParameter))
            {
                throw new ArgumentOutOfRangeException("value", "NamedParameter expected.");
            }
            base.OnValidate(value);
        }

        #endregion
    }
}
