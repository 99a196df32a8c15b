/*
 * Settable value object that holds an ITypeLiteral; ITypeReference builds on it.
 */
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	public interface ITypeLiteralValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		ITypeLiteral Value { get; set; }
	}
}
