/*
 * Resolutions of several names, counted, looked up by name, and with one representative entry.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionResolution : IEnumerable<ICodeCompletionNameResolution>
	{
		int Count
		{
			get;
		}
		
		ICodeCompletionNameResolution Representant
		{
			get;
		}
		
		ICodeCompletionNameResolution this[string name]
		{
			get;
		}
	}
}
