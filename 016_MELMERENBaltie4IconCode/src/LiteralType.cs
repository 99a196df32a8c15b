namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The type of a literal icon and of the C# literal generated from it. The XML form
	/// is Integer, String, Real, Double or Char (see IconTypeConverter); the other names are the
	/// spellings the editor (015) uses for the same values.
	/// </summary>
	public enum LiteralType
	{
		Int32 = 0,
		String = 1,
		Single = 2,
		Double = 3,
		Char = 4,
		/// <summary>
		/// A literal of type byte.
		/// </summary>
		Byte = 5,
		Integer = Int32,
		Int = Int32,
		Float = Single,
		FloatLiteral = Single,
		StringLiteral = String,
		Character = Char
	}
}
