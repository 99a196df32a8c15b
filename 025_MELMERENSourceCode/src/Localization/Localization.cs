/*
 * Looks up the localized display text for a parameter name through LocalizationManager and falls
 * back to the trimmed name itself.
 */
using System;
using System.Globalization;
using MELMEREN.Localization;

namespace MELMEREN.SourceCode.Localization
{
	public class Localization
	{
		private Localization()
		{
		}

		public static string GetLocalizedParameterName(string paramName)
		{
			if(paramName == null)
			{
				return string.Empty;
			}

			paramName = paramName.Trim();

			if(paramName.Length == 0)
			{
				return string.Empty;
			}

			// For example, " Count " tries the key ending "Parameters.Count", then the one ending
			// "Parameters.count", and otherwise returns "Count".
			string localizedName = LocalizationManager.GetString("MELMEREN.SourceCode.UserData.Parameters." + paramName, false);
			if(localizedName == null)
			{
				localizedName = LocalizationManager.GetString("MELMEREN.SourceCode.UserData.Parameters." + paramName.ToLower(CultureInfo.InvariantCulture), false);
				if(localizedName == null)
				{
					return paramName;
				}
			}

			return localizedName;
		}
	}
}
