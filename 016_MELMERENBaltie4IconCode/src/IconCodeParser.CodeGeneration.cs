/*
 * Turns IconCode items into C# source text and reports errors while doing so. Date/time, color,
 * string and vector items become C# snippets with numbered placeholders.
 * FunctionalArgumentsChecker checks these call templates and FunctionalArgumentsFormatter fills
 * them. During the GenerateCode stage, discarded parse symbols are folded into one error phrase
 * that keeps the objects they came from. Inline C# statements are cut out of the command text, and
 * array creations get their missing dimension sizes from the nested initializers.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MELMEREN.Tools.Utility.StringFormatting;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Parser pre jazyk IconCode pouzivany v prostredi Baltie 4.
	/// Parser detekuje syntakticke chyby v kompletnom stroji,
	/// ktory sa sklada z textu IconCode poloziek a C# deklaracii,
	/// a generuje platny C# kompilacny text. Tento sa nasledne kompiluje pomocou standardneho
	/// C#-kompilatora. Pri takom kompilovani o priebehu kompilacie (o pripadnch chybach) 
	/// informuje IDE komponent.
	/// </summary>
	public partial class IconCodeParser : IconCodeParserBase
	{
		/// <summary>
		/// Returns a call template for one date/time item, where {0} is the date/time operand or
		/// the file path. Items marked with hasArguments false that need extra values return null,
		/// and so does any enum value not listed here. A null template reaches
		/// FormatFunctionalArguments, which then writes error text instead of code.
		/// </summary>
		public static string FormatDateTime(DateTimePropertyEnum enm, bool hasArguments)
		{
			string value = null;
			switch (enm)
			{
				case DateTimePropertyEnum.Year:
					value = "{0}.Year";
					break;
				case DateTimePropertyEnum.Month:
					value = "{0}.Month";
					break;
				case DateTimePropertyEnum.Day:
					value = "{0}.Day";
					break;
				case DateTimePropertyEnum.HourBig:
					value = "{0}.Hour";
					break;
				case DateTimePropertyEnum.HourSmall:
					// Hour%12 maps both midnight and noon to 0; for example 15:00 gives 3 and
					// 12:00 gives 0.
					value = "({0}.Hour%12)";
					break;
				case DateTimePropertyEnum.Minute:
					value = "{0}.Minute";
					break;
				case DateTimePropertyEnum.Second:
					value = "{0}.Second";
					break;
				case DateTimePropertyEnum.Milisecond:
					value = "{0}.Millisecond";
					break;
				case DateTimePropertyEnum.CompleteDateTime:
					// This item and UtcNow ignore the operand and read the current clock directly.
					value = "System.DateTime.Now";
					break;
				case DateTimePropertyEnum.Ticks:
					value = "{0}.Ticks";
					break;
				case DateTimePropertyEnum.ShortTime:
					value = "{0}.ToShortTimeString()";
					break;
				case DateTimePropertyEnum.ShortDate:
					value = "{0}.ToShortDateString()";
					break;
				case DateTimePropertyEnum.LongTime:
					value = "{0}.ToLongTimeString()";
					break;
				case DateTimePropertyEnum.LongDate:
					value = "{0}.ToLongDateString()";
					break;
				case DateTimePropertyEnum.UtcNow:
					value = "System.DateTime.UtcNow";
					break;
				case DateTimePropertyEnum.IsLeapYear:
					value = "{0}.IsLeapYear";
					break;
				case DateTimePropertyEnum.UniversalTime:
					value = "{0}.ToUniversalTime()";
					break;
				case DateTimePropertyEnum.DateTimeFormats:
					value = "{0}.GetDateTimeFormats()";
					break;
				case DateTimePropertyEnum.Date:
					value = "{0}.Date";
					break;
				case DateTimePropertyEnum.AddYear:
					if (!hasArguments) return null; value = "{0}.AddYears({1,})";
					break;
				case DateTimePropertyEnum.AddMonth:
					if (!hasArguments) return null; value = "{0}.AddMonths({1,})";
					break;
				case DateTimePropertyEnum.AddDay:
					if (!hasArguments) return null; value = "{0}.AddDays({1,})";
					break;
				case DateTimePropertyEnum.AddHour:
					if (!hasArguments) return null; value = "{0}.AddHours({1,})";
					break;
				case DateTimePropertyEnum.AddMinute:
					if (!hasArguments) return null; value = "{0}.AddMinutes({1,})";
					break;
				case DateTimePropertyEnum.AddSecond:
					if (!hasArguments) return null; value = "{0}.AddSeconds({1,})";
					break;
				case DateTimePropertyEnum.AddMilisecond:
					if (!hasArguments) return null; value = "{0}.AddMilliseconds({1,})";
					break;
				case DateTimePropertyEnum.HalfOfDay:
					// Splits the day at noon: hours 0 to 11 give 0 and hours 12 to 23 give 1, so
					// 11:59 gives 0 and 12:00 gives 1.
					value = "(({0}.Hour > 11) ? 1 : 0)";
					break;
				case DateTimePropertyEnum.GetCreationTime:
					// The file-time items take a file path as {0}, not a date/time value.
					if (!hasArguments) return null; value = "System.IO.File.GetCreationTime({0})";
					break;
				case DateTimePropertyEnum.GetCreationTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.GetCreationTimeUtc({0})";
					break;
				case DateTimePropertyEnum.GetLastAccessTime:
					if (!hasArguments) return null; value = "System.IO.File.GetLastAccessTime({0})";
					break;
				case DateTimePropertyEnum.GetLastAccessTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.GetLastAccessTimeUtc({0})";
					break;
				case DateTimePropertyEnum.GetLastWriteTime:
					if (!hasArguments) return null; value = "System.IO.File.GetLastWriteTime({0})";
					break;
				case DateTimePropertyEnum.GetLastWriteTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.GetLastWriteTimeUtc({0})";
					break;
				case DateTimePropertyEnum.SetCreationTime:
					if (!hasArguments) return null; value = "System.IO.File.SetCreationTime({0,})";
					break;
				case DateTimePropertyEnum.SetCreationTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.SetCreationTimeUtc({0,})";
					break;
				case DateTimePropertyEnum.SetLastAccessTime:
					if (!hasArguments) return null; value = "System.IO.File.SetLastAccessTime({0,})";
					break;
				case DateTimePropertyEnum.SetLastAccessTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.SetLastAccessTimeUtc({0,})";
					break;
				case DateTimePropertyEnum.SetLastWriteTime:
					if (!hasArguments) return null; value = "System.IO.File.SetLastWriteTime({0,})";
					break;
				case DateTimePropertyEnum.SetLastWriteTimeUtc:
					if (!hasArguments) return null; value = "System.IO.File.SetLastWriteTimeUtc({0,})";
					break;
			}
			return value;
		}

		/// <summary>
		/// Gives the type of the expression that FormatDateTime builds for the same item, so the
		/// two switches must be kept in step when an item is added. Year, Month, Day, both hour
		/// forms, Minute, Second, Milisecond and HalfOfDay are not listed and fall to the int
		/// default.
		/// </summary>
		public static object GetDateTimeType(DateTimePropertyEnum enm, bool hasArguments)
		{
			switch (enm)
			{
				case DateTimePropertyEnum.CompleteDateTime:
				case DateTimePropertyEnum.UtcNow:
				case DateTimePropertyEnum.UniversalTime:
				case DateTimePropertyEnum.Date:
				case DateTimePropertyEnum.AddYear:
				case DateTimePropertyEnum.AddMonth:
				case DateTimePropertyEnum.AddDay:
				case DateTimePropertyEnum.AddHour:
				case DateTimePropertyEnum.AddMinute:
				case DateTimePropertyEnum.AddSecond:
				case DateTimePropertyEnum.AddMilisecond:

				case DateTimePropertyEnum.GetCreationTime:
				case DateTimePropertyEnum.GetCreationTimeUtc:
				case DateTimePropertyEnum.GetLastAccessTime:
				case DateTimePropertyEnum.GetLastAccessTimeUtc:
				case DateTimePropertyEnum.GetLastWriteTime:
				case DateTimePropertyEnum.GetLastWriteTimeUtc:
					// All these items yield a DateTime: the clock readers, the Add* results, and
					// the File.Get* calls.
					return TypeExpressionSystemDateTime;
				case DateTimePropertyEnum.SetCreationTime:
				case DateTimePropertyEnum.SetCreationTimeUtc:
				case DateTimePropertyEnum.SetLastAccessTime:
				case DateTimePropertyEnum.SetLastAccessTimeUtc:
				case DateTimePropertyEnum.SetLastWriteTime:
				case DateTimePropertyEnum.SetLastWriteTimeUtc:
					// The File.Set* calls produce no value, so they are typed as void.
					return ImmediateTypeExpression.Instances.VoidInstance;

				case DateTimePropertyEnum.ShortTime:
				case DateTimePropertyEnum.ShortDate:
				case DateTimePropertyEnum.LongTime:
				case DateTimePropertyEnum.LongDate:
					return ImmediateTypeExpression.Instances.StringInstance;
				case DateTimePropertyEnum.Ticks:
					return ImmediateTypeExpression.Instances.LongInstance;
				case DateTimePropertyEnum.IsLeapYear:
					return ImmediateTypeExpression.Instances.BoolInstance;
				case DateTimePropertyEnum.DateTimeFormats:
					// A one-dimensional string array, matching the return of
					// DateTime.GetDateTimeFormats.
					return new ImmediateTypeExpression(new DefaultTypeLiteralArray(1, DefaultTypeLiteralBuiltin.String), false);

				default:
					return ImmediateTypeExpression.Instances.IntInstance;
			}
		}

		/// <summary>
		/// The comparison with "2D" is exact and case-sensitive; any other category, null included,
		/// selects BaltieSpace.
		/// </summary>
		public static string GetBaltieSpaceOrArea(IconCommand cmd)
		{
			if (cmd.CurrentTemplateCategory == "2D")
			{
				return "this.BaltieArea";
			}
			else
			{
				return "this.BaltieSpace";
			}
		}

		/// <summary>
		/// Produces a string literal using the formatter of the active source language, so quoting
		/// and escaping follow LanguageManager.CurrentLanguage.
		/// </summary>
		public static string FormatString(string value)
		{
			return LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(value);
		}

		/// <summary>
		/// System colors are written by name rather than by their current RGB value.
		/// </summary>
		public static string FormatColor(System.Drawing.Color color)
		{
			if (color.IsSystemColor)
			{
				return "System.Drawing.SystemColors."+color.ToKnownColor().ToString();
			}
			else if (color.A == 0xFF)
			{
				// Opaque colors drop the alpha argument. For example A=255, R=10, G=20, B=30 gives
				// FromArgb(10,20,30).
				return string.Format(CultureInfo.InvariantCulture,
					"System.Drawing.Color.FromArgb({0},{1},{2})",
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.R),
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.G),
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.B));
			}
			else
			{
				// Translucent colors put alpha first, so A=128 with the same RGB gives
				// FromArgb(128,10,20,30).
				return string.Format(CultureInfo.InvariantCulture,
					"System.Drawing.Color.FromArgb({0},{1},{2},{3})",
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.A),
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.R),
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.G),
					LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(color.B));
			}
		}

		/// <summary>
		/// Builds a Vector3 template whose components are the placeholders starting at index;
		/// missing components become 0 and arguments past the third are not used. For example 5
		/// arguments with index 3 leave argCnt 2, which gives Vector3({3},{4},0).
		/// </summary>
		public static string FormatVector3(ArrayList arguments, int index)
		{
			int argCnt = arguments.Count - index;
			switch (argCnt)
			{
				// A count of -1 (index one past the end) and a count of 0 both give the zero
				// vector.
				case -1:
				case 0:
					return "new Microsoft.DirectX.Vector3(0,0,0)";
				case 1:
					return "new Microsoft.DirectX.Vector3({" + index.ToString(CultureInfo.InvariantCulture) + "},0,0)";
				case 2:
					return "new Microsoft.DirectX.Vector3({" + index.ToString(CultureInfo.InvariantCulture) + 
						"},{" + (index + 1).ToString(CultureInfo.InvariantCulture) + "},0)";
				default:
					return "new Microsoft.DirectX.Vector3({" + index.ToString(CultureInfo.InvariantCulture) +
						"},{" + (index + 1).ToString(CultureInfo.InvariantCulture) +
						"},{" + (index + 2).ToString(CultureInfo.InvariantCulture) +
						"})";
			}
		}

		/// <summary>
		/// A null template, such as the one FormatDateTime returns for a missing argument, adds the
		/// generic error text built from occurredError instead of a call.
		/// </summary>
		void FormatFunctionalArguments(GenerationText gt, string callTemplate, ArrayList args)
		{
			if (callTemplate == null)
			{
				gt.Add(this.GetErrorGT(null, false));
				return;
			}
			new FunctionalArgumentsFormatter(gt, args).Process(callTemplate);
		}

		protected override string GetSymbolName(Symbol symbol)
		{
			return base.GetSymbolName(symbol);
		}

		#region GenerateCode

		void _ReportError(MELMEREN.Parser.Parser.ParseRun run, string message, ParseRegion region, int regionStart, int regionEnd)
		{
			this.ReportError(run, new ParserError(message, region, regionStart, regionEnd));
		}

		/// <summary>
		/// The parser is passed in separately, so the checker reports through that instance rather
		/// than through this.
		/// </summary>
		void CheckFunctionalArguments(IconCodeParser parser, MELMEREN.Parser.Parser.ParseRun run, string callTemplate, int argCount, ParseRegion region, int regionStart, int regionEnd)
		{
			new FunctionalArgumentsChecker(parser, run, argCount, region, regionStart, regionEnd).Process(callTemplate);
		}

		/// <summary>
		/// With null data, the result is the localized error text carrying occurredError's message,
		/// with no responsible object. Otherwise data must be the ComplexPhraseBuilder that
		/// OnSymbolDiscarding built. When stmt is true that phrase is followed by a newline so it
		/// stands as a statement.
		/// </summary>
		GenerationText GetErrorGT(object data, bool stmt)
		{
			if (data == null)
			{
				return new GenerationText(null, string.Format(LocalizationManager.CurrentUICulture, ErrorText, this.occurredError.ErrorText));
			}
			else
			{
				GenerationText it = ((ComplexPhraseBuilder)data).ToGenerationText();
				if (stmt)
				{
					return new GenerationText(null, string.Empty, it, GeneratorWriter.NL);
				}
				else
				{
					return it;
				}
			}
		}

		/// <summary>
		/// In the GenerateCode stage, every discarded symbol is folded into a single
		/// ComplexPhraseBuilder that is passed back through errorSymbolData on each call. That
		/// keeps the error tied to the source objects it came from. Other stages, and symbol types
		/// not handled here, leave the error data to the base class or return it unchanged.
		/// </summary>
		protected override object OnSymbolDiscarding(MELMEREN.Parser.Parser.ParseRun run, ParseSymbol symbol, MELMEREN.Parser.Parser.SymbolDiscardSource discardSource, object errorSymbolData)
		{
			if (((IconCodeParseRun)run).Stage == IconCodeParserStage.GenerateCode)
			{
				object it;
				IEnumerable extObj;
				switch (symbol.Symbol.Type)
				{
					// For a terminal, its raw data is added to the phrase.
					case SymbolType.Terminal:
						it = symbol.Data;
						extObj = null;
						break;

					case SymbolType.Nonterminal:
						it = null;
						// Statement lists arrive as an ArrayList of GenerationText. Each element
						// adds its responsible objects, and an empty list adds none.
						ArrayList statementTexts = symbol.Data as ArrayList;
						if (statementTexts != null)
						{
							if (statementTexts.Count > 0)
							{
								List<object> res = new List<object>();
								foreach (GenerationText gt in statementTexts)
								{
									gt.GetResponsibleObjects(res);
								}
								extObj = res;
							}
							else
							{
								extObj = null;
							}
						}
						else
						{
							ExpressionData exprGT = symbol.Data as ExpressionData;
							// Expression data wraps its GenerationText, so it is unwrapped first;
							// any other data type yields no responsible objects.
							GenerationText gt = exprGT != null ? exprGT.GenText : symbol.Data as GenerationText;
							extObj = gt != null ? gt.GetResponsibleObjects() : null;
						}
						break;
					case SymbolType.Nonterminal2:
						// An IconCommand symbol is added as itself; if the data is another type,
						// `it` is null.
						it = symbol.Data as IconCommand;
						extObj = null;
						break;

					default:
						return errorSymbolData;
				}
				// The first discarded symbol creates the builder with the error message; later
				// ones only add to it.
				if (errorSymbolData == null)
				{
					errorSymbolData = new ComplexPhraseBuilder(it, string.Format(LocalizationManager.CurrentUICulture, ErrorText, this.occurredError.ErrorText));
				}
				else
				{
					((ComplexPhraseBuilder)errorSymbolData).Add(it);
				}
				if (extObj != null)
				{
					foreach (object o in extObj)
					{
						((ComplexPhraseBuilder)errorSymbolData).Add(o);
					}
				}
				return errorSymbolData;
			}
			else
			{
				return base.OnSymbolDiscarding(run, symbol, discardSource, errorSymbolData);
			}
		}

		/// <summary>
		/// Cuts the command text into segments at the origin positions from the inline parse.
		/// Segment i runs from position i to position i+1, and the last segment runs to the end of
		/// the text. Invalid segments become empty error text. Several statements are wrapped in a
		/// block when braces are requested; otherwise the text is indented or ends with a newline.
		/// </summary>
		GenerationText GenerateInlineStatements(InlineCodeParseResults results, bool bracesWhenMultistatement, bool indent)
		{
			string text = results.Command.Text.Value;
			GenerationText gt = new GenerationText(results.Command, string.Empty);
			int exprCount = results.Count;
			if (exprCount-- > 0)
			{
				for (int i = 0; i < exprCount; i++)
				{
					int origScriptPos = results.GetOriginPosition(i);
					string data;
					if (results.IsValid(i))
					{
						int origEndScriptPos = results.GetOriginPosition(i + 1);
						// Positions that do not advance give an empty segment, so Substring never
						// gets a negative length.
						data = origEndScriptPos > origScriptPos ? text.Substring(origScriptPos, origEndScriptPos - origScriptPos) : string.Empty;
					}
					else
					{
						data = string.Format(LocalizationManager.CurrentUICulture, ErrorText, string.Empty);
					}
					gt.Add(new GenerationText(results.Command, data));
				}
				gt.Add(new GenerationText(results.Command, results.IsValid(exprCount) ? text.Substring(results.GetOriginPosition(exprCount)) : string.Format(LocalizationManager.CurrentUICulture, ErrorText, string.Empty)));
			}
			// exprCount above 0 means at least two segments. The braced result returns here, so
			// the indent flag is not applied to it.
			if (exprCount > 0)
			{
				if (bracesWhenMultistatement)
				{
					return new GenerationText(null, GeneratorWriter.GetOpenScope(ScopeType.Block), gt, GeneratorWriter.GetCloseScopeAndNL(ScopeType.Block));
				}
			}
			if (indent)
			{
				return new GenerationText(null, GeneratorWriter.IndentIncrease, gt, GeneratorWriter.IndentDecrease);
			}
			return new GenerationText(null, gt, GeneratorWriter.NL);
		}

		/// <summary>
		/// Walks nested initializers one dimension per recursion level and records the largest
		/// sub-initializer count seen at each level. For example {{1,2},{3,4,5}} under a rank-2
		/// specifier records 2 for dimension 0 and 3 for dimension 1.
		/// </summary>
		void ProcessArrayInitializerDim(MELMEREN.Parser.Parser.ParseRun run, GenRankSpecifierAST rankAST, GenArrayInitializerAST initAST, string newTypeSnippet, int currentDim)
		{
			if (currentDim >= rankAST.Dimensions)
			{
				// Once this rank specifier's dimensions are used up, the remaining initializer
				// belongs to the next specifier in the chain, as in a jagged array. It is
				// processed from dimension 0 with the type snippet included.
				this.ProcessArrayInitializer(run, (GenRankSpecifierAST)rankAST.Next, initAST, newTypeSnippet);
			}
			else
			{
				int initCount = initAST.SubInitializerCount;
				if (initCount > rankAST.MaxInitializers[currentDim])
				{
					rankAST.MaxInitializers[currentDim] = initCount;
				}
				for (int i = 0; i < initCount; i++)
				{
					ProcessArrayInitializerDim(run, rankAST, initAST.GetSubInitializer(i), newTypeSnippet, currentDim + 1);
				}
			}
		}

		void ProcessArrayInitializer(MELMEREN.Parser.Parser.ParseRun run, GenRankSpecifierAST rankAST, GenArrayInitializerAST initAST, string newTypeSnippet)
		{
			this.ProcessArrayInitializer(run, rankAST, initAST, newTypeSnippet, true);
		}

		/// <summary>
		/// A rank specifier is required for a brace initializer. Without one, an error is reported
		/// and the initializer's generated text is replaced by the error message, nested once per
		/// responsible object so the error still maps to its source.
		/// </summary>
		void ProcessArrayInitializer(MELMEREN.Parser.Parser.ParseRun run, GenRankSpecifierAST rankAST, GenArrayInitializerAST initAST, string newTypeSnippet, bool includeNewTypeSnippet)
		{
			if (rankAST == null)
			{
				if (initAST != null && initAST.InitializerSymbol.Symbol.Equals(ArrayInitializerNonterminal))
				{
					string errMsg = string.Format(LocalizationManager.CurrentUICulture, IconCodeParserBase.ErrorText, MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.IconCodeParser.UnexpectedArrayInitializer"));
					base.ReportError(run, new ParserError(errMsg, initAST.InitializerSymbol.Region, initAST.InitializerSymbol.RegionStart, initAST.InitializerSymbol.RegionEnd), true);
					GenerationText errText = null;
					foreach (object obj in initAST.GenText.GetResponsibleObjects())
					{
						// The first object wraps the message, and each later object wraps the text
						// built so far.
						errText = errText == null ? new GenerationText(obj, errMsg) : new GenerationText(obj, errText);
					}
					initAST.GenText.Clear();
					if (errText != null)
					{
						initAST.GenText.Add(errText);
					}
					else
					{
						initAST.GenText.Add(errMsg);
					}
				}
			}
			else if (initAST != null)
			{
				// The maxima are reset on each call so counts from an earlier pass do not carry
				// over.
				rankAST.MaxInitializers = new int[rankAST.Dimensions];
				// Only a plain brace initializer gets the creation prefix, inserted at positions
				// 0, 1 and 2 in that order: the type snippet, the rank text and a separating
				// space.
				if (includeNewTypeSnippet && initAST.InitializerSymbol.Symbol.Equals(ArrayInitializerNonterminal))
				{
					initAST.GenText.Insert(0, newTypeSnippet);
					initAST.GenText.Insert(1, rankAST.ConstrGenText);
					initAST.GenText.Insert(2, " ");
				}
				this.ProcessArrayInitializerDim(run, rankAST, initAST, newTypeSnippet, 0);
				// Only dimensions written without a size get the counted maximum, and explicit
				// sizes are kept. For example, new int[,] {{1,2},{3,4,5}} is given sizes 2 and 3.
				for (int i = 0; i < rankAST.MaxInitializers.Length; i++)
				{
					GenerationText dim = rankAST.DimensionSizeGenTexts[i];
					if (dim.Count == 0)
					{
						dim.Add(rankAST.MaxInitializers[i].ToString(CultureInfo.InvariantCulture));
					}
				}
			}
		}

		#endregion
	}
}
