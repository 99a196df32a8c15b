/*
 * Answers C# code-completion queries at a cursor position by parsing the text with an active-point
 * finder and turning its results into completion categories, coordinates and a type expression.
 * Each query creates a fresh reader over the whole text and a tokenizer, then lets the subclass
 * choose how the finder runs. If FindActivePoint returns false, the query returns empty defaults.
 * Otherwise the text region the finder marks as preceding the active point is read again through
 * the ranged reader and parsed into a type expression. That expression may turn a simple-name
 * category into its member-access form.
 */
using System;
using System.IO;
using MELMEREN;
using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.TextEditor;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.Threading;

namespace MELMEREN.CSharpParser.TextEditor
{
	//===========================================================
	//  Class TextEditorCSharpCCConnectionBase
	//-----------------------------------------------------------
	
	public abstract class TextEditorCSharpCCConnectionBase : ICCConnection
	{

		#region ICCConnection Members

		public abstract IReaderWriterLock SyncLock { get; }
		public abstract TextLocation ParentTextLocation { get; }
		public abstract TextCoordinates FromConnectionCoordinates(TextCoordinates connCoords);
		public abstract TextCoordinates ToConnectionCoordinates(TextCoordinates globalCoords);
		public abstract ICodeCompletionObject GetContext(TextCoordinates connCoords, out TextCoordinates contextCoords);

		#endregion

		protected abstract TextReader CreateTextReader();
		protected abstract TextReader CreateTextReader(TextCoordinates connStart, TextCoordinates connEnd);

		protected abstract bool FindActivePoint(CSharpActivePointFinder activePtFinder);

		/// <summary>
		/// Maps each parser active point to the completion category of the same meaning; any value
		/// not listed here yields None.
		/// </summary>
		private static CCActivePoint TranslateActivePoint(ActivePoint activePoint)
		{
			switch (activePoint)
			{
				case ActivePoint.SimpleNameNamespaceUsingDirectiveMode:
					return CCActivePoint.SimpleNameNamespaceUsingDirective;

				case ActivePoint.MemberAccessNamespace:
					return CCActivePoint.MemberAccessNamespace;

				case ActivePoint.SimpleNameType:
					return CCActivePoint.SimpleNameType;

				case ActivePoint.SimpleNameTypeUsingDirectiveMode:
					return CCActivePoint.SimpleNameTypeUsingDirective;

				case ActivePoint.MemberAccessType:
					return CCActivePoint.MemberAccessType;

				case ActivePoint.SimpleNameGeneral:
					return CCActivePoint.SimpleNameGeneral;

				case ActivePoint.MemberAccessGeneral:
					return CCActivePoint.MemberAccessGeneral;

				case ActivePoint.MemberAccessInstance:
					return CCActivePoint.MemberAccessInstance;

				case ActivePoint.MemberAccessPointer:
					return CCActivePoint.MemberAccessPointer;


				case ActivePoint.ParameterListMethod:
					return CCActivePoint.ParameterListMethod;

				case ActivePoint.ParameterListIndexer:
					return CCActivePoint.ParameterListIndexer;

				case ActivePoint.ParameterListConstructor:
					return CCActivePoint.ParameterListConstructor;

				case ActivePoint.ParameterListGenerics:
					return CCActivePoint.ParameterListGenerics;

				default:
					return CCActivePoint.None;
			}
		}

		#region Members

		#region Get info


		public void GetTextInfoMembers(
			TextCoordinates connCoords,
			out CCActivePoint activePoint,
			out TextCoordinates activeConnCoords,
			out TypeExpression baseTypeExpression,
			out string currentMemberPrefix
			)
		{
			// A new reader and tokenizer are built on every call, so the finder works from a fresh
			// read of the whole text rather than from leftover state.
			CSharpActivePointFinder activePtFinder = new MemberFinderCSharpParser(
				new ParseLocation(connCoords.Line, connCoords.Character),
				CreateTokenizer(CreateTextReader()));

			if (FindActivePoint(activePtFinder))
			{

				ParseLocation parseLocation = activePtFinder.ResultLocation;

				activePoint = TranslateActivePoint(activePtFinder.ActivePoint);
				activeConnCoords = new TextCoordinates(
					parseLocation.Line,
					parseLocation.Character
					);

				// Only the span the finder reports as preceding the active point is parsed here,
				// separately from the main parse.
				baseTypeExpression = this.ContextStringToTypeExpression(activePtFinder.PrecedingTextRegion); ;

				// With a qualifier present, a simple-name category becomes its member-access form,
				// e.g. SimpleNameType becomes MemberAccessType; other categories keep their
				// translated value.
				if (baseTypeExpression != null)
				{
					switch (activePoint)
					{
						case CCActivePoint.SimpleNameGeneral:
							activePoint = CCActivePoint.MemberAccessGeneral;
							break;

						case CCActivePoint.SimpleNameNamespace:
						case CCActivePoint.SimpleNameNamespaceUsingDirective:
							activePoint = CCActivePoint.MemberAccessNamespace;
							break;

						case CCActivePoint.SimpleNameType:
						case CCActivePoint.SimpleNameTypeUsingDirective:
							activePoint = CCActivePoint.MemberAccessType;
							break;
					}
				}

				currentMemberPrefix = activePtFinder.PreSelection;

			}
			else
			{
				// When no search mode applies, every output gets an empty default, so callers can
				// test activePoint against None.
				activePoint = CCActivePoint.None;
				activeConnCoords = TextCoordinates.Zero;
				baseTypeExpression = null;
				currentMemberPrefix = string.Empty;
			}
		}


		public void GetTextInfoParameters(
			TextCoordinates connCoords,
			out CCActivePoint activePoint,
			out TextCoordinates activeStartConnCoords,
			out TextCoordinates activeEndConnCoords,
			out TypeExpression baseTypeExpression,
			out int currentParameterIndex,
			out TextCoordinates curParStartConnCoords,
			out TextCoordinates curParEndConnCoords
			)
		{

			// Uses the same fresh-parse approach, but the call finder also reports where the call
			// ends and the bounds of the parameter under the cursor.
			CallFinderCSharpParser activePtFinder = new CallFinderCSharpParser(
				new ParseLocation(connCoords.Line, connCoords.Character),
				CreateTokenizer(CreateTextReader()));

			if (FindActivePoint(activePtFinder))
			{

				ParseLocation parseLocation = activePtFinder.ResultLocation;
				ParseLocation parseLocationEnd = activePtFinder.ResultLocationEnd;
				ParseLocation parParseLocationStart = activePtFinder.CurrentParameterStart;
				ParseLocation parParseLocationEnd = activePtFinder.CurrentParameterEnd;

				activePoint = TranslateActivePoint(activePtFinder.ActivePoint);
				activeStartConnCoords = new TextCoordinates(
					parseLocation.Line,
					parseLocation.Character
					);
				activeEndConnCoords = new TextCoordinates(
					parseLocationEnd.Line,
					parseLocationEnd.Character
					);
				curParStartConnCoords = new TextCoordinates(
					parParseLocationStart.Line,
					parParseLocationStart.Character
					);
				curParEndConnCoords = new TextCoordinates(
					parParseLocationEnd.Line,
					parParseLocationEnd.Character
					);


				baseTypeExpression = this.ContextStringToTypeExpression(activePtFinder.PrecedingTextRegion); ;

				// A non-empty pre-selection names the called member and is joined to the
				// qualifier: qualifier a with pre-selection Foo gives the member expression a.Foo,
				// and with no qualifier it gives the simple name Foo.
				string preSel = activePtFinder.PreSelection;

				if (preSel.Length > 0)
				{
					baseTypeExpression =
						(baseTypeExpression == null)
						? new SimpleNameTypeExpression(preSel, null)
						: new MemberTypeExpression(baseTypeExpression, preSel, null);
				}

				currentParameterIndex = activePtFinder.ParameterIndex;
			}
			else
			{
				activePoint = CCActivePoint.None;
				// The chained assignment sets all four coordinate outputs to Zero, and the
				// parameter index falls back to 0.
				activeStartConnCoords =
				activeEndConnCoords =
				curParStartConnCoords =
				curParEndConnCoords = TextCoordinates.Zero;
				baseTypeExpression = null;
				currentParameterIndex = 0;
			}
		}

		#endregion
		#endregion

		#region Private utility methods

		/// <summary>
		/// Virtual hook through which subclasses can swap in a different tokenizer for both the
		/// whole-text parse and the region parse.
		/// </summary>
		protected virtual Tokenizer CreateTokenizer(AbstractScannerReader input)
		{
			return new CSharpTokenizer(input);
		}

		/// <summary>
		/// This prefix is passed to BuildTypeExpressionAST for every context region; the base
		/// returns null, and overrides may supply one.
		/// </summary>
		protected virtual TypeExpression CurrentPrefixTypeExpression
		{
			get
			{
				return null;
			}
		}


		/// <summary>
		/// Converts the region's parse locations to text coordinates, reads only that span,
		/// tokenizes it and builds the expression.
		/// </summary>
		private TypeExpression ContextStringToTypeExpression(ParseRegion contextStringRegion)
		{

			TextReader typeExpressionString = CreateTextReader(
				new TextCoordinates(contextStringRegion.Start.Line, contextStringRegion.Start.Character),
				new TextCoordinates(contextStringRegion.End.Line, contextStringRegion.End.Character)
				);

			return TypeExpressionCSharpParser.BuildTypeExpressionAST(
				CurrentPrefixTypeExpression,
				this.CreateTokenizer(typeExpressionString));
		}

		/// <summary>
		/// Wraps the reader in a ScannerReader and routes it through the virtual overload, so
		/// overrides apply everywhere; a null reader throws ArgumentNullException.
		/// </summary>
		private Tokenizer CreateTokenizer(TextReader input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}
			return this.CreateTokenizer(new ScannerReader(input));
		}


		#endregion
	}
}
