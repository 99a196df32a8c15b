/*
 * Stores one documented parameter as two owned StringValue objects and serves itself as its own
 * IXmlValue, so the description is exposed as both plain text and XML without a separate value
 * object.
 */
namespace MELMEREN.SourceCode.UserData
{
	[XMLAttribute("name", "Name")]
	[XMLAttribute("description", "Description")]
	public class XmlDocumentationParameter : 
		DataObject,
		MELMEREN.SourceCode.XmlDoc.IXmlParameterInfo,
		MELMEREN.SourceCode.XmlDoc.IXmlValue
	{
		private StringValue name;
		private StringValue description;

		/// <summary>
		/// xml loader constructor, do not use.
		/// </summary>
		protected XmlDocumentationParameter(XmlLoaderInfo info) : base(info)
		{
		}

		/// <summary>
		/// constructor
		/// </summary>
		public XmlDocumentationParameter(DataObject owner, string name, string description) : base(owner)
		{
			// StringValue turns a null name or description into an empty string.
			this.name = new StringValue(this, name);
			this.description = new StringValue(this, description);
		}

		XmlDoc.IXmlValue XmlDoc.IXmlParameterInfo.Description
		{
			get 
			{ 
				return this;
			}
		}

		/// <summary>
		/// Description
		/// </summary>
		public StringValue Description
		{
			get
			{
				return description;
			}
		}

		/// <summary>
		/// Name
		/// </summary>
		public StringValue Name
		{
			get
			{
				return name;
			}
		}

		string MELMEREN.SourceCode.XmlDoc.IXmlParameterInfo.Name
		{
			get { return this.Name.Value; }
		}

		public string Text
		{
			get 
			{
				return this.description.Value;
			}
		}

		/// <summary>
		/// Returns the same description text as Text, with no conversion.
		/// </summary>
		public string Xml
		{
			get 
			{
				return this.description.Value;
			}
		}
	}
}
