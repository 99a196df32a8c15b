using System;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// A module member may also be an orphan: when it is not declared
	/// in a TypeDeclaration (such as IClassUnit)
	/// </summary>
	[CLSCompliant(false)]
	public interface ITypeMember : INamespaceMember, ICodeObject, IHasAttributes, IChangeNotifier,
		IHasReadOnly, IHasMemorizer, IHiding {
		/// <summary>
		/// Gets the declaring typedeclaration. Could return null if there isn't any.
		/// </summary>
		ITypeDeclaration DeclaringMember { get; }
	}
}
