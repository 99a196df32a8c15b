using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	public class NamespaceRowRegion : CodeObjectRowRegion
	{
		public Namespace Namespace { get { return (Namespace)Owner; } }
		
		public NamespaceRowRegion(BaltieEditorCodeLoaderInfo codeLoaderInfo, GlyphCollection startRow, Namespace owner, SyncBoolObject sync)
		: base(codeLoaderInfo, startRow, owner, sync)
		{ }

		public override RowRegion RegionOnNextRow
		{
			get
			{
				// Only the first child region counts as the next row's region; with no children
				// this returns null.
				if (HasChildRegions)
					return ChildRegions[0];
				else return null;
			}
		}
	}
}
