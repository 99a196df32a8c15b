/*
 * Determines which declaration area a stop position in an IconCode lies in. FindDeclarationArea
 * tokenizes the code's icons for the given template and parses them in the DeclarationAreaLookup
 * stage. When the run returns, it copies the nested parser's current context into DeclarationArea.
 * The nested parser exposes that context as an int and is created at -1, so -1 remains when the
 * run sets no area.
 */
using System;
using System.Resources;

using MELMEREN.Parser;
using MELMEREN.Localization;
using MELMEREN.CSharpParser;
using MELMEREN.SourceCode;
using MELMEREN.CodeCompletion;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Provides services for discovering the declaration areas of IconCode files.
	/// </summary>
	public sealed class IconCodeDeclarationAreaFinder : StateFinder
	{

		#region sandboxes

		private class DeclarationAreaFinderParser : IconCodeParser
		{
			public int CurrentDeclarationArea
			{
				get { return (int)currentContext; }
				set { currentContext = value; }
			}
		}

		#endregion


		#region Private members

		/// <summary>
		/// Holds -1 until FindDeclarationArea has run, and may still be -1 afterwards.
		/// </summary>
		private int declarationArea = -1;
		private Template template = null;
		private readonly IconCode iconCode;

		#endregion


		#region Constructor

		public IconCodeDeclarationAreaFinder(int stopPosition, IconCode iconCode, Template template)
			: base(new StopPoint(stopPosition))
		{
			if (iconCode == null)
			{
				throw new ArgumentNullException("iconCode");
			}
			// Only iconCode is checked; a null template is passed on to the tokenizer as it is.
			this.template = template;
			this.iconCode = iconCode;
		}
		#endregion


		#region Public accessors

		public int DeclarationArea
		{
			get { return this.declarationArea; }
		}

		#endregion


		#region Public services

		public void FindDeclarationArea()
		{
			// The cast holds because CreateParserInstance below creates the nested parser type.
			DeclarationAreaFinderParser finderParser = (DeclarationAreaFinderParser)this.PrepareParser();
			Tokenizer tokenizer = new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, iconCode.Icons, template);

			Parser.Parser.ParseRun run = new IconCodeParseRun(
				iconCode,
				finderParser,
				IconCodeParserStage.DeclarationAreaLookup,
				false,
				tokenizer,
				false,
				IconCodeParserBase.DefaultInitConf);

			run.Start(false);

			// Read after Start returns, so it holds the context the run ended in.
			this.declarationArea = finderParser.CurrentDeclarationArea;
		}

		#endregion


		#region StateFinder implementation

		protected override Parser.Parser CreateParserInstance()
		{
			IconCodeDeclarationAreaFinder.DeclarationAreaFinderParser parserInstance =
				new IconCodeDeclarationAreaFinder.DeclarationAreaFinderParser();
			parserInstance.CurrentDeclarationArea = -1;
			return parserInstance;
		}

		#endregion
	}
}
