/*
 * Converts a run of icon commands, linked through FollowingCommand, into grammar symbols for a
 * parser. BaltieTokenizer walks the chain from a start index for at most a given count. It skips
 * comment, indent and end-of-line icons while tracking a line and character location. Each
 * remaining icon, or a short group such as a digit run or an operator followed by an equals icon,
 * becomes one symbol whose Data carries the icons or a value built from them. Inline C# icons are
 * parsed on the spot by the nested InlineCSharpParser, whose reduce hooks classify the code and so
 * choose the symbol kind, and the static GetCoordinatesOf repeats the same line and character
 * counting to locate one command.
 */
namespace MELMEREN.Baltie4.IconCode {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;

	using SourceCode = MELMEREN.SourceCode;
	using CSharpParser = MELMEREN.CSharpParser;
	using MELMEREN.Parser;

	/// <summary>
	/// Holds a cursor made of currentCommand, currentPosition and currentLocation that only moves
	/// forward through MoveToNextCommand, so every Get call resumes where the previous one stopped;
	/// prePrepared queues a second symbol when one icon yields two.
	/// </summary>
	public class BaltieTokenizer : Tokenizer {
		Grammar grammar;
		/// <summary>
		/// Chain whose FirstCommand is where every walk begins; the constructor uses it only to
		/// find the start command.
		/// </summary>
		IconCollection input;
		/// <summary>
		/// Number of commands consumed since the start command, not an index into input;
		/// MoveToNextCommand compares it with maxLength to stop.
		/// </summary>
		int currentPosition;
		/// <summary>
		/// Most commands read from the start command; when currentPosition reaches it,
		/// MoveToNextCommand sets currentCommand to null and Get reports end of text even if the
		/// chain goes on.
		/// </summary>
		int maxLength;
		/// <summary>
		/// Next command to tokenize, or null once the chain or the limit is used up.
		/// </summary>
		IconCommand currentCommand;
		/// <summary>
		/// When set, any command it does not support becomes an ERROR symbol before any other check
		/// is made.
		/// </summary>
		Template template;

		/// <summary>
		/// Line and character of currentCommand, both counted from zero at the start command;
		/// stepping off an end-of-line icon moves it to the next line.
		/// </summary>
		ParseLocation currentLocation = new ParseLocation(0, 0);
		/// <summary>
		/// One instance serves every inline code icon; Get calls Reset on it before each parse, so
		/// the results it returns describe that icon alone.
		/// </summary>
		InlineCSharpParser csharpParser = new InlineCSharpParser();

		/// <summary>
		/// Symbol queued by an OBJECTPROPERTY icon; the next Get call returns it before reading any
		/// command.
		/// </summary>
		ParseSymbol prePrepared;

		public static bool GetCoordinatesOf(IconCollection input, IconCommand cmd, out SourceCode.TextCoordinates result) {
			if (input == null)
				throw new ArgumentNullException("input");
			// Searches from index 0 across input.Count commands, that is, the whole collection.
			return GetCoordinatesOf(input, cmd, 0, input.Count, out result);
		}

		public static bool GetCoordinatesOf(IconCollection input, IconCommand cmd, int currentPosition, int maxLength, out SourceCode.TextCoordinates result) {
			if (input == null)
				throw new ArgumentNullException("input");

			IconCommand cinput = input.FirstCommand;
			result = SourceCode.TextCoordinates.Zero;

			// Advances cinput to the command at index currentPosition; a chain that ends before
			// that index returns false, and a start at or beyond input.Count stops after
			// input.Count steps.
			for (int i = input.Count, j = 0; j < i; j++) {
				if (j == currentPosition)
					break;
				if (cinput == null)
					return false;
				cinput = cinput.FollowingCommand;
			}

			// The match test comes before the counting step, so result holds the coordinates of
			// cmd itself and not those of the command after it.
			while (maxLength-- > 0) {
				if (cinput == null)
					return false;
				if (cinput == cmd)
					return true;
				// The character resets to zero on a new line, so the first command after an
				// end-of-line icon sits at character 0.
				if (cinput is EndOfLineCommand) {
					result = new SourceCode.TextCoordinates(result.Line + 1, 0);
				} else {
					result.Character++;
				}
				cinput = cinput.FollowingCommand;
			}
			return false;
		}

		/// <summary>
		/// Tokenizes the whole collection starting from its first command.
		/// </summary>
		public BaltieTokenizer(Grammar grammar, IconCollection input, Template template) :
			this(grammar, input, template, 0, input.Count) {
		}

		/// <summary>
		/// Finds the start command by walking FirstCommand forward currentPosition steps. The start
		/// index itself is not kept, so CurrentPosition and CurrentLocation both count from zero at
		/// that command, and maxLength counts commands from it.
		/// </summary>
		public BaltieTokenizer(Grammar grammar, IconCollection input, Template template, int currentPosition, int maxLength) {
			if (grammar == null)
				new ArgumentNullException("grammar");
			if (input == null)
				new ArgumentNullException("input");
			this.grammar = grammar;
			this.input = input;
			this.template = template;
			this.currentPosition = 0;
			this.maxLength = maxLength;
			this.currentCommand = null;
			// With maxLength zero or less, or a start index not reached within input.Count steps,
			// currentCommand stays null and the first Get returns end of text.
			if (maxLength > 0) {
				IconCommand cinput = input.FirstCommand;

				for (int i = 0; i < input.Count; i++) {
					if (i == currentPosition) {
						currentCommand = cinput;
						break;
					}
					if (cinput == null)
						break;
					cinput = cinput.FollowingCommand;
				}
			}
		}

		/// <summary>
		/// Location of the next command to read, which Get uses as the end of each symbol's region.
		/// </summary>
		public override ParseLocation CurrentLocation {
			get {
				return currentLocation;
			}
		}

		/// <summary>
		/// Count of commands consumed so far; each symbol stores it as its start and end positions.
		/// </summary>
		public override int CurrentPosition {
			get {
				return currentPosition;
			}
		}

		/// <summary>
		/// Returns the next grammar symbol, reading one or more commands. Skipped icons loop back
		/// without yielding a symbol. Every other branch sets symbolKind and token, after which the
		/// command is consumed unless a branch has already advanced past its icons (moveNext
		/// false). The symbol spans from the saved start to the new currentLocation. Once no
		/// command remains, each call returns an EndOfText symbol.
		/// </summary>
		public override ParseSymbol Get() {
			// A queued symbol is handed out first, so the pair produced by an OBJECTPROPERTY icon
			// comes out in order.
			if (prePrepared != null) {
				ParseSymbol ps = prePrepared;
				prePrepared = null;
				return ps;
			}
			object token;
			// Loops only past icons that produce no symbol; each classifying branch leaves through
			// the return at its end.
			while (currentCommand != null) {
				// Captured before any step, so the region and positions span every icon a branch
				// consumes, for example both icons of a compound operator.
				ParseLocation begin = currentLocation;
				int beginPosition = currentPosition;
				IconCommand cmd = currentCommand;
				// By default the symbol's Data is the command itself; branches that read several
				// icons replace it with an array or a built value.
				token = cmd;
				// Only the number branch clears this, because ParseDecimal leaves currentCommand
				// already past the last digit.
				bool moveNext = true;

				SymbolConstants symbolKind;

				// The template check comes first, so it turns any unsupported icon into ERROR,
				// including comment, indent and end-of-line icons that would otherwise be skipped.
				if (template != null && !cmd.IsCommandSupported(template)) {
					symbolKind = SymbolConstants.ERROR;
				} else if (cmd is VariableCallCommand && ((VariableCallCommand)cmd).ConstantPrototype.Value != null && ((VariableCallCommand)cmd).ConstantPrototype.Value.PrototypeName == "True") {
						symbolKind = SymbolConstants.TRUE;
				} else if (cmd is VariableCallCommand && ((VariableCallCommand)cmd).ConstantPrototype.Value != null && ((VariableCallCommand)cmd).ConstantPrototype.Value.PrototypeName == "False") {
						symbolKind = SymbolConstants.FALSE;
				}
				else if (cmd is IFunctionalCommand) {
					IFunctionalCommand fc = (IFunctionalCommand)cmd;
					// A static method that has an inverse call at index -1 gets its own symbol
					// kind; a prototype type not listed here throws.
					switch (fc.PrototypeType) {
						case PrototypeType.StaticMethod:
							symbolKind = fc.GetInverseMethodCall(-1) != null ? SymbolConstants.STATICMETHODINV : SymbolConstants.STATICMETHOD;
							break;
						case PrototypeType.StringToken:
							symbolKind = SymbolConstants.XMLATTRIBUTENAME;
							break;
						case PrototypeType.ObjectMethod:
						case PrototypeType.ObjectProperty:
							symbolKind = SymbolConstants.OBJECTPROPERTY;
							break;
						case PrototypeType.StaticProperty:
							symbolKind = SymbolConstants.STATICPROPERTY;
							break;
						case PrototypeType.Transformation:
							symbolKind = SymbolConstants.FUNCTIONTRANSFORMATION;
							break;
						default:
							throw new ArgumentOutOfRangeException("IFunctionalCommand.PrototypeType");
					}
				} else if (cmd is BlockCommentCommand) {
					// Block and text comments each occupy one icon and produce no symbol.
					MoveToNextCommand();
					continue;
				} else if (cmd is TextCommentCommand) {
					MoveToNextCommand();
					continue;
				} else if (cmd is LineCommentCommand) {
					// A line comment swallows every command up to the next end-of-line icon, or up
					// to the end of input.
					while (currentCommand != null && !(currentCommand is EndOfLineCommand))
						MoveToNextCommand();
					// This final step consumes the end-of-line icon itself; at end of input it
					// does nothing.
					MoveToNextCommand();
					continue;
				} else if (cmd is IndentCommand) {
					// Indents and line ends only advance the location, after which the loop reads
					// the next command.
					MoveToNextCommand();
					continue;
				} else if (cmd is EndOfLineCommand) {
					MoveToNextCommand();
					continue;
				} else if (cmd is DateTimeCommand) {
					symbolKind = SymbolConstants.TKNDATETIME;
				} else if (cmd is ConvertToDateTimeCommand) {
					symbolKind = SymbolConstants.TKNCONVERTTODATETIME;
				} else if (cmd is Xml.AbstractClosingXmlTagCommand) {
					symbolKind = SymbolConstants.CLOSINGXMLTAG;

				} else if (cmd is Xml.AbstractEmptyXmlTagCommand) {
					// Most icons from here on choose between two symbol kinds by their IsExtended
					// flag.
					symbolKind = ((Xml.AbstractEmptyXmlTagCommand)cmd).IsExtended.Value ? SymbolConstants.EMPTYEXTENDEDXMLTAG : SymbolConstants.EMPTYNORMALXMLTAG;

				} else if (cmd is Xml.AbstractOpeningXmlTagCommand) {
					symbolKind = ((Xml.AbstractOpeningXmlTagCommand)cmd).IsExtended.Value ? SymbolConstants.OPENINGEXTENDEDXMLTAG : SymbolConstants.OPENINGNORMALXMLTAG;

				} else if (cmd is Xml.CloseOpeningXmlTagCommand) {
					symbolKind = ((Xml.CloseOpeningXmlTagCommand)cmd).IsClosing.Value ? SymbolConstants.CLOSINGOPENINGXMLTAG : SymbolConstants.NORMALOPENINGXMLTAG;

				} else if (cmd is DrawTextFormatCommand) {
					symbolKind = SymbolConstants.TKNDRAWTEXTFORMAT;

				} else if (cmd is MacroCommand) {
					// Macro icons are matched by concrete type in this order, so the first
					// matching type wins; a macro type not listed becomes ERROR.
					if (cmd is BaltieDirectionCommand)
						symbolKind = SymbolConstants.BALTIEDIRECTION;
					else if (cmd is LittleBaltieCommand)
						symbolKind = SymbolConstants.LITTLEBALTIE;
					else if (cmd is SetCharacterCommand)
						symbolKind = ((SetCharacterCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESETCHARACTEREXT : SymbolConstants.BALTIESETCHARACTER;
					else if (cmd is BaltieSpriteCommand)
						symbolKind = SymbolConstants.BALTIESPRITE;
					else if (cmd is BaltieConjureCommand)
						symbolKind = ((BaltieConjureCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIECONJUREEXT : SymbolConstants.BALTIECONJURE;
					else if (cmd is BaltieRecognizeCommandCommand)
						symbolKind = SymbolConstants.TKNRECOGNIZECMD;
					else if (cmd is BaltieDownCommand)
						symbolKind = ((BaltieDownCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEDOWNEXT : SymbolConstants.BALTIEDOWN;
					else if (cmd is PointCommand)
						symbolKind = SymbolConstants.TKNPOINTEXT;
					else if (cmd is Vector3Command)
						symbolKind = SymbolConstants.TKNVECTORTHREEEXT;
					else if (cmd is RectangleCommand)
						symbolKind = SymbolConstants.TKNRECTANGLEEXT;
					else if (cmd is BoxCommand)
						symbolKind = SymbolConstants.TKNBOXEXT;
					else if (cmd is IsVectorInBoxCommand)
						symbolKind = SymbolConstants.TKNISVECTORINBOX;
					else if (cmd is IsPointInRectangleCommand)
						symbolKind = SymbolConstants.TKNISPOINTINRECTANGLE;
					else if (cmd is TransparencyCommand)
						symbolKind = SymbolConstants.TKNTRANSPARENCY;
					else if (cmd is Baltie2DAreaClearBackgroundCommand)
						symbolKind = SymbolConstants.TKNBALTIETWODAREACLEARBACKGROUNDEXT;
					else if (cmd is BaltieGoCommand)
						symbolKind = ((BaltieGoCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEGOEXT : SymbolConstants.BALTIEGO;
					else if (cmd is BaltieTurnLeftCommand)
						symbolKind = ((BaltieTurnLeftCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIETURNLEFTEXT : SymbolConstants.BALTIETURNLEFT;
					else if (cmd is BaltieTurnRightCommand)
						symbolKind = ((BaltieTurnRightCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIETURNRIGHTEXT : SymbolConstants.BALTIETURNRIGHT;
					else if (cmd is BaltieWithCloudletCommand)
						symbolKind = ((BaltieWithCloudletCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEWITHCLOUDLETEXT : SymbolConstants.BALTIEWITHCLOUDLET;
					else if (cmd is BaltieModelInFrontOfCommand)
						symbolKind = ((BaltieModelInFrontOfCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIETHEREIS : SymbolConstants.BALTIETHEREISNOT;
					else if (cmd is BaltieFrontPositionCommand)
						symbolKind = SymbolConstants.TKNFRONTPOSITION;
					else if (cmd is BaltieGetModelInFrontOfCommand)
						symbolKind = ((BaltieGetModelInFrontOfCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEGETMODELINFRONTOFEXT : SymbolConstants.BALTIEGETMODELINFRONTOF;
					else if (cmd is BaltieNearestTileDistanceCommand)
						symbolKind = ((BaltieNearestTileDistanceCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIENEARESTTILEDISTANCEEXT : SymbolConstants.BALTIENEARESTTILEDISTANCE;
					else if (cmd is BaltieWithoutCloudletCommand)
						symbolKind = ((BaltieWithoutCloudletCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEWITHOUTCLOUDLETEXT : SymbolConstants.BALTIEWITHOUTCLOUDLET;
					else if (cmd is BaltieSayCommand)
						symbolKind = ((BaltieSayCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESAYEXT : SymbolConstants.BALTIESAY;
					else if (cmd is RENSANIAWrite3DCommand)
						symbolKind = ((RENSANIAWrite3DCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEWRITEUPEXTSTRONCLOUDLET : SymbolConstants.BALTIEWRITEUPEXT;
					else if (cmd is BaltieUpCommand)
						symbolKind = ((BaltieUpCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEUPEXT : SymbolConstants.BALTIEUP;
					else if (cmd is WaitCommand)
						symbolKind = ((WaitCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEWAITEXT : SymbolConstants.BALTIEWAIT;
					else if (cmd is NumberCommand)
						symbolKind = SymbolConstants.TKNNUMBER;

					else if (cmd is BaltieRecedeCommand)
						symbolKind = ((BaltieRecedeCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIERECEDEEXT : SymbolConstants.BALTIERECEDE;
					else if (cmd is BaltieSpeedCommand)
						symbolKind = ((BaltieSpeedCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESPEEDEXT : SymbolConstants.BALTIESPEED;
					else if (cmd is BaltieSendTextCommand)
						symbolKind = ((BaltieSendTextCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESENDTEXTEXT : SymbolConstants.BALTIESENDTEXT;
					else if (cmd is BaltieWaitForTextCommand)
						symbolKind = ((BaltieWaitForTextCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEWAITFORTEXTEXT : SymbolConstants.BALTIEWAITFORTEXT;
					else if (cmd is LoadImageCommand)
						symbolKind = ((LoadImageCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIELOADIMAGEEXT : SymbolConstants.BALTIELOADIMAGE;
					else if (cmd is RENSANIASaveImageCommand)
						symbolKind = ((RENSANIASaveImageCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESAVEIMAGEEXT : SymbolConstants.BALTIESAVEIMAGE;
					else if (cmd is RENSANIADrawImageCommand)
						symbolKind = ((RENSANIADrawImageCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEDRAWIMAGEEXT : SymbolConstants.BALTIEDRAWIMAGE;
					else if (cmd is ReadAllLinesCommand)
						symbolKind = ((ReadAllLinesCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEREADLINESEXT : SymbolConstants.BALTIEREADLINES;
					else if (cmd is PlaySoundCommand)
						symbolKind = ((PlaySoundCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEPLAYSOUNDEXT : SymbolConstants.BALTIEPLAYSOUND;
					else if (cmd is LoadSceneCommand)
						symbolKind = ((LoadSceneCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIELOADSCENEEXT : SymbolConstants.BALTIELOADSCENE;
					else if (cmd is LoadBankCommand)
						symbolKind = ((LoadBankCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIELOADBANKEXT : SymbolConstants.BALTIELOADBANK;
					else if (cmd is SaveSceneCommand)
						symbolKind = ((SaveSceneCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESAVESCENEEXT : SymbolConstants.BALTIESAVESCENE;
					else if (cmd is SaveBankCommand)
						symbolKind = ((SaveBankCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESAVEBANKEXT : SymbolConstants.BALTIESAVEBANK;
					else if (cmd is BaltieHideCommand)
						symbolKind = ((BaltieHideCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIEHIDEEXT : SymbolConstants.BALTIEHIDE;
					else if (cmd is BaltieSetColorsCommand)
						symbolKind = ((BaltieSetColorsCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESETCOLORSEXT : SymbolConstants.BALTIESETCOLORS;
					else if (cmd is BaltieShowCommand)
						symbolKind = ((BaltieShowCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESHOWEXT : SymbolConstants.BALTIESHOW;
					else if (cmd is SetCameraPositionCommand)
						symbolKind = ((SetCameraPositionCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIECAMERAMOVEMENTEXT : SymbolConstants.BALTIECAMERAMOVEMENT;
					else if (cmd is BaltieUnconjureCubeCommand)
						symbolKind = SymbolConstants.TKNUNCONJURECUBE;
					else if (cmd is BaltieUnconjureLastModelCommand)
						symbolKind = SymbolConstants.TKNUNCONJURE;
					else if (cmd is ClearSpaceCommand)
						symbolKind = SymbolConstants.TKNCLEARSPACE;
					else if (cmd is SkyBoxCommand)
						symbolKind = ((SkyBoxCommand)cmd).IsExtended.Value ? SymbolConstants.BALTIESKYEXT : SymbolConstants.BALTIESKY;
					else if (cmd is ApplicationExitCommand)
						symbolKind = SymbolConstants.TKNAPPEXIT;
					else if (cmd is BreakKeywordCommand)
						symbolKind = SymbolConstants.TKNBREAK;
					else if (cmd is MouseButtonsCommand)
						symbolKind = SymbolConstants.TKNMOUSEBUTTONS;
					else if (cmd is ContinueKeywordCommand)
						symbolKind = SymbolConstants.TKNCONTINUE;
					else if (cmd is ReturnKeywordCommand)
						symbolKind = SymbolConstants.TKNRETURN;
					else if (cmd is MousePositionCommand)
						symbolKind = SymbolConstants.TKNMOUSEPOSITION;
					else if (cmd is TimerCommand)
						symbolKind = SymbolConstants.TKNTIMER;
					else if (cmd is PressTimerCommand)
						symbolKind = SymbolConstants.TKNPRESSTIMER;
					else if (cmd is StopAndResetTimerCommand)
						symbolKind = SymbolConstants.TKNSTOPANDRESETTIMER;
					else if (cmd is StopResetAndStartTimerCommand)
						symbolKind = SymbolConstants.TKNSTOPRESETANDSTARTTIMER;
					else if (cmd is IsKeyPressedCommand)
						symbolKind = SymbolConstants.TKNISKEYPRESSED;
					else if (cmd is ThrowKeywordCommand) {
						// When a literal follows, the throw and the literal form one
						// TKNTHROWLITERAL symbol: the cursor moves onto the literal here, and the
						// shared step after the branch moves past it.
						if (PeekNextCommand() is LiteralCommand) {
							token = new IconCommand[] { cmd, PeekNextCommand() };
							MoveToNextCommand();
							cmd = currentCommand;
							symbolKind = SymbolConstants.TKNTHROWLITERAL;
						} else
							symbolKind = SymbolConstants.TKNTHROW;
					}

					else if (cmd is SwitchKeywordCommand)
						symbolKind = SymbolConstants.SWITCH;
					else if (cmd is SwitchCaseKeywordCommand)
						symbolKind = SymbolConstants.CASE;
					else if (cmd is SwitchDefaultKeywordCommand)
						symbolKind = SymbolConstants.DEFAULT;
					else if (cmd is RandomNumberCommand)
						symbolKind = SymbolConstants.RANDOM;
					else if (cmd is InverseFunctionCommand)
						symbolKind = SymbolConstants.INV;
					else if (cmd is TernaryCondCommand)
						symbolKind = SymbolConstants.TERNARYCOND;
					else if (cmd is TernarySepCommand)
						symbolKind = SymbolConstants.TERNARYSEP;
					else if (cmd is BaltieDeclarationCommand)
						symbolKind = SymbolConstants.BALTIEDECL;

					else
						symbolKind = SymbolConstants.ERROR;
				} else {

					#region Other rects
					// Dot, Infinity and Mantissa as the first icon form their own symbols; a
					// leading Mantissa is ERROR.
					if (cmd is NumeralCommand) {
						if (((NumeralCommand)cmd).Number.Value == Number.Dot)
							symbolKind = SymbolConstants.DOT;
						else if (((NumeralCommand)cmd).Number.Value == Number.Infinity)
							symbolKind = SymbolConstants.INFINITY;
						else if (((NumeralCommand)cmd).Number.Value == Number.Mantissa)
							symbolKind = SymbolConstants.ERROR; // "Number not allowed there";
						else {
							// Reads a decimal literal: integer digits, then an optional dot and
							// fraction, then an optional Mantissa with sign and exponent digits.
							// It builds the literal text and a GenerationText chain over the
							// consumed icons. Example: icons 1, 2, Dot, 5 give the text 12.5f;
							// icons 1, Mantissa, plus, 3 give 1e+3.
							StringBuilder text = new StringBuilder();
							// Set once a fraction has been read, which makes the literal text end
							// with f.
							bool endsWith0 = false;
							// gt is the newest node of the chain and gtBottom the node of the
							// first digit, which finally receives the whole literal text.
							SourceCode.GenerationText gt = null, gtBottom = null;
							ParseDecimal(ref gt, ref gtBottom, text);
							NumeralCommand p = currentCommand as NumeralCommand;
							// The dot is taken only when a numeral other than a dot follows it;
							// otherwise the number ends before the dot, and the dot is read next
							// as a DOT symbol.
							if (p != null && p.Number.Value == Number.Dot) {
								NumeralCommand dotCommand = p;
								p = PeekNextCommand() as NumeralCommand;
								// A following Infinity or Mantissa also passes this test: the dot
								// is consumed, ParseDecimal stops at once, and the text ends in a
								// dot.
								if (p != null && p.Number.Value != Number.Dot) {
									MoveToNextCommand();
									text.Append(".");
									endsWith0 = true;
									// The dot icon is linked into the chain, so the chain covers
									// the digits on both sides of it.
									gt = new SourceCode.GenerationText(dotCommand, gt);
									ParseDecimal(ref gt, ref gtBottom, text);
									p = currentCommand as NumeralCommand;
								}
							}
							// An exponent starts only if the Mantissa is followed by an operator
							// icon or by a numeral other than Mantissa or Dot; otherwise the
							// number ends and the Mantissa is read next on its own, where it
							// becomes ERROR.
							if (p != null && p.Number.Value == Number.Mantissa) {
								NumeralCommand mantissaCommand = p;
								p = PeekNextCommand() as NumeralCommand;
								if ((PeekNextCommand() is OperatorSymbolCommand || p != null && p.Number.Value != Number.Mantissa && p.Number.Value != Number.Dot)) {
									MoveToNextCommand();
									p = currentCommand as NumeralCommand;
									text.Append("e");
									bool exponentValid = true;
									// Only plus or minus is accepted as a sign, and it must be
									// followed by a numeral other than Mantissa or Dot.
									if (currentCommand is OperatorSymbolCommand) {
										switch (((OperatorSymbolCommand)currentCommand).OperatorSymbol.Value) {
											case SourceCode.OperatorSymbol.Plus:
												text.Append("+");
												break;
											case SourceCode.OperatorSymbol.Minus:
												text.Append("-");
												break;
											default:
												exponentValid = false;
												break;
										}
										if (exponentValid) {
											p = PeekNextCommand() as NumeralCommand;
											if (p == null || p.Number.Value == Number.Mantissa || p.Number.Value == Number.Dot)
												exponentValid = false;
											else
												MoveToNextCommand();
										}
									}
									if (exponentValid) {
										// Only the Mantissa icon joins the chain; a sign icon is
										// consumed without a node of its own.
										gt = new SourceCode.GenerationText(mantissaCommand, gt);
										ParseDecimal(ref gt, ref gtBottom, text);
										p = currentCommand as NumeralCommand;
									} else {
										// Clearing gtBottom turns the whole literal into ERROR
										// below, although the Mantissa and sign icons are already
										// consumed.
										gtBottom = null;
									}
								}
							}
							moveNext = false;
							if (gtBottom == null || gt == null) {
								symbolKind = SymbolConstants.ERROR;
							} else {
								if (endsWith0)
									text.Append("f");
								// The complete text is stored on the first digit's node, and the
								// symbol's Data becomes the newest node gt instead of the command.
								gtBottom.Add(text.ToString());
								symbolKind = SymbolConstants.NUMBER;
								token = gt;
							}
						}
					} else if (cmd is LiteralCommand) {
						symbolKind = SymbolConstants.LITERAL;
					} else if (cmd is OperatorSymbolCommand) {
						// Each operator icon maps to one symbol kind; an operator value not listed
						// throws.
						switch (((OperatorSymbolCommand)cmd).OperatorSymbol.Value) {
							case SourceCode.OperatorSymbol.BitwiseAnd:
								symbolKind = SymbolConstants.AMP;
								break;
							case SourceCode.OperatorSymbol.BitwiseOr:
								symbolKind = SymbolConstants.PIPE;
								break;
							case SourceCode.OperatorSymbol.Division:
								symbolKind = SymbolConstants.DIV;
								break;
							case SourceCode.OperatorSymbol.Equality:
								symbolKind = SymbolConstants.EQEQ;
								break;
							case SourceCode.OperatorSymbol.Exclusive:
								symbolKind = SymbolConstants.CARET;
								break;
							case SourceCode.OperatorSymbol.GreaterThan:
								symbolKind = SymbolConstants.GT;
								break;
							case SourceCode.OperatorSymbol.GreaterThanEqual:
								symbolKind = SymbolConstants.GTEQ;
								break;
							case SourceCode.OperatorSymbol.Inequality:
								symbolKind = SymbolConstants.EXCLAMEQ;
								break;
							case SourceCode.OperatorSymbol.LeftShift:
								symbolKind = SymbolConstants.LTLT;
								break;
							case SourceCode.OperatorSymbol.LessThan:
								symbolKind = SymbolConstants.LT;
								break;
							case SourceCode.OperatorSymbol.LessThanEqual:
								symbolKind = SymbolConstants.LTEQ;
								break;
							case SourceCode.OperatorSymbol.Modulo:
								symbolKind = SymbolConstants.PERCENT;
								break;
							case SourceCode.OperatorSymbol.Multiplication:
								symbolKind = SymbolConstants.TIMES;
								break;
							case SourceCode.OperatorSymbol.RightShift:
								symbolKind = SymbolConstants.GTGT;
								break;
							case SourceCode.OperatorSymbol.Decrement:
								symbolKind = SymbolConstants.MINUSMINUS;
								break;
							case SourceCode.OperatorSymbol.Increment:
								symbolKind = SymbolConstants.PLUSPLUS;
								break;
							case SourceCode.OperatorSymbol.LogicalNot:
								symbolKind = SymbolConstants.EXCLAM;
								break;
							case SourceCode.OperatorSymbol.BitwiseNot:
								symbolKind = SymbolConstants.TILDE;
								break;
							case SourceCode.OperatorSymbol.Minus:
								symbolKind = SymbolConstants.MINUS;
								break;
							case SourceCode.OperatorSymbol.Plus:
								symbolKind = SymbolConstants.PLUS;
								break;
							case SourceCode.OperatorSymbol.True:
								symbolKind = SymbolConstants.TRUE;
								break;
							case SourceCode.OperatorSymbol.False:
								symbolKind = SymbolConstants.FALSE;
								break;
							default:
								throw new InvalidOperationException();
						}
						// An operator that has a compound form absorbs a following equals icon, so
						// plus then equals becomes PLUSEQ with Data holding both icons; comparison
						// and unary operators leave the equals icon to be read next as EQ.
						if (PeekNextCommand() is EqualsCommand) {
							SymbolConstants withEquals;
							switch (symbolKind) {
								case SymbolConstants.MINUS: withEquals = SymbolConstants.MINUSEQ; break;
								case SymbolConstants.TIMES: withEquals = SymbolConstants.TIMESEQ; break;
								case SymbolConstants.DIV: withEquals = SymbolConstants.DIVEQ; break;
								case SymbolConstants.PLUS: withEquals = SymbolConstants.PLUSEQ; break;
								case SymbolConstants.PERCENT: withEquals = SymbolConstants.PERCENTEQ; break;
								case SymbolConstants.AMP: withEquals = SymbolConstants.AMPEQ; break;
								case SymbolConstants.PIPE: withEquals = SymbolConstants.PIPEEQ; break;
								case SymbolConstants.CARET: withEquals = SymbolConstants.CARETEQ; break;
								case SymbolConstants.LTLT: withEquals = SymbolConstants.LTLTEQ; break;
								case SymbolConstants.GTGT: withEquals = SymbolConstants.GTGTEQ; break;
								default: withEquals = symbolKind; break;
							}
							if (withEquals != symbolKind) {
								symbolKind = withEquals;
								// The cursor moves onto the equals icon here, and the shared step
								// after the branch moves past it, so both icons fall inside the
								// symbol's region.
								MoveToNextCommand();
								token = new IconCommand[] { cmd, currentCommand };
							}
						}
					} else if (cmd is LogicalOperatorCommand) {
						switch (((LogicalOperatorCommand)cmd).LogicalOperator.Value) {
							case LogicalOperator.LogicalAnd:
								symbolKind = SymbolConstants.AMPAMP;
								break;
							case LogicalOperator.LogicalOr:
								symbolKind = SymbolConstants.PIPEPIPE;
								break;
							default:
								throw new InvalidOperationException();
						}
					} else if (cmd is FakeUnionCommand) {
						symbolKind = SymbolConstants.ERROR;
					} else if (cmd is BraceCommand) {
						// All three bracket icons are cast to ParenthesisCommand, and an
						// IconDirection of Left means the opening bracket.
						symbolKind = ((ParenthesisCommand)cmd).IconDirection.Value == IconDirection.Left ? SymbolConstants.LBRACE : SymbolConstants.RBRACE;
					} else if (cmd is SquareBracketCommand) {
						symbolKind = ((ParenthesisCommand)cmd).IconDirection.Value == IconDirection.Left ? SymbolConstants.LSQBRACKET : SymbolConstants.RSQBRACKET;
					} else if (cmd is RoundBracketCommand) {
						symbolKind = ((ParenthesisCommand)cmd).IconDirection.Value == IconDirection.Left ? SymbolConstants.LPAREN : SymbolConstants.RPAREN;
					} else if (cmd is TypeCastKeywordCommand) {
						symbolKind = SymbolConstants.TYPECAST;
					} else if (cmd is ObjectCreateCommand) {
						symbolKind = SymbolConstants.OBJECTCREATE;
					} else if (cmd is SafeTypeCastKeywordCommand) {
						symbolKind = SymbolConstants.SAFETYPECAST;
					} else if (cmd is TypeIsSubclassOfKeywordCommand) {
						symbolKind = SymbolConstants.TYPEISSUBCLASSOF;
					} else if (cmd is InlineCodeCommand) {
						// The icon's text is parsed as C# by the shared inline parser, whose
						// reduce hooks fill the results read below; a failed parse yields ERROR
						// with the command as Data.
						InlineCodeCommand icc = (InlineCodeCommand)cmd;
						csharpParser.Reset(icc);
						bool p = CSharpParser.CSharpParser.Launcher.Default.ParseBaltieDirectCode(csharpParser,
							new MELMEREN.CSharpParser.CSharpTokenizer(
								new MELMEREN.Parser.ScannerReader(
									new StringReader(icc.Text.Value))));
						if (p) {
							InlineCodeParseResults icpr = csharpParser.GetInlineCodeParseResults();
							token = icpr;
							// Expression kinds differ only by whether member access syntax is
							// valid, while a single statement without it becomes INLINEERROR.
							switch (icpr.Classification) {
								case InlineCodeParseClassification.ExpressionGeneral:
								case InlineCodeParseClassification.ExpressionAssignment:
								case InlineCodeParseClassification.ExpressionInvocation:
								case InlineCodeParseClassification.ExpressionIncrementDecrement:
								case InlineCodeParseClassification.ExpressionNewObject:
									symbolKind = icpr.MemberAccessSyntaxValid ? SymbolConstants.INLINEEXPRESSIONMEMBERACCESSVALID : SymbolConstants.INLINEEXPRESSIONMEMBERACCESSINVALID;
									break;
								case InlineCodeParseClassification.Empty:
									symbolKind = SymbolConstants.INLINEEMPTY;
									break;
								case InlineCodeParseClassification.SingleStatement:
									symbolKind = icpr.MemberAccessSyntaxValid ? SymbolConstants.INLINESINGLESTATEMENTMEMBERACCESSVALID : SymbolConstants.INLINEERROR;
									break;
								case InlineCodeParseClassification.MultipleStatements:
									symbolKind = SymbolConstants.INLINESTATEMENTS;
									break;
								case InlineCodeParseClassification.Comment:
									symbolKind = SymbolConstants.INLINECOMMENT;
									break;
								case InlineCodeParseClassification.PartialWhile:
									symbolKind = SymbolConstants.INLINEPARTIALWHILE;
									break;
								// Partial do and else reuse the DO and ELSE keyword symbols with
								// the icon as Data, so the grammar reads them like the keyword
								// icons.
								case InlineCodeParseClassification.PartialDo:
									symbolKind = SymbolConstants.DO;
									token = icc;
									break;
								case InlineCodeParseClassification.PartialIf:
									symbolKind = SymbolConstants.INLINEPARTIALIF;
									break;
								case InlineCodeParseClassification.PartialElse:
									symbolKind = SymbolConstants.ELSE;
									token = icc;
									break;
								case InlineCodeParseClassification.PartialFor:
									symbolKind = SymbolConstants.INLINEPARTIALFOR;
									break;
								case InlineCodeParseClassification.PartialForeach:
									symbolKind = SymbolConstants.INLINEPARTIALFOREACH;
									break;
								case InlineCodeParseClassification.PartialLock:
									symbolKind = SymbolConstants.INLINEPARTIALLOCK;
									break;
								case InlineCodeParseClassification.PartialUsing:
									symbolKind = SymbolConstants.INLINEPARTIALUSING;
									break;
								case InlineCodeParseClassification.PartialNewObject:
									symbolKind = SymbolConstants.INLINEPARTIALNEWOBJECT;
									break;
								default:
									symbolKind = SymbolConstants.INLINEERROR;
									break;
							}
						} else {
							symbolKind = SymbolConstants.ERROR;
						}
					} else if (cmd is IfKeywordCommand) {
						symbolKind = SymbolConstants.IF;
					} else if (cmd is ElseKeywordCommand) {
						symbolKind = SymbolConstants.ELSE;
					} else if (cmd is UsingKeywordCommand) {
						symbolKind = SymbolConstants.USING;
					} else if (cmd is VariableCallCommand) {
						symbolKind = SymbolConstants.VARIABLE;
					} else if (cmd is VariableHeaderCommand) {
						symbolKind = SymbolConstants.VARIABLEDECL;
					} else if (cmd is DoKeywordCommand) {
						symbolKind = SymbolConstants.DO;
					} else if (cmd is WhileKeywordCommand) {
						symbolKind = SymbolConstants.WHILE;
					} else if (cmd is CountedCycleFinalValueCommand) {
						// A run of consecutive icons of the same counted-cycle type becomes one
						// symbol whose Data holds all of them in order; the loop leaves
						// currentCommand on the last one, and the shared step moves past it.
						symbolKind = SymbolConstants.COUNTEDCYCLECOUNTER;
						List<IconCommand> cmds = new List<IconCommand>();
						cmds.Add(cmd);
						while (cmd.FollowingCommand is CountedCycleFinalValueCommand) {
							MoveToNextCommand();
							// cmd still refers to the previous icon, so its FollowingCommand is
							// the icon just moved onto.
							cmds.Add(cmd.FollowingCommand);
							cmd = currentCommand;
						}
						token = cmds.ToArray();
						cmds.Clear();
					} else if (cmd is CountedCycleCounterCommand) {
						symbolKind = SymbolConstants.COUNTEDCYCLECOUNTER;
						List<IconCommand> cmds = new List<IconCommand>();
						cmds.Add(cmd);
						while (cmd.FollowingCommand is CountedCycleCounterCommand) {
							MoveToNextCommand();
							cmds.Add(cmd.FollowingCommand);
							cmd = currentCommand;
						}
						token = cmds.ToArray();
						cmds.Clear();
					} else if (cmd is CountedCycleCommand) {
						symbolKind = SymbolConstants.COUNTEDCYCLE;
					} else if (cmd is ForKeywordCommand) {
						symbolKind = SymbolConstants.FOR;
					} else if (cmd is ForeachKeywordCommand) {
						symbolKind = SymbolConstants.FOREACH;
					} else if (cmd is TryKeywordCommand) {
						symbolKind = SymbolConstants.TRY;
					} else if (cmd is CatchKeywordCommand) {
						symbolKind = SymbolConstants.CATCH;
					} else if (cmd is FinallyKeywordCommand) {
						symbolKind = SymbolConstants.FINALLY;
					} else if (cmd is CheckedKeywordCommand) {
						symbolKind = SymbolConstants.CHECKED;
					} else if (cmd is UncheckedKeywordCommand) {
						symbolKind = SymbolConstants.UNCHECKED;
					} else if (cmd is LockKeywordCommand) {
						symbolKind = SymbolConstants.LOCK;

					} else if (cmd is SourceCodeMethodCallCommand) {
						symbolKind = SymbolConstants.METHODCALL;
					} else if (cmd is CommaCommand) {
						symbolKind = SymbolConstants.COMMA;
					} else if (cmd is SemiCommaCommand) {
						symbolKind = SymbolConstants.SEMI;
					} else if (cmd is EqualsCommand) {
						symbolKind = SymbolConstants.EQ;
					} else if (cmd is ThisReferenceCommand) {
						symbolKind = SymbolConstants.THISREFERENCE;
					} else if (cmd is OutKeywordCommand) {
						symbolKind = SymbolConstants.OUT;
					} else if (cmd is InOutKeywordCommand) {
						symbolKind = SymbolConstants.REF;
					} else if (cmd is ThreadInitializationCommand) {
						symbolKind = SymbolConstants.THREAD;
					} else if (cmd is PenCommand) {
						symbolKind = ((PenCommand)cmd).IsExtended.Value ? SymbolConstants.TKNPENEXT : SymbolConstants.TKNPEN;
					} else if (cmd is SolidBrushCommand) {
						symbolKind = ((SolidBrushCommand)cmd).IsExtended.Value ? SymbolConstants.TKNSOLIDBRUSHEXT : SymbolConstants.TKNSOLIDBRUSH;
					} else if (cmd is ColorCommand) {
						symbolKind = ((ColorCommand)cmd).IsExtended.Value ? SymbolConstants.TKNCOLOR2CMDEXT : SymbolConstants.TKNCOLOR2CMD;
					} else if (cmd is FontCommand) {
						symbolKind = ((FontCommand)cmd).IsExtended.Value ? SymbolConstants.TKNFONT5CMDEXT : SymbolConstants.TKNFONT5CMD;
					} else
						symbolKind = SymbolConstants.ERROR;
				}
				#endregion
				// Consumes the classified command, or the last icon of a group, unless the number
				// branch has already advanced.
				if (moveNext)
					MoveToNextCommand();

				// The region runs from the location saved before classification to the location
				// after consuming, and the positions likewise.
				ParseSymbol pr = new ParseSymbol(IconCodeParserBase.GetSymbol(symbolKind), new ParseRegion(begin, currentLocation), beginPosition, currentPosition);
				pr.Data = token;
				// An OBJECTPROPERTY is split in two: a zero-width OBJECTPROPERTYHEAD at the
				// property's start is returned now, and the full symbol waits in prePrepared for
				// the next call; both carry the same Data.
				if (symbolKind == SymbolConstants.OBJECTPROPERTY) { // create prepare for OBJECTPROPERTYHEAD
					prePrepared = pr;
					pr = new ParseSymbol(IconCodeParserBase.GetSymbol(SymbolConstants.OBJECTPROPERTYHEAD), new ParseRegion(prePrepared.Region.Start, prePrepared.Region.Start), prePrepared.RegionStart, prePrepared.RegionStart);
					pr.Data = token;
				}
				return pr;
			}

			// No command is current here, so this step changes nothing, and repeated calls keep
			// returning end of text at the same location.
			MoveToNextCommand();

			return new ParseSymbol(grammar.GetSymbol(SpecialSymbol.EndOfText), new ParseRegion(currentLocation), currentPosition, currentPosition);
		}

		/// <summary>
		/// Looks one command ahead without moving; returns null when no command is current or the
		/// position has reached maxLength.
		/// </summary>
		IconCommand PeekNextCommand() {
			if (currentCommand == null || currentPosition >= this.maxLength)
				return null;
			return currentCommand.FollowingCommand;
		}

		/// <summary>
		/// Advances the cursor one command, counting the position and the character. Stepping off
		/// an end-of-line icon moves to the next line at character 0, so location (0, 3) on a line
		/// end becomes (1, 0). Reaching maxLength sets currentCommand to null.
		/// </summary>
		void MoveToNextCommand() {
			if (currentCommand != null) {
				currentPosition++;
				currentLocation.Character++;
				if (currentCommand is EndOfLineCommand) {
					currentLocation.Character = 0;
					currentLocation.Line++;
				}
				currentCommand = currentPosition < maxLength ? currentCommand.FollowingCommand : null;
			}
		}

		#region Parsing methods
		/// <summary>
		/// Appends one character per digit icon and consumes it. Stops without consuming at a Dot,
		/// Infinity, Mantissa or non-numeral icon; other Number values throw.
		/// </summary>
		void ParseDecimal(ref SourceCode.GenerationText gt, ref SourceCode.GenerationText bottomGt, StringBuilder sb) {
			NumeralCommand nc;
			while ((nc = currentCommand as NumeralCommand) != null) {
				switch (nc.Number.Value) {
					case Number.Zero:
						sb.Append('0');
						break;
					case Number.One:
						sb.Append('1');
						break;
					case Number.Two:
						sb.Append('2');
						break;
					case Number.Three:
						sb.Append('3');
						break;
					case Number.Four:
						sb.Append('4');
						break;
					case Number.Five:
						sb.Append('5');
						break;
					case Number.Six:
						sb.Append('6');
						break;
					case Number.Seven:
						sb.Append('7');
						break;
					case Number.Eight:
						sb.Append('8');
						break;
					case Number.Nine:
						sb.Append('9');
						break;
					case Number.Dot:
					case Number.Infinity:
					case Number.Mantissa:
						return;

					default:
						throw new InvalidOperationException();
				}
				// The first digit of a literal, found while gt is null, becomes bottomGt; each
				// later digit wraps the chain and becomes the new gt.
				gt = gt == null ? (bottomGt = new SourceCode.GenerationText(nc)) : new SourceCode.GenerationText(nc, gt);
				MoveToNextCommand();
			}
		}
		#endregion

		// Internal class
		class InlineCSharpParser : MELMEREN.CSharpParser.CSharpParser {
			/// <summary>
			/// Icon whose text is being parsed, handed back in the results. Each use runs Reset,
			/// then a parse that fires the hooks below, then GetInlineCodeParseResults.
			/// </summary>
			InlineCodeCommand command;
			/// <summary>
			/// Classification set by the last top-level reduce hook that ran; Reset starts it at
			/// Empty.
			/// </summary>
			InlineCodeParseClassification inlineCodeClassification;
			/// <summary>
			/// Taken from the member-access flag of the top-level expression or single statement.
			/// </summary>
			bool memberAccessSyntaxValid;
			/// <summary>
			/// Set by OnErrorOccurred and cleared each time a top-level statement is recorded, so
			/// each valids entry tells whether an error came since the previous entry.
			/// </summary>
			bool errorOccurred;

			/// <summary>
			/// The low four bits hold one kind from 1 to 4 rather than combinable flags, and 16 is
			/// a separate flag for valid member access syntax; Assignment | Invocation equals 3,
			/// the same value as IncrementDecrement.
			/// </summary>
			[Flags]
			enum ExpressionClassification {
				ClassificationMask = 0xf,
				None = 0,
				Assignment = 1,
				Invocation = 2,
				IncrementDecrement = 3,
				NewObject = 4,
				MemberAccessSyntaxValid = 16
			}

			/// <summary>
			/// Data that is null or not an ExpressionClassification, such as a type name string,
			/// reads as None.
			/// </summary>
			static ExpressionClassification ToExpressionClassification(object data) {
				return data as ExpressionClassification? ?? ExpressionClassification.None;
			}

			/// <summary>
			/// errors collects every parser error, while originLocations, originPositions and
			/// valids get one entry per recorded top-level statement, kept at matching indexes.
			/// </summary>
			List<ParserError> errors = new List<ParserError>();
			List<ParseLocation> originLocations = new List<ParseLocation>();
			List<int> originPositions = new List<int>();
			List<bool> valids = new List<bool>();
			/// <summary>
			/// Turns false once a block is entered, after which the top-level hooks return without
			/// recording anything.
			/// </summary>
			bool topLevelStatements = true;
			/// <summary>
			/// Holds the accept result passed to OnFinished.
			/// </summary>
			bool overallValid = true;
			/// <summary>
			/// Type name taken from a partial new-object statement, or empty otherwise.
			/// </summary>
			string objectCreationType = string.Empty;

			public InlineCSharpParser() {
				this.CatchComments = true;
			}

			/// <summary>
			/// The base parser reads and writes its context through this property; here it is the
			/// top-level flag as a boxed bool, and the setter expects a bool.
			/// </summary>
			protected override object CurrentContext {
				get {
					return topLevelStatements;
				}
				set {
					topLevelStatements = (bool)value;
				}
			}

			/// <summary>
			/// Prepares for a new icon by clearing the classification and the lists and by
			/// restoring the top-level and overall-valid flags.
			/// </summary>
			public void Reset(InlineCodeCommand command) {
				this.command = command;
				inlineCodeClassification = InlineCodeParseClassification.Empty;
				errors.Clear();
				originLocations.Clear();
				originPositions.Clear();
				valids.Clear();
				topLevelStatements = true;
				overallValid = true;
				objectCreationType = string.Empty;
			}

			/// <summary>
			/// Copies the lists into arrays, so the results stay fixed when the parser is reset for
			/// the next icon.
			/// </summary>
			public InlineCodeParseResults GetInlineCodeParseResults() {
				return new InlineCodeParseResults(
					command, inlineCodeClassification, memberAccessSyntaxValid, errors.ToArray(),
					originLocations.ToArray(), originPositions.ToArray(), valids.ToArray(), overallValid,
					objectCreationType);
			}

			/// <summary>
			/// Runs the base reduction first, then either records a top-level statement or stores
			/// in lhsSymbol.Data an ExpressionClassification that later reductions combine. The
			/// top-level cases return early once a block has been entered, so statements nested
			/// inside braces are never recorded.
			/// </summary>
			protected override void ReduceAction(MELMEREN.Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol) {
				base.ReduceAction(run, rule, lhsSymbol);

				switch ((MELMEREN.CSharpParser.RuleConstants)rule.RuleIndex) {

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_EXPLICIT_EOF2:
						if (!topLevelStatements)
							return;
						// Slot 0 holds the expression, whose Data was built by the data cases
						// below. Example: Data 18, that is Invocation 2 plus flag 16, gives
						// ExpressionInvocation with memberAccessSyntaxValid true.
						ParseSymbol ps = run.Stack[rule, 0];
						ExpressionClassification r = ToExpressionClassification(ps.Data);
						memberAccessSyntaxValid = (r & ExpressionClassification.MemberAccessSyntaxValid) != 0;
						switch (r & ExpressionClassification.ClassificationMask) {
							case ExpressionClassification.Assignment:
								inlineCodeClassification = InlineCodeParseClassification.ExpressionAssignment;
								break;
							case ExpressionClassification.Invocation:
								inlineCodeClassification = InlineCodeParseClassification.ExpressionInvocation;
								break;
							case ExpressionClassification.IncrementDecrement:
								inlineCodeClassification = InlineCodeParseClassification.ExpressionIncrementDecrement;
								break;
							case ExpressionClassification.NewObject:
								inlineCodeClassification = InlineCodeParseClassification.ExpressionNewObject;
								break;
							default:
								inlineCodeClassification = InlineCodeParseClassification.ExpressionGeneral;
								break;
						}
						originLocations.Add(ps.Region.Start);
						originPositions.Add(ps.RegionStart);
						// An error reported since the previous record marks this statement
						// invalid.
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_NEW_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol newStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialNewObject;
						originLocations.Add(newStatement.Region.Start);
						originPositions.Add(newStatement.RegionStart);
						valids.Add(!errorOccurred);
						// Slot 1's Data is cast to string, which matches the strings returned by
						// the OnTypeReference overrides below.
						objectCreationType = (string)run.Stack[rule, 1].Data;
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_ERROR_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol errorStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.Error;
						originLocations.Add(errorStatement.Region.Start);
						originPositions.Add(errorStatement.RegionStart);
						// An error statement is always recorded as invalid, whatever errorOccurred
						// holds.
						valids.Add(false);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_EXPLICIT_EOF4: // single
						if (!topLevelStatements)
							return;
						ParseSymbol singleStatement = run.Stack[rule, 0];
						// A single statement keeps only the member-access flag from its Data; its
						// kind is not read.
						memberAccessSyntaxValid = (ToExpressionClassification(singleStatement.Data) & ExpressionClassification.MemberAccessSyntaxValid) != 0;
						inlineCodeClassification = InlineCodeParseClassification.SingleStatement;
						originLocations.Add(singleStatement.Region.Start);
						originPositions.Add(singleStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_EXPLICIT_EOF: // multiple
						if (!topLevelStatements)
							return;
						ParseSymbol statementList = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.MultipleStatements;
						// The whole list is inserted at index 0, ahead of the entries its
						// statements already added through the recovered-list cases, and always
						// counts as valid.
						originLocations.Insert(0, statementList.Region.Start);
						originPositions.Insert(0, statementList.RegionStart);
						valids.Insert(0, true);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_EXPLICIT_EOF3:
						if (!topLevelStatements)
							return;
						ParseSymbol emptyStatement = run.Stack[rule, 0];
						// An empty statement adds no entry, and a comment attached to it turns
						// Empty into Comment.
						inlineCodeClassification = emptyStatement.Comment != null ? InlineCodeParseClassification.Comment : InlineCodeParseClassification.Empty;
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_WHILE_LPARAN_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol whileStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialWhile;
						originLocations.Add(whileStatement.Region.Start);
						originPositions.Add(whileStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_DO_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol doStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialDo;
						originLocations.Add(doStatement.Region.Start);
						originPositions.Add(doStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_IF_LPARAN_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol ifStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialIf;
						originLocations.Add(ifStatement.Region.Start);
						originPositions.Add(ifStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_ELSE_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol elseStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialElse;
						originLocations.Add(elseStatement.Region.Start);
						originPositions.Add(elseStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_FOR_LPARAN_SEMI_SEMI_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol forStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialFor;
						originLocations.Add(forStatement.Region.Start);
						originPositions.Add(forStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;
					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_FOREACH_LPARAN_IN_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol foreachStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialForeach;
						originLocations.Add(foreachStatement.Region.Start);
						originPositions.Add(foreachStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;
					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_LOCK_LPARAN_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol lockStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialLock;
						originLocations.Add(lockStatement.Region.Start);
						originPositions.Add(lockStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;
					case MELMEREN.CSharpParser.RuleConstants.BALTIE_DIRECT_CODE0_USING_LPARAN_RPARAN_EXPLICIT_EOF:
						if (!topLevelStatements)
							return;
						ParseSymbol usingStatement = run.Stack[rule, 0];
						inlineCodeClassification = InlineCodeParseClassification.PartialUsing;
						originLocations.Add(usingStatement.Region.Start);
						originPositions.Add(usingStatement.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.BLOCK_STATEMENT_ENTERED:
					case MELMEREN.CSharpParser.RuleConstants.BLOCK_ENTERED:
						// Entering any block clears the top-level flag, so the statements inside
						// it are not recorded separately.
						topLevelStatements = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.STATEMENT_LIST_RECOVERED:
					case MELMEREN.CSharpParser.RuleConstants.STATEMENT_LIST_RECOVERED_ERROR:
						if (!topLevelStatements)
							return;
						// Each recovered statement of a top-level list adds its own entry after
						// any entries already recorded.
						ParseSymbol psl = run.Stack[rule, 0];
						originLocations.Add(psl.Region.Start);
						originPositions.Add(psl.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					case MELMEREN.CSharpParser.RuleConstants.STATEMENT_LIST_RECOVERED2:
					case MELMEREN.CSharpParser.RuleConstants.STATEMENT_LIST_RECOVERED_ERROR2:
						if (!topLevelStatements)
							return;
						// In these two rule forms the statement sits in slot 1, so its start is
						// read from there.
						ParseSymbol psl2 = run.Stack[rule, 1];
						originLocations.Add(psl2.Region.Start);
						originPositions.Add(psl2.RegionStart);
						valids.Add(!errorOccurred);
						errorOccurred = false;
						break;

					// Data classification votes
					// A name votes where it is read as an expression; a name itself keeps its Data,
					// which LV_NAME_TYPE and array types read as a GeneralName.
					case MELMEREN.CSharpParser.RuleConstants.UNARY_EXPRESSION2: // data
					// These forms can be used directly as the target of member access, so they set
					// only the flag.
					case MELMEREN.CSharpParser.RuleConstants.ELEMENT_ACCESS2:
						lhsSymbol.Data = ExpressionClassification.MemberAccessSyntaxValid;
						break;

					case MELMEREN.CSharpParser.RuleConstants.MEMBER_ACCESS_DOT_IDENTIFIER: // data
					case MELMEREN.CSharpParser.RuleConstants.ELEMENT_ACCESS:
						// Member and element access keep only the flag of slot 0 and drop its
						// kind, so Data 18 there becomes 16.
						lhsSymbol.Data = ToExpressionClassification(run.Stack[rule, 0].Data) & ExpressionClassification.MemberAccessSyntaxValid;
						break;

					case MELMEREN.CSharpParser.RuleConstants.ASSIGNMENT: // data
						// Any assignment reads as Assignment without the flag, so its
						// memberAccessSyntaxValid comes out false.
						lhsSymbol.Data = ExpressionClassification.Assignment; // not fair
						break;

					case MELMEREN.CSharpParser.RuleConstants.INVOCATION_EXPRESSION2: // data
						lhsSymbol.Data = ExpressionClassification.Invocation | ExpressionClassification.MemberAccessSyntaxValid;
						break;

					case MELMEREN.CSharpParser.RuleConstants.INVOCATION_EXPRESSION: // data
						// The call keeps the flag of the expression it invokes and adds
						// Invocation, so a callee with Data 16 gives 18 and one with Data 0 gives
						// 2.
						lhsSymbol.Data = ToExpressionClassification(run.Stack[rule, 0].Data) & ExpressionClassification.MemberAccessSyntaxValid | ExpressionClassification.Invocation;
						break;

					case MELMEREN.CSharpParser.RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS2: // data
					case MELMEREN.CSharpParser.RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS2:
						// Assignment | Invocation equals 3, so under ClassificationMask this form
						// reads as IncrementDecrement with the flag set.
						lhsSymbol.Data = ExpressionClassification.Assignment | ExpressionClassification.Invocation | ExpressionClassification.MemberAccessSyntaxValid;
						break;

					case MELMEREN.CSharpParser.RuleConstants.POST_INCREMENT_EXPRESSION_PLUSPLUS: // data
					case MELMEREN.CSharpParser.RuleConstants.POST_DECREMENT_EXPRESSION_MINUSMINUS:
						// The other postfix forms take the operand's flag together with
						// IncrementDecrement.
						lhsSymbol.Data = ToExpressionClassification(run.Stack[rule, 0].Data) & ExpressionClassification.MemberAccessSyntaxValid | ExpressionClassification.IncrementDecrement;
						break;

					case MELMEREN.CSharpParser.RuleConstants.PRE_INCREMENT_EXPRESSION_PLUSPLUS: // data
					case MELMEREN.CSharpParser.RuleConstants.PRE_DECREMENT_EXPRESSION_MINUSMINUS:
						// Prefix forms carry no flag, so their memberAccessSyntaxValid comes out
						// false.
						lhsSymbol.Data = ExpressionClassification.IncrementDecrement;
						break;

					case MELMEREN.CSharpParser.RuleConstants.OBJECT_CREATION_EXPRESSION_NEW: // data
						lhsSymbol.Data = ExpressionClassification.NewObject;
						break;

					case MELMEREN.CSharpParser.RuleConstants.TYPE:
						// TYPE passes its child's Data up unchanged, carrying the type strings
						// built by the overrides below.
						lhsSymbol.Data = run.Stack[rule, 0].Data;
						break;
				}
			}

			/// <summary>
			/// Each reported error is stored and marks the statement being parsed as invalid.
			/// </summary>
			protected override void OnErrorOccurred(MELMEREN.Parser.Parser.ParseRun run, MELMEREN.Parser.ParserErrorArgs e) {
				base.OnErrorOccurred(run, e);
				errors.Add(e.Error);
				errorOccurred = true;
			}

			/// <summary>
			/// Records whether the parser accepted the whole text, apart from the per-statement
			/// flags.
			/// </summary>
			protected override void OnFinished(MELMEREN.Parser.Parser.ParseRun run, object data, bool accept) {
				base.OnFinished(run, data, accept);
				overallValid = accept;
			}

			#region Virtual build-into-data methods
			/// <summary>
			/// These overrides build the Data of type nodes: void and primitive types give their
			/// names, arrays give the value of their element type, and all other forms give an
			/// empty string.
			/// </summary>
			protected override object OnTypeReference() {
				return "void";
			}

			protected override object OnTypeReference(MELMEREN.CSharpParser.CSharpParser.PrimitiveType type) {
				return MELMEREN.CSharpParser.CSharpParser.ToString(type);
			}

			protected override object OnTypeReference(object elementType, int dim) {
				// The array rank is dropped, so an array of a primitive yields the same value as
				// the primitive itself.
				return elementType;
			}

			protected override object OnTypeReferenceTypeName(object typeName) {
				return string.Empty;
			}

			protected override object OnTypeReference(object expression) {
				return string.Empty;
			}

			protected override object OnTypeReferencePointer(object referentType) {
				return string.Empty;
			}

			protected override object OnTypeReferenceNullable(object underlyingType) {
				return string.Empty;
			}

			protected override object OnTypeReferenceError() {
				return string.Empty;
			}
			#endregion
		}
	}
}
