using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.Win32;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The current user's settings: a tree of named keys holding string, number, flag and string
	/// list values. The tree is read from its storage when a key is first opened and written back
	/// by <see cref="Save"/>, which also runs when the process exits.
	/// <para>By default the settings are kept in the file UserSettings.xml in <see cref="FilePath"/>;
	/// with <see cref="XStorageType.SettingsRegistry"/> they are kept in the current user's
	/// registry under Software\MELMEREN.</para>
	/// </summary>
	public sealed class XUserSettings
	{
		#region Nested types

		/// <summary>
		/// Where the settings are kept.
		/// </summary>
		public enum XStorageType
		{
			/// <summary>An XML file in the user's settings folder.</summary>
			SettingsFile,
			/// <summary>The current user's registry.</summary>
			SettingsRegistry
		}

		/// <summary>
		/// A settings key: named values and named subkeys. Names ignore case, like registry names.
		/// Opening the same path again gives the same key, so handlers of
		/// <see cref="KeyValueChanged"/> see every change made through any caller.
		/// </summary>
		public sealed class Key
		{
			private readonly Dictionary<string, Key> subKeys = new Dictionary<string, Key>(StringComparer.OrdinalIgnoreCase);
			// Each value is a string or, for string lists, a string[].
			private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

			internal Key()
			{
			}

			/// <summary>
			/// Raised after a value of this key has changed, with the value's name. Setting a value
			/// to what it already is raises nothing.
			/// </summary>
			public event XUserSettingsKeyValueEventHandler KeyValueChanged;

			internal Dictionary<string, Key> SubKeys
			{
				get { return this.subKeys; }
			}

			internal Dictionary<string, object> Values
			{
				get { return this.values; }
			}

			/// <summary>
			/// The subkey at <paramref name="path"/>, whose levels are separated by backslashes, as
			/// in "Documents\Behavior". Missing keys are created.
			/// </summary>
			public Key OpenSubKey(string path)
			{
				if (path == null)
				{
					throw new ArgumentNullException("path");
				}
				lock (syncRoot)
				{
					Key key = this;
					foreach (string name in path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
					{
						Key subKey;
						if (!key.subKeys.TryGetValue(name, out subKey))
						{
							subKey = new Key();
							key.subKeys.Add(name, subKey);
						}
						key = subKey;
					}
					return key;
				}
			}

			/// <summary>
			/// The string value <paramref name="name"/>, or null when it is not set.
			/// </summary>
			public string GetValue(string name)
			{
				return Get(name) as string;
			}

			/// <summary>
			/// Sets the string value <paramref name="name"/>; null removes it.
			/// </summary>
			public void SetValue(string name, string value)
			{
				Set(name, value);
			}

			/// <summary>
			/// The string value <paramref name="name"/>, as <see cref="GetValue"/> and
			/// <see cref="SetValue"/>.
			/// </summary>
			public string this[string name]
			{
				get { return GetValue(name); }
				set { SetValue(name, value); }
			}

			public bool GetBooleanValue(string name, bool defaultValue)
			{
				bool result;
				return bool.TryParse(GetValue(name), out result) ? result : defaultValue;
			}

			public void SetBooleanValue(string name, bool value)
			{
				Set(name, XmlConvert.ToString(value));
			}

			public int GetInt32Value(string name, int defaultValue)
			{
				int result;
				return int.TryParse(GetValue(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
			}

			public void SetInt32Value(string name, int value)
			{
				Set(name, value.ToString(CultureInfo.InvariantCulture));
			}

			public float GetSingleValue(string name, float defaultValue)
			{
				float result;
				return float.TryParse(GetValue(name), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
			}

			public void SetDoubleValue(string name, double value)
			{
				Set(name, value.ToString("R", CultureInfo.InvariantCulture));
			}

			/// <summary>
			/// A new collection with the items of the list value <paramref name="name"/>, or
			/// <paramref name="defaultValue"/> when it is not set.
			/// </summary>
			public StringCollection GetStringCollectionValue(string name, StringCollection defaultValue)
			{
				string[] items = Get(name) as string[];
				if (items == null)
				{
					return defaultValue;
				}
				StringCollection result = new StringCollection();
				result.AddRange(items);
				return result;
			}

			/// <summary>
			/// Stores a copy of the items as the list value <paramref name="name"/>; null removes it.
			/// </summary>
			public void SetStringCollectionValue(string name, StringCollection value)
			{
				string[] items = null;
				if (value != null)
				{
					items = new string[value.Count];
					value.CopyTo(items, 0);
				}
				Set(name, items);
			}

			private object Get(string name)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				lock (syncRoot)
				{
					object value;
					this.values.TryGetValue(name, out value);
					return value;
				}
			}

			/// <summary>
			/// The handlers run outside the lock, so they may read and write settings themselves.
			/// </summary>
			private void Set(string name, object value)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				lock (syncRoot)
				{
					object old;
					this.values.TryGetValue(name, out old);
					if (ValueEquals(old, value))
					{
						return;
					}
					if (value == null)
					{
						this.values.Remove(name);
					}
					else
					{
						this.values[name] = value;
					}
					modified = true;
				}
				XUserSettingsKeyValueEventHandler handler = KeyValueChanged;
				if (handler != null)
				{
					handler(this, new XUserSettingsKeyValueEventArgs(this, name));
				}
			}

			private static bool ValueEquals(object a, object b)
			{
				string[] listA = a as string[];
				string[] listB = b as string[];
				if (listA != null && listB != null)
				{
					if (listA.Length != listB.Length)
					{
						return false;
					}
					for (int index = 0; index < listA.Length; index++)
					{
						if (listA[index] != listB[index])
						{
							return false;
						}
					}
					return true;
				}
				return object.Equals(a, b);
			}
		}

		#endregion

		private const string SettingsFileName = "UserSettings.xml";
		private const string RegistryPath = @"Software\MELMEREN";

		private static readonly object syncRoot = new object();
		private static XStorageType storage = XStorageType.SettingsFile;
		// The whole tree, read on first use; null until then and after a change of storage.
		private static Key root;
		private static bool modified;

		static XUserSettings()
		{
			AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
		}

		private XUserSettings()
		{
		}

		/// <summary>
		/// Where the settings are kept. Changing it saves pending changes to the old storage and
		/// reads the settings again from the new one on the next <see cref="OpenKey"/>; keys opened
		/// before the change are no longer part of the settings.
		/// </summary>
		public static XStorageType Storage
		{
			get
			{
				lock (syncRoot)
				{
					return storage;
				}
			}
			set
			{
				lock (syncRoot)
				{
					if (value != storage)
					{
						Save();
						storage = value;
						root = null;
					}
				}
			}
		}

		/// <summary>
		/// The folder of the user's settings files.
		/// </summary>
		public static string FilePath
		{
			get { return XFilePathUtility.GetUserSettingsPath(); }
		}

		/// <summary>
		/// The top-level key <paramref name="name"/>, created when missing.
		/// </summary>
		public static Key OpenKey(string name)
		{
			lock (syncRoot)
			{
				if (root == null)
				{
					root = Load();
				}
				return root.OpenSubKey(name);
			}
		}

		/// <summary>
		/// The key name under which instances of <paramref name="type"/> keep their settings.
		/// </summary>
		public static string GetUserSettingsKeyName(Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			return type.FullName;
		}

		/// <summary>
		/// The key name under which <paramref name="value"/> keeps its settings: that of its type.
		/// </summary>
		public static string GetUserSettingsKeyName(object value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			return GetUserSettingsKeyName(value.GetType());
		}

		/// <summary>
		/// Writes the settings to their storage when anything has changed since they were read or
		/// last saved.
		/// </summary>
		public static void Save()
		{
			lock (syncRoot)
			{
				if (root == null || !modified)
				{
					return;
				}
				if (storage == XStorageType.SettingsRegistry)
				{
					using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
					{
						SaveToRegistry(root, registryKey);
					}
				}
				else
				{
					XmlWriterSettings settings = new XmlWriterSettings();
					settings.Indent = true;
					settings.Encoding = Encoding.UTF8;
					using (XmlWriter writer = XmlWriter.Create(Path.Combine(FilePath, SettingsFileName), settings))
					{
						writer.WriteStartElement("UserSettings");
						WriteKey(root, writer);
						writer.WriteEndElement();
					}
				}
				modified = false;
			}
		}

		private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			try
			{
				Save();
			}
			catch (Exception exception)
			{
				ErrorReportingLogger.ReportNonfatalException(exception);
			}
		}

		/// <summary>
		/// A damaged settings file is reported and replaced by empty settings on the next save.
		/// </summary>
		private static Key Load()
		{
			Key key = new Key();
			if (storage == XStorageType.SettingsRegistry)
			{
				using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(RegistryPath))
				{
					if (registryKey != null)
					{
						LoadFromRegistry(key, registryKey);
					}
				}
			}
			else
			{
				string fileName = Path.Combine(FilePath, SettingsFileName);
				if (File.Exists(fileName))
				{
					try
					{
						XmlDocument document = new XmlDocument();
						document.XmlResolver = null;
						document.Load(fileName);
						ReadKey(key, document.DocumentElement);
					}
					catch (XmlException exception)
					{
						ErrorReportingLogger.ReportNonfatalException(exception);
						key = new Key();
					}
				}
			}
			modified = false;
			return key;
		}

		#region XML file

		// <Key Name="..."> holds <Value Name="...">text</Value>, <Value Name="..." Type="List">
		// with one <Item> per string, and nested <Key> elements.
		private static void WriteKey(Key key, XmlWriter writer)
		{
			foreach (KeyValuePair<string, object> value in key.Values)
			{
				writer.WriteStartElement("Value");
				writer.WriteAttributeString("Name", value.Key);
				string[] items = value.Value as string[];
				if (items != null)
				{
					writer.WriteAttributeString("Type", "List");
					foreach (string item in items)
					{
						writer.WriteElementString("Item", item);
					}
				}
				else
				{
					writer.WriteString((string)value.Value);
				}
				writer.WriteEndElement();
			}
			foreach (KeyValuePair<string, Key> subKey in key.SubKeys)
			{
				writer.WriteStartElement("Key");
				writer.WriteAttributeString("Name", subKey.Key);
				WriteKey(subKey.Value, writer);
				writer.WriteEndElement();
			}
		}

		private static void ReadKey(Key key, XmlElement element)
		{
			foreach (XmlNode node in element.ChildNodes)
			{
				XmlElement child = node as XmlElement;
				if (child == null)
				{
					continue;
				}
				string name = child.GetAttribute("Name");
				if (child.Name == "Key")
				{
					Key subKey = new Key();
					ReadKey(subKey, child);
					key.SubKeys[name] = subKey;
				}
				else if (child.Name == "Value")
				{
					if (child.GetAttribute("Type") == "List")
					{
						List<string> items = new List<string>();
						foreach (XmlNode item in child.SelectNodes("Item"))
						{
							items.Add(item.InnerText);
						}
						key.Values[name] = items.ToArray();
					}
					else
					{
						key.Values[name] = child.InnerText;
					}
				}
			}
		}

		#endregion

		#region Registry

		// Strings are REG_SZ values and string lists REG_MULTI_SZ values.
		private static void SaveToRegistry(Key key, RegistryKey registryKey)
		{
			foreach (string name in registryKey.GetValueNames())
			{
				if (!key.Values.ContainsKey(name))
				{
					registryKey.DeleteValue(name, false);
				}
			}
			foreach (KeyValuePair<string, object> value in key.Values)
			{
				registryKey.SetValue(value.Key, value.Value, value.Value is string[] ? RegistryValueKind.MultiString : RegistryValueKind.String);
			}
			foreach (KeyValuePair<string, Key> subKey in key.SubKeys)
			{
				using (RegistryKey registrySubKey = registryKey.CreateSubKey(subKey.Key))
				{
					SaveToRegistry(subKey.Value, registrySubKey);
				}
			}
		}

		private static void LoadFromRegistry(Key key, RegistryKey registryKey)
		{
			foreach (string name in registryKey.GetValueNames())
			{
				object value = registryKey.GetValue(name);
				key.Values[name] = value is string[] ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			foreach (string name in registryKey.GetSubKeyNames())
			{
				using (RegistryKey registrySubKey = registryKey.OpenSubKey(name))
				{
					Key subKey = new Key();
					LoadFromRegistry(subKey, registrySubKey);
					key.SubKeys[name] = subKey;
				}
			}
		}

		#endregion
	}
}
