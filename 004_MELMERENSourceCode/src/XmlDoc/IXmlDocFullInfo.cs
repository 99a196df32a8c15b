/*
 * Full XML documentation, which adds remarks, an example and untyped lists of permissions,
 * exceptions and see-also entries.
 */
using System.Collections;

namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlDocFullInfo : IXmlDocInfo {
		IXmlValue Remarks { get; }
		IXmlValue Example { get; }
		IEnumerable Permissions { get; }
		IEnumerable Exceptions { get; }
		IEnumerable SeeAlsoes { get; }


	}
}
