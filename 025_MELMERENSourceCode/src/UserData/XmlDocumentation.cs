/*
 * Stores the documentation parts of a LanguageEntity as XmlValue objects plus a parameter
 * collection, and its XMLElement and XMLCollection attributes give each part an element name and
 * an order. The summary, returns, value, example and remarks parts are created on first access
 * through their public getters, under a lock on the instance. The explicit IXmlDocFullInfo members
 * return the raw fields, so they yield null for parts never touched. The current language's
 * generator renders the whole object as documentation text, either bare, wrapped in a member
 * element, or as an XmlReader over the wrapped text.
 */
using System.IO;
using System.Text;
using System.Xml;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode.UserData
{
	[XMLElement(20, "summary", "summary", Optional = true)]
	[XMLElement(30, "returns", "returns", Optional = true)]
	[XMLElement(60, "value", "Value", Optional = true)]
	[XMLElement(40, "example", "example", Optional = true)]
	[XMLElement(50, "remarks", "remarks", Optional = true)]
	[XMLCollection(70, "parameters", "param", typeof(XmlDocumentationParameter))]
	public class XmlDocumentation : 
		DataObject, 
		MELMEREN.SourceCode.XmlDoc.IXmlDocFullInfo
	{
		#region doc info model

		private XmlValue summary;
		private XmlValue returns;
		private XmlValue value;
		private XmlValue example;
		private XmlValue remarks;
		private XmlDocumentationParameterCollection parameters;

		protected XmlDocumentation(XmlLoaderInfo info) : base(info)
		{
			// Both constructors create the parameter collection, so Parameters is never null.
			parameters = new XmlDocumentationParameterCollection(this);
		}

		public XmlDocumentation(LanguageEntity owner) : base(owner)
		{
			parameters = new XmlDocumentationParameterCollection(this);
		}

		public XmlValue Summary
		{
			get
			{
				if (summary == null)
				{
					// Double-checked: the second null test stops two threads that both saw null
					// from creating two XmlValue objects.
					lock (this)
					{
						if (summary == null)
						{
							summary = new XmlValue(this, null);
						}
					}
				}
				return summary;
			}
		}

		public XmlValue Returns
		{
			get
			{
				if (returns == null)
				{
					lock (this)
					{
						if (returns == null)
						{
							returns = new XmlValue(this, null);
						}
					}
				}
				return returns;
			}
		}

		public XmlValue Example
		{
			get
			{
				if (example == null)
				{
					lock (this)
					{
						if (example == null)
						{
							example = new XmlValue(this, null);
						}
					}
				}
				return example;
			}
		}



		public XmlValue Remarks
		{
			get
			{
				if (remarks == null)
				{
					lock (this)
					{
						if (remarks == null)
						{
							remarks = new XmlValue(this, null);
						}
					}
				}
				return remarks;
			}
		}

		public string GetXmlDocumentationOuter()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<member>");
			// The writer formats with Utils.CurrentUICulture, and the generator writes straight
			// into sb, between the opening tag appended above and the closing tag appended after
			// both are disposed.
			using (StringWriter sw = new StringWriter(sb, Utils.CurrentUICulture))
			{
				using (IGenerator gen = LanguageManager.CurrentLanguage.CreateGenerator(sw))
				{
					gen.GenerateDocumentation(this, false);
				}
			}
			sb.Append("</member>");
			return sb.ToString();
		}

		public string GetXmlDocumentationInner()
		{

			StringBuilder sb = new StringBuilder();
			using (StringWriter sw = new StringWriter(sb, Utils.CurrentUICulture))
			{
				using (IGenerator gen = LanguageManager.CurrentLanguage.CreateGenerator(
					sw))
				{
					gen.GenerateDocumentation(this, false);
				}
			}
			return sb.ToString();
		}

		public XmlReader GetReader()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<member>");
			using (StringWriter sw = new StringWriter(sb, Utils.CurrentUICulture))
			{
				using (IGenerator gen = LanguageManager.CurrentLanguage.CreateGenerator(sw))
				{
					gen.GenerateDocumentation(this, false);
				}
			}
			sb.Append("</member>");
			// Returns a reader over a snapshot of the generated text, so later edits to this
			// object do not affect it.
			return new XmlTextReader(new StringReader(sb.ToString()));
		}

		public XmlValue Value
		{
			get 
			{
				if (value == null)
				{
					lock (this)
					{
						if (value == null)
						{
							value = new XmlValue(this, null);
						}
					}
				}
				return value;
			}
		}


		public XmlDocumentationParameterCollection Parameters
		{
			get
			{
				return parameters;
			}
		}
		#endregion

		#region compatibility code

		#region xml doc comment info model

		XmlDoc.IXmlValue XmlDoc.IXmlDocFullInfo.Example
		{
			get 
			{
				return example;
			}
		}

		XmlDoc.IXmlValue XmlDoc.IXmlDocFullInfo.Remarks 
		{
			get 
			{
				return remarks;
			}
		}

		System.Collections.IEnumerable XmlDoc.IXmlDocFullInfo.Exceptions
		{
			get
			{
				// Exceptions, permissions and see-also entries are not modelled, so these three
				// report null instead of empty sequences.
				return null;
			}
		}

		System.Collections.IEnumerable XmlDoc.IXmlDocFullInfo.Permissions
		{
			get
			{
				return null;
			}
		}

		System.Collections.IEnumerable XmlDoc.IXmlDocFullInfo.SeeAlsoes
		{
			get
			{
				return null;
			}
		}

		XmlDoc.IXmlValue XmlDoc.IXmlDocInfo.Returns 
		{
			get 
			{
				return returns;
			}
		}
		
		XmlDoc.IXmlValue XmlDoc.IXmlDocInfo.Summary
		{
			get 
			{
				return summary;
			}
		}

		XmlDoc.IXmlValue XmlDoc.IXmlDocInfo.Value
		{
			get 
			{
				return value;
			}
		}

		System.Collections.IEnumerable XmlDoc.IXmlDocInfo.Parameters
		{
			get
			{
				return parameters;
			}
		}

		/// <summary>
		/// No cref id is kept for this object.
		/// </summary>
		XmlDoc.IXmlCref XmlDoc.IXmlReferable.CrefID
		{
			get { return null; }
		}

		#endregion

		#endregion

	}
}
