using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using MELMEREN.IDE.Controls;
using MELMEREN.Localization;
namespace MELMEREN.IDE.Utilities
{
	/// <summary>
	/// Description of WebBrowserUtilities.
	/// </summary>
	public class WebBrowserUtilities
	{
		WebBrowserUtilities()
		{
		}
		/// <summary>opens the default web browser at <code>url</code></summary>
		/// <param name="url">url to open</param>
		/// <exception cref="ArgumentNullException"><code>url</code> is <code>null</code></exception>
		/// <returns><code>true</code> if the web browser was opened, <code>false</code> otherwise</returns>
		public static bool OpenUrl( string url )
		{
			// Only a null url throws. Any other failure is reported to the user and returns false,
			// so callers must check the result.
			if( url == null )
				throw new ArgumentNullException( "url" );

			try
			{
				// Process.Start opens the url with whatever program the shell has registered for
				// it. That program is not necessarily a web browser.
				Process.Start( url );

				return true;
			}
			catch( Win32Exception exc )
			{
				ShowError( exc, url );
			}
			catch( FileNotFoundException exc )
			{
				ShowError( exc, url );
			}

			// else
			return false;
		}
		private static void ShowError( Exception exc, string url )
		{
			// The localized message is formatted with the exception message and the url, in that
			// order.
			HandledExceptionForm.ShowHandledException( LocalizationManager.GetString ("MELMEREN.IDE.Utilities.WebBrowserUtilities.ShowError", exc.Message, url));
		}
	}
}
