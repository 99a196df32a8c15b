/*
 * Holds a string as an XML value owned by a DataObject, exposing the same stored text through
 * Text, Xml and Value. Setting Value under a lock stores the new text and raises a change event
 * only when the string actually differs.
 */
using System.Xml;

namespace MELMEREN.SourceCode.UserData {
	public class XmlValue : StringValue, MELMEREN.SourceCode.XmlDoc.IXmlValue
	{
		public XmlValue( DataObject owner, string value )
			: base( owner, value )
		{
		}

		public XmlValue( DataObject owner )
			: base( owner, null )
		{
		}

		protected XmlValue( XmlLoaderInfo info )
			: base( info )
		{
		}

		#region Implementation of IXmlValue

		public string Text
		{
			get	{ return val; }
		}

		#endregion

		#region Overrides of StringValue

		public override string Value
		{
			get	{ return val; }
			set
			{
				lock ( this ) {
					if ( value != val ) {
						// The event arguments are built before the assignment so they still carry
						// the old text alongside the new one.
						ValueChangeEventArgs e = new ValueChangeEventArgs( this, val, value );
						val = value;
						OnValueChanged( e );
					}
				}
			}
		}

		#endregion

		#region Implementation of ISimpleValue

		public string Xml
		{
			get	{ return val; }
		}

		#endregion
	}
}
