namespace MELMEREN.SourceCode {
	/// <summary>
	/// Represent a member that have formal parameterlists (properties, methods...)
	/// </summary>
	public interface IHasFormalParameterList {
		/// <summary>
		/// The formal parameterlist
		/// </summary>
		IFormalParameterList FormalParameters { get; }
	}
}
