namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Represents a constructor declaration.
	/// </summary>
	public interface IConstructor : IHasFormalParameterList, IProperTypeMember, IHasMemberAccess, IHasCode
	{
		/// <summary>
		/// Gets the constructor call performed at the very beginning.
		/// </summary>
		ISuperCallValue SuperCall { get; }
    /// <summary>
		/// Gets the arguments for the super constructor.
		/// </summary>
    IPositionalParameterCollection SuperConstructorArgs { get; }
	}
}
