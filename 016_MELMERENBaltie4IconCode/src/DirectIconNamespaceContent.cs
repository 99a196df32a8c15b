/*
 * A namespace member whose content is icon code held in a code value, with a template name stored
 * as text and resolved to a Template on first access. The XML attributes map the template name and
 * the code element. The custom-field hook forwards the "code" field to the code value so that
 * value can describe its own field. The explicit interface property and the public property return
 * the same code value.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	[XMLAttribute("template", "Template", Default = "Baltie 3D Application")]
	[XMLElement(100, "code", "")]
	public class DirectIconNamespaceContent : NamespaceMember, IDirectContent, IXmlCustomFieldDelegator
	{
		internal CodeValue code;
		private StringValue template;
		private Template currentTemplate;
		
		bool MELMEREN.SourceCode.UserData.IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names)
		{
			// Only the "code" field is delegated; for any other name, or when the code value
			// declines, the out values are set to null and false is returned.
			if (fieldName == "code" && code.GetCustomFieldInfo(out obj, out field, out names))
				return true;
			
			obj= null;
			field= null;
			names= null;
			return false;
		}
		
		protected DirectIconNamespaceContent(XmlLoaderInfo info)
			: base(info)
		{
			code= new CodeValue(this, null);
		}
		
		protected internal override void Initialize(XmlLoaderInfo info)
		{
		}


		public DirectIconNamespaceContent(LanguageEntity entity, string code)
			: base(entity)
		{
			IconCode iconCode= new IconCode(this);
			this.template= new StringValue(this, "Baltie 3D Application");
			this.code= new CodeValue(this, iconCode);
		}

		public Template Template
		{
			get
			{
				// Resolved lazily and cached; a name that TemplateManager cannot find throws on
				// every access, because nothing is cached after a failed lookup.
				if (currentTemplate == null)
				{
					currentTemplate= TemplateManager.TemplateFromName(template.Value);
					if (currentTemplate == null)
						throw new ApplicationException("Cannot find template '" + template.Value + "'");
				}
				return currentTemplate;
			}
		}

		public string TemplateCategory
		{
			get
			{
				return Template.Category;
			}
		}

		public StringValue TemplateName
		{
			get
			{
				return template;
			}
		}
		
		ICodeValue IDirectContent.DirectCodeValue
		{
			get
			{
				return this.code;
			}
		}
		
		public CodeValue DirectCodeValue
		{
			get
			{
				return this.code;
			}
		}
	}
}
