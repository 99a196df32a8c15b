/*
 * Saves this editor's settings to a key from the property service and loads them back.
 * LoadSettingsImpl reads each option, passing the option's current value as the default.
 * OnCommited writes every option after the base commit. The key is opened on first use, relative
 * to the service's root key, so the IPropertyService must be registered before the first load or
 * commit. The static DefaultPersistantSettings instance uses a fixed, writable key path.
 */
using MELMEREN.IDE.Services;
using static MELMEREN.XUtility.XUserSettings;
using MELMEREN.XUtility;
using System;
using System.Threading;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class PersistantBaltieEditorControlSettings : BaltieEditorControlSettings
	{
		private string key;

		/// <summary>
		/// Stays null until PropertyKey is first read, then caches the opened sub-key for the life
		/// of this instance.
		/// </summary>
		private Key propertyKey;

		private static BaltieEditorControlSettings defaultPersistantSettings;

		public static BaltieEditorControlSettings DefaultPersistantSettings
		{
			get
			{
				return defaultPersistantSettings;
			}
		}

		protected override void OnCommited()
		{
			base.OnCommited();
			// Runs after base.OnCommited so the values written here are the committed ones.
			PropertyKey.SetBooleanValue("CatchWholeBlock", CatchWholeBlock);
			PropertyKey.SetBooleanValue("ParenhesisesColoring", ParenhesisesColoring);
			PropertyKey.SetBooleanValue("ShowLineNumbers", ShowLineNumbers);
			PropertyKey.SetBooleanValue("StickCommands", StickCommands);
			PropertyKey.SetBooleanValue("AlwaysShowCharacterIndicies", AlwaysShowCharacterIndicies);
			PropertyKey.SetBooleanValue("EditAfterEditing", EditAfterEditing);
			PropertyKey.SetBooleanValue("DoNotUseGraphicCursors", DoNotUseGraphicCursors);
			PropertyKey.SetDoubleValue("Zoom", (double)Zoom);
			PropertyKey.SetBooleanValue("ShowAdvancedMembers", ShowAdvancedMembers);
			PropertyKey.SetBooleanValue("SmallFontsInIdentifiers", SmallFontsInIdentifiers);
		}

		protected override void LoadSettingsImpl()
		{
			base.LoadSettingsImpl();
			CatchWholeBlock = PropertyKey.GetBooleanValue("CatchWholeBlock", CatchWholeBlock);
			ParenhesisesColoring = PropertyKey.GetBooleanValue("ParenhesisesColoring", ParenhesisesColoring);
			ShowLineNumbers = PropertyKey.GetBooleanValue("ShowLineNumbers", ShowLineNumbers);
			AlwaysShowCharacterIndicies = PropertyKey.GetBooleanValue("AlwaysShowCharacterIndicies", AlwaysShowCharacterIndicies);
			StickCommands = PropertyKey.GetBooleanValue("StickCommands", StickCommands);
			DoNotUseGraphicCursors = PropertyKey.GetBooleanValue("DoNotUseGraphicCursors", DoNotUseGraphicCursors);
			EditAfterEditing = PropertyKey.GetBooleanValue("EditAfterEditing", EditAfterEditing);
			Zoom = PropertyKey.GetSingleValue("Zoom", Zoom);
			ShowAdvancedMembers = PropertyKey.GetBooleanValue("ShowAdvancedMembers", ShowAdvancedMembers);
			SmallFontsInIdentifiers = PropertyKey.GetBooleanValue("SmallFontsInIdentifiers", SmallFontsInIdentifiers);
		}

		static PersistantBaltieEditorControlSettings()
		{
			// Runs once, on first use of this class, so every caller shares one instance bound to
			// this path.
			defaultPersistantSettings = new PersistantBaltieEditorControlSettings("BaltieEditorControl/Settings", false);
		}

		private Key PropertyKey
		{
			get
			{
				object thisLock;
				// Locking on this lets concurrent first readers open the sub-key only once, though
				// every later read still takes the lock.
				Monitor.Enter(thisLock = this);
				try
				{
					if (propertyKey == null)
					{
						IPropertyService iPropertyService = (IPropertyService)XServiceManager.Services[typeof(IPropertyService)];
						// The stored key string is used as a path under the service's root key.
						propertyKey = iPropertyService.RootKey.OpenSubKey(key);
					}
				}
				finally
				{
					Monitor.Exit(thisLock);
				}
				return propertyKey;
			}
		}

		public PersistantBaltieEditorControlSettings(string key)
			: this(key, false)
		{
		}

		public PersistantBaltieEditorControlSettings(string key, bool isReadOnly)
			: base(isReadOnly)
		{
			// Rejecting null here makes the failure appear at construction instead of on the first
			// load or commit.
			if (key == null)
			{
				throw new ArgumentNullException("key");
			}
			this.key = key;
		}
	}
}
