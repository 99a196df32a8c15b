namespace MELMEREN.SourceCode {
	/// <summary>
	/// Delegate for beeing informed about a new analysed member
	/// </summary>
	public delegate void MemberFoundDelegate(ITypeMember member);
}
