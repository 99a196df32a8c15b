using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Management;
using System.Globalization;
using System.Security.Permissions;

namespace MELMEREN.IDE.Utilities
{
	/// <summary>
	///This class contains methods that are usefull while working wil file names.
	/// </summary>
	public sealed class FileNameUtility
	{
		#region GetLongPathName()
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		static extern uint GetLongPathName(string lpszShortPath, StringBuilder lpszLongPath, int cchBuffer);
		#endregion

		private FileNameUtility()
		{
		}

		/// <summary>
		/// This method checks if a <paramref name="filename"/> has some value.
		/// </summary>
		public static bool HasFileNameValue(string filename)
		{
			// Whitespace-only names count as having a value.
			if (filename == null || filename.Length == 0)
				return false;
			return true;
		}

		/// <summary>
		/// Compares that <paramref name="path1"/> and <paramref name="path2"/> is the same.
		/// </summary>
		/// <param name="path1">
		/// The first path.
		/// </param>
		/// <param name="path2">
		/// The second path.
		/// </param>
		/// <returns>
		/// <b>true</b> if both paths are equal, or false if they are not.
		/// </returns>
		public static bool EqualsPath(string path1, string path2)
		{
			// A null or empty path never equals anything, not even another empty path.
			if (!HasFileNameValue(path1) || !HasFileNameValue(path2))
				return false;
			// The default CaseInsensitiveComparer compares using the current thread culture.
			System.Collections.IComparer ic = 
				new System.Collections.CaseInsensitiveComparer();
			return	ic.Compare(path1, path2) == 0;
		}

		/// <summary>
		/// Compares that <paramref name="path1"/> and <paramref name="path2"/>.
		/// </summary>
		/// <param name="path1">
		/// The first path.
		/// </param>
		/// <param name="path2">
		/// The second path.
		/// </param>
		/// <returns>
		/// A signed integer that indicates the relative order of both paths, ignoring case.
		/// </returns>
		public static int ComparePath(string path1, string path2)
		{
			System.Collections.IComparer ic = 
				new System.Collections.CaseInsensitiveComparer();
			return	ic.Compare(path1, path2);
		}

		/// <summary>
		/// <remarks>This method is localized method.</remarks>
		/// <code>
		/// if (FileNameUtility.HasFileNameValue(filename))
		///		return filename;
		/// return LocalizationManager.GetString("MELMEREN.IDE.Utilities.FileNameUtility.UntitledFileName");
		/// </code>
		/// </summary>
		public static string GetSafeFileName()
		{
			return GetSafeFileName(null);
		}

		/// <summary>
		/// <remarks>This method is localized method.</remarks>
		/// <code>
		/// if (FileNameUtility.HasFileNameValue(filename))
		///		return filename;
		/// return LocalizationManager.GetString("MELMEREN.IDE.Utilities.FileNameUtility.UntitledFileName");
		/// </code>
		/// </summary>
		public static string GetSafeFileName(string filename)
		{
            if (HasFileNameValue(filename))
                return filename;
            return Localization.LocalizationManager.GetString("MELMEREN.IDE.Utilities.FileNameUtility.UntitledFileName");
        }

		/// <summary>
		///	Returns long pathname of the specified <see cref="Path.GetTempPath()" />.
		/// </summary>
		public static string GetTempPath()
		{
			// Path.GetTempPath reads the TMP and TEMP environment variables, so environment access
			// is demanded before it runs.
			new EnvironmentPermission(PermissionState.Unrestricted).Demand();
			// The buffer holds 2600 characters, and the same size is passed as cchBuffer below.
			StringBuilder longName = new StringBuilder(2600);		// 2600 long
			string tempPath = Path.GetTempPath();
			uint result;
			// GetLongPathName returns 0 on failure, for example when the temp folder does not
			// exist.
			result = GetLongPathName(tempPath, longName, 2600);		// Retrieves long name
			if (result == 0)											// Failed ?
				throw new System.IO.FileLoadException();
			tempPath = longName.ToString();
			return tempPath;
		}

		/// <summary>
		/// Returns long pathname.
		/// </summary>
		public static string GetLongPathName(string path)
		{
			// Same buffer size as GetTempPath; the path must exist on disk or the call returns 0.
			StringBuilder longName = new StringBuilder(2600);		// 2600 long
			uint result = GetLongPathName(path, longName, 2600);		// Retrieves long name
			if (result == 0)											// Failed ?
				throw new System.IO.FileLoadException();
			path = longName.ToString();
			return path;
		}

		/// <summary>
		/// <remarks>This method is localized.</remarks>
		/// </summary>
		public static string GetSafeProjectName()
		{
			return GetSafeProjectName(null);
		}

		/// <summary>
		/// <remarks>This method is localized.</remarks>
		/// </summary>
		public static string GetSafeProjectName(string projectname)
		{
			if (projectname == null || projectname.Length == 0)
                return Localization.LocalizationManager.GetString("MELMEREN.IDE.Utilities.FileNameUtility.UntitledProjectName");
			return projectname;
		}

		public static void CheckInvalidPathChars(string path)
		{
			if (-1 != path.IndexOfAny(Path.GetInvalidPathChars()))
				throw new System.ArgumentException();
		}

		public static bool IsLocalDiskPath(string filePath)
		{
			if (filePath == null)
				throw new ArgumentNullException("filePath");

			// GetPathRoot returns an empty root for a relative path and a "\\server\share" root
			// for a UNC path.
			string filePathRoot = Path.GetPathRoot(filePath).ToUpper();

			int index = filePathRoot.IndexOf(':');
			// A root without a drive colon is reported without a WMI query: a UNC share as not
			// local, any other root as local.
			if (index < 0)
				return !filePathRoot.StartsWith(@"\\", StringComparison.Ordinal);

			// Win32_LogicalDisk names have the form "C:", so only the drive letter and colon are
			// kept.
			string sql = string.Format(CultureInfo.InvariantCulture, "SELECT DriveType FROM Win32_LogicalDisk WHERE Name=\"{0}\"", filePathRoot.Substring(0, index + 1));
			
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(sql);

			ManagementObjectCollection resultCollection = searcher.Get();
			ManagementObjectCollection.ManagementObjectEnumerator enumerator = resultCollection.GetEnumerator();
			if (enumerator.MoveNext())
			{
				try
				{
					// In Win32_LogicalDisk, DriveType 3 is a local disk. A cast failure is logged,
					// and the method then returns false.
					return (uint)enumerator.Current["DriveType"] == 3;
				}
				catch (Exception exc)
				{
					XUtility.ErrorReportingLogger.ReportNonfatalException(exc);
				}
			}
			// Also reached when no logical disk matches the drive letter.
			return false;
		}
	}
}
