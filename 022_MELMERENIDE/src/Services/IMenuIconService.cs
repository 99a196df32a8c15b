using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Services
{
	/// <summary>
	/// MenuIcon Service using an ImageListManager
	/// style API
	/// </summary>
	public interface IMenuIconService : IXService
	{
		/// <summary>
		/// The image list of icons we are enumerating
		/// from.
		/// </summary>
		ImageListManager Icons { get; }
	
	}
}
