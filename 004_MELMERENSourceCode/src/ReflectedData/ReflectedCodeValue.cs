/*
 * Provides the one code value that every reflected Method returns from Code, together with a
 * generator for it. Both objects are created on first access through their Instance properties and
 * reused afterwards. When the writer's language is C#, the generator writes only a semicolon, so a
 * reflected method comes out as a declaration with no body; for any other language it writes
 * nothing.
 */
using System.Diagnostics.CodeAnalysis;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData
{
    internal class ReflectedCodeValue: LanguageEntity, ICodeValue, ICode
    {
        static ICodeValue instance;
        /// <summary>
        /// The shared instance has no parent entity, since it is not owned by any one method.
        /// </summary>
        private ReflectedCodeValue(): base(null)
        {
        }
        public bool IsEmpty { get{ return false; } }
        public static ICodeValue Instance { get{ return instance ?? (instance = new ReflectedCodeValue()); } }

        public ICode Value { get{ return this; } set{ BuildReadOnlyException(); } }
        public event ChangeEventHandler ValueChanged { add{} remove{} }

        protected override void DemandAttributes(object attributes)
        {}

        public ICodeGenerator CreateCodeGenerator()
        {
            return ReflectedCodeGenerator.Instance;
        }

        class ReflectedCodeGenerator: ICodeGenerator
        {
            static ICodeGenerator instance;
            private ReflectedCodeGenerator()
            {
            }

            public static ICodeGenerator Instance { get{ return instance ?? (instance = new ReflectedCodeGenerator()); } }

            public void Generate(IContainerGenerator containerGenerator, IGenerator generator, GeneratorWriter writer,
                ICode graph, ParserErrorHandler parserErrorHandler, ScopeType scopeType)
            {
                if (writer.Language == LanguageManager.CSharpLanguage)
                    writer.Write(";");
            }
        }
    }
}
