/*
 * Registry of font and color categories, keyed by name, each holding its own items.
 * InitializeService creates the table, and every lookup or add needs it to have run first.
 * AddFontAndColor creates a missing category on demand and refuses duplicate item names, just as
 * AddCategory refuses duplicate category names. Lookups return null for unknown names but throw
 * ArgumentNullException for a null or empty name. All table access goes through lock (this); the
 * Add methods call GetCategory and AddCategory while already holding that lock, which works
 * because the monitor is reentrant.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections;
using System.ComponentModel.Design.Serialization;

using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	internal class FontsAndColorsService : MELMEREN.IDE.Services.IFontsAndColorsService 
	{
		/// <summary>
		/// Maps a category name to its FontsAndColorsCategory; it stays null until
		/// InitializeService runs.
		/// </summary>
		Hashtable hashtable;
		public bool broadcastEvents = false;
		/// <summary>
		/// Counts how deeply BeginUpdate calls are nested: two BeginUpdate calls and one EndUpdate
		/// leave 1, so IsUpdating is still true.
		/// </summary>
		int isUpdating = 0;

		public FontsAndColorsService(){}

		public bool IsDisposed
		{
			get 
			{
				return this.hashtable == null; 
			}
		}
		#region IFontsAndColorsService Members

		public void BeginUpdate()
		{
			++this.isUpdating;
		}

		public void EndUpdate()
		{
			// An unmatched EndUpdate is ignored, so the count never drops below zero.
			if (isUpdating > 0)
			{
				--this.isUpdating;
				OnBroadcastEvents();
				this.broadcastEvents = false;
			}
		}

		void OnBroadcastEvents()
		{
		}
		public bool IsUpdating
		{
			get
			{
				return this.isUpdating != 0;
			}
		}

		public void InitializeService()
		{
			this.hashtable = new Hashtable();
		}
		public System.Collections.IEnumerable GetCategories()
		{
			lock (this)
			{
				// Returns the table's live Values collection rather than a copy; the lock covers
				// only fetching it, not the caller's later enumeration.
				return this.hashtable.Values;
			}
		}
		public System.Collections.IEnumerable GetFontAndColorItemsForCategory(string categoryName)
		{
			FontsAndColorsCategory category;
			lock (this)
			{
				// An empty name is rejected the same way as null, with ArgumentNullException.
				if (categoryName == null || categoryName.Length == 0)
				{
					throw new ArgumentNullException("categoryName");
				}
				category = GetCategory(categoryName) as FontsAndColorsCategory;
				// An unknown category gives null instead of throwing.
				return category == null ? null : category.Items.Values;
			}
		}
		public IFontsAndColorsItem GetFontAndColorItem(string categoryName, string fontAndColorName)
		{
			FontsAndColorsCategory category;
			lock (this)
			{
				if (categoryName == null || categoryName.Length == 0)
				{
					throw new ArgumentNullException("categoryName");
				}
				if (fontAndColorName == null || fontAndColorName.Length == 0)
				{
					throw new ArgumentNullException("fontAndColorName");
				}
				category = GetCategory(categoryName) as FontsAndColorsCategory;
				// A missing item gives null, because the Hashtable indexer returns null for an
				// absent key.
				return category == null ? null : category.Items[fontAndColorName] as IFontsAndColorsItem;
			}
		}
		IFontsAndColorsItem GetFontAndColorItem(IFontsAndColorsCategory category, string fontAndColorName)
		{
			FontsAndColorsCategory foundCategory;
			lock (this)
			{
				if (category == null)
				{
					throw new ArgumentNullException("category");
				}
				if (fontAndColorName == null || fontAndColorName.Length == 0)
				{
					throw new ArgumentNullException("fontAndColorName");
				}
				foundCategory = category as FontsAndColorsCategory;
				// A category from another IFontsAndColorsCategory implementation has no Items
				// table to search, so the result is null.
				return foundCategory == null ? null : foundCategory.Items[fontAndColorName] as IFontsAndColorsItem;
			}
		}
		public IFontsAndColorsCategory GetCategory(string categoryName)
		{
			lock (this)
			{
				if (categoryName == null || categoryName.Length == 0)
				{
					throw new ArgumentNullException("categoryName");
				}
				return this.hashtable[categoryName] as IFontsAndColorsCategory;
			}
		}
		public IFontsAndColorsItem AddFontAndColor(string categoryName, string fontAndColorName, string localizedName)
		{
			FontsAndColorsCategory theCategory;
			lock (this)
			{
				if (categoryName == null || categoryName.Length == 0)
				{
					throw new ArgumentNullException("categoryName");
				}
				if (fontAndColorName == null || fontAndColorName.Length == 0)
				{
					throw new ArgumentNullException("fontAndColorName");
				}
				if (localizedName == null)
				{
					// Only null is replaced; an empty localized name is kept as given.
					localizedName = "<No name>";
				}
				theCategory = this.GetCategory(categoryName) as FontsAndColorsCategory;
				if (theCategory == null)
				{
					// Categories created this way get "<No name>" as their localized name.
					theCategory = this.AddCategory(categoryName, null) as FontsAndColorsCategory;
				}
				// A duplicate throws before anything is stored, so the existing item stays
				// unchanged.
				if (theCategory.Items.Contains(fontAndColorName))
				{
					throw new ArgumentException("Cannot add fontAndColorName : " + fontAndColorName + " twice.");
				}
				theCategory.Items[fontAndColorName] = new FontsAndColorsItem(theCategory, fontAndColorName, localizedName);
				return theCategory.Items[fontAndColorName] as FontsAndColorsItem;
			}
		}
		public IFontsAndColorsCategory AddCategory(string categoryName, string localizedName)
		{
			FontsAndColorsCategory newCategory;
			lock (this)
			{
				if (categoryName == null || categoryName.Length == 0)
				{
					throw new ArgumentNullException("categoryName");
				}
				if (localizedName == null)
				{
					localizedName = "<No name>";
				}
				// A duplicate category name throws, and the existing category and its items are
				// kept.
				if (this.hashtable.Contains(categoryName))
				{
					throw new ArgumentException("Cannot insert " + categoryName + " twice.");
				}
				newCategory = new FontsAndColorsCategory(categoryName, localizedName);
				this.hashtable.Add(categoryName, newCategory);
				return newCategory;
			}
		}
		#endregion

		#region IXService
		public bool IsInitialized
		{
			get 
			{
				return this.hashtable != null;
			}
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			lock (this)
			{
				this.hashtable.Clear();
			}
		}

		#endregion
	}
}
