/*
 * Turns a parsed code model (namespaces, types, members, XML documentation and attributes) into C#
 * source text written through the inherited writer. Generation is recursive. The root namespace
 * walks its members, type declarations dispatch to class, delegate or enumeration output, and
 * classes walk their members through the per-kind methods here. Each emitted piece is wrapped in a
 * writer.BeginObject/EndObject pair naming the model object it came from, and every method keeps
 * these pairs balanced. Container generators collect output that the code generators defer, and
 * are flushed after each member and before a scope closes. Keyword text for modifiers and raw
 * values comes from a C# language formatter held per instance.
 */
using System;
using System.Globalization;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using System.IO;
using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode.Languages
{
    /// <summary>
    /// Source code generator for C#.
    /// </summary>
    internal sealed class CSharpGenerator
        : AbstractGenerator
    {

        /// <summary>
        /// One formatter per generator instance, taken from the C# language. It supplies the
        /// keyword text for access, virtuality, field, inheritance and parameter-access modifiers,
        /// attribute targets, and raw parameter values.
        /// </summary>
        private ILanguageFormatter formatter = LanguageManager.CSharpLanguage.CreateFormatter();
        /// <summary>
        /// Prefix written at the start of every line of a generated documentation comment when
        /// writeComment is true. It includes the trailing space.
        /// </summary>
        const string documentationComment = "/// ";

        /// <summary>
        /// True only for a non-null code object implementing IExternCode. GenerateMethod uses it to
        /// add "extern " and to end the declaration with ";" instead of a body.
        /// </summary>
        private static bool IsExternCode(ICode code)
        {
            if(code == null)
                return false;
            if(code is IExternCode == false)
                return false;
            return true;
        }

        /// <summary>
        /// Each constructor only forwards to the base class. The overloads taking a TextWriter or
        /// Stream pass the C# language explicitly, while the GeneratorWriter overloads leave that
        /// to the base.
        /// </summary>
        public CSharpGenerator(GeneratorWriter generatorWriter, ParserErrorHandler parserErrorHandler)
            : base(generatorWriter, parserErrorHandler)
        {}

        public CSharpGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler)
            : base(LanguageManager.CSharpLanguage, outStream, parserErrorHandler)
        {}

        public CSharpGenerator(Stream outStream, ParserErrorHandler parserErrorHandler)
            : base(LanguageManager.CSharpLanguage, outStream, parserErrorHandler)
        {}

        public CSharpGenerator(GeneratorWriter generatorWriter)
            : base(generatorWriter)
        {}

        public CSharpGenerator(TextWriter outStream)
            : base(LanguageManager.CSharpLanguage, outStream)
        {}

        public CSharpGenerator(Stream outStream)
            : base(LanguageManager.CSharpLanguage, outStream)
        {}

        /// <summary>
        /// Writes "unsafe " only when the member reports IsUnsafeMember true. A null argument
        /// writes nothing, so callers need not check it.
        /// </summary>
        public override void GenerateUnsafeModifier(IHasUnsafeMember typeDecl)
        {
            if(typeDecl == null) return;
            if(typeDecl.IsUnsafeMember.Value)
            {
                this.writer.Write("unsafe ");
            }
        }

        /// <summary>
        /// Emits a whole compilation unit in this order: imports, then assembly-level attributes,
        /// then each member. One container generator is shared by the whole tree and flushed once
        /// at the end.
        /// </summary>
        public override void GenerateRootNamespace(IRootNamespace ns)
        {
            this.writer.BeginObject(ns);
            GenerateImports(ns.Imports);

            GenerateAttributes(ns);

            ContainerGenerator containerGenerator = new ContainerGenerator();
            // The flag puts one blank line between consecutive namespace members but none before
            // the first.
            bool prevhadnewline = false;
            foreach(INamespaceMember nm in ns.Members)
            {
                if(prevhadnewline) {
                                      this.writer.WriteLine();
                                      prevhadnewline = false;   
                                  }
                // Only nested namespaces, type declarations and direct content are valid here. Any
                // other member kind aborts generation with InvalidOperationException.
                if(nm is INestedNamespace)
                    GenerateNestedNamespace(containerGenerator, (INestedNamespace)nm);
                else if(nm is ITypeDeclaration)
                    GenerateTypeDeclaration(containerGenerator,(ITypeDeclaration)nm);
                else if(nm is IDirectContent)
                    GenerateDirectCode(containerGenerator, (IDirectContent)nm);
                else
                    throw new InvalidOperationException();
                prevhadnewline = true;
            }
            // Deferred output collected while the members were generated is written only now,
            // after the last member.
            containerGenerator.Flush(this.writer);

            this.writer.EndObject();
        }

        /// <summary>
        /// Writes "namespace Name", opens a scope, and then emits the imports and members with the
        /// same blank-line rule as the root. The caller's container generator is reused and not
        /// flushed here; the root flushes it.
        /// </summary>
        public override void GenerateNestedNamespace(IContainerGenerator containerGenerator, INestedNamespace ns)
        {
            this.writer.BeginObject(ns);
            GenerateAttributes(ns);
            this.writer.Write("namespace ");
            GenerateStringValue(ns.Name);
            this.writer.GenerateOpenScope(ScopeType.Namespace);
            // A blank line follows the opening brace only when imports follow. GenerateImports
            // adds its own trailing blank line.
            if(ns.Imports.Count > 0)
                this.writer.WriteLine();

            GenerateImports(ns.Imports);

            bool prevhadnewline = false;
            foreach(INamespaceMember nm in ns.Members)
            {
                if(prevhadnewline) {
                                      this.writer.WriteLine();
                                      prevhadnewline = false;   
                                   }
                if(nm is INestedNamespace)
                    GenerateNestedNamespace(containerGenerator, (INestedNamespace)nm);
                else if(nm is ITypeDeclaration)
                    GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)nm);
                else if(nm is IDirectContent)
                    GenerateDirectCode(containerGenerator, (IDirectContent)nm);
                else
                    throw new InvalidOperationException();
                prevhadnewline = true;
            }

            this.writer.GenerateCloseScope(ScopeType.Namespace);
            this.writer.EndObject();
        }

        /// <summary>
        /// Direct content is emitted through the normal code-value path with ScopeType.Unknown, so
        /// no braces are opened around it.
        /// </summary>
        public override void GenerateDirectCode(IContainerGenerator containerGenerator, IDirectContent directContent)
        {
            this.writer.BeginObject(directContent);
            GenerateCodeValue(containerGenerator, directContent.DirectCodeValue, ScopeType.Unknown);
            this.writer.EndObject();
        }

        /// <summary>
        /// XML documentation is written first, under its own BeginObject/EndObject for the
        /// declaration, so it lands above any attributes and modifiers.
        /// </summary>
        public override void GenerateTypeDeclaration(IContainerGenerator containerGenerator, ITypeDeclaration typeDecl)
        {
            if(typeDecl is IXmlDocInfo)
            {
                this.writer.BeginObject(typeDecl);
                GenerateDocumentation(typeDecl as IXmlDocInfo, true);
                this.writer.EndObject();
            }

            // Unlike the namespace loop, an unrecognised declaration kind does not throw. It is
            // written out as a single "// Unknown type declaration (Name)" line.
            if(typeDecl is IClass)
                GenerateClass(containerGenerator, (IClass)typeDecl);
            else if(typeDecl is IDelegate)
                GenerateDelegate(containerGenerator, (IDelegate)typeDecl);
            else if(typeDecl is IEnumeration)
                GenerateEnumeration(containerGenerator, (IEnumeration)typeDecl);
            else
                this.writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "// Unknown type declaration ({0})", typeDecl.Name.Value));
        }

        /// <summary>
        /// Writes the header for a class, struct or interface, then the body. Members go through a
        /// fresh classContainerGenerator that is flushed before the closing brace, so deferred
        /// member output stays inside this type.
        /// </summary>
        public override void GenerateClass(IContainerGenerator containerGenerator, IClass typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAccessModifierValue(typeDecl.Access);
            GenerateHidingAllowed(typeDecl.IsHiding);

            var classContainerGenerator = new ContainerGenerator();
            // Only the Class stereotype writes an inheritance modifier or a base type. Structures
            // and interfaces list only their implemented interfaces. Any other stereotype throws
            // NotImplementedException.
            switch(typeDecl.ClassType.Value)
            {
                case ClassStereotype.Class:
                    GenerateInheritanceModifierValue(typeDecl.Inheritance);
                    this.writer.Write("class ");
                    GenerateStringValue(typeDecl.Name);
                    // A base list is written only when a base type is assigned or at least one
                    // interface exists. For example, a base Foo with IBar gives " : Foo, IBar".
                    if(typeDecl.BaseType.IsAssigned || typeDecl.ImplementedInterfaces.Count > 0)
                    {
                        this.writer.Write(" : ");
                        GenerateTypeReference(typeDecl.BaseType, string.Empty);
                        // The flag starts true only if the base type was assigned, so a class with
                        // interfaces alone gets no leading comma before the first one.
                        bool hasWrittenSomething = typeDecl.BaseType.IsAssigned;
                        foreach(ITypeReference reference in typeDecl.ImplementedInterfaces)
                        {
                            if (hasWrittenSomething)
                                this.writer.Write(", ");
                            GenerateTypeReference(reference, string.Empty);
                            hasWrittenSomething = true;
                        }
                    }
                    this.writer.GenerateOpenScope(ScopeType.Class);

                    // A class model that is also an ICustomClassGenerator emits its own extra
                    // content first. It receives the outer container generator, not the
                    // class-level one.
                    if(typeDecl is ICustomClassGenerator)
                        ((ICustomClassGenerator)typeDecl).PerformGeneration(containerGenerator, this.writer, this, parserErrorHandler);

                    GenerateCompoundTypeDeclaration(classContainerGenerator, typeDecl);
                    classContainerGenerator.Flush(this.writer);
                    this.writer.GenerateCloseScope(ScopeType.Class);
                    break;
                case ClassStereotype.Structure:
                    this.writer.Write("struct ");
                    GenerateStringValue(typeDecl.Name);
                    if(typeDecl.ImplementedInterfaces.Count > 0)
                    {
                        this.writer.Write(" : ");
                        // Struct and interface base lists hold only interfaces, so the comma flag
                        // always starts false.
                        bool hasWrittenSomething = false;
                        foreach(ITypeReference reference in typeDecl.ImplementedInterfaces)
                        {
                            if(hasWrittenSomething)
                                this.writer.Write(", ");
                            GenerateTypeReference(reference, string.Empty);
                            hasWrittenSomething = true;
                        }
                    }
                    this.writer.GenerateOpenScope(ScopeType.Structure);
                    GenerateCompoundTypeDeclaration(classContainerGenerator, typeDecl);
                    classContainerGenerator.Flush(this.writer);
                    this.writer.GenerateCloseScope(ScopeType.Structure);
                    break;
                case ClassStereotype.Interface:
                    this.writer.Write("interface ");
                    GenerateStringValue(typeDecl.Name);
                    if(typeDecl.ImplementedInterfaces.Count > 0)
                    {
                        this.writer.Write(" : ");
                        bool hasWrittenSomething = false;
                        foreach(ITypeReference reference in typeDecl.ImplementedInterfaces)
                        {
                            if(hasWrittenSomething)
                                this.writer.Write(", ");
                            GenerateTypeReference(reference, string.Empty);
                            hasWrittenSomething = true;
                        }
                    }
                    this.writer.GenerateOpenScope(ScopeType.Interface);
                    GenerateCompoundTypeDeclaration(classContainerGenerator, typeDecl);
                    classContainerGenerator.Flush(this.writer);
                    this.writer.GenerateCloseScope(ScopeType.Interface);
                    break;
                default:
                    throw new NotImplementedException();
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// The constructor name is taken from the parent declaration, which must implement
        /// IHasName; the cast throws otherwise. An optional " : base(...)" or " : this(...)"
        /// initializer follows the parameter list.
        /// </summary>
        public override void GenerateConstructor(IContainerGenerator containerGenerator, IConstructor typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            GenerateAccessModifierValue(typeDecl.Access);
            GenerateStringValue(((IHasName)typeDecl.Parent).Name);
            GenerateFormalParameters(typeDecl.FormalParameters);
            if(typeDecl.SuperCall.Value != SuperCall.None)
            {
                this.writer.BeginObject(typeDecl.SuperCall);
                // Only Base and Chained are handled here. Any other non-None value throws
                // ArgumentOutOfRangeException.
                switch(typeDecl.SuperCall.Value)
                {
                    case SuperCall.Base:
                        this.writer.Write(" : base");
                        break;
                    case SuperCall.Chained:
                        this.writer.Write(" : this");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                this.writer.EndObject();
                this.writer.Write("(");

                // Arguments are comma-separated. Two arguments x and y produce "(x, y)", and an
                // empty argument list still produces "()".
                bool first = true;
                foreach(IPositionalParameter parameter in typeDecl.SuperConstructorArgs)
                {
                    if(first == false)
                        this.writer.Write(", ");
                    GeneratePositionalParameter(parameter);
                    first = false;
                }
                this.writer.Write(")");
            }

            GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Constructor);
            this.writer.EndObject();
        }

        /// <summary>
        /// Always writes "public static", an optional "unsafe ", the type and "operator ".
        /// Everything after that, including the operator symbol and parameters, comes from the code
        /// value.
        /// </summary>
        public override void GenerateOperator(IContainerGenerator containerGenerator, IOperator typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            this.writer.Write("public static ");
            GenerateUnsafeModifier(typeDecl);
            GenerateTypeReference(typeDecl.Type);
            this.writer.Write("operator ");
            GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Operator);
            this.writer.EndObject();
        }

        /// <summary>
        /// Emits the members of a class, struct or interface in model order. The member kind
        /// decides which generator runs and whether it runs at all in an interface. The container
        /// generator is flushed after every member, so deferred output stays next to the member
        /// that produced it.
        /// </summary>
        void GenerateCompoundTypeDeclaration(ContainerGenerator containerGenerator, IClass typeDecl)
        {
            bool hasInterface = typeDecl.IsInterface;

            // Remembers the previous member so the blank-line rule can tell the first member apart
            // from the rest.
            ITypeMember prevMember = null;

            foreach(ITypeMember typeMember in typeDecl.Members)
            {
                {
                    // Before each member a blank line is written if it is the first member, or if
                    // the type is not an interface and the member is not a field. Consecutive
                    // fields, and all interface members after the first, are therefore stacked
                    // without blank lines. Direct content is left to its own branch below.
                    if (prevMember == null || ((!typeDecl.IsInterface && typeMember is IField == false)))
                    {
                        if (typeMember is IDirectContent == false)
                        {
                            this.writer.WriteLine();
                        }
                    }
                }

                // Nested types are emitted only outside interfaces. The flush and prevMember
                // update still run when a type is skipped, and continue avoids the documentation
                // step below, since GenerateTypeDeclaration writes its own.
                if(typeMember is ITypeDeclaration)
                {
                    if(hasInterface == false)
                        GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)typeMember);
                    containerGenerator.Flush(this.writer);
                    prevMember = typeMember;
                    continue;
                }

                // Documentation for the member is written before the member itself, under a
                // BeginObject/EndObject pair of its own.
                if(typeMember is IXmlDocInfo)
                {
                    this.writer.BeginObject(typeMember);
                    GenerateDocumentation(typeMember as IXmlDocInfo, true);
                    this.writer.EndObject();
                }

                // A static constructor is written as "static Name()" followed by its body, using
                // the enclosing type's name. Interfaces skip it.
                if(typeMember is ITypeConstructor)
                {
                    if(hasInterface == false)
                    {
                        this.writer.BeginObject(typeMember);
                        this.writer.Write("static ");
                        GenerateStringValue(typeDecl.Name);
                        this.writer.Write("()");
                        GenerateCodeValue(containerGenerator, ((ITypeConstructor)typeMember).Code ,ScopeType.TypeConstructor);
                        this.writer.EndObject();
                    }
                }
                else if(typeMember is IConstructor)
                {
                    if(hasInterface == false)
                        GenerateConstructor(containerGenerator, (IConstructor)typeMember);
                }
                else if(typeMember is IDestructor)
                {
                    // A destructor is emitted only for non-interface types that report IsClass, so
                    // structs never get one.
                    if(hasInterface == false && typeDecl.IsClass)
                        GenerateDestructor(containerGenerator, (IDestructor)typeMember);
                }
                else if(typeMember is IOperator)
                {
                    if(hasInterface == false)
                        GenerateOperator(containerGenerator, (IOperator)typeMember);
                }
                else if(typeMember is IField)
                {
                    if(hasInterface == false)
                        GenerateField(containerGenerator, (IField)typeMember);
                }
                else if(typeMember is IMethod)
                    GenerateMethod(containerGenerator, (IMethod)typeMember, hasInterface);
                else if(typeMember is IProperty)
                    GenerateProperty(containerGenerator, (IProperty)typeMember, hasInterface);
                else if(typeMember is IEvent)
                    GenerateEvent(containerGenerator, (IEvent)typeMember, hasInterface);
                else if(typeMember is IIndexer)
                    GenerateIndexer(containerGenerator, (IIndexer)typeMember, hasInterface);
                else if(typeMember is IDirectContent)
                {
                    // Direct content is written only when its value exists and is not empty. An
                    // empty block adds neither text nor a blank line.
                    var directCodeValue = ((IDirectContent) typeMember).DirectCodeValue;
                    if (directCodeValue != null && directCodeValue.Value != null && !directCodeValue.Value.IsEmpty)
                    {
                        if (prevMember == null || ((!typeDecl.IsInterface && typeMember is IField == false)))
                        {
                            this.writer.WriteLine(); 
                        }
                        GenerateDirectCode(containerGenerator, (IDirectContent)typeMember);
                    }
                }

                containerGenerator.Flush(this.writer);
                prevMember = typeMember;
            }
        }

        /// <summary>
        /// Writes "~Name()" with the name taken from the parent declaration, then the destructor
        /// body. A null destructor writes nothing, including no BeginObject.
        /// </summary>
        public override void GenerateDestructor(IContainerGenerator containerGenerator, IDestructor typeDecl)
        {
            if(typeDecl == null) return;
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            this.writer.BeginObject(((IHasName)typeDecl.Parent).Name);
            this.writer.Write("~" + ((IHasName)typeDecl.Parent).Name.Value);
            this.writer.EndObject();
            this.writer.Write("()");
            GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Destructor);
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes a single-line declaration in this order: attributes, access, unsafe, new,
        /// "delegate", return type, name and parameters, ending with ";". For example: "public
        /// delegate void Handler(int x);".
        /// </summary>
        public override void GenerateDelegate(IContainerGenerator containerGenerator, IDelegate typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            GenerateAccessModifierValue(typeDecl.Access);
            GenerateUnsafeModifier(typeDecl);
            GenerateHidingAllowed(typeDecl.IsHiding);
            this.writer.Write("delegate ");
            GenerateTypeReference(typeDecl.ReturnType);
            GenerateStringValue(typeDecl.Name);
            GenerateFormalParameters(typeDecl.FormalParameters);
            this.writer.WriteLine(";");
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes one using directive per import. An import with a non-empty alias becomes "using
        /// Alias = Namespace;". A blank line follows the block only when at least one import was
        /// written.
        /// </summary>
        public override void GenerateImports(IImportedNamespaceCollection imports)
        {
            this.writer.BeginObject(imports);
            bool justWritenRow = false;
            foreach(IImportedNamespace import in imports)
            {
                this.writer.Write("using ");
                if(import.AliasName.Value.Length > 0)
                    this.writer.Write(import.AliasName.Value + " = ");
                this.writer.WriteLine(import.NamespaceName.Value + ";");
                justWritenRow = true;
            }
            if(justWritenRow)
                this.writer.WriteLine();
            this.writer.EndObject();
        }

        /// <summary>
        /// In interface mode only new, unsafe, "event", the delegate type and the name are written.
        /// Otherwise access, static and virtuality modifiers are added as well.
        /// </summary>
        public override void GenerateEvent(IContainerGenerator containerGenerator, IEvent typeDecl, bool interfaceOnly)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            if(interfaceOnly)
            {
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateUnsafeModifier(typeDecl);
                this.writer.Write("event ");
                GenerateTypeReference(typeDecl.DelegateType);
                GenerateStringValue(typeDecl.Name);
                this.writer.WriteLine(";");
            }
            else
            {
                // An explicitly implemented event gets no access modifier. The interface name
                // followed by "." is written before the event name, for example "event
                // EventHandler IFoo.Changed;".
                bool hasExternal = typeDecl.ExplicitInterface.IsAssigned;
                if(hasExternal == false)
                    GenerateAccessModifierValue(typeDecl.Access);
                GenerateUnsafeModifier(typeDecl);
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateInstance(typeDecl.Scope);
                GenerateVirtualityModifierValue(typeDecl.Linkage);
                this.writer.Write("event ");
                GenerateTypeReference(typeDecl.DelegateType);
                if(hasExternal)
                    GenerateTypeReference(typeDecl.ExplicitInterface, ".");
                GenerateStringValue(typeDecl.Name);
                this.writer.WriteLine(";");
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// Builds "Type this[ params ]" followed by accessors. In interface mode the accessors are
        /// written inline as "{get; set; }" with no bodies, and only the declared ones appear.
        /// </summary>
        public override void GenerateIndexer(IContainerGenerator containerGenerator, IIndexer typeDecl, bool interfaceOnly)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            if(interfaceOnly)
            {
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateUnsafeModifier(typeDecl);
                GenerateTypeReference(typeDecl.Type);
                this.writer.Write(" this[ ");
                GenerateFormalParametersWithoutParenthesis(typeDecl.FormalParameters);
                this.writer.Write(" ] {");
                if(typeDecl.GetAccessor.IsDeclared.Value == true)
                    this.writer.Write("get; ");
                if(typeDecl.SetAccessor.IsDeclared.Value == true)
                    this.writer.Write("set; ");
                this.writer.WriteLine("}");
            }
            else
            {
                // With an explicit interface the access modifier is dropped, and the interface
                // name plus "." goes between the type and "this".
                bool hasExternal = typeDecl.ExplicitInterface.IsAssigned;
                if(hasExternal == false)
                    GenerateAccessModifierValue(typeDecl.Access);
                GenerateUnsafeModifier(typeDecl);
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateInstance(typeDecl.Scope);
                GenerateVirtualityModifierValue(typeDecl.Linkage);
                GenerateTypeReference(typeDecl.Type);
                if(hasExternal)
                    GenerateTypeReference(typeDecl.ExplicitInterface, ".");
                this.writer.Write("this[ ");
                GenerateFormalParametersWithoutParenthesis(typeDecl.FormalParameters);
                this.writer.Write(" ]");
                this.writer.GenerateOpenScope(ScopeType.Indexer);
                // Abstract indexers list their declared accessors without bodies. Otherwise each
                // declared accessor gets "get" or "set" followed by its code block.
                if(typeDecl.Linkage.Value == CodeLinkage.Abstract)
                {
                    if(typeDecl.GetAccessor.IsDeclared.Value == true)
                        this.writer.Write("get; ");
                    if(typeDecl.SetAccessor.IsDeclared.Value == true)
                        this.writer.Write("set; ");
                }
                else
                {
                    if(typeDecl.GetAccessor.IsDeclared.Value == true)
                    {
                        this.writer.Write("get");
                        GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code, ScopeType.Get);
                    }
                    if(typeDecl.SetAccessor.IsDeclared.Value == true)
                    {
                        this.writer.Write("set");
                        GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code, ScopeType.Set);
                    }
                }
                this.writer.GenerateCloseScope(ScopeType.Indexer);
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// Follows the same pattern as indexers, but uses the property name and also writes
        /// attributes on each declared accessor. In interface mode the accessors become "{get; set;
        /// }" with no accessor attributes.
        /// </summary>
        public override void GenerateProperty(IContainerGenerator containerGenerator, IProperty typeDecl, bool interfaceOnly)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            if(interfaceOnly)
            {
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateUnsafeModifier(typeDecl);
                GenerateTypeReference(typeDecl.Type);
                GenerateStringValue(typeDecl.Name);
                this.writer.Write(" {");
                if(typeDecl.GetAccessor.IsDeclared.Value == true)
                    this.writer.Write("get; ");
                if(typeDecl.SetAccessor.IsDeclared.Value == true)
                    this.writer.Write("set; ");
                this.writer.WriteLine("}");
            }
            else
            {
                // An explicitly implemented property drops the access modifier and is named
                // "IFoo.Name" through the "." suffix on the interface reference.
                bool hasExternal = typeDecl.ExplicitInterface.IsAssigned;
                if(hasExternal == false)
                    GenerateAccessModifierValue(typeDecl.Access);
                GenerateUnsafeModifier(typeDecl);
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateInstance(typeDecl.Scope);
                GenerateVirtualityModifierValue(typeDecl.Linkage);
                GenerateTypeReference(typeDecl.Type);
                if(hasExternal)
                    GenerateTypeReference(typeDecl.ExplicitInterface, ".");
                GenerateStringValue(typeDecl.Name);
                this.writer.GenerateOpenScope(ScopeType.Property);
                // Abstract properties get "get; " and "set; " with no bodies. Otherwise each
                // declared accessor is followed by its generated code in a Get or Set scope.
                if(typeDecl.Linkage.Value == CodeLinkage.Abstract)
                {
                    if(typeDecl.GetAccessor.IsDeclared.Value == true)
                    {
                        GenerateAttributes(typeDecl.GetAccessor);
                        this.writer.Write("get; ");
                    }
                    if(typeDecl.SetAccessor.IsDeclared.Value == true)
                    {
                        GenerateAttributes(typeDecl.SetAccessor);
                        this.writer.Write("set; ");
                    }
                }
                else
                {
                    if(typeDecl.GetAccessor.IsDeclared.Value == true)
                    {
                        GenerateAttributes(typeDecl.GetAccessor);
                        this.writer.Write("get");
                        GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code, ScopeType.Get);
                    }
                    if(typeDecl.SetAccessor.IsDeclared.Value == true)
                    {
                        GenerateAttributes(typeDecl.SetAccessor);
                        this.writer.Write("set");
                        GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code, ScopeType.Set);
                    }
                }
                this.writer.GenerateCloseScope(ScopeType.Property);
            }

            this.writer.EndObject();
        }

        /// <summary>
        /// Writes a method signature and then a body, a bare ";", or an interface-style
        /// declaration, depending on interfaceOnly, abstract linkage and extern code.
        /// </summary>
        public override void GenerateMethod(IContainerGenerator containerGenerator, IMethod typeDecl, bool interfaceOnly)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);

            // The declared return type and the built-in void are both resolved through code
            // completion before they are compared. When they match, the literal "void " is written
            // instead of the type reference.
            bool isVoid = typeDecl.Type.CodeCompletionResolve().TypeEquals(LanguageManager.CSharpLanguage.BuiltinTypes.voidT.CodeCompletionResolve());

            // A method model that is also an ICustomGenerator emits extra content before the
            // signature, sharing the current container generator.
            if(typeDecl is ICustomGenerator)
                ((ICustomGenerator)typeDecl).PerformGeneration(containerGenerator, this.writer, this, parserErrorHandler);

            if(interfaceOnly)
            {
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateUnsafeModifier(typeDecl);
                if(isVoid)
                    this.writer.Write("void ");
                else
                    GenerateTypeReference(typeDecl.Type);
                GenerateStringValue(typeDecl.Name);
                GenerateFormalParameters(typeDecl.FormalParameters);
                this.writer.WriteLine(";");
            }
            else
            {
                // An explicit interface implementation omits the access modifier and prefixes the
                // name with the interface. For example, "void IDisposable.Dispose()".
                bool hasExternal = typeDecl.ExplicitInterface.IsAssigned;
                if(hasExternal == false)
                    GenerateAccessModifierValue(typeDecl.Access);
                GenerateUnsafeModifier(typeDecl);
                GenerateHidingAllowed(typeDecl.IsHiding);
                GenerateInstance(typeDecl.Scope);
                // "extern " is written when the method's code object is extern code. In that case
                // no body is generated and the signature ends with ";".
                bool isExtern = IsExternCode(typeDecl.Code.Value);
                if(isExtern)
                    this.writer.Write("extern ");
                GenerateVirtualityModifierValue(typeDecl.Linkage);
                if(isVoid)
                    this.writer.Write("void ");
                else
                    GenerateTypeReference(typeDecl.Type);
                if(hasExternal)
                    GenerateTypeReference(typeDecl.ExplicitInterface, ".");
                GenerateStringValue(typeDecl.Name);
                GenerateFormalParameters(typeDecl.FormalParameters);
                // Both abstract and extern methods end at the parameter list with ";". Every other
                // method gets a body in a MethodProcedure scope.
                if(typeDecl.Linkage.Value == CodeLinkage.Abstract || isExtern)
                    this.writer.WriteLine(";");
                else
                    GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.MethodProcedure);
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// Emits a member body. The code model creates its own generator, which writes the body for
        /// the given scope. With no code, or with no generator available, a placeholder comment is
        /// written instead. The placeholder is wrapped in braces unless the scope is Unknown.
        /// </summary>
        public override void GenerateCodeValue(IContainerGenerator containerGenerator, ICodeValue code, ScopeType scopeType)
        {
            this.writer.Write(string.Empty);
            if(code == null || code.Value == null)
            {
                if(scopeType != ScopeType.Unknown)
                    this.writer.GenerateOpenScope(scopeType);
                this.writer.WriteLine("// No code specified");
                if(scopeType != ScopeType.Unknown)
                    this.writer.GenerateCloseScope(scopeType);
                return;
            }
            // BeginObject is only reached when a code value exists. The finally block makes sure
            // EndObject runs even when the code generator throws, which keeps the pairs balanced.
            this.writer.BeginObject(code);
            try
            {
                var generator = code.Value.CreateCodeGenerator();
                if(generator != null)
                    generator.Generate(containerGenerator, this, writer, code.Value, this.parserErrorHandler, scopeType);
                else
                {
                    if(scopeType != ScopeType.Unknown)
                        this.writer.GenerateOpenScope(scopeType);
                    this.writer.WriteLine("// Unknown code representation");
                    if(scopeType != ScopeType.Unknown)
                        this.writer.GenerateCloseScope(scopeType);
                }
            }
            finally
            {
                this.writer.EndObject();
            }
        }

        public override void GenerateParameterAccessValue(IParameterAccessValue typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            this.writer.Write(this.formatter.FormatParameterAccess(typeDecl.Value));
            this.writer.EndObject();
        }

        /// <summary>
        /// Wraps the parameter list in parentheses. Indexers call the unwrapped variant directly,
        /// so that they can use square brackets.
        /// </summary>
        public override void GenerateFormalParameters(IFormalParameterList typeDecl)
        {
            this.writer.Write("(");
            GenerateFormalParametersWithoutParenthesis(typeDecl);
            this.writer.Write(")");
        }

        /// <summary>
        /// Fixed parameters are written first, each as attributes, access modifier, type and name.
        /// The optional params array comes last. The counter only controls the ", " separators, so
        /// an empty list writes nothing at all.
        /// </summary>
        public override void GenerateFormalParametersWithoutParenthesis(IFormalParameterList typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            int counter = 0;
            foreach(IFixedFormalParameter fixedParameter in typeDecl.FixedParameters)
            {
                if(counter != 0)
                    this.writer.Write(", ");
                GenerateAttributes(fixedParameter);
                GenerateParameterAccessValue(fixedParameter.Access);
                GenerateTypeReference(fixedParameter.Type);
                GenerateStringValue(fixedParameter.Name);
                counter++;
            }
            // The params entry gets a separator only when fixed parameters precede it. For
            // example, one fixed int a plus a params array gives "int a, params object[] rest".
            if(typeDecl.ArrayParameter != null)
            {
                if(counter != 0)
                    this.writer.Write(", ");
                GenerateAttributes(typeDecl.ArrayParameter);
                this.writer.Write("params ");
                GenerateTypeReference(typeDecl.ArrayParameter.Type);
                GenerateStringValue(typeDecl.ArrayParameter.Name);
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// Modifiers are written in this order: access, unsafe, new, static and field category.
        /// Then come the type and name, an optional initializer, and ";".
        /// </summary>
        public override void GenerateField(IContainerGenerator containerGenerator, IField typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            GenerateAccessModifierValue(typeDecl.Access);
            GenerateUnsafeModifier(typeDecl);
            GenerateHidingAllowed(typeDecl.IsHiding);
            GenerateInstance(typeDecl.Scope);
            GenerateFieldCategoryValue(typeDecl.Modifier);
            GenerateTypeReference(typeDecl.Type);
            GenerateStringValue(typeDecl.Name);
            // The " = expression" initializer is added only when the initial expression is
            // non-null and not empty.
            if(typeDecl.InitialExpression.Value != null && typeDecl.InitialExpression.Value.Length > 0)
            {
                this.writer.Write(" = ");
                GenerateStringValue(typeDecl.InitialExpression);
            }
            this.writer.WriteLine(";");
            this.writer.EndObject();
        }

        public override void GenerateAttributeTargetValue(IAttributeTargetValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(this.formatter.FormatAttributeTarget(value.Value));
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes "Name = value". When RawValue is true, the expression text is passed through the
        /// formatter's FormatValue before writing, but it stays attributed to the same expression
        /// object. Otherwise it is written as is.
        /// </summary>
        public override void GenerateNamedParameter(INamedParameter parameter)
        {
            this.writer.BeginObject(parameter);
            GenerateStringValue(parameter.MemberName);
            this.writer.Write(" = ");
            if(parameter.RawValue.Value == true)
                GenerateStringValue(this.formatter.FormatValue(parameter.Expression.Value), parameter.Expression);
            else
                GenerateStringValue(parameter.Expression);
            this.writer.EndObject();
        }

        /// <summary>
        /// Uses the same raw-value rule as named parameters, without the "Name = " part.
        /// </summary>
        public override void GeneratePositionalParameter(IPositionalParameter parameter)
        {
            this.writer.BeginObject(parameter);
            if(parameter.RawValue.Value == true)
                GenerateStringValue(this.formatter.FormatValue(parameter.Expression.Value), parameter.Expression);
            else
                GenerateStringValue(parameter.Expression);
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes one attribute on its own line as "[target Type(args)]". A type name ending in
        /// "Attribute" loses that suffix, so "ObsoleteAttribute" is written as "Obsolete".
        /// </summary>
        public override void GenerateAttribute(IAttribute typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            this.writer.Write("[");
            GenerateAttributeTargetValue(typeDecl.Target);
            string typeName = typeDecl.AttributeType.Value.Format();
            if(typeName != null && typeName.EndsWith("Attribute"))
                typeName = typeName.Substring(0, typeName.Length - "Attribute".Length);
            this.writer.BeginObject(typeDecl.AttributeType);
            this.writer.Write(typeName);
            this.writer.EndObject();
            // Parentheses appear only when there is at least one parameter. All positional
            // parameters come before any named ones, and the shared first flag puts a comma
            // between the two groups.
            if(typeDecl.ParameterList.NamedParameters.Count > 0 || typeDecl.ParameterList.PositionalParameters.Count > 0)
            {
                this.writer.Write("(");
                bool first = true;
                foreach(IPositionalParameter parameter in typeDecl.ParameterList.PositionalParameters)
                {
                    if(first == false)
                        this.writer.Write(", ");
                    GeneratePositionalParameter(parameter);
                    first = false;
                }
                foreach(INamedParameter parameter in typeDecl.ParameterList.NamedParameters)
                {
                    if(first == false)
                        this.writer.Write(", ");
                    GenerateNamedParameter(parameter);
                    first = false;
                }
                this.writer.Write(")");
            }
            this.writer.WriteLine("]");
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes "enum Name" with an optional " : UnderlyingType". The underlying type is written
        /// only when it is non-null and assigned.
        /// </summary>
        public override void GenerateEnumeration(IContainerGenerator containerGenerator, IEnumeration typeDecl)
        {
            this.writer.BeginObject(typeDecl);
            GenerateAttributes(typeDecl);
            GenerateAccessModifierValue(typeDecl.Access);
            GenerateHidingAllowed(typeDecl.IsHiding);
            this.writer.Write("enum ");
            GenerateStringValue(typeDecl.Name);
            if(typeDecl.UnderlyingType != null && typeDecl.UnderlyingType.IsAssigned)
            {
                this.writer.Write(" : ");
                GenerateTypeReference(typeDecl.UnderlyingType);
            }
            this.writer.GenerateOpenScope(ScopeType.Enumeration);
            // Each member is written on its own line and followed by a comma, including the last
            // one, which C# allows. A member with a non-empty initial expression is written as
            // "Name=expression".
            foreach(IEnumerationMember enumMemeber in typeDecl.Members)
            {
                GenerateStringValue(enumMemeber.Name);
                if(enumMemeber.InitialExpression.Value != null && enumMemeber.InitialExpression.Value.Length > 0)
                {
                    this.writer.Write("=");
                    GenerateStringValue(enumMemeber.InitialExpression);
                }
                this.writer.WriteLine(",");
            }
            this.writer.GenerateCloseScope(ScopeType.Enumeration);
            this.writer.EndObject();
        }

        public override void GenerateStringValue(IStringValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(value.Value);
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes text that differs from the model value, for example a formatted raw value, while
        /// still attributing it to that value object.
        /// </summary>
        public override void GenerateStringValue(string str, IStringValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(str);
            this.writer.EndObject();
        }

        /// <summary>
        /// Only class-scoped members get "static "; any other scope writes nothing.
        /// </summary>
        public override void GenerateInstance(IMemberScopeValue value)
        {
            this.writer.BeginObject(value);
            if(value.Value == MemberScope.Class)
                this.writer.Write("static ");
            this.writer.EndObject();
        }

        /// <summary>
        /// A value counts as valid only if it and its text are non-null and the text has at least
        /// one character.
        /// </summary>
        bool IsValidXmlValue(IXmlValue value)
        {
            if(value == null)
                return false;
            if(value.Text == null)
                return false;
            if(value.Text.Length <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// Writes one XML documentation element. Each source line of text becomes one output line,
        /// and each line gets the "/// " prefix when writeComment is true. When startOnNextRow is
        /// set, or the text contains a line break, the opening and closing tags sit on their own
        /// lines. Otherwise the whole element stays on a single line.
        /// </summary>
        void GenerateXmlElement(string tag, string tagAttributes, string text, bool startOnNextRow, bool writeComment)
        {
            if(writeComment)
                this.writer.Write(documentationComment);
            if(tagAttributes != null)
                GenerateOpenXmlElement(tag + " " + tagAttributes);
            else
                GenerateOpenXmlElement(tag);
            if(startOnNextRow)
            {
                this.writer.WriteLine();
                if(writeComment)
                    this.writer.Write(documentationComment);
            }
            // Trace for "summary", text "a", NewLine, "b", with startOnNextRow true: the output is
            // "/// <summary>", then "/// a", then "/// b", then "/// " followed by the closing
            // tag. Text without a line break and startOnNextRow false stays on one line, such as a
            // single-line param element.
            int prevIndex = 0;
            int index = text.IndexOf(Environment.NewLine);
            bool isFirstRow = false;
            while(index != -1)
            {
                // The first piece needs no prefix because it continues the line that already holds
                // the opening tag, or a prefix written just above. Every later piece starts a
                // fresh line and needs its own prefix.
                if(isFirstRow)
                {
                    if(writeComment)
                        this.writer.Write(documentationComment);
                }
                this.writer.WriteLine(text.Substring(prevIndex, index - prevIndex));
                isFirstRow = true;
                // Once any line break is found, the closing tag is forced onto its own line even
                // when the caller asked for single-row layout.
                startOnNextRow = true;
                prevIndex = index + Environment.NewLine.Length;
                index = text.IndexOf(Environment.NewLine, prevIndex);
            }
            if(isFirstRow)
            {
                if(writeComment)
                    this.writer.Write(documentationComment);
            }

            // Text after the last line break is written without a newline. When the text has no
            // line break at all, this is the whole text.
            this.writer.Write(text.Substring(prevIndex));
            if(startOnNextRow)
            {
                this.writer.WriteLine();
                if(writeComment)
                    this.writer.Write(documentationComment);
            }
            GenerateCloseXmlElement(tag);
            this.writer.WriteLine();
        }
        /// <summary>
        /// Writes a self-closing element carrying a cref attribute. Here the "/// " prefix is
        /// always written, without checking writeComment.
        /// </summary>
        void GenerateXmlCref(string tag, string cref)
        {
            this.writer.Write(documentationComment);
            GenerateEmptyXmlElement(tag + " cref=\"" + cref + "\"");
        }

        /// <summary>
        /// A cref element with a description, written on a single row unless the description spans
        /// several lines.
        /// </summary>
        void GenerateXmlCref(string tag, string cref, string description, bool writeComment)
        {
            GenerateXmlElement(tag, "cref=\"" + cref + "\"", description, false, writeComment);
        }

        /// <summary>
        /// Writes documentation elements in a fixed order: summary, params, returns, then (only for
        /// full doc info) permissions, exceptions, remarks, example and seealso. Sections that are
        /// null or have null text are skipped. The summary always starts its text on the next row.
        /// </summary>
        public override void GenerateDocumentation(IXmlDocInfo doc, bool writeComment)
        {
            this.writer.BeginObject(doc);
            if(doc.Summary != null && doc.Summary.Text != null)
                GenerateXmlElement("summary", null, doc.Summary.Text, true, writeComment);
            if(doc.Parameters != null)
            {
                // Only parameters whose description text is non-null are written, each as a param
                // element with a name attribute.
                foreach(IXmlParameterInfo parameter in doc.Parameters)
                    if(parameter.Description.Text != null)
                        GenerateXmlElement("param", "name=\"" + parameter.Name + "\"", parameter.Description.Text, false, writeComment);
            }
            if(doc.Returns != null && doc.Returns.Text != null)
                GenerateXmlElement("returns", null, doc.Returns.Text, false, writeComment);
            if(doc is IXmlDocFullInfo)
            {
                IXmlDocFullInfo fullDoc = (IXmlDocFullInfo)doc;
                if(fullDoc.Permissions != null)
                {
                    foreach(IXmlPermissionInfo xmlPermission in fullDoc.Permissions)
                        GenerateXmlCref("permission", xmlPermission.CrefID.FullName, xmlPermission.Description.Text, writeComment);
                }
                if(fullDoc.Exceptions != null)
                {
                    foreach(IXmlExceptionInfo xmlException in fullDoc.Exceptions)
                        GenerateXmlCref("exception", xmlException.CrefID.FullName, xmlException.Description.Text, writeComment);
                }
                if(fullDoc.Remarks != null && fullDoc.Remarks.Text != null)
                    GenerateXmlElement("remarks", null, fullDoc.Remarks.Text, false, writeComment);
                if(fullDoc.Example != null && fullDoc.Example.Text != null)
                    GenerateXmlElement("example", null, fullDoc.Example.Text, false, writeComment);
                if(fullDoc.SeeAlsoes != null)
                {
                    // Each seealso entry is written through the cref overload with no description,
                    // so it always gets the "/// " prefix regardless of writeComment.
                    foreach(IXmlSeeAlso xmlSeeAlso in fullDoc.SeeAlsoes)
                        GenerateXmlCref("seealso", xmlSeeAlso.CrefID.FullName);
                }
            }
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes "new " when the member hides an inherited one; otherwise it writes nothing.
        /// </summary>
        public override void GenerateHidingAllowed(IBooleanValue value)
        {
            this.writer.BeginObject(value);
            if(value.Value)
                this.writer.Write("new ");
            this.writer.EndObject();
        }

        public override void GenerateVirtualityModifierValue(ICodeLinkageValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(this.formatter.FormatVirtualityModifier(value.Value));
            this.writer.EndObject();
        }

        public override void GenerateFieldCategoryValue(IFieldModifierValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(this.formatter.FormatFieldModifier(value.Value));
            this.writer.EndObject();
        }

        /// <summary>
        /// Attributes are emitted only when HasAttributes reports true. Each one ends its own line,
        /// so attributes stack above the declaration.
        /// </summary>
        public override void GenerateAttributes(IHasAttributes typeDecl)
        {
            if(typeDecl.HasAttributes)
            {
                foreach(IAttribute attr in typeDecl.Attributes)
                    GenerateAttribute(attr);
            }
        }

        /// <summary>
        /// The default suffix is a single space, which separates the type from the name that
        /// follows. Base lists pass an empty suffix, and explicit interfaces pass ".".
        /// </summary>
        public override void GenerateTypeReference(ITypeReference value)
        {
            GenerateTypeReference(value, " ");
        }

        public override void GenerateAccessModifierValue(IMemberAccessValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(this.formatter.FormatAccessModifier(value.Value));
            this.writer.EndObject();
        }

        public override void GenerateInheritanceModifierValue(IClassInheritanceValue value)
        {
            this.writer.BeginObject(value);
            this.writer.Write(this.formatter.FormatInheritanceModifier(value.Value));
            this.writer.EndObject();
        }

        /// <summary>
        /// Writes the reference's stored string followed directly by the given suffix, attributing
        /// both to the reference object.
        /// </summary>
        public override void GenerateTypeReference(ITypeReference value, string stringAfter)
        {
            this.writer.BeginObject(value);
            this.writer.Write(value.StringValue.Value + stringAfter);
            this.writer.EndObject();
        }
    }
}
