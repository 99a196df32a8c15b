namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names a property or indexer (prefix P:).
	/// </summary>
	public interface IXmlCrefProperty : IXmlCref {
	}
}
