namespace MELMEREN.SourceCode.XmlDoc {
	/// <summary>
	/// A parser of XML documentation comments.
	/// </summary>
	public interface IXmlDocParser {
	}
}
