/*
 * Shows a single IconCode as one IconCodeRowRegion. CreateGlyphCode sets a NullRowRegion
 * placeholder so SyncObject has a region to bracket, adds a first empty row to the loader's row
 * collection and builds the code region on it. DisposeGlyphCode tears the region, rows and
 * command-to-glyph map down and leaves a NullRowRegion rather than null.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	using MELMEREN.Baltie4.IconCode;

	public class IconCodeGlyphCodeProvider: AbstractGlyphCodeProvider
	{

		private IconCode iconCode;
		private bool enableUpdater;

		public MELMEREN.Baltie4.IconCode.IconCode IconCode
		{
			get
			{
				return iconCode;
			}
		}

		/// <summary>
		/// Defaults the updater to enabled.
		/// </summary>
		public static IconCodeGlyphCodeProvider CreateProvider(IconCode dataToTransform)
		{
			return CreateProvider(dataToTransform, true);
		}

		public static IconCodeGlyphCodeProvider CreateProvider(IconCode dataToTransform, bool enableUpdater)
		{
			return new IconCodeGlyphCodeProvider(dataToTransform, enableUpdater);
		}

		private IconCodeGlyphCodeProvider(IconCode dataToTransform, bool enableUpdater)
		{
			this.iconCode = dataToTransform;
			this.enableUpdater = enableUpdater;
		}

		public override void DisposeGlyphCode()
		{
			try
			{
				SyncObject.BeginAction(parentRegion);
				parentRegion.Dispose();
				// TopLevelRegion keeps returning an object after disposal instead of null.
				parentRegion = new RowRegion.NullRowRegion();
				info.RowCollection.Dispose();
				info.CommandToGlyph.Clear();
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
				parentRegion = new RowRegion.NullRowRegion();
				SyncObject.BeginAction(parentRegion);
				GlyphCollection lastRow = new GlyphCollection();
				info.RowCollection.Add(lastRow);
				// The cast is valid because the region was just created as IconCodeRowRegion.
				parentRegion = new IconCodeRowRegion(info, lastRow, iconCode, iconCode, SyncObject);
				((IconCodeRowRegion)parentRegion).EnableUpdater = enableUpdater;
			}
			finally
			{
				SyncObject.EndAction();
			}
		}

	}
}
