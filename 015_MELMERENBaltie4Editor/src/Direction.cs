namespace MELMEREN.Baltie4.Editor
{
	/// <summary>
	/// The way a <see cref="CharacterSelectionControl"/> lays out its buttons.
	/// </summary>
	public enum Direction
	{
		Horizontal,
		Vertical,
	}
}
