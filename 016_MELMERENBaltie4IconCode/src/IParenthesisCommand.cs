namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// One side of a pair of icons (bracket, brace, XML tag): pairs of the same
	/// <see cref="ParenthesisType"/> are matched by their direction.
	/// </summary>
	public interface IParenthesisCommand
	{
		/// <summary>
		/// Whether this icon opens, closes or stands for the whole pair.
		/// </summary>
		IconDirection IconDirection
		{
			get;
		}

		/// <summary>
		/// The kind of pair; only icons of the same kind match each other.
		/// </summary>
		string ParenthesisType
		{
			get;
		}
	}
}
