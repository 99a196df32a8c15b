using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Handles <see cref="XUserSettings.Key.KeyValueChanged"/>.
	/// </summary>
	public delegate void XUserSettingsKeyValueEventHandler(object sender, XUserSettingsKeyValueEventArgs e);
}
