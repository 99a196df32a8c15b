/*
 * Returns a set's attributes of one type name, or tests for their presence.
 */
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionAttributeSet
	{
		IEnumerable<ICodeCompletionAttribute> GetAttributes(GeneralName typeName);
		
		bool Contains(GeneralName typeName);
	}
}
