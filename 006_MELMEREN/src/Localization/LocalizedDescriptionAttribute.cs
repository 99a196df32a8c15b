using System;
using System.ComponentModel;

namespace MELMEREN.Localization
{
	/// <summary>
	/// Localized version of the description attribute used for properties and enumerations.
	/// </summary>
    [AttributeUsage(AttributeTargets.All)]
	sealed class LocalizedDescriptionAttribute : DescriptionAttribute
	{
        /// <summary>
        /// usedVersion starts at 0 and currentVersion at 1, so the first read always loads the
        /// localized text.
        /// </summary>
        ulong usedVersion;
        static ulong currentVersion;
        readonly string descriptionKey;
        
        static LocalizedDescriptionAttribute()
        {
            currentVersion = 1;
            LocalizationManager.CurrentUICultureChanged += new EventHandler(LocalizationManager_CurrentUICultureChanged);
        }

		/// <summary>
		/// Initializes a localized version of the description attribute
		/// with the specified description.
		/// </summary>
		/// <param name="description">Description of an attribute.</param>
		public LocalizedDescriptionAttribute(string description) : base(description)
		{
            descriptionKey = description;
        }

        /// <summary>
        /// Gets the description stored in this attribute.
        /// </summary>
        /// <returns>The description of the DescriptionAttribute.</returns>
        public override string Description
        {
            get
            {
                // The description is reloaded lazily on the first read after each culture change.
                if (currentVersion != usedVersion)
                {
                    usedVersion = currentVersion;
                    // The lookup key is the description passed to the constructor, and the
                    // result replaces DescriptionValue.
                    DescriptionValue = LocalizationManager.GetString(descriptionKey, false);
                }

                return base.Description;
            }
        }

        private static void LocalizationManager_CurrentUICultureChanged(object sender, EventArgs e)
        {
            // Bumping the shared version makes every instance reload on its next read.
            currentVersion++;
        }
	}
}
