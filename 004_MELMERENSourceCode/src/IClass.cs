using System;

using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a class to be generated.
	/// </summary>
	[CLSCompliant(false)]
	public interface IClass : ITypeDeclaration, IHasBaseType
	{
    /// <summary>
    /// Gets a collection of generic type parameters to be generated.
    /// </summary>
    IGenericTypeParameterCollection TypeParameters { get; }

		/// <summary>
		/// Gets whether the class is declared as an interface.
		/// </summary>
    bool IsInterface { get; }
    /// <summary>
		/// Gets whether the class is declared as a structure.
		/// </summary>
    bool IsStructure { get; }
    /// <summary>
    /// Gets whether the class is declared as a normal class.
    /// </summary>
    bool IsClass { get; }

		/// <summary>
		/// Gets the type of declaration of the class.
		/// </summary>
		IClassTypeValue ClassType { get; }

		/// <summary>
		/// Gets the inheritance of the class structure.
		/// </summary>
		IClassInheritanceValue Inheritance { get; }

		/// <summary>
		/// Gets a collection of interfaces to be implemented by the class;
		/// </summary>
		ITypeReferenceCollection ImplementedInterfaces { get; }

		/// <summary>
		/// Gets a collection of the members of the class.
		/// </summary>
		ITypeMemberCollection Members { get; }

    /// <summary>
		/// Gets all the fields of the class.
		/// </summary>
    IField[] GetFields();
    /// <summary>
		/// Gets all the properties of the class.
		/// </summary>
    IProperty[] GetProperties();
    /// <summary>
		/// Gets all the events of the class.
		/// </summary>
    IEvent[] GetEvents();
    /// <summary>
		/// Gets all the indexers of the class.
		/// </summary>
    IIndexer[] GetIndexers();
    /// <summary>
		/// Gets all the constructors of the class.
		/// </summary>
    IConstructor[] GetConstructors();
	}
}
