/*
 * Extends the standard measure arguments with sizes for each sub-item. Sub-item 0 is kept in step
 * with the base ItemWidth and ItemHeight: reading it returns the base values and writing it sets
 * them, so handlers may use either one. Sizes for the other sub-items live in the array passed in,
 * which is written in place.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
    public class ListBoxMeasureItemEventArgs : MeasureItemEventArgs
    {
        #region Fields

        private readonly Size[] subItems;
        private readonly object userData;

        #endregion Fields

        #region Constructors

        public ListBoxMeasureItemEventArgs(Graphics graphics, int index, int itemHeight, Size[] subItems, object userData)
            : base(graphics, index, itemHeight)
        {
            if (subItems == null)
            {
                throw new ArgumentNullException("subItems");
            }
            // Null and empty arrays are refused, so sub-item 0 always exists.
            if (subItems.Length < 1)
            {
                throw new ArgumentException(string.Empty, "subItems");
            }
            this.subItems = subItems;
            this.userData = userData;
        }

        #endregion Constructors

        #region Properties

        public int SubItems
        {
            get
            {
                return subItems.Length;
            }
        }

        public object UserData
        {
            get
            {
                return userData;
            }
        }

        #endregion Properties

        #region Operations

        public Size GetSubItemSize(int subItemIndex)
        {
            if (subItemIndex < 0 || subItemIndex >= subItems.Length)
            {
                throw new ArgumentOutOfRangeException("subItemIndex");
            }
            // Index 0 reads the base values, so a change made directly to ItemHeight shows up here
            // even though array slot 0 may be stale.
            return subItemIndex > 0
                ? subItems[subItemIndex]
                : new Size(ItemWidth, ItemHeight);
        }

        public void SetSubItemSize(int subItemIndex, int width, int height)
        {
            if (subItemIndex < 0 || subItemIndex >= subItems.Length)
            {
                throw new ArgumentOutOfRangeException("subItemIndex");
            }
            subItems[subItemIndex] = new Size(width, height);
            // Example: SetSubItemSize(0, 120, 18) stores 120 by 18 in slot 0 and sets ItemWidth to
            // 120 and ItemHeight to 18.
            if (subItemIndex == 0)
            {
                ItemWidth = width;
                ItemHeight = height;
            }
        }

        #endregion Operations
    }
}
