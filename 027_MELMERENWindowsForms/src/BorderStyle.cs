using System.Windows.Forms;
using MELMEREN.Drawing;
using MELMEREN.Threading;

namespace MELMEREN.Windows.Forms {
	/// <summary>
	/// The first group draws three-dimensional edges, the second single-tone lines.
	/// </summary>
	public enum BorderStyle {
		None,
		// Three-dimensional things
		Sunken,
		SunkenThin,
		Raised,
		RaisedThin,
		Etched,
		Bump,
		// Mono-styles
		FixedSingle,
		FixedDouble,
		Dotted,
		Dashed,
		// Names other versions use for the sunken three-dimensional edge.
		Fixed3D = Sunken,
		ThreeDimensional = Sunken,
		Client = Sunken
	}
}
