/*
 * Builds the glyph view for an array of icon methods: one ContainerRowRegion whose children are an
 * IconMethodRowRegion per method, each holding an IconCodeRowRegion for the method body. Every
 * region constructor is given a row from GetCurrentRow, which tracks lastRow across calls so that
 * a new region starts on a fresh row once the previous row has content. DisposeGlyphCode clears
 * lastRow so a later build starts row tracking again.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using MELMEREN.Baltie4.IconCode;
	using MELMEREN.SourceCode;

	using UD = MELMEREN.SourceCode.UserData;
	public class IconMethodsGlyphCodeProvider: AbstractGlyphCodeProvider
	{

		private IconMethod[] iconMethods;
		GlyphCollection lastRow;

		public IconMethod[] IconMethods
		{
			get
			{
				return iconMethods;
			}
		}

		public static IconMethodsGlyphCodeProvider CreateProvider(IconMethod[] iconMethods, bool enableUpdater)
		{
			return new IconMethodsGlyphCodeProvider(iconMethods, enableUpdater);
		}

		private IconMethodsGlyphCodeProvider(IconMethod[] iconMethods, bool enableUpdater)
		{
			this.iconMethods = iconMethods;
		}

		public override void DisposeGlyphCode()
		{
			try
			{
				SyncObject.BeginAction(parentRegion);
				parentRegion.Dispose();
				parentRegion = new RowRegion.NullRowRegion();
				info.RowCollection.Dispose();
				info.CommandToGlyph.Clear();
				lastRow = null;
			}
			finally
			{
				SyncObject.EndAction();
			}
		}

		public override void CreateGlyphCode(BaltieEditorCodeLoaderInfo info)
		{
			base.CreateGlyphCode(info);
			try
			{
				SyncObject.BeginAction(parentRegion);
				parentRegion = new RowRegion.NullRowRegion();
				GlyphCollection lastRow = new GlyphCollection();
				info.RowCollection.Add(lastRow);
				parentRegion = CreateIconMethodsRows(info.RowCollection, iconMethods);
			}
			finally
			{
				SyncObject.EndAction();
			}
		}

		private RowRegion CreateIconMethodsRows(RowCollection rows, IconMethod[] iconMethods)
		{
			// The container takes the first row before any method regions are created.
			ContainerRowRegion iconMethodContainer = new ContainerRowRegion(info, GetCurrentRow(rows), null, SyncObject);
			foreach (UD.TypeMember tm in iconMethods)
			{
				CreateTypeMemberRows(rows, tm, iconMethodContainer.ChildRegions);
			}
			return iconMethodContainer;
		}

		/// <summary>
		/// With lastRow null it returns the last row as is. Later, if the last row is a different
		/// row from the one handed out before or holds glyphs, that row is ended with an
		/// EndOfLineCommand unless it already ends with an EndOfLineGlyph, and a new empty row is
		/// appended and returned; if the earlier row is still last and empty it is reused. Example:
		/// rows [A], lastRow A with three glyphs gives A an end of line and returns new row B.
		/// </summary>
		private GlyphCollection GetCurrentRow(RowCollection rows)
		{
			if (lastRow != null)
			{
				if (lastRow != rows[rows.Count - 1] || rows[rows.Count - 1].Count != 0)
				{
					lastRow = rows[rows.Count - 1];
					if (!(lastRow[lastRow.Count - 1] is EndOfLineGlyph))
						lastRow.Add(new EndOfLineCommand());
					rows.Add(new GlyphCollection());
				}
			}
			return lastRow = rows[rows.Count - 1];
		}

		private void CreateTypeMemberRows(RowCollection rows, UD.TypeMember member, RowRegionCollection rowRegions)
		{
			if (member is MELMEREN.Baltie4.IconCode.IconMethod)
			{
				if (((UD.MethodBase) member).Code.Value is IconCode)
				{
					IconMethod iconMethod = (IconMethod) member;

					// Only the first method that gets into the container has its header locked,
					// since the count grows only when a method is added.
					if (rowRegions.Count == 0)
						iconMethod.HeaderLocked.Value = true;
					RowRegion iconMethodRow = new IconMethodRowRegion(info, GetCurrentRow(rows), iconMethod, SyncObject);
					RowRegion codeRow = CreateCodeRows(rows, iconMethod);
					// Methods are added to the container only when their code region was built.
					if (codeRow != null)
					{
						iconMethodRow.ChildRegions.Add(codeRow);
						rowRegions.Add(iconMethodRow);
					}
				}
			}
		}

		/// <summary>
		/// Returns null when the method's code is not an IconCode.
		/// </summary>
		private RowRegion CreateCodeRows(RowCollection rows, UD.MethodBase methodBase)
		{
			if (methodBase.Code.Value is IconCode)
				return new IconCodeRowRegion(info, GetCurrentRow(rows), (IconCode) methodBase.Code.Value , (IconCode) methodBase.Code.Value, SyncObject);
			return null;
		}

	}
}
