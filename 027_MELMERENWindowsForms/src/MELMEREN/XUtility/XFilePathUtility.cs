using System;
using System.IO;
using System.Text;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Paths of the user's settings folder and paths relative to a folder.
	/// </summary>
	public sealed class XFilePathUtility
	{
		private const string UserSettingsFolderName = "MELMEREN";

		private XFilePathUtility()
		{
		}

		/// <summary>
		/// The folder of the current user's settings, templates and caches in the roaming
		/// application data. It is created when missing, so callers can list or write files in it
		/// at once.
		/// </summary>
		public static string GetUserSettingsPath()
		{
			string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), UserSettingsFolderName);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>
		/// The path of <paramref name="path"/> relative to the folder <paramref name="basePath"/>,
		/// going up with ".." where needed; for example "C:\a\b\c.x" from "C:\a\d" gives
		/// "..\b\c.x". A path on another root, or an empty base, is returned in full.
		/// </summary>
		public static string GetRelativePath(string path, string basePath)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path");
			}
			if (basePath == null || basePath.Length == 0)
			{
				return path;
			}
			string fullPath = Path.GetFullPath(path);
			string fullBase = Path.GetFullPath(basePath);
			// Windows paths ignore case; elsewhere names differing in case are different files.
			StringComparison comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			if (!string.Equals(Path.GetPathRoot(fullPath), Path.GetPathRoot(fullBase), comparison))
			{
				return fullPath;
			}

			char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string[] pathParts = fullPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			string[] baseParts = fullBase.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			int common = 0;
			while (common < pathParts.Length && common < baseParts.Length
				&& string.Equals(pathParts[common], baseParts[common], comparison))
			{
				common++;
			}

			StringBuilder result = new StringBuilder();
			for (int index = common; index < baseParts.Length; index++)
			{
				result.Append("..").Append(Path.DirectorySeparatorChar);
			}
			for (int index = common; index < pathParts.Length; index++)
			{
				result.Append(pathParts[index]);
				if (index < pathParts.Length - 1)
				{
					result.Append(Path.DirectorySeparatorChar);
				}
			}
			// The path is the base folder itself.
			if (result.Length == 0)
			{
				return ".";
			}
			if (common == pathParts.Length)
			{
				result.Length--;
			}
			return result.ToString();
		}
	}
}
