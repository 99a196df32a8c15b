/*
 * Abstract base for the enum-backed values, tying them to EnumValueConverter for type conversion.
 */
using System.ComponentModel;

namespace MELMEREN.SourceCode.UserData
{
	[TypeConverter(typeof(EnumValueConverter))]
	public abstract class EnumValue:
		GeneralValue
	{
		public EnumValue(DataObject creator) : base(creator) {}

		protected EnumValue(XmlLoaderInfo info): base(info) {}
	}
}
