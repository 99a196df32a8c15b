using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MELMEREN.XUtility;
using Xunit;

namespace MELMEREN.Tests
{
	// Rules of the XUtility helpers that callers rely on: angle normalisation and the short
	// turn, tolerant float comparison, PNG's big-endian integers and CRC-32, timers that stand
	// still while stopped, and key/character round trips of the input queues.
	public class XUtilityMathTests
	{
		[Fact]
		public void NormalizedAnglesLieInMinusPiToPi()
		{
			Assert.Equal(XMath.DegreeToRadian(-10f), XMath.NormalizeAngle(XMath.DegreeToRadian(350f)), 5);
			Assert.Equal(XMath.DegreeToRadian(20f), XMath.NormalizeAngle(XMath.DegreeToRadian(20f - 720f)), 5);
			Assert.Equal(-Math.PI, XMath.NormalizeAngle(Math.PI), 12);
			for (double a = -20.0; a < 20.0; a += 0.37)
			{
				float n = XMath.NormalizeAngle((float)a);
				Assert.True(n >= -XMath.Pi && n < XMath.Pi, a.ToString());
			}
		}

		[Fact]
		public void NormalizedInterpolationTakesTheShortTurn()
		{
			float from = XMath.DegreeToRadian(10f);
			float to = XMath.DegreeToRadian(350f);
			Assert.Equal(0f, XMath.RadianToDegree(XMath.InterpolateAngleNormalized(from, to, 0.5)), 3);
			Assert.Equal(180f, Math.Abs(XMath.RadianToDegree(XMath.InterpolateAngle(from, to, 0.5))), 3);
			Assert.Equal(15f, XMath.Interpolate(10f, 20f, 0.5), 5);
		}

		[Fact]
		public void FloatComparisonToleratesRoundingOnly()
		{
			Assert.True(XMath.Equals(0.1f + 0.2f, 0.3f));
			Assert.False(XMath.Equals(1f, 1.001f));
			float pi = (float)Math.PI;
			float next = BitConverter.ToSingle(BitConverter.GetBytes(BitConverter.ToInt32(BitConverter.GetBytes(pi), 0) + 16), 0);
			Assert.True(XMath.Equals(next, pi, 16));
			Assert.False(XMath.Equals(next, pi, 15));
			Assert.Equal(16, XMath.NearestPower2(9));
			Assert.Equal(16, XMath.NearestPower2(16));
		}

		[Fact]
		public void BigEndianConversionMatchesPng()
		{
			byte[] header = { 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52 };
			Assert.Equal(13u, XConvert.ToUInt32(header, 0, XByteOrder.BigEndian));
			Assert.Equal(0x52444849u, XConvert.ToUInt32(header, 4, XByteOrder.LittleEndian));
			byte[] buffer = new byte[6];
			XConvert.ToByteArray(0x49484452u, buffer, 2, XByteOrder.BigEndian);
			Assert.Equal(new byte[] { 0, 0, 0x49, 0x48, 0x44, 0x52 }, buffer);
		}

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

		[Fact]
		public void InsertElementsKeepsOrder()
		{
			string[] result = (string[])XCollectionUtility.InsertElements(typeof(string), new string[] { "a", "d" }, 1, "b", "c");
			Assert.Equal(new string[] { "a", "b", "c", "d" }, result);
			Assert.Equal(new string[] { "", "x", "" }, XStringUtility.SplitToLines("\r\nx\n"));
			Assert.True(XMemory.Compare(new byte[] { 1, 2 }, new byte[] { 1, 3 }) < 0);
		}

		[Fact]
		public void TimerStandsStillWhileStopped()
		{
			XTimerTable table = new XTimerTable();
			table.StopResetAndStartTimer(3);
			System.Threading.Thread.Sleep(50);
			table.PressTimer(3);
			float stopped = table.GetTimeF(3);
			Assert.True(stopped >= 0.04f, stopped.ToString());
			System.Threading.Thread.Sleep(50);
			Assert.Equal(stopped, table.GetTimeF(3));
			Assert.Equal(0f, table.GetTimeF(4));
			table.StopAndResetTimer(3);
			Assert.Equal(0f, table.GetTimeF(3));
		}

		[Fact]
		public void HlsConversionRoundTrips()
		{
			Color[] colors = { Color.FromArgb(255, 0, 0), Color.FromArgb(128, 10, 200, 30), Color.FromArgb(192, 192, 192), Color.FromArgb(12, 34, 56) };
			foreach (Color color in colors)
			{
				Assert.Equal(color.ToArgb(), XColorUtility.ToARGB(XColorUtility.ToAHLS(color)).ToArgb());
			}
			XColorUtility.ColorAHLS red = XColorUtility.ToAHLS(Color.Red);
			Assert.Equal(0.0, red.H, 6);
			Assert.Equal(0.5, red.L, 6);
			Assert.Equal(1.0, red.S, 6);
		}

		[Fact]
		public void ResizedAndBlurredImagesKeepOpaqueEdges()
		{
			using (Bitmap source = new Bitmap(8, 8))
			{
				using (Graphics g = Graphics.FromImage(source))
				{
					g.Clear(Color.Black);
					g.FillRectangle(Brushes.White, 0, 0, 4, 8);
				}
				using (Bitmap large = XImageUtility.ResizeImage(source, 16, 16, true))
				using (Bitmap blurred = XImageUtility.GaussianBlur(source, 2))
				{
					Assert.Equal(Color.White.ToArgb(), large.GetPixel(0, 0).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), large.GetPixel(15, 15).ToArgb());
					Assert.Equal(255, blurred.GetPixel(7, 0).A);
					Assert.True(blurred.GetPixel(3, 4).R < 255 && blurred.GetPixel(4, 4).R > 0);
				}
			}
		}

		[Fact]
		public void CharactersRoundTripThroughKeys()
		{
			for (char c = ' '; c <= '~'; c++)
			{
				Assert.Equal(c, XKeyboardUtility.KeyToCharacter(XKeyboardUtility.CharacterToKey(c)));
			}
			Assert.Equal('A', XKeyboardUtility.KeyToCharacter(Keys.A | Keys.Shift));
			Assert.Equal('\0', XKeyboardUtility.KeyToCharacter(Keys.Left));
		}
	}
}
