namespace MELMEREN.SourceCode {
	/// <summary>
	/// Basic interface for objects that may have custom attributes.
	/// </summary>
	public interface IHasAttributes {
		/// <summary>
		/// Determines whether the attribute field is not <code>null</code>
		/// </summary>
		bool HasAttributes { get; }
		/// <summary>
		/// Provides a list of custom attributes attached to this object.
		/// </summary>
		IAttributeCollection Attributes { get; }
	}
}
