namespace MELMEREN.SourceCode.XmlDoc
{
	/// <summary>
	/// Summary description for XmlDocParser.
	/// </summary>
	public class XmlDocParser : IXmlDocParser
	{
		/// <summary>
		/// This class declares no members of its own.
		/// </summary>
		public XmlDocParser()
		{
		}
	}
}
