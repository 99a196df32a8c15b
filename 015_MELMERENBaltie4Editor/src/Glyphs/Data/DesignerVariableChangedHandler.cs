namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Handles a change of a designer variable of the editor.
	/// </summary>
	public delegate void DesignerVariableChangedHandler(object sender, DesignerVariableChangedEventArgs e);
}
