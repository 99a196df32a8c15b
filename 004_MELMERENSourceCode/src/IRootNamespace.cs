using MELMEREN.CodeCompletion;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// represents the root namespace
	/// </summary>
	public interface IRootNamespace : INamespace {
		/// <summary>
		/// collection of references
		/// </summary>
		IReferenceCollection References { get; }
		/// <summary>
		/// Root object for code completion lookups, and a member search across the whole tree.
		/// </summary>
		MELMEREN.CodeCompletion.ICodeCompletionObject CodeCompletionRoot { get; }
		ITypeMember[] FindMembers(IFindMemberParameters args);
	}
}
