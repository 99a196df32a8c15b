/*
 * Turns code-model objects (namespaces, types, members, attributes and values) into source text
 * through a GeneratorWriter, and leaves each language's actual output to subclasses through the
 * abstract Generate methods. Each public one-argument wrapper checks its input and opens a
 * ContainerGenerator on the shared writer. It then calls the matching abstract overload and, when
 * its using block ends, flushes any macros that overload queued, so they follow its output. The
 * writer is either handed in by the caller or built here over a TextWriter or Stream using the
 * registered code-style service; only a writer built here is disposed along with the generator. A
 * per-instance counter hands out increasing indices to callers that need unique numbers.
 */
using System;
using System.IO;
using MELMEREN.XUtility;
using MELMEREN.Parser;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode
{
	/// <summary>
	/// Provides auxiliary methods for generation.
	/// </summary>
	[CLSCompliant(false)]
	public abstract class AbstractGenerator : IGenerator, IDisposable
	{
		public abstract void GenerateUnsafeModifier(IHasUnsafeMember typeDecl);

		/// <summary>
		/// Overloads taking an IContainerGenerator are what subclasses implement; when they are
		/// reached through the public wrappers below, the container flushes its queued macros after
		/// the overload returns.
		/// </summary>
		public abstract void GenerateRootNamespace(IRootNamespace ns);
		public abstract void GenerateNestedNamespace(IContainerGenerator containerGenerator, INestedNamespace ns);
		public abstract void GenerateTypeDeclaration(IContainerGenerator containerGenerator, ITypeDeclaration typeDecl);
		public abstract void GenerateClass(IContainerGenerator containerGenerator, IClass typeDecl);
		public abstract void GenerateDirectCode(IContainerGenerator containerGenerator, IDirectContent directContent);
		public abstract void GenerateDocumentation(IXmlDocInfo documentation, bool writeComment);
		public abstract void GenerateConstructor(IContainerGenerator containerGenerator, IConstructor typeDecl);
		public abstract void GenerateOperator(IContainerGenerator containerGenerator, IOperator typeDecl);
		public abstract void GenerateDestructor(IContainerGenerator containerGenerator, IDestructor typeDecl);

		public abstract void GenerateDelegate(IContainerGenerator containerGenerator, IDelegate typeDecl);
		[CLSCompliant(false)]
		public abstract void GenerateEvent(IContainerGenerator containerGenerator, IEvent typeDecl, bool interfaceOnly);
		public abstract void GenerateIndexer(IContainerGenerator containerGenerator, IIndexer typeDecl, bool interfaceOnly);
		public abstract void GenerateProperty(IContainerGenerator containerGenerator, IProperty typeDecl, bool interfaceOnly);
		public abstract void GenerateMethod(IContainerGenerator containerGenerator, IMethod typeDecl, bool interfaceOnly);
		public abstract void GenerateCodeValue(IContainerGenerator containerGenerator, ICodeValue code, ScopeType scopeType);
		public abstract void GenerateField(IContainerGenerator containerGenerator, IField typeDecl);
		public abstract void GenerateEnumeration(IContainerGenerator containerGenerator, IEnumeration typeDecl);

		public abstract void GenerateImports(IImportedNamespaceCollection imports);

		public abstract void GenerateParameterAccessValue(IParameterAccessValue typeDecl);
		public abstract void GenerateFormalParameters(IFormalParameterList typeDecl);
		public abstract void GenerateFormalParametersWithoutParenthesis(IFormalParameterList typeDecl);

		public abstract void GenerateAttributeTargetValue(IAttributeTargetValue value);
		public abstract void GenerateAttributes(IHasAttributes typeDecl);
		public abstract void GenerateNamedParameter(INamedParameter parameter);
		public abstract void GeneratePositionalParameter(IPositionalParameter parameter);
		public abstract void GenerateAttribute(IAttribute typeDecl);

		public abstract void GenerateStringValue(IStringValue value);
		public abstract void GenerateStringValue(string str, IStringValue value);
		public abstract void GenerateInstance(IMemberScopeValue value);
		public abstract void GenerateHidingAllowed(IBooleanValue value);
		public abstract void GenerateVirtualityModifierValue(ICodeLinkageValue value);
		public abstract void GenerateFieldCategoryValue(IFieldModifierValue value);
		public abstract void GenerateTypeReference(ITypeReference value);
		public abstract void GenerateAccessModifierValue(IMemberAccessValue value);
		public abstract void GenerateInheritanceModifierValue(IClassInheritanceValue value);

		public abstract void GenerateTypeReference(ITypeReference value, string stringAfter);

		#region Interface: IGenerator

		/// <summary>
		/// Starts at 1, so the first IssueGlobalUniqueIndex call returns 1 and the next returns 2;
		/// the count belongs to this generator instance and is not shared with others.
		/// </summary>
		private int nextGlobalUniqueIndex= 1;
		
		/// <summary>
		/// The writer this generator writes to.
		/// </summary>
		[CLSCompliant(false)]
		protected GeneratorWriter writer;

		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		/// <param name="generatorWriter"></param>
		public AbstractGenerator(GeneratorWriter generatorWriter) : this(generatorWriter, null)
		{
		}
		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		/// <param name="generatorWriter"></param>
		/// <param name="parserErrorHandler"></param>
		[CLSCompliant(false)]
		public AbstractGenerator(GeneratorWriter generatorWriter, ParserErrorHandler parserErrorHandler)
		{
			// Only the writer is required; a null error handler is stored as given.
			if (generatorWriter== null)
			{
				throw new ArgumentNullException("generatorWriter");
			}
			// Here the writer belongs to the caller: writerInner stays false and textWriter stays
			// null, so Dispose neither disposes this writer nor closes any text writer.
			this.writer= generatorWriter;
			this.parserErrorHandler= parserErrorHandler;
		}
		/// <summary>
		/// Releases all resources used by this object.
		/// </summary>
		public void Dispose()
		{
			// Finish runs first, so the underlying TextWriter is closed before the GeneratorWriter
			// built over it is disposed; a writer supplied by the caller is left undisposed.
			Finish();
			if (writerInner)
			{
				writer.Dispose();
			}
		}

		#endregion
		/// <summary>
		/// The text writer of this code generator.
		/// </summary>
		protected TextWriter textWriter;
		/// <summary>
		/// Set only by the constructor that builds its own GeneratorWriter over a TextWriter, which
		/// both Stream constructors chain into; it decides whether Dispose disposes writer.
		/// </summary>
		private bool writerInner;
		/// <summary>
		/// The parser error handler of this code generator.
		/// </summary>
		[CLSCompliant(false)]
		protected ParserErrorHandler parserErrorHandler;
		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		[CLSCompliant(false)]
		public AbstractGenerator(ILanguage language, TextWriter outStream) : this(language, outStream, null)
		{
		}
		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		[CLSCompliant(false)]
		public AbstractGenerator(ILanguage language, TextWriter outStream, ParserErrorHandler parserErrorHandler)
		{
			// Only the output is checked here; language is passed straight to the GeneratorWriter.
			if (outStream== null)
			{
				throw new ArgumentNullException("outStream");
			}
			this.textWriter= outStream;
			this.parserErrorHandler= parserErrorHandler;
			// The code style is looked up in the global service registry by its interface type and
			// then cast, so an entry of another type throws InvalidCastException at this point.
			ICodeStyleService codeStyle= (ICodeStyleService) XServiceManager.Services[typeof (ICodeStyleService)];
			// Marking the writer as owned here is what makes Dispose dispose it later.
			this.writer= new GeneratorWriter(language, textWriter, codeStyle);
			writerInner= true;
		}
		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		[CLSCompliant(false)]
		public AbstractGenerator(ILanguage language, Stream outStream) : this(language, new StreamWriter(outStream, System.Text.Encoding.UTF8))
		{
		}
		/// <summary>
		/// Creates a new instance of a AbstractGenerator.
		/// </summary>
		[CLSCompliant(false)]
		public AbstractGenerator(ILanguage language, Stream outStream, ParserErrorHandler parserErrorHandler) : this(language, new StreamWriter(outStream), parserErrorHandler)
		{
		}
		/// <value>
		/// The current writer to which the output is written.
		/// </value>
		public GeneratorWriter Writer
		{
			get {
				return writer;
			}
		}
		/// <summary>
		/// Reads straight through to the writer, so it reflects whatever the writer has recorded so
		/// far.
		/// </summary>
		public CodeLocation TopMostCodeLocation
		{
			get {
				return writer.TopMostCodeLocation;
			}
		}

		/// <summary>
		/// Does nothing when the generator was built from a GeneratorWriter, because only the
		/// TextWriter and Stream constructors set textWriter; for an owned writer this closes its
		/// output, so it belongs after all generation.
		/// </summary>
		public void Finish()
		{
			if (textWriter!= null)
			{
				textWriter.Close();
			}
		}

		/// <summary>
		/// The tag is written as given, without escaping: "para" becomes "&lt;para/&gt;", so the
		/// caller must pass a valid element name.
		/// </summary>
		protected void GenerateEmptyXmlElement(string tag)
		{
			writer.Write("<");
			writer.Write(tag);
			writer.Write("/>");
		}

		/// <summary>
		/// "para" gives "&lt;para&gt;"; pairing it with GenerateCloseXmlElement is up to the
		/// caller.
		/// </summary>
		protected void GenerateOpenXmlElement(string tag)
		{
			writer.Write("<");
			writer.Write(tag);
			writer.Write(">");
		}

		protected void GenerateCloseXmlElement(string tag)
		{
			writer.Write("</");
			writer.Write(tag);
			writer.Write(">");
		}

		/// <summary>
		/// Every wrapper from here on follows one pattern: reject null, hand the abstract overload
		/// a fresh ContainerGenerator bound to writer, and let the using block flush whatever it
		/// queued.
		/// </summary>
		public void GenerateNestedNamespace(INestedNamespace ns)
		{
			if (ns== null)
			{
				throw new ArgumentNullException("ns");
			}
			// Disposing the container writes its queued macros after everything the overload wrote
			// itself; the flush also runs if the overload throws, since using disposes on every
			// exit.
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateNestedNamespace(containerGenerator, ns);
			}
		}

		public void GenerateTypeDeclaration(ITypeDeclaration typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateTypeDeclaration(containerGenerator, typeDecl);
			}
		}

		public void GenerateClass(IClass typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateClass(containerGenerator, typeDecl);
			}
		}

		public void GenerateConstructor(IConstructor typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateConstructor(containerGenerator, typeDecl);
			}
		}

		public void GenerateOperator(IOperator typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateOperator(containerGenerator, typeDecl);
			}
		}

		public void GenerateDestructor(IDestructor typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateDestructor(containerGenerator, typeDecl);
			}
		}

		public void GenerateDelegate(IDelegate typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateDelegate(containerGenerator, typeDecl);
			}
		}
		/// <summary>
		/// interfaceOnly is passed through unchanged; the wrapper only adds the null check and the
		/// container.
		/// </summary>
		[CLSCompliant(false)]
		public void GenerateEvent(IEvent typeDecl, bool interfaceOnly)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateEvent(containerGenerator, typeDecl, interfaceOnly);
			}
		}

		public void GenerateIndexer(IIndexer typeDecl, bool interfaceOnly)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateIndexer(containerGenerator, typeDecl, interfaceOnly);
			}
		}
		
		public void GenerateProperty(IProperty typeDecl, bool interfaceOnly)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateProperty(containerGenerator, typeDecl, interfaceOnly);
			}
		}

		public void GenerateMethod(IMethod typeDecl, bool interfaceOnly)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateMethod(containerGenerator, typeDecl, interfaceOnly);
			}
		}
		

		public void GenerateField(IField typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateField(containerGenerator, typeDecl);
			}
		}

		public void GenerateDirectCode(IDirectContent directContent)
		{
			if (directContent== null)
			{
				throw new ArgumentNullException("directContent");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateDirectCode(containerGenerator, directContent);
			}
		}

		public void GenerateEnumeration(IEnumeration typeDecl)
		{
			if (typeDecl== null)
			{
				throw new ArgumentNullException("typeDecl");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateEnumeration(containerGenerator, typeDecl);
			}
		}

		/// <summary>
		/// Only code is checked for null; scopeType is passed on unchanged.
		/// </summary>
		public void GenerateCodeValue(ICodeValue code, ScopeType scopeType)
		{
			if (code== null)
			{
				throw new ArgumentNullException("code");
			}
			using (ContainerGenerator containerGenerator= new  ContainerGenerator(writer))
			{
				GenerateCodeValue(containerGenerator, code, scopeType);
			}
		}

		/// <summary>
		/// Post-increment returns the current value and then advances it, so a new generator yields
		/// 1, 2, 3 on successive calls.
		/// </summary>
		public int IssueGlobalUniqueIndex()
		{
			return  nextGlobalUniqueIndex++;
		}
	}
}
