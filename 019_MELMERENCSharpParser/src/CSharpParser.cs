/*
 * Parses C# text with an LR grammar table that a background thread loads from an embedded
 * resource. The parser also turns reductions into semantic values on the parse stack through
 * overridable hook methods. The static constructor starts the loader, and every public accessor
 * for the grammar or an entry state joins that thread first, so the first caller blocks until
 * loading has finished. The nested Launcher picks an entry state and a stop symbol for each kind
 * of fragment, such as a file, an expression, a block or a type, and then calls StartAutomaton.
 * During parsing, ReduceAction builds values bottom-up in each reduced symbol's Data. Those values
 * come from modifier flags, operator and primitive enums, rank counts and the name and type
 * handles returned by the On* hooks.
 */
using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Threading;

using MELMEREN.CodeCompletion;
using MELMEREN.Parser;

namespace MELMEREN.CSharpParser
{
	/// <summary>
	/// The base constructor receives CSharpGrammar, so creating an instance blocks until the
	/// background grammar load is complete. Instances are not meant to run parses concurrently;
	/// StartAutomaton locks on the instance to serialize them.
	/// </summary>
	public class CSharpParser : Parser.Parser
	{
		/// <summary>
		/// Holds the loader thread started by the static constructor. JoinLoadingThread sets it
		/// back to null after the first successful join, and later calls then skip the lock
		/// entirely.
		/// </summary>
		private static Thread cSharpGrammarLoadingThread;

		/// <summary>
		/// The grammar and every entry-state field are written only by CSharpGrammarLoadingRoutine.
		/// Read them only after JoinLoadingThread has returned, otherwise they may still be null.
		/// </summary>
		private static Grammar cSharpGrammarLoaded;
		private static LRState expressionInitState;

		/// <summary>
		/// Returns the loaded grammar after waiting for the loader thread. GetCSharpSymbol and the
		/// instance constructor both go through this property.
		/// </summary>
		public static Grammar CSharpGrammar
		{
			get
			{
				JoinLoadingThread();
				return cSharpGrammarLoaded;
			}
		}

		public static LRState ExpressionInitState
		{
			get
			{
				JoinLoadingThread();
				return expressionInitState;
			}
		}

		/// <summary>
		/// Serializes the join so that only one caller clears the thread field. Other waiting
		/// callers re-check the field under the lock and return at once.
		/// </summary>
		private static object loadingSync = new object();

		/// <summary>
		/// Double-checked wait for the grammar loader. The unlocked test lets callers return
		/// without taking the lock once loading is done, and the second test inside the lock
		/// handles callers that queued while another thread was joining.
		/// </summary>
		private static void JoinLoadingThread()
		{
			// Fast path: a null field means a previous caller already joined, so all loaded fields
			// are ready.
			if(cSharpGrammarLoadingThread != null)
			{
				lock(loadingSync)
				{
					// A caller that waited on the lock finds null here if another caller has
					// already joined, and it skips a second Join.
					if(cSharpGrammarLoadingThread != null)
					{
						cSharpGrammarLoadingThread.Join();
						// Clearing the field only after Join returns means no caller can see null
						// while the loader thread is still writing the grammar and state fields.
						cSharpGrammarLoadingThread = null;
					}
				}
			}
		}

		#region Grammar initial states

		/// <summary>
		/// Each field is the LR state the automaton starts from when parsing one kind of fragment
		/// instead of a whole file. All of them are filled from the Automaton indexes in
		/// CSharpGrammarLoadingRoutine and read back through the matching properties, which wait
		/// for loading to finish.
		/// </summary>
		private static LRState blockInitState;
		private static LRState expressionExtendedInitState;
		private static LRState classBodyInitState;
		private static LRState namespaceBodyInitState;
		private static LRState typeOrErrorInitState;
		private static LRState typeInitState;
		private static LRState nonArrayTypeInitState;
		private static LRState expressionOrErrorInitState;
		private static LRState baltieDirectCodeInitState;
		private static LRState structDirectStmtsOrExprInitState;
		private static LRState structDirectStmtsInitState;
		private static LRState structDirectExprInitState;
		private static LRState structDirectForInitState;
		private static LRState structDirectForeachInitState;
		private static LRState structDirectCatchInitState;
		private static LRState structDirectUsingInitState;
		private static LRState structCSharpExprInitState;
		private static LRState unboundTypeNameInitState;
		private static LRState typeArgumentListOptInitState;
		private static LRState typeNameInitState;
		private static LRState typeArgumentListInitState;
		private static LRState typeOrVoidInitState;
		private static LRState localDeclarationDetectInitState;

		public static LRState BlockInitState
		{
			get
			{
				JoinLoadingThread();
				return blockInitState;
			}
		}

		public static LRState ExpressionExtendedInitState
		{
			get
			{
				JoinLoadingThread();
				return expressionExtendedInitState;
			}
		}

		public static LRState ClassBodyInitState
		{
			get
			{
				JoinLoadingThread();
				return classBodyInitState;
			}
		}

		public static LRState NamespaceBodyInitState
		{
			get
			{
				JoinLoadingThread();
				return namespaceBodyInitState;
			}
		}

		public static LRState TypeOrErrorInitState
		{
			get
			{
				JoinLoadingThread();
				return typeOrErrorInitState;
			}
		}

		public static LRState TypeInitState
		{
			get
			{
				JoinLoadingThread();
				return typeInitState;
			}
		}

		public static LRState NonArrayTypeInitState
		{
			get
			{
				JoinLoadingThread();
				return nonArrayTypeInitState;
			}
		}

		public static LRState ExpressionOrErrorInitState
		{
			get
			{
				JoinLoadingThread();
				return expressionOrErrorInitState;
			}
		}

		public static LRState BaltieDirectCodeInitState
		{
			get
			{
				JoinLoadingThread();
				return baltieDirectCodeInitState;
			}
		}

		public static LRState StructDirectStmtsOrExprInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectStmtsOrExprInitState;
			}
		}

		public static LRState StructDirectStmtsInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectStmtsInitState;
			}
		}

		public static LRState StructDirectExprInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectExprInitState;
			}
		}

		public static LRState StructDirectForInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectForInitState;
			}
		}

		public static LRState StructDirectForeachInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectForeachInitState;
			}
		}

		public static LRState StructDirectCatchInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectCatchInitState;
			}
		}

		public static LRState StructDirectUsingInitState
		{
			get
			{
				JoinLoadingThread();
				return structDirectUsingInitState;
			}
		}

		public static LRState StructCSharpExprInitState
		{
			get
			{
				JoinLoadingThread();
				return structCSharpExprInitState;
			}
		}

		public static LRState UnboundTypeNameInitState
		{
			get
			{
				JoinLoadingThread();
				return unboundTypeNameInitState;
			}
		}

		public static LRState TypeArgumentListOptInitState
		{
			get
			{
				JoinLoadingThread();
				return typeArgumentListOptInitState;
			}
		}

		public static LRState TypeNameInitState
		{
			get
			{
				JoinLoadingThread();
				return typeNameInitState;
			}
		}

		public static LRState TypeArgumentListInitState
		{
			get
			{
				JoinLoadingThread();
				return typeArgumentListInitState;
			}
		}

		public static LRState TypeOrVoidInitState
		{
			get
			{
				JoinLoadingThread();
				return typeOrVoidInitState;
			}
		}

		public static LRState LocalDeclarationDetectInitState
		{
			get
			{
				JoinLoadingThread();
				return localDeclarationDetectInitState;
			}
		}
		/// <summary>
		/// These symbols are fetched lazily on first use and then cached. The first access goes
		/// through GetCSharpSymbol and therefore waits for the grammar load.
		/// </summary>
		private static Symbol errorSymbol = null;
		private static Symbol recoveryErrorSymbol = null;
		private static Symbol symbol_NAMESPACE_MEMBER_INTRO = null;

		/// <summary>
		/// A null cache means the symbol has not been looked up yet. The lookup uses the
		/// SymbolConstants.ERROR index in the loaded grammar.
		/// </summary>
		public static Symbol ErrorSymbol
		{
			get
			{
				if(errorSymbol == null)
				{
					errorSymbol = GetCSharpSymbol(SymbolConstants.ERROR);
				}
				return errorSymbol;
			}
		}

		public static Symbol RecoveryErrorSymbol
		{
			get
			{
				if(recoveryErrorSymbol == null)
				{
					recoveryErrorSymbol = GetCSharpSymbol(SymbolConstants.ERROR2);
				}
				return recoveryErrorSymbol;
			}
		}

		private static Symbol Symbol_NAMESPACE_MEMBER_INTRO
		{
			get
			{
				if(symbol_NAMESPACE_MEMBER_INTRO == null)
				{
					symbol_NAMESPACE_MEMBER_INTRO = GetCSharpSymbol(SymbolConstants.NAMESPACE_MEMBER_INTRO);
				}
				return symbol_NAMESPACE_MEMBER_INTRO;
			}
		}
		#endregion

		/// <summary>
		/// Runs once, before the first use of any static member or the first instance. It starts
		/// loading the grammar right away so the work can overlap with other start-up work, and
		/// readers wait for it later through JoinLoadingThread.
		/// </summary>
		static CSharpParser() {
			cSharpGrammarLoadingThread = new Thread(new ThreadStart(CSharpGrammarLoadingRoutine));
			cSharpGrammarLoadingThread.Name = "CSharp grammar loader";
			// As a background thread, the loader does not keep the process alive if the
			// application exits while it is still running.
			cSharpGrammarLoadingThread.IsBackground = true;
			cSharpGrammarLoadingThread.Start();
		}

		/// <summary>
		/// Has no body of its own. Calling it still triggers the static constructor if that has not
		/// run yet, which starts loading the grammar early without blocking the caller.
		/// </summary>
		public static void Initialize()
		{ }

		/// <summary>
		/// Maps a SymbolConstants value to the grammar's symbol by its integer index. This waits
		/// for the grammar load on first use.
		/// </summary>
		public static Symbol GetCSharpSymbol(SymbolConstants index) {
			return CSharpGrammar.GetSymbol((int)index);
		}

		/// <summary>
		/// Runs on the loader thread. It reads the grammar from the assembly's embedded resource
		/// and then caches the entry state for every fragment kind. Each field must be assigned
		/// here, because the public accessors return whatever value is present once the thread has
		/// ended.
		/// </summary>
		private static void CSharpGrammarLoadingRoutine()
		{
			// The Type overload of GetManifestResourceStream scopes the resource name by the
			// namespace of CSharpParser. The stream is disposed as soon as Grammar.FromStream has
			// read it.
			using(Stream stream = Assembly.GetAssembly(typeof(CSharpParser)).GetManifestResourceStream(typeof(CSharpParser), "csharp.compact"))
				cSharpGrammarLoaded = Grammar.FromStream(stream);
			// Each Automaton value is cast to the integer index of a start state in the loaded
			// table. The order of these assignments does not matter, because readers join the
			// whole thread before reading any of them.
			expressionInitState                  = cSharpGrammarLoaded.GetLRState((int)Automaton.Expression                     );
			blockInitState                       = cSharpGrammarLoaded.GetLRState((int)Automaton.Block                          );
			expressionExtendedInitState          = cSharpGrammarLoaded.GetLRState((int)Automaton.ExpressionExtended             );
			classBodyInitState                   = cSharpGrammarLoaded.GetLRState((int)Automaton.ClassBody                      );
			namespaceBodyInitState               = cSharpGrammarLoaded.GetLRState((int)Automaton.NamespaceBody                  );
			nonArrayTypeInitState                = cSharpGrammarLoaded.GetLRState((int)Automaton.NonArrayType                   );
			expressionOrErrorInitState           = cSharpGrammarLoaded.GetLRState((int)Automaton.ExpressionOrError              );
			typeOrErrorInitState                 = cSharpGrammarLoaded.GetLRState((int)Automaton.TypeOrError                    );
			baltieDirectCodeInitState            = cSharpGrammarLoaded.GetLRState((int)Automaton.BaltieDirectCode               );
			typeInitState                        = cSharpGrammarLoaded.GetLRState((int)Automaton.Type                           );
			structDirectStmtsOrExprInitState     = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectStmtsOrExpr        );
			structDirectStmtsInitState           = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectStmts              );
			structDirectExprInitState            = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectExpr               );
			structDirectForInitState             = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectFor                );
			structDirectForeachInitState         = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectForeach            );
			structDirectCatchInitState           = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectCatch              );
			structDirectUsingInitState           = cSharpGrammarLoaded.GetLRState((int)Automaton.StructDirectUsing              );
			unboundTypeNameInitState             = cSharpGrammarLoaded.GetLRState((int)Automaton.UnboundTypeName                );
			typeArgumentListOptInitState         = cSharpGrammarLoaded.GetLRState((int)Automaton.TypeArgumentListOptional       );
			typeNameInitState                    = cSharpGrammarLoaded.GetLRState((int)Automaton.TypeName                       );
			typeArgumentListInitState            = cSharpGrammarLoaded.GetLRState((int)Automaton.TypeArgumentList               );
			typeOrVoidInitState                  = cSharpGrammarLoaded.GetLRState((int)Automaton.TypeOrVoid                     );
			localDeclarationDetectInitState      = cSharpGrammarLoaded.GetLRState((int)Automaton.LocalDeclarationDetect         );
			structCSharpExprInitState            = cSharpGrammarLoaded.GetLRState((int)Automaton.StructCSharpExpr               );
		}

		/// <summary>
		/// Wraps a raw tokenizer in a fixed chain of filters, and the parser reads from the
		/// outermost one. Each wrapper pulls tokens from the one it wraps, so comment filtering
		/// sees the raw tokens first and ambiguity resolution sees them last. A null input throws
		/// ArgumentNullException instead of building a chain around null.
		/// </summary>
		public static Tokenizer PrepareTokenizer(Tokenizer input, bool catchComments, bool defineEnabled)
		{
			if(input == null)
				throw new ArgumentNullException("input");

			// The innermost layer is given the C# newline finder, and catchComments is forwarded
			// to it. CSharpParseRun calls this method with the parser's CatchComments setting.
			input = new GenericCommentFilterTokenizer(input, CSharpNewLineCharacterFinder.Instance, catchComments);
			input = new PreprocessorTokenizer(input, defineEnabled);
			input = new GenericWhitespaceFilterTokenizer(input);
			input = new AmbiguityResolverTokenizer(input);

			return input;
		}

		/// <summary>
		/// These are bit flags, so a declaration's modifiers combine with bitwise OR. The modifiers
		/// reduction uses AND on these bits to detect the same modifier twice and to check
		/// conflicts between protection modifiers.
		/// </summary>
		[Flags]
		protected enum Modifiers
		{
			None          = 0x00,

			Public        = 0x01,
			Protected     = 0x02,
			Internal      = 0x04,
			Private       = 0x08,
			New           = 0x10,
			Abstract      = 0x20,
			Sealed        = 0x40,
			Unsafe        = 0x80,

			Static        = 0x100,
			Readonly      = 0x200,
			Volatile      = 0x400,
			Virtual       = 0x800,
			Override      = 0x1000,
			Extern        = 0x2000,

			/// <summary>
			/// The four access bits together, Public | Protected | Internal | Private, which is
			/// 0x0F. Visibility is the same value under a second name.
			/// </summary>
			ProtectionModifiers = Public | Protected | Internal | Private,
			Visibility    = ProtectionModifiers
		}

		/// <summary>
		/// None is an alias for In, so both have the value 0. A parameter with no modifier keyword
		/// reduces to In.
		/// </summary>
		protected enum ParameterModifier
		{
			In,
			Out,
			Ref,
			Params,
			None = In
		}

		protected enum PrimitiveType
		{
			Char,
			Float,
			Double,
			Decimal,
			Bool,
			Object,
			String,
			SByte,
			Byte,
			Short,
			UShort,
			Int,
			UInt,
			Long,
			ULong
		}

		protected enum Operator
		{
			Plus,
			Minus,
			LogicalNot,
			OnesComplement,
			Increment,
			Decrement,
			True,
			False,
			Multiply,
			Division,
			Modulus,
			BitwiseAnd,
			BitwiseOr,
			ExclusiveOr,
			LeftShift,
			RightShift,
			Equality,
			Inequality,
			GreaterThan,
			LessThan,
			GreaterThanOrEqual,
			LessThanOrEqual
		}

		/// <summary>
		/// Maps an operator to its CLI special method name, for example Plus with binary true gives
		/// op_Addition. When the operator does not exist in the requested arity and strict is
		/// false, the loop flips the arity once and tries again. For example, Multiply with binary
		/// false and strict false misses the unary table, retries as binary and returns
		/// op_Multiply. With strict true, that same call throws ArgumentOutOfRangeException.
		/// </summary>
		protected static string ToFrameworkName(Operator @operator, bool binary, bool strict) {
			// The loop runs at most twice: once for the requested arity and, when strict is false,
			// once for the other arity.
			while(true) {
				if(!binary) {
					switch(@operator) {
					case Operator.Plus:                return "op_UnaryPlus";
					case Operator.Minus:               return "op_UnaryNegation";
					case Operator.LogicalNot:          return "op_LogicalNot";
					case Operator.OnesComplement:      return "op_OnesComplement";
					case Operator.Increment:           return "op_Increment";
					case Operator.Decrement:           return "op_Decrement";
					case Operator.True:                return "op_True";
					case Operator.False:               return "op_False";
					}
				}
				else {
					switch(@operator) {
					case Operator.Plus:                return "op_Addition";
					case Operator.Minus:               return "op_Subtraction";
					case Operator.Multiply:            return "op_Multiply";
					case Operator.Division:            return "op_Division";
					case Operator.Modulus:             return "op_Modulus";
					case Operator.BitwiseAnd:          return "op_BitwiseAnd";
					case Operator.BitwiseOr:           return "op_BitwiseOr";
					case Operator.ExclusiveOr:         return "op_ExclusiveOr";
					case Operator.LeftShift:           return "op_LeftShift";
					case Operator.RightShift:          return "op_RightShift";
					case Operator.Equality:            return "op_Equality";
					case Operator.Inequality:          return "op_Inequality";
					case Operator.GreaterThan:         return "op_GreaterThan";
					case Operator.LessThan:            return "op_LessThan";
					case Operator.GreaterThanOrEqual:  return "op_GreaterThanOrEqual";
					case Operator.LessThanOrEqual:     return "op_LessThanOrEqual";
					}
				}
				// Reached only when the current table has no entry for the operator. After the
				// retry, strict has been forced to true, so a second miss throws instead of
				// looping forever.
				if(strict)
					throw new ArgumentOutOfRangeException("operator");
				// Forces the next pass to be the final one, then switches to the other arity's
				// table.
				strict = true;
				binary = !binary;
			}
		}

		/// <summary>
		/// Returns the C# keyword for a primitive type. A value outside the enumerated members
		/// throws InvalidOperationException.
		/// </summary>
		protected static string ToString(PrimitiveType type) {
			switch(type) {
			case PrimitiveType.Char:    return "char";
			case PrimitiveType.Float:   return "float";
			case PrimitiveType.Double:  return "double";
			case PrimitiveType.Decimal: return "decimal";
			case PrimitiveType.Bool:    return "bool";
			case PrimitiveType.Object:  return "object";
			case PrimitiveType.String:  return "string";
			case PrimitiveType.SByte:   return "sbyte";
			case PrimitiveType.Byte:    return "byte";
			case PrimitiveType.Short:   return "short";
			case PrimitiveType.UShort:  return "ushort";
			case PrimitiveType.Int:     return "int";
			case PrimitiveType.UInt:    return "uint";
			case PrimitiveType.Long:    return "long";
			case PrimitiveType.ULong:   return "ulong";
			default:
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Searches the parse stack below a rule's right-hand side for the nearest symbol that
		/// carries an element type, and returns that symbol's value. The RANK_SPECIFIERS reduction
		/// uses it to find the element type of an array, because rank_specifiers alone does not
		/// contain it. If nothing matches, it throws a syntax error positioned at the end of the
		/// topmost stack symbol, or at position 0 when the stack is empty.
		/// </summary>
		private object FindComplexTypeBaseOnTheStack(ParseStack stack, int ignoreFirstSymbols)
		{
			// The parameter is reused as the scan start. For example, with 5 symbols on the stack
			// and a rule of 1 right-hand symbol, the value becomes 4, and the loop then checks
			// indexes 3, 2, 1 and 0 in that order.
			ignoreFirstSymbols = stack.Count - ignoreFirstSymbols;

			Symbol typeSymbol = GetCSharpSymbol(SymbolConstants.NON_ARRAY_TYPE);
			Symbol nameSymbol = GetCSharpSymbol(SymbolConstants.LV_TYPE_OR_EXPRESSION_NAME);
			Symbol builtInTypeSymbol = GetCSharpSymbol(SymbolConstants.BUILTIN_TYPE);
			Symbol namedTypeSymbol = GetCSharpSymbol(SymbolConstants.NAME_TYPE);
			Symbol pointerTypeSymbol = GetCSharpSymbol(SymbolConstants.POINTER_TYPE);
			Symbol nullableTypeSymbol = GetCSharpSymbol(SymbolConstants.NULLABLE_TYPE);
			Symbol pointerLVTypeSymbol = GetCSharpSymbol(SymbolConstants.LV_POINTER_TYPE);
			Symbol nullableLVTypeSymbol = GetCSharpSymbol(SymbolConstants.LV_NULLABLE_TYPE);

			// The post-decrement makes the first index read one below the rule's own symbols. The
			// scan stops at the first match, which is the closest symbol below the rule.
			while(ignoreFirstSymbols-- > 0) {
				ParseSymbol symbol = stack[ignoreFirstSymbols];
				Symbol childSymbol = symbol.Symbol;
				// A name symbol still holds a bare name value, so it is wrapped as a type
				// reference before being returned. The other type symbols already carry type
				// references and are returned as they are.
				if(childSymbol == nameSymbol)
				{
					// Found
					return this.OnTypeReferenceTypeName((GeneralName)symbol.Data);
				}
				else if(childSymbol == typeSymbol
					|| childSymbol == nameSymbol
					|| childSymbol == builtInTypeSymbol
					|| childSymbol == namedTypeSymbol
					|| childSymbol == pointerTypeSymbol
					|| childSymbol == nullableTypeSymbol
					|| childSymbol == pointerLVTypeSymbol
					|| childSymbol == nullableLVTypeSymbol
					)
				{
					// Found
					return symbol.Data;
				}
			}
			// The error position is taken from where the last stack symbol ends, so the message
			// points just after the most recently parsed text.
			ParseLocation errorLocation;
			int errorPosition;
			if(stack.Count > 0) {
				ParseSymbol last = stack[stack.Count - 1];
				errorLocation = last.Region.End;
				errorPosition = last.RegionEnd;
			}
			else {
				errorLocation = default(ParseLocation);
				errorPosition = 0;
			}
			throw new SyntaxErrorException(new ParserError(Parser.Parser.InternalParserErrorMessage, new ParseRegion(errorLocation), errorPosition, errorPosition));
		}

		/// <summary>
		/// Construction blocks until the background grammar load has finished, because
		/// CSharpGrammar joins the loader thread.
		/// </summary>
		public CSharpParser()
			: base(CSharpGrammar)
		{ }

		/// <summary>
		/// Gives the SAVE_CONTEXT marker symbol its own stack-symbol type, so that pushing and
		/// popping it saves and restores the parser's CurrentContext. All other symbols use the
		/// base class's stack symbol.
		/// </summary>
		protected override ParseSymbol CreateStackSymbol(ParseRun run, Symbol symbol, ParseRegion region, int regionStart, int regionEnd, ParseComment comment, bool empty)
		{
			if(symbol == GetCSharpSymbol(SymbolConstants.SAVE_CONTEXT))
				return new ContextMarkParseSymbol(symbol, region, regionStart, regionEnd, comment, empty);
			else
				return base.CreateStackSymbol(run, symbol, region, regionStart, regionEnd, comment, empty);
		}

		/// <summary>
		/// Error recovery uses the ERROR2 symbol of the grammar, not the ERROR symbol that
		/// ErrorSymbol returns.
		/// </summary>
		protected override Symbol ErrorRecoverySymbol { get { return RecoveryErrorSymbol; } }

		/// <summary>
		/// Holding the instance lock for the whole run means a second thread that starts a parse on
		/// the same parser waits until the first run finishes.
		/// </summary>
		protected override bool StartAutomaton(Tokenizer input, LRState initState, Symbol stopSymbol, object parseRunArgs)
		{
			//CSharpParser is NOT a thread safe automaton
			lock(this)
				return base.StartAutomaton(input, initState, stopSymbol, parseRunArgs);
		}

		/// <summary>
		/// Preprocessor definitions are enabled only when the run starts from the grammar's main
		/// initial state, which is the state ParseFile uses. Runs that start from fragment entry
		/// states pass false.
		/// </summary>
		protected override ParseRun CreateParseRun(Tokenizer input, LRState initState, Symbol stopSymbol, object parseRunArgs)
		{
			return new CSharpParseRun(this, input, CatchComments, initState, stopSymbol, initState == CSharpGrammar.InitLRState);
		}

		/// <summary>
		/// Called on each reduction with the new left-hand symbol. It computes lhsSymbol.Data from
		/// the values of the right-hand symbols. run.Stack[rule, i] reads the i-th right-hand
		/// symbol of the rule being reduced, and negative indexes read symbols that lie before it
		/// on the stack. Some cases reject input by throwing SyntaxErrorException, and others
		/// record an error through ReportError and let the reduction finish.
		/// </summary>
		protected override void ReduceAction(ParseRun run, Rule rule, ParseSymbol lhsSymbol) {
			switch((RuleConstants)rule.RuleIndex) {
			// A bare 'namespace' keyword reduced on its own. The error expecting '{' is reported
			// at the current input position rather than thrown, so this reduction still completes.
			case RuleConstants.NAMESPACE_DECLARATION_NAMESPACE: {// NamespaceDeclaration ::= namespace 
					ParseLocation loc = run.CurrentInputLocation;
					int pos = run.CurrentInputPosition;
					ReportError(run, this.CreateError(loc, pos, this.GetSymbolName(GetCSharpSymbol(SymbolConstants.LBRACE))));
				}
				break;
			// A stray comma after the last parameter is fatal, and the error is positioned on the
			// comma itself.
			case RuleConstants.CONSUME_EXTRA_PARAMETERS_COMMA: // ConsumeExtraParameters ::= ',' 
				throw new SyntaxErrorException(this.CreateError(run, run.Stack[rule, 0]));
			// Unlike the plain comma rule, this one only reports an error, positioned at the comma
			// that follows the error token.
			case RuleConstants.CONSUME_EXTRA_PARAMETERS_ERROR_COMMA: // ConsumeExtraParameters ::= error ',' 
				ReportError(run, CreateError(run, run.Stack[rule, 1]));
				break;
			// Any error where a semicolon is required aborts the parse, with an error naming ';'
			// as the expected symbol at the current input position.
			case RuleConstants.SEMI_OR_ERROR_ERROR: {// SemiOrError ::= error 
					ParseLocation loc = run.CurrentInputLocation;
					int pos = run.CurrentInputPosition;
					throw new SyntaxErrorException(this.CreateError(loc, pos, this.GetSymbolName(GetCSharpSymbol(SymbolConstants.SEMI))));
				}
			// Contextual keywords are parsed as plain identifiers and checked here by their text.
			// Any identifier other than "yield" throws an error that names the expected word. The
			// partial, alias and where cases below follow the same pattern.
			case RuleConstants.YIELD_KEYWORD_IDENTIFIER: {// yield_keyword ::= identifier 
					ParseSymbol source = run.Stack[rule, 0];
					if((string)source.Data != "yield") {
						ParseRegion loc = source.Region;
						int pos = source.RegionStart;
						int len = source.RegionEnd;
						throw new SyntaxErrorException(this.CreateError(
							loc, pos, len,
							"yield"));
					}
				}
				break;
			case RuleConstants.PARTIAL_KEYWORD_IDENTIFIER: {// partial_keyword ::= identifier 
					ParseSymbol source = run.Stack[rule, 0];
					if((string)source.Data != "partial") {
						ParseRegion loc = source.Region;
						int pos = source.RegionStart;
						int len = source.RegionEnd;
						throw new SyntaxErrorException(this.CreateError(
							loc, pos, len,
							"partial"));
					}
				}
				break;
			case RuleConstants.ALIAS_KEYWORD_IDENTIFIER: {// alias_keyword ::= identifier 
					ParseSymbol source = run.Stack[rule, 0];
					if((string)source.Data != "alias") {
						ParseRegion loc = source.Region;
						int pos = source.RegionStart;
						int len = source.RegionEnd;
						throw new SyntaxErrorException(this.CreateError(
							loc, pos, len,
							"alias"));
					}
				}
				break;
			case RuleConstants.WHERE_KEYWORD_IDENTIFIER: {// where_keyword ::= identifier 
					ParseSymbol source = run.Stack[rule, 0];
					if((string)source.Data != "where") {
						ParseRegion loc = source.Region;
						int pos = source.RegionStart;
						int len = source.RegionEnd;
						throw new SyntaxErrorException(this.CreateError(
							loc, pos, len,
							"where"));
					}
				}
				break;
			// Both rules are empty, so the identifier that the type-argument list belongs to is
			// the symbol just before them, at index -1. A null argument collection marks a name
			// without type arguments.
			case RuleConstants.TYPE_ARGUMENT_LIST_OPT__EMPTY: // type_argument_list_opt ::= 
			case RuleConstants.GENERIC_DIMENSION_SPECIFIER_OPT2: {
					ParseSymbol lhs = run.Stack[rule, -1];
					lhsSymbol.Data = OnTypeNamePart((string)lhs.Data, null);
				}
				break;
			// The type_arguments list is read from index 0 and the identifier from index -1, which
			// is the symbol just before this rule's right-hand side.
			case RuleConstants.TYPE_ARGUMENT_LIST_OPT__ARGS: {
					ParseSymbol lhs = run.Stack[rule, -1];
					ParseSymbol rhs = run.Stack[rule, 0];
					lhsSymbol.Data = OnTypeNamePart((string)lhs.Data, (ArrayList)rhs.Data);
				}
				break;
			// All of these rules have the form '<' list '>', so the value is the list at index 1
			// and the angle brackets are dropped.
			case RuleConstants.TYPE_ARGUMENT_LIST_LT_GT:
			case RuleConstants.TYPE_ARGUMENT_LIST_LT_GT_BEFORE_GT:
			case RuleConstants.TYPE_ARGUMENT_LIST_LT_GT_BEFORE_GTEQ:
			case RuleConstants.GENERIC_DIMENSION_SPECIFIER_LT_GT:
			case RuleConstants.GENERIC_DIMENSION_SPECIFIER_LT_GT_BEFORE_GT:
			case RuleConstants.GENERIC_DIMENSION_SPECIFIER_LT_GT_BEFORE_GTEQ:
				lhsSymbol.Data = run.Stack[rule, 1].Data;
				break;
			// Index 0 is the alias identifier and index 2 is the part after '::'. The alias starts
			// a new name chain.
			case RuleConstants.QUALIFIED_ALIAS_MEMBER_IDENTIFIER_COLONCOLON: // CS2_qualified_alias_member ::= identifier '::' 
			case RuleConstants.CS2_LV_TYPE_OR_EXPRESSION_NAME0__QUALIFIED_ALIAS_MEMBER: {
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 2];
					lhsSymbol.Data = OnTypeNameAppendInit((string)lhs.Data, rhs.Data);
				}
				break;
			// Appends to the list built by earlier reductions rather than copying it. For example,
			// <int, string> first becomes [int], and then the same list becomes [int, string].
			case RuleConstants.TYPE_ARGUMENTS_COMMA: { // type_arguments ::= type_arguments ',' type 
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 2];
					ArrayList args = (ArrayList)lhs.Data;
					args.Add(rhs.Data);
					lhsSymbol.Data = args;
				}
				break;
			// Starts the type argument list with its first type. Later commas extend this same
			// list.
			case RuleConstants.TYPE_ARGUMENTS: { // type_arguments ::= type 
					ParseSymbol lhs = run.Stack[rule, 0];
					ArrayList args = new ArrayList();
					args.Add(lhs.Data);
					lhsSymbol.Data = args;
				}
				break;
			// The empty fake identifier carries an empty string, so later OnTypeNamePart calls
			// receive a string and not null.
			case RuleConstants.TYPE_ARGUMENT_LIST_FAKE_IDENTIFIER: // fake_identifier ::= 
				lhsSymbol.Data = string.Empty;
				break;
			case RuleConstants.IDENTIFIER_WITH_TYPE_ARGS_IDENTIFIER:
				lhsSymbol.Data = run.Stack[rule, 1].Data;
				break;
			case RuleConstants.LV_TYPE_OR_EXPRESSION_SIMPLE_NAME2: // lv_type_or_expression_simple_name ::= identifier 
				{
					ParseSymbol lhs = run.Stack[rule, 0];
					lhsSymbol.Data = OnTypeNamePart((string)lhs.Data, null);
				}
				break;
			// Closes a name chain that the *0 rules built by calling OnTypeNameAppendResult on the
			// handle.
			case RuleConstants.LV_TYPE_OR_EXPRESSION_NAME: // lv_type_or_expression_name ::= lv_type_or_expression_name0 
			case RuleConstants.UNBOUND_TYPE_NAME: // unbound_type_name ::= unbound_type_name0 
			case RuleConstants.NAMESPACE_NAME: // namespace_name ::= namespace_name0 
			case RuleConstants.QUALIFIED_IDENTIFIER: // qualified_identifier ::= qualified_identifier0 
			case RuleConstants.TYPE_NAME: // type_name ::= namespace_name 
				{
					ParseSymbol lhs = run.Stack[rule, 0];
					lhsSymbol.Data = OnTypeNameAppendResult(lhs.Data);
				}
				break;
			// A dotted continuation. The new part at index 2 is added to the existing handle in
			// place, and the same handle is passed upward, so the chain grows left to right.
			case RuleConstants.LV_TYPE_OR_EXPRESSION_NAME0_DOT:
			case RuleConstants.NAMESPACE_NAME0_DOT:
			case RuleConstants.TYPE_NAME0_DOT: {
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 2];
					object init = lhs.Data;
					OnTypeNameAppendPart(init, rhs.Data);
					lhsSymbol.Data = init;
				}
				break;
			// Opens an append chain without an alias from the first part. The result is the handle
			// that later dotted rules extend.
			case RuleConstants.NAMESPACE_NAME0:
			case RuleConstants.TYPE_NAME0:
			case RuleConstants.LV_TYPE_OR_EXPRESSION_NAME0: {
					ParseSymbol lhs = run.Stack[rule, 0];
					lhsSymbol.Data = OnTypeNameAppendInit(null, lhs.Data);
				}
				break;
			case RuleConstants.UNBOUND_TYPE_NAME0_IDENTIFIER: {
					ParseSymbol rhs = run.Stack[rule, 1];
					lhsSymbol.Data = OnTypeNameAppendInit(null, rhs.Data);
				}
				break;
			// A qualified_identifier has plain identifiers without type arguments, so each
			// identifier is first turned into a name part with null type arguments.
			case RuleConstants.QUALIFIED_IDENTIFIER0_IDENTIFIER: { // qualified_identifier0 ::= identifier 
					ParseSymbol lhs = run.Stack[rule, 0];
					lhsSymbol.Data = OnTypeNameAppendInit(null, OnTypeNamePart((string)lhs.Data, null));
				}
				break;
			case RuleConstants.UNBOUND_TYPE_NAME0_IDENTIFIER_COLONCOLON_IDENTIFIER: {
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 3];
					lhsSymbol.Data = OnTypeNameAppendInit((string)lhs.Data, rhs.Data);
				}
				break;
			// An identifier followed by a type argument list becomes one name part that carries
			// the list of argument types.
			case RuleConstants.LV_TYPE_OR_EXPRESSION_SIMPLE_NAME: { // lv_type_or_expression_simple_name ::= identifier type_argument_list 
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 1];
					ArrayList args = (ArrayList)rhs.Data;
					lhsSymbol.Data = OnTypeNamePart((string)lhs.Data, args);
				}
				break;
			case RuleConstants.UNBOUND_TYPE_NAME0_DOT_IDENTIFIER: {
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 3];
					object init = lhs.Data;
					OnTypeNameAppendPart(init, rhs.Data);
					lhsSymbol.Data = init;
				}
				break;
			case RuleConstants.QUALIFIED_IDENTIFIER0_DOT_IDENTIFIER: { // qualified_identifier0 ::= qualified_identifier0 '.' identifier 
					ParseSymbol lhs = run.Stack[rule, 0];
					ParseSymbol rhs = run.Stack[rule, 2];
					object init = lhs.Data;
					OnTypeNameAppendPart(init, OnTypeNamePart((string)rhs.Data, null));
					lhsSymbol.Data = init;
				}
				break;
			// These rules pass on the value of their first symbol unchanged.
			case RuleConstants.LV_TYPE_OR_EXPRESSION_IDENTIFIER_ARGS_PSEUDO_EXPR_NAME_TYPE_ARGS:
			case RuleConstants.MEMBER_NAME_IDENTIFIER_CONT_PSEUDO_MEMBER_NAME_CONT: // member_name_identifier_cont ::= PSEUDO_MEMBER_NAME_CONT 
			case RuleConstants.INDEXER_DECLARATOR:
				lhsSymbol.Data = run.Stack[rule, 0].Data;
				break;
			// A type position that was recovered from an error gets a value from
			// OnTypeReferenceError, so later reductions still receive a type value.
			case RuleConstants.TYPE_RECOVERED_ERROR:
				lhsSymbol.Data = OnTypeReferenceError();
				break;
			// The keyword rules store only a PrimitiveType enum. The PRIMITIVE_TYPE and
			// INTEGRAL_TYPE reductions below turn it into a type reference.
			case RuleConstants.PRIMITIVE_TYPE_KEYWORDS_FLOAT: // primitive_type_keywords ::= 'float' 
				lhsSymbol.Data = PrimitiveType.Float;
				break;
			case RuleConstants.PRIMITIVE_TYPE_KEYWORDS_DOUBLE: // primitive_type_keywords ::= 'double' 
				lhsSymbol.Data = PrimitiveType.Double;
				break;
			case RuleConstants.PRIMITIVE_TYPE_KEYWORDS_DECIMAL: // primitive_type_keywords ::= 'decimal' 
				lhsSymbol.Data = PrimitiveType.Decimal;
				break;
			case RuleConstants.PRIMITIVE_TYPE_KEYWORDS_BOOL: // primitive_type_keywords ::= 'bool' 
				lhsSymbol.Data = PrimitiveType.Bool;
				break;
			case RuleConstants.BUILTIN_TYPE_KEYWORDS_OBJECT: // builtin_type_keywords ::= 'object' 
				lhsSymbol.Data = PrimitiveType.Object;
				break;
			case RuleConstants.BUILTIN_TYPE_KEYWORDS_STRING: // builtin_type_keywords ::= 'string' 
				lhsSymbol.Data = PrimitiveType.String;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_BYTE: // integral_type_keywords ::= 'byte' 
				lhsSymbol.Data = PrimitiveType.Byte;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_INT: // integral_type_keywords ::= 'int' 
				lhsSymbol.Data = PrimitiveType.Int;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_LONG: // integral_type_keywords ::= 'long' 
				lhsSymbol.Data = PrimitiveType.Long;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_SBYTE: // integral_type_keywords ::= 'sbyte' 
				lhsSymbol.Data = PrimitiveType.SByte;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_SHORT: // integral_type_keywords ::= 'short' 
				lhsSymbol.Data = PrimitiveType.Short;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_UINT: // integral_type_keywords ::= 'uint' 
				lhsSymbol.Data = PrimitiveType.UInt;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_ULONG: // integral_type_keywords ::= 'ulong' 
				lhsSymbol.Data = PrimitiveType.ULong;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_USHORT: // integral_type_keywords ::= 'ushort' 
				lhsSymbol.Data = PrimitiveType.UShort;
				break;
			case RuleConstants.INTEGRAL_TYPE_KEYWORDS_CHAR: // integral_type_keywords ::= 'char' 
				lhsSymbol.Data = PrimitiveType.Char;
				break;
			// Wraps the underlying type at index 0 as its nullable form.
			case RuleConstants.LV_NULLABLE_TYPE_QUESTION:
			case RuleConstants.NULLABLE_TYPE_PSEUDO_NULLABLE: // nullable_type ::= non_nullable_type PSEUDO_NULLABLE 
			case RuleConstants.LV_NULLABLE_TYPE_PSEUDO_NULLABLE: // lv_nullable_type ::= lv_non_nullable_type PSEUDO_NULLABLE 
				lhsSymbol.Data = OnTypeReferenceNullable(run.Stack[rule, 0].Data);
				break;
			case RuleConstants.UNSAFE_CAST_TYPE1:
			case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN4:
				lhsSymbol.Data = run.Stack[rule, 2].Data;
				break;
			case RuleConstants.UNSAFE_CAST_TYPE2:
			case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN:
			case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN3:
				lhsSymbol.Data = run.Stack[rule, 3].Data;
				break;
			case RuleConstants.CAST_TYPE_PSEUDO_CAST_RPARAN2:
				lhsSymbol.Data = OnTypeReference(run.Stack[rule, 2].Data);
				break;
			// Each of these rules has the referent type at index 0, and this wraps it as a pointer
			// type.
			case RuleConstants.UNSAFE_POINTER_TYPE_TIMES1:
			case RuleConstants.UNSAFE_POINTER_TYPE_TIMES2:
			case RuleConstants.UNSAFE_POINTER_TYPE_TIMES3:
			case RuleConstants.UNSAFE_POINTER_TYPE_TIMES4:
			case RuleConstants.UNSAFE_LV_POINTER_TYPE_TIMES3:
			case RuleConstants.UNSAFE_LV_POINTER_TYPE_TIMES4:
			case RuleConstants.UNSAFE_LV_POINTER_TYPE_TIMES2:
				lhsSymbol.Data = OnTypeReferencePointer(run.Stack[rule, 0].Data);
				break;
			// Here the operand at index 0 is still a bare name, so it is first turned into a type
			// reference and then wrapped as a pointer.
			case RuleConstants.UNSAFE_LV_POINTER_TYPE_TIMES1:
				lhsSymbol.Data = OnTypeReferencePointer(OnTypeReferenceTypeName(run.Stack[rule, 0].Data));
				break;
			// Folds modifiers left to right into one flags value. The combined value is stored
			// before any check, so lhsSymbol.Data is set even when an error follows.
			case RuleConstants.MODIFIERS2: { // modifiers ::= modifiers modifier
					ParseSymbol lhsModifierSymbol = run.Stack[rule, 1];
					Modifiers lhsModifier = (Modifiers)run.Stack[rule, 0].Data;
					Modifiers rhsModifier = (Modifiers)lhsModifierSymbol.Data;
					Modifiers resultM = lhsModifier | rhsModifier;
					lhsSymbol.Data = resultM;
					// A bit present on both sides means the same keyword was repeated, for example
					// "static static", and this throws at the second keyword.
					if((lhsModifier & rhsModifier) != 0) {
						// Duplicate
						throw new SyntaxErrorException(new ParserError("Duplicate modifier", lhsModifierSymbol.Region, lhsModifierSymbol.RegionStart, lhsModifierSymbol.RegionEnd));
					}
					// Adding a protection modifier when one is already present is reported without
					// throwing. The one exception is adding Protected or Internal when the earlier
					// protection bits are only Protected or Internal. So "protected internal" and
					// "internal protected" pass. "public private", "public internal" and "private
					// protected" are each reported at the later keyword.
					Modifiers lhsProtection = lhsModifier & Modifiers.ProtectionModifiers;
					if((rhsModifier & Modifiers.ProtectionModifiers) != 0
						&& lhsProtection != Modifiers.None
						&& !((rhsModifier & (Modifiers.Protected | Modifiers.Internal)) != Modifiers.None
							&& (lhsProtection & ~(Modifiers.Protected | Modifiers.Internal)) == Modifiers.None))
						ReportError(run, new ParserError("More than one protection modifier", lhsModifierSymbol.Region, lhsModifierSymbol.RegionStart, lhsModifierSymbol.RegionEnd));
				}
				break;
			// These rules produce an empty modifier set. They are the starting point that the
			// MODIFIERS2 reduction ORs further modifiers into.
			case RuleConstants.MODIFIERS_OPT2:
			case RuleConstants.INTERFACE_MEMBER_MODIFIER:
			case RuleConstants.DESTRUCTOR_MODIFIER2:
				lhsSymbol.Data = Modifiers.None;
				break;
			case RuleConstants.MODIFIER_NEW: // modifier ::= 'new' 
			case RuleConstants.INTERFACE_MEMBER_MODIFIER_NEW:
				lhsSymbol.Data = Modifiers.New;
				break;
			case RuleConstants.MODIFIER_PUBLIC: // modifier ::= 'public' 
				lhsSymbol.Data = Modifiers.Public;
				break;
			case RuleConstants.MODIFIER_PROTECTED: // modifier ::= 'protected' 
				lhsSymbol.Data = Modifiers.Protected;
				break;
			case RuleConstants.MODIFIER_INTERNAL: // modifier ::= 'internal' 
				lhsSymbol.Data = Modifiers.Internal;
				break;
			case RuleConstants.MODIFIER_PRIVATE: // modifier ::= 'private' 
				lhsSymbol.Data = Modifiers.Private;
				break;
			case RuleConstants.MODIFIER_ABSTRACT: // modifier ::= 'abstract' 
				lhsSymbol.Data = Modifiers.Abstract;
				break;
			case RuleConstants.MODIFIER_SEALED: // modifier ::= 'sealed' 
				lhsSymbol.Data = Modifiers.Sealed;
				break;
			case RuleConstants.MODIFIER_STATIC: // modifier ::= 'static' 
				lhsSymbol.Data = Modifiers.Static;
				break;
			// For these five modifiers, a syntax error is thrown when the NAMESPACE_MEMBER_INTRO
			// symbol sits two positions before the modifier on the stack.
			case RuleConstants.MODIFIER_READONLY: // modifier ::= 'readonly' 
				ThrowErrorIfNotNamespaceMemberModifier(run, rule);
				lhsSymbol.Data = Modifiers.Readonly;
				break;
			case RuleConstants.MODIFIER_VOLATILE: // modifier ::= 'volatile' 
				ThrowErrorIfNotNamespaceMemberModifier(run, rule);
				lhsSymbol.Data = Modifiers.Volatile;
				break;
			case RuleConstants.MODIFIER_VIRTUAL: // modifier ::= 'virtual' 
				ThrowErrorIfNotNamespaceMemberModifier(run, rule);
				lhsSymbol.Data = Modifiers.Virtual;
				break;
			case RuleConstants.MODIFIER_OVERRIDE: // modifier ::= 'override' 
				ThrowErrorIfNotNamespaceMemberModifier(run, rule);
				lhsSymbol.Data = Modifiers.Override;
				break;
			case RuleConstants.MODIFIER_EXTERN: // modifier ::= 'extern' 
				ThrowErrorIfNotNamespaceMemberModifier(run, rule);
				lhsSymbol.Data = Modifiers.Extern;
				break;
			case RuleConstants.UNSAFE_MODIFIER_UNSAFE: // unsafe_modifier ::= 'unsafe' 
				lhsSymbol.Data = Modifiers.Unsafe;
				break;
			// Overloadable operator tokens map to the Operator enum. ToFrameworkName later turns
			// that enum into a method name for a given arity.
			case RuleConstants.OVERLOADABLE_OPERATOR_PLUS: // overloadable_operator ::= '+' 
				lhsSymbol.Data = Operator.Plus;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_MINUS: // overloadable_operator ::= '-' 
				lhsSymbol.Data = Operator.Minus;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_EXCLAM: // overloadable_operator ::= '!' 
				lhsSymbol.Data = Operator.LogicalNot;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_TILDE: // overloadable_operator ::= '~' 
				lhsSymbol.Data = Operator.OnesComplement;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_PLUSPLUS: // overloadable_operator ::= '++' 
				lhsSymbol.Data = Operator.Increment;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_MINUSMINUS: // overloadable_operator ::= '--' 
				lhsSymbol.Data = Operator.Decrement;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_TRUE: // overloadable_operator ::= 'true' 
				lhsSymbol.Data = Operator.True;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_FALSE: // overloadable_operator ::= 'false' 
				lhsSymbol.Data = Operator.False;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_TIMES: // overloadable_operator ::= '*' 
				lhsSymbol.Data = Operator.Multiply;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_DIV: // overloadable_operator ::= '/' 
				lhsSymbol.Data = Operator.Division;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_PERCENT: // overloadable_operator ::= '%' 
				lhsSymbol.Data = Operator.Modulus;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_AMP: // overloadable_operator ::= '&' 
				lhsSymbol.Data = Operator.BitwiseAnd;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_PIPE: // overloadable_operator ::= '|' 
				lhsSymbol.Data = Operator.BitwiseOr;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_CARET: // overloadable_operator ::= '^' 
				lhsSymbol.Data = Operator.ExclusiveOr;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_LTLT: // overloadable_operator ::= '<<' 
				lhsSymbol.Data = Operator.LeftShift;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_GTGT: // overloadable_operator ::= '>>' 
				lhsSymbol.Data = Operator.RightShift;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_EQEQ: // overloadable_operator ::= '==' 
				lhsSymbol.Data = Operator.Equality;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_EXCLAMEQ: // overloadable_operator ::= '!=' 
				lhsSymbol.Data = Operator.Inequality;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_GT: // overloadable_operator ::= '>' 
				lhsSymbol.Data = Operator.GreaterThan;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_LT: // overloadable_operator ::= '<' 
				lhsSymbol.Data = Operator.LessThan;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_GTEQ: // overloadable_operator ::= '>=' 
				lhsSymbol.Data = Operator.GreaterThanOrEqual;
				break;
			case RuleConstants.OVERLOADABLE_OPERATOR_LTEQ: // overloadable_operator ::= '<=' 
				lhsSymbol.Data = Operator.LessThanOrEqual;
				break;
			// Conversion operator kind is stored as a bool, with false for explicit and true for
			// implicit.
			case RuleConstants.CONVERSION_OPERATOR_IMPLICITY_EXPLICIT: // 'explicit' 
				lhsSymbol.Data = false;
				break;
			case RuleConstants.CONVERSION_OPERATOR_IMPLICITY_IMPLICIT: // 'implicit' 
				lhsSymbol.Data = true;
				break;
			// In each of these rules, index 1 is the rank_specifiers value. It already contains
			// the element type found on the stack, so it becomes the whole array type.
			case RuleConstants.ARRAY_TYPE:
			case RuleConstants.ARRAY_TYPE2:
			case RuleConstants.UNSAFE_ARRAY_TYPE__POINTER_TYPE__RANK_SPECIFIERS:
			case RuleConstants.CS2_ARRAY_TYPE__NULLABLE_TYPE__RANK_SPECIFIERS:
			case RuleConstants.LV_ARRAY_TYPE:
			case RuleConstants.LV_ARRAY_TYPE2:
			case RuleConstants.UNSAFE_LV_ARRAY_TYPE__LV_POINTER_TYPE__RANK_SPECIFIERS:
			case RuleConstants.CS2_LV_ARRAY_TYPE__NULLABLE_TYPE__RANK_SPECIFIERS:
				lhsSymbol.Data = run.Stack[rule, 1].Data;
				break;
			// The first rank specifier has no element type among its own symbols. The search
			// therefore skips this rule's RhsCount symbols and takes the nearest type symbol below
			// them, then wraps that type with the rank from index 0.
			case RuleConstants.RANK_SPECIFIERS:
				lhsSymbol.Data = OnTypeReference(FindComplexTypeBaseOnTheStack(run.Stack, rule.RhsCount), (int)run.Stack[rule, 0].Data);
				break;
			// Each additional rank specifier wraps the array type built so far. For example,
			// int[][,] is first int with rank 1 and then that array with rank 2.
			case RuleConstants.RANK_SPECIFIERS2: // rank_specifiers ::= rank_specifiers rank_specifier 
				lhsSymbol.Data = OnTypeReference(run.Stack[rule, 0].Data, (int)run.Stack[rule, 1].Data);
				break;
			// Brackets that contain dim_separators take the rank counted there. For example, [,,]
			// gives 2 for the first comma and 3 for the second.
			case RuleConstants.RANK_SPECIFIER_LBRACKET_RBRACKET:
				lhsSymbol.Data = (int)run.Stack[rule, 1].Data;
				break;
			case RuleConstants.RANK_SPECIFIER_LBRACKET_RBRACKET2:
				lhsSymbol.Data = 1;
				break;
			// A single comma already means two dimensions, and each further comma adds one. Empty
			// brackets get rank 1 from the rule above.
			case RuleConstants.DIM_SEPARATORS_COMMA: // dim_separators ::= ',' 
				lhsSymbol.Data = 2;
				break;
			case RuleConstants.DIM_SEPARATORS_COMMA2: // dim_separators ::= dim_separators ',' 
				lhsSymbol.Data = (int)run.Stack[rule, 0].Data + 1;
				break;
			// The object and string keywords become type references directly through their
			// PrimitiveType values.
			case RuleConstants.BUILTIN_TYPE_OBJECT:
			case RuleConstants.CATCH_TYPE_OBJECT:
				lhsSymbol.Data = OnTypeReference(PrimitiveType.Object);
				break;
			case RuleConstants.BUILTIN_TYPE_STRING:
			case RuleConstants.CATCH_TYPE_STRING:
				lhsSymbol.Data = OnTypeReference(PrimitiveType.String);
				break;
			case RuleConstants.PRIMITIVE_TYPE: // primitive_type ::= primitive_type_keywords 
			case RuleConstants.INTEGRAL_TYPE:
				lhsSymbol.Data = OnTypeReference((PrimitiveType)run.Stack[rule, 0].Data);
				break;
			case RuleConstants.VOID_TYPE_VOID: // void_type ::= 'void' 
				lhsSymbol.Data = OnTypeReference();
				break;
			// Both rules wrap a finished name value as a type reference. The cast to GeneralName
			// requires that the name hooks return that type, or null.
			case RuleConstants.NAME_TYPE: // name_type ::= type_name 
			case RuleConstants.LV_NAME_TYPE: // lv_name_type ::= lv_type_name 
				lhsSymbol.Data = OnTypeReferenceTypeName((GeneralName)run.Stack[rule, 0].Data);
				break;
			// Member and indexer names are built from the right by insertion, so the tail at index
			// 0 holds an insert handle from the list rules. A null tail, as produced by a bare
			// 'this', leaves lhsSymbol.Data unset.
			case RuleConstants.MEMBER_NAME:
			case RuleConstants.INDEXER_NAME: {
					ParseSymbol tail = run.Stack[rule, 0];
					object result = tail.Data;
					if(result == null)
						break;
					lhsSymbol.Data = OnTypeNameInsertResult(null, result);
				}
				break;
			// The alias identifier at index 0 is passed along with the handle at index 2 when the
			// name is finished.
			case RuleConstants.CS2_MEMBER_NAME__QUALIFIED_ALIAS:
			case RuleConstants.CS2_INDEXER_NAME__QUALIFIED_ALIAS: {
					ParseSymbol head = run.Stack[rule, 0];
					ParseSymbol tail = run.Stack[rule, 2];
					object result = tail.Data;
					lhsSymbol.Data = OnTypeNameInsertResult((string)head.Data, result);
				}
				break;
			// Index 1 is the qualifying part and index 3 is the handle built so far. That handle
			// is null after a bare 'this', so a new insert chain is opened for the part. Otherwise
			// the part is inserted into the existing handle, which is mutated in place.
			case RuleConstants.MEMBER_NAME_QUAL_DOT:
			case RuleConstants.INDEXER_NAME_QUAL_DOT:
				{
					ParseSymbol head = run.Stack[rule, 1];
					ParseSymbol accu = run.Stack[rule, 3];
					object init = accu.Data;
					if(init != null)
						OnTypeNameInsertPart(init, head.Data);
					else
						init = OnTypeNameInsertInit(head.Data);
					lhsSymbol.Data = init;
				}
				break;
			// Turns the last identifier of a member name into a part without type arguments and
			// opens the insert chain with it.
			case RuleConstants.MEMBER_NAME_LIST2: {
					ParseSymbol rhs = run.Stack[rule, 0];
					object head = this.OnTypeNamePart((string)rhs.Data, null);
					object init = this.OnTypeNameInsertInit(head);
					lhsSymbol.Data = init;
				}
				break;
			// Produces null on purpose, which tells the member-name and qualifying rules above to
			// start their chains fresh.
			case RuleConstants.INDEXER_NAME_LIST_THIS: // indexer_name_list ::= 'this' 
				lhsSymbol.Data = null;
				break;
			// This rule and the empty rule below count the arity of an unbound generic name. For
			// example, <> yields 1, and <,> yields 1 + 1 = 2.
			case RuleConstants.COMMAS_COMMA: {// commas ::= commas ',' 
					ParseSymbol src = run.Stack[rule, 0];
					lhsSymbol.Data = ((int)src.Data) + 1;
				}
				break;
			// The empty rule counts as one argument slot, so an unbound generic name with no
			// commas has arity 1.
			case RuleConstants.COMMAS: // commas ::= 
				lhsSymbol.Data = 1;
				break;
			// Arity is passed as an array of that many null entries, so that OnTypeNamePart
			// receives a collection of the right Count. The identifier is read from the symbol
			// before the rule, at index -1.
			case RuleConstants.GENERIC_DIMENSION_SPECIFIER_OPT: {
					ParseSymbol lhs = run.Stack[rule, -1];
					ParseSymbol rhs = run.Stack[rule, 0];
					object[] dims = new object[(int)rhs.Data];
					lhsSymbol.Data = OnTypeNamePart((string)lhs.Data, dims);
				}
				break;
			// The empty parameter_modifier reduces to In, which is the same value as
			// ParameterModifier.None.
			case RuleConstants.PARAMETER_MODIFIER: // parameter_modifier ::= 
				lhsSymbol.Data = ParameterModifier.In;
				break;
			case RuleConstants.PARAMETER_MODIFIER_OUT: // parameter_modifier ::= 'out' 
				lhsSymbol.Data = ParameterModifier.Out;
				break;
			case RuleConstants.PARAMETER_MODIFIER_REF: // parameter_modifier ::= 'ref' 
				lhsSymbol.Data = ParameterModifier.Ref;
				break;
			// Any rule not listed above that has exactly one right-hand symbol passes that
			// symbol's value up unchanged. Rules with other lengths leave Data unset.
			default:
				if(rule.RhsCount == 1)
					lhsSymbol.Data = run.Stack[run.Stack.Count - 1].Data;
				break;
			}
		}

		#region Actions
		/// <summary>
		/// The base implementations store nothing and return null. Subclasses override them to
		/// build name and type objects and to track a context object. With only these defaults,
		/// parsing checks syntax and every handle passed between reductions is null.
		/// </summary>
		protected virtual object CurrentContext { get { return null; } set {} }
		protected virtual void OnContextSaved(ParseRun run) {}
		protected virtual void OnContextRestored(object previous, ParseRun run) {}
		/// <summary>
		/// The append family builds a name left to right: Init with an optional alias and the first
		/// part, AppendPart to add further parts to the same handle, and Result to finish. The
		/// insert family does the same from the right end of a member name.
		/// </summary>
		protected virtual object OnTypeNamePart(string identifier, ICollection typeArgs) { return null; }
		protected virtual object OnTypeNameAppendInit(string alias, object part) { return null; }
		protected virtual void OnTypeNameAppendPart(object initHandle, object part) {}
		protected virtual object OnTypeNameAppendResult(object initHandle) { return null; }
		protected virtual object OnTypeNameInsertInit(object part) { return null; }
		protected virtual void OnTypeNameInsertPart(object initHandle, object part) {}
		protected virtual object OnTypeNameInsertResult(string alias, object initHandle) { return null; }
		protected virtual object OnTypeReferenceTypeName(object typeName) { return null; }
		protected virtual object OnTypeReference(PrimitiveType type) { return null; }
		protected virtual object OnTypeReference(object elementType, int dim) { return null; }
		protected virtual object OnTypeReference() { return null; }
		protected virtual object OnTypeReference(object expression) { return null; }
		protected virtual object OnTypeReferencePointer(object referentType) { return null; }
		protected virtual object OnTypeReferenceNullable(object underlyingType) { return null; }
		protected virtual object OnTypeReferenceError() { return null; }
		#endregion

		/// <summary>
		/// Throws a syntax error at the rule's first symbol when the symbol two positions before
		/// the rule on the stack is NAMESPACE_MEMBER_INTRO, and does nothing otherwise.
		/// </summary>
		private void ThrowErrorIfNotNamespaceMemberModifier(ParseRun run, Rule rule) {
			// SymbolExists is tested first, so that reading index -2 on a short stack cannot
			// fault.
			if(run.Stack.SymbolExists(rule, -2) && run.Stack[rule, -2].Symbol.Equals(Symbol_NAMESPACE_MEMBER_INTRO))
				throw new SyntaxErrorException(CreateError(run, run.Stack[rule, 0]));
		}//ThrowErrorIfNotNamespaceMemberModifier()

		/// <summary>
		/// Every run built by CreateParseRun goes through this class. Its constructor runs the raw
		/// input through PrepareTokenizer, so the grammar only ever receives filtered tokens.
		/// </summary>
		private class CSharpParseRun : Parser.Parser.ParseRun
		{
			/// <summary>
			/// The last argument is forwarded to PrepareTokenizer as defineEnabled. In the
			/// CreateParseRun call it is the flag that says whether the run starts at the grammar's
			/// main initial state.
			/// </summary>
			public CSharpParseRun(Parser.Parser parser, Tokenizer input, bool catchComments, LRState initState, Symbol endSymbol, bool defineEnabled)
				: base(parser, PrepareTokenizer(input, catchComments, defineEnabled), catchComments, initState, endSymbol)
			{ }
		}

		/// <summary>
		/// Stack symbol for SAVE_CONTEXT. It snapshots the parser's CurrentContext when pushed and
		/// puts it back when popped, so that a context change made inside a construct is undone
		/// once that construct is reduced away.
		/// </summary>
		private class ContextMarkParseSymbol : ParseSymbol
		{
			/// <summary>
			/// Set in OnPushed. One snapshot is kept per marker instance, so nested markers restore
			/// their contexts in last-in, first-out order.
			/// </summary>
			private object savedContext;

			public ContextMarkParseSymbol(Symbol symbol, ParseRegion region, int regionStart, int regionEnd, ParseComment comment, bool empty)
				: base(symbol, region, regionStart, regionEnd, comment, empty)
			{ }

			/// <summary>
			/// The base hook runs first, and then the parser's current context is captured before
			/// OnContextSaved lets a subclass set up a new one.
			/// </summary>
			protected internal override void OnPushed(ParseRun run)
			{
				base.OnPushed(run);

				CSharpParser parser = (CSharpParser)run.Parser;
				// Captured before OnContextSaved is called, so a context that the hook installs is
				// not the one restored later.
				savedContext = parser.CurrentContext;
				parser.OnContextSaved(run);
			}

			/// <summary>
			/// Restores the context that was saved when this marker was pushed. It then calls
			/// OnContextRestored with the context that was current just before restoring.
			/// </summary>
			protected internal override void OnPopped(ParseRun run)
			{
				base.OnPopped(run);

				CSharpParser parser = (CSharpParser)run.Parser;
				// The outgoing context is read before the assignment, so the hook can still
				// inspect the context being discarded.
				object currentContext = parser.CurrentContext;
				parser.CurrentContext = savedContext;
				parser.OnContextRestored(currentContext, run);
			}
		}//ContextMarkParseSymbol class

		#region Parser launcher
		/// <summary>
		/// Runs the parser from the entry state that matches a kind of fragment. The stop symbol
		/// passed with it is the symbol that completes that fragment. Each Parse method reads its
		/// entry state through a static property, which waits for the grammar load.
		/// </summary>
		public class Launcher
		{
			/// <summary>
			/// Shared instance. The protected constructor allows subclasses but keeps others from
			/// creating new plain launchers.
			/// </summary>
			public static readonly CSharpParser.Launcher Default = new CSharpParser.Launcher();

			/// <summary>
			/// Protected so that subclasses can exist and override Launch to change how every Parse
			/// method starts the automaton.
			/// </summary>
			protected Launcher()
			{ }

			/// <summary>
			/// Starts from the grammar's main initial state with no stop symbol. In CreateParseRun,
			/// that state is the one that turns on preprocessor definitions.
			/// </summary>
			public bool ParseFile(CSharpParser parser, Tokenizer input)
			{
				// This null check has to happen here, before parser.Grammar is read. Launch checks
				// the parser again.
				if(parser == null)
					throw new ArgumentNullException("parser");
				return this.Launch(parser, input, parser.Grammar.InitLRState, null);
			}//ParseFile()

			public bool ParseExpression(CSharpParser parser, Tokenizer input)
			{
				return this.Launch(parser, input, CSharpParser.ExpressionInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.EXPRESSION));
			}//ParseExpression()

			public bool ParseBlock(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.BlockInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STATEMENT_LIST_SEPARATED));
			}//ParseBlock()

			public bool ParseExpressionExtended(CSharpParser parser, Tokenizer input) {
				return ParseExpressionExtended(parser, input, null);
			}
			/// <summary>
			/// The prefix symbols are fed in before the real input by PrefixTokenizer. The
			/// two-argument overload passes a null array.
			/// </summary>
			public bool ParseExpressionExtended(CSharpParser parser, Tokenizer input, params ParseSymbol[] prefixSymbols)
			{
				return this.Launch(parser, PrefixTokenizer.CreatePrefixedTokenizer(input, prefixSymbols), CSharpParser.ExpressionExtendedInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.EXPRESSION_EXT));
			}//ParseExpressionExtended()

			public bool ParseClassBody(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.ClassBodyInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.CLASS_MEMBER_DECLARATIONS_EXT));
			}//ParseClassBody()

			public bool ParseNamespaceBody(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.NamespaceBodyInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.NAMESPACE_BODY_CONTENT_STANDALONE));
			}//ParseNamespaceBody()

			public bool ParseTypeOrError(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeOrErrorInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_RECOVERED));
			}//ParseTypeOrError()

			public bool ParseType(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE));
			}//ParseType()

			public bool ParseNonArrayType(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.NonArrayTypeInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.NONARRAY_TYPE));
			}//ParseNonArrayType()

			public bool ParseExpressionOrError(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.ExpressionOrErrorInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.EXPRESSION_ERROR));
			}//ParseExpressionOrError()

			/// <summary>
			/// The input is wrapped so that it ends with the grammar's EXPLICIT_EOF symbol. That
			/// wrapper is then the tokenizer Launch checks and passes on.
			/// </summary>
			public bool ParseBaltieDirectCode(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, new EndOfInputTokenizer(input, CSharpParser.GetCSharpSymbol(SymbolConstants.EXPLICIT_EOF)),
					CSharpParser.BaltieDirectCodeInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.BALTIE_DIRECT_CODE));
			}//ParseBaltieDirectCode()
			public bool ParseStructDirectStmtsOrExpr(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectStmtsOrExprInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_STMTS_OR_EXPR));
			}
			public bool ParseStructDirectStmts(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectStmtsInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_STMTS));
			}
			public bool ParseStructDirectExpr(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectExprInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_EXPR));
			}
			public bool ParseStructDirectFor(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectForInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_FOR));
			}
			public bool ParseStructDirectForeach(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectForeachInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_FOREACH));
			}
			public bool ParseStructDirectCatch(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectCatchInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_CATCH));
			}
			public bool ParseStructDirectUsing(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructDirectUsingInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_DIRECT_USING));
			}
			public bool ParseStructCSharpExpr(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.StructCSharpExprInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.STRUCT_CSHARP_EXPR));
			}

			public bool ParseUnboundTypeName(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.UnboundTypeNameInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.UNBOUND_TYPE_NAME));
			}
			public bool ParseTypeArgumentListOpt(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeArgumentListOptInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_ARGUMENT_LIST_OPT));
			}
			public bool ParseTypeName(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeNameInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_NAME));
			}
			public bool ParseTypeOrVoid(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeOrVoidInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_OR_VOID));
			}
			public bool ParseLocalDeclarationDetect(CSharpParser parser, Tokenizer input) {
				return this.Launch(parser, input, CSharpParser.TypeOrVoidInitState, CSharpParser.GetCSharpSymbol(SymbolConstants.TYPE_OR_VOID));
			}

			/// <summary>
			/// Validates the arguments and then runs the parser. A null stop symbol is allowed, as
			/// ParseFile uses one. Each Parse method returns whatever StartAutomaton returns.
			/// </summary>
			protected virtual bool Launch(CSharpParser parser, Tokenizer tokenizer, LRState initState, Symbol stopSymbol)
			{
				if(parser == null)
					throw new ArgumentNullException("parser");
				if(tokenizer == null)
					throw new ArgumentNullException("tokenizer");
				if(initState == null)
					throw new ArgumentNullException("initState");
				// No run arguments are passed. StartAutomaton holds the parser's lock for the
				// whole run and builds a CSharpParseRun through CreateParseRun.
				return parser.StartAutomaton(tokenizer, initState, stopSymbol, null);
			}
		}//Launcher class
		#endregion
	}
}
