/*
 * Turns a parsed code model of namespaces, types, members and attributes into Visual Basic source
 * text, writing through the inherited writer. GenerateRootNamespace is the entry point: it writes
 * the imports of every namespace first, then passes each member to a type-specific method, which
 * recurses into nested namespaces, classes and their members. Each piece of output is wrapped in a
 * balanced BeginObject/EndObject pair for the model object that produced it. Container generators
 * are handed down the call chain and flushed to the writer at fixed points. Keywords for access,
 * virtuality, field kind, parameter access and attribute targets come from one shared Visual Basic
 * formatter.
 */
using System;
using System.IO;
using System.Globalization;

using MELMEREN.Localization;
using MELMEREN.XUtility;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.XmlDoc;
using MELMEREN.Parser;

namespace MELMEREN.SourceCode.Languages
{
	internal sealed class VisualBasicGenerator : AbstractGenerator
	{
		/// <summary>
		/// Created once per generator instance. It supplies the keyword text for access,
		/// inheritance, virtuality, field and parameter modifiers, attribute targets and raw
		/// positional values.
		/// </summary>
		private ILanguageFormatter formatter = LanguageManager.VisualBasicLanguage.CreateFormatter();

		public VisualBasicGenerator(GeneratorWriter generatorWriter, ParserErrorHandler parserErrorHandler)
			: base(generatorWriter, parserErrorHandler)
		{
		}

		public VisualBasicGenerator(TextWriter outStream, ParserErrorHandler parserErrorHandler)
			: base(LanguageManager.VisualBasicLanguage, outStream, parserErrorHandler)
		{
		}

		public VisualBasicGenerator(Stream outStream, ParserErrorHandler parserErrorHandler)
			: base(LanguageManager.VisualBasicLanguage, outStream, parserErrorHandler)
		{
		}

		public VisualBasicGenerator(GeneratorWriter generatorWriter)
			: base(generatorWriter)
		{
		}

		public VisualBasicGenerator(TextWriter outStream)
			: base(LanguageManager.VisualBasicLanguage, outStream)
		{
		}

		public VisualBasicGenerator(Stream outStream)
			: base(LanguageManager.VisualBasicLanguage, outStream)
		{
		}

		#region Namespace Generation

		/// <summary>
		/// Walks the namespace tree depth-first, writing this namespace's imports and then those of
		/// each nested namespace. Nested namespaces never write their own imports, so this is how
		/// imports from every level end up at the top of the output.
		/// </summary>
		private void GenerateNamespaceImports(INamespace ns)
		{
			GenerateImports(ns.Imports);
			foreach (INamespaceMember curMember in ns.Members)
			{
				if (curMember is INestedNamespace)
					GenerateNamespaceImports((INestedNamespace)curMember);
			}
		}

		/// <summary>
		/// Hoists all imports, then writes assembly-level attributes and each member followed by a
		/// blank line. A member that is not a nested namespace, type declaration or direct content
		/// throws InvalidOperationException.
		/// </summary>
		public override void GenerateRootNamespace(IRootNamespace ns)
		{
			writer.BeginObject(ns);

			GenerateNamespaceImports(ns);

			GenerateAttributes(ns);

			// This single container generator is passed into every nested namespace and type, and
			// it is flushed only once, after the last top-level member.
			ContainerGenerator containerGenerator = new ContainerGenerator();
			foreach (INamespaceMember curMember in ns.Members)
			{
				if (curMember is INestedNamespace)
				{
					GenerateNestedNamespace(containerGenerator, (INestedNamespace)curMember);
				}
				else if (curMember is ITypeDeclaration)
				{
					GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)curMember);
				}
				else if (curMember is IDirectContent)
				{
					GenerateDirectCode(containerGenerator, (IDirectContent)curMember);
				}
				else
					throw new InvalidOperationException();

				writer.WriteLine();
			}
			containerGenerator.Flush(writer);

			writer.EndObject();
		}

		/// <summary>
		/// Writes "Namespace Name", then each member followed by a line break, and closes the
		/// scope. It reuses the caller's container generator without flushing it, so anything
		/// buffered there is written by the root namespace.
		/// </summary>
		public override void GenerateNestedNamespace(IContainerGenerator containerGenerator, INestedNamespace ns)
		{
			writer.BeginObject(ns);

			GenerateAttributes(ns);

			writer.Write("Namespace ");
			GenerateStringValue(ns.Name);
			writer.GenerateOpenScope(ScopeType.Namespace);
			foreach (INamespaceMember curMember in ns.Members)
			{
				if (curMember is INestedNamespace)
				{
					GenerateNestedNamespace(containerGenerator, (INestedNamespace)curMember);
				}
				else if (curMember is ITypeDeclaration)
				{
					GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)curMember);
				}
				else if (curMember is IDirectContent)
				{
					GenerateDirectCode(containerGenerator, (IDirectContent)curMember);
				}
				else
					throw new InvalidOperationException();

				writer.WriteLine();
			}
			writer.GenerateCloseScope(ScopeType.Namespace);

			writer.EndObject();
		}
		#endregion // Namespace Generation

		#region Type Declaration
		/// <summary>
		/// Documentation is emitted, inside its own object bracket, before the declaration itself.
		/// Dispatch is by runtime kind in a fixed order: class, then delegate, then enumeration.
		/// </summary>
		public override void GenerateTypeDeclaration(IContainerGenerator containerGenerator, ITypeDeclaration typeDecl)
		{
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
			// Any other kind of declaration does not fail. Instead a Visual Basic comment line
			// naming the type is written, so that generation can go on.
			writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "' Unknown type declaration ({0})", typeDecl.Name.Value));
		}

		/// <summary>
		/// Writes modifiers, then the header and body for the class, structure or interface
		/// stereotype. Any other stereotype throws NotImplementedException. Each type gets its own
		/// container generator for its members, and that generator is flushed just before the
		/// closing scope.
		/// </summary>
		public override void GenerateClass(IContainerGenerator containerGenerator, IClass typeDecl)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);

			GenerateAccessModifierValue(typeDecl.Access);
			
			GenerateHidingAllowed(typeDecl.IsHiding);

			// This generator is separate from the caller's one, so output buffered for members
			// lands inside this type's scope and not after it.
			ContainerGenerator typeContainerGenerator = new ContainerGenerator();

			switch (typeDecl.ClassType.Value)
			{
				case ClassStereotype.Class:
					GenerateInheritanceModifierValue(typeDecl.Inheritance);

					writer.Write("Class ");
					GenerateStringValue(typeDecl.Name);
					// Base type and interfaces follow the name. For example, base B with
					// interfaces IA and IB gives "Class C Inherits B Implements IA, IB".
					if (typeDecl.BaseType.IsAssigned || typeDecl.ImplementedInterfaces.Count > 0)
					{
						if (typeDecl.BaseType.IsAssigned)
						{
							writer.Write(" Inherits ");
							GenerateTypeReference(typeDecl.BaseType, string.Empty);
						}
						if (typeDecl.ImplementedInterfaces.Count > 0)
							writer.Write(" Implements ");

						// The flag is false until the first interface is written, so ", " goes
						// before every interface except the first.
						var first = false;
						foreach (ITypeReference implementedInterface in typeDecl.ImplementedInterfaces)
						{
							if (first)
								writer.Write(", ");
							GenerateTypeReference(implementedInterface, string.Empty);
							first = true;
						}
					}

					writer.GenerateOpenScope(ScopeType.Class);
					{
						// A custom class generator writes its output first inside the class scope,
						// and it gets the outer container generator, not the one for this type.
						if (typeDecl is ICustomClassGenerator)
							((ICustomClassGenerator)typeDecl).PerformGeneration(containerGenerator, writer, this, parserErrorHandler);

						GenerateCompoundTypeDeclaration(typeContainerGenerator, typeDecl);

						typeContainerGenerator.Flush(writer);
					}
					writer.GenerateCloseScope(ScopeType.Class);
					break;

				// Structures write no inheritance modifier or base type, only the name and any
				// implemented interfaces.
				case ClassStereotype.Structure:
					writer.Write( "Structure ");
					GenerateStringValue(typeDecl.Name);
					if (typeDecl.ImplementedInterfaces.Count > 0)
					{
						writer.Write(" Implements ");

						var first = false;
						foreach (ITypeReference implementedInterface in typeDecl.ImplementedInterfaces)
						{
							if (first)
								writer.Write(", ");
							GenerateTypeReference(implementedInterface, string.Empty);
							first = true;
						}
					}

					writer.GenerateOpenScope( ScopeType.Structure );
					{
						GenerateCompoundTypeDeclaration(typeContainerGenerator, typeDecl);
						typeContainerGenerator.Flush(writer);
					}
					writer.GenerateCloseScope( ScopeType.Structure );
					break;

				case ClassStereotype.Interface:
					writer.Write( "Interface ");
					GenerateStringValue(typeDecl.Name);
					if (typeDecl.ImplementedInterfaces.Count > 0)
					{
						writer.Write(" Implements ");

						var first = false;
						foreach (ITypeReference implementedInterface in typeDecl.ImplementedInterfaces)
						{
							if (first)
								writer.Write(", ");
							GenerateTypeReference(implementedInterface, string.Empty);
							first = true;
						}
					}

					writer.GenerateOpenScope( ScopeType.Interface );
					{
						GenerateCompoundTypeDeclaration(typeContainerGenerator, typeDecl);
						typeContainerGenerator.Flush(writer);
					}
					writer.GenerateCloseScope( ScopeType.Interface );
					break;

				default:
					throw new NotImplementedException();
			}
			writer.EndObject();
		}


		/// <summary>
		/// Writes "Sub New" with its parameter list and an optional chained constructor call on the
		/// same line, followed by the body. The body is written with the Constructor scope.
		/// </summary>
		public override void GenerateConstructor(IContainerGenerator containerGenerator, IConstructor typeDecl)
		{
			writer.BeginObject(typeDecl);
			
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			writer.Write("Sub New");

			GenerateFormalParameters(typeDecl.FormalParameters);

			// With SuperCall.None neither a call nor an argument list is written. Base and Chained
			// map to "MyBase.New" and "Me.New", and any other value throws
			// ArgumentOutOfRangeException.
			if (typeDecl.SuperCall.Value != SuperCall.None)
			{
				writer.BeginObject(typeDecl.SuperCall);
				switch (typeDecl.SuperCall.Value)
				{
					case SuperCall.Base:
						writer.Write(" MyBase.New");
						break;
					case SuperCall.Chained:
						writer.Write(" Me.New");
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				writer.EndObject();

				// Arguments are comma-separated and always enclosed in parentheses. For example,
				// two arguments give " MyBase.New(a, b)", and no arguments give " MyBase.New()".
				writer.Write("(");
				bool first = true;
				foreach (IPositionalParameter curArg in typeDecl.SuperConstructorArgs)
				{
					if ( !first )
						writer.Write(", ");
					GeneratePositionalParameter(curArg);
					first = false;
				}
				writer.Write(")");
			}

			GenerateCodeValue(
				containerGenerator,
				typeDecl.Code,
				ScopeType.Constructor);
			writer.EndObject();
		}

		public override void GenerateOperator(IContainerGenerator containerGenerator, IOperator typeDecl)
		{
			writer.BeginObject(typeDecl);
			writer.Write("'operator is not supported yet");
			writer.EndObject();
		}

		/// <summary>
		/// Writes every member of a class, structure or interface, flushing the type's container
		/// generator after each one. Member kinds that match none of the branches are skipped
		/// without output.
		/// </summary>
		private void GenerateCompoundTypeDeclaration(ContainerGenerator containerGenerator, IClass typeDecl)
		{
			bool isInterface = typeDecl.IsInterface;

			ITypeMember lastTypeDecl = null;
			foreach (ITypeMember curMember in typeDecl.Members)
			{
				// The first member always gets a blank line before it. After that, in
				// non-interface types every member except a field gets one, so runs of fields stay
				// together. Interface members after the first get none.
				if (lastTypeDecl == null || !typeDecl.IsInterface && !(curMember is IField))
					writer.WriteLine();

				// Nested types, type constructors, constructors, operators and fields are left out
				// of interfaces. Methods, properties, events and indexers are passed the interface
				// flag instead, and they switch to a signature-only form.
				if (curMember is ITypeDeclaration)
				{
					if (!isInterface)
						GenerateTypeDeclaration(containerGenerator, (ITypeDeclaration)curMember);
				}
				else
				{
					if (curMember is IXmlDocInfo)
					{
						writer.BeginObject(curMember);
						GenerateDocumentation(curMember as IXmlDocInfo, true);
						writer.EndObject();
					}

					// A type constructor always has an empty parameter list and is written as
					// "Shared Sub New()" with the TypeConstructor scope.
					if (curMember is ITypeConstructor)
					{
						if (!isInterface)
						{
							writer.BeginObject(curMember);
							writer.Write("Shared Sub New");
							writer.Write("()");
							GenerateCodeValue(
								containerGenerator,
								((ITypeConstructor)curMember).Code,
								ScopeType.TypeConstructor);
							writer.EndObject();
						}
					}
					else if (curMember is IConstructor)
					{
						if (!isInterface)
							GenerateConstructor(containerGenerator, (IConstructor)curMember);
					}
					else if (curMember is IDestructor)
					{
						// A destructor is written only when the owning type is a class, so it
						// never appears in structures.
						if (!isInterface && typeDecl.IsClass)
							GenerateDestructor(containerGenerator, (IDestructor)curMember);
					}
					else if (curMember is IOperator)
					{
						if (!isInterface)
							GenerateOperator(containerGenerator, (IOperator)curMember);
					}
					else if (curMember is IField)
					{
						if (!isInterface)
							GenerateField(containerGenerator, (IField)curMember);
					}
					else if (curMember is IMethod)
					{
						GenerateMethod(containerGenerator, (IMethod)curMember, isInterface);
					}
					else if (curMember is IProperty)
					{
						GenerateProperty(containerGenerator, (IProperty)curMember, isInterface);
					}
					else if (curMember is IEvent)
					{
						GenerateEvent(containerGenerator, (IEvent)curMember, isInterface);
					}
					else if (curMember is IIndexer)
					{
						GenerateIndexer(containerGenerator, (IIndexer)curMember, isInterface);
					}
					else if (curMember is IDirectContent)
					{
						GenerateDirectCode(containerGenerator, (IDirectContent)curMember);
					}
				}
				containerGenerator.Flush(writer);

				lastTypeDecl = curMember;
			}
		}

		#region CodeType
		/// <summary>
		/// Returns without output when given null. Otherwise writes the formatter's override
		/// prefix, then "Sub Finalize()" and the body in the Destructor scope.
		/// </summary>
		public override void GenerateDestructor(IContainerGenerator containerGenerator, IDestructor typeDecl)
		{
			if (typeDecl == null)
				return;

			writer.BeginObject(typeDecl);

			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			writer.Write(this.formatter.FormatVirtualityModifier(CodeLinkage.Override) + "Sub Finalize()");

			GenerateCodeValue(containerGenerator, typeDecl.Code, ScopeType.Destructor);
			writer.EndObject();
		}
		#endregion // CodeType

		#region Delegate
		/// <summary>
		/// Writes a one-line Delegate declaration with no body. Unsafe delegates throw, because
		/// GenerateUnsafeModifier throws for them.
		/// </summary>
		public override void GenerateDelegate(IContainerGenerator containerGenerator, IDelegate typeDecl)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);

			// A delegate is a Sub when its resolved return type equals the language's resolved
			// built-in void type. Otherwise it is a Function, and its "As ReturnType" clause is
			// written after the parameters.
			bool isSub = typeDecl.ReturnType.CodeCompletionResolve().TypeEquals(
				LanguageManager.VisualBasicLanguage.BuiltinTypes.voidT.CodeCompletionResolve());
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateUnsafeModifier(typeDecl);
			GenerateHidingAllowed(typeDecl.IsHiding);
			writer.Write("Delegate ");
			if (isSub)
				writer.Write("Sub ");
			else
				writer.Write("Function ");
			GenerateStringValue(typeDecl.Name);
			GenerateFormalParameters(typeDecl.FormalParameters);

			if (!isSub)
			{
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.ReturnType);
			}
			writer.EndObject();
		}
		#endregion // Delegate

		#region Event
		/// <summary>
		/// Writes an Event line of the form "Event Name As DelegateType". The interface form leaves
		/// out access, Shared and virtuality.
		/// </summary>
		public override void GenerateEvent(IContainerGenerator containerGenerator, IEvent typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);

			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				writer.Write("Event ");
				GenerateStringValue(typeDecl.Name);
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.DelegateType);
			}
			else
			{
				// An explicit interface implementation gets no access modifier, and its name is
				// qualified. For example, interface IFoo and event Changed give "Event
				// IFoo.Changed As Handler".
				bool isInterfaceImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!isInterfaceImpl)
					GenerateAccessModifierValue(typeDecl.Access);

				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);
				writer.Write("Event ");
				if (isInterfaceImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");

				GenerateStringValue(typeDecl.Name);
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.DelegateType);
			}

			writer.EndObject();
		}
		#endregion // Event

		#region Indexer
		/// <summary>
		/// Indexers are always written as a property named Item, with the indexer's formal
		/// parameters.
		/// </summary>
		public override void GenerateIndexer(IContainerGenerator containerGenerator, IIndexer typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);

			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				// ReadOnly is written when only the getter is declared, and WriteOnly when only
				// the setter is. When both or neither are declared, no keyword is written.
				if (typeDecl.GetAccessor.IsDeclared.Value && !typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("ReadOnly ");
				else if (!typeDecl.GetAccessor.IsDeclared.Value && typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("WriteOnly ");

				GenerateUnsafeModifier(typeDecl);
				writer.Write("Property Item");
				GenerateFormalParameters(typeDecl.FormalParameters);
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.Type);
			}
			else
			{
				bool isInterfaceImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!isInterfaceImpl)
					GenerateAccessModifierValue(typeDecl.Access);

				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);

				if (typeDecl.GetAccessor.IsDeclared.Value && !typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("ReadOnly ");
				else if (!typeDecl.GetAccessor.IsDeclared.Value && typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("WriteOnly ");
				writer.Write("Property ");
				if (isInterfaceImpl)
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				writer.Write("Item");
				GenerateFormalParameters(typeDecl.FormalParameters);
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.Type);
				writer.GenerateOpenScope(ScopeType.Indexer);
				// For abstract indexers the scope is still opened and closed, but no accessor
				// bodies are written between them.
				if (typeDecl.Linkage.Value != CodeLinkage.Abstract)
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
					{
						writer.Write("Get");
						GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code,
						    ScopeType.Get);
					}
					if (typeDecl.SetAccessor.IsDeclared.Value)
					{
						writer.Write("Set");
						GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code,
						    ScopeType.Set);
					}
				}
				writer.GenerateCloseScope(ScopeType.Indexer);
			}
			writer.EndObject();
		}
		#endregion // Indexer

		#region Property
		/// <summary>
		/// Follows the same pattern as the indexer, but uses the property name with an empty "()"
		/// parameter list. In the full form, attributes of each accessor are also written before
		/// its Get or Set.
		/// </summary>
		public override void GenerateProperty(IContainerGenerator containerGenerator, IProperty typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);

			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateUnsafeModifier(typeDecl);
				if (typeDecl.GetAccessor.IsDeclared.Value && !typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("ReadOnly ");
				else if (!typeDecl.GetAccessor.IsDeclared.Value && typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("WriteOnly ");

				writer.Write("Property ");
				GenerateStringValue(typeDecl.Name);
				writer.Write("()");
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.Type);
			}
			else
			{
				bool isInterfaceImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!isInterfaceImpl)
					GenerateAccessModifierValue(typeDecl.Access);

				GenerateUnsafeModifier(typeDecl);
				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);
				GenerateVirtualityModifierValue(typeDecl.Linkage);

				if (typeDecl.GetAccessor.IsDeclared.Value && !typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("ReadOnly ");
				else if (!typeDecl.GetAccessor.IsDeclared.Value && typeDecl.SetAccessor.IsDeclared.Value)
					writer.Write("WriteOnly ");

				writer.Write("Property ");
				if (isInterfaceImpl )
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
				GenerateStringValue(typeDecl.Name);
				writer.Write("()");
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.Type);
				writer.GenerateOpenScope(ScopeType.Property);
				if (typeDecl.Linkage.Value != CodeLinkage.Abstract)
				{
					if (typeDecl.GetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.GetAccessor);

						writer.Write("Get");
						GenerateCodeValue(containerGenerator, typeDecl.GetAccessor.Code,
						    ScopeType.Get);
					}
					if (typeDecl.SetAccessor.IsDeclared.Value)
					{
						GenerateAttributes(typeDecl.SetAccessor);

						writer.Write("Set");
						GenerateCodeValue(containerGenerator, typeDecl.SetAccessor.Code,
						    ScopeType.Set);
					}
				}
				writer.GenerateCloseScope(ScopeType.Property);
			}
			writer.EndObject();
		}
		#endregion // Property

		#region Method
		/// <summary>
		/// Writes a Sub or Function signature and, unless abstract or interface-only, its body. The
		/// choice rests on whether the resolved return type equals the built-in void type.
		/// </summary>
		public override void GenerateMethod(IContainerGenerator containerGenerator, IMethod typeDecl, bool interfaceOnly)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			var isVoidType = typeDecl.Type.CodeCompletionResolve().TypeEquals(
				LanguageManager.VisualBasicLanguage.BuiltinTypes.voidT.CodeCompletionResolve());

			// A custom generator runs after the attributes but before the signature, so its output
			// comes ahead of the method header.
			if (typeDecl is ICustomGenerator)
				((ICustomGenerator)typeDecl).PerformGeneration(containerGenerator, writer, this, parserErrorHandler);

			if (interfaceOnly)
			{
				GenerateHidingAllowed(typeDecl.IsHiding);
				if (isVoidType)
					writer.Write("Sub ");
				else
					writer.Write("Function ");

				GenerateStringValue(typeDecl.Name);
				GenerateFormalParameters(typeDecl.FormalParameters);
				if (!isVoidType)
				{
					writer.Write(" As ");
					GenerateTypeReference(typeDecl.Type);
				}
			}
			else
			{
				// Explicit implementations have no access modifier. Instead, " Implements
				// IFoo.Name" is appended after the signature, reusing the method's own name.
				bool isInterfaceImpl = typeDecl.ExplicitInterface.IsAssigned;
				if (!isInterfaceImpl)
					GenerateAccessModifierValue(typeDecl.Access);

				GenerateHidingAllowed(typeDecl.IsHiding);
				GenerateInstance(typeDecl.Scope);

				GenerateVirtualityModifierValue(typeDecl.Linkage);
				if (isVoidType)
					writer.Write("Sub ");
				else
					writer.Write("Function ");

				GenerateStringValue(typeDecl.Name);
				GenerateFormalParameters(typeDecl.FormalParameters);
				if (!isVoidType)
				{
					writer.Write(" As ");
					GenerateTypeReference(typeDecl.Type);
				}
				if (isInterfaceImpl)
				{
					writer.Write(" Implements ");
					GenerateTypeReference(typeDecl.ExplicitInterface, ".");
					GenerateStringValue(typeDecl.Name);
				}

				// Abstract methods get no body. Others get a procedure scope for Subs and a
				// function scope for Functions.
				if (typeDecl.Linkage.Value != CodeLinkage.Abstract)
				{
					GenerateCodeValue(
						containerGenerator,
						typeDecl.Code,
						isVoidType ? ScopeType.ProcedureDeclaration : ScopeType.FunctionDeclaration
						);
				}
			}
			writer.EndObject();
		}
		#endregion // Method

		#endregion // Type Declaration

		#region Code Generation
		/// <summary>
		/// Writes a member body by creating a code generator from the code value and letting it
		/// produce the body within the given scope. ScopeType.Unknown means no scope is opened or
		/// closed around the output.
		/// </summary>
		public override void GenerateCodeValue(IContainerGenerator containerGenerator, ICodeValue code, ScopeType scopeType)
		{
			writer.Write(string.Empty);
			// With no code at all, a placeholder comment is written, still wrapped in the
			// requested scope so the surrounding declaration stays closed. No object bracket is
			// opened for the missing code.
			if (code == null || code.Value == null)
			{
				if (scopeType != ScopeType.Unknown)
					writer.GenerateOpenScope(scopeType);

				writer.WriteLine("' No code specified");

				if (scopeType != ScopeType.Unknown)
					writer.GenerateCloseScope(scopeType);
				return;
			}
			writer.BeginObject(code);
			// The finally block closes the object bracket even when the code generator throws, so
			// the writer's BeginObject/EndObject pairs stay balanced.
			try
			{
				ICodeGenerator codeGenerator = code.Value.CreateCodeGenerator();
				if (codeGenerator != null)
					codeGenerator.Generate(containerGenerator, this, writer, code.Value, parserErrorHandler, scopeType);
				else
				{
					if (scopeType != ScopeType.Unknown)
						writer.GenerateOpenScope(scopeType);

					writer.WriteLine("' Unknown code representation");

					if (scopeType != ScopeType.Unknown)
						writer.GenerateCloseScope(scopeType);
				}
			}
			finally
			{
				writer.EndObject();
			}
		}
		#endregion // Code Generation

		#region Direct Code
		/// <summary>
		/// Direct content is written verbatim through GenerateCodeValue with the Unknown scope, so
		/// no block keywords surround it.
		/// </summary>
		public override void GenerateDirectCode(IContainerGenerator containerGenerator, IDirectContent directContent)
		{
			writer.BeginObject(directContent);
			GenerateCodeValue(containerGenerator, directContent.DirectCodeValue, ScopeType.Unknown);
			writer.EndObject();
		}
		#endregion Direct Code

		#region Documentation
		public override void GenerateDocumentation(IXmlDocInfo documentation, bool writeComment)
		{
		}
		#endregion // Documentation

		#region Field
		/// <summary>
		/// Writes a single line of the form "[access] [Shadows] [Shared] [modifier] Name As Type",
		/// ending with a line break.
		/// </summary>
		public override void GenerateField(IContainerGenerator containerGenerator, IField typeDecl)
		{
			writer.BeginObject(typeDecl);

			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateHidingAllowed(typeDecl.IsHiding);
			GenerateInstance(typeDecl.Scope);
			GenerateFieldCategoryValue(typeDecl.Modifier);

			GenerateStringValue(typeDecl.Name);
			writer.Write(" As ");
			GenerateTypeReference(typeDecl.Type);

			writer.WriteLine();
			writer.EndObject();
		}
		#endregion // Field

		#region Enumeration
		/// <summary>
		/// Writes each enumeration member on its own line. The "As" clause is written only when an
		/// underlying type exists and is assigned.
		/// </summary>
		public override void GenerateEnumeration(IContainerGenerator containerGenerator, IEnumeration typeDecl)
		{
			writer.BeginObject(typeDecl);
			GenerateAttributes(typeDecl);
			GenerateAccessModifierValue(typeDecl.Access);
			GenerateHidingAllowed(typeDecl.IsHiding);
			writer.Write("Enum ");
			GenerateStringValue(typeDecl.Name);
			if (typeDecl.UnderlyingType != null && typeDecl.UnderlyingType.IsAssigned)
			{
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.UnderlyingType);
			}
			writer.GenerateOpenScope(ScopeType.Enumeration);
			foreach (IEnumerationMember curMember in typeDecl.Members)
			{
				GenerateStringValue(curMember.Name);
				// An initializer is written only when the expression is non-null and non-empty,
				// with no spaces around the sign. For example, member A with expression 1 gives
				// "A=1".
				if (curMember.InitialExpression.Value != null &&
					curMember.InitialExpression.Value.Length > 0)
				{
					writer.Write("=");
					GenerateStringValue(curMember.InitialExpression);
				}
				writer.WriteLine();
			}
			writer.GenerateCloseScope(ScopeType.Enumeration);
			writer.EndObject();
		}
		#endregion // Enumeration

		#region Modifiers
		/// <summary>
		/// Writes nothing in any case. It throws NotImplementedException when the member is marked
		/// unsafe and tolerates a null argument.
		/// </summary>
		public override void GenerateUnsafeModifier(IHasUnsafeMember typeDecl)
		{
			if (typeDecl != null && typeDecl.IsUnsafeMember.Value)
				throw new NotImplementedException();
		}
		#endregion Modifiers

		#region Imports
		/// <summary>
		/// Writes one "Imports" line per namespace, and a blank line after the block only if at
		/// least one import was written.
		/// </summary>
		public override void GenerateImports(IImportedNamespaceCollection imports)
		{
			writer.BeginObject(imports);
			bool wasImports = false;
			foreach (IImportedNamespace curNs in imports)
			{
				writer.Write("Imports ");
				// A non-empty alias gives "Imports Alias = Namespace". Otherwise only the
				// namespace name is written.
				if (curNs.AliasName.Value.Length > 0)
					writer.Write(curNs.AliasName.Value + " = ");
				writer.WriteLine(curNs.NamespaceName.Value);
				wasImports = true;
			}
			if (wasImports)
				writer.WriteLine();
			writer.EndObject();
		}
		#endregion
		#region Formal Parameters
		public override void GenerateParameterAccessValue(IParameterAccessValue typeDecl)
		{
			writer.BeginObject(typeDecl);
			writer.Write(this.formatter.FormatParameterAccess(typeDecl.Value));
			writer.EndObject();
		}

		public override void GenerateFormalParameters(IFormalParameterList typeDecl)
		{
			writer.Write("(");
			GenerateFormalParametersWithoutParenthesis(typeDecl);
			writer.Write(")");
		}

		/// <summary>
		/// Fixed parameters are written as "[access] Name As Type", separated by commas. The
		/// counter places a comma before every parameter except the first, including the ParamArray
		/// one.
		/// </summary>
		public override void GenerateFormalParametersWithoutParenthesis(IFormalParameterList typeDecl)
		{
			writer.BeginObject(typeDecl);
			int parameterCounter = 0;
			foreach (IFixedFormalParameter curParam in typeDecl.FixedParameters)
			{
				if (parameterCounter > 0)
					writer.Write(", ");

				GenerateAttributes(curParam);
				GenerateParameterAccessValue(curParam.Access);
				GenerateStringValue(curParam.Name);
				writer.Write(" As ");
				GenerateTypeReference(curParam.Type, string.Empty);

				parameterCounter++;
			}
			// The array parameter always comes last and is written as "ParamArray Name As Type".
			if (typeDecl.ArrayParameter != null)
			{
				if (parameterCounter > 0)
					writer.Write(", ");

				GenerateAttributes(typeDecl.ArrayParameter);
				writer.Write("ParamArray ");
				GenerateStringValue(typeDecl.ArrayParameter.Name);
				writer.Write(" As ");
				GenerateTypeReference(typeDecl.ArrayParameter.Type);
			}
			writer.EndObject();
		}
		#endregion

		#region Attributes
		public override void GenerateAttributeTargetValue(IAttributeTargetValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatAttributeTarget(value.Value));
			writer.EndObject();
		}

		/// <summary>
		/// Writes each attribute in collection order, and writes nothing when HasAttributes is
		/// false.
		/// </summary>
		public override void GenerateAttributes(IHasAttributes typeDecl)
		{
			if (typeDecl.HasAttributes)
			{
				foreach (IAttribute curAttribute in typeDecl.Attributes)
					GenerateAttribute(curAttribute);
			}
		}

		public override void GenerateNamedParameter(INamedParameter parameter)
		{
			writer.BeginObject(parameter);
			writer.Write("'named parameter is not supported yet");
			writer.EndObject();
		}

		/// <summary>
		/// When RawValue is set, the expression text is passed through the formatter's FormatValue
		/// before writing. Otherwise the text is written as it stands. Either way the output is
		/// bracketed with the expression object.
		/// </summary>
		public override void GeneratePositionalParameter(IPositionalParameter parameter)
		{
			writer.BeginObject(parameter);
			if (parameter.RawValue.Value)
				GenerateStringValue( formatter.FormatValue(parameter.Expression.Value), parameter.Expression);
			else
				GenerateStringValue(parameter.Expression);
			writer.EndObject();
		}

		/// <summary>
		/// Writes "&lt;Target Name(positional, named)&gt;" on its own line. Positional parameters
		/// come before named ones, and the parentheses are always written, even when there are no
		/// parameters.
		/// </summary>
		public override void GenerateAttribute(IAttribute typeDecl)
		{
			writer.BeginObject(typeDecl);
			writer.Write("<");
			GenerateAttributeTargetValue(typeDecl.Target);

			// Removes the trailing "Attribute" suffix, which is 9 characters. For example,
			// "SerializableAttribute" becomes "Serializable", and then "<Serializable()>" is
			// written.
			string attributeName = typeDecl.AttributeType.Value.Format();
			if (attributeName != null && attributeName.EndsWith("Attribute"))
				attributeName = attributeName.Substring(0, attributeName.Length - 9);

			writer.BeginObject(typeDecl.AttributeType);
			writer.Write(attributeName);
			writer.EndObject();

			writer.Write("(");

			// True until the first parameter of either list is written. So the comma separator
			// works across both lists: one positional and one named parameter give "(p, n)".
			bool doContinue = true;
			foreach (IPositionalParameter curParam in typeDecl.ParameterList.PositionalParameters)
			{
				if (!doContinue)
					writer.Write(", ");
				GeneratePositionalParameter(curParam);
				doContinue = false;
			}
			foreach (INamedParameter curParam in typeDecl.ParameterList.NamedParameters)
			{
				if (!doContinue)
					writer.Write(", ");
				GenerateNamedParameter(curParam);
				doContinue = false;
			}
			writer.Write(")");
			// With no target, the line ends with " _", the Visual Basic line-continuation mark,
			// which joins the attribute to the following declaration line. With a target it ends
			// with ">" alone.
			if (typeDecl.Target.Value == AttributeTarget.None)
				writer.WriteLine("> _");
			else
				writer.WriteLine(">");
			writer.EndObject();
		}
		#endregion

		#region Basic types

		public override void GenerateStringValue(IStringValue value)
		{
			writer.BeginObject(value);
			this.writer.Write(value.Value);
			writer.EndObject();
		}

		public override void GenerateStringValue(string str, IStringValue value)
		{
			writer.BeginObject(value);
			this.writer.Write(str);
			writer.EndObject();
		}

		/// <summary>
		/// Only class scope writes "Shared ". Any other scope writes nothing, but the value is
		/// still bracketed.
		/// </summary>
		public override void GenerateInstance(IMemberScopeValue value)
		{
			writer.BeginObject(value);
			if (value.Value == MemberScope.Class)
				writer.Write("Shared ");
			writer.EndObject();
		}

		/// <summary>
		/// Writes "Shadows " when hiding is set.
		/// </summary>
		public override void GenerateHidingAllowed(IBooleanValue value)
		{
			writer.BeginObject(value);
			if (value.Value)
				writer.Write("Shadows ");
			writer.EndObject();
		}

		public override void GenerateVirtualityModifierValue(ICodeLinkageValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatVirtualityModifier(value.Value));
			writer.EndObject();
		}

		public override void GenerateFieldCategoryValue(IFieldModifierValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatFieldModifier(value.Value));
			writer.EndObject();
		}

		/// <summary>
		/// This overload appends a single space after the type name. Parameter lists and explicit
		/// interface names call the two-argument form with an empty string or "." instead.
		/// </summary>
		public override void GenerateTypeReference(ITypeReference value)
		{
			GenerateTypeReference(value, " ");
		}

		public override void GenerateAccessModifierValue(IMemberAccessValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatAccessModifier(value.Value));
			writer.EndObject();
		}

		public override void GenerateInheritanceModifierValue(IClassInheritanceValue value)
		{
			writer.BeginObject(value);
			writer.Write(this.formatter.FormatInheritanceModifier(value.Value));
			writer.EndObject();
		}

		/// <summary>
		/// Writes the type reference's stored string text followed by the suffix. For example,
		/// "IFoo" with suffix "." gives "IFoo.".
		/// </summary>
		public override void GenerateTypeReference(ITypeReference value, string stringAfter)
		{
			writer.BeginObject(value);
			writer.Write(value.StringValue.Value + stringAfter);
			writer.EndObject();
		}

		#endregion
	}
}
