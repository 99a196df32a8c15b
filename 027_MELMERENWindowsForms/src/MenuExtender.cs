using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Extender that owner-draws menu items with an icon column: an item that is extended
	/// (ExtEnable, or given an image index) is drawn by this component with the image of
	/// ImageList at its ImageIndex. Items marked as DEMO are drawn with the text grayed while they
	/// stay clickable; items set to custom colors get the extender's own icon band and selection,
	/// the others the system menu colors.
	/// </summary>
	[ProvideProperty("ImageIndex", typeof(MenuItem))]
	public class MenuExtender : Component, IExtenderProvider
	{
		#region Item state
		/// <summary>
		/// What the extender keeps for one menu item.
		/// </summary>
		private sealed class ItemInfo
		{
			public bool ExtEnable;
			public int ImageIndex = -1;
			public bool Demo;
			public bool CustomColors = true;
		}
		#endregion

		#region Fields
		private const int IconMargin = 3;
		private const int TextGap = 8;
		private const int ShortcutGap = 16;
		private const int SubmenuArrowWidth = 16;
		private const int SeparatorHeight = 7;

		private readonly Hashtable items = new Hashtable();
		private ImageList imageList;
		private Font font;
		private bool systemFont = true;
		#endregion

		#region Construction
		public MenuExtender()
		{
		}

		public MenuExtender(IContainer container) : this()
		{
			if (container == null)
				throw new ArgumentNullException("container");

			container.Add(this);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The images that ImageIndex points into; null draws no icons.
		/// </summary>
		[DefaultValue(null)]
		public ImageList ImageList
		{
			get { return imageList; }
			set { imageList = value; }
		}

		/// <summary>
		/// The font of the item texts when SystemFont is false; null means the menu font of the
		/// system.
		/// </summary>
		[DefaultValue(null)]
		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		/// <summary>
		/// When true the items are drawn in the menu font of the system, whatever Font holds.
		/// </summary>
		[DefaultValue(true)]
		public bool SystemFont
		{
			get { return systemFont; }
			set { systemFont = value; }
		}

		/// <summary>
		/// The font that items are measured and drawn with.
		/// </summary>
		private Font ItemFont
		{
			get { return (systemFont || font == null) ? SystemInformation.MenuFont : font; }
		}
		#endregion

		#region Extender properties
		bool IExtenderProvider.CanExtend(object extendee)
		{
			return extendee is MenuItem && !(((MenuItem)extendee).Parent is MainMenu);
		}

		/// <summary>
		/// Turns owner drawing by this extender on or off for a menu item.
		/// </summary>
		public void SetExtEnable(IComponent component, bool enable)
		{
			MenuItem item = GetMenuItem(component);
			GetInfo(item).ExtEnable = enable;
			Attach(item, enable);
		}

		public int GetImageIndex(IComponent component)
		{
			ItemInfo info = (ItemInfo)items[component];
			return info == null ? -1 : info.ImageIndex;
		}

		/// <summary>
		/// Sets the image of a menu item; -1 shows none. The item is drawn by the extender from
		/// then on, as only an owner-drawn item can show an image.
		/// </summary>
		public void SetImageIndex(IComponent component, int imageIndex)
		{
			MenuItem item = GetMenuItem(component);
			ItemInfo info = GetInfo(item);
			info.ImageIndex = imageIndex;
			info.ExtEnable = true;
			Attach(item, true);
		}

		/// <summary>
		/// Marks a menu item as a function of the full version: it is drawn with grayed text but
		/// stays enabled, so choosing it still runs its handler.
		/// </summary>
		public void SetDEMOMenuItem(MenuItem item)
		{
			ItemInfo info = GetInfo(GetMenuItem(item));
			info.Demo = true;
			info.ExtEnable = true;
			Attach(item, true);
		}

		/// <summary>
		/// Selects the extender's own colors (true) or the system menu colors (false) for an item,
		/// and ends a DEMO mark.
		/// </summary>
		public void SetCustomColors(MenuItem item, bool customColors)
		{
			ItemInfo info = GetInfo(GetMenuItem(item));
			info.CustomColors = customColors;
			info.Demo = false;
		}

		/// <summary>
		/// Hands an item back to the standard menu drawing and forgets it.
		/// </summary>
		public void Remove(MenuItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (items.Contains(item))
			{
				Attach(item, false);
				items.Remove(item);
			}
		}

		/// <summary>
		/// Hands every item back to the standard menu drawing.
		/// </summary>
		public void Clear()
		{
			foreach (MenuItem item in new ArrayList(items.Keys))
			{
				Remove(item);
			}
		}
		#endregion

		#region Helpers
		private static MenuItem GetMenuItem(IComponent component)
		{
			if (component == null)
				throw new ArgumentNullException("component");

			MenuItem item = component as MenuItem;
			if (item == null)
				throw new ArgumentException("The component is not a menu item.", "component");
			return item;
		}

		private ItemInfo GetInfo(MenuItem item)
		{
			ItemInfo info = (ItemInfo)items[item];
			if (info == null)
			{
				info = new ItemInfo();
				items[item] = info;
			}
			return info;
		}

		/// <summary>
		/// Subscribes to or leaves the drawing events of an item; the handlers are removed
		/// first so an item is never handled twice.
		/// </summary>
		private void Attach(MenuItem item, bool attach)
		{
			item.MeasureItem -= new MeasureItemEventHandler(OnMeasureItem);
			item.DrawItem -= new DrawItemEventHandler(OnDrawItem);
			if (attach)
			{
				item.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
				item.DrawItem += new DrawItemEventHandler(OnDrawItem);
			}
			item.OwnerDraw = attach;
		}

		private int IconColumnWidth
		{
			get
			{
				int imageWidth = imageList != null ? imageList.ImageSize.Width : SystemInformation.MenuCheckSize.Width;
				return imageWidth + 2 * IconMargin + 2;
			}
		}

		private static string GetShortcutText(MenuItem item)
		{
			if (item.Shortcut == Shortcut.None || !item.ShowShortcut)
				return string.Empty;
			return TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)item.Shortcut);
		}

		private static bool IsSeparator(MenuItem item)
		{
			return item.Text == "-";
		}
		#endregion

		#region Drawing
		private void OnMeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			if (IsSeparator(item))
			{
				e.ItemHeight = SeparatorHeight;
				e.ItemWidth = 0;
				return;
			}

			Font baseFont = ItemFont;
			Font itemFont = item.DefaultItem ? new Font(baseFont, FontStyle.Bold) : baseFont;
			try
			{
				Size text = TextRenderer.MeasureText(e.Graphics, item.Text, itemFont, Size.Empty, TextFormatFlags.SingleLine);
				string shortcut = GetShortcutText(item);
				int width = IconColumnWidth + TextGap + text.Width + SubmenuArrowWidth;
				if (shortcut.Length > 0)
				{
					width += ShortcutGap + TextRenderer.MeasureText(e.Graphics, shortcut, itemFont, Size.Empty, TextFormatFlags.SingleLine).Width;
				}
				int imageHeight = imageList != null ? imageList.ImageSize.Height : 0;
				e.ItemWidth = width;
				e.ItemHeight = Math.Max(text.Height + 4, imageHeight + 2 * IconMargin);
			}
			finally
			{
				if (itemFont != baseFont)
					itemFont.Dispose();
			}
		}

		private void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			ItemInfo info = GetInfo(item);
			Graphics g = e.Graphics;
			Rectangle bounds = e.Bounds;
			bool selected = (e.State & DrawItemState.Selected) != 0 && item.Enabled;
			int iconWidth = IconColumnWidth;

			// background, with the light icon band of the extender's own colors
			g.FillRectangle(SystemBrushes.Menu, bounds);
			if (info.CustomColors)
			{
				g.FillRectangle(SystemBrushes.ControlLight, bounds.Left, bounds.Top, iconWidth, bounds.Height);
			}

			if (IsSeparator(item))
			{
				int y = bounds.Top + bounds.Height / 2;
				g.DrawLine(SystemPens.ControlDark, bounds.Left + iconWidth + TextGap, y, bounds.Right, y);
				return;
			}

			if (selected)
			{
				Rectangle highlight = new Rectangle(bounds.Left, bounds.Top, bounds.Width - 1, bounds.Height - 1);
				if (info.CustomColors)
				{
					using (Brush brush = new SolidBrush(Color.FromArgb(64, SystemColors.Highlight)))
					{
						g.FillRectangle(brush, highlight);
					}
					g.DrawRectangle(SystemPens.Highlight, highlight);
				}
				else
				{
					g.FillRectangle(SystemBrushes.Highlight, bounds);
				}
			}

			// icon, or the check mark when the item has no icon
			Rectangle iconBounds = new Rectangle(bounds.Left + IconMargin, bounds.Top, iconWidth - 2 * IconMargin, bounds.Height);
			if (imageList != null && info.ImageIndex >= 0 && info.ImageIndex < imageList.Images.Count)
			{
				Image image = imageList.Images[info.ImageIndex];
				int x = iconBounds.Left + (iconBounds.Width - image.Width) / 2;
				int y = iconBounds.Top + (iconBounds.Height - image.Height) / 2;
				if (item.Enabled)
					g.DrawImage(image, x, y, image.Width, image.Height);
				else
					ControlPaint.DrawImageDisabled(g, image, x, y, SystemColors.Menu);
				if (item.Checked)
					g.DrawRectangle(SystemPens.Highlight, x - 2, y - 2, image.Width + 3, image.Height + 3);
			}
			else if (item.Checked)
			{
				Size check = SystemInformation.MenuCheckSize;
				ControlPaint.DrawMenuGlyph(g,
					new Rectangle(iconBounds.Left + (iconBounds.Width - check.Width) / 2, iconBounds.Top + (iconBounds.Height - check.Height) / 2, check.Width, check.Height),
					item.RadioCheck ? MenuGlyph.Bullet : MenuGlyph.Checkmark,
					selected && !info.CustomColors ? SystemColors.HighlightText : SystemColors.MenuText,
					Color.Transparent);
			}

			// text and shortcut
			Color textColor;
			if (!item.Enabled || info.Demo)
				textColor = SystemColors.GrayText;
			else if (selected && !info.CustomColors)
				textColor = SystemColors.HighlightText;
			else
				textColor = SystemColors.MenuText;

			TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
			if ((e.State & DrawItemState.NoAccelerator) != 0)
				flags |= TextFormatFlags.HidePrefix;
			Rectangle textBounds = Rectangle.FromLTRB(bounds.Left + iconWidth + TextGap, bounds.Top, bounds.Right - SubmenuArrowWidth, bounds.Bottom);

			Font baseFont = ItemFont;
			Font itemFont = item.DefaultItem ? new Font(baseFont, FontStyle.Bold) : baseFont;
			try
			{
				TextRenderer.DrawText(g, item.Text, itemFont, textBounds, textColor, flags);
				string shortcut = GetShortcutText(item);
				if (shortcut.Length > 0)
				{
					TextRenderer.DrawText(g, shortcut, itemFont, textBounds, textColor, flags | TextFormatFlags.Right | TextFormatFlags.NoPrefix);
				}
			}
			finally
			{
				if (itemFont != baseFont)
					itemFont.Dispose();
			}
		}
		#endregion
	}
}
