using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Rows of an icon class: a region for each of its icon methods, each holding the region of
	/// the method's code; methods added to or removed from the class add or remove their rows.
	/// </summary>
	public class ClassRowRegion : CodeObjectRowRegion
	{
		public IconCodeClass Class { get { return (IconCodeClass)Owner; } }

		public ClassRowRegion(BaltieEditorCodeLoaderInfo codeLoaderInfo, GlyphCollection startRow, IconCodeClass owner, SyncBoolObject sync)
		: base(codeLoaderInfo, startRow, owner, sync)
		{
			owner.Members.Inserted += new CollectionChangeHandler(Members_Inserted);
			owner.Members.Removed += new CollectionChangeHandler(Members_Removed);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && Class != null)
				{
					Class.Members.Removed -= new CollectionChangeHandler(Members_Removed);
					Class.Members.Inserted -= new CollectionChangeHandler(Members_Inserted);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Only methods written in icons get rows.
		/// </summary>
		protected override bool CanCreateRegion(ICodeObject o)
		{
			return o is IconMethod && ((IconMethod)o).Code.Value is MELMEREN.Baltie4.IconCode.IconCode;
		}

		/// <summary>
		/// The method's header goes on <paramref name="startRow"/>, its code on a new row after it.
		/// </summary>
		protected override RowRegion CreateRegion(ICodeObject item, GlyphCollection startRow)
		{
			IconMethod method = (IconMethod)item;
			MELMEREN.Baltie4.IconCode.IconCode code = (MELMEREN.Baltie4.IconCode.IconCode)method.Code.Value;
			RowRegion methodRegion = new IconMethodRowRegion(CodeLoaderInfo, startRow, method, sync);
			GlyphCollection codeRow = CodeLoaderInfo.BaltieEditorControl.AddNewRow(startRow.Row + 1, false, false);
			methodRegion.ChildRegions.Add(new IconCodeRowRegion(CodeLoaderInfo, codeRow, code, code, sync));
			return methodRegion;
		}

		public override RowRegion RegionOnNextRow
		{
			get
			{
				// The first method's header follows the class row.
				if (HasChildRegions)
					return ChildRegions[0];
				return null;
			}
		}
	}
}
