using System.IO;
using System.Xml;
using Xunit;

namespace MELMEREN.Tests
{
	// The DirectX diagnostic tool writes the machine's DirectX report as XML to the file it is given.
	public class DiagnosticToolTests
	{
		[Fact]
		public void WritesTheReportToTheGivenFile()
		{
			string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
			try
			{
				MELMEREN.DXDiag.DiagTest.Main(new[] { path });
				var report = new XmlDocument();
				report.Load(path);
				Assert.Equal("MELMEREN.DirectX.Diagnostics", report.DocumentElement.Name);
				Assert.NotNull(report.SelectSingleNode("/MELMEREN.DirectX.Diagnostics/DisplayDevices/ID_0/Description/@Value"));
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
