/*
 * Read-only wrapper for a TypeConstraint member, with three shared instances, Reference, Value and
 * None, picked by the static GetValue; UntypedValue gives the boxed member, and both setters
 * throw.
 */
using System;

namespace MELMEREN.SourceCode.ReflectedData {
	public class TypeConstraintValue : EnumValue, ITypeConstraintValue {
		private readonly MELMEREN.CodeCompletion.TypeConstraint val;

		/// <summary>
		/// Each of the three listed members returns its shared instance; any other value throws
		/// InvalidOperationException without a message.
		/// </summary>
		public static TypeConstraintValue GetValue(MELMEREN.CodeCompletion.TypeConstraint value) {
			switch (value) {
				case MELMEREN.CodeCompletion.TypeConstraint.Reference:
					return ReferenceValue;
				case MELMEREN.CodeCompletion.TypeConstraint.Value:
					return ValueValue;
				case MELMEREN.CodeCompletion.TypeConstraint.None:
					return NoneValue;
				default:
					throw new InvalidOperationException();
			}
		}

		protected TypeConstraintValue(DataObject creator, MELMEREN.CodeCompletion.TypeConstraint value) : base(creator) {
			val = value;
		}

		/// <summary>
		/// Gives the boxed TypeConstraint, not the wrapper.
		/// </summary>
		public override object UntypedValue {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public MELMEREN.CodeCompletion.TypeConstraint Value {
			get {
				return val;
			}
			set {
				throw BuildReadOnlyException();
			}
		}

		public static readonly TypeConstraintValue ReferenceValue = new TypeConstraintValue(null, MELMEREN.CodeCompletion.TypeConstraint.Reference);
		public static readonly TypeConstraintValue ValueValue = new TypeConstraintValue(null, MELMEREN.CodeCompletion.TypeConstraint.Value);
		public static readonly TypeConstraintValue NoneValue = new TypeConstraintValue(null, MELMEREN.CodeCompletion.TypeConstraint.None);
	}
}
