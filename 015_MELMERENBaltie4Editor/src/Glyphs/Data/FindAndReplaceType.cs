namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// What find and replace looks for: text inside glyphs or a sequence of glyphs.
	/// </summary>
	public enum FindAndReplaceType
	{
		Strings,
		Glyphs,
	}
}
