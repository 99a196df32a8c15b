/*
 * Describes one code element the completion engine handles, classified by
 * CodeCompletionClassification, with its source region, parent, name, type, parameters,
 * constraints, flags, attributes, references and XML documentation; Container lists what it holds.
 */
using System;
using System.Xml;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionObject : IHasCodeCompletionClassification
	{
		ICompilationUnitSegmentRegion Location
		{
			get;
		}
		
		ICodeCompletionObject Parent
		{
			get;
		}
		
		GeneralName ExplicitlyImplementedInterface
		{
			get;
		}
		
		string Name
		{
			get;
		}
		
		ICodeCompletionParameters TypeParameters
		{
			get;
		}
		
		ICodeCompletionBaseTypes BaseTypes
		{
			get;
		}
		
		ICodeCompletionContainer Container
		{
			get;
		}
		
		GeneralName NamespaceOrTypeName
		{
			get;
		}
		
		ITypeLiteral Type
		{
			get;
		}
		
		ICodeCompletionParameters FormalParameters
		{
			get;
		}
		
		ICodeCompletionConstraints Constraints
		{
			get;
		}
		
		/// <summary>
		/// Packs modifiers as bit flags; visibility and parameter passing are multi-bit fields,
		/// read through VisibilityMask and ParameterMask.
		/// </summary>
		CodeCompletionAdditionals Additionals
		{
			get;
		}
		
		ICodeCompletionBoundary VisibleTo
		{
			get;
		}
		
		ICodeCompletionAttributeSet Attributes
		{
			get;
		}
		
		ICountedEnumerable<ICodeCompletionReference> References
		{
			get;
		}
		
		XmlReader XmlDocumentation
		{
			get;
		}
		
		Object UnderlyingObject
		{
			get;
		}
	}
}
