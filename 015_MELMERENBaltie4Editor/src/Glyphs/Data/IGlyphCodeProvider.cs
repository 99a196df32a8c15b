/*
 * Builds glyph code from loader info, adds or removes glyph commands, and exposes the top-level
 * row region.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    public interface IGlyphCodeProvider {
        void CreateGlyphCode(BaltieEditorCodeLoaderInfo info);
        void RemoveGlyphCommand(Glyph glyph);
        void AddGlyphCommand(Glyph glyph);
        void RemoveAllGlyphs();
        void DisposeGlyphCode();
        RowRegion TopLevelRegion { get; }
    }
}
