/*
 * Implements a scrollable list control that paints its own items, each of which may be split
 * vertically into sub-items. It tracks a selection and a separate keyboard focus, each as an item
 * index plus a sub-item index. The nested item collection keeps a parallel cache of measured sizes
 * and per-item user data. Its insert, remove, set and clear hooks remeasure, shift the selection
 * and focus, and adjust the content size. Measuring either uses the fixed ItemHeight or asks
 * PrepareItem and MeasureItem handlers for sub-item counts and sizes, and the summed sizes become
 * ContentSize, which drives AutoScrollMaximum; BeginUpdate and EndUpdate nest a counter that holds
 * back remeasuring and scrollbar updates until the outermost EndUpdate.
 */
namespace MELMEREN.Windows.Forms
{
	using System;
	using System.Collections;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing;

	using MELMEREN.Tools.Utility;
	using MELMEREN.Win32;
	using MELMEREN.Localization;
	using MELMEREN.XUtility;

	/// <summary>
	/// Items are stacked top to bottom with no spacing, so an item's top is the sum of the cached
	/// heights before it; selection and focus may sit on different items, and both are shifted or
	/// clamped when the collection changes.
	/// </summary>
	[DefaultEvent("SelectedIndexChanged")]
	public class ListBox : UserControl
	{
		private Container components = null;
		public ListBox()
		{
			// The collection is created first because it holds the back reference used by every
			// measure and hook; the default item height is the font height plus 4 pixels, e.g. a
			// 13-pixel font gives 17.
			items = new MELMEREN.Windows.Forms.ListBox.ObjectCollection(this);
			SetStyle(ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint, true);
			this.itemHeight = FontHeight + 4;
			this.BackColor = Color.White;
			ContentHeight = 0;
			IsMouseWheelEnhancedScrollingEnabled = true;
		}

		private MELMEREN.Windows.Forms.ListBox.ObjectCollection items;
		private int itemHeight;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; while it is above zero, measuring, scrollbar updates
		/// and the remeasure repaint are postponed.
		/// </summary>
		private int updating;
		/// <summary>
		/// Set when a measure was skipped because an update was open or no handle existed; the
		/// outermost EndUpdate turns it into one full remeasure.
		/// </summary>
		private bool willRemeasureContent;
		private DrawMode drawMode = DrawMode.OwnerDrawVariable;

		/// <summary>
		/// Total width and height of all items in pixels, kept in step with AutoScrollMaximum by
		/// the Content* setters.
		/// </summary>
		private Size contentSize = new Size(0, 0);
		/// <summary>
		/// Client size at the last full remeasure; OnAutoScrollMaximumChanged remeasures only when
		/// the current client size differs from it.
		/// </summary>
		private Size oldValidSize = Size.Empty;

		/// <summary>
		/// Cache entry per item. SubItemSizes starts with one empty entry so that sub-index 0 is
		/// valid before the first measure; ItemSize covers the whole item and UserData comes from
		/// PrepareItem.
		/// </summary>
		internal class ItemData
		{ 
			public Size ItemSize = Size.Empty;
			public Size[] SubItemSizes = {Size.Empty};
			public object UserData = null;
		}

		/// <summary>
		/// Item store whose CollectionBase hooks keep itemDataCache index-aligned with the items
		/// and keep the owner's selection, focus and content size consistent; the public members
		/// lock on the collection object itself.
		/// </summary>
		public class ObjectCollection : System.Collections.CollectionBase
		{
			internal ListBox listBox;
			/// <summary>
			/// One ItemData per item at the same index; entries are added and removed only by the
			/// hooks below.
			/// </summary>
			internal System.Collections.Generic.List<ItemData> itemDataCache = new System.Collections.Generic.List<ItemData>();

			internal ObjectCollection(ListBox listBox)
			{
				if (listBox == null) throw new ArgumentNullException("listBox");
				this.listBox = listBox;
			}

			public void Sort()
			{
				lock(this)
					Sort(null);
			}

			/// <summary>
			/// InnerList reorders without running the insert or remove hooks, so the per-index
			/// cache is rebuilt by a full remeasure, which is deferred while an update is open.
			/// </summary>
			public void Sort(IComparer comparer)
			{
				lock (this)
				{
					InnerList.Sort(comparer);
					listBox.RefreshContent();
				}
			}

			public int BinarySearch(object value)
			{
				lock (this)
					return BinarySearch(value, null);
			}

			/// <summary>
			/// Uses ArrayList.BinarySearch, so the list must already be sorted by the same
			/// comparer; a missing value gives a negative number, the bitwise complement of its
			/// insertion point.
			/// </summary>
			public int BinarySearch(object value, IComparer comparer)
			{
				lock (this)
					return InnerList.BinarySearch(value, comparer);
			}

			public bool IsReadOnly { get { return List.IsReadOnly; } }

			public object this[int index]
			{
				get { lock (this) return List[index]; }
				set { lock (this) List[index] = value; }
			}

			/// <summary>
			/// These go through List, so OnValidate rejects null and the completion hooks below
			/// update the cache and the owner control.
			/// </summary>
			public void Insert(int index, object value){ lock (this) List.Insert(index, value); }
			public void Remove(object value){ lock (this) List.Remove(value); }
			public bool Contains(object value){ lock (this) return List.Contains(value); }
			public int IndexOf(object value){ lock (this) return List.IndexOf(value); }
			public int Add(object value){ lock (this) return List.Add(value); }

			/// <summary>
			/// Adds inside one update, so each insert only flags a remeasure and EndUpdate measures
			/// everything once; the finally keeps the update counter balanced if an Add throws,
			/// e.g. on a null element.
			/// </summary>
			public void AddRange(object[] values)
			{
				lock (this)
				{
					if (values == null) throw new ArgumentNullException("values");

					listBox.BeginUpdate();
					try
					{
						for (int i = 0, l = values.Length; i < l; i++)
							List.Add(values[i]);
					}
					finally
					{
						listBox.EndUpdate();
					}
				}
			}

			public bool IsFixedSize{ get { lock (this) return List.IsFixedSize; } }
			public bool IsSynchronized{ get { lock (this) return List.IsSynchronized; } }
			public void CopyTo(Array array, int index){ lock (this) List.CopyTo(array, index); }
			public object SyncRoot{ get { lock (this) return List.SyncRoot; } }

			/// <summary>
			/// Selection and focus go to -1 first. SetSelected then sees that the old index lies
			/// beyond the now empty list and repaints the whole control instead of reading the
			/// cache, which is emptied afterward.
			/// </summary>
			protected override void OnClearComplete()
			{
				base.OnClearComplete();

				listBox.SelectedIndex = -1;
				listBox.FocusedIndex = -1;
				this.itemDataCache.Clear();
				listBox.ContentSize = Size.Empty;
				listBox.Invalidate();
			}
			/// <summary>
			/// A fresh ItemData of zero size is inserted at the same index, so when
			/// ForceMeasureItem compares old and new heights, the whole new height is added to
			/// ContentHeight.
			/// </summary>
			protected override void OnInsertComplete(int index, object value)
			{
				base.OnInsertComplete(index, value);

				this.itemDataCache.Insert(index, new ItemData());

				int temp;
				// Indices at or after the insertion point move down by one so they keep pointing
				// at the same item; going through the setters resets the sub-index to 0. E.g.
				// selected 3, insert at 3, selected becomes 4.
				if ((temp = listBox.SelectedIndex) >= index)
					listBox.SelectedIndex = temp + 1;
				if ((temp = listBox.FocusedIndex) >= index)
					listBox.FocusedIndex = temp + 1;

				listBox.ForceMeasureItem(index);
			}
			protected override void OnRemoveComplete(int index, object value)
			{
				base.OnRemoveComplete(index, value);

				// The removed item's height is read before its cache entry is dropped, so that
				// ContentHeight can be reduced by it at the end.
				int h = this.itemDataCache[index].ItemSize.Height;
				this.itemDataCache.RemoveAt(index);

				int sel;
				// A selection after the removed item shifts up by one. If the list is now shorter
				// than the selection, it moves to the new last item, or to -1 when the list is
				// empty. If the removed item was selected and another item took its slot, the
				// index stays. The sub-index is reset directly because the new item may have fewer
				// sub-items, and the event is raised because a different item is now selected.
				// E.g. 5 items, selected 4, remove 4: Count is 4, so the selection becomes 3.
				if ((sel = listBox.SelectedIndex) > index)
					listBox.SelectedIndex = sel - 1;
				else
				{
					int c = Count;
					if (sel >= c)
						listBox.SelectedIndex = c - 1;
					else if (sel == index)
					{
						listBox.selectedSubIndex = 0;
						listBox.OnSelectedIndexChanged(EventArgs.Empty);
					}
				}

				// Focus is shifted and clamped the same way but raises no event when its own item
				// is replaced in place.
				if ((sel = listBox.FocusedIndex) > index)
					listBox.FocusedIndex = sel - 1;
				else
				{
					int c = Count;
					if (sel >= c)
						listBox.FocusedIndex = c - 1;
				}

				listBox.ContentHeight -= h;
				// Width is recomputed from all cached widths because the removed item may have
				// been the widest.
				listBox.CalcSize();
				listBox.Invalidate();
			}
			/// <summary>
			/// Replacing an item remeasures only that index.
			/// </summary>
			protected override void OnSetComplete(int index, object oldValue, object newValue)
			{
				base.OnSetComplete(index, oldValue, newValue);

				listBox.ForceMeasureItem(index);
			}
			/// <summary>
			/// Null items are refused before any change, so stored items are never null.
			/// </summary>
			protected override void OnValidate(object value)
			{
				if (value == null) throw new ArgumentNullException();
				base.OnValidate(value);
			}
		}

		[Category("Appearance")]
		public int ItemHeight
		{ 
			get{return this.itemHeight;} 
			set
			{
				// Zero or negative heights are refused. A change remeasures all items, since the
				// fixed modes use this height for every item and the variable mode passes it to
				// MeasureItem as the starting height.
				if (value <= 0) throw new ArgumentOutOfRangeException("value");
				if (itemHeight != value)
				{ 
					this.itemHeight = value;
					RemeasureContent();
				}
			}
		}

		public ObjectCollection Items{ get{return this.items;} }

		[Category("Appearance")]
		[DefaultValue(DrawMode.OwnerDrawVariable)]
		public virtual DrawMode DrawMode
		{ 
			get{return this.drawMode;} 
			set
			{
				// Switching mode remeasures everything because the fixed and variable modes build
				// sub-items differently.
				if (value != this.drawMode)
				{ 
					this.drawMode = value;
					RemeasureContent();
				}
			}
		}

		/// <summary>
		/// Does nothing when the value is not in the list.
		/// </summary>
		public void EnsureVisible(object value)
		{
			int index = items.IndexOf(value);
			if (index >= 0)
				EnsureVisible(index);
		}
		/// <summary>
		/// Scrolls to the selected sub-item rather than the whole item; does nothing when there is
		/// no selection.
		/// </summary>
		public void EnsureVisible()
		{
			if (selectedIndex >= 0)
				EnsureVisible(selectedIndex, selectedSubIndex);
		}
		public void EnsureVisible(int index)
		{
			EnsureVisible(GetItemRectangle(index));
		}
		public void EnsureVisible(int index, int subIndex)
		{
			EnsureVisible(GetItemRectangle(index, subIndex));
		}
		/// <summary>
		/// The rectangle is in client coordinates, since item rectangles already include
		/// AutoScrollPosition. An item above the top is scrolled to the top, and one past the
		/// bottom is scrolled until its bottom meets the client bottom; the horizontal position is
		/// kept. E.g. with AutoScrollPosition.Y -100, rect.Y -20 gives -20 + 100 = 80; rect.Bottom
		/// 350 with ClientHeight 300 gives 350 - 300 + 100 = 150.
		/// </summary>
		private void EnsureVisible(Rectangle rect)
		{
			int h = ClientHeight;
			if (rect.Y < 0)
			{
				AutoScrollPosition = new Point(-AutoScrollPosition.X, rect.Y - AutoScrollPosition.Y);
				return;
			}

			if (rect.Bottom > h)
			{
				AutoScrollPosition = new Point(-AutoScrollPosition.X, rect.Bottom - h - AutoScrollPosition.Y);
			}
		}

		/// <summary>
		/// Calls nest; each BeginUpdate needs exactly one matching EndUpdate.
		/// </summary>
		public void BeginUpdate(){ this.updating++; }
		/// <summary>
		/// Only the outermost EndUpdate acts. It runs the deferred full remeasure if one was
		/// flagged, then lets the scrollbars update, which UpdateScrollBars suppresses while the
		/// counter is above zero.
		/// </summary>
		public void EndUpdate()
		{
			this.updating--;
			if (this.updating == 0)
			{
				if (this.willRemeasureContent)
				{
					RemeasureContent();
					this.willRemeasureContent = false;
				}
				UpdateScrollBars();
			}
		}

		/// <summary>
		/// Negative values clamp to 0. AutoScrollMaximum is set to the content size minus one in
		/// each direction, e.g. content of 200×300 gives 199×299 and empty content gives -1×-1.
		/// </summary>
		[Browsable(false)]
		private int ContentHeight
		{ 
			get{return this.contentSize.Height;} 
			set
			{ 
				if (value < 0) value = 0;
				if (this.contentSize.Height != value)
				{
					this.contentSize.Height = value;
					AutoScrollMaximum = new Size(contentSize.Width - 1, value - 1);
				}
			}
		}

		/// <summary>
		/// Same clamping and minus-one rule, applied to both sides at once so AutoScrollMaximum is
		/// assigned only once.
		/// </summary>
		[Browsable(false)]
		private Size ContentSize
		{ 
			get{return this.contentSize;} 
			set
			{ 
				if (value.Width < 0) value.Width = 0;
				if (value.Height < 0) value.Height = 0;
				if (this.contentSize != value)
				{ 
					this.contentSize = value;
					AutoScrollMaximum = new Size(contentSize.Width - 1, contentSize.Height - 1);
				}
			}
		}

		[Browsable(false)]
		private int ContentWidth
		{ 
			get{return this.contentSize.Width;} 
			set
			{ 
				if (value < 0) value = 0;
				if (this.contentSize.Width != value)
				{ 
					this.contentSize.Width = value;
					AutoScrollMaximum = new Size(value - 1, contentSize.Height - 1);
				}
			}
		}

		/// <summary>
		/// Measures every item with a Graphics created from the handle, so nothing happens before
		/// the handle exists; OnHandleCreated runs the first real measure. Fixed modes give a
		/// height of ItemHeight times the count, e.g. 10 items at 17 pixels give 170, while the
		/// variable mode sums each item's measured height. The width is that of the widest item.
		/// </summary>
		public void RemeasureContent()
		{
			if (!this.IsHandleCreated || IsDisposed) return;

			using (Graphics graphics = this.CreateGraphics())
			{
				int tempHeight = 0;
				int tempWidth = 0;

				switch (DrawMode)
				{
					case DrawMode.Normal:
					case DrawMode.OwnerDrawFixed:
						int itemHeight = ItemHeight;
						for (int i = 0; i < items.Count; i++)
						{
							ItemData t = DoItemMeasureFixed(graphics, i);
							if (tempWidth < t.ItemSize.Width)
								tempWidth = t.ItemSize.Width;
						}

						tempHeight = itemHeight * items.Count;
						break;
					case DrawMode.OwnerDrawVariable:
						for (int i = 0; i < items.Count; i++)
						{
							ItemData t = DoItemMeasureVariable(graphics, i);
							if (tempWidth < t.ItemSize.Width)
								tempWidth = t.ItemSize.Width;
							tempHeight += t.ItemSize.Height;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				// The client size is saved before ContentSize changes AutoScrollMaximum.
				// OnAutoScrollMaximumChanged, if that change reaches it, then remeasures again
				// only when the client size differs; item widths default to ClientWidth, so a new
				// client size can change them.
				oldValidSize = ClientSize;
				ContentSize = new Size(tempWidth, tempHeight);
			}
			if (updating == 0) Invalidate();
		}
		protected override void OnAutoScrollMaximumChanged(EventArgs e)
		{
			base.OnAutoScrollMaximumChanged(e);
			
			if (oldValidSize != ClientSize)
				RemeasureContent();
		}

		/// <summary>
		/// Used where a full remeasure is needed; during an update it only sets the flag that
		/// EndUpdate checks.
		/// </summary>
		private void RefreshContent()
		{
			if (updating == 0)
				RemeasureContent();
			else
				willRemeasureContent = true;
		}
		/// <summary>
		/// Recomputes only the width, as the widest cached item; callers adjust the height
		/// themselves.
		/// </summary>
		private void CalcSize()
		{
			int w = 0;
			for (int i = 0, c = items.itemDataCache.Count; i < c; i++)
			{
				ItemData t = items.itemDataCache[i];
				if (t.ItemSize.Width > w)
					w = t.ItemSize.Width;
			}

			ContentWidth = w;
		}
		/// <summary>
		/// Remeasures one item and patches the content size instead of redoing all items; without a
		/// handle, or inside an update, it only flags a full remeasure for later.
		/// </summary>
		private void ForceMeasureItem(int index)
		{
			if (updating == 0 && this.IsHandleCreated && !IsDisposed)
			{
				using (Graphics graphics = this.CreateGraphics())
				{
					int oldh = GetItemHeight(index), newh = 0;

					ItemData data;
					switch (DrawMode)
					{
						case DrawMode.Normal:
						case DrawMode.OwnerDrawFixed:
							data = DoItemMeasureFixed(graphics, index);
							break;
						case DrawMode.OwnerDrawVariable:
							data = DoItemMeasureVariable(graphics, index);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
					// Content width only grows on this path; a narrower replacement leaves the old
					// width until a removal or a full remeasure.
					newh = data.ItemSize.Height;


					/* ContentWidth */
					if (ContentWidth < data.ItemSize.Width)
						ContentWidth = data.ItemSize.Width;

					if (oldh == newh) // 不用再更新高度
					{
						Invalidate(GetItemRectangle(index));
					}
					else
					{
						// The cache now holds the new height, so the difference is added, e.g. old
						// 20 and new 36 add 16, and a newly inserted item's old height is 0. Every
						// item below moves, so the area from this item's top to the client bottom
						// is repainted when that area is not empty.
						ContentHeight += GetItemHeight(index) - oldh;

						Rectangle underInvalid = GetItemRectangle(index);
						underInvalid.Height = this.ClientHeight - underInvalid.Top;
						underInvalid.Width = this.ClientWidth - underInvalid.Left;
						if (underInvalid.Height > 0 && underInvalid.Width > 0)
							this.Invalidate(underInvalid);
					}
				}
			}
			else
				willRemeasureContent = true;
		}

		/// <summary>
		/// Fixed modes have exactly one sub-item, so a selection or focus on a higher sub-index of
		/// this item first moves to sub-item 0; the old cached array still makes index 0 valid for
		/// that check.
		/// </summary>
		private ItemData DoItemMeasureFixed(Graphics g, int index)
		{
			// Set changed item to SubItemIndex 0 if it is not.
			if (index == selectedIndex && selectedSubIndex >= 1)
				SetSelected(selectedIndex, 0);
			if (index == focusedIndex && focusedSubIndex >= 1)
				SetFocused(focusedIndex, 0);

			int itemHeight = this.ItemHeight;
			ItemData data = items.itemDataCache[index];
			Size[] subItemSizes = data.SubItemSizes;
			// The cached array is reused when it has exactly one slot and is otherwise replaced;
			// it is zeroed so handlers see no stale size.
			if (subItemSizes.Length != 1)
				subItemSizes = new Size[1];
			Array.Clear(subItemSizes, 0, subItemSizes.Length);

			ListBoxMeasureItemEventArgs e = new ListBoxMeasureItemEventArgs(g, index, itemHeight, subItemSizes, data.UserData);
			// The default width is the client width; Normal mode replaces it with the text width,
			// and OwnerDrawFixed leaves it to MeasureItem handlers.
			e.ItemWidth = ClientWidth;

			if (this.drawMode == DrawMode.Normal)
			{
				if (this.items[index] != null)
				{
					// Measure
					string s = this.items[index].ToString();
					if (s == null) s = string.Empty;
					// Single line, no clipping, no prefix handling, matching the flags
					// SystemDrawItem uses to draw the text apart from clipping and vertical
					// centring.
					e.ItemWidth = Utilities.GDIMeasureText(g, Font, s, Size.Empty, Win32.Utilities.DrawTextFlags.DT_SINGLELINE | Win32.Utilities.DrawTextFlags.DT_NOCLIP | Win32.Utilities.DrawTextFlags.DT_NOPREFIX).Width;
				}
				else
					e.ItemWidth = 0;
			}
			else
			{ 
				// call owner-draw
				OnMeasureItem(e);
			}

			// Height is always ItemHeight whatever a handler did; fixed modes keep no user data,
			// so it is cleared.
			Size size = new Size(e.ItemWidth, itemHeight);
			subItemSizes[0] = size;
			data.ItemSize = size;
			data.SubItemSizes = subItemSizes;
			data.UserData = null;
			return data;
		}

		/// <summary>
		/// PrepareItem runs first to fix this item's sub-item count and user data; a selection or
		/// focus on a sub-index that would no longer exist falls back to 0.
		/// </summary>
		private ItemData DoItemMeasureVariable(Graphics g, int index)
		{
			ListBoxPrepareItemEventArgs ea = new ListBoxPrepareItemEventArgs(g, index);
			OnPrepareItem(ea);

			// Set changed item to SubItemIndex 0 if it would be beyond.
			if (index == selectedIndex && selectedSubIndex >= ea.SubItems)
				SetSelected(selectedIndex, 0);
			if (index == focusedIndex && focusedSubIndex >= ea.SubItems)
				SetFocused(focusedIndex, 0);


			ItemData data = items.itemDataCache[index];
			Size[] subItemSizes = data.SubItemSizes;
			// The array is reused if its length already matches the new count and is otherwise
			// reallocated, then zeroed.
			if (subItemSizes.Length != ea.SubItems)
				subItemSizes = new Size[ea.SubItems];
			Array.Clear(subItemSizes, 0, subItemSizes.Length);

			ListBoxMeasureItemEventArgs measureEvent = 
				new ListBoxMeasureItemEventArgs(g, index, ItemHeight, subItemSizes, ea.UserData);
			// MeasureItem starts from ItemHeight and the client width. Its ItemWidth and
			// ItemHeight describe sub-item 0, while entries 1 and up are read from the array
			// handed to the event args, so they hold whatever handlers wrote there, or zero.
			measureEvent.ItemWidth = ClientWidth;
			OnMeasureItem(measureEvent);

			Size size = new Size(measureEvent.ItemWidth, measureEvent.ItemHeight);
			subItemSizes[0] = size;

			// Item width is that of the widest sub-item and its height is the sum, e.g. sub-item 0
			// of 120×20 followed by 80×16 and 150×16 gives an item of 150×52.
			for (int i = 1, l = subItemSizes.Length; i < l; i++)
			{
				Size t = subItemSizes[i];

				if (size.Width < t.Width)
					size.Width = t.Width;
				size.Height += t.Height;
			}

			data.ItemSize = size;
			data.SubItemSizes = subItemSizes;
			// User data from PrepareItem is kept for painting and for GetItemUserData.
			data.UserData = ea.UserData;
			return data;
		}

		protected override void OnResize(EventArgs e)
		{
			// The update bracket makes the remeasure requested by RefreshContent run once, inside
			// EndUpdate, together with the scrollbar update.
			BeginUpdate();
			try
			{
				base.OnResize (e);
				RefreshContent();
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Measuring needs a handle, so the first full measure happens here; the selected sub-item
		/// is then scrolled into view.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			RemeasureContent();
			EnsureVisible();
		}
#region KeyNavigation

		#region UI Cue

		protected override void OnChangeUICues(UICuesEventArgs e)
		{
			base.OnChangeUICues (e);

			// When focus cue visibility changes, only the focused item needs repainting, because
			// OnPaint adds NoFocusRect based on ShowFocusCues.
			if (e.ChangeFocus && focusedIndex >= 0 && focusedIndex < items.Count)
				Invalidate(GetItemRectangle(focusedIndex));
		}

		#endregion

		#region Focus

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			RefreshFocus();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			RefreshFocus();
		}
		/// <summary>
		/// OnPaint adds the Focus state only while the control is focused, so focus changes repaint
		/// the focused item and a different selected item; indices past the end are skipped.
		/// </summary>
		private void RefreshFocus()
		{
			const int NoFocusedItem = -1,
				NoSelectedItem = -1;
			if (this.focusedIndex != NoFocusedItem && focusedIndex < items.Count)
				Invalidate(this.GetItemRectangle(this.focusedIndex));
			if (this.selectedIndex != NoSelectedItem && this.selectedIndex != this.focusedIndex && this.selectedIndex < items.Count)
				Invalidate(this.GetItemRectangle(this.selectedIndex));
		}

		#endregion

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			// The cached scroll step depends on the font, so it is cleared; ItemHeight is not
			// changed, so fixed modes keep their old height.
			ScrollStepVertReset();
			RemeasureContent();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Arrow keys are reported as input keys so they reach OnKeyDown instead of moving
			// focus between controls.
			switch (keyData)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					return true;
				default:
					return base.IsInputKey (keyData);
			}
		}

		/// <summary>
		/// Typed prefix for the type-ahead search, and the XTimer count until which further keys
		/// extend it.
		/// </summary>
		private string mnemonicsString = "";
		private long mnemonicsTimer = 0;
		private void TestMnemonics(KeyPressEventArgs e)
		{
			long t = MELMEREN.XUtility.XTimer.SystemTimeCount;
			// Within the time window a new character is appended unless it repeats the last one. A
			// repeated or late key starts a new one-letter prefix, so pressing the same letter
			// again steps through the items that start with it.
			if (mnemonicsTimer > t && mnemonicsString.Length > 0 && mnemonicsString[mnemonicsString.Length - 1] != char.ToLower(e.KeyChar))
				mnemonicsString += new string(char.ToLower(e.KeyChar), 1);
			else
				mnemonicsString = new string(char.ToLower(e.KeyChar), 1);

			int start = focusedIndex;
			// The search starts after the focused item, wraps to 0 and stops after checking the
			// focused item itself; with no focus it runs from 0 to the last item. E.g. 5 items
			// with focus on 3 are checked as 4, 0, 1, 2, 3.
			int last = focusedIndex != -1 ? focusedIndex : items.Count - 1;
			bool found = false;
			do
			{
				if (start != -1) start++;
				if (start == -1 || start >= items.Count)
					start = 0;
				// A ValidateMnemonics handler, if any, alone decides the match; otherwise an item
				// matches when its text starts with the prefix, ignoring case under the current UI
				// culture.
				if (validateMnemonics != null)
				{

					ValidateMnemonicsEventArgs ee = new ValidateMnemonicsEventArgs(start, mnemonicsString);
					validateMnemonics(this, ee);
					if (ee.Matchs)
					{
						found = true;
						break;
					}
				}
				else
				{
					object o = items[start];
					if (o != null && string.Compare(o.ToString(), 0, mnemonicsString, 0, mnemonicsString.Length, true, System.Globalization.CultureInfo.CurrentUICulture) == 0)
					{
						found = true;
						break;
					}
				}
			}
			while (start != last);

			// The time window is renewed after every key, whether or not a match was found.
			mnemonicsTimer = t + XTimer.ToCount(0.5);
			if (found && start != -1)
			{
				FocusedIndex = SelectedIndex = start;
				EnsureVisible(start);
				e.Handled = true;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Type-ahead runs only when it is enabled and the list is not empty, since the search
			// reads items directly.
			if (!e.Handled && navigateUsingMnemonics && items.Count > 0)
				TestMnemonics(e);
			base.OnKeyPress(e);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Base key handlers get the first chance. Unhandled navigation then starts from the
			// focused position, or from the selection when nothing is focused.
			base.OnKeyDown (e);
			if (!e.Handled)
			{
				int index = focusedIndex;
				int subIndex = focusedSubIndex;

				// Set nearest index
				if (index < 0)
				{
					index = selectedIndex;
					subIndex = selectedSubIndex;
				}

				switch (e.KeyData)
				{
					case Keys.Left:
					case Keys.Up:
						// Arrow keys move only when focus and selection are on the same sub-item;
						// otherwise the position stays at the focus, so the first press brings the
						// selection there. With no current item they jump to the first item.
						if (index == selectedIndex && subIndex == selectedSubIndex)
						{
							if (index < 0) goto case Keys.PageUp|Keys.Control;

							if (subIndex > 0)
								subIndex--;
							else if (index > 0)
							{
								index--;
								// int.MaxValue is clamped below to the previous item's last
								// sub-item.
								subIndex = int.MaxValue;
							}
						}
						break;
					case Keys.Right:
					case Keys.Down:
						if (index == selectedIndex && subIndex == selectedSubIndex)
						{
							if (index < 0) goto case Keys.PageUp|Keys.Control;

							// Moves to the next sub-item, or to sub-item 0 of the next item;
							// moving past the last item is clamped below.
							ItemData item = items.itemDataCache[index];
							if (subIndex < item.SubItemSizes.Length - 1)
								subIndex ++;
							else
							{
								index ++;
								subIndex = 0;
							}
						}
						break;
					// Also the target when there is no current item.
					case Keys.PageUp|Keys.Control:
						index = subIndex = 0;
						break;
					case Keys.PageDown|Keys.Control:
						index = items.Count - 1;
						subIndex = int.MaxValue;
						break;
					// Hit-tests the point ClientHeight - 1 pixels above the current sub-item's
					// top; a point above the first item gives -1, which is clamped to 0 below.
					case Keys.PageUp:
						if (index == selectedIndex && subIndex == selectedSubIndex)
						{
							if (index < 0) goto case Keys.PageUp|Keys.Control;
							Rectangle invalid = GetItemRectangle(index, subIndex);
							Point leftTop = invalid.Location;
							index = IndexFromPoint(leftTop.X, leftTop.Y - ClientHeight + 1, out subIndex);
						}
						break;
					// Hit-tests ClientHeight - 1 pixels below the current top; a point past the
					// last item jumps to the last item's last sub-item.
					case Keys.PageDown:
						if (index == selectedIndex && subIndex == selectedSubIndex)
						{
							if (index < 0) goto case Keys.PageUp|Keys.Control;
							Point leftTop = GetItemRectangle(index, subIndex).Location;
							index = IndexFromPoint(leftTop.X, leftTop.Y + ClientHeight - 1, out subIndex);
							if (index < 0) goto case Keys.PageDown|Keys.Control;
						}
						break;
					default:
						return;
				}

				// Ensure in-range index
				if (index < 0) index = subIndex = 0;
				// With an empty list the index goes to 0 and then to -1 here, and the sub-index
				// becomes 0 below, so selection and focus are set to -1.
				if (index >= items.Count)
				{
					index = items.Count - 1;
					subIndex = int.MaxValue;
				}

				// Ensure parameter bounds
				ItemData data = index >= 0 ? items.itemDataCache[index] : null;
				// The sub-index is limited to the item's last sub-item, e.g. int.MaxValue on an
				// item with 3 sub-items becomes 2.
				subIndex = data != null ? Math.Min(subIndex, data.SubItemSizes.Length - 1) : 0;
				if (subIndex < 0) subIndex = 0;

				// Testing Selected.Focused Reference.
				// First, Selected -> Last, Focused -> Current
				SetSelected(index, subIndex);
				SetFocused(index, subIndex);
				e.Handled = true;
			}
		}
		
#endregion
#region Selection

		#region Value, Index
		// for programmer
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SelectedValue
		{
			get
			{
				if (selectedIndex < 0 || selectedIndex >= items.Count)
					return null;
				return items[selectedIndex];
			}
			// Values are compared by reference. A value not in the list gives IndexOf -1, which
			// clears the selection, and the sub-index is reset to 0.
			set
			{
				if (SelectedValue != value)
					SelectedIndex = items.IndexOf(value);
			}
		}
		
		private bool navigateUsingMnemonics = false;
		[Category("Behavior"), DefaultValue(false)]
		public bool NavigateUsingMnemonics
		{
			get{return this.navigateUsingMnemonics;} 
			set
			{ 
				this.navigateUsingMnemonics = value;
			}
		}

		private int selectedIndex = -1;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectedIndex
		{ 
			get{return this.selectedIndex;} 
			set
			{ 
				// Setting the index always selects sub-item 0.
				SetSelected(value, 0);
			}
		}

		int selectedSubIndex = 0;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int SelectedSubIndex
		{
			get{return this.selectedSubIndex;}
			set
			{ 
				SetSelected(selectedIndex, value);
			}
		}
        
		/// <summary>
		/// No-op when both indices are unchanged. The index must lie in -1 to Count-1, and the
		/// sub-index must lie within the item's cached sub-items, or be exactly 0 when there is no
		/// item. The old rectangle is repainted, or the whole control when the old position no
		/// longer exists, as during the removal hooks. The new rectangle is then scrolled into view
		/// and repainted, and SelectedIndexChanged is raised even when only the sub-index changed.
		/// </summary>
		public void SetSelected(int index, int subIndex)
		{
			if (this.selectedIndex != index || this.selectedSubIndex != subIndex)
			{
				if (index < -1 || index >= items.Count)
					throw new ArgumentOutOfRangeException("index");

				ItemData data = index >= 0 ? items.itemDataCache[index] : null;
				if (subIndex < 0 || (data != null ? subIndex >= data.SubItemSizes.Length : subIndex > 0))
					throw new ArgumentOutOfRangeException("subIndex");

				if (selectedIndex >= 0)
				{
					if (selectedIndex >= items.Count || selectedSubIndex >= items.itemDataCache[selectedIndex].SubItemSizes.Length)
						Invalidate();
					else
						Invalidate(GetItemRectangle(selectedIndex, selectedSubIndex));
				}

				this.selectedIndex = index;
				this.selectedSubIndex = subIndex;
				if (this.selectedIndex >= 0)
				{
					Rectangle invalid = GetItemRectangle(this.selectedIndex, this.selectedSubIndex);
					EnsureVisible(invalid);
					this.Invalidate(invalid);
				}

				OnSelectedIndexChanged(EventArgs.Empty);
			}
		}
		#endregion

		#region SelectedIndexChanged

		/// <summary>
		/// Backing delegate raised through OnSelectedIndexChanged, which the removal hook also
		/// calls directly.
		/// </summary>
		private event EventHandler selectedIndexChanged = null;
		[Category("Behavior")]
		public event EventHandler SelectedIndexChanged
		{
			add{ selectedIndexChanged += value; }
			remove{ selectedIndexChanged -= value; }
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			if (selectedIndexChanged != null) selectedIndexChanged(this, e);
		}
		#endregion

#endregion

#region Focus

		#region Value, Index
		// for programmer
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object FocusedValue
		{
			get
			{
				if (focusedIndex < 0 || focusedIndex >= items.Count)
					return null;
				return items[focusedIndex];
			}
			set
			{
				if (FocusedValue != value)
					FocusedIndex = items.IndexOf(value);
			}
		}
		
		private int focusedIndex = -1;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FocusedIndex
		{ 
			get{return this.focusedIndex;} 
			set{ SetFocused(value, 0); }
		}
        
		private int focusedSubIndex = -1;
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int FocusedSubIndex
		{
			get{return this.focusedSubIndex;}
			set{ SetFocused(focusedIndex, value); }
		}

		/// <summary>
		/// Applies the same checks, repainting and scrolling as SetSelected to the focus, then
		/// raises FocusedIndexChanged.
		/// </summary>
		public void SetFocused(int index, int subIndex)
		{
			if (this.focusedIndex != index || this.focusedSubIndex != subIndex)
			{
				if (index < -1 || index >= items.Count)
					throw new ArgumentOutOfRangeException("index");

				ItemData data = index >= 0 ? items.itemDataCache[index] : null;
				if (subIndex < 0 || (data != null ? subIndex >= data.SubItemSizes.Length : subIndex > 0))
					throw new ArgumentOutOfRangeException("subIndex");

				if (focusedIndex >= 0)
				{
					if (focusedIndex >= items.Count || focusedSubIndex >= items.itemDataCache[focusedIndex].SubItemSizes.Length)
						Invalidate();
					else
						Invalidate(GetItemRectangle(focusedIndex, focusedSubIndex));
				}

				this.focusedIndex = index;
				this.focusedSubIndex = subIndex;
				if (this.focusedIndex >= 0)
				{
					Rectangle invalid = GetItemRectangle(this.focusedIndex, this.focusedSubIndex);
					EnsureVisible(invalid);
					this.Invalidate(invalid);
				}

				OnFocusedIndexChanged(EventArgs.Empty);
			}
		}
		#endregion

		#region SelectedIndexChanged

		private event EventHandler focusedIndexChanged = null;
		[Category("Behavior")]
		public event EventHandler FocusedIndexChanged
		{
			add{ focusedIndexChanged += value; }
			remove{ focusedIndexChanged -= value; }
		}

		protected virtual void OnFocusedIndexChanged(EventArgs e)
		{
			if (focusedIndexChanged != null) focusedIndexChanged(this, e);
		}
		#endregion

#endregion

#region Mouse Navigation

		
		/// <summary>
		/// Cached vertical scroll step for the variable mode; -1 means not yet measured.
		/// </summary>
		private int scrollStepVertCache = -1;
		#region Utilities

		public Rectangle ItemRectangleFromPoint(Point point, out int index, out int subIndex)
		{
			return ItemRectangleFromPoint(point.X, point.Y, out index, out subIndex);
		}
		/// <summary>
		/// Converts y to content coordinates by subtracting AutoScrollPosition.Y, walks the
		/// cumulative item heights, then the sub-item heights inside the hit item. E.g.
		/// AutoScrollPosition.Y -40 and y 10 give 50; items of 30 and 40 put 50 in item 1 (30 to
		/// 70), and its sub-items of 20 and 20 put it in sub-item 1 (50 to 70).
		/// </summary>
		public Rectangle ItemRectangleFromPoint(int x, int y, out int index, out int subIndex)
		{
			y -= AutoScrollPosition.Y;

			int itemTop = 0;
			for (int i = 0, c = items.Count; i < c; i++)
			{
				ItemData item = items.itemDataCache[i];
				int itemSize = item.ItemSize.Height;

				if (itemTop <= y && y < itemTop + itemSize)
				{
					index = i;
					subIndex = 0;

					for (int j = 0, l = item.SubItemSizes.Length; j < l; j++)
					{
						subIndex = j;
						itemSize = item.SubItemSizes[j].Height;

						if (y < itemTop + itemSize) break;
						itemTop += itemSize;
					}

					return new Rectangle(AutoScrollPosition.X, itemTop, Math.Max(this.AutoScrollMaximum.Width, ClientWidth), itemSize);
				}

				itemTop += itemSize;
			}

			// Points above the first item or below the last give index -1, sub-index 0 and an
			// empty rectangle.
			index = -1;
			subIndex = 0;
			return Rectangle.Empty;
		}
		public Rectangle ItemRectangleFromPoint(Point point, out int index)
		{
			return ItemRectangleFromPoint(point.X, point.Y, out index);
		}
		/// <summary>
		/// Same walk without the sub-item step, so the rectangle covers the whole item.
		/// </summary>
		public Rectangle ItemRectangleFromPoint(int x, int y, out int index)
		{
			y -= AutoScrollPosition.Y;
			int itemTop = 0;

			for (int i = 0, c = items.Count; i < c; i++)
			{
				ItemData item = items.itemDataCache[i];
				int itemSize = item.ItemSize.Height;
				if (itemTop <= y && y < itemTop + itemSize)
				{
					index = i;
					return new Rectangle(AutoScrollPosition.X, itemTop, Math.Max(this.AutoScrollMaximum.Width, ClientWidth), itemSize);
				}

				itemTop += itemSize;
			}

			index = -1;
			return Rectangle.Empty;
		}
		public int IndexFromPoint(Point point)
		{
			return IndexFromPoint(point.X, point.Y);
		}
		public int IndexFromPoint(Point point, out int subIndex)
		{
			return IndexFromPoint(point.X, point.Y, out subIndex);
		}
		public int IndexFromPoint(int x, int y)
		{
			int subIndexTemp;
			return IndexFromPoint(x, y, out subIndexTemp);
		}
		/// <summary>
		/// Same walk as ItemRectangleFromPoint, returning only the indices; the result is -1 with
		/// sub-index 0 when the point is outside every item.
		/// </summary>
		public int IndexFromPoint(int x, int y, out int subIndex)
		{
			y -= AutoScrollPosition.Y;

			int itemTop = 0;
			for (int i = 0, c = items.Count; i < c; i++)
			{
				ItemData item = items.itemDataCache[i];
				int itemSize = item.ItemSize.Height;
				if (itemTop <= y && y < itemTop + itemSize)
				{
					subIndex = 0;
					for (int j = 0, l = item.SubItemSizes.Length; j < l; j++)
					{
						subIndex = j;
						itemSize = item.SubItemSizes[j].Height;
						if (y < itemTop + itemSize) break;
						itemTop += itemSize;
					}

					return i;
				}

				itemTop += itemSize;
			}

			subIndex = 0;
			return -1;
		}

		#endregion
		#region OnMouseDown, OnMouseUp, OnMouseMove

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A left or right press selects and focuses the sub-item under the pointer; clicks
			// below the last item change nothing.
			if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
			{
				int subIndex;
				int index = IndexFromPoint(e.X, e.Y, out subIndex);
				if (index >= 0)
				{
					SetSelected(index, subIndex);
					SetFocused(index, subIndex);
					EnsureVisible(index, subIndex);
				}
			}

			base.OnMouseDown (e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Dragging with the left button moves the selection and focus along with the pointer.
			if (e.Button == MouseButtons.Left)
			{
				int subIndex;
				int index = IndexFromPoint(e.X, e.Y, out subIndex);
				if (index >= 0)
				{
					SetSelected(index, subIndex);
					SetFocused(index, subIndex);
					EnsureVisible(index, subIndex);
				}
			}

			base.OnMouseMove (e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int subIndex;
				int index = IndexFromPoint(e.X, e.Y, out subIndex);
				if (index >= 0)
				{
					SetSelected(index, subIndex);
					SetFocused(index, subIndex);
					EnsureVisible(index, subIndex);
				}
			}

			base.OnMouseUp (e);
		}

		#endregion
#endregion

		/// <summary>
		/// Starts at AutoScrollPosition.Y so the result is in client coordinates, adds the heights
		/// of all earlier items, then the sub-item heights up to subIndex. E.g.
		/// AutoScrollPosition.Y -40, item 0 of height 30, item 1 with sub-items of 20 and 20: index
		/// 1, sub 1 reaches -10, then 10, giving a rectangle at y 10 with height 20.
		/// </summary>
		public Rectangle GetItemRectangle(int index, int subIndex)
		{
			if (index < 0 || index >= items.Count) 
				throw new ArgumentOutOfRangeException("index");

			ItemData data = items.itemDataCache[index];
			if (subIndex < 0 || subIndex >= data.SubItemSizes.Length) 
				throw new ArgumentOutOfRangeException("subIndex");

			int itemTop = 0;

			int itemBottom;
			Point scroll = AutoScrollPosition;
			itemBottom = scroll.Y;

			// got top
			for (int i = 0; i < index; i++)
			{
				itemTop = itemBottom;
				itemBottom += items.itemDataCache[i].ItemSize.Height;
			}

			// got detail top
			for (int i = 0; i <= subIndex; i++)
			{
				itemTop = itemBottom;
				itemBottom += data.SubItemSizes[i].Height;
			}
			
			// Width is the larger of AutoScrollMaximum.Width and ClientWidth, so the rectangle
			// spans the whole visible row.
			return new Rectangle(AutoScrollPosition.X, itemTop, Math.Max(this.AutoScrollMaximum.Width, ClientWidth), itemBottom - itemTop);
		}
		/// <summary>
		/// Whole-item version; throws for indices outside the list.
		/// </summary>
		public Rectangle GetItemRectangle(int index)
		{
			if (index < 0 || index >= items.Count) 
				throw new ArgumentOutOfRangeException("index");

			int itemTop = 0;

			int itemBottom;
			Point scroll = AutoScrollPosition;
			itemBottom = scroll.Y;

			// got top
			for (int i = 0; i <= index; i++)
			{
				itemTop = itemBottom;
				itemBottom += items.itemDataCache[i].ItemSize.Height;
			}

			return new Rectangle(AutoScrollPosition.X, itemTop, Math.Max(this.AutoScrollMaximum.Width, ClientWidth), itemBottom - itemTop);
		}

		/// <summary>
		/// Has no range check of its own; an invalid index fails in the cache list's indexer.
		/// </summary>
		public Size GetItemSize(int index)
		{
			return items.itemDataCache[index].ItemSize;
		}
		public int GetItemWidth(int index)
		{
			return GetItemSize(index).Width;
		}
		public int GetItemHeight(int index)
		{
			return GetItemSize(index).Height;
		}
		public Size GetItemSize(int index, int subIndex)
		{
			if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException("index");
			ItemData data = items.itemDataCache[index];
			if (subIndex < 0 || subIndex >= data.SubItemSizes.Length) throw new ArgumentOutOfRangeException("subIndex");

			return data.SubItemSizes[subIndex];
		}

		/// <summary>
		/// Returns the value PrepareItem supplied in the variable mode; fixed-mode measuring clears
		/// it to null.
		/// </summary>
		protected object GetItemUserData(int index)
		{
			if (index < 0 || index >= items.Count) throw new ArgumentOutOfRangeException("index");
			return items.itemDataCache[index].UserData;
		}

		// called when AutoScrollPosition is altered
		protected override void OnAutoScrollPositionChanged(AutoScrollEventArgs e)
		{
			base.OnAutoScrollPositionChanged (e);
		}

		/// <summary>
		/// Suppressed while an update is open; EndUpdate calls it again once the counter reaches
		/// zero.
		/// </summary>
		protected override void UpdateScrollBars()
		{
			if (this.updating == 0)
				base.UpdateScrollBars();
			// else do nothing
		}

		protected override int ScrollStepVert
		{
			// Fixed modes scroll by one item height. The variable mode caches the measured step;
			// before a handle exists it returns 0 and leaves the cache unset, so a later call
			// measures it.
			get
			{ 
				if (drawMode != DrawMode.OwnerDrawVariable) return ItemHeight;

				if (scrollStepVertCache < 0)
				{
					if (IsHandleCreated)
					{
						using (Graphics g = CreateGraphics())
						{
							scrollStepVertCache = ScrollStepVertMeasure(g);
						}
					}
					if (scrollStepVertCache < 0) return 0;
				}

				return this.scrollStepVertCache;
			}
		}
		protected void ScrollStepVertReset() { this.scrollStepVertCache = -1; }
		/// <summary>
		/// Virtual so a derived control can choose the variable-mode step; the result stays cached
		/// until ScrollStepVertReset.
		/// </summary>
		protected virtual int ScrollStepVertMeasure(Graphics graphics)
		{
			return (int) graphics.MeasureString("M", Font).Height + 2;
		}

		/// <summary>
		/// Overridden to declare White as the designer default, matching the constructor.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "White")]
		public override System.Drawing.Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}

		/// <summary>
		/// Overridden to declare true as the designer default, matching the constructor.
		/// </summary>
		[DefaultValue(true)]
		public override bool IsMouseWheelEnhancedScrollingEnabled
		{
			get
			{
				return base.IsMouseWheelEnhancedScrollingEnabled;
			}
			set
			{
				base.IsMouseWheelEnhancedScrollingEnabled = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				// Clearing the items runs OnClearComplete, which resets selection and focus and
				// raises their events when they change, before the cache and the back reference
				// are dropped.
				if (items != null)
				{
					items.Clear();
					items.itemDataCache.Clear();
					items.itemDataCache = null;
					items.listBox = null;
					items = null;
				}
			}

			base.Dispose( disposing );
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			lock(items.SyncRoot)
			{
				Rectangle clipRect = e.ClipRectangle;
				// drawRect starts at AutoScrollPosition with height 0, and each step moves it down
				// by the previous item's height, so item i lands at its client position.
				Rectangle drawRect = new Rectangle(AutoScrollPosition.X, AutoScrollPosition.Y, 
					((this.AutoScrollMaximum.Width < this.ClientWidth) ? this.ClientWidth : this.AutoScrollMaximum.Width), 0);
				// Focus rectangles are suppressed through NoFocusRect while focus cues are hidden;
				// the Focus state is added per item only while the control has focus.
				DrawItemState itemState = DrawItemState.Default |
					(ShowFocusCues ? DrawItemState.None : DrawItemState.NoFocusRect);

				for (int i = 0; i < items.Count; i++)
				{
					drawRect.Y += drawRect.Height;
					drawRect.Height = GetItemHeight(i);

					// Items outside the clip rectangle are skipped, and the loop ends once an item
					// reaches the clip bottom.
					if (clipRect.Bottom >= drawRect.Y && clipRect.Top <= drawRect.Bottom)
					{
						DrawItemState dis = itemState;
						if (i == selectedIndex) dis |= DrawItemState.Selected;
						if (i == focusedIndex && Focused) dis |= DrawItemState.Focus;
						var idata = items.itemDataCache[i];
						ListBoxDrawItemEventArgs ea = new ListBoxDrawItemEventArgs(e.Graphics, Font, drawRect, i, dis, ForeColor, BackColor, idata.SubItemSizes, idata.UserData);

						// Normal mode paints the text itself; the other modes leave painting to
						// DrawItem handlers.
						if (drawMode == DrawMode.Normal)
							SystemDrawItem(ea);
						else
							OnDrawItem(ea);
					}

					if (clipRect.Bottom <= drawRect.Bottom) break;
				}
			}
		}

		#region from ListControl

		/// <summary>
		/// Private backing delegates with explicit accessors; the On* methods below raise them.
		/// </summary>
		private event ListBoxDrawItemEventHandler drawItem = null;
		[Category("Appearance")]
		public event ListBoxDrawItemEventHandler DrawItem
		{
			add{ drawItem += value; }
			remove{ drawItem -= value; }
		}
		private event ListBoxMeasureItemEventHandler measureItem = null;
		[Category("Appearance")]
		public event ListBoxMeasureItemEventHandler MeasureItem
		{
			add{ measureItem += value; }
			remove{ measureItem -= value; }
		}
		private event ListBoxPrepareItemEventHandler prepareItem = null;
		[Category("Appearance")]
		public event ListBoxPrepareItemEventHandler PrepareItem
		{
			add{ prepareItem += value; }
			remove{ prepareItem -= value; }
		}
		private event ValidateMnemonicsEventHandler validateMnemonics = null;
		[Category("Behavior")]
		public event ValidateMnemonicsEventHandler ValidateMnemonics
		{ 
			add{ validateMnemonics += value; }
			remove{ validateMnemonics -= value; }
		}

		/// <summary>
		/// DoItemMeasureVariable reads the sub-item count and user data from these args after the
		/// handlers have run.
		/// </summary>
		protected virtual void OnPrepareItem(ListBoxPrepareItemEventArgs e)
		{
			if (prepareItem != null) prepareItem(this, e);
		}
		protected virtual void OnMeasureItem(ListBoxMeasureItemEventArgs e)
		{
			if (measureItem != null) measureItem(this, e);
		}

		/// <summary>
		/// Draws the background, the focus rectangle and the item text inset by one pixel,
		/// vertically centred on one line without prefix handling.
		/// </summary>
		private void SystemDrawItem(ListBoxDrawItemEventArgs e)
		{
			e.DrawBackground();
			e.DrawFocusRectangle();

			if (e.Index >= 0 && e.Index < items.Count)
			{
				Rectangle r = e.Bounds;
				r.Inflate(-1, -1);
				Utilities.GDIDrawText(e.Graphics, e.Font, this.items[e.Index].ToString(), r, 
					e.ForeColor, Color.Transparent, Win32.Utilities.DrawTextFlags.DT_VCENTER | Win32.Utilities.DrawTextFlags.DT_SINGLELINE | Win32.Utilities.DrawTextFlags.DT_NOPREFIX, 0, 0, 0);
			}
		}
		protected virtual void OnDrawItem(ListBoxDrawItemEventArgs e)
		{
			if (drawItem != null) drawItem(this, e);
		}

		#endregion
	}
}
