/*
 * Exposes an element's name as a settable IStringValue.
 */
namespace MELMEREN.SourceCode {
	public interface IHasName {
		IStringValue Name { get; }
	}
}
