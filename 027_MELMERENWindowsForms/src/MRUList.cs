/*
 * Keeps a most-recently-used list of rooted file paths, with the newest at index 0 and at most
 * MaxCount entries. Add moves a path that is already listed to the front, or inserts a new path
 * there and drops the oldest entry when the cap is passed. Setting MaxCount, Remove and Clear can
 * also shrink the list. Every call that really changes the contents raises ItemsChanged. Load and
 * Save move the whole list to and from a XUserSettings key as a string collection, and Load
 * replays the stored strings so their order is kept.
 */
namespace MELMEREN.Windows.Forms
{
    #region using

    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.IO;

    using MELMEREN.XUtility;

    #endregion

    public class MRUList : IEnumerable
    {
        /// <summary>
        /// Cap used for a new list until MaxCount is set.
        /// </summary>
        public static readonly int DefaultMaxCount = 10;

        #region Instance Data

        /// <summary>
        /// Backing store with index 0 as the most recent entry. IndexOf on a StringCollection
        /// matches strings exactly and with case, so two spellings of the same path that differ
        /// only in case are kept as separate entries.
        /// </summary>
        private readonly StringCollection items = new StringCollection();

        /// <summary>
        /// Delegate fields behind the custom event accessors below.
        /// </summary>
        private EventHandler maxCountChanged;

        private EventHandler itemsChanged;

        private int maxCount = DefaultMaxCount;

        #endregion

        public MRUList()
        {
        }

        public MRUList(StringCollection items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Walks from last to first because each Add puts its path at the front, so the list
            // ends in the given order. For example, {"a","b","a"} becomes [a,b]: a duplicate keeps
            // the position of its first occurrence. With more paths than the cap, the trailing
            // ones are pushed off and the first MaxCount remain.
            for (int i = items.Count; --i >= 0;)
            {
                this.Add(items[i]);
            }
        }

        public MRUList(params string[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Same back-to-front replay as the StringCollection constructor.
            for (int i = items.Length; --i >= 0;)
            {
                this.Add(items[i]);
            }
        }

        #region Properties

        public int MaxCount
        {
            get
            {
                return this.maxCount;
            }
            set
            {
                // Zero is accepted. With a cap of zero, Add inserts a path and removes it again
                // straight away, so the list stays empty but ItemsChanged still fires.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }

                if (value != this.maxCount)
                {
                    this.maxCount = value;
                    if (this.items.Count > this.maxCount)
                    {
                        // Drops the oldest entries from the tail. For example, 8 entries and a new
                        // cap of 5 calls RemoveAt(5) three times. ItemsChanged fires only if
                        // something was removed, and always before MaxCountChanged.
                        while (this.items.Count > this.maxCount)
                        {
                            this.items.RemoveAt(this.maxCount);
                        }
                        this.FireItemsChanged();
                    }
                    this.FireMaxCountChanged();
                }
            }
        }

        public int Count
        {
            get
            {
                return this.items.Count;
            }
        }

        /// <summary>
        /// Read-only view. An index outside 0..Count-1 throws from the underlying collection.
        /// </summary>
        public string this[int index]
        {
            get
            {
                return this.items[index];
            }
        }

        #endregion

        #region Events

        public event EventHandler MaxCountChanged
        {
            add
            {
                // The lock guards only adding and removing the delegate. Firing reads the field
                // once into a local.
                lock (this)
                {
                    this.maxCountChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.maxCountChanged -= value;
                }
            }
        }

        public event EventHandler ItemsChanged
        {
            add
            {
                lock (this)
                {
                    this.itemsChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.itemsChanged -= value;
                }
            }
        }

        #endregion

        #region Public Methods

        public void Add(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            // Relative paths are rejected here and in Contains and Remove, so every stored entry
            // is rooted.
            if (!Path.IsPathRooted(fileName))
            {
                throw new ArgumentException(
                    "The file name is required to be path rooted.",
                    "fileName");
            }

            int index = this.items.IndexOf(fileName);
            // Index 0 means the path is already the most recent one, so nothing changes and no
            // event is raised. Example with an existing path: [a,b,c] plus c gives remove at 2,
            // then insert at 0, giving [c,a,b].
            if (index != 0)
            {
                if (index >= 0)
                {
                    this.items.RemoveAt(index);
                }
                this.items.Insert(0, fileName);
                // One removal is enough. Moving an existing entry does not change the count, and a
                // new entry exceeds the cap by at most one.
                if (this.items.Count > this.maxCount)
                {
                    this.items.RemoveAt(this.maxCount);
                }
                this.FireItemsChanged();
            }
        }

        public bool Contains(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (!Path.IsPathRooted(fileName))
            {
                throw new ArgumentException(
                    "The file name is required to be path rooted.",
                    "fileName");
            }

            // Exact, case-sensitive match against the stored strings, with the same argument rules
            // as Add.
            return this.items.IndexOf(fileName) >= 0;
        }

        public void Remove(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (!Path.IsPathRooted(fileName))
            {
                throw new ArgumentException(
                    "The file name is required to be path rooted.",
                    "fileName");
            }

            int index = this.items.IndexOf(fileName);
            if (index >= 0)
            {
                this.items.RemoveAt(index);
                this.FireItemsChanged();
            }
        }

        public void Clear()
        {
            // An empty list raises no ItemsChanged.
            if (this.items.Count > 0)
            {
                this.items.Clear();
                this.FireItemsChanged();
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Returns the underlying collection's enumerator directly, so changing the list while
            // enumerating makes the enumerator throw.
            return ((IEnumerable)this.items).GetEnumerator();
        }

        public void Load(XUserSettings.Key key, string valueName)
        {
            if (object.ReferenceEquals(key, null))
            {
                throw new ArgumentNullException("key");
            }
            if (valueName == null)
            {
                throw new ArgumentNullException("valueName");
            }

            // A missing value yields null and leaves the list empty after the Clear below. Clear
            // and each Add raise their own ItemsChanged.
            StringCollection strings =
                key.GetStringCollectionValue(valueName, null);
            this.Clear();
            if (strings != null)
            {
                // Saved data has the newest entry first, so replaying from last to first restores
                // the same order. A stored entry that is null or not rooted makes Add throw
                // partway through the load.
                for (int i = strings.Count; --i >= 0;)
                {
                    this.Add(strings[i]);
                }
            }
        }

        public void Save(XUserSettings.Key key, string valueName)
        {
            if (object.ReferenceEquals(key, null))
            {
                throw new ArgumentNullException("key");
            }
            if (valueName == null)
            {
                throw new ArgumentNullException("valueName");
            }

            // Hands the live backing collection to the key.
            key.SetStringCollectionValue(valueName, this.items);
        }

        #endregion

        #region Private Methods

        private void FireMaxCountChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = this.maxCountChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void FireItemsChanged()
        {
            EventHandler handler = this.itemsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
