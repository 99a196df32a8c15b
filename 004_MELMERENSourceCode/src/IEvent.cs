using System;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents anevent declaration.
	/// </summary>
	[CLSCompliant(false)]
	public interface IEvent : IExplicitInterfaceImplementation, IProperTypeMember, IHasLinkage, IHasName, IHasMemberAccess
	{
		/// <summary>
		/// Gets the type of the delegate of the event.
		/// </summary>
		ITypeReference DelegateType { get; }

		/// <summary>
		/// Gets or sets the accessor for the 'add' behavior
		/// of the event.
		/// </summary>
		IAccessor AddAccessor
		{
			// The whole accessor can be replaced; AddAccessorChanged reports the replacement.
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the accessor for the 'remove' behavior
		/// of the event.
		/// </summary>
		IAccessor RemoveAccessor
		{
			// RemoveAccessorChanged reports the replacement. IsDeclared on the accessor tells
			// whether it is written explicitly.
			get;
			set;
		}

		/// <summary>
		/// When the accessor of the 'add' behavior of the event is changed.
		/// </summary>
		event ChangeEventHandler AddAccessorChanged;
		/// <summary>
		/// When the accessor of the 'remove' behavior of the event is changed.
		/// </summary>
		event ChangeEventHandler RemoveAccessorChanged;
	}
}
