using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// Manager of form drop-shadow.
	/// </summary>
	public sealed class FormShadow
	{
		private FormShadow()
		{
		}

		/// <summary>
		/// Checks if the current platform is Windows XP and more.
		/// </summary>
		public static bool IsWindowsXPOrAbove
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				bool isNT = os.Platform == PlatformID.Win32NT;
				// Version 5.1 and above on the NT platform counts as XP or newer; the Windows 9x
				// family is excluded.
				return isNT && (os.Version.CompareTo(new Version(5, 1, 0, 0)) >= 0);
			}
		}

		/// <summary>
		/// Checks if the drop-shadow feature is supported.
		/// </summary>
		public static bool ShadowSupported
		{
			get
			{
				return IsWindowsXPOrAbove;
			}
		}

		/// <summary>
		/// Adds special creation parameters for a form to show drop shadow at XP and above.
		/// </summary>
		/// <param name="pars">Base parameters.</param>
		/// <returns>The same object with changed properties.</returns>
		public static CreateParams AddCreateParams(CreateParams pars)
		{
			if (pars == null)
			{
				throw new ArgumentNullException("pars");
			}

			if (ShadowSupported)
			{
				// The class style is only set where it is supported. The caller's CreateParams
				// object is modified and also returned.
				pars.ClassStyle |= 0x00020000; // CS_DROPSHADOW
			}

			return pars;
		}
	}
}
