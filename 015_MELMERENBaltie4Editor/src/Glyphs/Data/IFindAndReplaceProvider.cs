/*
 * Carries the settings of one find-and-replace request: text or glyphs to find and to replace
 * with, matching options, direction, and a current position.
 */
using System;
using System.Drawing;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IFindAndReplaceProvider {
        BaltieEditorControl BaltieEditorControl { get; set; }
        FindAndReplaceType FindAndReplaceType { get; }
        String FindWhatString { get; }
        Glyph[] FindWhatGlyphs { get; }
        String ReplaceWithString { get; }
        bool MatchIconTypeOnly { get; }
        Glyph[] ReplaceWithGlyphs { get; }
        /// <summary>
        /// Settable, unlike the matching options, so callers can switch between find and replace.
        /// </summary>
        bool ReplaceMode { get; set; }
        bool MatchCase { get; }
        bool MatchWholeWord { get; }
        bool ReverseDirection { get; }
        Point CurrentCoordinates { get; set; }
    }
}
