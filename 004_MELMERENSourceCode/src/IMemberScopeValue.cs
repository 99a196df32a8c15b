namespace MELMEREN.SourceCode {
	/// <summary>
	/// Instance members belong to an object and Class members to the type itself.
	/// </summary>
	public enum MemberScope {
		Instance,
		Class,

		// Names other versions of the code use; a member without a scope is static.
		InstanceVirtual = Instance,
		Static = Class,
		None = Class
	}
	public interface IMemberScopeValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		MemberScope Value { get; set; }
	}
}
