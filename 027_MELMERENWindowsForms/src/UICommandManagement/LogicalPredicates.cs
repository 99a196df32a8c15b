namespace MELMEREN.Windows.Forms.UICommandManagement
{
	#region class AndPredicate
	/// <summary>
	/// Represents a conjunction of two boolean operands.
	/// </summary>
	public sealed class AndPredicate: FunctionPredicate
	{
		/// <summary>
		/// Initializes a new instance of the AndPredicate class to
		/// a conjunction of the two boolean operands given as parameters.
		/// </summary>
		public AndPredicate(IPredicate operand1, IPredicate operand2):
				base(operand1, operand2)
		{}

		/// <summary>
		/// Returns true if and only if both operands are true.
		/// </summary>
		protected override bool Function(bool operandValue1, bool operandValue2)
		{ return operandValue1 && operandValue2; }
	}
	#endregion	// class AndPredicate

	#region class OrPredicate
	/// <summary>
	/// Represents a disjunction of two boolean operands.
	/// </summary>
	public sealed class OrPredicate: FunctionPredicate
	{
		/// <summary>
		/// Initializes a new instance of the OrPredicate class to
		/// a disjunction of the two boolean operands given as parameters.
		/// </summary>
		public OrPredicate(IPredicate operand1, IPredicate operand2):
				base(operand1, operand2)
		{}

		/// <summary>
		/// Returns true if either (or both) operand is true.
		/// </summary>
		protected override bool Function(bool operandValue1, bool operandValue2)
		{ return operandValue1 || operandValue2; }
	}
	#endregion	// class OrPredicate

	#region class XorPredicate
	/// <summary>
	/// Represents an exclusive-OR function of two boolean operands.
	/// </summary>
	public sealed class XorPredicate: FunctionPredicate
	{
		/// <summary>
		/// Initializes a new instance of the XorPredicate class to
		/// an exclusive-OR function of the two boolean operands given as parameters.
		/// </summary>
		public XorPredicate(IPredicate operand1, IPredicate operand2):
				base(operand1, operand2)
		{}

		/// <summary>
		/// Returns true if either operand, but not both, is true.
		/// </summary>
		protected override bool Function(bool operandValue1, bool operandValue2)
		{ return operandValue1 ^ operandValue2; }
	}
	#endregion	// class XorPredicate

	#region class EqualsPredicate
	/// <summary>
	/// Represents a boolean-equality function of two boolean operands.
	/// </summary>
	public sealed class EqualsPredicate: FunctionPredicate
	{
		/// <summary>
		/// Initializes a new instance of the EqualsPredicate class to
		/// a boolean-equality of the two boolean operands given as parameters.
		/// </summary>
		public EqualsPredicate(IPredicate operand1, IPredicate operand2):
				base(operand1, operand2)
		{}

		/// <summary>
		/// Returns true if and only if both operands are true or both are false.
		/// </summary>
		protected override bool Function(bool operandValue1, bool operandValue2)
		{ return operandValue1 == operandValue2; }
	}
	#endregion	// class EqualsPredicate

	#region class NotPredicate
	/// <summary>
	/// Represents a negation of a boolean operand.
	/// </summary>
	public sealed class NotPredicate: FunctionPredicate
	{
		/// <summary>
		/// Initializes a new instance of the NotPredicate class to
		/// a negation of the boolean operand given as a parameter.
		/// </summary>
		public NotPredicate(IPredicate operand):
				base(operand, PrimitivePredicate.False)
		{}

		/// <summary>
		/// Returns true if and only if operand is false
		/// </summary>
		protected override bool Function(bool operandValue1, bool operandValue2)
		{ return !operandValue1; }
	}
	#endregion	// class NotPredicate
}
