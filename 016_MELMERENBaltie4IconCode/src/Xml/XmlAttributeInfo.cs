/*
 * Describes an XML attribute by name, default text and type, and supplies a comparer that orders
 * such descriptions by name.
 */
using System;
using System.Collections.Generic;

namespace MELMEREN.Baltie4.IconCode.Xml
{
	public sealed class XmlAttributeInfoComparer : IComparer<XmlAttributeInfo>
	{
		#region IComparer<XmlAttributeInfo> Members

		public int Compare(XmlAttributeInfo x, XmlAttributeInfo y)
		{
			// Null sorts before any instance, and two nulls are equal. Names are compared with
			// string.CompareTo, which is culture-sensitive.
			if (ReferenceEquals(x, y))
				return 0;
			if (ReferenceEquals(x, null))
				return -1;
			if (ReferenceEquals(y, null))
				return 1;

			return x.AttributeName.CompareTo(y.AttributeName);
		}

		#endregion
	}

	public class XmlAttributeInfo
	{
		public readonly string AttributeName;
		public readonly string DefaultValue;
		public readonly Type AttributeType;

		/// <summary>
		/// The shorter constructors default to an empty default value and the string type; only the
		/// name is checked for null.
		/// </summary>
		public XmlAttributeInfo(string attributeName)
			: this(attributeName, "", typeof(string))
		{
		}

		//-------------------Constructors----------------------
		public XmlAttributeInfo(string attributeName, string defaultValue)
			: this(attributeName, defaultValue, typeof(string))
		{
		}
		//---------------------------------------------------------
		public XmlAttributeInfo(string attributeName, string defaultValue, Type attributeType)
		{
			if (attributeName == null)
			{
				throw new ArgumentNullException("attributeName");
			}
			this.AttributeName = attributeName;
			this.DefaultValue = defaultValue;
			this.AttributeType = attributeType;
		} 				
	}
}
