namespace MELMEREN.SourceCode {
	/// <summary>
	/// Instance members belong to an object and Class members to the type itself.
	/// </summary>
	public enum MemberScope {
		Instance,
		Class
	}
	public interface IMemberScopeValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		MemberScope Value { get; set; }
	}
}
