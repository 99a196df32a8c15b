using System;
using System.ComponentModel;
using MELMEREN.Activation;
using MELMEREN.Baltie2D;
using MELMEREN.DirectX.DirectMusic;
using Xunit;

namespace MELMEREN.Tests
{
	// Rules of the 2D world's runtime that the built code enforces: the runtime's licence
	// provider never hands out a licence that holds a key, the activation server's stand-in
	// refuses every session, the direction names of older programs mean the same headings, and
	// sounds play only while the audio engine is up.
	public class World2DTests
	{
		[LicenseProvider(typeof(MELMERENLicenseProvider))]
		private class LicensedThing
		{
		}

		[Fact]
		public void RaisedFlagGivesALicenceThatHoldsNone()
		{
			MELMERENLicense.GenerateNoLicense = true;
			License license;
			try
			{
				license = LicenseManager.Validate(typeof(LicensedThing), new LicensedThing());
			}
			finally
			{
				MELMERENLicense.GenerateNoLicense = false;
			}
			Assert.IsType<MELMERENLicense>(license);
			Assert.Null(license.LicenseKey);
		}

		[Fact]
		public void WithoutTheFlagNoLicenceIsFound()
		{
			Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedThing), new LicensedThing()));
			Assert.False(LicenseManager.IsValid(typeof(LicensedThing)));
		}

		[Fact]
		public void ActivationServerRefusesEverySession()
		{
			ISecureSessionServer server = new SecureSessionServer();
			Assert.NotEqual(SessionResult.OK, server.BeginSession(new byte[][] { new byte[16] }));
			byte[] response = new byte[1];
			Assert.NotEqual(SessionResult.OK, server.Request(new byte[] { 1, 2, 3 }, out response));
			Assert.Null(response);
			Assert.NotEqual(SessionResult.Success, server.EndSession());
		}

		[Fact]
		public void RightIsTheEastHeading()
		{
			Assert.Equal(Baltie2DDirection.East, Baltie2DDirection.Right);
			Assert.Equal(Baltie2DDirection.West, (Baltie2DDirection)(((int)Baltie2DDirection.Right + 2) % 4));
		}
			[Fact]
		public void SegmentsPlayOnlyWhileTheEngineIsUp()
		{
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllBytes(file, new byte[] { 82, 73, 70, 70 });
			try
			{
				using (MusicSegment segment = new MusicSegment(file))
				{
					Assert.False(Audio.IsInitialized);
					Assert.Throws<InvalidOperationException>(() => segment.Play());
					Audio.Initialize();
					try
					{
						using (MusicSegmentState state = segment.Play())
							Assert.Same(segment, state.MusicSegment);
						Assert.NotNull(Audio.Listener3D);
					}
					finally
					{
						Audio.ShutDown();
					}
					Assert.False(Audio.IsInitialized);
					Assert.Throws<InvalidOperationException>(() => segment.Play());
				}
			}
			finally
			{
				System.IO.File.Delete(file);
			}
		}
	}
}
