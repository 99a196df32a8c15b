namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Which side of a pair an icon stands for (bracket, brace, comment, XML tag): the
	/// opening one, the closing one, or both at once. The editor (015) names the sides by how
	/// the glyph is drawn; those names are the same values under other names.
	/// </summary>
	public enum IconDirection
	{
		/// <summary>
		/// The opening icon of a pair.
		/// </summary>
		Start = 0,
		/// <summary>
		/// The closing icon of a pair.
		/// </summary>
		End = 1,
		/// <summary>
		/// One icon standing for the whole pair (a new bracket not yet split, an empty XML tag).
		/// </summary>
		StartEnd = 2,
		Begin = Start,
		Left = Start,
		West = Start,
		Front = Start,
		In = Start,
		Down = Start,
		OPEN = Start,
		Right = End,
		East = End,
		Back = End,
		Out = End,
		Up = End,
		CLOSE = End,
		OpenClose = StartEnd,
		Vizual3 = StartEnd
	}
}
