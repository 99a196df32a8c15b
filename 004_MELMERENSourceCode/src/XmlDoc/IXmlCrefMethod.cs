namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names a method, constructor or operator (prefix M:).
	/// </summary>
	public interface IXmlCrefMethod : IXmlCref {
	}
}
