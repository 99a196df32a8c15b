/*
 * Reads a drag-and-drop payload in the HTML clipboard format whose source is a page inside a
 * compiled help file, finds the first matching src="..." reference in the dropped fragment, and
 * opens that stored file as a stream. The method checks the header, the eighth line's SourceURL
 * and the fragment markers, and returns null at the first check that fails. It then opens the help
 * file through ITStorageWrapper and walks the sub-storages named by the path before opening the
 * final stream. NativeMethods declares the Ole32 StgOpenStorage entry point for opening structured
 * storage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using MELMEREN.Collections;
using MELMEREN.XUtility;
using MELMEREN.IDE.HtmlHelp.Storage;

namespace MELMEREN.IDE.HtmlHelp
{
	/// <summary>
	/// <para>Provides native methods.</para>
	/// </summary>
	internal class NativeMethods
	{
		/// <summary>
		/// Imports the COM structured-storage call that opens a compound file by name; the opened
		/// root storage comes back through the out parameter and the return value is an HRESULT.
		/// </summary>
		[SuppressMessage("Microsoft.Portability", "CA1901:PInvokeDeclarationsShouldBePortable", MessageId = "0")]
		[
		DllImport("Ole32.dll")
		]
		internal extern static int StgOpenStorage(
			[MarshalAs(UnmanagedType.LPWStr)]
			string wcsName,
			IStorage pstgPriority,
			int grfMode,
			IntPtr snbExclude,
			int reserved,
			out IStorage storage);

		/// <summary>
		/// The private constructor keeps the class from being instantiated, since it only holds
		/// static extern declarations.
		/// </summary>
		private NativeMethods()
		{
			// Empty
		}
	}

	/// <summary>
	/// <para>Provides html help utility methods.</para>
	/// </summary>
	public class HTMLHelpUtility
	{
		/// <summary>
		/// The private constructor leaves the class usable only through its static methods.
		/// </summary>
		private HTMLHelpUtility()
		{ }

		public static Stream FindFileInDragDropHTMLFormat(string dragDropHTMLFormat)
		{
			if (dragDropHTMLFormat == null)
				throw new ArgumentNullException("format");
			// An empty extension selects the pattern that accepts any src attribute.
			return FindFileInDragDropHTMLFormat(dragDropHTMLFormat, "");
		}

		public static Stream FindFileInDragDropHTMLFormat(string dragDropHTMLFormat, string fileExtension)
		{
			if (dragDropHTMLFormat == null)
				throw new ArgumentNullException("format");
			if (fileExtension == null)
				fileExtension = "";
			// Only payloads whose header starts with "Version:1.0" are considered.
			if (!(dragDropHTMLFormat.StartsWith("Version:1.0")))
				return null;
			string[] lines = XStringUtility.SplitToLines(dragDropHTMLFormat);
			if (lines == null || lines.Length < 8)
				return null;
			// The source URL is expected on the eighth line of the header, index 7.
			string line = lines[7];
			if (!(line.StartsWith("SourceURL:mk:@MSITStore:")))
				return null;
			// 24 is the length of "SourceURL:mk:@MSITStore:", so only the help-file path and its
			// "::/" suffix remain, e.g. "docs.chm::/pages/a.htm".
			line = line.Substring(24);
			int pos = line.IndexOf("::/");
			if (pos == -1)
				return null;
			// With that example the stored pattern becomes "pages/a.htm" and the file path becomes
			// "docs.chm", both URL-decoded.
			string storedFilePattern = HttpUtility.UrlDecode(line.Substring(pos + 3));
			line = HttpUtility.UrlDecode(line.Substring(0, pos));
			if (storedFilePattern == null || storedFilePattern.Length == 0)
				return null;
			if (!File.Exists(line))
				return null;
			int fragmentStart = dragDropHTMLFormat.IndexOf("<!--StartFragment-->");
			int fragmentEnd = dragDropHTMLFormat.IndexOf("<!--EndFragment-->");
			string relevantInfo = null;
			// The fragment must have both markers in order, otherwise there is nothing to search.
			if (fragmentStart >= 0 && fragmentEnd >= 0 && fragmentStart < fragmentEnd)
			{
				relevantInfo = dragDropHTMLFormat.Substring(fragmentStart, fragmentEnd - fragmentStart);
			}
			else
				return null;
			Regex regex;
			if (fileExtension.Length == 0)
				regex = new Regex("src=\"[^\"]*\"");
			else
				regex = new Regex("src=\"[^\"]*\\." + fileExtension + "\"", RegexOptions.IgnoreCase);
			Match match = regex.Match(relevantInfo);
			if (match == null || !(match.Success))
				return null;
			// Strips the leading `src="` (5 characters) and the closing quote: `src="img/a.gif"`
			// has length 15, and Substring(5, 9) gives "img/a.gif".
			string imgFilePattern = match.Value.Substring(5, match.Length - 6);
			try
			{
				using (ITStorageWrapper storage = new ITStorageWrapper(line, false))
				{
					if (imgFilePattern.IndexOf("::/") != -1)
						imgFilePattern = imgFilePattern.Substring(imgFilePattern.IndexOf("::/") + 3);
					// Every part but the last names a sub-storage, so "img/a.gif" opens storage
					// "img" and then stream "a.gif".
					string[] patternParts = imgFilePattern.Split('/', '\\');
					IStorage actualStorage = storage.Storage;
					for (int i = 0; i < patternParts.Length - 1; ++i)
						actualStorage = storage.OpenSubStorage(actualStorage, patternParts[i]);
					return storage.OpenUCOMStream(actualStorage, patternParts[patternParts.Length - 1]);
				}
			}
			catch (ThreadAbortException)
			{
				// Thread-abort and interrupt exceptions are rethrown so the thread can stop; any
				// other failure is logged as non-fatal and yields null.
				throw;
			}
			catch (ThreadInterruptedException)
			{
				throw;
			}
			catch (XThreadAbortException)
			{
				throw;
			}
			catch (Exception exc)
			{
				ErrorReportingLogger.ReportNonfatalException(exc);
				return null;
			}
		}
	}
}
