/*
 * Fills a menu with predefined types grouped under namespace items. Each type item is owner-drawn
 * with an icon, its localized name and its full type name, and clicking it passes the type name to
 * the supplied delegate. The builder clears the root menu and takes the type list from the
 * argument or from the current template's settings. It uses the project service's current class as
 * the parent of each item's TypeReference. Each item resolves its type on first paint to look for
 * a toolbox bitmap, falling back to the class-browser icon service.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MELMEREN.XUtility;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Localization;
using MELMEREN.CodeCompletion;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class PredefinedTypeMenuBuilder
	{
		private PredefinedTypeMenuItemClicked handler;

		/// <summary>
		/// Bygger menyn.
		/// </summary>
		public PredefinedTypeMenuBuilder(Menu rootItem, PredefinedTypeMenuItemClicked handler) : this(rootItem, handler, null)
		{
		}

		public PredefinedTypeMenuBuilder(Menu rootItem, PredefinedTypeMenuItemClicked handler, string[] types)
		{
			if(rootItem == null)
			{
				throw new ArgumentNullException("rootItem");
			}

			if(handler == null)
			{
				throw new ArgumentNullException("handler");
			}

			// Existing items are discarded, so building twice on the same root replaces the menu
			// instead of appending to it.
			rootItem.MenuItems.Clear();
			IIconCodeProjectService projectService = (IIconCodeProjectService)XServiceManager.Services[typeof(IIconCodeProjectService)];
			
			// Hämta aktuell klass.
			MELMEREN.SourceCode.UserData.Class database = projectService.CurrentIconCodeClass;

			string currentNameSpace		= null;
			MenuItem currentNameSpaceItem = null;

			if(types == null)
			{
				// A null list falls back to the template's configured types; an empty array yields
				// an empty menu.
				types = projectService.CurrentTemplate.BaltieEditor.BaltieEditorSettings.PredefinedTypes.Types;
			}

			// Each name needs at least one dot, because with none LastIndexOf gives -1 and
			// Substring throws. A new namespace item starts only when the namespace differs from
			// the previous entry, so the list must be ordered by namespace to get one node per
			// namespace.
			foreach (string typeName in types)
			{
		
					// Ta bort mellanslag före och efter om det finns några.
				string type = typeName.Trim();
		
				// Hämta index till sista punkten.
				int pos = type.LastIndexOf('.');

				// Hämta namnrymden.
				string nameSpace = type.Substring(0, pos);
				
				if(nameSpace != currentNameSpace)
				{
					// Ny namnrymd. Skapa namnrymdsnoden.
					currentNameSpace		= nameSpace;
			
					// Namespace items get no click handler and no parent entity. Their localized
					// text must be non-empty, otherwise the item constructor throws
					// ArgumentNullException.
					currentNameSpaceItem = new PredefinedTypeMenuItem(null, nameSpace, LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedTypes." + nameSpace), null);

					rootItem.MenuItems.Add(currentNameSpaceItem);
				}
		
				currentNameSpaceItem.MenuItems.Add(new PredefinedTypeMenuItem(database, type, LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedTypes." + type), new EventHandler(predefinedTypes_Clicked)));
				
			}
			
			// Stored after the items are built; clicks can only arrive later through
			// predefinedTypes_Clicked, which forwards the clicked item's normalized TypeName.
			this.handler = handler;
		}


		private void predefinedTypes_Clicked(object sender, EventArgs e)
		{
			handler(((PredefinedTypeMenuItem)sender).TypeName);
		}

		private class PredefinedTypeMenuItem : MenuItem
		{
			string typeName;
			string localizedName;

			private static Font nameFont;
			private static Font typeFont;

			private static StringFormat sf;
		
			private static MELMEREN.IDE.Services.IClassBrowserIconService classIconService;
			private MELMEREN.CodeCompletion.IHasCodeCompletionClassification obj;

			private Image itemBitmap;
		
			private TypeReference typeReference;

			public string TypeName
			{
				get{return typeName;}
				set
				{
					if(value != typeName)
					{
						typeName = value;
					}
				}
			}

			/// <summary>
			/// Fonts, string format and icon service are created once and shared by every item.
			/// </summary>
			static PredefinedTypeMenuItem()
			{
				// Skapa nödvändiga resurser.
				nameFont = XFontUtility.CreateFont(SystemInformation.MenuFont, FontStyle.Bold);
				sf = new StringFormat();
				sf.LineAlignment = StringAlignment.Center;
				typeFont	= XFontUtility.CreateFont(SystemInformation.MenuFont, FontStyle.Regular);
				
				// Hämta ikonservicen.
				classIconService = (MELMEREN.IDE.Services.IClassBrowserIconService)XServiceManager.Services[typeof(MELMEREN.IDE.Services.IClassBrowserIconService)];
			}

			/// <summary>
			/// Cleared on the first paint so the type resolution runs only once per item; later
			/// paints reuse the itemBitmap result, even when that is null.
			/// </summary>
			bool parse = true;

			public PredefinedTypeMenuItem(LanguageEntity parent, string typeName, string localizedName, EventHandler handler) : base("", handler)
			{
				if(typeName == null)
				{
					throw new ArgumentNullException("typeName");
				}
				
				if(localizedName == null || localizedName.Length == 0)
				{
					throw new ArgumentNullException("localizedName");
				}
				
				// Ersätt #-tecken med punkt och ta bort mellanslag.
				this.typeName = typeName.Replace("#", ".").Trim();
				this.localizedName = localizedName;
				this.OwnerDraw = true;

				typeReference = new TypeReference(parent, this.typeName);
			}

			protected override void OnMeasureItem(MeasureItemEventArgs e)
			{
				base.OnMeasureItem (e);
				
				// Mät upp storleken på texten.
				Size nameSize = MELMEREN.Win32.Utilities.GDIMeasureText(e.Graphics, nameFont, localizedName, Size.Empty, MELMEREN.Win32.Utilities.DrawTextFlags.DT_VCENTER);


				// Height is the bold font's height plus 8. Width is the bold name width plus 40
				// for icon and margins, plus the regular-font width of "  -  " and the type name,
				// matching what OnDrawItem paints.
				e.ItemHeight = nameFont.Height + 8;
				e.ItemWidth = nameSize.Width + 40;

				e.ItemWidth += MELMEREN.Win32.Utilities.GDIMeasureText(e.Graphics, typeFont, "  -  " + typeName, Size.Empty, MELMEREN.Win32.Utilities.DrawTextFlags.DT_VCENTER).Width;

			}

			protected override void OnDrawItem(DrawItemEventArgs e)
			{
				e.DrawBackground();

				Rectangle rect = e.Bounds;
				
				if(parse && typeReference != null)
				{
					parse = false;
					typeReference.CodeCompletionResolve();
					ICodeCompletionObjectResolution resolution = typeReference.CodeCompletionResolve();

					// A bitmap is used only when the resolution is non-empty and consistently
					// classified, and its representant is a reflected type declaration with a
					// system Type carrying a ToolboxBitmap resource.
					if(resolution.Count > 0 && resolution.IsClassificationConsistent)
					{
						MELMEREN.SourceCode.ReflectedData.TypeDeclaration p = resolution.Representant.Object.UnderlyingObject as MELMEREN.SourceCode.ReflectedData.TypeDeclaration;
						if(p != null)
						{
							Type systype = p.InternalSystemType;
							if(systype != null)
							{
								itemBitmap = ToolboxBitmapAttribute.GetImageFromResource(systype, null, false);
							}
						}
							
					}
				}
				
				
				

				// Without a toolbox bitmap, the icon service supplies an index: from obj when it
				// is set, otherwise the namespace icon. An index of -1 draws no icon.
				if(itemBitmap == null)
				{
					int imageIndex = -1;
				
					if(obj != null)
					{
						imageIndex = classIconService.GetIcon(obj);
					}
					else
					{
						imageIndex = classIconService.NamespaceIndex;
					}

					if(imageIndex != -1)
					{
						// The icon is centered vertically from the image list's height. A 24-pixel
						// row and 16-pixel images give an offset of (24 - 16) / 2 = 4.
						classIconService.ImageList.Draw(e.Graphics, e.Bounds.X + 5, e.Bounds.Y + (e.Bounds.Height - classIconService.ImageList.ImageSize.Height)/2, imageIndex);
					}
				}
				else
				{
					e.Graphics.DrawImage(itemBitmap, e.Bounds.X + 5, e.Bounds.Y + (e.Bounds.Height - classIconService.ImageList.ImageSize.Height)/2);
				}
				
				// Backa lite så texten inte hamnar på ikonen.
				rect.Width -= 10;
				// Text starts 28 pixels right of the item edge, past the icon drawn at X + 5.
				rect.X += 28;


				MELMEREN.Win32.Utilities.GDIDrawText(e.Graphics, nameFont, localizedName, rect, e.ForeColor, MELMEREN.Win32.Utilities.DrawTextFlags.DT_SINGLELINE | MELMEREN.Win32.Utilities.DrawTextFlags.DT_VCENTER);
				SizeF size = e.Graphics.MeasureString(localizedName, nameFont);

				// Moves the rectangle past the bold name so the type name follows it on the same
				// line.
				rect.Width -= (int)size.Width;
				rect.X += (int)size.Width;

				// Selected items draw the type name in the item's foreground color; otherwise it
				// is drawn in a darkened gray.
				MELMEREN.Win32.Utilities.GDIDrawText(e.Graphics, typeFont, "  -  " + typeName, rect, (e.State & DrawItemState.Selected) != 0 ? e.ForeColor : ControlPaint.Dark(Color.DarkGray), MELMEREN.Win32.Utilities.DrawTextFlags.DT_SINGLELINE | MELMEREN.Win32.Utilities.DrawTextFlags.DT_VCENTER);

			}
		}
	
	}
}
