using System;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Base settings page for property dialog. It contains the update logic to determine
	/// if a page is dirty, you canl oad and save settings and you can control the
	/// visibility of the page.
	/// </summary>
	public class SettingsPageControl : MELMEREN.Windows.Forms.UserControl
	{
		#region IDispose Members

		/// <summary>
		/// Overrides the Dispose Method of <see cref="System.Windows.Forms.UserControl"/> to
		/// remove all settings page in the settings page collection.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Clear runs RemoveAt for every child, detaching each child's parent link and
			// notifying the parent chain before the collection is dropped.
			base.Dispose(disposing);
			if (disposing)
			{
				// reset fields
				if (null != collection)
					collection.Clear();
				collection = null;
				parentPage = null;
				isDirty = false;
				isReseting = false;
			}
		}

		#endregion	// IDispose Members


		private SettingsPageCollection collection;	   
		/// <summary>
		/// Gets the settings page collection
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public SettingsPageCollection SettingsPageCollection
		{
			get { return collection; }
		}

		private bool pageVisible = true;		   
		/// <summary>
		/// Gets/sets the visibility of the page
		/// </summary>
		public bool PageVisible
		{
			get { return pageVisible; }
			set { pageVisible = value; }
		}

		private bool isDirty;		   
		/// <summary>
		/// Gets/sets if the settings page is dirty. Use this properties to
		/// controll if you must save the setting page.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		private bool isReseting;		  
		/// <summary>
		/// Controls if the settings page is in the reseting mode
		/// </summary>
		protected bool IsReseting
		{
			get { return isReseting; }
		}


		/// <summary>
		/// Overrides the OnLoad method to intialize the settings page
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Loading the control loads the settings, so a page shown for the first time is filled
			// and clean.
			Reset();
		}

		/// <summary>
		/// Use this method to access the protected OnLocalizationChanged
		/// method when inside the Localize.cs file.
		/// </summary>
		internal void FireOnLocalizationChanged(EventArgs e)
		{
			OnLocalizationChanged(e);
		}

		/// <summary>
		/// Dummy method to to add a description to the localize class
		/// </summary>
		internal void DoNothing()
		{
		}
		/// <summary>
		/// Inializes the settings page with settings.
		/// </summary>
		public void Reset()
		{
			if (IsDisposed)
				throw new ObjectDisposedException("this");

			// A handle is created first so OnReset can work with child controls even if the page
			// was never shown.
			if (!IsHandleCreated)
				CreateHandle();

			// The finally clears the resetting flag and marks the page clean even when OnReset
			// throws; change handlers can check IsReseting to skip marking the page dirty while
			// values are loaded.
			try
			{
				isReseting = true;
				OnReset();
			}
			finally
			{
				isReseting = false;
				isDirty = false;
			}
		}

		 
		/// <summary>
		/// Use this overwrite to inializes the settings page with settings.
		/// </summary>
		protected internal virtual void OnReset()
		{
		}


		/// <summary>
		/// Call this method (before apply) to access settings from the partent page.
		/// </summary>
		protected internal virtual void OnCommit()
		{
		}


		/// <summary>
		/// Defines and Creates a new settings base page with the given page name
		/// </summary>
		public SettingsPageControl(string pagename)
			: this()
		{
			this.pagename = pagename;
		}

		/// <summary>
		/// Defines and Creates a new settings base page
		/// </summary>
		public SettingsPageControl()
		{
			// create the collection
			collection = new SettingsPageCollection(this);
		}

		/// <summary>
		/// Returns <see cref="Size"/>(470, 330) in design mode.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		protected override System.Drawing.Size DefaultSize
		{
			get { return new System.Drawing.Size(470, 330); }
		}

		/// <summary>
		/// Returns the name of the page. Overwrite this method to build
		/// you own logic. Per default it returns the value of the Text property.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public virtual string PageName
		{
			get
			{
				// A null or empty page name falls back to Text.
				if ((null != pagename) && (0 != pagename.Length))
					return pagename;
				return Text;
			}
		}


		/// <summary>
		/// Insert and remove notices climb the parent chain, so a page subclass higher up can react
		/// to changes anywhere below it.
		/// </summary>
		internal virtual void InsertPage(int index, SettingsPageCollection collection,
			SettingsPageControl containerPage)
		{
			// send notifications to parent page
			if (null != parentPage)
				parentPage.InsertPage(index, collection, containerPage);
		}

		internal virtual void RemovePage(int index, SettingsPageControl controlPage,
			SettingsPageControl containerPage)
		{
			// send notifications to parent page
			if (null != parentPage)
				parentPage.RemovePage(index, controlPage, containerPage);
		}


		/// <summary>
		/// Checks if the settings page is contained directly in the settings
		/// property dialog (IsTopLevel=true) or as a child page
		/// (IsTopLeve=false). This property is read-only.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public bool IsTopLevelPage
		{
			get { return false; }
		}


		[System.ComponentModel.Browsable(false)]
		public virtual bool Navigatable
		{
			// The base class itself is not navigatable; only derived page types are.
			get { return typeof(SettingsPageControl) != GetType();	}
		}

		
		internal SettingsPageControl parentPage;
		/// <summary>
		/// Gets the parent page or returns null if the page
		/// has no parent page (this is the top level page).
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public SettingsPageControl ParentPage
		{
			get	{ return parentPage; }
		}

		private string pagename;
	}

	/// <summary>
	/// Collection of settings pages
	/// </summary>
	public class SettingsPageCollection : System.Collections.IEnumerable
	{
		/// <summary>
		/// The settings page that owns this collection.
		/// </summary>
		SettingsPageControl childPageControl;


		/// <summary>
		/// Count of page types in the collection that have not been
		/// instantiated yet.
		/// </summary>
		int typed;


		/// <summary>
		/// Inner collection of settings pages
		/// </summary>
		System.Collections.ArrayList collection = new System.Collections.ArrayList();


		/// <summary>
		/// Defines and creates a new <see cref="SettingsPageCollection"/> instance
		/// and set the owning settings page.
		/// </summary>
		/// <param name="childPageControl">The settings page control that owns the collection</param>
		public SettingsPageCollection(SettingsPageControl childPageControl)
		{
			this.childPageControl = childPageControl;
		}

		/// <summary>
		/// Appends a type to the end of the list.
		/// </summary>
		/// <param name="pageType">The type of the settings page. The Type class
		/// must derive from SettingsPageControl.</param>
		/// <exception cref="System.ArgumentNullException">Argument pageType is null</exception>
		public void Add(System.Type pageType)
		{
			if (null == pageType)
				throw new System.ArgumentNullException("pageType");
			
			// Appending inserts at index Count.
			Insert(Count, pageType);
		}

		/// <summary>
		/// Appends a settings page to the end of the list.
		/// </summary>
		/// <param name="pageControl">The settings page class to
		/// add to the collection.</param>
		public void Add(SettingsPageControl pageControl)
		{
			Insert(Count, pageControl);
		}

		/// <summary>
		/// Inserts a type into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert the item.</param>
		/// <param name="pageType">The type of the settings page to insert. The Type class
		/// must derive from SettingsPageControl.</param>
		/// <exception cref="System.ArgumentNullException">Argument pageType is null</exception>
		public void Insert(int index, System.Type pageType)
		{
			if (null == pageType)
				throw new System.ArgumentNullException("pageType");
			
			collection.Insert(index, pageType);
			// Type entries are counted so enumeration knows whether pages still need creating.
			typed++;
			if (null != childPageControl)
				childPageControl.InsertPage(index, this, childPageControl);
		}

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert the item.</param>
		/// <param name="pageControl">The settings pagetype to insert.</param>
		/// <exception cref="System.ArgumentNullException">The Argument pageControl is null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">The Argument pageControl is already
		/// in this collection.</exception>
		public void Insert(int index, SettingsPageControl pageControl)
		{
			if (null == pageControl)
				throw new System.ArgumentNullException("pageControl");
			// A page may appear only once in one collection.
			if (collection.Contains(pageControl))
				throw new System.ArgumentOutOfRangeException("pageControl");
            
			collection.Insert(index, pageControl);
			// A page held by another collection is taken out of it first, so a page has at most
			// one parent. Since the page was already inserted here, moving it within the same
			// collection removes it again.
			if (null != pageControl.parentPage)
				pageControl.parentPage.SettingsPageCollection.Remove(pageControl);
			// The parent is set after the old parent's Remove, which would otherwise clear it.
			pageControl.parentPage = childPageControl;
			if (null != childPageControl)
				childPageControl.InsertPage(index, this, childPageControl);
		}

		/// <summary>
		/// Removes the specified settings page from the collection.
		/// </summary>
		/// <param name="pageControl">The settings page to remove from the collection.</param>
		/// <exception cref="System.ArgumentNullException">The Argument pageControl is null.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">The Argument pageControl is not
		/// in this collection.</exception>
		public void Remove(SettingsPageControl pageControl)
		{
			if (null == pageControl)
				throw new System.ArgumentNullException("pageControl");
			if (!collection.Contains(pageControl))
				throw new System.ArgumentOutOfRangeException("pageControl");
				
			RemoveAt(collection.IndexOf(pageControl));
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public void Clear()
		{
			// Removing from the front until empty keeps every removal going through RemoveAt, so
			// each page loses its parent link.
			while (0 < Count)
				RemoveAt(0);
		}

		/// <summary>
		/// Get a settings pagetype even if it has been not instatiated yet. This
		/// methoed does not instantiate a settings page.
		/// </summary>
		public System.Type GetPageType(int index)
		{
			// Returns the stored type without creating the page.
			if (collection[index] is System.Type)
				return (System.Type) collection[index];
			return collection[index].GetType();
		}

		/// <summary>
		/// Removes the item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the element to remove.</param>
		/// <exception cref="System.ArgumentOutOfRangeException">The value of index is less than zero.</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">value of index is equal to or greater than Count</exception>
		public void RemoveAt(int index)
		{
			// Type entries have no parent link and send no removal notice. Removing one does not
			// lower the count of uncreated types.
			SettingsPageControl pageControl = collection[index] as SettingsPageControl;
			if (null != pageControl)
				pageControl.parentPage = null;
			collection.RemoveAt(index);
			// The notice is sent after removal, with the index the page had.
			if ((null != childPageControl) && (null != pageControl))
				childPageControl.RemovePage(index, pageControl, childPageControl);
		}

		/// <summary>
		/// Specifies the current number of items in the collection.
		/// </summary>
		public int Count
		{
			get { return collection.Count;}
		}
		/// <summary>
		/// The Items within the container
		/// </summary>
		/// <param name="index">The index of the item</param>
		/// <returns>The requested item</returns>
		/// <exception cref="System.ArgumentOutOfRangeException">The index is out of range</exception>
		public SettingsPageControl this[int index] 
		{
			get 
			{
				object page = collection[index];
				// Pages are created on first access with their parameterless constructor; the
				// created page replaces the type in the list. For example, a list holding two
				// types has a count of 2, and after reading index 0 the count is 1.
				if (page is System.Type)
				{
					// The type must derive from SettingsPageControl, or the cast throws
					// InvalidCastException.
					collection[index] = (SettingsPageControl) System.Activator.CreateInstance((System.Type) page,
						null);
					((SettingsPageControl) collection[index]).parentPage = childPageControl;
					typed--;
				}
				return (SettingsPageControl) collection[index];
			}
		}
		/// <summary>
		/// returns an enumerator to iterate through the collection 
		/// </summary>
		/// <returns></returns>
		public System.Collections.IEnumerator GetEnumerator()
		{
			// Enumeration creates every page still held as a type, so the enumerator yields pages
			// and never Type objects.
			if (0 != typed)
			{
				// force all page to be loaded
				for (int i = 0; i < Count; ++i)
					this[i].DoNothing();
			}
			return collection.GetEnumerator();
		}
	}
}
