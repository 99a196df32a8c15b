using System;
using System.Drawing;
using MELMEREN.XUtility;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// Provides display names for colors.
	/// </summary>
	public interface IColorNameService: IXService, IDisposable {
		/// <summary>
		/// Used for tooltips, so the returned text is meant for display.
		/// </summary>
		string GetColorName(Color color);
		string GetColorName(KnownColor knownColor);
		/// <summary>
		/// Names the service can return.
		/// </summary>
		string[] SupportedNames {get;}
	}
}
