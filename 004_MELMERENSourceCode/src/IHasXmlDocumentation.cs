/*
 * Gives two string forms of an element's XML documentation, inner and outer.
 */
namespace MELMEREN.SourceCode {
	public interface IHasXmlDocumentation {
		string GetXmlDocumentationInner();
		string GetXmlDocumentationOuter();
	}
}
