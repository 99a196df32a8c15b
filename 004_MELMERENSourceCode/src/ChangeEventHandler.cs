namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a dlgaate for handling events of the <see cref="ChangeEventArgs"/>.
	/// </summary>
	public delegate void ChangeEventHandler(object sender, ChangeEventArgs e);
}
