/*
 * Pairs a type with the XML item name used for it; allowed several times per field or property,
 * and also created at runtime by XMLExtensionService.AddExtension.
 */
using System;

namespace MELMEREN.SourceCode.UserData {
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public sealed class XMLNameOverrideAttribute : XMLSaverAttribute {
		private Type itemType;
		private string itemName;
		
		public XMLNameOverrideAttribute(Type itemType, string itemName) {
			this.itemType = itemType;
			this.itemName = itemName;
		}
		
		public Type ItemType {
			get {
				return itemType;
			}
		}
		
		public string ItemName {
			get {
				return itemName;
			}
		}
	}
}
