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
		/// <summary>
		/// No operator chosen yet (a new operator icon); property grids do not offer it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		None,

		// Names other versions of the code use for the same operators; the project file writes
		// the names above.
		[System.ComponentModel.Browsable(false)]
		Addition = Plus,
		[System.ComponentModel.Browsable(false)]
		Subtraction = Minus,
		[System.ComponentModel.Browsable(false)]
		And = BitwiseAnd,
		[System.ComponentModel.Browsable(false)]
		Or = BitwiseOr,
		[System.ComponentModel.Browsable(false)]
		Xor = ExclusiveOr,
		[System.ComponentModel.Browsable(false)]
		Not = LogicalNot,
		[System.ComponentModel.Browsable(false)]
		BitNot = OnesComplement,
		[System.ComponentModel.Browsable(false)]
		Product = Multiply,
		[System.ComponentModel.Browsable(false)]
		Divide = Division,
		[System.ComponentModel.Browsable(false)]
		Modulo = Modulus,
		[System.ComponentModel.Browsable(false)]
		Equal = Equality,
		[System.ComponentModel.Browsable(false)]
		NotEqual = Inequality,
		[System.ComponentModel.Browsable(false)]
		ShiftLeft = LeftShift,
		[System.ComponentModel.Browsable(false)]
		ShiftRight = RightShift,
		[System.ComponentModel.Browsable(false)]
		GreaterEqualThan = GreaterThanOrEqual,
		[System.ComponentModel.Browsable(false)]
		LessEqualThan = LessThanOrEqual,
		[System.ComponentModel.Browsable(false)]
		Truecheck = True,
		[System.ComponentModel.Browsable(false)]
		Falsecheck = False,
		[System.ComponentModel.Browsable(false)]
		Exclusive = ExclusiveOr,
		[System.ComponentModel.Browsable(false)]
		Multiplication = Multiply,
		[System.ComponentModel.Browsable(false)]
		BitwiseNot = OnesComplement,
		[System.ComponentModel.Browsable(false)]
		GreaterThanEqual = GreaterThanOrEqual,
		[System.ComponentModel.Browsable(false)]
		LessThanEqual = LessThanOrEqual,
		// Plus and Minus serve as unary operators too (ISymbolOperator.IsBinary tells them apart).
		[System.ComponentModel.Browsable(false)]
		Unary_Add = Plus,
		[System.ComponentModel.Browsable(false)]
		Unary_Subtraction = Minus
	}

	/// <summary>
	/// A value holding which operator symbol an operator declaration uses.
	/// </summary>
	public interface IOperatorSymbolValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		OperatorSymbol Value { get; set; }
	}
}
