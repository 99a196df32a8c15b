/*
 * Type literal value that also reports whether it is assigned or unsafe, gives a string form, and
 * resolves itself through code completion.
 */
using System;
using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	[CLSCompliant(false)]
	public interface ITypeReference : ITypeLiteralValue {
		bool IsAssigned { get; }
		bool IsUnsafe { get; }
		IStringValue StringValue { get; }
		ICodeCompletionObjectResolution CodeCompletionResolve();
	}
}
