using System;
using System.IO;
using System.Windows.Forms;

using MELMEREN.Localization;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Base class for the new-project dialog. Subclasses supply the name, location, extension and
	/// the folder to create in.
	/// </summary>
	public abstract class AbstractNewProjectForm : Windows.Forms.PersistForm
	{
		public const string DefaultMELMERENMyProjectsDir = @"MELMEREN\Projects";

		public abstract string ProjectLocation
		{
			get;
			set;
		}

		public abstract string ProjectName
		{
			get;
			set;
		}

		[System.ComponentModel.Browsable(false)]
		public string MyProjectsDir
		{
			get
			{
				return this.myProjectsDir;
			}
			set
			{
				this.myProjectsDir = value;
			}
		}

		/// <summary>
		/// Never null. A null folder is returned as an empty string.
		/// </summary>
		public string CreateLocation
		{
			get
			{
				string text = this.GetCreateAtFolder();
				if (text == null)
				{
					return string.Empty;
				}
				return text;
			}
		}

		public abstract string FileExtension
		{
			get;
			set;
		}

		/// <summary>
		/// Counts only UNC roots ("\\\\server\\share"), drive roots like "C:\\" and, where the
		/// separator is '/', the root "/" as absolute. "C:foo" and "\\foo" count as relative.
		/// Invalid paths give false.
		/// </summary>
		protected bool IsPathAbsolute(string path)
		{
			bool result;
			try
			{
				path = Path.GetPathRoot(path);
				result = (path.StartsWith("\\\\") || (path.Length == 3 && path.IndexOf(Path.VolumeSeparatorChar) == 1 && path.IndexOf(Path.DirectorySeparatorChar) == 2)
					|| (Path.DirectorySeparatorChar == '/' && path == "/"));
			}
			catch (Exception ex)
			{
				XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
				result = false;
			}
			return result;
		}

		protected abstract string GetCreateAtFolder();

		private string myProjectsDir = @"MELMEREN\Projects";
	}
}
