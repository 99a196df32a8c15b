namespace MELMEREN.SourceCode {
	/// <summary>
	/// A member of a type that is not itself a type: a field, method, property, event, indexer,
	/// operator, constructor or destructor. It has a scope, may be unsafe and carries XML documentation.
	/// </summary>
	public interface IProperTypeMember : ITypeMember, IHasMemberScope, IHasUnsafeMember, IHasXmlDocumentation {
	}
}
