using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;


using MELMEREN;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using MELMEREN.Tools.XUtil;
using System.Runtime.CompilerServices;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
    public delegate void CollectionChangedEventHandler(object sender, CollectionChangeEventArgs e);
    /// <summary>
    /// Represents a data collection that stores <see cref="GlyphCollection"/> rows.
    /// </summary>
    public class RowCollection : IList<GlyphCollection>
    {
        public const int Height = 1;

        private BaltieEditorControl editor;
        FastArray<GlyphCollection> list;

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Marks the cached row indices from position 'from' onward as stale. The loop stops at the
        /// first row after 'from' already at -1, because every later row is assumed to be stale too.
        /// </summary>
        internal void InvalidateIndicies(int from)
        {
            if (from < 0)
                lastValidIndex = -1;
            else
                lastValidIndex = System.Math.Min(from - 1, lastValidIndex);

            // A negative 'from' clears the whole cache; otherwise lastValidIndex drops to at most
            // from - 1, so inserting at 3 keeps rows 0 to 2 valid.
            for (int i = Math.Max(0, from); i < list.Count; i++)
            {
                GlyphCollection item = list[i];

                if (item.rowId == -1 && i > from)
                    break;
                else
                    item.rowId = -1;
            }
        }
        int lastValidIndex = -1;
        /// <summary>
        /// Fills in the cached indices lazily, only as far as the requested row, or through the
        /// whole list when row is null.
        /// </summary>
        internal void UpdateIndicies(GlyphCollection row)
        {
            // A row at or below lastValidIndex already has a correct rowId, so it is left as it
            // is.
            if (row == null || (row != null && (row.rowId > lastValidIndex || row.rowId == -1)))
                for (int i = lastValidIndex + 1; i < list.Count; i++)
                {
                    GlyphCollection test = list[i];

                    test.rowId = i;
                    lastValidIndex = i;

                    if (row != null && test == row)
                        break;
                }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RowCollection"/> class.
        /// </summary>
        public RowCollection(BaltieEditorControl editor) : base()
        {
            list = new FastArray<GlyphCollection>();
            this.editor = editor;
        }
        #region GetAt
        /// <summary>
        /// Retrieves element using specified cordinates.
        /// </summary>
        /// <param name="row">The y coordinate.</param>
        /// <param name="col">The x coordinate.</param>
        /// <returns></returns>
        public Glyph GetAt(int row, int col)
        {
            // Row and column are both checked before indexing, so callers get
            // ArgumentOutOfRangeException rather than an error from the inner list.
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (col < 0)
                throw new ArgumentOutOfRangeException("col", col, string.Empty);
            if (col >= this[row].Count)
                throw new ArgumentOutOfRangeException("col", col, string.Empty);

            return this[row][col];
        }
        #endregion
        #region GetFirstGlyph
        /// <summary>
        /// Retrieves first glyph in collection.
        /// </summary>
        /// <returns>Returns null if no glyph is found.</returns>
        public Glyph GetFirstGlyph()
        {
            if (Count == 0)
                return null;
            return GetFirstOnRowOrNext(0);
        }
        #endregion
        #region GetLastGlyph
        /// <summary>
        /// Retrieves last glyph in collection.
        /// </summary>
        /// <returns>Returns null if no glyph is found.</returns>
        public Glyph GetLastGlyph()
        {
            if (Count == 0)
                return null;
            return GetLastOnRowOrBefore(Count - 1);
        }
        #endregion
        #region GetFirstOnRowOrNext
        /// <summary>
        /// Retrieves first glyph on row or next.
        /// </summary>
        /// <param name="row">The row from where to start.</param>
        /// <exception cref="ArgumentOutOfRangeException"> <paramref name="row"/> is not in range.</exception>
        /// <returns>Returns null if no glyph is found.</returns>
        public Glyph GetFirstOnRowOrNext(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            if (this[row].Count > 0)
                return this[row][0];

            // Skips empty rows by recursion, so the depth grows with the number of consecutive
            // empty rows.
            if (row + 1 < Count)
                return GetFirstOnRowOrNext(row + 1);

            return null;
        }
        #endregion
        #region GetLastOnRow
        /// <summary>
        /// Retrieves last glyph on row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <exception cref="ArgumentOutOfRangeException"> <paramref name="row"/> is not in range.</exception>
        /// <returns>Returns null if no glyph is found.</returns>
        public Glyph GetLastOnRow(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            if (this[row].Count > 0)
                return this[row][this[row].Count - 1];

            return null;
        }
        #endregion
        #region GetLastOnRowOrBefore
        public Glyph GetFirstOnRow(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            if (this[row].Count > 0)
                return this[row][0];

            return null;
        }
        public Glyph GetLastOnRowOrBefore(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            Glyph g = GetLastOnRow(row);

            if (g != null)
                return g;
            
            // Row 0 is the end of the backward search; every row up to this one was empty.
            if (row == 0)
                return null;
            return GetLastOnRowOrBefore(row - 1);
        }
        #endregion
        #region GetLastOnRowOrNext
        /// <summary>
        /// Retrieves last glyph on row or next.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <exception cref="ArgumentOutOfRangeException"> <paramref name="row"/> is not in range.</exception>
        /// <returns>Returns null if no glyph is found.</returns>
        public Glyph GetLastOnRowOrNext(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            Glyph g = GetLastOnRow(row);

            if (g != null)
                return g;
            
            if (row +1 >= Count)
                return null;
            return GetLastOnRowOrNext(row + 1);
        }
        #endregion
        public Glyph GetFirstOnRowOrBefore(int row)
        {
            if (row < 0)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);
            if (row >= Count)
                throw new ArgumentOutOfRangeException("row", row, string.Empty);

            Glyph g = GetFirstOnRow(row);

            if (g != null)
                return g;
            
            if (row == 0)
                return null;
            return GetFirstOnRowOrBefore(row - 1);
        }
 

        #region IList Le membres


        /// <summary>
        /// Gets a value indicating whether the <see cref="IList{PositionedGlyphCollection}"/> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns> true if the <see cref="IList"/> is read-only; otherwise, false.
        ///   </returns>
        public bool IsReadOnly
        {
            get
            {
                return this.list.IsReadOnly;
            }
        }

        /// <summary>
        /// Copies the handler chains so that they can be moved to another RowCollection through
        /// AddClonedEvents.
        /// </summary>
        internal CollectionChangedEventHandler CloneInserted()
        {
            if (Inserted == null)
                return null;
            else
                return (CollectionChangedEventHandler)Inserted.Clone();
        }

        internal CollectionChangedEventHandler CloneRemoved()
        {
            if (Removed == null)
                return null;
            else
                return (CollectionChangedEventHandler)Removed.Clone();
        }

        internal void DisposeEvents()
        {
            Inserted = null;
            Removed = null;
        }

        internal void AddClonedEvents(CollectionChangedEventHandler inserted, CollectionChangedEventHandler removed)
        {
            if (inserted != null)
                this.Inserted += inserted;
            if (removed != null)
                this.Removed += removed;

            // Raised with a null argument when handlers are attached.
            if (Inserted != null)
                Inserted(this, null);
        }

        /// <summary>
        /// Occurs when <see cref="Insert"/> or <see cref="Add"/> is called.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event CollectionChangedEventHandler Inserted;
        /// <summary>
        /// Occurs when <see cref="Clear"/> or <see cref="Remove"/> is called.
        /// </summary>
        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event CollectionChangedEventHandler Removed;

        void System.Collections.Generic.ICollection<GlyphCollection>.Add(GlyphCollection item)
        {
            Add(item);
        }

        /// <summary>
        /// Gets the <see cref="GlyphCollection"/> at the specified index.
        /// </summary>
        /// <value></value>
        public GlyphCollection this[int index]
        {
            get
            {
                return list[index];
            }
            // Rows cannot be replaced in place; they have to go through Insert and Remove so that
            // regions and links stay consistent.
            set
            {
                throw new NotSupportedException();
            }
        }
        private void ValidateNewItem(GlyphCollection value)
        {
            // Membership means value.Rows already points here, so the same row cannot be added
            // twice.
            if (Contains(value))
            {
                throw new ArgumentOutOfRangeException("value", value, string.Empty);
            }
        }

        /// <summary>
        /// Removes an item at <see cref="IList{PositionedGlyphCollection}"/> at the specified index.
        /// </summary>
        /// <param name="index">Index of the item to remove.</param>
        /// <exception cref="ArgumentOutOfRangeException">Index is not within the range of this <see cref="IList{PositionedGlyphCollection}"/>.</exception>
        public void RemoveAt(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException("index", index, string.Empty);
            // A negative index is rejected explicitly; one at or past Count fails in the inner
            // list's indexer.
            GlyphCollection value = this[index];

            // Region fix-ups and editor invalidation happen while the row is still in the list,
            // because they need its index and its neighbours.
            OnRemoving(value, index);
            OnRemoving(value);
            list.RemoveAt(index);
            // Cached indices from the removed position onward are now off by one, so they are
            // invalidated.
            InvalidateIndicies(index);
            OnRemoved(value);
        }


        /// <summary>
        /// Inserts an item to the <see cref="IList{PositionedGlyphCollection}"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="value">The object to insert into the <see cref="IList{PositionedGlyphCollection}"/>.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="value"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">CodeCollection is disposed and cannot be accessed.</exception>
        public void Insert(int index, GlyphCollection value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckIsDisposed();
            ValidateNewItem(value);
            // A new row takes its region from the row above it, moved down one row. A row that
            // becomes the first of a following region is made that region's start row.
            if (list.Count > 0)
                if (index > 0)
                {
                    RowRegion reg = this[index - 1].RowRegion;
                    if (reg != null)
                        value.InternalSetRowRegion(reg.RegionOnNextRow);

                    RowRegion reg2 = value.RowRegion;
                    if (reg2 != null)
                        if (reg != reg2)
                            if (reg != null && reg.RegionOnNextRow == reg2)
                                reg2.StartRow = value;
                }
                else
                {
                    // At index 0 there is no row above, so the region is derived from the current
                    // first row's parent region.
                    if (value.RowRegion == null)
                        if (this[0].RowRegion != null)
                            if (this[0].RowRegion.ParentRegion != null)
                                value.InternalSetRowRegion(this[0].RowRegion.ParentRegion.RegionOnNextRow);

                    if (value.RowRegion != null)
                        value.RowRegion.StartRow = value;
                }

            list.Insert(index, value);
            // Every row at or after the insertion point shifts down by one, so its cached index
            // has to be invalidated.
            InvalidateIndicies(index);
            OnAdded(value);
        }
        private void OnRemoving(GlyphCollection value, int index)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckIsDisposed();

            // If the removed row starts its region, the start passes to the next row when that row
            // belongs to the same region; otherwise the region has no start row.
            if (value.RowRegion != null)
                if (value.RowRegion.StartRow == value)
                    if (index + 1 < Count)
                    {
                        GlyphCollection next = this[index + 1];
                        if (next.RowRegion == value.RowRegion)
                            value.RowRegion.SetStartRow(next);
                        else
                            value.RowRegion.SetStartRow(null);
                    }
                    else
                        value.RowRegion.SetStartRow(null);
        }
        protected void OnRemoving(GlyphCollection value)
        {
            if (editor != null)
                editor.InvalidateLinesFromRow(value);
        }
        /// <summary>
        /// Removes the specified value.
        /// </summary>
        /// <param name="value">Value to remove.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="value"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"> <paramref name="value"/> is not in this collection.</exception>
        /// <exception cref="ObjectDisposedException">CodeCollection is disposed and cannot be accessed.</exception>
        public bool Remove(GlyphCollection value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckIsDisposed();
            int i = this.IndexOf(value);
            if (i == -1)
                throw new ArgumentOutOfRangeException("index", i, string.Empty);
            OnRemoving(value, i);
            OnRemoving(value);
            list.RemoveAt(i);
            InvalidateIndicies(i);
            OnRemoved(value);
            return true;
        }

        /// <summary>
        /// Determines whether the <see cref="IList{PositionedGlyphCollection}"/> contains a specific value.
        /// </summary>
        /// <param name="value">The value to locate in this <see cref="IList{PositionedGlyphCollection}"/>.</param>
        /// <exception cref="ArgumentNullException"> <paramref name="value"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">CodeCollection is disposed and cannot be accessed.</exception>
        /// <returns> 
        /// true if the <see cref="GlyphCollection"/> is found in the <see cref="IList{PositionedGlyphCollection}"/>; otherwise, false.
        /// </returns>
        public bool Contains(GlyphCollection value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckIsDisposed();
            // Runs in constant time by checking the row's back-reference instead of scanning the
            // list.
            return value.Rows == this;
        }

        /// <summary>
        /// Clears the removed row, unlinks it and raises <see cref="Removed"/>.
        /// </summary>
        /// <param name="value">The removed row.</param>
        protected void OnRemoved(GlyphCollection value)
        {
            // Removed rows are emptied and unlinked before listeners are notified; the event
            // sender is the row, not this collection.
            value.Clear();
            value.LinkObject(null, null);

            if (Removed != null)
                Removed(value, new CollectionChangeEventArgs(value));
        }

        /// <summary>
        /// Links the added row to this collection and raises <see cref="Inserted"/>.
        /// </summary>
        /// <param name="value">The added row.</param>
        protected void OnAdded(GlyphCollection value)
        {
            // Links the row before invalidating the editor lines, so that the row resolves to this
            // collection during the redraw.
            value.LinkObject(editor, this);

            if (editor != null)
                editor.InvalidateLinesFromRow(value);

            if (Inserted != null)
                Inserted(value, new CollectionChangeEventArgs(value));
        }

        /// <summary>
        /// Checks if collection is disposed. Throws exception otherwise.
        /// </summary>
        /// <exception cref="ObjectDisposedException">Collection is disposed and cannot be accessed.</exception>
        private void CheckIsDisposed()
        {
            if (list == null)
                throw new ObjectDisposedException("this");
        }

        
        public void Dispose()
        {
            // After Dispose the list is null, so CheckIsDisposed throws and Count returns 0.
            foreach (GlyphCollection item in list)
                item.Dispose();

            InvalidateIndicies(0);

			list.Clear(false);
			list = null;
        }
        /// <summary>
        /// Clears the collection, removing all rows.
        /// </summary>
        public void Clear()
        {
            // The rows are snapshotted and the list is emptied first, so Removed handlers see an
            // empty collection.
            var items = list.Clone();
			list.Clear(false);

            foreach (GlyphCollection item in items)
            {
                OnRemoved(item);
            }

            InvalidateIndicies(0);
			items.Clear(false);
        }


        /// <summary>
        /// Determines the index of a specific item in the <see cref="IList{PositionedGlyphCollection}"/>.
        /// </summary>
        /// <param name="value">The object to locate in the <see cref="IList{PositionedGlyphCollection}"/>.</param>
        /// <returns>
        /// The index of <paramref name="value"/> if found in the list; otherwise, -1.
        /// </returns>
        /// <exception cref="ArgumentNullException"> <paramref name="value"/> is null.</exception>
        public int IndexOf(GlyphCollection value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // Relies on the row's cached Row index, so a row from another collection may report a
            // position that is not in this one.
            return value.Row;
        }

        /// <summary>
        ///  Adds range of items to <see cref="RowCollection"/>.
        /// </summary>
        /// <param name="value">Values to add.</param>
        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">CodeCollection is disposed and cannot be accessed.</exception>
        public void AddRange(GlyphCollection[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            CheckIsDisposed();
            foreach (GlyphCollection cv in value)
            {
                this.Add(cv);
            }
        }

        /// <summary>
        /// Adds an item to the <see cref="IList{PositionedGlyphCollection}"/>.
        /// </summary>
        /// <param name="value">The object to add to the <see cref="IList{PositionedGlyphCollection}"/>.</param>
        /// <returns>
        /// The position into which the new element was inserted.
        /// </returns>
        /// <exception cref="ArgumentNullException"> <paramref name="value"/> is null.</exception>
        /// <exception cref="ObjectDisposedException">CodeCollection is disposed and cannot be accessed.</exception>
        public int Add(GlyphCollection value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckIsDisposed();
            ValidateNewItem(value);
            // An appended row inherits the next-row region of the current last row.
            if (list.Count > 0)
            {
                GlyphCollection last = this[list.Count - 1];
                if (last.RowRegion != null)
                    value.InternalSetRowRegion(last.RowRegion.RegionOnNextRow);
            }

            // Appending moves no other row, so no cached indices are invalidated.
            int index = list.Count;
            list.Add(value);
            OnAdded(value);

            return index;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IList{PositionedGlyphCollection}"/> has a fixed size.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="IList{PositionedGlyphCollection}"/> has a fixed size; otherwise, false.
        ///   </returns>
        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="ICollection{PositionedGlyphCollection}"/> is synchronized (thread safe).
        /// </summary>
        /// <value></value>
        /// <returns> true if access to the <see cref="IList{PositionedGlyphCollection}"/> is synchronized (thread safe); otherwise, false.
        ///   </returns>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="IList{PositionedGlyphCollection}"/>.
        /// </summary>
        /// <value></value>
        /// <returns> The number of elements contained in the <see cref="IList{PositionedGlyphCollection}"/>.
        ///   </returns>
        public int Count
        {
            get
            {
                if (list == null)
                    return 0;
                return list.Count;
            }
        }
		#region ToArray
		static readonly GlyphCollection[] emptyArray = new GlyphCollection[0];

		public GlyphCollection[] ToArray()
		{
			if (list == null)
				return emptyArray;

			return list.ToArray();
		}
		#endregion


		/// <summary>
		/// Copies the elements of the <see cref="ICollection{PositionedGlyphCollection}"/> to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from <see cref="ICollection{PositionedGlyphCollection}"/>. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <exception cref="ArgumentNullException"> <paramref name="array"/> is null.</exception>
		/// <exception cref="ArgumentOutOfRangeException"> <paramref name="index"/> is less than zero.</exception>
		/// <exception cref="ArgumentException"> <paramref name="array"/> is multidimensional.<br></br>
		/// <br></br>
		/// -or-<br></br>
		/// <br></br>
		/// The number of elements in the source <see cref="ICollection{PositionedGlyphCollection}"/> is greater than the available space from <paramref name="index"/> to the end of the destination <paramref name="array"/>.
		///   <br></br>
		/// <br></br>
		/// -or-<br></br>
		/// <br></br>
		/// The type of the source <see cref="ICollection{PositionedGlyphCollection}"/> cannot be cast automatically to the type of the destination <paramref name="array"/>.
		/// </exception>
		public void CopyTo(GlyphCollection[] array, int index)
		{
			list.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="ICollection{PositionedGlyphCollection}"/>.
		/// </summary>
		/// <value></value>
		/// <returns> An object that can be used to synchronize access to the <see cref="ICollection{PositionedGlyphCollection}"/>.
		///   </returns>
		public object SyncRoot
		{
			get
			{
				return list;
			}
		}
        #endregion

        public System.Collections.Generic.IEnumerator<GlyphCollection> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #region GlyphsCount
        public bool HasGlyphs
        {
            get
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Count > 0)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Gets the total number of glyphs.
        /// </summary>
        public int GlyphCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < Count; i++)
                {
                    count += this[i].Count;
                }
                return count;
            }
        }
        public int GlyphCountWithoutSpaces
        {
            get
            {
                int count = 0;

                if (editor != null)
                {
                    // Inside a line comment, everything up to the end-of-line command is skipped.
                    // Text comments, block comments and whitespace are not counted.
                    bool commentState = false;

                    foreach (IconCommand command in new GlyphCommandEnumerator(editor))
                    {
                        if (commentState)
                        {
                            if (command is EndOfLineCommand)
                            {
                                commentState = false;
                            }
                            continue;
                        }
                        else if (command is LineCommentCommand)
                        {
                            commentState = true;
                            continue;
                        }

                        if (command is TextCommentCommand || command is WhitespaceCommand || command is BlockCommentCommand)
                            continue;

                        count++;
                    }
                }
                return count;
            }
        }

        #endregion
    }
}
