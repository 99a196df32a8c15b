/*
 * Carries a Graphics and a non-negative item index to handlers. The handlers can set a sub-item
 * count and attach a user object for that item, and both stay mutable.
 */
using System;
using System.Drawing;

namespace MELMEREN.Windows.Forms
{
    public class ListBoxPrepareItemEventArgs : EventArgs
    {
        #region Fields

        private readonly Graphics graphics;
        private readonly int index;
        private object userData;
        /// <summary>
        /// Starts at 1, so an item has one sub-item unless a handler changes it. The setter accepts
        /// any value, while the measure and draw arguments refuse an empty size array.
        /// </summary>
        private int subItems = 1;

        #endregion Fields

        #region Constructors

        public ListBoxPrepareItemEventArgs(Graphics graphics, int index)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }
            // A negative index is refused. No upper bound is checked here.
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            this.graphics = graphics;
            this.index = index;
        }

        #endregion Constructors

        #region Properties

        public Graphics Graphics
        {
            get
            {
                return graphics;
            }
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public int SubItems
        {
            get
            {
                return subItems;
            }
            set
            {
                subItems = value;
            }
        }

        public object UserData
        {
            get
            {
                return userData;
            }
            set
            {
                userData = value;
            }
        }

        #endregion Properties
    }
}
