namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Quality a <see cref="BaltieEditorControl"/> draws its glyphs in.
	/// </summary>
	public enum RenderQuality
	{
		Default,
	}
}
