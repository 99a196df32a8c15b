namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names a field (prefix F:).
	/// </summary>
	public interface IXmlCrefField : IXmlCref {
	}
}
