using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace MELMEREN.XSpace
{
	/// <summary>
	/// Finds the files a program loads (models, scenes, textures, tiles, sounds) by their plain
	/// name. The folders are searched in this order: the project folder, the folder of the
	/// program, the user's custom folders, the user's own models and tiles, and the shared models
	/// and tiles installed beside the library. The first folder that holds the name wins.
	/// </summary>
	public static class XFileResourceLocator
	{
		/// <summary>
		/// A file given by its folder and its name within the folder.
		/// </summary>
		[Serializable]
		public struct Location
		{
			private string folder;
			private string fileName;

			/// <summary>
			/// Creates a location from a folder and a file name.
			/// </summary>
			public Location(string folder, string fileName)
			{
				this.folder = folder;
				this.fileName = fileName;
			}

			/// <summary>
			/// The folder; "." for the current one.
			/// </summary>
			public string Folder
			{
				get { return folder; }
			}

			/// <summary>
			/// The file name within <see cref="Folder"/>.
			/// </summary>
			public string FileName
			{
				get { return fileName; }
			}

			/// <summary>
			/// Folder and file name combined; null for the empty location.
			/// </summary>
			public string FullFileName
			{
				get { return IsEmpty ? null : Path.Combine(folder ?? ".", fileName); }
			}

			/// <summary>
			/// True for the location that names no file (what a failed search gives).
			/// </summary>
			public bool IsEmpty
			{
				get { return fileName == null; }
			}

			/// <summary>
			/// True when the file is there.
			/// </summary>
			public bool Exists
			{
				get { return !IsEmpty && File.Exists(FullFileName); }
			}

			/// <summary>
			/// The file as a resource location; null for the empty location.
			/// </summary>
			public MELMEREN.XUtility.IXResourceLocation GetResourceLocation()
			{
				return IsEmpty ? null : new XFileResourceLocation(FullFileName);
			}
		}

		private static readonly object syncRoot = new object();
		private static string projectFolder;
		private static string projectName;
		private static string[] customFolders = new string[0];

		/// <summary>
		/// Raised after <see cref="ProjectFolder"/> changed.
		/// </summary>
		public static event EventHandler ProjectFolderChanged;
		/// <summary>
		/// Raised after <see cref="ProjectName"/> changed.
		/// </summary>
		public static event EventHandler ProjectNameChanged;
		/// <summary>
		/// Raised after the custom find folders changed.
		/// </summary>
		public static event EventHandler UserFoldersChanged;

		/// <summary>
		/// Folder of the pupil's project, searched first; null when no project is open.
		/// </summary>
		public static string ProjectFolder
		{
			get { return projectFolder; }
			set
			{
				if (projectFolder == value) return;
				projectFolder = value;
				EventHandler handler = ProjectFolderChanged;
				if (handler != null) handler(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Name of the pupil's project, which its scene and tile files are named after; null when
		/// no project is open.
		/// </summary>
		public static string ProjectName
		{
			get { return projectName; }
			set
			{
				if (projectName == value) return;
				projectName = value;
				EventHandler handler = ProjectNameChanged;
				if (handler != null) handler(null, EventArgs.Empty);
			}
		}

		private static Assembly AppAssembly
		{
			get { return Assembly.GetEntryAssembly() ?? typeof(XFileResourceLocator).Assembly; }
		}

		/// <summary>
		/// Folder of the running program.
		/// </summary>
		public static string AppFolder
		{
			get { return Path.GetDirectoryName(Path.GetFullPath(AppAssembly.Location)); }
		}

		/// <summary>
		/// File name of the running program without its extension, e.g. "BaltieProject".
		/// </summary>
		public static string AppExeName
		{
			get { return Path.GetFileNameWithoutExtension(AppAssembly.Location); }
		}

		private static string LibraryFolder
		{
			get { return Path.GetDirectoryName(Path.GetFullPath(typeof(XFileResourceLocator).Assembly.Location)); }
		}

		private static string UserFolder
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "MELMEREN"); }
		}

		/// <summary>
		/// The shared models installed beside the library.
		/// </summary>
		public static string MELMERENModelsFolder
		{
			get { return Path.Combine(LibraryFolder, "Models"); }
		}

		/// <summary>
		/// The shared tile banks installed beside the library.
		/// </summary>
		public static string MELMERENTilesFolder
		{
			get { return Path.Combine(LibraryFolder, "Tiles"); }
		}

		/// <summary>
		/// The user's own models, in the user's documents.
		/// </summary>
		public static string MyMELMERENModelsFolder
		{
			get { return Path.Combine(UserFolder, "Models"); }
		}

		/// <summary>
		/// The user's own tile banks, in the user's documents.
		/// </summary>
		public static string MyMELMERENTilesFolder
		{
			get { return Path.Combine(UserFolder, "Tiles"); }
		}

		/// <summary>
		/// Further folders the user chose; a copy.
		/// </summary>
		public static string[] GetCustomFindFolders()
		{
			lock (syncRoot) {
				return (string[])customFolders.Clone();
			}
		}

		/// <summary>
		/// All folders searched, in search order, each once.
		/// </summary>
		public static string[] GetFindFolders()
		{
			List<string> folders = new List<string>();
			if (projectFolder != null) AddFolder(folders, projectFolder);
			AddFolder(folders, AppFolder);
			foreach (string folder in GetCustomFindFolders())
				AddFolder(folders, folder);
			AddFolder(folders, MyMELMERENModelsFolder);
			AddFolder(folders, MyMELMERENTilesFolder);
			AddFolder(folders, MELMERENModelsFolder);
			AddFolder(folders, MELMERENTilesFolder);
			return folders.ToArray();
		}

		private static void AddFolder(List<string> folders, string folder)
		{
			if (string.IsNullOrEmpty(folder)) return;
			string full = Path.GetFullPath(folder);
			foreach (string f in folders)
				if (string.Compare(f, full, StringComparison.OrdinalIgnoreCase) == 0)
					return;
			folders.Add(full);
		}

		/// <summary>
		/// Finds a file by name: a path that exists is taken as it is, otherwise the name is
		/// looked up in the find folders.
		/// </summary>
		/// <returns>The location of the file, or an empty location when it is nowhere.</returns>
		public static Location FindFileLocation(string fileName)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			if (fileName.Length == 0) return new Location();
			if (Path.IsPathRooted(fileName) || fileName.IndexOfAny(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0) {
				if (File.Exists(fileName))
					return new Location(Path.GetDirectoryName(Path.GetFullPath(fileName)), Path.GetFileName(fileName));
				if (Path.IsPathRooted(fileName))
					return new Location();
			}
			foreach (string folder in GetFindFolders()) {
				if (File.Exists(Path.Combine(folder, fileName)))
					return new Location(folder, fileName);
			}
			return new Location();
		}

		/// <summary>
		/// Finds a file by name (see <see cref="FindFileLocation"/>).
		/// </summary>
		/// <returns>The full path of the file, or null when it is nowhere.</returns>
		public static string FindFile(string fileName)
		{
			Location location = FindFileLocation(fileName);
			return location.IsEmpty ? null : Path.GetFullPath(location.FullFileName);
		}

		/// <summary>
		/// Lists the files of the find folders whose names match <paramref name="regex"/>. A name
		/// found in several folders is listed once, from the first folder.
		/// </summary>
		/// <param name="regex">Pattern the file name must match.</param>
		/// <param name="maxCount">At most this many files are listed.</param>
		/// <param name="groupName">Group of <paramref name="regex"/> that gives the listed file name.</param>
		/// <returns>Pairs of folder and file name.</returns>
		public static string[][] FindFiles(Regex regex, int maxCount, string groupName)
		{
			List<string[]> found = new List<string[]>();
			Dictionary<string, bool> seen = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
			foreach (string folder in GetFindFolders()) {
				if (!Directory.Exists(folder)) continue;
				string[] files = Directory.GetFiles(folder);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files) {
					if (found.Count >= maxCount) return found.ToArray();
					Match match = regex.Match(Path.GetFileName(file));
					if (!match.Success) continue;
					string name = match.Groups[groupName].Success ? match.Groups[groupName].Value : match.Value;
					if (seen.ContainsKey(name)) continue;
					seen[name] = true;
					found.Add(new string[] { folder, name });
				}
			}
			return found.ToArray();
		}
	}
}
