/*
 * Maps between cref references and code objects, in both directions.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlCrefResolver {
		ICodeObject GetCodeObject(IXmlCref cref);
		IXmlCref GetCref(ICodeObject codeObject);
	}
}
