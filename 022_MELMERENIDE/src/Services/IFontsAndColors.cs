using System;
using System.Drawing;
using System.Collections;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Services
{
	#region IFontsAndColorsItem interface
	/// <summary>
	/// This interface provides access to the individual Fonts and
	/// Colors items and their properties.
	/// </summary>
	public interface IFontsAndColorsItem
	{
		/// <summary>
		/// This event is raised when the style is changed.
		/// </summary>
		event EventHandler StyleChanged;

		/// <summary>
		/// This event is raised when the localized name has been changed.
		/// </summary>
		event EventHandler LocalizedNameChanged;

		/// <summary>
		/// The name of the item.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The localized name of the item.
		/// </summary>
		string LocalizedName { get; set; }

		/// <summary>
		/// The foreground color of the item.
		/// </summary>
		Color ForeColor { set; get; }

		/// <summary>
		/// The background color of the item.
		/// </summary>
		Color BackColor { set; get; }

		/// <summary>
		/// The font of the item.
		/// </summary>
		Font Font{ set; get; }
	
	}
	#endregion

	#region IFontsAndColorsCategory interface
	/// <summary>
	/// This interface provides access to the individual Fonts and
	/// Colors categories and their properties.
	/// </summary>
	public interface IFontsAndColorsCategory
	{
		/// <summary>
		/// This event is raised when the style is changed.
		/// </summary>
		event EventHandler StyleChanged;

		/// <summary>
		/// This event is raised when the localized name has been changed.
		/// </summary>
		event EventHandler LocalizedNameChanged;

		/// <summary>
		/// The name of the category.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The localized name of the category
		/// </summary>
		string LocalizedName { get; set; }

		/// <summary>
		/// The default foreground color of the items in
		/// the category.
		/// </summary>
		Color DefaultForeColor { get; set; }
		
		/// <summary>
		/// The default background color of the items in
		/// the category.
		/// </summary>
		Color DefaultBackColor { get; set; }

		/// <summary>
		/// The default font of the items in
		/// the category.
		/// </summary>
		Font DefaultFont { get; set; }
	
	}
	#endregion
	
	#region IFontsAndColorsService interface
	/// <summary>
	/// This interface describes the service that provides access to
	/// the default values for the Fonts and Colors panel such as 
	/// names of the categories, items, if they are localized,
	/// option browser display, foreground / background colors, bold / italic state.
	/// </summary>
	public interface IFontsAndColorsService : IXService
	{

		#region Retrieving Configuration
		/// <summary>
		/// This method returns all the categories that have been specified for
		/// the FontsAndColors.
		/// </summary>
		IEnumerable GetCategories();

		/// <summary>
		/// This method looks up for items within the category
		/// and returns an enumerator to access them individually
		/// </summary>
		IEnumerable GetFontAndColorItemsForCategory(string categoryName);

		/// <summary>
		/// This method gets specific FontAndColorItem, specified by the 
		/// category name and the font color item name.
		/// </summary>
		IFontsAndColorsItem GetFontAndColorItem(string categoryName,string fontAndColorName);

		/// <summary>
		/// This method gets a category with the specified name.
		/// </summary>
		IFontsAndColorsCategory GetCategory(string categoryName);
		#endregion // of Retrieving Configuration

		#region Adding Configuration
		/// <summary>
		/// This method creates a new item within the category (specfied by the 
		/// category name) which returns the IItem object corresponding to the
		/// new state. If the category is not found, it returns null.
		/// </summary>
		IFontsAndColorsItem AddFontAndColor(string categoryName,string fontAndColorName,string localizedName);
	
		/// <summary>
		/// This method creates a new category within the panel and
		/// returns the ICategory object corresponding to the new 
		/// category. If the category name is invalid, it returns null.
		/// </summary>
		IFontsAndColorsCategory AddCategory(string categoryName,string localizedName);

		/// <summary>
		/// This method needs to be called before any new categories
		/// or items are added to the PropertyPane.
		/// </summary>
		void BeginUpdate();

		/// <summary>
		/// This method needs to be called after any new categories or
		/// items are added to the PropertyPane. This method kicks off a
		/// redraw for the Pane.
		/// </summary>
		void EndUpdate();
		#endregion // of Adding and Removing Configuration
		

	}
	#endregion
}
