/*
 * Extends the standard owner-draw arguments with per-item sub-item sizes and an opaque user
 * object. The size array must hold at least one entry. It is kept by reference and read through a
 * count and a range-checked accessor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
    public class ListBoxDrawItemEventArgs : DrawItemEventArgs
    {
        #region Fields

        private readonly Size[] subItems;
        private readonly object userData;

        #endregion Fields

        #region Constructors

        public ListBoxDrawItemEventArgs(
            Graphics graphics,
            Font font,
            Rectangle rect,
            int index,
            DrawItemState state,
            Color foreColor,
            Color backColor,
            Size[] subItems,
            object userData)
            : base(graphics, font, rect, index, state, foreColor, backColor)
        {
            // Null and empty arrays are both refused, so index 0 always exists.
            if (subItems == null)
            {
                throw new ArgumentNullException("subItems");
            }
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

        /// <summary>
        /// Example: with three sizes, indexes 0 to 2 return entries, while 3 or -1 throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Size GetSubItemSize(int subItemIndex)
        {
            if (subItemIndex < 0 || subItemIndex >= subItems.Length)
            {
                throw new ArgumentOutOfRangeException("subItemIndex");
            }
            return subItems[subItemIndex];
        }

        #endregion Operations
    }
}
