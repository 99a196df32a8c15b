using System.Collections;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon that stands for other commands (a bracket pair, a fake union, a variable call):
	/// search and matching look at the commands it provides.
	/// </summary>
	public interface ICommandsProvider
	{
		/// <summary>
		/// True when the icon is also a command of its own, besides the ones it provides.
		/// </summary>
		bool RealCommandItself
		{
			get;
		}

		/// <summary>
		/// The icon commands this icon stands for.
		/// </summary>
		IEnumerable Commands
		{
			get;
		}
	}
}
