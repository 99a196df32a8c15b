/*
 * Writes source text for a parsed code model by walking it from the top down. The root namespace
 * writes its imports and attributes, then hands each member to the nested-namespace, type or
 * direct-content generator. Type declarations descend into their members, and members descend into
 * code bodies through GenerateCodeValue. Every element is wrapped in writer.BeginObject/EndObject
 * so the text it produces is tied to the model object, and each Begin is closed in reverse order.
 * Modifier keywords come from a formatter built from LanguageManager.CSharpLanguage, while
 * package, import, extends, implements and the @attribute comment blocks are written literally.
 */
using System;
using System.IO;
using MELMEREN.XUtility;
using MELMEREN.SourceCode.XmlDoc;
using MELMEREN.Localization;
using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages
{
	/// <summary>
	/// Overrides the AbstractGenerator hooks one by one. It relies on the inherited writer and
	/// parserErrorHandler, and each method writes its tokens with a trailing space so the next
	/// token can follow directly.
	/// </summary>
	internal sealed class JSharpGenerator : AbstractGenerator
	{
		/// <summary>
		/// Prefix written before each line of XML documentation when writeComment is true.
		/// GenerateXmlElement repeats it after every line break it writes, so multi-line text stays
		/// inside the comment.
		/// </summary>
		private const string documentationComment = "/// ";
		/// <summary>
		/// True only for non-null code that implements IExternCode. GenerateMethod uses this to
		/// write extern and to end the declaration with a semicolon instead of a body.
		/// </summary>
		static bool IsExternCode(ICode code)
		{
			return code != null && code is IExternCode;
		}

		/// <summary>
		/// Created once per instance from the C# language. Access, virtuality, inheritance and
		/// field modifiers, parameter access, attribute targets and raw parameter values are all
		/// written through it.
		/// </summary>
		ILanguageFormatter formatter = LanguageManager.CSharpLanguage.CreateFormatter();

		/// <summary>
		/// The GeneratorWriter overloads pass the writer to the base unchanged. The TextWriter and
		/// Stream overloads also pass LanguageManager.CSharpLanguage along with the stream, and the
		/// overloads without a ParserErrorHandler use the base's shorter constructors.
		/// </summary>
		public JSharpGenerator(GeneratorWriter generatorWriter, ParserErrorHandler parserErrorHandler)
			: base(generatorWriter, parserErrorHandler)
		{
		}

		public JSharpGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler)
			: base(LanguageManager.CSharpLanguage, outStream, parserErrorHandler)
		{
		}

		public JSharpGenerator(Stream outStream, ParserErrorHandler parserErrorHandler)
			: base(LanguageManager.CSharpLanguage, outStream, parserErrorHandler)
		{
		}

		public JSharpGenerator(GeneratorWriter generatorWriter)
			: base(generatorWriter)
		{
		}

		public JSharpGenerator(TextWriter outStream)
			: base(LanguageManager.CSharpLanguage, outStream)
		{
		}

		public JSharpGenerator(Stream outStream)
			: base(LanguageManager.CSharpLanguage, outStream)
		{
		}

		/// <summary>Generates unsafe modifier</summary>
		/// <param name="typeDecl">Type declaration</param>.
		public override void GenerateUnsafeModifier(IHasUnsafeMember typeDecl)
		{
			// IsUnsafeMember is a wrapped value read through Value. A null declaration writes
			// nothing.
			if (typeDecl != null && typeDecl.IsUnsafeMember.Value)
				writer.Write("unsafe ");
		}

		/// <summary>Generates root namespace</summary>
		/// <param name="ns">Root namespace declaration</param>.
		public override void GenerateRootNamespace(IRootNamespace ns)
		{
			// Imports come first, then the root's attributes, then the members in model order.
			writer.BeginObject(ns);
			// Imports
			GenerateImports(ns.Imports);
			// Attributes
			GenerateAttributes(ns);
			// One container is shared by every member of the root and flushed only once after the
			// loop, so anything the members collect into it lands at the end of the root's output.
			ContainerGenerator containerGenerator = new ContainerGenerator();
			// Despite its name, this flag means "a member was already written". It starts false
			// and is set after each member, so a blank line goes between consecutive members only.
			// Three members give two blank lines, with none before the first or after the last.
			bool firstElement = false;
			foreach (INamespaceMember member in ns.Members)
			{
				if (firstElement)
				{
					writer.WriteLine();
					firstElement = false;
				}

				// A member that is not a nested namespace, type declaration or direct content
				// throws InvalidOperationException and stops generation.
				if (member is INestedNamespace)
					GenerateNestedNamespace(containerGenerator, (INestedNamespace)member);
				else if (member is ITypeDeclaration)
					GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)member);
				else if (member is IDirectContent)
					GenerateDirectCode(containerGenerator, (IDirectContent)member);
				else
					throw new InvalidOperationException();
				firstElement = true;
			}
			containerGenerator.Flush(writer);

			writer.EndObject();
		}

		/// <summary>Generates custom namespace</summary>
		/// <param name="ns">Custom namespace declaration</param>.
		public override void GenerateNestedNamespace(IContainerGenerator containerGenerator, INestedNamespace ns)
		{
			// Emits the attributes, then "package Name;" and a blank line, then this namespace's
			// own imports, then its members, using the same blank-line rule as the root. The
			// caller's container is passed through and not flushed here, so the caller's Flush
			// picks up what nested members collect.
			writer.BeginObject(ns);
			// Attributes
			GenerateAttributes(ns);
			writer.Write("package ");
			GenerateStringValue(ns.Name);
			writer.WriteLine(";");
			writer.WriteLine();

			GenerateImports(ns.Imports);

			bool firstElement = false;
			foreach (INamespaceMember member in ns.Members)
			{
				if (firstElement)
				{
					writer.WriteLine();
					firstElement = false;
				}

				if (member is INestedNamespace)
					GenerateNestedNamespace(containerGenerator, (INestedNamespace)member);
				else if (member is ITypeDeclaration)
					GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)member);
				else if (member is IDirectContent)
					GenerateDirectCode(containerGenerator, (IDirectContent)member);
				else
					throw new InvalidOperationException();
				firstElement = true;
			}
			writer.EndObject();
		}

		/// <summary>
		/// ScopeType.Unknown makes GenerateCodeValue write the raw code without opening or closing
		/// a scope around it.
		/// </summary>
		public override void GenerateDirectCode(IContainerGenerator containerGenerator, IDirectContent directContent)
		{
			writer.BeginObject(directContent);
			GenerateCodeValue(containerGenerator, directContent.DirectCodeValue, ScopeType.Unknown);
			writer.EndObject();
		}
		
		public override void GenerateTypeDeclaration(IContainerGenerator containerGenerator, ITypeDeclaration typeDecl)
		{
			// Documentation is written as its own object before the type's attributes, because the
			// class, delegate and enumeration generators begin with attributes.
			if (typeDecl is IXmlDocInfo)
			{
				writer.BeginObject(typeDecl);
				GenerateDocumentation(typeDecl as IXmlDocInfo, true);
				writer.EndObject();
			}
			if (typeDecl is IClass)
			{
				GenerateClass(containerGenerator, (IClass)typeDecl);
				return;
			}
			if (typeDecl is IDelegate)
			{
				GenerateDelegate(containerGenerator, (IDelegate)typeDecl);
				return;
			}
			if (typeDecl is IEnumeration)
			{
				GenerateEnumeration(containerGenerator, (IEnumeration)typeDecl);
				return;
			}
			// Other declaration kinds produce a one-line comment naming the type instead of an
			// exception, and no object is opened for that text.
			writer.WriteLine(string.Format(System.Globalization.CultureInfo.InvariantCulture, "// Unknown type declaration ({0})", typeDecl.Name.Value));
		}

		/// <summary>Generates class declaration</summary>
		/// <param name="typeDecl">Class declaration</param>.
		public override void GenerateClass(IContainerGenerator containerGenerator, IClass typeDecl)
		{
			// The order is attributes, access, "new", then the stereotype-specific part. The
			// class's own container collects output from its members and is flushed before the
			// closing scope, so that output stays inside the braces.
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateHidingAllowed(typeDecl.IsHiding);
			ContainerGenerator compoundTypeDeclarationContainerGenerator = new ContainerGenerator();
			switch (typeDecl.ClassType.Value)
			{
				// Only classes write an inheritance modifier and a base type. " extends" appears
				// only when BaseType is assigned.
				case ClassStereotype.Class:
					GenerateInheritanceModifierValue(typeDecl.Inheritance);
					writer.Write("class ");
					GenerateStringValue(typeDecl.Name);
					if (typeDecl.BaseType.IsAssigned)
					{
						writer.Write(" extends ");
						GenerateTypeReference(typeDecl.BaseType, string.Empty);
					}
					if (typeDecl.ImplementedInterfaces.Count > 0)
					{
						// The flag means "an interface was already written". The first entry is
						// preceded by " implements " and the rest by ", ", so I1 and I2 give "
						// implements I1, I2".
						bool firstElement = false;
						foreach (ITypeReference impl in typeDecl.ImplementedInterfaces)
						{
							if (firstElement)
								writer.Write(", ");
							else
								writer.Write(" implements ");
							GenerateTypeReference(impl, string.Empty);
							firstElement = true;
						}
					}
					writer.GenerateOpenScope(ScopeType.Class);
					// A custom class generator writes right after the opening scope and before any
					// member. It receives the outer container rather than the class's own.
					if (typeDecl is ICustomClassGenerator)
					{
						((ICustomClassGenerator)typeDecl).PerformGeneration(containerGenerator, writer, this, parserErrorHandler);
					}
					GenerateCompoundTypeDeclaration(compoundTypeDeclarationContainerGenerator, typeDecl);
					compoundTypeDeclarationContainerGenerator.Flush(writer);
					writer.GenerateCloseScope(ScopeType.Class);
					break;
				case ClassStereotype.Structure:
					// Structures write no inheritance modifier and no base type. " implements " is
					// written once before the loop, and commas come only between entries.
					writer.Write("struct ");
					GenerateStringValue(typeDecl.Name);
					if (typeDecl.ImplementedInterfaces.Count > 0)
					{
						writer.Write(" implements ");
						bool firstElement = false;
						foreach (ITypeReference impl in typeDecl.ImplementedInterfaces)
						{
							if (firstElement)
								writer.Write(", ");
							GenerateTypeReference(impl, string.Empty);
							firstElement = true;
						}
					}
					writer.GenerateOpenScope(ScopeType.Structure);
					GenerateCompoundTypeDeclaration(compoundTypeDeclarationContainerGenerator, typeDecl);
					compoundTypeDeclarationContainerGenerator.Flush(writer);
					writer.GenerateCloseScope(ScopeType.Structure);
					break;
				case ClassStereotype.Interface:
					// Interfaces follow the same layout as structures, but the members are
					// generated with interfaceOnly set because IsInterface is true.
					writer.Write("interface ");
					GenerateStringValue(typeDecl.Name);
					if (typeDecl.ImplementedInterfaces.Count > 0)
					{
						writer.Write(" implements ");
						bool firstElement = false;
						foreach (ITypeReference impl in typeDecl.ImplementedInterfaces)
						{
							if (firstElement)
								writer.Write(", ");
							GenerateTypeReference(impl, string.Empty);
							firstElement = true;
						}
					}
					writer.GenerateOpenScope(ScopeType.Interface);
					GenerateCompoundTypeDeclaration(compoundTypeDeclarationContainerGenerator, typeDecl);
					compoundTypeDeclarationContainerGenerator.Flush(writer);
					writer.GenerateCloseScope(ScopeType.Interface);
					break;
				default:
					// Any other stereotype throws NotImplementedException.
					throw new NotImplementedException();
			}
			writer.EndObject();
		}

		/// <summary>Generates constructor</summary>
		/// <param name="typeDecl">Constructor declaration</param>.
		public override void GenerateConstructor(IContainerGenerator containerGenerator, IConstructor typeDecl)
		{
			// Writes attributes, access and the constructor name, then the parameters, then an
			// optional base or chained call, then the body. The name comes from the parent cast to
			// IHasName, so the parent must implement it.
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateStringValue(((IHasName)typeDecl.Parent).Name);
			GenerateFormalParameters(typeDecl.FormalParameters);
			// Base writes " : base" and Chained writes " : this". Any other value besides None
			// throws. The arguments follow in parentheses separated by commas, and an empty
			// argument list gives "()".
			if (typeDecl.SuperCall.Value != SuperCall.None)
			{
				writer.BeginObject(typeDecl.SuperCall);
				switch (typeDecl.SuperCall.Value)
				{
					case SuperCall.Base:
						writer.Write(" : base");
						break;
					case SuperCall.Chained:
						writer.Write(" : this");
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				writer.EndObject();
				writer.Write("(");
				bool first = true;
				foreach (IPositionalParameter decl in typeDecl.SuperConstructorArgs)
				{
					if (!first)
						writer.Write(", ");
					GeneratePositionalParameter(decl);
					first = false;
				}
				writer.Write(")");
			}
			GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Constructor);
			writer.EndObject();
		}

		/// <summary>Generates operator</summary>
		/// <param name="typeDecl">Operator declaration</param>.
		public override void GenerateOperator(IContainerGenerator containerGenerator, IOperator typeDecl)
		{
			// "public static " is written literally whatever the declaration's Access is. No
			// operator name or parameter list is written here; the code value is written straight
			// after "operator ".
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			writer.Write("public static ");
			GenerateUnsafeModifier(typeDecl);
			GenerateTypeReference(typeDecl.Type);
			writer.Write("operator ");
			GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Operator);
			writer.EndObject();
		}

		/// <summary>Generates compound type declaration</summary>
		/// <param name="typeDecl">Compound type declaration declaration</param>.
		void GenerateCompoundTypeDeclaration(ContainerGenerator containerGenerator, IClass typeDecl)
		{
			// Writes each member of a type in model order. Members that the target form does not
			// allow are skipped: nested types, type constructors, constructors, operators and
			// fields inside interfaces, and destructors outside classes. Methods, properties,
			// events and indexers receive interfaceOnly so they write their signature-only forms.
			bool interfaceOnly = typeDecl.IsInterface;
			// Only compared with null, which marks the first member.
			ITypeMember lastGenerator = null;
			foreach (ITypeMember member in typeDecl.Members)
			{
				// A blank line goes before the first member. Inside a non-interface type, it also
				// goes before every member that is not a field, so a run of fields stays together.
				// In an interface, only the first member gets one. Direct content is left out here
				// and handled in its own branch.
				if (lastGenerator == null || !typeDecl.IsInterface && !(member is IField))
				{
					if (!(member is IDirectContent))
						writer.WriteLine();
				}
				if (member is ITypeDeclaration)
				{
					if (!interfaceOnly)
						GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)member);
				}
				else
				{
					// Documentation is written for any member that carries it, before the member's
					// own generator runs.
					if (member is IXmlDocInfo)
					{
						writer.BeginObject(member);
						GenerateDocumentation(member as IXmlDocInfo, true);
						writer.EndObject();
					}
					// A type constructor is written as "static Name()" using the enclosing type's
					// name, followed by its body in a TypeConstructor scope.
					if (member is ITypeConstructor)
					{
						if (!interfaceOnly)
						{
							writer.BeginObject(member);
							writer.Write("static ");
							GenerateStringValue(typeDecl.Name);
							writer.Write("()");
							GenerateCodeValue(containerGenerator, ((ITypeConstructor)member).Code, ScopeType.TypeConstructor);
							writer.EndObject();
						}
					}
					else if (member is IConstructor)
					{
						if (!interfaceOnly)
							GenerateConstructor(containerGenerator, (IConstructor)member);
					}
					else if (member is IDestructor)
					{
						// Destructors are generated only when the type is a class, which excludes
						// structures even though they are not interfaces.
						if (!interfaceOnly && typeDecl.IsClass)
							GenerateDestructor(containerGenerator, (IDestructor)member);
					}
					else if (member is IOperator)
					{
						if (!interfaceOnly)
							GenerateOperator(containerGenerator, (IOperator)member);
					}
					else if (member is IField)
					{
						if (!interfaceOnly)
							GenerateField(containerGenerator, (IField)member);
					}
					else if (member is IMethod)
						GenerateMethod(containerGenerator, (IMethod)member, interfaceOnly);
					else if (member is IProperty)
						GenerateProperty(containerGenerator, (IProperty)member, interfaceOnly);
					else if (member is IEvent)
						GenerateEvent(containerGenerator, (IEvent)member, interfaceOnly);
					else if (member is IIndexer)
						GenerateIndexer(containerGenerator, (IIndexer)member, interfaceOnly);
					else if (member is IDirectContent && ((IDirectContent)member).DirectCodeValue != null && ((IDirectContent)member).DirectCodeValue.Value != null && !((IDirectContent)member).DirectCodeValue.Value.IsEmpty)
					{
						if (lastGenerator == null || !typeDecl.IsInterface && !(member is IField))
							writer.WriteLine();
						GenerateDirectCode(containerGenerator, (IDirectContent)member);
					}
				}
				// Flushing after each member places whatever that member collected right after it,
				// before the next member starts.
				containerGenerator.Flush(writer);
				lastGenerator = member;
			}
		}

		public override void GenerateDestructor(IContainerGenerator containerGenerator, IDestructor typeDecl)
		{
			// A null destructor writes nothing. The "~Name" text is bracketed by the parent's Name
			// object, so it maps to the type's name rather than to the destructor.
			if (typeDecl != null)
			{
				writer.BeginObject(typeDecl);
				GenerateAttributes(typeDecl);
				writer.BeginObject(((IHasName)typeDecl.Parent).Name);
				writer.Write("~" + ((IHasName)typeDecl.Parent).Name.Value);
				writer.EndObject();
				writer.Write("()");
				GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Destructor);
				writer.EndObject();
			}
		}

		/// <summary>Generates delegate declaration</summary>
		/// <param name="typeDecl">Delegate declaration</param>.
		public override void GenerateDelegate(IContainerGenerator containerGenerator, IDelegate typeDecl)
		{
			// The output order is attributes, access, unsafe, "new", "delegate", return type,
			// name, parameters, then the ending semicolon.
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateUnsafeModifier(typeDecl);
			GenerateHidingAllowed(typeDecl.IsHiding);
			writer.Write("delegate ");
			GenerateTypeReference(typeDecl.ReturnType);
			GenerateStringValue(typeDecl.Name);
			GenerateFormalParameters(typeDecl.FormalParameters);
			writer.WriteLine(";");
			writer.EndObject();
		}

		/// <summary>Generates imports</summary>
		/// <param name="imports">Imported namespaces</param>.
		public override void GenerateImports(IImportedNamespaceCollection imports)
		{
			// Each import becomes "import Name.*;". When an alias is present it becomes "import
			// Alias = Name.*;", so alias IO for namespace System.IO gives "import IO =
			// System.IO.*;".
			writer.BeginObject(imports);
			// Despite its name, this flag becomes true once any import is written. That triggers a
			// single blank line after the block, and no imports write nothing.
			bool empty = false;
			foreach (IImportedNamespace use in imports)
			{
				writer.Write("import ");
				if (use.AliasName.Value.Length > 0)
					writer.Write(use.AliasName.Value + " = ");
				writer.WriteLine(use.NamespaceName.Value + ".*;");
				empty = true;
			}
			if (empty)
				writer.WriteLine();
			writer.EndObject();
		}

		/// <summary>Generates event declaration</summary>
		/// <param name="typeDecl">Event declaration</param>.
		public override void GenerateEvent(IContainerGenerator containerGenerator, IEvent typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			// The interface form writes only "new", "unsafe", the delegate type and the name. Note
			// that it puts "new" before "unsafe", whereas the class form writes "unsafe" first.
			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				writer.Write("event ");
				GenerateTypeReference(typeDecl.DelegateType);
				GenerateStringValue(typeDecl.Name);
				writer.WriteLine(";");
			}
			else
			{
				// An explicit implementation omits the access modifier. It writes the interface
				// with a "." suffix before the name, so IFoo and Changed give "IFoo.Changed".
				bool explicitImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!explicitImpl)
					GenerateAccessModifierValue(typeDecl.Access);
				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);
				writer.Write("event ");
				GenerateTypeReference(typeDecl.DelegateType);
				if (explicitImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				GenerateStringValue(typeDecl.Name);
				writer.WriteLine(";");
			}
			writer.EndObject();
		}

		/// <summary>Generates indexer.</summary>
		/// <param name="typeDecl">Indexer declaration.</param>
		public override void GenerateIndexer(IContainerGenerator containerGenerator, IIndexer typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			// The interface form writes "Type this[ params ] {get; set; }", including only the
			// accessors marked as declared. Because the type reference already ends with a space,
			// the bracket text follows it.
			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				GenerateTypeReference(typeDecl.Type);
				writer.Write(" this[ ");
				GenerateFormalParametersWithoutParenthesis(typeDecl.FormalParameters);
				writer.Write(" ] {");
				if (typeDecl.GetAccessor.IsDeclared.Value)
					writer.Write("get; ");
				if (typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("set; ");
				writer.WriteLine("}");
			}
			else
			{
				bool explicitImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!explicitImpl)
					GenerateAccessModifierValue(typeDecl.Access);
				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);
				GenerateTypeReference(typeDecl.Type);
				if (explicitImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				writer.Write("this[ ");
				GenerateFormalParametersWithoutParenthesis(typeDecl.FormalParameters);
				writer.Write(" ]");
				writer.GenerateOpenScope(ScopeType.Indexer);
				// Abstract indexers write bare "get; " and "set; " entries. Otherwise each
				// declared accessor is followed by its body in a Get or Set scope.
				if (typeDecl.Linkage.Value == CodeLinkage.Abstract)
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
						writer.Write("get; ");
					if (typeDecl.SetAccessor.IsDeclared.Value)
						writer.Write("set; ");
				}
				else
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
					{
						writer.Write("get");
						GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code, ScopeType.Get);
					}
					if (typeDecl.SetAccessor.IsDeclared.Value)
					{
						writer.Write("set");
						GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code, ScopeType.Set);
					}
				}
				writer.GenerateCloseScope(ScopeType.Indexer);
			}
			writer.EndObject();
		}

		/// <summary>Generates property.</summary>
		/// <param name="typeDecl">Property declaration.</param>
		public override void GenerateProperty(IContainerGenerator containerGenerator, IProperty typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			// The interface form writes "Type Name {get; set; }" with only the declared accessors,
			// and no accessor attributes are written there.
			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				GenerateTypeReference(typeDecl.Type);
				GenerateStringValue(typeDecl.Name);
				writer.Write(" {");
				if (typeDecl.GetAccessor.IsDeclared.Value)
					writer.Write("get; ");
				if (typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("set; ");
				writer.WriteLine("}");
			}
			else
			{
				bool explicitImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!explicitImpl)
					GenerateAccessModifierValue(typeDecl.Access);
				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);
				GenerateTypeReference(typeDecl.Type);
				if (explicitImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				GenerateStringValue(typeDecl.Name);
				writer.GenerateOpenScope(ScopeType.Property);
				// In the class form, each declared accessor's attributes come right before its
				// keyword. Abstract properties get bare accessors, and all others get bodies.
				if (typeDecl.Linkage.Value == CodeLinkage.Abstract)
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.GetAccessor);
						writer.Write("get; ");
					}
					if (typeDecl.SetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.SetAccessor);
						writer.Write("set; ");
					}
				}
				else
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.GetAccessor);
						writer.Write("get");
						GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code, ScopeType.Get);
					}
					if (typeDecl.SetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.SetAccessor);
						writer.Write("set");
						GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code, ScopeType.Set);
					}
				}
				writer.GenerateCloseScope(ScopeType.Property);
			}
			writer.EndObject();
		}

		/// <summary>Generates method.</summary>
		/// <param name="typeDecl">Method declaration.</param>
		public override void GenerateMethod(IContainerGenerator containerGenerator, IMethod typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			// Void is detected by resolving both the return type and the built-in void through
			// code completion and comparing the results. When they match, "void " is written
			// literally instead of the type reference.
			bool isVoidType = MELMEREN.CodeCompletion.Utility.TypeEquals(typeDecl.Type.CodeCompletionResolve(),
				LanguageManager.CSharpLanguage.BuiltinTypes.voidT.CodeCompletionResolve());
			// A custom generator writes after the method's attributes and before its signature,
			// inside the method's object.
			if (typeDecl is ICustomGenerator)
			{
				((ICustomGenerator)typeDecl).PerformGeneration(containerGenerator, writer, this, parserErrorHandler);
			}
			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				if (isVoidType)
					writer.Write("void ");
				else
					GenerateTypeReference(typeDecl.Type);
				GenerateStringValue(typeDecl.Name);
				GenerateFormalParameters(typeDecl.FormalParameters);
				writer.WriteLine(";");
			}
			else
			{
				bool explicitImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!explicitImpl)
					GenerateAccessModifierValue(typeDecl.Access);
				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				// The extern keyword comes from the code value's type, not from a flag. Abstract
				// or extern methods end with a semicolon, and all others get a body in a
				// MethodProcedure scope.
				bool isExtern = IsExternCode(typeDecl.Code.Value);
				if (isExtern)
					writer.Write("extern ");
				GenerateVirtualityModifierValue(typeDecl.Linkage);
				if (isVoidType)
					writer.Write("void ");
				else
					GenerateTypeReference(typeDecl.Type);
				if (explicitImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				GenerateStringValue(typeDecl.Name);
				GenerateFormalParameters(typeDecl.FormalParameters);
				if (typeDecl.Linkage.Value == CodeLinkage.Abstract || isExtern)
					writer.WriteLine(";");
				else
					GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.MethodProcedure);
			}
			writer.EndObject();
		}

		public override void GenerateCodeValue(IContainerGenerator containerGenerator, ICodeValue code, ScopeType scopeType)
		{
			writer.Write(string.Empty);
			// A missing code value still produces a syntactically closed block. A placeholder
			// comment is written between the scope's open and close, and with Unknown scope no
			// braces are written at all.
			if (code == null || code.Value == null)
			{
				if (scopeType != ScopeType.Unknown)
					writer.GenerateOpenScope(scopeType);
				writer.WriteLine("// No code specified");
				if (scopeType != ScopeType.Unknown)
					writer.GenerateCloseScope(scopeType);

				return;
			}

			writer.BeginObject(code);
			try
			{
				// The code value supplies its own generator, which is given this generator, the
				// writer, the container, the error handler and the scope type, so it can call back
				// into the methods here.
				ICodeGenerator codeGenerator = code.Value.CreateCodeGenerator();
				if (codeGenerator != null)
				{
					codeGenerator.Generate(containerGenerator, this, writer, code.Value, parserErrorHandler, scopeType);
				}
				else
				{
					if (scopeType != ScopeType.Unknown)
						writer.GenerateOpenScope(scopeType);
					writer.WriteLine("// Unknown code representation");
					if (scopeType != ScopeType.Unknown)
						writer.GenerateCloseScope(scopeType);
				}
			}
			finally
			{
				// EndObject runs in finally, so the object opened for the code is closed even if
				// the code generator throws.
				writer.EndObject();
			}
		}

		/// <summary>Generates access parameters</summary>
		/// <param name="typeDecl">Parameter access declaration</param>.
		public override void GenerateParameterAccessValue(IParameterAccessValue typeDecl)
		{
			writer.BeginObject(typeDecl);
			writer.Write(formatter.FormatParameterAccess(typeDecl.Value));
			writer.EndObject();
		}

		/// <summary>Generates formal parameter list</summary>
		/// <param name="typeDecl">Formal parameters declaration</param>.
		public override void GenerateFormalParameters(IFormalParameterList typeDecl)
		{
			// Indexers call the parenthesis-free version so they can wrap the list in square
			// brackets instead.
			writer.Write("(");
			GenerateFormalParametersWithoutParenthesis(typeDecl);
			writer.Write(")");
		}

		public override void GenerateFormalParametersWithoutParenthesis(IFormalParameterList typeDecl)
		{
			writer.BeginObject(typeDecl);
			// A comma goes before every parameter after the first. The params array always comes
			// last, so an int a and an object[] rest give "int a, params object[] rest".
			int paramCount = 0;
			foreach (IFixedFormalParameter param in (typeDecl.FixedParameters))
			{
				if (paramCount != 0)
					writer.Write(", ");
				// generate attributes if exist
				GenerateAttributes(param);
				GenerateParameterAccessValue(param.Access);
				GenerateTypeReference(param.Type);
				GenerateStringValue(param.Name);

				paramCount++;
			}

			if (typeDecl.ArrayParameter != null)
			{
				if (paramCount != 0)
					writer.Write(", ");
				GenerateAttributes(typeDecl.ArrayParameter);
				writer.Write("params ");
				GenerateTypeReference(typeDecl.ArrayParameter.Type);
				GenerateStringValue(typeDecl.ArrayParameter.Name);
			}
			writer.EndObject();
		}
		/// <summary>Generates field declaration</summary>
		/// <param name="typeDecl">Field declaration</param>.
		public override void GenerateField(IContainerGenerator containerGenerator, IField typeDecl)
		{
			// The output order is attributes, access, unsafe, "new", static, field modifier, type,
			// name, an optional " = initializer", then the semicolon. A null or empty initializer
			// is omitted.
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateUnsafeModifier(typeDecl);
			GenerateHidingAllowed(typeDecl.IsHiding);
			GenerateInstance(typeDecl.Scope);
			GenerateFieldCategoryValue(typeDecl.Modifier);
			GenerateTypeReference(typeDecl.Type);
			GenerateStringValue(typeDecl.Name);
			if (typeDecl.InitialExpression.Value != null && typeDecl.InitialExpression.Value.Length > 0)
			{
				writer.Write(" = ");
				GenerateStringValue(typeDecl.InitialExpression);
			}
			writer.WriteLine(";");
			writer.EndObject();
		}

		/// <summary>Generates attribute target value</summary>
		/// <param name="value">Attribute target value</param>.
		public override void GenerateAttributeTargetValue(IAttributeTargetValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatAttributeTarget(value.Value));
			writer.EndObject();
		}

		/// <summary>Generates named parameter</summary>
		/// <param name="parameter">Named parameter declaration</param>.
		public override void GenerateNamedParameter(INamedParameter parameter)
		{
			// Raw values are passed through formatter.FormatValue, but the text is still
			// attributed to the original expression object.
			writer.BeginObject(parameter);
			GenerateStringValue(parameter.MemberName);
			writer.Write(" = ");
			if (parameter.RawValue.Value)
				GenerateStringValue(formatter.FormatValue(parameter.Expression.Value), parameter.Expression);
			else
				GenerateStringValue(parameter.Expression);
			writer.EndObject();
		}

		/// <summary>Generates positional parameter</summary>
		/// <param name="parameter">Positional parameter declaration</param>.
		public override void GeneratePositionalParameter(IPositionalParameter parameter)
		{
			writer.BeginObject(parameter);
			if (parameter.RawValue.Value)
				GenerateStringValue(formatter.FormatValue(parameter.Expression.Value), parameter.Expression);
			else
				GenerateStringValue(parameter.Expression);
			writer.EndObject();
		}

		/// <summary>Generates attribute declaration</summary>
		/// <param name="typeDecl">Attribute declaration</param>.
		public override void GenerateAttribute(IAttribute typeDecl)
		{
			writer.BeginObject(typeDecl);
			writer.Write("/** @attribute");
			GenerateAttributeTargetValue(typeDecl.Target);
			// A target is written as ".target " and already ends with a space.
			if (typeDecl.Target.Value == MELMEREN.CodeCompletion.AttributeTarget.Default)
				writer.Write(" ");
			// A trailing "Attribute" is removed only at the end of the name, so FooAttribute
			// becomes Foo, and a name that is exactly Attribute becomes empty.
			string typeName = MELMEREN.CodeCompletion.Utility.Format(typeDecl.AttributeType.Value);
			const string suffix = "Attribute";
			if (typeName != null && typeName.EndsWith(suffix))
				typeName = typeName.Substring(0, typeName.Length - suffix.Length);
			writer.BeginObject(typeDecl.AttributeType);
			writer.Write(typeName);
			writer.EndObject();
			// Parentheses appear only when there are arguments. Positional arguments come before
			// named ones, with commas placed across both lists.
			if (typeDecl.ParameterList.NamedParameters.Count > 0 || typeDecl.ParameterList.PositionalParameters.Count > 0)
			{
				writer.Write("(");
				bool isFirst = true;
				foreach (IPositionalParameter param in typeDecl.ParameterList.PositionalParameters)
				{
					if (!isFirst)
						writer.Write(", ");
					GeneratePositionalParameter(param);
					isFirst = false;
				}
				foreach (INamedParameter param in typeDecl.ParameterList.NamedParameters)
				{
					if (!isFirst)
						writer.Write(", ");
					GenerateNamedParameter(param);
					isFirst = false;
				}
				writer.Write(")");
			}
			writer.WriteLine(" */");
			writer.EndObject();
		}

		public override void GenerateEnumeration(IContainerGenerator containerGenerator, IEnumeration typeDecl)
		{
			// An assigned underlying type follows " : ". Each member is written as "Name" or
			// "Name=init" and ends with a comma, including the last one.
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);

			GenerateHidingAllowed(typeDecl.IsHiding);
			writer.Write("enum ");
			GenerateStringValue(typeDecl.Name);
			if (typeDecl.UnderlyingType != null && typeDecl.UnderlyingType.IsAssigned)
			{
				writer.Write(" : ");
				GenerateTypeReference(typeDecl.UnderlyingType);
			}
			writer.GenerateOpenScope(ScopeType.Enumeration);
			foreach (IEnumerationMember value in typeDecl.Members)
			{
				GenerateStringValue(value.Name);
				if (value.InitialExpression.Value != null && value.InitialExpression.Value.Length > 0)
				{
					writer.Write("=");
					GenerateStringValue(value.InitialExpression);
				}
				writer.WriteLine(",");
			}
			writer.GenerateCloseScope(ScopeType.Enumeration);
			writer.EndObject();
		}

		public override void GenerateStringValue(IStringValue value)
		{
			writer.BeginObject(value);
			writer.Write(value.Value);
			writer.EndObject();
		}
		/// <summary>
		/// Writes the given text in place of the value's own text but attributes it to the value's
		/// object. The formatted raw parameters rely on this.
		/// </summary>
		public override void GenerateStringValue(string str, IStringValue value)
		{
			writer.BeginObject(value);
			writer.Write(str);
			writer.EndObject();
		}
		public override void GenerateInstance(IMemberScopeValue value)
		{
			writer.BeginObject(value);
			// Only class scope writes "static "; any other scope writes nothing.
			if (value.Value == MemberScope.Class)
				writer.Write("static ");
			writer.EndObject();
		}

		private bool IsValidXmlValue(IXmlValue value)
		{
			// True only for a non-null value whose Text is non-null and non-empty.
			return value != null && value.Text != null && value.Text.Length > 0;
		}

		/// <summary>
		/// The text must not be null. It is split on Environment.NewLine, and the prefix is written
		/// before every line after the first. Any line break forces the closing tag onto its own
		/// line.
		/// </summary>
		private void GenerateXmlElement(string tag, string tagAttributes, string text, bool startOnNextRow, bool writeComment)
		{
			if (writeComment)
				writer.Write(documentationComment);
			if (tagAttributes != null)
				GenerateOpenXmlElement(tag + " " + tagAttributes);
			else
				GenerateOpenXmlElement(tag);
			if (startOnNextRow)
			{
				writer.WriteLine();
				if (writeComment)
					writer.Write(documentationComment);
			}
			int pos = 0;
			int newline = text.IndexOf(Environment.NewLine);
			// This flag means "a line was already written", not "this is the first line".
			bool isFirst = false;
			while (newline != -1)
			{
				if (isFirst)
				{
					if (writeComment)
						writer.Write(documentationComment);
				}
				writer.WriteLine(text.Substring(pos, newline - pos));
				isFirst = true;
				startOnNextRow = true;
				pos = newline + Environment.NewLine.Length;
				newline = text.IndexOf(Environment.NewLine, pos);
			}
			if (isFirst)
			{
				if (writeComment)
					writer.Write(documentationComment);
			}
			// For example, with startOnNextRow false, text "a" + NewLine + "b" gives "/// <tag>a",
			// then "/// b", then "/// </tag>" on three lines. A single line with no break gives
			// "/// <tag>a</tag>".
			writer.Write(text.Substring(pos));
			if (startOnNextRow)
			{
				writer.WriteLine();
				if (writeComment)
					writer.Write(documentationComment);
			}
			GenerateCloseXmlElement(tag);
			writer.WriteLine();
		}

		/// <summary>
		/// Writes a self-closing tag with a cref attribute. The prefix is written even when the
		/// surrounding documentation is called with writeComment false.
		/// </summary>
		private void GenerateXmlCref(string tag, string cref)
		{
			writer.Write(documentationComment);
			GenerateEmptyXmlElement(tag + " cref=\"" + cref + "\"");
		}

		/// <summary>
		/// Puts the cref in the opening tag and the description as the body, on the same line
		/// unless the description contains line breaks.
		/// </summary>
		private void GenerateXmlCref(string tag, string cref, string description, bool writeComment)
		{
			GenerateXmlElement(tag, "cref=\"" + cref + "\"", description, false, writeComment);
		}

		/// <summary>
		/// The output order is summary (on its own rows), parameters, returns, then, for full info
		/// only, permissions, exceptions, remarks, example and see-also entries. Any entry whose
		/// text is null is skipped, except permissions and exceptions, which are passed on as they
		/// are.
		/// </summary>
		public override void GenerateDocumentation(IXmlDocInfo doc, bool writeComment)
		{
			writer.BeginObject(doc);
			if (doc.Summary != null && doc.Summary.Text != null)
				GenerateXmlElement("summary", null, doc.Summary.Text, true, writeComment);
			if (doc.Parameters != null)
			{
				foreach (IXmlParameterInfo parameter in doc.Parameters)
					if (parameter.Description.Text != null)
						GenerateXmlElement("param", "name=\"" + parameter.Name + "\"", parameter.Description.Text, false, writeComment);
			}
			if (doc.Returns != null && doc.Returns.Text != null)
				GenerateXmlElement("returns", null, doc.Returns.Text, false, writeComment);
			if (doc is IXmlDocFullInfo)
			{
				IXmlDocFullInfo docFull = ((IXmlDocFullInfo)doc);
				if (docFull.Permissions != null)
				{
					foreach (IXmlPermissionInfo permission in docFull.Permissions)
 						GenerateXmlCref("permission", permission.CrefID.FullName, permission.Description.Text, writeComment);
				}
				if (docFull.Exceptions != null)
				{
					foreach (IXmlExceptionInfo exception in docFull.Exceptions)
 						GenerateXmlCref("exception", exception.CrefID.FullName, exception.Description.Text, writeComment);
				}
				if (docFull.Remarks != null && docFull.Remarks.Text != null)
					GenerateXmlElement("remarks", null, docFull.Remarks.Text, false, writeComment);
				if (docFull.Example != null && docFull.Example.Text != null)
					GenerateXmlElement("example", null, docFull.Example.Text, false, writeComment);
				if (docFull.SeeAlsoes != null)
				{
					foreach (IXmlSeeAlso seeAlso in docFull.SeeAlsoes)
 						GenerateXmlCref("seealso", seeAlso.CrefID.FullName);
				}
			}
			writer.EndObject();
		}

		public override void GenerateHidingAllowed(IBooleanValue value)
		{
			writer.BeginObject(value);
			// True writes "new " and false writes nothing.
			if (value.Value)
				writer.Write("new ");
			writer.EndObject();
		}

		public override void GenerateVirtualityModifierValue(ICodeLinkageValue value)
		{
			writer.BeginObject(value);
			writer.Write(formatter.FormatVirtualityModifier(value.Value));
			writer.EndObject();
		}

		public override void GenerateFieldCategoryValue(IFieldModifierValue value)
		{
			writer.BeginObject(value);
			writer.Write(formatter.FormatFieldModifier(value.Value));
			writer.EndObject();
		}

		/// <summary>
		/// Each attribute is written as its own comment line through GenerateAttribute, before the
		/// declaration's modifiers.
		/// </summary>
		public override void GenerateAttributes(IHasAttributes typeDecl)
		{
			if (typeDecl.HasAttributes)
			{
				foreach (IAttribute attribute in typeDecl.Attributes)
					GenerateAttribute(attribute);
			}
		}

		public override void GenerateTypeReference(ITypeReference value)
		{
			// The default suffix is a space so the next token stays separate. Callers pass "." for
			// explicit interface qualifiers and an empty string where a separator or scope
			// follows.
			GenerateTypeReference(value, " ");
		}

		public override void GenerateAccessModifierValue(IMemberAccessValue value)
		{
			writer.BeginObject(value);
			writer.Write(formatter.FormatAccessModifier(value.Value));
			writer.EndObject();
		}

		public override void GenerateInheritanceModifierValue(IClassInheritanceValue value)
		{
			writer.BeginObject(value);
			writer.Write(formatter.FormatInheritanceModifier(value.Value));
			writer.EndObject();
		}

		public override void GenerateTypeReference(ITypeReference value, string stringAfter)
		{
			writer.BeginObject(value);
			// Writes the reference's stored text as it stands plus the suffix, with no resolution
			// or reformatting.
			writer.Write(value.StringValue.Value + stringAfter);
			writer.EndObject();
		}
	}
}
