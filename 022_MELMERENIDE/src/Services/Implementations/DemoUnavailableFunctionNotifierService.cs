using System;
using System.Windows.Forms;

using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Tells the user that the function just asked for is not part of this edition. It only
	/// informs: the function stays unavailable.
	/// </summary>
	public class DemoUnavailableFunctionNotifierService : AbstractXService, IDemoUnavailableFunctionNotifierService
	{
		public void ReportUnavailableFunction()
		{
			ReportUnavailableFunction(LocalizationManager.GetString("MELMEREN.IDE.Services.Implementations.DemoUnavailableFunctionNotifierService.Message"));
		}

		/// <summary>
		/// Shows the message over the application's main form.
		/// </summary>
		public void ReportUnavailableFunction(string message)
		{
			MessageBox.Show(ApplicationManager.ApplicationMainForm, message, ApplicationManager.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
	}
}
