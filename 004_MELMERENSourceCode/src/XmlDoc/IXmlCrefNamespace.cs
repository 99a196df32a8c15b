namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names a namespace (prefix N:).
	/// </summary>
	public interface IXmlCrefNamespace : IXmlCref {
	}
}
