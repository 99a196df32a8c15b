using System.Text;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// XPngFile refuses a chunk whose CRC-32 differs from the one it computes, so the icon code
	// in example pictures and pasted pictures is read only if XCrc32 computes PNG's CRC-32.
	public class XUtilityMathTests
	{
		[Fact]
		public void Crc32MatchesKnownValues()
		{
			XCrc32 crc = new XCrc32();
			byte[] data = Encoding.ASCII.GetBytes("123456789");
			crc.Put(data, 0, 4);
			crc.Put(data, 4, (uint)5);
			Assert.Equal(0xCBF43926u, crc.Value);

			// The IEND chunk of every PNG file: CRC over its type "IEND".
			XCrc32 iend = new XCrc32();
			iend.Put(0x49454E44u, XByteOrder.BigEndian);
			Assert.Equal(0xAE426082u, iend.Value);
		}
	}
}
