/*
 * Holds one accessor of a member: a declared flag, an attribute collection and a code body, which
 * the class attributes map to XML. Loading of the "code" field is handed to CodeValue through
 * IXmlCustomFieldDelegator, and CopyDeepClone fills this accessor from another one when a member
 * is cloned.
 */
using System;

namespace MELMEREN.SourceCode.UserData
{
	[Serializable]
	[XMLElement(100, "code", "")]
	[XMLCollection(50, "attributes", "Attribute", typeof(Attribute))]
	[XMLAttribute("isDeclared", "Declared")]
	public class Accessor : DataObject, IAccessor, IXmlCustomFieldDelegator
	{
		private AttributeCollection attributes;
		internal BooleanValue isDeclared;
		private CodeValue code;

		#region IXmlCustomFieldDelegator Members

		bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names)
		{
			// Only the "code" field is delegated. Any other name, or a CodeValue that declines,
			// yields false with every out value set to null.
			if(fieldName == "code")
			{
				if(this.code.GetCustomFieldInfo(out obj, out field, out names))
				{
					return true;
				}
			}

			obj = null;
			field = null;
			names = null;
			return false;
		}

		#endregion

		#region cTors
		#region protected Accessor(XmlLoaderInfo info)
		protected Accessor(XmlLoaderInfo info) : base(info)
		{
			// The loading constructor creates the attribute collection at once. The public
			// constructor leaves it to be created on first access and marks the accessor as
			// declared.
			this.code = new CodeValue(this, null);
			this.attributes = new AttributeCollection(this);
		}
		#endregion

		#region public Accessor(LanguageEntity owner, Code code)
		public Accessor(LanguageEntity owner, Code code) : base(owner)
		{
			this.isDeclared = new BooleanValue(this, true);
			this.code = new CodeValue(this, code);
		}
		#endregion
		#endregion

		/// <summary>
		/// Copies the source's declared flag, attributes and text body into this accessor of a
		/// member's deep clone; the body goes into a new TextCode under the given lock, so the two
		/// bodies are edited apart.
		/// </summary>
		internal void CopyDeepClone(IAccessor accessor, MELMEREN.Threading.IReaderWriterLock syncLock)
		{
			this.isDeclared.Value = accessor.IsDeclared.Value;
			for(int i = 0; i < accessor.Attributes.Count; i++)
			{
				this.Attributes.Add(Attribute.CreateDeepClone(accessor.Attributes[i]));
			}

			// Only a TextCode body is copied; any other kind of body leaves this accessor's code
			// unchanged.
			TextCode textCode = accessor.Code.Value as TextCode;
			if(textCode != null)
			{
				TextCode copy = new TextCode(null, syncLock);
				copy.Text = textCode.Text;
				this.code.Value = copy;
			}
		}

		public bool HasAttributes
		{
			get
			{
				// Reads the field, not the property, so that asking does not create an empty
				// collection.
				return (this.attributes != null && this.attributes.Count > 0);
			}
		}

		IAttributeCollection IHasAttributes.Attributes
		{
			get
			{
				return this.Attributes;
			}
		}

		public AttributeCollection Attributes
		{
			get
			{
				if(this.attributes == null)
				{
					this.attributes = new AttributeCollection(this);
				}

				return this.attributes;
			}
		}

		IBooleanValue IAccessor.IsDeclared
		{
			get
			{
				return this.isDeclared;
			}
		}

		public BooleanValue IsDeclared
		{
			get
			{
				return this.isDeclared;
			}
		}

		ICodeValue IHasCode.Code
		{
			get
			{
				return this.code;
			}
		}

		public CodeValue Code
		{
			get
			{
				return this.code;
			}
		}
	}
}
