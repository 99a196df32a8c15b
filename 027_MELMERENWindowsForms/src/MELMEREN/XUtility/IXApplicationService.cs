using System;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Describes the running application: its main form, which other threads marshal to, and the
	/// name shown in message box titles. At most one is registered, under this interface.
	/// </summary>
	public interface IXApplicationService : IXService
	{
		/// <summary>
		/// The main form of the application, or null when it has none.
		/// </summary>
		Form ApplicationMainForm { get; }

		/// <summary>
		/// The name of the application as shown to the user.
		/// </summary>
		string ApplicationName { get; }

		/// <summary>
		/// The help file of the application, or null when it has none.
		/// </summary>
		Uri ApplicationHelpUrl { get; }

		/// <summary>
		/// The index that maps help keywords to topics of the help file, or null.
		/// </summary>
		Uri ApplicationHelpIndexUrl { get; }
	}
}
