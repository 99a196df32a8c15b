/*
 * Builds the editor row region for a namespace: child namespaces get nested namespace regions and
 * icon classes get class regions, which reuse the same code loader info and sync object.
 */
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

		/// <summary>
		/// Namespaces and icon classes get rows; other members stay hidden.
		/// </summary>
		protected override bool CanCreateRegion(ICodeObject o)
		{
			return o is Namespace || o is MELMEREN.Baltie4.IconCode.IconCodeClass;
		}

		protected override RowRegion CreateRegion(ICodeObject item, GlyphCollection startRow)
		{
			if (item is Namespace)
				return new NamespaceRowRegion(CodeLoaderInfo, startRow, (Namespace)item, sync);
			// Anything that is not a Namespace is cast to IconCodeClass, so only items accepted by
			// CanCreateRegion may reach here.
			return new ClassRowRegion(CodeLoaderInfo, startRow, (MELMEREN.Baltie4.IconCode.IconCodeClass)item, sync);
		}

		public override RowRegion RegionOnNextRow
		{
			get
			{
				// The next row is the first child region; with no children this returns null.
				if (HasChildRegions)
					return ChildRegions[0];
				else return null;
			}
		}
	}
}
