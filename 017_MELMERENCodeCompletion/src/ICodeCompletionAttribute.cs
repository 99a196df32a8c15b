/*
 * Describes an applied attribute by type name, parameters and target; HasProperty tests a property
 * name that GetValue reads.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.CodeCompletion
{
	public interface ICodeCompletionAttribute
	{
		GeneralName TypeName
		{
			get;
		}
		
		IEnumerable<ICodeCompletionAttributeParameter> Parameters
		{
			get;
		}
		
		AttributeTarget Target
		{
			get;
		}
		
		bool HasProperty(string propertyName);
		Object GetValue(string propertyName);
	}
}
