/*
 * Derives a font family, em size and style from a template font through out parameters.
 */
using System.Drawing;

namespace MELMEREN.Windows.Forms.TreeManagement
{
	public interface IFontTransform
	{
		void Transform(Font templateFont, out FontFamily resultFamily, out float emSize, out FontStyle resultStyle);
	}
}
