/*
 * Exposes a glyph's extendable command and converts the glyph to an extended version.
 */
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IExtendableGlyph {
        IExtendableCommand IconCommand {
            get;
        }

        void ConvertToExtendedVersion();
    }
}
