/*
 * Parameter documentation entry, made of the parameter name and its description.
 */
namespace MELMEREN.SourceCode.XmlDoc {
	public interface IXmlParameterInfo {
		string Name { get; }
		IXmlValue Description { get; }
	}
}
