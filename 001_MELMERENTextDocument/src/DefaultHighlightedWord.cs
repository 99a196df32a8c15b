using System;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.TextDocument
{
	/// <summary>
	/// An implementation of the <b>IHighlightedWord</b> interface, which represents a text with
	/// a specific text color configuration.
	/// </summary>
	public class DefaultHighlightedWord : IHighlightedWord
	{
		/// <summary>
		/// The start index of the word inside a document.
		/// </summary>
		public int Index { get { return index; } }

		/// <summary>
		/// The length of the word in document characters.
		/// </summary>
		public int Length { get { return length; } }

		/// <summary>
		/// A configuration of the text color used to represent the word.
		/// </summary>
		public TextColorConfiguration Configuration { get { return configuration; } }

		/// <summary>
		/// An optional custom renderer used to highlight the word.
		/// </summary>
		public IDocumentTextRenderer CustomRenderer { get { return customRenderer; } }


		/// <summary>
		/// Initializes the word with new values.
		/// </summary>
		/// <param name="index">The start index of the word inside a document.</param>
		/// <param name="length">The length of the word in document characters.</param>
		/// <param name="configuration">A configuration of the text color used to represent the word.
		/// <exception cref="ArgumentNullException"> is thrown, if <b>configuration</b> is <b>null</b>.</exception>
		/// </param>
		public void Set( int index, int length, TextColorConfiguration configuration )
		{
			// Passing null clears any renderer a previous call set, because the word is reused
			// rather than rebuilt.
			Set( index, length, configuration, null );
		}

		/// <summary>
		/// Initializes the word with new values.
		/// </summary>
		/// <param name="index">The start index of the word inside a document.</param>
		/// <param name="length">The length of the word in document characters.</param>
		/// <param name="configuration">A configuration of the text color used to represent the word.
		/// <exception cref="ArgumentNullException"> is thrown, if <b>configuration</b> is <b>null</b>.</exception>
		/// </param>
		/// <param name="customRenderer">An optional custom renderer used to highlight the word.</param>
		public void Set( int index,  int length, TextColorConfiguration configuration, IDocumentTextRenderer customRenderer )
		{
			// The arguments are checked before any field is written, so a failed call leaves the
			// previous values whole.
			if ( configuration == null ) throw new ArgumentNullException( "configuration" );

			// Index and length are stored unchecked; a negative or overlong range is passed on as
			// is.
			this.index = index;
			this.length = length;
			this.configuration = configuration;
			this.customRenderer = customRenderer;
		}


		private int index;
		private int length;
		/// <summary>
		/// A word that was never Set still has a non-null configuration, so readers need not test
		/// for null.
		/// </summary>
		private TextColorConfiguration configuration = TextColorConfiguration.Default;
		private IDocumentTextRenderer customRenderer;
	}
}
