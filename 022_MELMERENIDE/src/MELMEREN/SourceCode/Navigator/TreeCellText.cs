using System;
using System.Windows.Forms;
using System.Drawing;
using MELMEREN.Windows.Forms;

namespace MELMEREN.SourceCode.Navigator
{
	/// <summary>
	/// Represents a base model for the items with text value.
	/// </summary>
	public abstract class TreeCellText : MELMEREN.Windows.Forms.TreeCellText
	{
		/// <summary>
		/// Cached result of GetFont. It is null until the first read of CurrentFont and after every
		/// reset.
		/// </summary>
		private Font font;

		/// <summary>
		/// Returns the Font object associated with the text.
		/// </summary>
		protected abstract Font GetFont();

		/// <summary>
		/// Resets the cached font so that it is obtained again.
		/// </summary>
		public void TreeCellCaption()
		{
			this.font = null;
		}

		/// <summary>
		/// Occures when something with the font might have changed.
		/// </summary>
		protected internal override void OnControlFontChanged(EventArgs e)
		{
			// Dropping the cache makes the next CurrentFont read call GetFont again with the new
			// control font.
			font = null;
		}

		internal string Text
		{
			get
			{
				return CurrentText;
			}
		}

		protected override Font CurrentFont
		{
			get
			{
				// GetFont is called at most once between resets.
				if (font == null)
				{
					font = GetFont();
				}
				return font;
			}
		}

		/// <summary>
		/// Occurs when the user has released the mouse over the item.
		/// </summary>
        protected internal override bool OnMouseUp(MouseEventArgs e, int cellX, int cellY, bool focusedItemChanged)
		{
            // The base handler runs first; if it consumed the event, no context menu is shown.
            if (base.OnMouseUp(e, cellX, cellY, focusedItemChanged))
                return true;

			if (e.Button == MouseButtons.Right)
			{
				NavigatorTreeItem navigatorTreeItem = Item as NavigatorTreeItem;
                if (navigatorTreeItem != null)
                {
                    ContextMenu contextMenu = navigatorTreeItem.CreateContextMenu;
                    if (contextMenu != null)
                    {
                        // The menu opens at the event coordinates, relative to the tree control.
                        // Returning true marks the event as handled.
                        contextMenu.Show(navigatorTreeItem.TreeControl, new Point(e.X, e.Y));
                        return true;
                    }
                }
			}
            return false;
		}
	}
}
