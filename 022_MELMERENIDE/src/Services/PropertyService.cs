/*
 * Opens the root settings key that other IDE services build on. Its name comes from a
 * PropertyServiceKeyAttribute on the entry assembly, or from a fixed default. The key field is the
 * only state: InitializeService sets it, Dispose clears it, and RootKey, IsInitialized and
 * IsDisposed read it.
 */
using System;
using System.Reflection;

using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	[AttributeUsage(AttributeTargets.Assembly)]
	public class PropertyServiceKeyAttribute : Attribute
	{
		/// <summary>
		/// XUserSettings derives the key name from the type, and that name still passes through the
		/// null check in KeyName.
		/// </summary>
		public PropertyServiceKeyAttribute(Type xUserSettingsType) : 
			this(XUserSettings.GetUserSettingsKeyName(xUserSettingsType))
		{
		}

		private string keyName = string.Empty;
		public PropertyServiceKeyAttribute(string keyName) 
		{
			KeyName = keyName;
		}

		public string KeyName 
		{
			get 
			{
				return keyName;
			}
			set 
			{
				if (value == null)
					throw new ArgumentNullException();
				keyName = value;
			}
		}
	}

	/// <summary>
	/// Dienst für Einstellungen.
	/// <para>Zur Verwendung des IPropertyServices ist es notwendig das Attribut PropertyServiceKeyAttribute in der applikationsdefinitiven AssemblyInfo.cs zu definieren.</para>
	/// </summary>
	class PropertyService :	IPropertyService
	{
		private XUserSettings.Key key;

		public XUserSettings.Key RootKey { get { return key; } }
		[Obsolete("Use RootKey instead of this parameter-less method."), System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public XUserSettings.Key GetPropertyKey() { return key; }

		public bool IsDisposed { get { return key == null; } }
		public void InitializeService()
		{
			Assembly a = Assembly.GetEntryAssembly();
			// GetEntryAssembly returns null when the process was started from unmanaged code,
			// which leads to the fallback name. The attribute's name is used only when exactly one
			// is found.
			object[] customAttributes = a != null ? a.GetCustomAttributes(typeof(PropertyServiceKeyAttribute), false) : null;
			// If no <PropertyServiceKeyAttribute> has been defined, the following key will be used:
			string rootKeyName = customAttributes != null && customAttributes.Length == 1 ? ((PropertyServiceKeyAttribute)customAttributes[0]).KeyName :
				"MELMEREN.IDE.Services.PropertyService";
			this.key = XUserSettings.OpenKey(rootKeyName);
		}

		public bool IsInitialized { get { return key != null; } }
		public void Dispose() { key = null; }
	}
}
