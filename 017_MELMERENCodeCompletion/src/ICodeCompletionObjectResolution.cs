/*
 * A counted, array-copyable set of resolution items with one representative and a flag for
 * agreeing classifications.
 */
using System.Collections;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionObjectResolution : IEnumerable<ObjectResolutionItem>
	{
		int Count
		{
			get;
		}
		
		void CopyTo(ObjectResolutionItem[] array, int index);
		
		bool IsClassificationConsistent
		{
			get;
		}
		
		ObjectResolutionItem Representant
		{
			get;
		}
	}
}
