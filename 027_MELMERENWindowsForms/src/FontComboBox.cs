using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// A drop-down list of the installed font families, sorted by name.
	/// </summary>
	public class FontComboBox : ComboBox
	{
		public FontComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Sorted = true;
			foreach (FontFamily family in FontFamily.Families)
			{
				Items.Add(family.Name);
			}
		}

		/// <summary>
		/// The selected family, or null when none is selected. Setting a family that is not in the
		/// list clears the selection.
		/// </summary>
		public FontFamily SelectedFontFamily
		{
			get
			{
				string name = SelectedItem as string;
				return name == null ? null : new FontFamily(name);
			}
			set
			{
				SelectedIndex = value == null ? -1 : Items.IndexOf(value.Name);
			}
		}
	}
}
