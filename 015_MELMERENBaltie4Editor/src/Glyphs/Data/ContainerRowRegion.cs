/*
 * Declares a row region subtype that adds nothing to RowRegion and passes all four constructor
 * arguments to its base.
 */
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
	public class ContainerRowRegion : RowRegion {
		public ContainerRowRegion(BaltieEditorCodeLoaderInfo codeLoaderInfo, GlyphCollection startRow, ICodeObject owner, SyncBoolObject sync)
			: base(codeLoaderInfo, startRow, owner, sync) {
		}
	}
}
