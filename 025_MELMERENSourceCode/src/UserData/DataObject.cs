using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using MELMEREN.TextDocument;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// Whilst not typically required, provides a basis for user data objects to inherit from.
	/// </summary>
	[Serializable, TypeConverter(typeof(MetaDataConverter))]
	public abstract class DataObject : IChangeNotifier, IHasReadOnly, IHasFlag
	{
		#region Constructors

		//for de-serialize
		protected DataObject(XmlLoaderInfo info)
			: this((DataObject)null)
		{
			// Runs a second time, since the chained DataObject(null) constructor has already
			// called it once; overrides must tolerate being called twice.
			BeforeConstructionInitialization();
		}

		public DataObject(DataObject owner)
		{
			BeforeConstructionInitialization();
			// Shared handler instance, so the same delegate can later be unsubscribed; a fresh
			// delegate would not match when removed.
			referredObjectChangeHandler = new ChangeEventHandler(ReferredObjectChange);

			// A null owner leaves the object unlinked, with no change forwarding.
			if (owner != null)
				owner.LinkChildObject(this);
		}
		#endregion

		#region Fields
		private ChangeEventHandler changed;
		private Memorizer memorizer;
		private Hashtable flags;
		public static readonly object IsGeneratedFlagObject = new object();
		protected readonly ChangeEventHandler referredObjectChangeHandler;
		DataObject owner;
		#endregion

		#region Events

		public event ChangeEventHandler Changed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { changed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { changed -= value; }
		}
		#endregion

		#region Event Raisers

		#endregion

		#region Public Events

		#endregion

		#region IChangeNotifier Members

		[Browsable(false)]
		public IChangeNotifier Owner
		{
			get { return owner; }
		}

		#endregion

		#region Properties

		#region IHasReadOnly Members

		[Browsable(false)]
		public virtual bool IsReadOnly
		{
			get { return false; }
		}
		#endregion
		#endregion

		#region Protected Methods
		protected virtual void OnChanged(ChangeEventArgs e)
		{
			if (changed != null)
				changed(this, e);
		}

		void ReferredObjectChange(Object sender, ChangeEventArgs e)
		{
			OnChanged(e);
		}

		#region For serialization
		protected virtual void BeforeConstructionInitialization()
		{
		}
		#endregion
		#endregion

		#region Child Relationship Code
		protected internal virtual void LinkChildObject(DataObject value)
		{
			// Relinking to the same owner is a no-op, so the handler is never subscribed twice.
			if (value != null && value.owner != this)
			{
				// Generated status is inherited by children at link time, so it does not have to
				// be searched up the owner chain later.
				if (this.IsFlagSet(IsGeneratedFlagObject, false))
					value.SetFlag(IsGeneratedFlagObject, true);

				// OnLinked runs before owner is assigned, so an override still sees the previous
				// owner field on the child.
				value.OnLinked(this);
				value.owner = this;
				// From here on, every Changed raised by the child is re-raised by this owner, so
				// notices bubble up the whole tree.
				value.changed += referredObjectChangeHandler;
			}
		}

		/// <summary>
		/// Removes the link to the object passed.
		/// </summary>
		/// <param name="value"></param>
		protected void UnlinkObject(IChangeNotifier value)
		{
			// Only detaches the change handler; the value's owner is not touched.
			if (value != null)
			{
				value.Changed -= referredObjectChangeHandler;
			}
		}

		/// <summary>
		/// Stablishes a link between objects, so the event passes through here.
		/// </summary>
		/// <param name="value"></param>
		protected void LinkObject(IChangeNotifier value)
		{
			// Subscribes without taking ownership, so the value keeps its own owner and can be
			// forwarded by several objects.
			if (value != null)
			{
				//subscribe to a change event so we update when our inner input changes.
				value.Changed += referredObjectChangeHandler;
			}
		}

		/// <summary>
		/// Initializes the instance with any data, this data might not
		/// be available until referred property or children are resolved
		/// </summary>
		/// <param name="info"></param>
		protected internal virtual void Initialize(XmlLoaderInfo info)
		{
		}

		protected virtual void UnlinkChildObject(DataObject value)
		{
			// Whichever object calls this, the child loses its owner, even if that owner was some
			// other object.
			if (value != null && value.owner != null)
			{
				value.Changed -= referredObjectChangeHandler;
				value.owner = null;
				// Called after owner is cleared, so an override sees the child already detached.
				value.OnUnlinked(this);
			}
		}

		/// <summary>
		/// It's supposed to be called when owner is null then a new owner is set
		/// </summary>
		/// <param name="owner"></param>
		protected virtual void OnLinked(DataObject owner)
		{
		}

		/// <summary>
		/// It's supposed to be called when owner was set to null
		/// </summary>
		/// <param name="owner"></param>
		protected virtual void OnUnlinked(DataObject owner)
		{
		}

		public bool IsOwner(DataObject testingOwner)
		{
			// An object counts as its own owner, so a test against itself returns true.
			if (testingOwner == this)
				return true;
			DataObject currentOwner = this.owner;
			// Walks the whole owner chain upward; a cycle in the chain would never end this loop.
			while (currentOwner != null)
			{
				if (currentOwner == testingOwner)
					return true;
				currentOwner = currentOwner.owner;
			}
			return false;
		}
		#endregion

		#region IHasFlag Members

		/// <summary>
		/// To be used usually from IsGeneratedFlagObject
		/// </summary>
		/// <param name="flag"></param>
		/// <param name="set"></param>
		public void SetFlag(object flag, bool set)
		{
			// Locks on the instance, which also serves as the MethodImpl Synchronized lock for the
			// event accessors.
			lock (this)
			{
				if (flags == null)
					flags = new Hashtable(4);
				// Storing false keeps the key, but IsFlagSet treats a stored false the same as an
				// absent key.
				flags[flag] = set;
			}
		}

		public bool IsFlagSet(object flag, bool searchOwner)
		{
			// Only a local lookup is supported; LinkChildObject copies the generated flag down,
			// which covers the inherited case.
			if (searchOwner)
				throw new NotImplementedException("Searching owner is not implemented.");

			if (flags == null)
				return false;

			object value = flags[flag];
			// A missing key yields null from Hashtable, which reads as false.
			return value != null && (bool)value;
		}

		[Browsable(false)]
		public Memorizer Memorizer
		{
			get
			{
				lock (this)
				{
					// Created lazily under the lock, so concurrent first reads share a single
					// instance.
					if (memorizer == null)
						memorizer = new MemorizerImpl();
					return memorizer;
				}
			}
		}
		#endregion

		#region Serializable DataObjectCollection
		[Serializable]
		[System.ComponentModel.Editor(typeof(NullUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[TypeConverter(typeof(MetaDataConverter))]
		public abstract class DataObjectCollection : IList, IChangeReportingCollection
		{
			#region Constructor

			public DataObjectCollection(DataObject owner)
			{
				if (owner == null)
					throw new ArgumentNullException("owner", "Collection owner required.");

				// The owner is fixed for the collection's lifetime; every item is linked to it and
				// every change notice goes through it.
				this.owner = owner;
			}
			#endregion

			#region Fields
			protected IList list;
			CollectionChangeHandler inserted;
			CollectionChangeHandler removed;
			protected readonly DataObject owner;
			#endregion

			#region "IList" Methods

			public IEnumerator GetEnumerator()
			{
				return InnerList.GetEnumerator();
			}

			/// <summary>
			/// Returns a text string describing the collection object.
			/// </summary>
			/// <returns>A text string beginning with "{Count=...".</returns>
			public override string ToString()
			{
				return "{Count=" + Count + "}";
			}

			#region To be overriden

			/// <summary>
			/// Allows for advance processing upon insertion of an item in the collection.
			/// </summary>
			/// <param name="index">The position to insert the item.</param>
			/// <param name="value">The item to be inserted.</param>
			protected virtual void OnInsert(int index, object value)
			{
			}

			/// <summary>
			/// Allows for advanced processing upon removal of an item in the collection.
			/// </summary>
			/// <param name="index">The position to remove the item.</param>
			/// <param name="value">The item to be removed.</param>
			protected virtual void OnRemove(int index, object value)
			{
			}
			#endregion
			#endregion

			#region Public Methods
			/// <summary>
			/// Removes an item from the specified position of the collection object.
			/// </summary>
			/// <param name="index">The position at which to remove the item.</param>
			public void RemoveAt(int index)
			{
				// Bounds are checked here so that OnRemove never sees an invalid index.
				if (index < 0 || index >= InnerList.Count)
					throw new ArgumentOutOfRangeException("index", index, string.Empty);

				object value = InnerList[index];
				// OnRemove runs before the item leaves the list, and OnRemoveComplete runs after,
				// which unlinks the item and raises Removed.
				OnValidate(value);
				OnRemove(index, value);
				InnerList.RemoveAt(index);
				OnRemoveComplete(index, value);
			}
			#endregion

			#region Protected Properties

			/// <summary>
			/// Gets the list object which is handler to the actual collection.
			/// </summary>
			protected virtual IList InnerList
			{
				get
				{
					// Allocated lazily; Count reads the field directly so an empty collection
					// never forces the allocation.
					if (list == null)
						list = new ArrayList(4);
					return list;
				}
			}

			protected IList List
			{
				get
				{
					return this;
				}
			}
			#endregion

			#region "ICollection" Members
			void ICollection.CopyTo(Array array, int index)
			{
				InnerList.CopyTo(array, index);
			}

			bool ICollection.IsSynchronized
			{
				get { return InnerList.IsSynchronized; }
			}

			[Browsable(false)]
			public int Count
			{
				get
				{
					if (list != null)
						return list.Count;
					else
						return 0;
				}
			}

			object ICollection.SyncRoot
			{
				get { return InnerList.SyncRoot; }
			}
			#endregion

			#region "IList" Mambers

			int IList.Add(object value)
			{
				// A non-IChangeNotifier becomes null and is then rejected by OnValidate.
				return Add(value as IChangeNotifier);
			}

			bool IList.Contains(object value)
			{
				return InnerList.Contains(value);
			}

			int IList.IndexOf(object value)
			{
				return InnerList.IndexOf(value);
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, value as IChangeNotifier);
			}

			void IList.Remove(object value)
			{
				Remove(value as IChangeNotifier);
			}

			bool IList.IsFixedSize
			{
				get { return InnerList.IsFixedSize; }
			}

			bool IList.IsReadOnly
			{
				get { return InnerList.IsReadOnly; }
			}

			object IList.this[int index]
			{
				get
				{
					if (index < 0 || index >= InnerList.Count)
						throw new ArgumentOutOfRangeException("index", index, string.Empty);
					return InnerList[index];
				}
				set
				{
					// Replacing an item in place would bypass linking and the events, so the
					// setter always throws.
					throw new NotSupportedException();
				}
			}
			#endregion

			#region CanAdd
			/// <summary>
			/// Adds the object to the inner list with no validation. This should be used typically when loading the data, since the data everything is OK and allow faster method.
			/// </summary>
			/// <param name="value"></param>
			/// <returns></returns>
			[EditorBrowsable(EditorBrowsableState.Advanced)]
			public virtual int FastAddWithNoCheck(IChangeNotifier value)
			{
				// Still validated and linked; only the duplicate check done by Add is skipped.
				OnValidate(value);
				OnInsert(InnerList.Count, value);
				int retValue = InnerList.Add(value);

				try
				{
					// If linking or a handler throws, the item is taken out again so the list does
					// not hold an item that was never fully attached; OnInsert is not reversed.
					OnInsertComplete(retValue, value);
				}
				catch (Exception)
				{
					InnerList.RemoveAt(retValue);
					throw;
				}

				return retValue;
			}

			/// <summary>
			/// Adds an item to the collection object.
			/// </summary>
			/// <param name="value">The item to be added to the collection.</param>
			/// <returns>The position into which the new element was inserted.</returns>
			public virtual int Add(IChangeNotifier value)
			{
				OnValidate(value);

				if (Contains(value))
					throw new ArgumentException("Collection already contains the value.", "value");

				OnInsert(InnerList.Count, value);
				int retValue = InnerList.Add(value);

				try
				{
					OnInsertComplete(retValue, value);
				}
				catch (Exception)
				{
					InnerList.RemoveAt(retValue);
					throw;
				}

				return retValue;
			}

			/// <summary>
			/// Allows the item to be inserted with no validation. This is typcally used when loading information because we know it's OK
			/// </summary>
			/// <param name="index"></param>
			/// <param name="value"></param>
			protected internal virtual void FastInsertWithNoCheck(int index, IChangeNotifier value)
			{
				OnValidate(value);
				OnInsert(index, value);
				InnerList.Insert(index, value);

				try
				{
					OnInsertComplete(index, value);
				}
				catch (Exception)
				{
					InnerList.RemoveAt(index);
					throw;
				}
			}

			/// <summary>
			/// Inserts an item into the collection at a specified position.
			/// </summary>
			/// <param name="index">The position at which to insert the collection.</param>
			/// <param name="value">The item to insert into the collection.</param>
			public virtual void Insert(int index, IChangeNotifier value)
			{
				// The duplicate check runs before validation, so a null or non-DataObject is
				// rejected only after this lookup.
				if (Contains(value))
					throw new ArgumentException("value");

				// Count itself is allowed, which appends at the end.
				if (index < 0 || index > InnerList.Count)
					throw new ArgumentOutOfRangeException("index", index, string.Empty);

				OnValidate(value);
				OnInsert(index, value);
				InnerList.Insert(index, value);

				try
				{
					OnInsertComplete(index, value);
				}
				catch (Exception)
				{
					InnerList.RemoveAt(index);
					throw;
				}
			}

			protected internal virtual void FastRemoveWithNoCheck(IChangeNotifier value)
			{
				OnValidate(value);
				// Passes -1 as the index because the position is not looked up; the removed event
				// carries -1 as well.
				OnRemove(-1, value);
				// IList.Remove does nothing when the item is missing, but OnRemoveComplete still
				// unlinks it and raises Removed.
				InnerList.Remove(value);
				OnRemoveComplete(-1, value);
			}

			/// <summary>
			/// Removes a specified item from the collection.
			/// </summary>
			/// <param name="value">The item to remove.</param>
			public virtual void Remove(IChangeNotifier value)
			{
				OnValidate(value);

				int index = InnerList.IndexOf(value);
				// Unlike FastRemoveWithNoCheck, a missing item throws.
				if (index < 0)
					throw new ArgumentException();

				OnRemove(index, value);
				InnerList.RemoveAt(index);
				OnRemoveComplete(index, value);
			}

			/// <summary>
			/// Determines whether an item exists in the collection.
			/// </summary>
			/// <param name="value">The site to look for in the collection.</param>
			/// <returns>True if the site is found; false otherwise.</returns>
			public virtual bool Contains(IChangeNotifier value)
			{
				return List.Contains(value);
			}

			/// <summary>
			/// Determines the index of a specified item in the collection.
			/// </summary>
			/// <param name="value">The item to locate in the collection.</param>
			/// <returns>The index of value if found in the list; otherwise, -1.</returns>
			public virtual int IndexOf(IChangeNotifier value)
			{
				return List.IndexOf(value);
			}
			
			/// <summary>
			/// Obtains a specific element in the collection.
			/// </summary>
			/// <param name="index">Index of the element needed.</param>
			/// <returns>The specified item.</returns>
			public virtual IChangeNotifier GetAt(int index)
			{
				return (IChangeNotifier)List[index];
			}
			
			/// <summary>
			/// Clears all the items in the collection.
			/// </summary>
			public void Clear()
			{
				int count = Count;
				// Removes from the end so each RemoveAt avoids shifting the remaining items, and
				// each removal still unlinks its item and raises Removed; Count is re-read every
				// pass in case a handler changes the list.
				while ((count = Count) > 0)
				{
					RemoveAt(count - 1);
				}
			}
			#endregion

			#region "IChangeReportingCollection" Members

			public event CollectionChangeHandler Inserted
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { inserted += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { inserted -= value; }
			}

			public event CollectionChangeHandler Removed
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add { removed += value; }
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove { removed -= value; }
			}

			[Browsable(false)]
			public DataObject Owner
			{
				get { return owner; }
			}

			/// <summary>
			/// Validates the value to be inserted into the collection.
			/// </summary>
			/// <param name="value">The value to be added in the collection</param>
			protected virtual void OnValidate(object value)
			{
				// Null also fails this type test, so a null value gets this exception and the null
				// check below is never reached.
				if (!(value is DataObject))
					throw new ArgumentOutOfRangeException("value", "DataObject expected.");
				if (value == null)
					throw new ArgumentNullException("value");
			}

			/// <summary>
			/// Performs custom processing after a the item has been inserted into the collection.
			/// </summary>
			/// <param name="index">The index at which the item is inserted.</param>
			/// <param name="value">The item being added into the collection.</param>
			protected virtual void OnInsertComplete(int index, object value)
			{
				// Linking comes before the event so handlers see the item with its owner already
				// set.
				LinkAction((DataObject)value);
				OnInsertedEvent(new CollectionChangeArgs(owner, this, CollectionChangeArgs.ChangeOperation.Added, value, index));
			}

			/// <summary>
			/// Performs custom processing after a the item has been removed into the collection.
			/// </summary>
			/// <param name="index">The index of the item removed from the collection.</param>
			/// <param name="value">The item removed from the collection.</param>
			protected virtual void OnRemoveComplete(int index, object value)
			{
				// Unlinking comes before the event, so handlers see the item already detached from
				// its owner.
				UnlinkAction((DataObject)value);
				OnRemovedEvent(new CollectionChangeArgs(owner, this, CollectionChangeArgs.ChangeOperation.Removed, value, index));
			}

			protected virtual void LinkAction(DataObject value)
			{
				owner.LinkChildObject(value);
			}

			protected virtual void UnlinkAction(DataObject value)
			{
				owner.UnlinkChildObject(value);
			}

			protected virtual void OnInsertedEvent(CollectionChangeArgs e)
			{
				if (inserted != null)
					inserted(this, e);
				// Every insertion also reaches the owner's Changed, so it bubbles up the owner
				// chain.
				OnChanged(e);
			}

			protected void OnChanged(ChangeEventArgs e)
			{
				owner.OnChanged(e);
			}

			protected virtual void OnRemovedEvent(CollectionChangeArgs e)
			{
				if (removed != null)
					removed(this, e);
				OnChanged(e);
			}
			#endregion

			#region "IList" Members


			[Browsable(false)]
			public bool IsReadOnly
			{
				get { return InnerList.IsReadOnly; }
			}

			[Browsable(false)]
			public object SyncRoot
			{
				get { return InnerList.SyncRoot; }
			}
			#endregion
		}

		/// <summary>
		/// Quick implementation of DataObject collection that doesn't link the DataObjects. This we
		/// we make sure we don't keep referring to a value that is no longer in the user data.
		/// 
		/// Code completion for example
		/// </summary>
		public abstract class DataObjectWithNoLinkCollection : DataObjectCollection
		{

			public DataObjectWithNoLinkCollection(DataObject owner)
				: base(owner)
			{
			}

			#region "DataObjectCollection" Body of methods.
			protected override void LinkAction(DataObject value)
			{
				// Raised before the owner subscribes, so the owner does not forward this notice.
				value.OnChanged(new ChangeEventArgs(owner));
				// Only subscribes to changes; the item keeps its own owner, unlike the base
				// collection.
				owner.LinkObject(value);
			}

			protected override void UnlinkAction(DataObject value)
			{
				// Unsubscribes first, so the notice below is not forwarded through the owner.
				owner.UnlinkObject(value);
				value.OnChanged(new ChangeEventArgs(owner));
			}
			#endregion
		}
		#endregion

	}
}
