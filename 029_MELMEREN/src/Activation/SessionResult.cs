/*
 * Outcome of a session call: OK is 0, and the three errors follow as 1, 2 and 3.
 */
namespace MELMEREN.Activation
{
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public enum SessionResult
	{
		OK = 0,
		SerializationError,
		SignatureError,
		StateError
	}
}
