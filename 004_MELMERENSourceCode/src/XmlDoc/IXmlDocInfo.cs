/*
 * Basic XML documentation: summary, returns and value texts, and an untyped list of parameters.
 */
using System.Collections;

namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlDocInfo : IXmlReferable {
		IXmlValue Summary { get; }
		IXmlValue Returns { get; }
		IXmlValue Value { get; }
		IEnumerable Parameters { get; }
	}
}
