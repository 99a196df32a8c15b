/*
 * Combinable flags for icon code fragments; None sets none of them.
 */
using System;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    [Flags]
    public enum IconCodeFragmentFlags {
        None = 0,
        KeepSameIndent = 1,
    }
}
