using System;
using System.ComponentModel;

namespace MELMEREN.Localization
{
    /// <summary>
    /// Localized version of the category used for properties and propety grids.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Initializes a localized version of the category attribute with the
        /// specified name.
        /// </summary>
        /// <param name="category">Name of the category.</param>
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// Override of the base class GetLocalizedString.
        /// </summary>
        /// <param name="value">Name of the category given in the constructor.</param>
        /// <returns>Localized string. The key is compined of "MELMEREN.Localization.LocalizedCategoryAttributes." and
        /// the value given in the contructor.</returns>
        protected override string GetLocalizedString(string value)
        {
            // The key is this fixed prefix plus the category name. The false argument is passed
            // through unchanged to LocalizationManager.GetString.
            return LocalizationManager.GetString("MELMEREN.Localization.LocalizedCategoryAttributes." + value, false);
        }
    }
}
