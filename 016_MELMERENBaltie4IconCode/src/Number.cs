namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The digit or sign a numeral icon shows; runs of numeral icons are fused into one
	/// number literal by the tokenizer.
	/// </summary>
	public enum Number
	{
		Zero = 0,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		/// <summary>
		/// The decimal point.
		/// </summary>
		Dot,
		/// <summary>
		/// The exponent sign (E) between mantissa and exponent.
		/// </summary>
		Mantissa,
		/// <summary>
		/// Positive infinity.
		/// </summary>
		Infinity,
		Point = Dot,
		ESymbol = Mantissa,
		PositiveInfinity = Infinity,
		// Digit names another version uses.
		_0 = Zero,
		_1 = One,
		_2 = Two,
		_3 = Three,
		_4 = Four,
		_5 = Five,
		_6 = Six,
		_7 = Seven,
		_8 = Eight,
		_9 = Nine
	}
}
