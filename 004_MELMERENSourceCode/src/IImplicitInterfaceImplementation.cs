/*
 * Reports whether an element implicitly implements an interface, and which interface.
 */
using System;

namespace MELMEREN.SourceCode {
	[CLSCompliant(false)]
	public interface IImplicitInterfaceImplementation {
		bool ImplicitImplementingInterface { get; }
		ITypeReference ImplicitInterface { get; }
	}
}
