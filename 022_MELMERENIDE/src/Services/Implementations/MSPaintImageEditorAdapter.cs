/*
 * Launches mspaint.exe through the shell on a file path resolved to an absolute path, optionally
 * blocking the caller until Paint exits, and shows any launch failure in the IDE's
 * handled-exception dialog.
 */
using System;
using System.IO;
using System.Drawing;
using MELMEREN.XUtility;

using MELMEREN.IDE.Controls;

using System.Diagnostics;
using Process = System.Diagnostics.Process;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Summary description for ImageEditorAdapter.
	/// </summary>
	public class MSPaintImageEditorAdapter : AbstractXService, IImageEditorService
	{
		#region IImageEditorService Members

		public void EditImage(Image image)
		{
			throw new NotImplementedException();
		}

		public void EditImage(Image image, bool wait)
		{
			throw new NotImplementedException();
		}

		public void EditImage(string fileName)
		{
			// The one-argument form waits for Paint to close before returning.
			this.EditImage(fileName, true);
		}

		public void EditImage(string fileName, bool wait)
		{
			if (fileName == null) throw new ArgumentNullException("fileName");
			// A relative name is resolved against the current directory before the existence
			// check, so Paint and its working directory get an absolute path.
			fileName = Path.GetFullPath(fileName);
			if (!File.Exists(fileName)) throw new FileNotFoundException(String.Empty, fileName);

			try
			{
				ProcessStartInfo pi = new ProcessStartInfo();

				// The quotes keep a path containing spaces as one argument.
				pi.Arguments        = '\"' + fileName + '\"';
				pi.UseShellExecute  = true;
				pi.FileName         = "mspaint.exe";
				pi.WindowStyle      = ProcessWindowStyle.Maximized;
				pi.WorkingDirectory = Path.GetDirectoryName(fileName);

				Process p = Process.Start(pi);
				
				if (wait)
				{
					p.WaitForExit();
				}
			}
			catch (Exception e)
			{
				// A failure to start or wait is shown to the user, not rethrown, so callers get no
				// exception.
				HandledExceptionForm.ShowHandledException(e);
			}
		}

		#endregion
	} // class
}
