/*
 * Each test either feeds one member's documentation through CodeCompletionUIFormatting or measures
 * text with MarkupStringPainter. The expected strings compare exactly, and in them \style:…\ and
 * \nl\ are markers, not text.
 */
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Windows.Forms;
using Xunit;

namespace MELMEREN.Tests
{
	// The completion windows' text of a member's XML documentation, made by the embedded stylesheet.
	public class CodeCompletionFormattingTests
	{
		/// <summary>
		/// The summary holds a doubled space, a newline with indentation, a paramref, a cref with a
		/// "T:" prefix and a backslash. Each one tests one formatting rule.
		/// </summary>
		private const string Doc =
			"<member name=\"M:A.Add(System.Int32,System.Int32)\">" +
			"<summary>Adds <paramref name=\"x\"/> to  the\n   <see cref=\"T:A.Counter\"/> at C:\\n.</summary>" +
			"<param name=\"x\">The first.</param><param name=\"y\">The second.</param>" +
			"<returns>The sum.</returns></member>";

		private static XmlReader Reader()
		{
			return new XmlTextReader(new StringReader(Doc));
		}

		[Fact]
		public void SummaryFoldsSpacesNamesReferencesAndEscapesBackslashes()
		{
			StringBuilder sb = new StringBuilder();
			CodeCompletionUIFormatting.FormatXmlDocSummary(sb, Reader(), true);
			// Whitespace runs fold to one space, and the paramref becomes its bare name. The cref
			// loses its "T:" prefix, and the backslash is doubled so it cannot be read as a
			// marker.
			Assert.Equal(@"\nl\Adds x to the A.Counter at C:\\n.", sb.ToString());
		}

		[Fact]
		public void ParameterDocumentationIsLimitedToTheNamedParameters()
		{
			StringBuilder sb = new StringBuilder();
			CodeCompletionUIFormatting.FormatXmlDocParam(sb, Reader(), "y", false);
			Assert.Equal(@"\style:Bold\y:\style:Regular\ The second.", sb.ToString());

			sb.Length = 0;
			// With "*" every param is written in document order, and entries are separated by
			// \nl\.
			CodeCompletionUIFormatting.FormatXmlDocParam(sb, Reader(), "*", false);
			Assert.Equal(@"\style:Bold\x:\style:Regular\ The first.\nl\\style:Bold\y:\style:Regular\ The second.", sb.ToString());
		}

		[Fact]
		public void ANewLineMarkerOfTheTextTakesNoWidthWhereTheWindowMeasuresIt()
		{
			MarkupStringPainter painter = new MarkupStringPainter();
			using (Bitmap bitmap = new Bitmap(200, 50))
			using (Graphics g = Graphics.FromImage(bitmap))
			using (Font font = new Font(FontFamily.GenericSansSerif, 10f))
			{
				Size oneLine = painter.Measure(g, "Adds", font, Color.Black, Point.Empty, new Size(1000, 1000), StringAlignment.Near);
				Size twoLines = painter.Measure(g, @"Adds\nl\x", font, Color.Black, Point.Empty, new Size(1000, 1000), StringAlignment.Near);
				// Equal widths show that \nl\ is measured as a line break and not as the three
				// characters it is written with.
				Assert.Equal(oneLine.Width, twoLines.Width);
				Assert.True(twoLines.Height > oneLine.Height);
			}
		}
	}
}
