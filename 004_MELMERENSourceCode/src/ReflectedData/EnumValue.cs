/*
 * Base of the enum wrappers here, which inherit its EnumValueConverter attribute.
 */
using System.ComponentModel;

namespace MELMEREN.SourceCode.ReflectedData {
	[TypeConverter(typeof(EnumValueConverter))]
	public abstract class EnumValue : GeneralValue {
		public EnumValue(DataObject creator) : base(creator) { }
	}
}
