/*
 * A type as written, with its category, keyword or name, inner Type and array dimensions, plus any
 * preresolved resolution.
 */
using System;

namespace MELMEREN.CodeCompletion
{
	public interface ITypeLiteral
	{
		TypeLiteralCategory Category
		{
			get;
		}
		
		string Keyword
		{
			get;
		}
		
		GeneralName Name
		{
			get;
		}
		
		int ArrayDimensions
		{
			get;
		}
		
		ITypeLiteral Type
		{
			get;
		}
		
		ICodeCompletionObjectResolution PreresolvedResolution
		{
			get;
		}
	}
}
