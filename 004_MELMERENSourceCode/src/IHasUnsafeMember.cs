namespace MELMEREN.SourceCode {
	/// <summary>
	/// Represents a member that may be declared with the keyword unsafe in C#.
	/// </summary>
	public interface IHasUnsafeMember {
		/// <summary>
		/// Indicates whether a the member is declared with the keyword unsafe in C#
		/// </summary>
		IBooleanValue IsUnsafeMember { get; }
	}
}
