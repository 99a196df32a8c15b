/*
 * A counted set of object resolutions for one name, indexed by type parameter count; Representant
 * picks one entry and IsClassificationConsistent tells whether the entries agree in kind.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionNameResolution : IEnumerable<ICodeCompletionObjectResolution>
	{
		int Count
		{
			get;
		}
		
		bool IsClassificationConsistent
		{
			get;
		}
    	
		ICodeCompletionObjectResolution Representant
		{
			get;
		}
		
		ICodeCompletionObjectResolution this[int typeParameterCount]
		{
			get;
		}
		
		bool GenericsPresent
		{
			get;
		}
	}
}
