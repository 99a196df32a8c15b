using System;
using MELMEREN.Parser;
using MELMEREN.SourceCode.XmlDoc;
using MELMEREN.SourceCode.Languages;
using System.CodeDom.Compiler;


namespace MELMEREN.SourceCode {
	#region IGenerator
	/// <summary>
	/// A class capable of generating code and comments out of source code graphs
	/// or XML documentations.
	/// </summary>
	[CLSCompliant(false)]
	public interface IGenerator : IDisposable {
		/// <summary>
		/// Gets an ordinary default writer
		/// </summary>
		GeneratorWriter Writer { get; }

		/// <summary>
		/// Gets the outermost CodeLocation of the generated code
		/// </summary>
		CodeLocation TopMostCodeLocation {
			// Outermost location of the generated code.
			get;
		}

		/// <summary>
		/// Finish the generation of the current outputstream
		/// </summary>
		void Finish();

		/// <summary>
		/// Generates the root namespace
		/// </summary>
		/// <param name="ns">the namespace</param>
		void GenerateRootNamespace(IRootNamespace ns);
		/// <summary>
		/// generates the source for a nested namespace
		/// </summary>
		/// <param name="containerGenerator">The containergenerator</param>
		/// <param name="ns">the namespace</param>
		void GenerateNestedNamespace(IContainerGenerator containerGenerator, INestedNamespace ns);

		/// <summary>
		/// generates the source for a typedeclaration
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The typedeclaration</param>
		void GenerateTypeDeclaration(IContainerGenerator containerGenerator, ITypeDeclaration typeDecl);
		/// <summary>
		/// generates the source for a class
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The class</param>
		void GenerateClass(IContainerGenerator containerGenerator, IClass typeDecl);
		/// <summary>
		/// generates the source for a constructor
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The constructor</param>
		void GenerateConstructor(IContainerGenerator containerGenerator, IConstructor typeDecl);
		/// <summary>
		/// generates the source for an operator
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The operator</param>
		void GenerateOperator(IContainerGenerator containerGenerator, IOperator typeDecl);
		/// <summary>
		/// generates the source for a destructor
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The destructor</param>
		void GenerateDestructor(IContainerGenerator containerGenerator, IDestructor typeDecl);
		/// <summary>
		/// generates the source for a delegate
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The delegate</param>
		void GenerateDelegate(IContainerGenerator containerGenerator, IDelegate typeDecl);
		/// <summary>
		/// generates the source for an event
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The event</param>
		[CLSCompliant(false)]
		void GenerateEvent(IContainerGenerator containerGenerator, IEvent typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for an indexer
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The indexer</param>
		void GenerateIndexer(IContainerGenerator containerGenerator, IIndexer typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a property
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The property</param>
		void GenerateProperty(IContainerGenerator containerGenerator, IProperty typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a method
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The method</param>
		void GenerateMethod(IContainerGenerator containerGenerator, IMethod typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a field
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The field</param>
		void GenerateField(IContainerGenerator containerGenerator, IField typeDecl);
		/// <summary>
		/// generates DirectContent
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="directContent">the directcontent</param>
		void GenerateDirectCode(IContainerGenerator containerGenerator, IDirectContent directContent);
		/// <summary>
		/// Generates an enumeration
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="typeDecl">The enumeration</param>
		void GenerateEnumeration(IContainerGenerator containerGenerator, IEnumeration typeDecl);

		/// <summary>
		/// Generates a CodeValue
		/// </summary>
		/// <param name="containerGenerator">Context to generate code in</param>
		/// <param name="code">The CodeValue</param>
		/// <param name="scopeType">The scope the code is for (gets its characteristics needed for certain output)</param>
		void GenerateCodeValue(IContainerGenerator containerGenerator, ICodeValue code, ScopeType scopeType);

		/// <summary>
		/// generates the source for a nested namespace
		/// </summary>
		/// <param name="ns">the namespace</param>
		void GenerateNestedNamespace(INestedNamespace ns);
		/// <summary>
		/// generates the source for a typedeclaration
		/// </summary>
		/// <param name="typeDecl">The typedeclaration</param>
		void GenerateTypeDeclaration(ITypeDeclaration typeDecl);
		/// <summary>
		/// generates the source for a class
		/// </summary>
		/// <param name="typeDecl">The class</param>
		void GenerateClass(IClass typeDecl);
		/// <summary>
		/// generates the source for a constructor
		/// </summary>
		/// <param name="typeDecl">The constructor</param>
		void GenerateConstructor(IConstructor typeDecl);
		/// <summary>
		/// generates the source for an operator
		/// </summary>
		/// <param name="typeDecl">The operator</param>
		void GenerateOperator(IOperator typeDecl);
		/// <summary>
		/// generates the source for a destructor
		/// </summary>
		/// <param name="typeDecl">The destructor</param>
		void GenerateDestructor(IDestructor typeDecl);
		/// <summary>
		/// generates the source for a delegate
		/// </summary>
		/// <param name="typeDecl">The delegate</param>
		void GenerateDelegate(IDelegate typeDecl);
		/// <summary>
		/// generates the source for an event
		/// </summary>
		/// <param name="typeDecl">The event</param>
		[CLSCompliant(false)]
		void GenerateEvent(IEvent typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for an indexer
		/// </summary>
		/// <param name="typeDecl">The indexer</param>
		void GenerateIndexer(IIndexer typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a property
		/// </summary>
		/// <param name="typeDecl">The property</param>
		void GenerateProperty(IProperty typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a method
		/// </summary>
		/// <param name="typeDecl">The method</param>
		void GenerateMethod(IMethod typeDecl, bool interfaceOnly);
		/// <summary>
		/// generates the source for a field
		/// </summary>
		/// <param name="typeDecl">The field</param>
		void GenerateField(IField typeDecl);
		/// <summary>
		/// generates unsafe-keyword if necessary
		/// </summary>
		/// <param name="typeDecl">the typedeclaration</param>
		void GenerateUnsafeModifier(IHasUnsafeMember typeDecl);
		/// <summary>
		/// generates DirectContent
		/// </summary>
		/// <param name="directContent">the directcontent</param>
		void GenerateDirectCode(IDirectContent directContent);
		/// <summary>
		/// Generates an enumeration
		/// </summary>
		/// <param name="typeDecl">The enumeration</param>
		void GenerateEnumeration(IEnumeration typeDecl);

		/// <summary>
		/// Generates a CodeValue
		/// </summary>
		/// <param name="code">The CodeValue</param>
		/// <param name="scopeType">The scope the code is for (gets its characteristics needed for certain output)</param>
		void GenerateCodeValue(ICodeValue code, ScopeType scopeType);

		/// <summary>
		/// Generates a Xml-documentationblock
		/// </summary>
		/// <param name="documentation">the structure containing the XML-documentation</param>
		/// <param name="writeComment">A direct comment will be used so a triple-hyphen has to be added</param>
		void GenerateDocumentation(IXmlDocInfo documentation, bool writeComment);
		/// <summary>
		/// Generates imports
		/// </summary>
		/// <param name="imports">The collection of imports</param>
		void GenerateImports(IImportedNamespaceCollection imports);

		/// <summary>
		/// Generates a ParameterAccessValue
		/// </summary>
		/// <param name="typeDecl">the valued typedeclaration</param>
		void GenerateParameterAccessValue(IParameterAccessValue typeDecl);
		/// <summary>
		/// Generates a FormalParameter
		/// </summary>
		/// <param name="typeDecl">a valued typedeclaration</param>
		void GenerateFormalParameters(IFormalParameterList typeDecl);
		/// <summary>
		/// Generate a FormalParameter without brackets
		/// </summary>
		/// <param name="typeDecl">a valued typedeclaration</param>
		void GenerateFormalParametersWithoutParenthesis(IFormalParameterList typeDecl);
		/// <summary>
		/// Generate an Attribute
		/// </summary>
		/// <param name="value">a valued typedeclaration</param>
		void GenerateAttributeTargetValue(IAttributeTargetValue value);
		/// <summary>
		/// generates attribute on a typedeclaration
		/// </summary>
		/// <param name="typeDecl">a valued typedeclaration</param>
		void GenerateAttributes(IHasAttributes typeDecl);
		/// <summary>
		/// generates a named parameter
		/// </summary>
		/// <param name="parameter">the parameter</param>
		void GenerateNamedParameter(INamedParameter parameter);
		/// <summary>
		/// generates a positional parameter
		/// </summary>
		/// <param name="parameter">the parameter</param>
		void GeneratePositionalParameter(IPositionalParameter parameter);
		/// <summary>
		/// Generates an attribute
		/// </summary>
		/// <param name="typeDecl">the attribute</param>
		void GenerateAttribute(IAttribute typeDecl);
		/// <summary>
		/// Generates a string value
		/// </summary>
		/// <param name="value">the string value</param>
		void GenerateStringValue(IStringValue value);
		/// <summary>
		/// Generates a MemberScopeValue
		/// </summary>
		/// <param name="value">The value</param>
		void GenerateInstance(IMemberScopeValue value);
		/// <summary>
		/// Generates an BooleanValue
		/// </summary>
		/// <param name="value">the boolean value</param>
		void GenerateHidingAllowed(IBooleanValue value);
		/// <summary>
		/// Generates a CodeLinkageValue
		/// </summary>
		/// <param name="value">the valued typedeclaration</param>
		void GenerateVirtualityModifierValue(ICodeLinkageValue value);
		/// <summary>
		/// Generates a FieldModifierValue
		/// </summary>
		/// <param name="value">the valued typedeclaration</param>
		void GenerateFieldCategoryValue(IFieldModifierValue value);
		/// <summary>
		/// Generates an MemberAccessValue
		/// </summary>
		/// <param name="value">the memberaccess</param>
		void GenerateAccessModifierValue(IMemberAccessValue value);
		/// <summary>
		/// Generates an ClassInheritanceValue
		/// </summary>
		/// <param name="value">the value</param>
		void GenerateInheritanceModifierValue(IClassInheritanceValue value);
		/// <summary>
		/// Generates a typereference
		/// </summary>
		/// <param name="value">the reference</param>
		void GenerateTypeReference(ITypeReference value);
		/// <summary>
		/// Generates a typereference appending another string at the end  
		/// </summary>
		/// <param name="value">the type</param>
		/// <param name="stringAfter">the string to append</param>
		void GenerateTypeReference(ITypeReference value, string stringAfter);
		/// <summary>
		/// Issues a global unique index number. This index number can be used on different
		/// GeneratorWriters at the same time. So even if the source is generated with seveal
		/// GeneratorWriters (e.g. into different method bodies) the index numbers will not clash.
		/// </summary>
		/// <remarks>
		/// If the generated source of typedeclarations is added with calls to GenerateTypeDeclaration
		/// the GeneratorWriter ensures that all index numbers are different, even if the same index
		/// generation number is used at all calls of GenerateTypeDeclaration.
		/// </remarks>
		/// <returns>a global unique index</returns>
		int IssueGlobalUniqueIndex();
	}
	#endregion
}
