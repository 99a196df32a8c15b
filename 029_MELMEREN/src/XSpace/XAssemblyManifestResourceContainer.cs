using System;
using System.Reflection;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// The resources embedded in an assembly under one name prefix (a folder of the project
	/// they were embedded from).
	/// </summary>
	public sealed class XAssemblyManifestResourceContainer : IXResourceContainer
	{
		private readonly Assembly assembly;
		private readonly string prefix;

		public XAssemblyManifestResourceContainer(Assembly assembly, string prefix)
		{
			if (assembly == null) throw new ArgumentNullException("assembly");
			this.assembly = assembly;
			this.prefix = prefix ?? string.Empty;
		}

		public IXResourceLocation GetResourceLocation(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			return new XAssemblyManifestResourceLocation(assembly, prefix + name);
		}
	}
}
