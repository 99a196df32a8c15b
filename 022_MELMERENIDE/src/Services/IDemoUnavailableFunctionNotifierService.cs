using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// This interface is used to convert demo (but unavailable) functions.
	/// </summary>
	public interface IDemoUnavailableFunctionNotifierService : IXService
	{

		/// <summary>
		/// Reports that the function called is available in the full version.
		/// </summary>
		void ReportUnavailableFunction();

		/// <summary>
		/// Reports that the function called is available in the full version.
		/// </summary>
		/// <param name="message">The message to show to the user.</param>
		void ReportUnavailableFunction(string message);
		
	}
}
