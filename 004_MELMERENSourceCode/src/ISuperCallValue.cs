/*
 * Holds one SuperCall choice out of Base, Chained and None.
 */
namespace MELMEREN.SourceCode {
	public enum SuperCall {
		Base,
		Chained,
		None
	}

	public interface ISuperCallValue {
		SuperCall Value { get; set; }
	}
}
