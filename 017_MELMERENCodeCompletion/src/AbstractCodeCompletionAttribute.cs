/*
 * Abstract base that leaves every ICodeCompletionAttribute member abstract, so each concrete
 * attribute supplies its type name, parameters, target and the HasProperty/GetValue lookup by
 * property name.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;

	[DebuggerStepThrough]
	public abstract class AbstractCodeCompletionAttribute
		:
		ICodeCompletionAttribute
	{
		#region Implementation of ICodeCompletionAttribute

		public abstract GeneralName TypeName
		{
			get;
		}

		public abstract IEnumerable<ICodeCompletionAttributeParameter> Parameters
		{
			get;
		}

		public abstract AttributeTarget Target
		{
			get;
		}

		public abstract Boolean HasProperty(String propertyName);

		public abstract Object GetValue(String propertyName);

		#endregion
	}
}
