using System;
using System.ComponentModel;

namespace MELMEREN.Localization
{
    /// <summary>
    /// Localized version of the display name attribute for properties and enumerations.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// usedVersion starts at 0 and currentVersion at 1, so the first read always loads the
        /// localized name.
        /// </summary>
        ulong usedVersion;
        static ulong currentVersion;

        /// <summary>
        /// Initializes the attribute with the specified name.
        /// </summary>
        /// <param name="name">Name of the display name.</param>
        public LocalizedDisplayNameAttribute(string name) : base(name)
        {
            corValue = name;
        }

        string corValue;

        /// <summary>
        /// Display name based on the current culture.
        /// </summary>
        /// <returns>The display name in the current language.</returns>
        public override string DisplayName {
            get {
                // The name is refetched lazily on the first read after each culture change, not
                // when the event fires.
                if (currentVersion != usedVersion) {
                    usedVersion = currentVersion;
                    DisplayNameValue = LocalizationManager.GetString("MELMEREN.Localization.LocalizedDisplayNameAttributes." + corValue, false);
                }

                return base.DisplayName;
            }
        }

        static LocalizedDisplayNameAttribute()
        {
            currentVersion = 1;
            // The handler is attached to a static event once per type, so instances never need to
            // unsubscribe.
            LocalizationManager.CurrentUICultureChanged += new EventHandler(LocalizationManager_CurrentUICultureChanged);
        }

        private static void LocalizationManager_CurrentUICultureChanged(object sender, EventArgs e)
        {
            // Incrementing invalidates every instance at once. A ulong cannot realistically wrap.
            currentVersion++;
        }
    }

}
