using System;

namespace MELMEREN.CodeCompletion // Top Namespace
{
	#region EventCodeNode
	/// <summary>
	/// Represents an event declaration.
	/// </summary>
	public class EventCodeNode : AbstractNontypeMemberCodeNode
	{
		/// <summary>
		/// Initializes a new instance of <see cref="EventCodeNode"/>.
		/// </summary>
		public EventCodeNode(GeneralName name, ITypeLiteral type, CodeCompletionAdditionals additionals)
			: base(name, additionals, type)
		{
		}

		/// <inheritdoc/>
		public override CodeCompletionClassification Classification
		{
			get
			{
				return CodeCompletionClassification.Event;
			}
		}
	}
	#endregion EventCodeNode
}
