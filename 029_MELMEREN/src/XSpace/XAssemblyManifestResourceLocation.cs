using System;
using System.IO;
using System.Reflection;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A resource embedded in the assembly of a type, by its full manifest name (for example
	/// RENSANIA.Models.Baltie.x). Two locations are equal when they name the same resource of
	/// the same assembly.
	/// </summary>
	public sealed class XAssemblyManifestResourceLocation : IXResourceLocation
	{
		private readonly Assembly assembly;
		private readonly string name;

		public XAssemblyManifestResourceLocation(Type manifestType, string name)
		{
			if (manifestType == null) throw new ArgumentNullException("manifestType");
			if (name == null) throw new ArgumentNullException("name");
			this.assembly = manifestType.Assembly;
			this.name = name;
		}

		internal XAssemblyManifestResourceLocation(Assembly assembly, string name)
		{
			this.assembly = assembly;
			this.name = name;
		}

		/// <summary>
		/// The resource's name without the prefix of its folder (Baltie.x).
		/// </summary>
		public string Name
		{
			get { return name.Substring(Prefix.Length); }
		}

		public string FullName
		{
			get { return name; }
		}

		public Assembly Assembly
		{
			get { return assembly; }
		}

		public bool Exists
		{
			get { return assembly.GetManifestResourceInfo(name) != null; }
		}

		public Stream ResourceStream
		{
			get { return assembly.GetManifestResourceStream(name); }
		}

		/// <summary>
		/// The resources of the same assembly under the same prefix (RENSANIA.Models.).
		/// </summary>
		public IXResourceContainer Container
		{
			get { return new XAssemblyManifestResourceContainer(assembly, Prefix); }
		}

		public IXResourceLocation GetSiblingResourceLocation(string name)
		{
			return Container.GetResourceLocation(name);
		}

		/// <summary>
		/// The name up to and with the dot before the last part of the resource's own name: the
		/// extension is kept out, the part before it is the file name.
		/// </summary>
		private string Prefix
		{
			get
			{
				int extension = name.LastIndexOf('.');
				int dot = extension > 0 ? name.LastIndexOf('.', extension - 1) : -1;
				return dot < 0 ? string.Empty : name.Substring(0, dot + 1);
			}
		}

		public override bool Equals(object obj)
		{
			XAssemblyManifestResourceLocation other = obj as XAssemblyManifestResourceLocation;
			return other != null && other.assembly == assembly && other.name == name;
		}

		public override int GetHashCode()
		{
			return assembly.GetHashCode() ^ name.GetHashCode();
		}

		public override string ToString()
		{
			return name;
		}
	}
}
