/*
 * Abstract base for attribute parameters: subclasses supply Name and Expression, and the class
 * also offers a shared empty parameter array.
 */
namespace MELMEREN.CodeCompletion
{
	using System;
	using System.Diagnostics;

	[DebuggerStepThrough]
	public abstract class AbstractCodeCompletionAttributeParameter
		:
		ICodeCompletionAttributeParameter
	{
		/// <summary>
		/// A zero-length array has no elements to change, so this one instance can be handed to
		/// every caller.
		/// </summary>
		public static readonly ICodeCompletionAttributeParameter[] EmptyAttributeParameters = new ICodeCompletionAttributeParameter[0];

		#region Implementation of ICodeCompletionAttributeParameter

		public abstract String Name
		{
			get;
		}

		public abstract String Expression
		{
			get;
		}

		#endregion
	}
}
