/*
 * Typed list of type references, for example IGenericTypeParameter.InterfaceConstraintTypes, with
 * add, remove, lookup and change reporting.
 */
using System;

namespace MELMEREN.SourceCode {

	[CLSCompliant(false)]
	public interface ITypeReferenceCollection : IChangeReportingCollection {
		int Add(ITypeReference value);
		void Remove(ITypeReference value);
		bool Contains(ITypeReference value);
		void CopyTo(ITypeReference[] array, int index);
		ITypeReference this[int index] { get; }
	}
}
