/*
 * Gives display names for colors. InitializeService builds a table that maps an ARGB value to a
 * localized name, covering the non-system known colors that have a localized string, and
 * SupportedNames returns those names sorted. GetColorName tries three sources in order: a
 * localized name looked up by known color, the table entry for the color's ARGB value, and finally
 * a brace-wrapped list of the color's components. SupportedNames and the table lookup in
 * GetColorName need InitializeService to have run first.
 */
using System;
using System.Collections;
using System.Drawing;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;

namespace MELMEREN.IDE.Services
{
	internal class ColorNameService : AbstractXService, IColorNameService
	{
		/// <summary>
		/// Keys are ARGB ints and values are localized name strings; the table stays null until
		/// InitializeService runs.
		/// </summary>
		Hashtable colors;

		public override bool IsInitialized
		{
			get
			{
				return this.colors != null;
			}
		}

		public override void InitializeService()
		{
			lock (this)
			{
				Array allColorValues = Enum.GetValues(typeof(KnownColor));
				this.colors = new Hashtable(allColorValues.Length);
				KnownColor[] values = (KnownColor[]) allColorValues;

				foreach (KnownColor knownColor in values) 
				{
					Color systemColor = Color.FromKnownColor(knownColor);
					// System colors are skipped, so the table and SupportedNames hold only fixed
					// named colors.
					if (systemColor.IsSystemColor)
					{
						continue;
					}


					// Several known colors share one ARGB value, such as Aqua and Cyan, so only
					// the first one enumerated that also has a localized string takes the slot;
					// without this check Hashtable.Add would throw on the duplicate key.
					if (this.colors.Contains(Color.FromKnownColor(knownColor).ToArgb()))
					{
						continue;
					}

					string localizedString = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.IDE.Services.ColorNameService." + knownColor, false);
					if (localizedString != null)
					{
						this.colors.Add(Color.FromKnownColor(knownColor).ToArgb(), localizedString);
					}
				}
			}
		}
		
		public string[] SupportedNames
		{
			get
			{
				string[] sortedColors = new string[this.colors.Values.Count];
				this.colors.Values.CopyTo(sortedColors, 0);

				Array.Sort(sortedColors);

				return sortedColors;
			}
		}

		public string GetColorName(KnownColor knownColor)
		{
			return GetColorName(Color.FromKnownColor(knownColor));
		}
		public string GetColorName(Color color)
		{
			lock (this)
			{
				if (color.IsKnownColor || color.IsSystemColor || color.IsNamedColor)
				{
					string result = MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.IDE.Services.ColorNameService." + color.ToKnownColor(), false);
					if (result != null)
					{
						return result;
					}
				}
				// Colors built from raw ARGB values end up here, and the Hashtable indexer yields
				// null for a missing key.
				string finalName = (string) this.colors[color.ToArgb()];

				if (finalName != null)
				{
					return finalName;
				}

				// Opaque colors leave out alpha: ARGB (255, 10, 20, 30) gives "{R = 10,G = 20,B =
				// 30}", while alpha 128 gives "{A = 128,R = 10,G = 20,B = 30}"; the doubled braces
				// print as literal braces.
				if (color.A == 255)
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{R = {0},G = {1},B = {2}}}", color.R, color.G, color.B);
				}
				else
				{
					return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{A = {0},R = {1},G = {2},B = {3}}}", color.A, color.R, color.G, color.B);
				}
			}
		}
	}
}
