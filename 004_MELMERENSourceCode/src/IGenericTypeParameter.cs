using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// A generic type parameter with its name and the constraints applied to it.
	/// </summary>
	public interface IGenericTypeParameter : IChangeNotifier {
		/// <summary>
		/// References the name of the type parameter.
		/// </summary>
		IStringValue Name { get; }

		/// <summary>
		/// Defines any type constraints applied to this type parameter.
		/// </summary>
		ITypeConstraintValue TypeConstraint { get; }

		/// <summary>
		/// References the type which constraints substition for the type parameter so that it only
		/// accepts types inheritance that type.
		/// </summary>
		ITypeReference ClassConstraintType { get; }

		/// <summary>
		/// References the collection of interfaces which constraints substition for the type parameter so that it only
		/// accepts types inheritance that interface.
		/// </summary>
		ITypeReferenceCollection InterfaceConstraintTypes { get; }

		/// <summary>
		/// Indicates if the a parameterless default constructor must ne available so that substituted
		/// types for the type parameter provide such ctor.
		/// </summary>
		IBooleanValue ConstructorConstraint { get; }
	}
}
