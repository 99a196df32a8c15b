using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Records exceptions that were caught and survived, where showing a dialog would interrupt
	/// the user or is impossible. Each one goes to the trace listeners and is appended to
	/// ErrorReport.log in the user's settings folder.
	/// </summary>
	public sealed class ErrorReportingLogger
	{
		private const string LogFileName = "ErrorReport.log";

		private static readonly object syncRoot = new object();

		private ErrorReportingLogger()
		{
		}

		/// <summary>
		/// Records <paramref name="exception"/> with the time and the thread it was reported on.
		/// It is called from catch blocks, so it never throws: a log file that cannot be written
		/// is skipped.
		/// </summary>
		public static void ReportNonfatalException(Exception exception)
		{
			if (exception == null)
			{
				return;
			}
			string entry = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} [{1}] Nonfatal exception: {2}",
				DateTime.Now, System.Threading.Thread.CurrentThread.ManagedThreadId, exception);
			Trace.WriteLine(entry);
			try
			{
				lock (syncRoot)
				{
					File.AppendAllText(Path.Combine(XFilePathUtility.GetUserSettingsPath(), LogFileName), entry + Environment.NewLine);
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (System.Security.SecurityException)
			{
			}
		}
	}
}
