/*
 * Holds the TypeConstraint of a generic type parameter, as returned by
 * IGenericTypeParameter.TypeConstraint.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface ITypeConstraintValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		TypeConstraint Value { get; set; }
	}
}
