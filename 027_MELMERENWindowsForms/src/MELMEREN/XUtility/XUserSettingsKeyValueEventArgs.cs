using System;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Names the value of a settings key that changed. A null name stands for every value of the
	/// key.
	/// </summary>
	public class XUserSettingsKeyValueEventArgs : EventArgs
	{
		private readonly XUserSettings.Key key;
		private readonly string name;

		public XUserSettingsKeyValueEventArgs(XUserSettings.Key key, string name)
		{
			this.key = key;
			this.name = name;
		}

		/// <summary>
		/// The key that holds the value.
		/// </summary>
		public XUserSettings.Key Key
		{
			get { return this.key; }
		}

		/// <summary>
		/// The name of the value, or null for all of them.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}
	}
}
