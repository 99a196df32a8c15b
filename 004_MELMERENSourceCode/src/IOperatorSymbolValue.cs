namespace MELMEREN.SourceCode {
	/// <summary>
	/// All the overloadable operators
	/// </summary>
	public enum OperatorSymbol {
		/// <summary>
		/// The members of this enum are the operators that can be overloaded. They come in three
		/// groups: unary, binary arithmetic and bitwise, and comparison.
		/// </summary>
		Addition,
		Subtraction,
		LogicalNot,
		OnesComplement,
		Increment,
		Decrement,
		True,
		False,
		Multiply,
		Division,
		Modulus,
		BitwiseAnd,
		BitwiseOr,
		ExclusiveOr,
		LeftShift,
		RightShift,
		Equality,
		Inequality,
		GreaterThan,
		GreaterThanOrEqual,
		LessThan,
		LessThanOrEqual
	}

	/// <summary>
	/// A value holding which operator symbol an operator declaration uses.
	/// </summary>
	public interface IOperatorSymbolValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		OperatorSymbol Value { get; set; }
	}
}
