using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// A resource manager whose tables are manifest resources of one assembly: the neutral table
	/// "<i>baseName</i>.resources" and, for each translation, "<i>baseName</i>.<i>culture</i>.resources"
	/// embedded in the same assembly, so no satellite assemblies are needed. A culture without its
	/// own table is looked up in satellite assemblies and then in its parents, as usual.
	/// </summary>
	public class XManifestResourceManager : ResourceManager
	{
		private readonly Assembly assembly;
		// The tables of the cultures found embedded, by culture name; null for cultures without one.
		private readonly Dictionary<string, ResourceSet> manifestSets = new Dictionary<string, ResourceSet>();

		public XManifestResourceManager(string baseName, Assembly assembly)
			: base(baseName, assembly)
		{
			this.assembly = assembly;
		}

		protected override ResourceSet InternalGetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents)
		{
			if (culture != null && culture.Name.Length != 0)
			{
				ResourceSet set;
				lock (this.manifestSets)
				{
					if (!this.manifestSets.TryGetValue(culture.Name, out set))
					{
						Stream stream = this.assembly.GetManifestResourceStream(BaseName + "." + culture.Name + ".resources");
						if (stream != null)
						{
							set = new ResourceSet(stream);
						}
						this.manifestSets.Add(culture.Name, set);
					}
				}
				if (set != null)
				{
					return set;
				}
			}
			return base.InternalGetResourceSet(culture, createIfNotExists, tryParents);
		}
	}
}
