/*
 * Exposes a member's code linkage as an ICodeLinkageValue object.
 */
namespace MELMEREN.SourceCode {
	public interface IHasLinkage {
		ICodeLinkageValue Linkage { get; }
	}
}
