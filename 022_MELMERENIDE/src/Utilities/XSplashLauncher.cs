using System;
using System.Windows.Forms;

using MELMEREN.IDE.Controls;

namespace MELMEREN.IDE.Utilities
{
	/// <summary>
	/// The IDE's splash: shows the splash form with the application's name while the IDE starts.
	/// </summary>
	public class XSplashLauncher : AbstractSplashLauncher
	{
		private readonly string applicationName;

		public XSplashLauncher(string applicationName)
		{
			if (applicationName == null) throw new ArgumentNullException("applicationName");
			this.applicationName = applicationName;
		}

		protected override Form CreateSplashForm()
		{
			return new SplashForm(applicationName);
		}
	}
}
