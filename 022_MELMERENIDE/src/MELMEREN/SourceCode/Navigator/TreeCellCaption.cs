/*
 * Draws a caption cell with the glyph of its row: when the row is a NavigatorTreeItem, its
 * ImageIndex and ImageList are used, otherwise the base values. The text uses the tree control's
 * font, which the base TreeCellText caches until the control font changes.
 */
using System.Windows.Forms;
using System.Drawing;
using MELMEREN.Windows.Forms;

namespace MELMEREN.SourceCode.Navigator
{
	/// <summary>
	/// Represents a base model for the items with text value and glyph.
	/// </summary>
	public abstract class TreeCellCaption: TreeCellText
	{
		protected override int CurrentImageIndex
		{
			get
			{
				NavigatorTreeItem item = Item as NavigatorTreeItem;
				if (item != null)
				{
					return item.ImageIndex;
				}
				return base.CurrentImageIndex;
			}
		}

        protected override Font GetFont()
        {
            return Item.TreeControl.Font;
        }

        protected override ImageList CurrentImageList
        {
            get
            {
                NavigatorTreeItem item = Item as NavigatorTreeItem;
                if (item != null)
                {
                    return item.ImageList;
                }
                return base.CurrentImageList;
            }
        }
	}
}
