namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names a type (prefix T:).
	/// </summary>
	public interface IXmlCrefType : IXmlCref {
	}
}
