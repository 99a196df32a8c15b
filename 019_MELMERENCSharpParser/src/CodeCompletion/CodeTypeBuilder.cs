/*
 * Turns C# type text into type-literal objects for code completion. TypeBuildingCSharpParser
 * overrides the base parser's type-reference callbacks so each reduction yields an ITypeLiteral:
 * builtins for void and primitives, array, pointer and nullable wrappers around an inner literal,
 * a named literal from a GeneralName, and an error singleton during recovery. TypeNameBuilder,
 * TypeLiteralBuilder and CodeTypeBuilder each wrap a string in a tokenizer and run the shared
 * Launcher with a different entry point. Each captures its result in ReduceAction when one
 * particular rule reduces. On parse failure TypeNameBuilder returns null, while the other two
 * return the error literal.
 */
using System;
using System.Diagnostics;
using System.IO;

using MELMEREN.CSharpParser;
using MELMEREN.Parser;

using MELMEREN.CodeCompletion;
using MELMEREN.Tools;
using MELMEREN.XUtility;
using MELMEREN.Tools.Utility;

namespace MELMEREN.CSharpParser.CodeCompletion
{
    /// <summary>
    /// Reductions run bottom-up, so by the time an outer callback fires, its inner argument already
    /// holds an ITypeLiteral built by these same overrides; the casts below depend on that.
    /// </summary>
    public abstract class TypeBuildingCSharpParser : NameBuildingCSharpParser
    {
        protected override object OnTypeReference()
        {
            // Void
            return DefaultTypeLiteralBuiltin.Void;
        }

        protected override object OnTypeReference(PrimitiveType type)
        {
            // A PrimitiveType value without a case here throws InvalidOperationException instead
            // of producing the error literal.
            switch (type)
            {
                case PrimitiveType.Bool:
                    return DefaultTypeLiteralBuiltin.Bool;
                case PrimitiveType.Byte:
                    return DefaultTypeLiteralBuiltin.Byte;
                case PrimitiveType.Char:
                    return DefaultTypeLiteralBuiltin.Char;
                case PrimitiveType.Decimal:
                    return DefaultTypeLiteralBuiltin.Decimal;
                case PrimitiveType.Double:
                    return DefaultTypeLiteralBuiltin.Double;
                case PrimitiveType.Float:
                    return DefaultTypeLiteralBuiltin.Float;
                case PrimitiveType.Int:
                    return DefaultTypeLiteralBuiltin.Int;
                case PrimitiveType.Long:
                    return DefaultTypeLiteralBuiltin.Long;
                case PrimitiveType.Object:
                    return DefaultTypeLiteralBuiltin.Object;
                case PrimitiveType.SByte:
                    return DefaultTypeLiteralBuiltin.SByte;
                case PrimitiveType.Short:
                    return DefaultTypeLiteralBuiltin.Short;
                case PrimitiveType.String:
                    return DefaultTypeLiteralBuiltin.String;
                case PrimitiveType.UInt:
                    return DefaultTypeLiteralBuiltin.UInt;
                case PrimitiveType.ULong:
                    return DefaultTypeLiteralBuiltin.ULong;
                case PrimitiveType.UShort:
                    return DefaultTypeLiteralBuiltin.UShort;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The dim value is passed to DefaultTypeLiteralArray unchanged. For "int[]" the element is
        /// the Int builtin that the primitive overload produced earlier.
        /// </summary>
        protected override object OnTypeReference(object elementType, int dim)
        {
            // ArrayType
            // : 	TYPE '[' ']' (^TYPE '[' ']')*
            // ;
            return new DefaultTypeLiteralArray(dim, (ITypeLiteral)elementType);
        }

        protected override object OnTypeReferenceTypeName(object typeName)
        {
            // QualifiedType
            // | 	(^TYPE_NAME)=> TYPE_NAME
            // ;
            return new DefaultTypeLiteralName((GeneralName)typeName);
        }

        /// <summary>
        /// A parenthesized type builds no wrapper here; whatever the base implementation returns is
        /// passed upward.
        /// </summary>
        protected override object OnTypeReference(object expression)
        {
            // QualifiedType
            // | 	(^TYPE_NAME)=> '(' TYPE_OR_VOID ')' -> TYPE_OR_VOID
            // ;
            return base.OnTypeReference(expression);
        }

        protected override object OnTypeReferencePointer(object referentType)
        {
            // | 	TYPE '*'
            // ;
            return new DefaultTypeLiteralPointer((ITypeLiteral)referentType);
        }

        protected override object OnTypeReferenceNullable(object underlyingType)
        {
            // | 	TYPE '?'
            // ;
            return new DefaultTypeLiteralNullable((ITypeLiteral)underlyingType);
        }

        /// <summary>
        /// Every error reduction yields the same shared instance.
        /// </summary>
        protected override object OnTypeReferenceError()
        {
            // QualifiedType     (Recovering)
            // : 	ERROR RECOVERY SET
            return DefaultTypeLiteralError.Instance;
        }
    }

    /// <summary>
    /// Parses a type name into a GeneralName.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class TypeNameBuilder
    {
        [DebuggerStepThrough]
        public static GeneralName Parse(string typeName)
        {
            // A null argument throws, whereas text that fails to parse returns null.
            if (typeName == null)
                throw new ArgumentNullException("typeName");

            Parser parser = new Parser();
            CSharpTokenizer tokenizer = new CSharpTokenizer(
                new ScannerReader(new StringReader(typeName)));
            // Uses the ParseTypeOrError entry point; a false result means the text was not a
            // parsable type.
            if (!CSharpParser.Launcher.Default.ParseTypeOrError(parser, tokenizer))
                return null;

            // Result is set only when TYPE_NAME reduces, so a successful parse that never reduces
            // that rule still returns null.
            return parser.Result;
        }

        /// <summary>
        /// A private constructor leaves the static Parse method as the only way in.
        /// </summary>
        TypeNameBuilder() { }

        [DebuggerStepThrough]
        private class Parser : TypeBuildingCSharpParser
        {
            private GeneralName result;
            public GeneralName Result { get { return result; } }

            protected override void ReduceAction(Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
            {
                // The inherited reduction runs before lhsSymbol.Data is read.
                base.ReduceAction(run, rule, lhsSymbol);
                // If TYPE_NAME reduces more than once, each reduction overwrites result, so the
                // last one wins.
                switch ((RuleConstants)rule.RuleIndex)
                {
                    case RuleConstants.TYPE_NAME:
                        // TypeName
                        // : 	UnaliasedTypeName
                        // ;
                        this.result = (GeneralName)lhsSymbol.Data;
                        break;
                }
            }
        }
    }

    [DebuggerStepThrough]
    public class TypeLiteralBuilder
    {
        [DebuggerStepThrough]
        public static ITypeLiteral Parse(string type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            Parser parser = new Parser();
            CSharpTokenizer tokenizer = new CSharpTokenizer(
                new ScannerReader(new StringReader(type)));
            // ParseTypeOrVoid also accepts "void". Unlike TypeNameBuilder, failure here returns
            // the error literal rather than null.
            if (!CSharpParser.Launcher.Default.ParseTypeOrVoid(parser, tokenizer))
                return DefaultTypeLiteralError.Instance;

            return parser.Result;
        }

        [DebuggerStepThrough]
        private class Parser : TypeBuildingCSharpParser
        {
            /// <summary>
            /// Starts as the error literal, so a parse that never reduces TYPE_OR_VOID still
            /// returns the error literal rather than null.
            /// </summary>
            private ITypeLiteral result = DefaultTypeLiteralError.Instance;
            public ITypeLiteral Result { get { return result; } }

            protected override void ReduceAction(Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
            {
                base.ReduceAction(run, rule, lhsSymbol);
                switch ((RuleConstants)rule.RuleIndex)
                {
                    // Both grammar alternatives for a type-or-void carry the finished literal in
                    // lhsSymbol.Data.
                    case RuleConstants.TYPE_OR_VOID:
                    case RuleConstants.TYPE_OR_VOID2:
                        this.result = (ITypeLiteral)lhsSymbol.Data;
                        break;
                }
            }
        }
    }

    public class CodeTypeBuilder : TypeBuildingCSharpParser
    {
        /// <summary>
        /// There is no null check; a null string reaches StringReader, which throws
        /// ArgumentNullException.
        /// </summary>
        public static ITypeLiteral ParseType(string type)
        {
            CodeTypeBuilder builder = new CodeTypeBuilder();
            if (!CSharpParser.Launcher.Default.ParseTypeOrError(builder, new CSharpTokenizer(new ScannerReader(new StringReader(type)))))
                return DefaultTypeLiteralError.Instance;

            return builder.ResultType;
        }

        /// <summary>
        /// Holds the last captured type. It stays the error literal until a recovery rule reduces.
        /// </summary>
        private ITypeLiteral resultType = DefaultTypeLiteralError.Instance;

        public ITypeLiteral ResultType
        {
            get { return this.resultType; }
        }

        /// <summary>
        /// Without this call, a reused builder keeps the previous parse's type until a new
        /// TYPE_RECOVERED reduction overwrites it.
        /// </summary>
        public void ResetResultType()
        {
            this.resultType = DefaultTypeLiteralError.Instance;
        }

        #region ParserToAstConverter Implementation

        protected override void ReduceAction(MELMEREN.Parser.Parser.ParseRun run, Rule rule, ParseSymbol lhsSymbol)
        {
            base.ReduceAction(run, rule, lhsSymbol);
            switch ((RuleConstants)rule.RuleIndex)
            {
                // Both the normal and the error-recovered alternatives store their literal, so a
                // recovered parse yields whatever literal the reduction produced.
                case RuleConstants.TYPE_RECOVERED:
                case RuleConstants.TYPE_RECOVERED_ERROR:
                    this.resultType = (ITypeLiteral)lhsSymbol.Data;
                    break;
                default:
                    break;
            }
        }

        #endregion
    }
}
