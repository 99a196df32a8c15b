/*
 * Writes object graphs as XML in the form XmlSourceCodeLoader reads back. XmlSave emits one
 * element per value. Value types become a Value attribute, custom serializers write themselves,
 * and other objects are written by reflecting over their XMLAttributeAttribute and
 * XMLAbstractElementAttribute mappings, recursing into nested objects and collection items. The
 * IXmlSaver supplies ids and tracks written objects, so an object appears in full once with an id
 * and afterwards as an idref. Child elements are written in Order, the order the loader expects.
 */
using System;
using System.Xml;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Collections;
using System.Globalization;

namespace MELMEREN.SourceCode.UserData
{
	public sealed class XmlSourceCodeSaver
	{
		/// <summary>
		/// Sorts element mappings by ascending Order.
		/// </summary>
		private struct XMLAttributeComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((XMLAbstractElementAttribute)x).Order - ((XMLAbstractElementAttribute)y).Order;	
			}
		}
		
		private static XMLAttributeComparer attributeComparer = new XMLAttributeComparer();
		
		/// <summary>
		/// Writes value as one element named localName. When isReferenceOnly is true, a plain
		/// object is written only as an idref.
		/// </summary>
		public static void XmlSave(IXmlSaver saver, string localName, object value, bool isReferenceOnly)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			if (localName == null || localName.Length == 0)
			{
				throw new XMLException("Internal error while saving the project, no element name specified.");
			}
			Type valueType = value.GetType();
			// Value types get no id and no idref; each occurrence is written as its own Value
			// attribute.
			if (valueType.IsValueType)
			{
				string s = XMLSimpleTypeConverter.XMLStringFor(valueType, value);

				saver.Writer.WriteStartElement(localName);
				saver.Writer.WriteAttributeString("Value", s);
				saver.Writer.WriteEndElement();
			}
			else
			{
				// The id is fetched for every reference value, because both the full form and the
				// idref form need it.
				object valueId = saver.GetObjectId(value);
				if (value is IXmlCustomSerializer)
				{
					// The element is built in memory with its id, filled by the object, then
					// copied to the writer. The loader reads it back with ReadNode.
					XmlDocument doc = new XmlDocument();

					XmlElement element = doc.CreateElement(localName);

					XmlAttribute idAt = doc.CreateAttribute("id");

					idAt.Value = valueId.ToString();
					element.Attributes.Append(idAt);

					IXmlCustomSerializer custom = (IXmlCustomSerializer)value;
					custom.Save(saver, element);

					element.WriteTo(saver.Writer);
				}
				else if (value is IXmlCustomSerializer2)
				{
					IXmlCustomSerializer2 custom = (IXmlCustomSerializer2)value;
					// When CanSave is false nothing is written, not even an empty element.
					if (custom.CanSave)
					{
						saver.Writer.WriteStartElement(localName);
						saver.Writer.WriteAttributeString("id", valueId.ToString());

						custom.Save(saver);
						saver.Writer.WriteEndElement();
					}
				}
				else
				{
					saver.Writer.WriteStartElement(localName);

					// Full content is written only for a non-reference-only object seen for the
					// first time. Reference-only writes skip registration, so the object can still
					// be written in full elsewhere.
					if (isReferenceOnly == false && saver.RegisterObjectAsSaved(value))
					{
						// Without an id attribute the loader does not register the object under
						// any id.
						if (value is IXmlSaverObjectId == false || ((IXmlSaverObjectId)value).ShouldWriteObjectId(value))
						{
							saver.Writer.WriteAttributeString("id", valueId.ToString());
						}

						//
						// XMLAttributeAttribute
						//

						XMLAttributeAttribute[] attribOwnerAttribs = (XMLAttributeAttribute[])CustomAttributesCache.GetCustomAttributesInherit(valueType, typeof(XMLAttributeAttribute));

						foreach (XMLAttributeAttribute xmlAttrib in attribOwnerAttribs)
						{
							FieldInfo info;
							object obj;
							XMLNameOverrideAttribute[] attribOverrides;
							XMLNameOverrideProviderAttribute[] attribProviders;
							XmlSourceCodeLoader.LookupFieldInfo(xmlAttrib, value, out info, out obj, out attribOverrides, out attribProviders);

							if (info == null)
							{
								throw new XMLException(String.Format(CultureInfo.InvariantCulture,
										"Internal error, cannot find a field \"{0}\".", xmlAttrib.MemberName));
							}

							object objValue;

							objValue = info.GetValue(obj);
							if (xmlAttrib.SaveReferenceId)
							{
								// A null reference writes no attribute, and the loader then leaves
								// the field untouched.
								if (objValue != null)
								{
									object objValueId;
									objValueId = saver.GetObjectId(objValue);

									saver.Writer.WriteAttributeString(xmlAttrib.Name, objValueId.ToString());
								}
							}
							else
							{
								// handle GeneralValue
								IGeneralValue generalValue = objValue as IGeneralValue;
								if (generalValue != null)
								{
									objValue = generalValue.UntypedValue;
								}

								Type fieldType = info.FieldType;

								// Example: a Default of false and a field value of false, with
								// SaveDefaultValue off, write nothing. The loader then falls back
								// to the same Default.
								object defaultObj = null;
								if (xmlAttrib.Default != null)
								{
									defaultObj = xmlAttrib.Default;

									if (xmlAttrib.DefaultType != null)
									{
										defaultObj = TypeDescriptor.GetConverter(xmlAttrib.DefaultType).ConvertFrom(defaultObj);
									}

									// When a default exists, its runtime type is used for
									// formatting instead of the field type.
									fieldType = xmlAttrib.Default.GetType();
								}

								if (objValue == null)
								{
									objValue = defaultObj;
								}

								// The attribute is written when defaults are always saved, or when
								// the value is non-null and differs from the default.
								if (xmlAttrib.SaveDefaultValue ||
									(objValue != null && objValue.Equals(defaultObj) == false))
								{
									string objValueString = XMLSimpleTypeConverter.XMLStringFor(fieldType, objValue);

									saver.Writer.WriteAttributeString(xmlAttrib.Name, objValueString);
								}
							}
						}

						//
						// XMLAbstractElementAttribute
						//

						XMLAbstractElementAttribute[] elementOwnerAttribs = GetXMLAbstractElementAttributes(valueType);

						// Element mappings come sorted by Order, matching the sequence in which
						// the loader consumes them.
						foreach (XMLAbstractElementAttribute xmlElement in elementOwnerAttribs)
						{
							// Mappings marked Ignore are not written.
							if (xmlElement.Ignore) continue;
							
							FieldInfo info;
							object obj;
							XMLNameOverrideAttribute[] attribOverrides;
							XMLNameOverrideProviderAttribute[] attribProviders;
							XmlSourceCodeLoader.LookupFieldInfo(xmlElement, value, out info, out obj, out attribOverrides, out attribProviders);

							if (info == null)
							{
								throw new XMLException(String.Format(CultureInfo.InvariantCulture,
										"Internal error, cannot find a field \"{0}\".", xmlElement.MemberName));
							}

							object objValue;
							IXmlNameOverrideProvider[] providersObj = null;

							objValue = info.GetValue(obj);

							if (attribProviders != null && attribProviders.Length > 0)
							{
								providersObj = new IXmlNameOverrideProvider[attribProviders.Length];
								for (int i = 0; i < attribProviders.Length; i++)
								{
									providersObj[i] = (IXmlNameOverrideProvider)Activator.CreateInstance(attribProviders[i].ItemType);
								}
							}

							if (xmlElement is XMLCollectionAttribute)
							{
								IList items = (IList)objValue;
								if (items != null)
								{
									foreach (object item in items)
									{
										string itemName = GetItemName(valueType, xmlElement.ExtensionIdentifier, attribOverrides, item, xmlElement.Name, providersObj);
										if (itemName == null || itemName.Length == 0)
										{
											throw new XMLException("Collection item tag name not specified.");
										}

										// Collection items are always written in full or as an
										// idref if already saved, never forced to reference-only.
										XmlSave(saver, itemName, item, false);
									}
								}
							}
							else if (xmlElement is XMLElementSimpleAttribute)
							{
								// Simple elements are written on every save; the loader requires
								// them to be present.
								saver.Writer.WriteElementString(xmlElement.Name, XMLSimpleTypeConverter.XMLStringFor(info.FieldType, objValue));
							}
							else if (xmlElement is XMLElementAttribute)
							{
								// A null optional element is omitted, and the loader then leaves
								// the field as constructed.
								if (objValue != null)
								{
									string itemName = GetItemName(valueType, xmlElement.ExtensionIdentifier, attribOverrides, objValue, xmlElement.Name, providersObj);
									if (itemName == null || itemName.Length == 0)
									{
										throw new XMLException("Tag name not specified.");
									}

									XmlSave(saver, itemName, objValue, ((XMLElementAttribute)xmlElement).IsReferenceOnly);
								}
								else
								{
									if (!((XMLElementAttribute)xmlElement).Optional)
									{
										throw new XMLException(String.Format(CultureInfo.InvariantCulture,
																"Required element cannot be null. ({0})", xmlElement.Name));
									}
								}
							}
						}
					}
					else
					{
						// The object was already written in full or is reference-only, so only its
						// id is emitted.
						saver.Writer.WriteAttributeString("idref", valueId.ToString());
					}

					saver.Writer.WriteEndElement();
				}
			}
		}

		/// <summary>
		/// Picks the element name for an item. The order is: a name override for exactly the item's
		/// type, then providers in order, then extension overrides for thisType, then
		/// defaultLocalName.
		/// </summary>
		internal static string GetItemName(Type thisType, string extensionIdentifier, XMLNameOverrideAttribute[] attribs, object item, string defaultLocalName, IXmlNameOverrideProvider[] providersObj)
		{
			Type type = item.GetType();
			XMLNameOverrideAttribute attribOverride = FindXMLNameOverrideAttribute(attribs, type);
			// Here the match must be exact. For overrides on Base and Derived, an item of type
			// Derived gets Derived's name, but an item of an unlisted subclass of Derived falls
			// through to the providers.
			if (attribOverride != null && type.Equals(attribOverride.ItemType))
			{
				
				return attribOverride.ItemName;
			}

			if (providersObj != null)
			{
				for (int i = 0; i < providersObj.Length; i++)
				{
					string name;
					if (providersObj[i].GetNameOverride(item, out name))
					{
						return name;
					}
				}
			}

			if (extensionIdentifier != null && extensionIdentifier.Length > 0)
			{
				XMLNameOverrideAttribute[] extensionAttribs = XMLExtensionService.Instance.GetExtensions(thisType, extensionIdentifier);

				attribOverride = FindXMLNameOverrideAttribute(extensionAttribs, type);
				if (attribOverride != null)
				{
					return attribOverride.ItemName;
				}
			}

			return defaultLocalName;
		}

		/// <summary>
		/// Returns the shared cached array, sorted by Order.
		/// </summary>
		internal static XMLAbstractElementAttribute[] GetXMLAbstractElementAttributes(Type valueType)
		{
			XMLAbstractElementAttribute[] attribs = (XMLAbstractElementAttribute[])CustomAttributesCache.GetCustomAttributesInherit(valueType, typeof(XMLAbstractElementAttribute), attributeComparer);
			
			return attribs;
		}

		/// <summary>
		/// Among overrides whose ItemType accepts type, keeps the most derived one. A later
		/// override of equal ItemType replaces an earlier one. Returns null when none apply.
		/// </summary>
		internal static XMLNameOverrideAttribute FindXMLNameOverrideAttribute(XMLNameOverrideAttribute[] attribs, Type type)
		{
			XMLNameOverrideAttribute attrib = null;

			foreach (XMLNameOverrideAttribute nextAttrib in attribs)
			{
				if (nextAttrib.ItemType.IsAssignableFrom(type))
				{
					if (attrib == null || attrib.ItemType.IsAssignableFrom(nextAttrib.ItemType))
					{
						attrib = nextAttrib;
					}
				}
			}

			return attrib;
		}
	}
}
