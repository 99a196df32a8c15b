/*
 * Base implementation of ILanguage that leaves compiler, generator, formatter and builtin-type
 * creation to subclasses and supplies the shared naming helpers. ComposeFullName climbs a code
 * object's Parent chain recursively and joins the names with NamespaceSeparator. The Format
 * methods hand types and names to MELMEREN.CodeCompletion.Utility.Format together with this
 * language's BuiltinTypes. Keyword checks read one static collection, so IsKeyword and
 * ValidateIdentifierName depend on whatever has been added to it.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Specialized;
using System.IO;

using MELMEREN.CodeCompletion;
using MELMEREN.CSharpParser.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode.Languages
{
    [Serializable]
    public abstract class AbstractLanguage : ILanguage
    {
        public abstract string CompilerName
        {
            get;
        }

        public string[] Keywords
        {
            get
            {
                // Returns a fresh copy, so a caller that edits the array leaves the shared
                // collection unchanged.
                string[] a = new string[keywords.Count];
                keywords.CopyTo(a, 0);
                return a;
            }
        }

        /// <summary>
        /// Static, so one collection is shared by every subclass of AbstractLanguage; keywords
        /// added for one language are visible to all of them.
        /// </summary>
        protected static StringCollection keywords = new StringCollection();

        public abstract string Name
        {
            get;
        }

        public abstract string DefaultFileNameExtension
        {
            get;
        }

        public abstract IGenerator CreateGenerator(TextWriter outStream);

        public abstract IGenerator CreateGenerator(Stream outStream);

        public abstract IGenerator CreateGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler);

        public abstract IGenerator CreateGenerator(Stream outStream, ParserErrorHandler parserErrorHandler);

        public abstract ILanguageFormatter CreateFormatter();

        public abstract ISourceCodeCompiler CreateCompiler();

        public abstract IBuiltinTypes BuiltinTypes
        {
            get;
        }

        public virtual string ComposeFullName(ICodeObject obj)
        {
            // A type declaration's own FullName is taken as complete, which also ends the
            // recursion from a member up to its type; e.g. member Run inside a type with FullName
            // A.B becomes A.B.Run.
            if (obj is TypeDeclaration)
                return ((TypeDeclaration)obj).FullName;

            if (obj is IHasName)
            {
                string name = null;

                // An explicitly implemented member gets the resolved interface name, as
                // Utility.Format renders it, in front of its own name, joined with a literal '.',
                // e.g. IFoo.Run.
                if (obj is IExplicitInterfaceImplementation &&
                    ((IExplicitInterfaceImplementation)obj).ExplicitImplementingInterface)
                {
                    ICodeCompletionObjectResolution interfaceResolution =
                        ((IExplicitInterfaceImplementation)obj).ExplicitInterface.
                        CodeCompletionResolve();

                    ObjectResolutionItem item = interfaceResolution.Representant;

                    GeneralName gn = MELMEREN.CodeCompletion.Utility.BuildTypeName(
                        item.Object, true, false);

                    name = MELMEREN.CodeCompletion.Utility.Format(gn, true, true, null, true) +
                            '.' + ((IHasName)obj).Name.Value;

                }
                else
                {
                    name = ((IHasName)obj).Name.Value;
                }

                // Recurses into a named parent; a root namespace contributes nothing, so top-level
                // names carry no prefix. Every level is joined with NamespaceSeparator;
                // TypeSeparator is not used here.
                if (obj.Parent is IHasName && !(obj.Parent is IRootNamespace))
                {
                    name = ComposeFullName(obj.Parent) + this.NamespaceSeparator + name;
                }

                return name;
            }

            // Objects that are neither type declarations nor named yield an empty string.
            return String.Empty;
        }

        public virtual string ComposeFullName(ICodeCompletionObject ccObject)
        {
            // Unlike FormatName, this passes no BuiltinTypes to Format.
            GeneralName gn = MELMEREN.CodeCompletion.Utility.BuildTypeOrMemberName(ccObject, true, false);

            return MELMEREN.CodeCompletion.Utility.Format(gn, true, true, null, true);
        }

        public virtual string FormatType(ITypeLiteral type)
        {
            return MELMEREN.CodeCompletion.Utility.Format(type, true, this.BuiltinTypes);
        }

        public virtual string FormatTypeShort(ITypeLiteral type)
        {
            return MELMEREN.CodeCompletion.Utility.Format(type, false, this.BuiltinTypes);
        }

        public virtual string FormatName(GeneralName name)
        {
            return MELMEREN.CodeCompletion.Utility.Format(name, true, true, this.BuiltinTypes, true);
        }

        public virtual string FormatNameShort(GeneralName name)
        {
            return MELMEREN.CodeCompletion.Utility.Format(name, false, false, this.BuiltinTypes, true);
        }

        public virtual ITypeLiteral ParseType(string type)
        {
            return TypeLiteralBuilder.Parse(type);
        }

        public virtual string NamespaceSeparator
        {
            get
            {
                return ".";
            }
        }

        public virtual char TypeSeparator
        {
            get
            {
                return '.';
            }
        }


        public virtual bool IsKeyword(string name)
        {
            // Case-sensitive, because StringCollection.Contains uses string equality.
            return keywords != null && keywords.Contains(name);
        }

        public virtual bool ValidateIdentifierName(string name)
        {
            // Only null, empty and keyword names are rejected; the characters of the name are not
            // checked.
            if (name != null && name.Length != 0 && !this.IsKeyword(name))
                return true;
            else
                return false;
        }

        public virtual bool IsSameIndentifier(string a, string b)
        {
            // Ordinal, case-sensitive comparison; a subclass can override this for other case
            // rules.
            return a == b;
        }
    }
}
