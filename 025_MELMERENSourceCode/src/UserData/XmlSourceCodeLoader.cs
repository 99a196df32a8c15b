/*
 * Rebuilds object graphs from XML written by XmlSourceCodeSaver, guided by the XML mapping
 * attributes on each type's fields. XmlLoad reads one element: value types come from a Value
 * attribute, and idref elements hand back an id for the caller to resolve. Other elements create
 * an instance through LoaderActivator, register its id, then fill fields from attributes and child
 * elements in Order, recursing for nested objects. A reference whose target is not loaded yet is
 * queued on the IXmlLoader as a FixupRecord, whose Fix looks the target up by id.
 * CustomAttributesCache, LookupFieldInfo and LoaderActivator cache reflection results and compiled
 * constructors across calls.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.Reflection.Emit;
using System.Globalization;
using System.ComponentModel;
using System.Collections;
using System.Runtime.InteropServices;

using MELMEREN.CodeCompletion;
using MELMEREN.XUtility;

namespace MELMEREN.SourceCode.UserData
{
	#region XmlSourceCodeLoader
	public sealed class XmlSourceCodeLoader : IXmlLoaderParticipant
	{
		#region Fixup classes
		/// <summary>
		/// Holds an assignment that could not be made because the referenced object was not
		/// registered yet. Fix resolves the id through loader.GetObject and hands the result to the
		/// subclass, which stores whatever GetObject returns.
		/// </summary>
		abstract class FixupRecord : IXmlLoaderFixup
		{
			string referencedID;

			protected FixupRecord(string referencedID)
			{
				this.referencedID = referencedID;
			}

			public void Fix(IXmlLoader loader)
			{
				Fix(loader.GetObject(referencedID));
			}

			protected abstract void Fix(object referencedObject);
		}

		/// <summary>
		/// Deferred field assignment: it remembers the owning object, the field and whether the
		/// field is reference-only.
		/// </summary>
		class FieldFixupRecord : FixupRecord
		{
			object				objectWithReference;
			FieldInfo			fieldInfo;
			bool				isReferenceOnly;

			public FieldFixupRecord(object objectWithReference, FieldInfo fieldInfo, string referencedID, bool isReferenceOnly) : base(referencedID)
			{
				this.objectWithReference = objectWithReference;
				this.fieldInfo = fieldInfo;
				this.isReferenceOnly = isReferenceOnly;
			}

			protected override void Fix(object referencedObject)
			{
				Fixup(objectWithReference, fieldInfo, referencedObject, isReferenceOnly);
			}

			/// <summary>
			/// Sets the field, then, unless the field is reference-only, calls LinkChildObject on
			/// the owner when the owner is a DataObject. Reference-only fields are set without that
			/// linking. A null value is assigned but never linked.
			/// </summary>
			public static void Fixup(object obj, FieldInfo field, object value, bool isReferenceOnly)
			{
				try
				{
					field.SetValue(obj, value);
					if (value != null && !isReferenceOnly)
					{
						DataObject valueDataObj = value as DataObject;
						DataObject dataObj = obj as DataObject;

						if (dataObj != null)
							dataObj.LinkChildObject(valueDataObj);
					}
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Deferred insertion of a referenced object into a list at the position its element had in
		/// the XML.
		/// </summary>
		class CollectionFixupRecord : FixupRecord
		{
			static Type dataObjectCollectionType = typeof(DataObject.DataObjectCollection);

			IList		collection;
			int			atIndex;
			
			public CollectionFixupRecord(IList collection, int atIndex, string referencedID) : base(referencedID)
			{
				this.collection = collection;
				this.atIndex = atIndex;
			}

			protected override void Fix(object referencedObject)
			{
				Fixup(collection, atIndex, referencedObject);
			}

			public static void Fixup(IList collection, int atIndex, object value)
			{
				if (collection == null)
					throw new ArgumentNullException("collection");
				
				// DataObjectCollection takes the insert through FastInsertWithNoCheck. There the
				// value is cast to IChangeNotifier, so a value that does not implement it throws
				// InvalidCastException.
				if (dataObjectCollectionType.IsInstanceOfType(collection))
				{
					((DataObject.DataObjectCollection) collection).FastInsertWithNoCheck(atIndex, (IChangeNotifier)value);
				}
				else
				{
					collection.Insert(atIndex, value);
				}
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// A single info object is shared by every XmlLoad call on this loader. XmlLoad changes
		/// LocalName and superiorValues for each element and restores the values in its finally
		/// block.
		/// </summary>
		XmlLoaderInfo info;
		Type[] constructorArgsType;

		static Hashtable fieldInfo = new Hashtable(1000);
		#endregion

		#region XmlSourceCodeLoader Constructor
		public XmlSourceCodeLoader()
		{
			// Loading starts with XmlLoaderSuperiorValues.Null as the superior values of the root
			// element.
			info = new XmlLoaderInfo(XmlLoaderSuperiorValues.Null);
			constructorArgsType = new Type[] { info.GetType() };
		}
		#endregion

		#region Load
		public object Load(IXmlLoader loader, Type type)
		{
			if (loader == null)
				throw new ArgumentNullException("loader");

			// MoveToContent skips the declaration, whitespace and comments, so the first real
			// element must be the Project root.
			loader.Reader.MoveToContent();
			string refID;
			return XmlLoad(loader, "Project", type, out refID);
		}

		public object Load(IXmlLoader loader)
		{
			return Load(loader, typeof(MELMEREN.SourceCode.Project.Project));
		}
		#endregion

		#region Supporting methods
		/// <summary>
		/// Inserts now when the item is known, else queues a fixup at the original index. Clamping
		/// keeps the insert in range. Example: item 0 is deferred and item 1 resolves at once. Item
		/// 1 goes in at Min(1, 0) = 0, giving [item1]. If the deferred record is applied later at
		/// index 0, the list becomes [item0, item1], restoring document order.
		/// </summary>
		void FixupCollection(IXmlLoader loader, IList coll, int atIndex, object itemObj, string itemRefID)
		{
			if (itemObj == null)
			{
				itemObj = loader.GetObject(itemRefID);
			}
			if (itemObj == null)
			{
				loader.AddFixup(new CollectionFixupRecord(coll, atIndex, itemRefID));
				return;
			}
			CollectionFixupRecord.Fixup(coll, Math.Min(atIndex, coll.Count), itemObj);
		}

		/// <summary>
		/// Same as FixupCollection for a single field. When itemObj is null and the id is still
		/// unknown, a FieldFixupRecord is queued.
		/// </summary>
		void FixupField(IXmlLoader loader, object objectWithReference, FieldInfo fieldInfo, object itemObj, string itemRefID, bool linkChildObject)
		{
			if (itemObj == null)
			{
				itemObj = loader.GetObject(itemRefID);
			}
			if (itemObj == null)
			{
				loader.AddFixup(new FieldFixupRecord(objectWithReference, fieldInfo, itemRefID, linkChildObject));
				return;
			}
			FieldFixupRecord.Fixup(objectWithReference, fieldInfo, itemObj, linkChildObject);
		}
		#endregion

		/// <summary>
		/// Any failure from RegisterObject is logged and reported as a duplicate-id XMLException.
		/// The original exception is not rethrown.
		/// </summary>
		static void RegisterObj(IXmlLoader loader, object obj, string id)
		{
			try
			{
				loader.RegisterObject(obj, id);
			}
			catch (Exception ex)
			{
				ErrorReportingLogger.ReportNonfatalException(ex);
				throw new XMLException("Element ID already assigned.");
			}
		}

		/// <summary>
		/// Expects the reader on a start element named localName and leaves it on the next content
		/// after that element. refID is non-null only for an idref element; the method then returns
		/// null and the caller resolves the id. Any other element yields a new object, or a
		/// converted value for value types.
		/// </summary>
		public object XmlLoad(IXmlLoader loader, string localName, Type thisType, out string refID)
		{
			if (loader == null)
				throw new ArgumentNullException("loader");
			if (localName == null || localName.Length == 0)
				throw new XMLException("Internal error while loading the project, no element name specified.");

			if (loader.Reader.IsStartElement(localName))
			{
				if(thisType.IsValueType)
				{
					// Value types are written as an element with a Value attribute and no content.
					// A single Read moves past that empty element.
					object valueToReturn = XMLSimpleTypeConverter.FromXMLString(thisType, loader.Reader.GetAttribute("Value"));
					loader.Reader.Read();
					loader.Reader.MoveToContent();
					
					refID = null;
					return valueToReturn;
				}

				bool isEmpty = loader.Reader.IsEmptyElement;
				string refIdStr = loader.Reader.GetAttribute("idref");

				if (refIdStr != null)
				{
					refID = refIdStr;
					// An idref element must be empty and have no attribute besides idref, which is
					// exactly what the saver writes for a repeated object.
					if (!isEmpty || loader.Reader.AttributeCount != 1)
						throw new XMLException("Element content error.");
					
					loader.Reader.Read();
					loader.Reader.MoveToContent();

					return null;
				}

				refID = null;

				// Child elements must see this object's childrenValues as their superior values.
				// The old value is kept so the finally block can restore it for the siblings that
				// follow.
				IXmlLoaderSuperiorValues oldSuperiorValues = info.superiorValues;
				object newObject;

				try
				{
					info.LocalName = localName;

					try
					{
						newObject = LoaderActivator.CreateInstance(thisType, info);
					}
					catch(Exception tie)
					{
						// Constructor failures are wrapped with the type name. The original
						// exception is kept as the inner exception.
						throw new TargetInvocationException("Creating instance of " + thisType.FullName + " failed. ", tie);
					}

					info.superiorValues = info.childrenValues;

					if (newObject is IXmlCustomSerializer)
					{
						XmlDocument docNode = new XmlDocument();
						// ReadNode consumes the whole element, children included, and leaves the
						// reader after its end tag. The id is registered before Load, so
						// references inside the element can already resolve to this object.
						XmlElement element = (XmlElement)docNode.ReadNode(loader.Reader);
						refIdStr = element.GetAttribute("id");
						if (refIdStr != null && refIdStr.Length != 0)
						{
							RegisterObj(loader, newObject, refIdStr);
						}

						((IXmlCustomSerializer)newObject).Load(loader, element);
						loader.Reader.MoveToContent();

						return newObject;
					}
					else
					{
						refIdStr = loader.Reader.GetAttribute("id");
						if (refIdStr != null && refIdStr.Length != 0)
						{
							RegisterObj(loader, newObject, refIdStr);
						}

						// An IXmlCustomSerializer2 gets the reader still on its start tag and must
						// consume its own element. Initialize is not called on this path.
						if (newObject is IXmlCustomSerializer2)
						{
							((IXmlCustomSerializer2) newObject).Load(loader);

							return newObject;
						}
						else
						{
							// Attributes are read before the reader moves on, because GetAttribute
							// only works while the reader is on the start tag.
							XMLAttributeAttribute[] attributes = (XMLAttributeAttribute[]) CustomAttributesCache.GetCustomAttributesInherit(thisType,
								typeof(XMLAttributeAttribute));

							foreach(XMLAttributeAttribute attrName in attributes)
							{
								string attrValue = loader.Reader.GetAttribute(attrName.Name);
								FieldInfo prop;
								object effectivePropObj;
								XMLNameOverrideAttribute[] names;
								XMLNameOverrideProviderAttribute[] providers;

								LookupFieldInfo(attrName, newObject, out prop, out effectivePropObj, out names, out providers);

								if (prop == null)
									throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Internal error, cannot find a field {0}.", attrName.MemberName));

								bool isGeneralValue = false;
								Type attrType = prop.FieldType;

								// For a GeneralValue field, a fresh wrapper is stored in the field
								// first and the parsed value goes into the wrapper. Conversion
								// then uses the wrapped ValueType instead of the field type.
								if(attrType.IsSubclassOf(typeof(GeneralValue)))
								{
									GeneralValue gv = LoaderActivator.CreateInstance(attrType, info) as GeneralValue;
									FieldFixupRecord.Fixup(effectivePropObj, prop, gv, false);
									effectivePropObj = gv;
									isGeneralValue = true;
									attrType = gv.ValueType;
								}

								// A SaveReferenceId attribute holds the id of another object. That
								// object is assigned now or through a deferred fixup. A missing
								// attribute leaves the field as the constructor set it.
								if (attrName.SaveReferenceId)
								{
									if (attrValue != null)
									{
										FixupField(loader, effectivePropObj, prop, null, attrValue, attrName.IsReferenceOnly);
									}
								}
								else
								{
									object value;

									// The value comes first from the attribute text, then from
									// Default converted through DefaultType's TypeConverter, then
									// from Default as is. If all give null, the attribute is
									// reported as required.
									if (attrValue != null)
									{
										value = XMLSimpleTypeConverter.FromXMLString(attrType, attrValue);
									}
									else if (attrName.DefaultType != null)
									{
										value = TypeDescriptor.GetConverter(attrName.DefaultType).ConvertFrom(attrName.Default);
									}
									else
									{
										value = attrName.Default;
									}

									if (value != null)
									{
										if(isGeneralValue)
										{
											TypeReference tps;
											// A TypeReference takes the string parsed as a type
											// literal. Text whose category parses as None is kept
											// as a plain string value instead.
											if((tps = effectivePropObj as TypeReference) == null)
											{
												((GeneralValue) effectivePropObj).UntypedValue = value;
											}
											else
											{
												string refString = (string) value;
												
												ITypeLiteral tp = MELMEREN.CSharpParser.CodeCompletion.TypeLiteralBuilder.Parse(refString);
												if(tp.Category != TypeLiteralCategory.None)
												{
													tps.Value = tp;
												}
												else
												{
													tps.StringValue.Value = refString;
												}
											}
										}
										else
										{
											FieldFixupRecord.Fixup(effectivePropObj, prop, value, false);
										}
									}
									else
									{
										throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Attribute '{0}' required at line {1}, column {2}.", attrName.Name, ((IXmlLineInfo) loader.Reader).LineNumber, ((IXmlLineInfo) loader.Reader).LinePosition));
									}
								}
							}
							
							// Moves past the start tag, or past the whole element when it is
							// empty, to reach the child elements.
							loader.Reader.Read();
							loader.Reader.MoveToContent();

							// The child mappings come sorted by Order, and each one is matched
							// only at the current reader position. Child elements must therefore
							// appear in that order; one that appears out of order ends up rejected
							// as unsupported or reported as missing.
							XMLAbstractElementAttribute[] childnodes = XmlSourceCodeSaver.GetXMLAbstractElementAttributes(thisType);

							if (!isEmpty)
							{
								for(int count = 0; count < childnodes.Length; count++)
								{
									XMLAbstractElementAttribute childAttr = childnodes[count];

									FieldInfo prop;
									object effectivePropObj;
									XMLNameOverrideAttribute[] names;
									XMLNameOverrideProviderAttribute[] providers;

									LookupFieldInfo(childAttr, newObject, out prop, out effectivePropObj, out names, out providers);
									IXmlNameOverrideProvider[] providersObj = null;

									// A new provider instance is created through its parameterless
									// constructor for each element processed.
									if (providers != null && providers.Length > 0)
									{
										providersObj = new IXmlNameOverrideProvider[providers.Length];
										for (int j = 0; j < providers.Length; j++)
										{
											providersObj[j] = (IXmlNameOverrideProvider) Activator.CreateInstance(providers[j].ItemType);
										}
									}

									if (prop == null)
										throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Internal error, cannot find a field {0}.", childAttr.MemberName));

									if (childAttr is XMLCollectionAttribute)
									{
										// The list is read from the field and never created here,
										// so the object's constructor must already have set it.
										// For arrays, arr is the same object, indexed by position.
										IList coll = (IList) prop.GetValue(effectivePropObj);
										Array arr = prop.GetValue(effectivePropObj) as Array;

										int collIndex = 0;
										Type itemType;
										// Consumes consecutive elements whose names map to an item
										// type. The first element that does not map ends the
										// collection and is left for the next mapping.
										while(loader.Reader.NodeType == XmlNodeType.Element && 
											(itemType = GetItemType(thisType, childAttr.ExtensionIdentifier, (XMLCollectionAttribute) childAttr, names, loader.Reader.LocalName, providersObj)) != null)
										{
											string collItemRefID;
											object valueToReturn = XmlLoad(loader, loader.Reader.LocalName, itemType, out collItemRefID);

											// Reference items may be deferred through
											// FixupCollection. Value items are placed at once:
											// into the array at collIndex, which must be within
											// its length, or appended to the list.
											if (!itemType.IsValueType)
											{
												FixupCollection(loader, coll, collIndex, valueToReturn, collItemRefID);
											}
											else if (arr != null)
											{
												arr.SetValue(valueToReturn, collIndex);
											}
											else
											{
												coll.Add(valueToReturn);
											}

											collIndex++;
											loader.Reader.MoveToContent();
										}
									}
									else if (childAttr is XMLElementSimpleAttribute)
									{
										// ReadElementString needs an element named childAttr.Name
										// at the current position and consumes it. The reader
										// throws if that element is not there.
										FixupField(loader, effectivePropObj, prop, XMLSimpleTypeConverter.FromXMLString(prop.FieldType, loader.Reader.ReadElementString(childAttr.Name)), null, false);
									}
									else if (childAttr is XMLElementAttribute)
									{
										Type itemType;
										// The element is present when the current element's name
										// maps to a type; otherwise it counts as absent, which is
										// only allowed when the mapping is Optional.
										if (loader.Reader.NodeType == XmlNodeType.Element && (itemType = GetItemType(thisType, childAttr.ExtensionIdentifier, names, 
											loader.Reader.LocalName, childAttr.Name, prop.FieldType, providersObj)) != null)
										{
											string collItemRefID;
											object valueToReturn = XmlLoad(loader, loader.Reader.LocalName, itemType, out collItemRefID);
											
											FixupField(loader, effectivePropObj, prop, valueToReturn, collItemRefID, ((XMLElementAttribute)childAttr).IsReferenceOnly);
										}
										else if (!((XMLElementAttribute)childAttr).Optional)
										{
											// Builds the list of accepted names. For overrides A
											// and B and the default name C, the message reads "One
											// of elements 'A', 'B' or 'C' required at line ...".
											string elements = String.Empty;
											foreach (XMLNameOverrideAttribute child in names)
											{
												elements = String.Format(CultureInfo.InvariantCulture, elements.Length == 0 ? 
													"'{1}'" : "{0}, '{1}'", elements, child.ItemName);
											}
											
											elements = String.Format(CultureInfo.InvariantCulture, (elements.Length == 0) ? 
												"Element '{1}' required at line {2}, column {3}." : 
												"One of elements {0} or '{1}' required at line {2}, column {3}.",
												elements, childAttr.Name, ((IXmlLineInfo) loader.Reader).LineNumber, ((IXmlLineInfo) loader.Reader).LinePosition);
											throw new XMLException(elements);
										}
									}
								}

								// An element still waiting after every mapping has been tried
								// matches none of them and is rejected.
								if (loader.Reader.NodeType == XmlNodeType.Element)
								{
									string element = loader.Reader.LocalName;
									throw new NotSupportedException("Command '" + element + "' is not supported ");
								}
								
								// Consumes this element's end tag so the caller's next read starts
								// at the following sibling.
								loader.Reader.ReadEndElement();
								loader.Reader.MoveToContent();
							}
							else
							{
								// An empty element has no children, so any simple element or
								// required element mapping fails. Collections and optional
								// elements stay as the constructor left them.
								foreach(XMLAbstractElementAttribute childAttr in childnodes)
								{
									if (childAttr is XMLElementSimpleAttribute)
									{
										string message = String.Format(CultureInfo.InvariantCulture, "Element '{0}' required at line {1}, column {2}.", 
											childAttr.Name, ((IXmlLineInfo) loader.Reader).LineNumber, ((IXmlLineInfo) loader.Reader).LinePosition);
										throw new XMLException(message);
									}
									else if (childAttr is XMLElementAttribute && !((XMLElementAttribute)childAttr).Optional)
									{
                                        string message = String.Format(CultureInfo.InvariantCulture, "Element '{0}' required at line {1}, column {2}.",
                                            childAttr.Name, ((IXmlLineInfo)loader.Reader).LineNumber, ((IXmlLineInfo)loader.Reader).LinePosition);
										throw new XMLException(message);
                                    }
								}
							}

							// Initialize runs only on this reflection path, after all fields are
							// filled. Deferred references may still be unresolved at that point.
							if (newObject is DataObject)
							{
								((DataObject) newObject).Initialize(info);
							}
						}
					}
				}
				finally
				{
					// This also runs on the early returns and on exceptions. Both value sets go
					// back to the parent's superior values.
					info.superiorValues = oldSuperiorValues;
					info.childrenValues = oldSuperiorValues;
				}

				return newObject;
			}

			// Reached when the reader is not on a start element named localName.
			throw new XMLException(String.Format(CultureInfo.InvariantCulture, "Element '{0}' expected at line {1}, column {2}.", localName, ((IXmlLineInfo) loader.Reader).LineNumber, ((IXmlLineInfo) loader.Reader).LinePosition));
		}
		

		/// <summary>
		/// Returns the first override whose ItemName equals localName, using an ordinal,
		/// case-sensitive comparison, or null if none matches.
		/// </summary>
		internal static XMLNameOverrideAttribute FindXMLNameOverrideAttribute(XMLNameOverrideAttribute[] attribs, string localName)
		{
			foreach (XMLNameOverrideAttribute nameItem in attribs)
			{
				if (nameItem.ItemName.Equals(localName))
				{
					return nameItem;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Maps an element name to the type to create. The order is: explicit name overrides, then
		/// the default name mapping to defaultType, then each provider in turn, then the extension
		/// overrides registered for inType. Null means the name is not mapped.
		/// </summary>
		internal static Type GetItemType(Type inType, string extensionIdentifier, XMLNameOverrideAttribute[] attribs, string localName, string defaultLocalName, Type defaultType, IXmlNameOverrideProvider[] providersObj)
		{
			XMLNameOverrideAttribute nameItem = FindXMLNameOverrideAttribute(attribs, localName);

			if (nameItem != null)
			{
				return nameItem.ItemType;
			}
			if (defaultLocalName.Equals(localName))
			{
				return defaultType;
			}
			if (providersObj != null)
			{
				for (int i = 0; i < providersObj.Length; i++)
				{
					if (providersObj[i].GetTypeFromName(localName, out defaultType))
						return defaultType;
				}
			}
			if (extensionIdentifier != null && extensionIdentifier.Length > 0)
			{
				nameItem = FindXMLNameOverrideAttribute(XMLExtensionService.Instance.GetExtensions(inType, extensionIdentifier), localName);
				if (nameItem != null)
					return nameItem.ItemType;
			}

			return null;
		}
		
		internal static Type GetItemType(Type inType, string extensionIdentifier, XMLCollectionAttribute collAttr, XMLNameOverrideAttribute[] attribs, string localName, IXmlNameOverrideProvider[] providersObj)
		{
			// Collections use the collection's Name and ItemType as the default mapping.
			return GetItemType(inType, extensionIdentifier, attribs, localName, collAttr.Name, collAttr.ItemType, providersObj);
		}

		/// <summary>
		/// Finds the field a mapping attribute names and the object that owns it. An
		/// IXmlCustomFieldDelegator can redirect this to another object and supply its own name
		/// overrides. In that case providers stays null and prop may be null, which is why callers
		/// check it.
		/// </summary>
		internal static void LookupFieldInfo(XMLAbstractNamedMemberAttribute memberName, object newObject, out FieldInfo prop, out object effectivePropObj, 
			out XMLNameOverrideAttribute[] names, out XMLNameOverrideProviderAttribute[] providers)
		{
			IXmlCustomFieldDelegator customDelegator = newObject as IXmlCustomFieldDelegator;

			providers = null;

			if (customDelegator != null && customDelegator.GetCustomFieldInfo(memberName.MemberName, out effectivePropObj, out prop, out names))
			{
				return;
			}

			// The FieldInfo and the field's override attributes are cached on the attribute
			// instance. The lookup runs against the runtime type of the first object seen with
			// that instance.
			FieldInfoCache cache = memberName.CacheInfo;

			if (cache == null)
			{
				memberName.CacheInfo = cache = new FieldInfoCache();
							
				cache.FieldInfo = newObject.GetType().GetField(memberName.MemberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
								
				if (cache.FieldInfo == null)
				{
					// A field missing on the reflection path throws here instead of returning
					// null.
					throw new ApplicationException("Field " + memberName.MemberName + " was not found in " + newObject.GetType().Name);
				}

				cache.NameOverride = (XMLNameOverrideAttribute[]) CustomAttributesCache.GetCustomAttributesInherit(cache.FieldInfo, typeof(XMLNameOverrideAttribute));
				cache.NameOverrideProvider = (XMLNameOverrideProviderAttribute[]) CustomAttributesCache.GetCustomAttributesInherit(cache.FieldInfo, typeof(XMLNameOverrideProviderAttribute));
			}

			effectivePropObj = newObject;
			prop = cache.FieldInfo;
			names = cache.NameOverride;
			providers = cache.NameOverrideProvider;
		}

        private static void HandleValidationError(object sender, ValidationEventArgs e)
        {
            System.Console.WriteLine(e.Message);
        }
	}
	#endregion
	
	#region CustomAttributesCache
	/// <summary>
	/// Caches attribute arrays per attribute provider and attribute type. All access to the cache
	/// happens while holding a lock on the shared table.
	/// </summary>
	public sealed class CustomAttributesCache
	{
		static Hashtable types = new Hashtable();

		/// <summary>
		/// RetrievedAttributes is a growable buffer; only its first Length slots are used.
		/// </summary>
		class CacheItem
		{
			public ICustomAttributeProvider		SourceType; // not in use for now
			public AttributeCacheItem[]			RetrievedAttributes;
			public int							Length;
		}

		class AttributeCacheItem
		{
			public Type							AttributeType;
			/// <summary>
			/// The comparer the cached array was last sorted with. It is compared by reference.
			/// </summary>
			public object						Comparer;
			public Object[]						CustomAttributes; 
		}

		private CustomAttributesCache()
		{}

		/// <summary>
		/// Replaces the cached array for attributeType. The provider must already have an entry
		/// from an earlier GetCustomAttributesInherit call, since that entry is used without a null
		/// check.
		/// </summary>
		public static void UpdateCustomAttributesInherit(ICustomAttributeProvider thisType, Type attributeType, object[] attributes)
		{
			if(thisType == null)
				throw new ArgumentNullException("thisType");
			if (attributes == null)
				throw new ArgumentNullException("attributes");
			if (thisType == null)
				throw new ArgumentNullException("thisType");

			lock(types)
			{
				CacheItem ci = (CacheItem) types[thisType];

				for (int i = 0; i < ci.Length; i++)
				{
					if (ci.RetrievedAttributes[i].AttributeType == attributeType)
					{
						ci.RetrievedAttributes[i].CustomAttributes = attributes;
					}
				}
			}
		}

		public static object[] GetCustomAttributesInherit(ICustomAttributeProvider thisType, Type attributeType)
		{
			bool 	created;
			return GetCustomAttributesInherit(thisType, attributeType, null, out created);
		}

		public static object[] GetCustomAttributesInherit(ICustomAttributeProvider thisType, Type attributeType, IComparer comparer)
		{
			bool 	created;
			return GetCustomAttributesInherit(thisType, attributeType, comparer, out created);
		}

		/// <summary>
		/// Returns the cached array itself, shared with every other caller. Callers must not change
		/// it. created is true only when this call fetched the attributes through reflection.
		/// </summary>
		public static object[] GetCustomAttributesInherit(ICustomAttributeProvider thisType, Type attributeType, IComparer comparer, out bool created)
		{
			created = false;

			if(thisType == null)
				throw new ArgumentNullException("thisType");
			if (attributeType == null)
				throw new ArgumentNullException("attributeType");
					
			lock(types)
			{
				CacheItem ci = (CacheItem) types[thisType];

				if (ci == null)
				{
					types[thisType] = ci = new CacheItem();
					ci.SourceType = thisType;
					ci.RetrievedAttributes = new AttributeCacheItem[0];
					ci.Length	= 0;
				}

				AttributeCacheItem aci = null;

				for (int i = 0; i < ci.Length; i++)
				{
					aci = ci.RetrievedAttributes[i];
					if (aci.AttributeType == attributeType)
					{
						// A different comparer sorts the shared array in place, so every holder of
						// the array sees the new order.
						if (comparer != null && aci.Comparer != comparer)
						{
							aci.Comparer = comparer;
							Array.Sort(aci.CustomAttributes, comparer);
						}
						return aci.CustomAttributes;
					}
				}

				// Capacity doubles from a minimum of 2. Storing the first entry grows 0 to 2, the
				// third grows 2 to 4, and the fifth grows 4 to 8.
				if (ci.Length + 1  > ci.RetrievedAttributes.Length)
				{					
					AttributeCacheItem[] grownAttributes = (AttributeCacheItem[]) Array.CreateInstance(typeof(AttributeCacheItem), ((ci.Length == 0) ? 1 : ci.Length) * 2);
					Array.Copy(ci.RetrievedAttributes, 0, grownAttributes, 0, ci.Length);

					ci.RetrievedAttributes = grownAttributes;
				}

				aci = new AttributeCacheItem();	
				aci.AttributeType = attributeType;
                // Passing true includes attributes inherited from base classes.
                aci.CustomAttributes = thisType.GetCustomAttributes(attributeType, true);

				if (comparer != null && aci.Comparer != comparer)
				{
					Array.Sort(aci.CustomAttributes, comparer);
					aci.Comparer = comparer;
				}

				created = true;

				ci.RetrievedAttributes[ci.Length] = aci;
				ci.Length++;

				return aci.CustomAttributes;
			}
		}
	}
	#endregion

	#region LoaderActivator
	/// <summary>
	/// Creates objects through their non-public constructor that takes a single XmlLoaderInfo. A
	/// compiled delegate is cached per type, so reflection runs once per type.
	/// </summary>
	public sealed class LoaderActivator
	{
		delegate object CreateInstanceDelegate(XmlLoaderInfo info);
		static Hashtable constructorInfoHash = new Hashtable();

		private LoaderActivator()
		{}

		/// <summary>
		/// Emits IL that loads the info argument, calls the constructor with newobj and returns the
		/// new object. Attaching the method to the declaring type gives it access to the non-public
		/// constructor.
		/// </summary>
		static CreateInstanceDelegate CreateMethod(ConstructorInfo target)
		{
			DynamicMethod dynMethod = 
				new DynamicMethod(string.Empty, typeof(object), new Type[] { typeof(XmlLoaderInfo) }, target.DeclaringType);

			ILGenerator gen = dynMethod.GetILGenerator();
			gen.DeclareLocal(target.DeclaringType);
			gen.Emit(OpCodes.Ldarg_0);
			gen.Emit(OpCodes.Newobj, target);
			gen.Emit(OpCodes.Stloc_0);
			gen.Emit(OpCodes.Ldloc_0);
			gen.Emit(OpCodes.Ret);

			return (CreateInstanceDelegate) dynMethod.CreateDelegate(typeof(CreateInstanceDelegate));			
		}

		public static object CreateInstance(Type type, XmlLoaderInfo info)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (info == null)
				throw new ArgumentNullException("info");

			lock(constructorInfoHash)
			{
				CreateInstanceDelegate createInstance = (CreateInstanceDelegate) constructorInfoHash[type];

				if (createInstance == null)
				{
					// Only non-public instance constructors with exactly one XmlLoaderInfo
					// parameter are found. A public constructor with that signature is not used.
					ConstructorInfo constructorInfo =
						type.GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.ExactBinding, null, 
											CallingConventions.Standard, new Type[1] { typeof(XmlLoaderInfo) }, null);

					if (constructorInfo == null)
						throw new InvalidOperationException("Cannot find constructor with XmlLoaderInfo on type " + type.FullName);

					constructorInfoHash[type] = createInstance = CreateMethod(constructorInfo);
				}

				// The constructor runs while the lock is held, so creations on different threads
				// run one at a time. Nested creation on the same thread re-enters the lock.
				return createInstance(info);
			}
		}
	}
	#endregion
}
