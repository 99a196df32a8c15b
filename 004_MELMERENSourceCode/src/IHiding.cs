/*
 * Exposes the IsHiding flag of a member as an IBooleanValue.
 */
namespace MELMEREN.SourceCode {
	public interface IHiding {
		IBooleanValue IsHiding { get; }
	}
}
