/*
 * Read-only wrapper for an OperatorSymbol member. One shared instance exists per listed member,
 * each created with a null creator, and GetOperatorSymbolValue hands them out, so callers never
 * build their own. UntypedValue and Value both give the stored member, and both setters throw the
 * exception built by BuildReadOnlyException, so a property grid edit reaching this object fails
 * instead of changing a shared value.
 */
namespace MELMEREN.SourceCode.ReflectedData {
	public class OperatorSymbolValue : EnumValue, IOperatorSymbolValue {
		private OperatorSymbol val;

		/// <summary>
		/// The boxed OperatorSymbol is returned, so object.Equals with another boxed copy of the
		/// same member is true, which is what the default-value check over UntypedValue in the
		/// converter compares.
		/// </summary>
		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Protected: outside subclasses, GetOperatorSymbolValue is the only way in, and the
		/// creator passed here goes to GeneralValue unchanged.
		/// </summary>
		protected OperatorSymbolValue(DataObject creator, OperatorSymbol value) : base(creator) {
			val = value;
		}

		/// <summary>
		/// A straight lookup over twenty-two listed members, each returning its static instance, so
		/// asking twice for Equality yields the same object both times. A member missing from this
		/// switch, or a cast number outside the enum, throws NotImplementedException whose message
		/// is the value's text, so adding a member to OperatorSymbol also needs a case here and a
		/// matching static field below.
		/// </summary>
		public static OperatorSymbolValue GetOperatorSymbolValue(OperatorSymbol value) {
			switch (value) {
				case OperatorSymbol.Addition:
					return AdditionValue;
				case OperatorSymbol.Subtraction:
					return SubtractionValue;
				case OperatorSymbol.LogicalNot:
					return LogicalNotValue;
				case OperatorSymbol.OnesComplement:
					return OnesComplementValue;
				case OperatorSymbol.Increment:
					return IncrementValue;
				case OperatorSymbol.Decrement:
					return DecrementValue;
				case OperatorSymbol.True:
					return TrueValue;
				case OperatorSymbol.False:
					return FalseValue;
				case OperatorSymbol.Multiply:
					return MultiplyValue;
				case OperatorSymbol.Division:
					return DivisionValue;
				case OperatorSymbol.Modulus:
					return ModulusValue;
				case OperatorSymbol.BitwiseAnd:
					return BitwiseAndValue;
				case OperatorSymbol.BitwiseOr:
					return BitwiseOrValue;
				case OperatorSymbol.ExclusiveOr:
					return ExclusiveOrValue;
				case OperatorSymbol.LeftShift:
					return LeftShiftValue;
				case OperatorSymbol.RightShift:
					return RightShiftValue;
				case OperatorSymbol.Equality:
					return EqualityValue;
				case OperatorSymbol.Inequality:
					return InequalityValue;
				case OperatorSymbol.GreaterThan:
					return GreaterThanValue;
				case OperatorSymbol.GreaterThanOrEqual:
					return GreaterThanOrEqualValue;
				case OperatorSymbol.LessThan:
					return LessThanValue;
				case OperatorSymbol.LessThanOrEqual:
					return LessThanOrEqualValue;
				default:
					throw new System.NotImplementedException(value.ToString());
			}
		}

		/// <summary>
		/// Typed view of the same stored member; assigning it throws just as UntypedValue does.
		/// </summary>
		public OperatorSymbol Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		/// <summary>
		/// Static readonly instances, one per case in the switch above; they are shared across all
		/// callers, so none of them can hold per-use state.
		/// </summary>
		public static readonly OperatorSymbolValue AdditionValue = new OperatorSymbolValue(null, OperatorSymbol.Addition);
		public static readonly OperatorSymbolValue SubtractionValue = new OperatorSymbolValue(null, OperatorSymbol.Subtraction);
		public static readonly OperatorSymbolValue LogicalNotValue = new OperatorSymbolValue(null, OperatorSymbol.LogicalNot);
		public static readonly OperatorSymbolValue OnesComplementValue = new OperatorSymbolValue(null, OperatorSymbol.OnesComplement);
		public static readonly OperatorSymbolValue IncrementValue = new OperatorSymbolValue(null, OperatorSymbol.Increment);
		public static readonly OperatorSymbolValue DecrementValue = new OperatorSymbolValue(null, OperatorSymbol.Decrement);
		public static readonly OperatorSymbolValue TrueValue = new OperatorSymbolValue(null, OperatorSymbol.True);
		public static readonly OperatorSymbolValue FalseValue = new OperatorSymbolValue(null, OperatorSymbol.False);
		public static readonly OperatorSymbolValue MultiplyValue = new OperatorSymbolValue(null, OperatorSymbol.Multiply);
		public static readonly OperatorSymbolValue DivisionValue = new OperatorSymbolValue(null, OperatorSymbol.Division);
		public static readonly OperatorSymbolValue ModulusValue = new OperatorSymbolValue(null, OperatorSymbol.Modulus);
		public static readonly OperatorSymbolValue BitwiseAndValue = new OperatorSymbolValue(null, OperatorSymbol.BitwiseAnd);
		public static readonly OperatorSymbolValue BitwiseOrValue = new OperatorSymbolValue(null, OperatorSymbol.BitwiseOr);
		public static readonly OperatorSymbolValue ExclusiveOrValue = new OperatorSymbolValue(null, OperatorSymbol.ExclusiveOr);
		public static readonly OperatorSymbolValue LeftShiftValue = new OperatorSymbolValue(null, OperatorSymbol.LeftShift);
		public static readonly OperatorSymbolValue RightShiftValue = new OperatorSymbolValue(null, OperatorSymbol.RightShift);
		public static readonly OperatorSymbolValue EqualityValue = new OperatorSymbolValue(null, OperatorSymbol.Equality);
		public static readonly OperatorSymbolValue InequalityValue = new OperatorSymbolValue(null, OperatorSymbol.Inequality);
		public static readonly OperatorSymbolValue GreaterThanValue = new OperatorSymbolValue(null, OperatorSymbol.GreaterThan);
		public static readonly OperatorSymbolValue GreaterThanOrEqualValue = new OperatorSymbolValue(null, OperatorSymbol.GreaterThanOrEqual);
		public static readonly OperatorSymbolValue LessThanValue = new OperatorSymbolValue(null, OperatorSymbol.LessThan);
		public static readonly OperatorSymbolValue LessThanOrEqualValue = new OperatorSymbolValue(null, OperatorSymbol.LessThanOrEqual);
	}
}
