/*
 * A UITypeEditor that overrides nothing, keeping every base default.
 */
using System.Drawing.Design;

namespace MELMEREN.SourceCode {
	public sealed class NullUITypeEditor : UITypeEditor {
	}
}
