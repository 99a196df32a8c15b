using System.Reflection;
using System.Resources;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// The resource manager of a string table embedded in an assembly as the manifest resource
	/// "<i>baseName</i>.resources", such as the runtime library's messages under
	/// "RENSANIA.l10n.strings". Translations are looked up in the satellite assemblies as usual,
	/// falling back to the embedded table.
	/// </summary>
	public class XManifestResourceManager : ResourceManager
	{
		public XManifestResourceManager(string baseName, Assembly assembly)
			: base(baseName, assembly)
		{
		}
	}
}
