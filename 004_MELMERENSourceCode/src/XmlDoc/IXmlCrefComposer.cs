/*
 * Builds a cref string for a code object.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlCrefComposer {
		string Compose(ICodeObject obj);
	}
}
