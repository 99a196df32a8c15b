using System;
using System.IO;
using MELMEREN.XUtility;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// A folder holding resource files; names are resolved relative to it.
	/// </summary>
	public sealed class XFolderResourceContainer : IXResourceContainer
	{
		private readonly string folder;

		public XFolderResourceContainer(string folder)
		{
			if (folder == null) throw new ArgumentNullException("folder");
			this.folder = folder;
		}

		public string Folder
		{
			get { return folder; }
		}

		public IXResourceLocation GetResourceLocation(string name)
		{
			if (name == null) throw new ArgumentNullException("name");
			return new XFileResourceLocation(Path.Combine(folder, name));
		}
	}
}
