/*
 * Named element that exposes the type reference it derives from.
 */
using System;

namespace MELMEREN.SourceCode {
	[CLSCompliant(false)]
	public interface IHasBaseType : IHasName {
		ITypeReference BaseType { get; }
	}
}
