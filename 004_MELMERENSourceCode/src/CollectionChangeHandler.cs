namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a dlgaate for handling events of the <see cref="CollectionChangeArgs"/>.
	/// </summary>
	public delegate void CollectionChangeHandler(object sender, CollectionChangeArgs e);
}
