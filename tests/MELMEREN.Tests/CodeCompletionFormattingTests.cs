/*
 * Checks how the completion windows turn a member into markup text: the header of a member whose
 * parameter list is null, the summary and parameter text taken from an XML documentation fragment,
 * and how the markup painter measures a new-line marker. Each test writes into an empty
 * StringBuilder and compares the markers, such as \style:Bold\ and \nl\, literally.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using MELMEREN.CodeCompletion;
using MELMEREN.IDE.TextEditor;
using MELMEREN.Windows.Forms;
using Xunit;

namespace MELMEREN.Tests
{
	// The completion windows' text of a member: its header, and its XML documentation, made by the
	// embedded stylesheet.
	public class CodeCompletionFormattingTests
	{
		/// <summary>
		/// The summary holds a doubled space, a newline with indentation, a paramref, a cref with
		/// its "T:" prefix and a literal backslash before "n". This lets one test check whitespace
		/// folding, how references are shown and how backslashes are escaped.
		/// </summary>
		private const string Doc =
			"<member name=\"M:A.Add(System.Int32,System.Int32)\">" +
			"<summary>Adds <paramref name=\"x\"/> to  the\n   <see cref=\"T:A.Counter\"/> at C:\\n.</summary>" +
			"<param name=\"x\">The first.</param><param name=\"y\">The second.</param>" +
			"<returns>The sum.</returns></member>";

		/// <summary>
		/// Returns a new reader at the start of the fragment on each call, because an XmlReader
		/// only reads forward and each formatting call uses one up.
		/// </summary>
		private static XmlReader Reader()
		{
			return new XmlTextReader(new StringReader(Doc));
		}

		// A member of no declaring type whose parameter list is not known (null).
		private sealed class MemberWithUnknownParameters : ICodeCompletionObject
		{
			/// <summary>
			/// The theory's classification is passed in, so the same member stands in for a method,
			/// an operator and an indexer.
			/// </summary>
			private readonly CodeCompletionClassification classification;
			public MemberWithUnknownParameters(CodeCompletionClassification classification) { this.classification = classification; }
			public CodeCompletionClassification Classification { get { return this.classification; } }
			public string Name { get { return "Jump"; } }
			public ITypeLiteral Type { get { return DefaultTypeLiteralBuiltin.Void; } }
			/// <summary>
			/// A null parameter list is the case the header shows as "(?)" or "[?]".
			/// </summary>
			public ICodeCompletionParameters FormalParameters { get { return null; } }
			public ICodeCompletionObject Parent { get { return null; } }
			public CodeCompletionAdditionals Additionals { get { return CodeCompletionAdditionals.InstanceMember; } }
			/// <summary>
			/// From here on the members throw, so a formatting path that reached any of them would
			/// fail the test instead of reading an invented value.
			/// </summary>
			public ICompilationUnitSegmentRegion Location { get { throw new NotSupportedException(); } }
			public GeneralName ExplicitlyImplementedInterface { get { throw new NotSupportedException(); } }
			public ICodeCompletionParameters TypeParameters { get { throw new NotSupportedException(); } }
			public ICodeCompletionBaseTypes BaseTypes { get { throw new NotSupportedException(); } }
			public ICodeCompletionContainer Container { get { throw new NotSupportedException(); } }
			public GeneralName NamespaceOrTypeName { get { throw new NotSupportedException(); } }
			public ICodeCompletionConstraints Constraints { get { throw new NotSupportedException(); } }
			public ICodeCompletionBoundary VisibleTo { get { throw new NotSupportedException(); } }
			public ICodeCompletionAttributeSet Attributes { get { throw new NotSupportedException(); } }
			public ICountedEnumerable<ICodeCompletionReference> References { get { throw new NotSupportedException(); } }
			public XmlReader XmlDocumentation { get { throw new NotSupportedException(); } }
			public object UnderlyingObject { get { throw new NotSupportedException(); } }
		}

		/// <summary>
		/// A method shows its name in bold. The operator and the indexer show "?" in place of
		/// "Jump", and an indexer uses brackets. The \color:Black\ marker comes before the method's
		/// and the operator's parameter part but not before the indexer's.
		/// </summary>
		[Theory]
		[InlineData(CodeCompletionClassification.Method, @"\style:Bold\Jump\style:Regular\\color:Black\ (?)")]
		[InlineData(CodeCompletionClassification.OperatorSpecificTypesCombination, @"\style:Bold\?\style:Regular\\color:Black\ (?)")]
		[InlineData(CodeCompletionClassification.Indexer, @"\style:Bold\?\style:Regular\ [?]")]
		public void AHeaderWithAnUnknownParameterListShowsAQuestionMarkForItAndBoldsTheName(CodeCompletionClassification classification, string part)
		{
			StringBuilder sb = new StringBuilder();
			CodeCompletionUIFormatting.FormatHeader(sb, new ObjectResolutionItem(new MemberWithUnknownParameters(classification), TypeSubstitutionMap.EmptyMap), 0, -1, 0, false, false);
			// Contains checks only this part, so whatever the header writes around it, such as the
			// return type, does not matter.
			Assert.Contains(part, sb.ToString());
		}

		[Fact]
		public void SummaryFoldsSpacesNamesReferencesAndEscapesBackslashes()
		{
			StringBuilder sb = new StringBuilder();
			CodeCompletionUIFormatting.FormatXmlDocSummary(sb, Reader(), true);
			// Expected: a leading \nl\, each run of whitespace folded to one space, the paramref
			// shown as its name, the cref without "T:", and "C:\n" written with a doubled
			// backslash.
			Assert.Equal(@"\nl\Adds x to the A.Counter at C:\\n.", sb.ToString());
		}

		[Fact]
		public void ParameterDocumentationIsLimitedToTheNamedParameters()
		{
			StringBuilder sb = new StringBuilder();
			// A name selects just that param. "*" selects every param in document order, joined by
			// \nl\, each with its name in bold followed by a colon.
			CodeCompletionUIFormatting.FormatXmlDocParam(sb, Reader(), "y", false);
			Assert.Equal(@"\style:Bold\y:\style:Regular\ The second.", sb.ToString());

			sb.Length = 0;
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
				// "x" is narrower than "Adds", so equal widths show that the \nl\ marker adds no
				// width of its own while it still breaks the line and adds height.
				Size oneLine = painter.Measure(g, "Adds", font, Color.Black, Point.Empty, new Size(1000, 1000), StringAlignment.Near);
				Size twoLines = painter.Measure(g, @"Adds\nl\x", font, Color.Black, Point.Empty, new Size(1000, 1000), StringAlignment.Near);
				Assert.Equal(oneLine.Width, twoLines.Width);
				Assert.True(twoLines.Height > oneLine.Height);
			}
		}
	}
}
