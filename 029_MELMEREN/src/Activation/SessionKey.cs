/*
 * Struct pairing a key byte array with an IV byte array; copies of it share the same arrays.
 */
namespace MELMEREN.Activation
{
	internal struct SessionKey
	{
		public byte[] Key;
		public byte[] IV;
	};
}
