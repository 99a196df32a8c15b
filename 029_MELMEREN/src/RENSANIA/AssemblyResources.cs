/*
 * Gives the assembly one shared, lazily created XManifestResourceManager for the
 * "RENSANIA.l10n.strings" resources and forwards string and object lookups to it. The Manager
 * property builds it on first access inside a lock, so concurrent first callers share a single
 * instance.
 */
using System.Globalization;
using System.Resources;
using System.Reflection;
using MELMEREN.XUtility;

namespace RENSANIA
{
    /// <summary>
    /// Allows resource strings to be accessed simply.
    /// </summary>

    internal class AssemblyResources
    {
        internal const string BaseName = "RENSANIA.l10n.strings";

        /// <summary>
        /// Resource key names kept as constants; GetString looks up the text stored under such a
        /// key.
        /// </summary>
        public const string CommonPositiveValueError = "Common.PositiveValueError";
        public const string CommonAngleValue360Dgr = "Common.AngleValue360Dgr";
        public const string CommonPositive0ValueError = "Common.Positive0ValueError";
        public const string CommonPositive1ValueError = "Common.Positive1ValueError";
        public const string CommonValueNon0Error = "Common.ValueNon0Error";
        public const string CommonValueVector3Type = "Common.ValueVector3Type";

        protected static XManifestResourceManager manager;

        internal static XManifestResourceManager Manager
        {
            get
            {
                // Locking on the type object makes the null check and the creation one step, so
                // two threads cannot each build a manager.
                lock (typeof(AssemblyResources))
                {
                    if (manager == null)
                        manager = new XManifestResourceManager(
                            BaseName, typeof(AssemblyResources).Assembly);

                    return manager;
                }
            }
        }

        internal static string GetString(CultureInfo culture, string name)
        {
            return Manager.GetString(name, culture);
        }

        /// <summary>
        /// Same lookup as the overload above, with the arguments in the other order.
        /// </summary>
        internal static string GetString(string name, CultureInfo culture)
        {
            return Manager.GetString(name, culture);
        }

        internal static object GetObject(string name, CultureInfo culture)
        {
            return Manager.GetObject(name, culture);
        }
    }
}
