using System.Xml;

namespace MELMEREN.SourceCode.XmlDoc
{
	/// <summary>
	/// A fragment of XML documentation.
	/// </summary>
	internal class XmlValue : IXmlValue
	{
		/// <summary>
		/// The XML of this XmlValue.
		/// </summary>
		protected string _xml;
		/// <summary>
		/// Gets the XML of this XmlValue.
		/// </summary>
		public string Xml
		{
			get {
				return _xml;
			}
		}
		/// <summary>
		/// Gets the text of this XmlValue.
		/// </summary>
		public string Text
		{
			get {
				// Null and empty XML both give an empty text without parsing.
				if (_xml== null || _xml== string.Empty)
				{
					return string.Empty;
				}
				XmlDocument document= new XmlDocument();
				// With no resolver, external entities and DTDs are not fetched.
				document.XmlResolver= null;
				// The fragment is wrapped in a root element so that text with several top-level
				// nodes parses. Malformed XML makes LoadXml throw.
				document.LoadXml("<xml>" + _xml + "</xml>");
				return document.DocumentElement.InnerText;
			}
		}

		/// <summary>
		/// Initializes a new instance of XmlValue.
		/// </summary>
		/// <param name="xml"></param>
		public XmlValue(string xml)
		{
			_xml = xml;
		}

		/// <summary>
		/// Gets a string that represents this instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Xml;
		}

	}
}
