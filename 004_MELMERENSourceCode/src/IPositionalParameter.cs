/*
 * Argument written as an expression string, together with a RawValue flag.
 */
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode {
	public interface IPositionalParameter {
		IStringValue Expression { get; }
		IBooleanValue RawValue { get; }
	}
}
