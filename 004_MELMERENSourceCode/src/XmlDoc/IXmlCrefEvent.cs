namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A cref that names an event (prefix E:).
	/// </summary>
	public interface IXmlCrefEvent : IXmlCref {
	}
}
