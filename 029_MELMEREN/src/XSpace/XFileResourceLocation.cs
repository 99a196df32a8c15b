using System;
using System.IO;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A resource in a file. Two locations are equal when they name the same full path
	/// (compared without regard to case, as the file systems the product targets do).
	/// </summary>
	[Serializable]
	public sealed class XFileResourceLocation : IXResourceLocation
	{
		private readonly string fullName;

		public XFileResourceLocation(string fileName)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			fullName = Path.GetFullPath(fileName);
		}

		public string Name
		{
			get { return Path.GetFileName(fullName); }
		}

		public string FullName
		{
			get { return fullName; }
		}

		public bool Exists
		{
			get { return File.Exists(fullName); }
		}

		public Stream ResourceStream
		{
			get { return Exists ? new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read) : null; }
		}

		/// <summary>
		/// The folder of the file.
		/// </summary>
		public IXResourceContainer Container
		{
			get { return new XFolderResourceContainer(Path.GetDirectoryName(fullName)); }
		}

		public IXResourceLocation GetSiblingResourceLocation(string name)
		{
			return Container.GetResourceLocation(name);
		}

		public override bool Equals(object obj)
		{
			XFileResourceLocation other = obj as XFileResourceLocation;
			return other != null && string.Equals(fullName, other.fullName, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			return StringComparer.OrdinalIgnoreCase.GetHashCode(fullName);
		}

		public override string ToString()
		{
			return fullName;
		}
	}
}
