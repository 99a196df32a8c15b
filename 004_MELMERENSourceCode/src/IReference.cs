namespace MELMEREN.SourceCode {
	/// <summary>
	/// a reference to an external assembly
	/// </summary>
	public interface IReference : IChangeNotifier {
		/// <summary>
		/// Gets the name of the reference
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the fullname of the reference
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// Gets the rootnamespace the refenrece belongs to
		/// </summary>
		IRootNamespace RootNamespace { get; }
	}
}
