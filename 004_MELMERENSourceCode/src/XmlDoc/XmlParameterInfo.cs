/*
 * Holds a parameter's name together with its XML description value, both set once by the
 * constructor.
 */
namespace MELMEREN.SourceCode.XmlDoc
{
	internal class XmlParameterInfo
	{
		protected string _name;
		protected IXmlValue _description;
		public string Name { get { return _name; } }
		public IXmlValue Description { get { return _description; } }

		public XmlParameterInfo( string name, IXmlValue description )
		{
			_name = name;
			_description = description;
		}
	}
}
