/*
 * Exposes the type reference that an element is declared with.
 */
using System;

namespace MELMEREN.SourceCode {
	[CLSCompliant(false)]
	public interface IHasType {
		ITypeReference Type { get; }
	}
}
