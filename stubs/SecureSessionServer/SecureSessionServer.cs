// Stands in for the remote activation server that ISecureSessionServer talks to; the server is
// not part of the tree. It refuses every call: no session begins and no request is answered.
namespace MELMEREN.Activation
{
	public class SecureSessionServer : ISecureSessionServer
	{
		public SessionResult BeginSession(byte[][] ekey)
		{
			return SessionResult.StateError;
		}

		public SessionResult EndSession()
		{
			return SessionResult.StateError;
		}

		public SessionResult Request(byte[] data, out byte[] response)
		{
			response = null;
			return SessionResult.StateError;
		}
	}
}
