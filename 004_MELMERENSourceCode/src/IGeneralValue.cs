/*
 * Base of the typed value interfaces such as IStringValue; UntypedValue reads and writes the held
 * value as object.
 */
namespace MELMEREN.SourceCode {
	public interface IGeneralValue : IChangeNotifier, IHasReadOnly {
		object UntypedValue { get; set; }

		event ChangeEventHandler ValueChanged;
	}
}
