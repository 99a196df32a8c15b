namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// Handles the building of the editor's context menu.
	/// </summary>
	public delegate void BuildingContextMenuEventHandler(object sender, BuildingContextMenuEventArgs e);
}
