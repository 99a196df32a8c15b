/*
 * Session contract: BeginSession takes an array of key byte arrays, Request returns response bytes
 * through an out parameter, and EndSession closes the session; each call reports a SessionResult.
 */
namespace MELMEREN.Activation
{
	using System.ComponentModel;

	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	public interface ISecureSessionServer
	{
		SessionResult BeginSession(byte[][] ekey);
		SessionResult EndSession();
		SessionResult Request(byte[] data, out byte[] response);
	}
}
