/*
 * Static helpers for the XmlDoc code: a pass-through to LocalizationManager's UI culture and a
 * walk from a code object up its Parent chain to the enclosing root namespace.
 */
using System;
using System.Globalization;

namespace MELMEREN.SourceCode.XmlDoc
{
	public class Utils
	{
        /// <summary>
        /// Gets or sets the culture used to lookup a <see cref="MELMEREN.Localization.LocalizationManager">LocalizationManager</see>.
        /// </summary>
        public static CultureInfo CurrentUICulture
        {
            get
            {
                return MELMEREN.Localization.LocalizationManager.CurrentUICulture;
            }
            set
            {
                MELMEREN.Localization.LocalizationManager.CurrentUICulture = value;
            }
        }

        private Utils()
        {
        }

        public static IRootNamespace GetRootNamespace(ICodeObject obj)
		{
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }
            
            // Returns the object itself if it is a root namespace, otherwise the first root
            // namespace among its ancestors, or null when the chain ends without one.
            while (true)
		    {
                if (obj is IRootNamespace)
                    return (IRootNamespace)obj;

                if (obj.Parent is IRootNamespace)
                    return (IRootNamespace)obj.Parent;

                if (obj.Parent == null)
                    return null;

                obj = obj.Parent;
            }
		}
	}
}
