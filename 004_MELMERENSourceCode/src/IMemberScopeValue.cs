namespace MELMEREN.SourceCode {
	/// <summary>
	/// Instance members belong to an object and Class members to the type itself.
	/// </summary>
	public enum MemberScope {
		Instance,
		Class,

		// Names other versions of the code use; a member without a scope is static.
		[System.ComponentModel.Browsable(false)]
		InstanceVirtual = Instance,
		[System.ComponentModel.Browsable(false)]
		Static = Class,
		[System.ComponentModel.Browsable(false)]
		None = Class,
		[System.ComponentModel.Browsable(false)]
		Object = Instance,
		[System.ComponentModel.Browsable(false)]
		Public = Instance
	}
	public interface IMemberScopeValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		MemberScope Value { get; set; }
	}
}
