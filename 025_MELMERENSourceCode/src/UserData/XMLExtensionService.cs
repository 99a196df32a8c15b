/*
 * Keeps one shared registry that maps a type plus an extension identifier to a list of
 * item-type/node-name overrides. AddExtension checks that the type carries a matching
 * XMLAbstractElementAttribute and appends to that key's list. GetExtensions hands back a copy of
 * the list, so it only sees registrations made before the call.
 */
using System;
using System.Collections;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.SourceCode.UserData
{
	public sealed class XMLExtensionService
	{
		private XMLExtensionService() {}
		
		private static readonly XMLNameOverrideAttribute[] EmptyOverrideAttributes = new XMLNameOverrideAttribute[0];
		
		public static readonly XMLExtensionService Instance = new XMLExtensionService();
		
		/// <summary>
		/// Keyed by ExtensionKey; each value is an ArrayList of XMLNameOverrideAttribute in the
		/// order AddExtension received them.
		/// </summary>
		public Hashtable extensions = new Hashtable();
		
		public void AddExtension(Type inType, string extensionIdentifier, string nodeName, Type userType) {
			if (inType == null) {
				throw new ArgumentNullException("inType");
			}
			
			XMLAbstractElementAttribute[] abstractAttributes = (XMLAbstractElementAttribute[])CustomAttributesCache.GetCustomAttributesInherit(inType, typeof(XMLAbstractElementAttribute));
			
			bool found = false;
			// The identifier must equal one from the attributes the cache returns for inType,
			// compared ordinally; otherwise ArgumentException is thrown and nothing is stored.
			foreach (XMLAbstractElementAttribute attribute in abstractAttributes) {
				if (attribute.ExtensionIdentifier == extensionIdentifier) {
					found = true;
					break;
				}
			}
			if (!found) {
				throw new ArgumentException("Specified type does not contain provided extension identifier.", "extensionIdentifier");
			}
			
			ExtensionKey key = new ExtensionKey(inType, extensionIdentifier);
			ArrayList list = (ArrayList)extensions[key];
			if (list == null) {
				extensions[key] = list = new ArrayList(4);
			}
			
			// No duplicate check: registering the same pair twice stores two entries.
			list.Add(new XMLNameOverrideAttribute(userType, nodeName));
		}

		public XMLNameOverrideAttribute[] GetExtensions(Type inType, string extensionIdentifier) {
			ExtensionKey key = new ExtensionKey(inType, extensionIdentifier);
			ArrayList list = (ArrayList)extensions[key];
			
			if (list == null) {
				return EmptyOverrideAttributes;
			}
			// ToArray builds a new array on each call, so callers cannot change the stored list.
			return (XMLNameOverrideAttribute[])list.ToArray(typeof(XMLNameOverrideAttribute));
		}

		private class ExtensionKey
		{
			public Type Type;
			public string OverrideIdentifier;
			
			public ExtensionKey(Type type, string overrideIdentifier)
			{
				Type               = type;
				OverrideIdentifier = overrideIdentifier;
			}
			
			/// <summary>
			/// Value equality on both fields lets separately built keys find the same entry; both
			/// fields must be non-null, since Equals and GetHashCode call into them.
			/// </summary>
			public override bool Equals(object obj) {
				if (obj == this) {
					return true;
				}
				ExtensionKey key = obj as ExtensionKey;
				return key != null && Type.Equals(key.Type) && 
				       OverrideIdentifier.Equals(key.OverrideIdentifier);
			}
			
			public override int GetHashCode() {
				return Type.GetHashCode() ^ OverrideIdentifier.GetHashCode();
			}
		}
	}
}
