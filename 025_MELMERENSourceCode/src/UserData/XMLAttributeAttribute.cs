/*
 * Attribute classes that describe, on a type, how named members map to XML. Each one names a
 * member by string and gives it an XML attribute name, element name or collection item name, plus
 * option flags. All derive from XMLSaverAttribute through XMLAbstractNamedMemberAttribute, which
 * also carries an internal FieldInfoCache slot that other code can fill with reflected field and
 * override data. The element kinds carry an Order; the provider attribute alone targets fields and
 * properties instead of types.
 */
using System;
using System.Reflection;

namespace MELMEREN.SourceCode.UserData
{
	/// <summary>
	/// A plain holder with public fields and no logic; nothing in these classes fills it.
	/// </summary>
	internal class FieldInfoCache {
		public XMLNameOverrideAttribute[]         NameOverride;
		public FieldInfo                          FieldInfo;
		public XMLNameOverrideProviderAttribute[] NameOverrideProvider;
	}

	public abstract class XMLAbstractNamedMemberAttribute: XMLSaverAttribute {
		/// <summary>
		/// Read and written only through CacheInfo, and null until some caller assigns it.
		/// </summary>
		private  FieldInfoCache cacheInfo;
		/// <summary>
		/// Assigned by derived constructors, because the base constructor takes no arguments.
		/// </summary>
		protected string        memberName;

		internal FieldInfoCache CacheInfo {
			get {
				return cacheInfo;
			}
			set {
				cacheInfo = value;
			}
		}

		public string MemberName {
			get {
				return memberName;
			}
		}

		protected XMLAbstractNamedMemberAttribute() {}
	}
	
	/// <summary>
	/// AllowMultiple lets one type carry several of these, one per member, and Inherited=true
	/// passes them on to subclasses.
	/// </summary>
	[ AttributeUsage(
		 AttributeTargets.Class |
		 AttributeTargets.Struct |
		 AttributeTargets.Enum |
		 AttributeTargets.Interface |
		 AttributeTargets.Delegate,
		 Inherited=true, AllowMultiple=true)]
	public sealed class XMLAttributeAttribute: XMLAbstractNamedMemberAttribute
	{
		private bool   saveDefaultValue;
		private bool   saveReferenceId;
		private bool   isReferenceOnly;
		private string name;
		/// <summary>
		/// Both are stored exactly as given; this class does not check def against defType.
		/// </summary>
		private object def;
		private Type   defType;

		/// <summary>
		/// The boolean options stay false, and Default and DefaultType stay null, unless they are
		/// set through named arguments on the attribute.
		/// </summary>
		public XMLAttributeAttribute(string memberName, string name) {
			this.memberName = memberName;
			this.name       = name;
		}

		public string Name {
			get {
				return name;
			}
		}

		public bool SaveDefaultValue {
			get {
				return saveDefaultValue;
			}
			set {
				saveDefaultValue = value;
			}
		}

		public bool SaveReferenceId {
			get {
				return saveReferenceId;
			}
			set {
				saveReferenceId = value;
			}
		}

		public bool IsReferenceOnly {
			get {
				return isReferenceOnly;
			}
			set {
				isReferenceOnly = value;
			}
		}

		public object Default {
			get {
				return def;
			}
			set {
				def = value;
			}
		}

		public Type DefaultType {
			get {
				return defType;
			}
			set {
				defType = value;
			}
		}
	}

	[ AttributeUsage(
		 AttributeTargets.Class |
		 AttributeTargets.Struct |
		 AttributeTargets.Enum |
		 AttributeTargets.Interface |
		 AttributeTargets.Delegate,
		 Inherited=true, AllowMultiple=true)]
	public abstract class XMLAbstractElementAttribute: XMLAbstractNamedMemberAttribute
	{
		private bool   ignore;
		private int    order;
		private string name;
		private string extensionIdentifier;

		/// <summary>
		/// Order is stored as given, with no range check and no check for duplicates among sibling
		/// attributes.
		/// </summary>
		public XMLAbstractElementAttribute(int order, string memberName, string name) {
			this.order               = order;
			this.memberName          = memberName;
			this.name                = name;
			// Starts empty rather than null, and the setter maps null back to empty, so
			// ExtensionIdentifier never returns null.
			this.extensionIdentifier = string.Empty;
		}

		public int Order {
			get {
				return order;
			}
		}

		public string Name {
			get {
				return name;
			}
		}

		public string ExtensionIdentifier {
			get {
				return extensionIdentifier;
			}
			set {
				extensionIdentifier = value != null? value : string.Empty;
			}
		}

		public bool Ignore {
			get {
				return ignore;
			}
			set {
				ignore = value;
			}
		}
	}

	[ AttributeUsage(
		 AttributeTargets.Class |
		 AttributeTargets.Struct |
		 AttributeTargets.Enum |
		 AttributeTargets.Interface |
		 AttributeTargets.Delegate,
		 Inherited=true, AllowMultiple=true)]
	public sealed class XMLElementAttribute: XMLAbstractElementAttribute {
		private bool isReferenceOnly;
		private bool optional;

		public XMLElementAttribute(int order, string memberName, string name):
			base(order, memberName, name)
		{
			// Set explicitly to false, which matches the field defaults.
			this.optional       = false;
			this.isReferenceOnly = false;
		}

		public bool Optional {
			get {
				return optional;
			}
			set {
				optional = value;
			}
		}

		public bool IsReferenceOnly {
			get {
				return isReferenceOnly;
			}
			set {
				isReferenceOnly = value;
			}
		}
	}

	[ AttributeUsage(
		 AttributeTargets.Class |
		 AttributeTargets.Struct |
		 AttributeTargets.Enum |
		 AttributeTargets.Interface |
		 AttributeTargets.Delegate,
		 Inherited=true, AllowMultiple=true)]
	public sealed class XMLElementSimpleAttribute: XMLAbstractElementAttribute {
		/// <summary>
		/// Adds nothing to its base; its distinct type is all that sets it apart from
		/// XMLElementAttribute.
		/// </summary>
		public XMLElementSimpleAttribute(int order, string memberName, string name):
			base(order, memberName, name)
		{}
	}

	[ AttributeUsage(
		 AttributeTargets.Class |
		 AttributeTargets.Struct |
		 AttributeTargets.Enum |
		 AttributeTargets.Interface |
		 AttributeTargets.Delegate,
		 Inherited=true, AllowMultiple=true)]
	public sealed class XMLCollectionAttribute: XMLAbstractElementAttribute {
		private Type itemType;

		public XMLCollectionAttribute(int order, string collectionMemberName, string itemName, Type itemType):
			base(order, collectionMemberName, itemName)
		{
			this.itemType = itemType;
		}

		/// <summary>
		/// Short form: passes an empty item name and a null ItemType, so readers of ItemType must
		/// allow for null.
		/// </summary>
		public XMLCollectionAttribute(int order, string collectionMemberName):
			this(order, collectionMemberName, String.Empty, null) {}

		public Type ItemType {
			get {
				return itemType;
			}
		}
	}

	/// <summary>
	/// Unlike the others, this attribute goes on a field or property. Its ItemType is fixed at
	/// construction and has no setter.
	/// </summary>
	[ AttributeUsage(
		 AttributeTargets.Property |
		 AttributeTargets.Field,
		 Inherited=true, AllowMultiple=true)]
	public sealed class XMLNameOverrideProviderAttribute: XMLSaverAttribute {
		private Type itemType;

		public Type ItemType {
			get {
				return itemType;
			}
		}

		public XMLNameOverrideProviderAttribute(Type itemType) {
			this.itemType = itemType;
		}
	}
}
