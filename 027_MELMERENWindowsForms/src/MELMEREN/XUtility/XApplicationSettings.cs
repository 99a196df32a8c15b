using System;
using System.Configuration;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Switches set for the whole application in the appSettings section of its configuration
	/// file, as opposed to the per-user <see cref="XUserSettings"/>.
	/// </summary>
	public sealed class XApplicationSettings
	{
		private XApplicationSettings()
		{
		}

		/// <summary>
		/// The appSettings entry <paramref name="name"/> read as "true" or "false", or
		/// <paramref name="defaultValue"/> when it is missing or not a flag.
		/// </summary>
		public static bool GetBoolean(string name, bool defaultValue)
		{
			bool result;
			return bool.TryParse(ConfigurationManager.AppSettings[name], out result) ? result : defaultValue;
		}
	}
}
