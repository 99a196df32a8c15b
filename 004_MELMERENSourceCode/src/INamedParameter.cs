/*
 * Argument given by member name; it adds MemberName to the expression and raw-value flag of a
 * positional argument.
 */
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode {
	public interface INamedParameter : IPositionalParameter {
		IStringValue MemberName { get; }
	}
}
