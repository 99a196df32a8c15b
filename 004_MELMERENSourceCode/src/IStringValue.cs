/*
 * Settable string value object; the TypeConverter attribute lets component-model tooling convert
 * it through StringValueConverter.
 */
namespace MELMEREN.SourceCode {
	[System.ComponentModel.TypeConverter(typeof(StringValueConverter))]
	public interface IStringValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		string Value {
			get;
			set;
		}
	}
}
