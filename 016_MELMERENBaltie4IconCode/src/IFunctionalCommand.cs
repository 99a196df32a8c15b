namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// An icon generated as a call of a method or property; the tokenizer gives it its symbol by
	/// <see cref="PrototypeType"/>.
	/// </summary>
	public interface IFunctionalCommand
	{
		/// <summary>
		/// The member form of the call.
		/// </summary>
		PrototypeType PrototypeType
		{
			get;
		}

		/// <summary>
		/// The call template for the given argument count.
		/// </summary>
		string GetMethodCall(int argumentCount);

		/// <summary>
		/// The call template of the inverse form, or null if the icon has none.
		/// </summary>
		string GetInverseMethodCall(int argumentCount);

		/// <summary>
		/// The type name of the call's result for the given argument count.
		/// </summary>
		string GetReturnType(int argumentCount);
	}
}
