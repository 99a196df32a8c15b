/*
 * Read-only collection base for data objects that belong to a parent, exposed through
 * IChangeReportingCollection. Each mutating member throws the NotSupportedException built by
 * BuildReadOnlyException. Lookups read the InnerList of ReadOnlyCollectionBase, which subclasses
 * fill directly. The Inserted and Removed events discard their handlers, so subscribers are never
 * notified.
 */
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode.ReflectedData
{
    using System;
    using System.ComponentModel;
    using System.Collections;
    using System.Drawing.Design;
    using System.Globalization;
    using MELMEREN.Localization;

    [TypeConverter(typeof(MetaDataConverter))]
    [Editor(typeof(NullUITypeEditor), typeof(UITypeEditor))]
    public abstract class DataObjectCollection<T> : ReadOnlyCollectionBase, IChangeReportingCollection
        where T : DataObject
    {
        protected readonly T parent;

        public DataObjectCollection(T parent)
        {
            this.parent = parent;
        }

        public override string ToString()
        {
            // For example, a collection holding three items gives {Count=3}.
            return "{Count=" + this.Count + "}";
        }


        #region Collection Members

        [Browsable(false)]
        public new int Count
        {
            get
            {
                return base.Count;
            }
        }
		
        [Browsable(false)]
        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public int Add(IChangeNotifier value)
        {
            throw this.BuildReadOnlyException();
        }
		
        public void Insert(int index, IChangeNotifier value)
        {
            throw this.BuildReadOnlyException();
        }

        public void Remove(IChangeNotifier value)
        {
            throw this.BuildReadOnlyException();
        }

        public void RemoveAt(int index)
        {
            throw this.BuildReadOnlyException();
        }

        public bool Contains(IChangeNotifier value)
        {
            return InnerList.Contains(value);
        }

        public void Clear()
        {
            throw this.BuildReadOnlyException();
        }

        public int IndexOf(IChangeNotifier value)
        {
            return InnerList.IndexOf(value);
        }

        /// <summary>
        /// Casts the stored item; an index outside 0 to Count-1 throws from the ArrayList indexer,
        /// and an item that is not an IChangeNotifier throws InvalidCastException.
        /// </summary>
        public IChangeNotifier GetAt(int index)
        {
            return (IChangeNotifier)InnerList[index];
        }

        public event CollectionChangeHandler Inserted
        {
            // Handlers are dropped, so adding one has no effect and no event is ever raised.
            add
            {
            }
            remove
            {
            }
        }

        public event CollectionChangeHandler Removed
        {
            add
            {
            }
            remove
            {
            }
        }
		
        #endregion

		
        /// <summary>
        /// The exception is returned rather than thrown, so callers write throw
        /// BuildReadOnlyException(); the message names the concrete collection type.
        /// </summary>
        protected Exception BuildReadOnlyException()
        {
            return new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Collection {0} cannot be altered.", this.GetType().FullName));
        }
    }

    /// <summary>
    /// Non-generic form with the element type fixed to DataObject.
    /// </summary>
    public abstract class DataObjectCollection : DataObjectCollection<DataObject>
    { 
        public DataObjectCollection(DataObject parent)
            : base(parent)
        {
        }
    }
}
