namespace MELMEREN.SourceCode {
	/// <summary>
	/// All the overloadable operators
	/// </summary>
	public enum OperatorSymbol {
		/// <summary>
		/// The members of this enum are the operators that can be overloaded. They come in three
		/// groups: unary, binary arithmetic and bitwise, and comparison.
		/// </summary>
		Plus,
		Minus,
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
		LessThanOrEqual,

		// Names other versions of the code use for the same operators; the project file writes
		// the names above.
		Addition = Plus,
		Subtraction = Minus,
		And = BitwiseAnd,
		Or = BitwiseOr,
		Xor = ExclusiveOr,
		Not = LogicalNot,
		BitNot = OnesComplement,
		Product = Multiply,
		Divide = Division,
		Modulo = Modulus,
		Equal = Equality,
		NotEqual = Inequality,
		ShiftLeft = LeftShift,
		ShiftRight = RightShift,
		GreaterEqualThan = GreaterThanOrEqual,
		LessEqualThan = LessThanOrEqual,
		Truecheck = True,
		Falsecheck = False
	}

	/// <summary>
	/// A value holding which operator symbol an operator declaration uses.
	/// </summary>
	public interface IOperatorSymbolValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		OperatorSymbol Value { get; set; }
	}
}
