#region Using directives

using System;

using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.XmlDoc;
using MELMEREN.SourceCode.Languages;

#endregion

namespace MELMEREN.SourceCode.XmlDoc 
{
	/// <summary>
	/// Creates crefs for <see cref="MELMEREN.SourceCode.XmlDoc.Nodes.CrefReferenceXmlElement"/>.
	/// For a list of defined crefs see:
	/// http://msdn.microsoft.com/library/en-us/cptref/html/frlrfSystemXmlXmlElementClassCrefTopic.asp
	/// ECMA Reference (slightly different syntax):
	/// http://www.ecma-international.org/publications/standards/Ecma-334.htm
	/// </summary>
	[CLSCompliant(false)]
	public class XmlCrefComposer: IXmlCrefComposer
	{
		/// <summary>
		/// Creates an XML-documentation cref for the ICodeObject <c>obj</c>
		/// by using the current <see cref="ILanguage"/> set in <see cref="LanguageManager.CurrentLanguage"/>.
		/// <paramref name="obj"/> has to also implement the interface <see cref="MELMEREN.CodeCompletion.ICodeCompletionObject"/>.
		/// </summary>
		public static string ComposeCref(ICodeObject obj)
		{
			// Uses the instance built by the static constructor. It holds the language that was
			// current at that moment and does not follow later CurrentLanguage changes.
			return _crefComposer.Compose(obj);
		}

		/// <summary>
		/// <see cref="IXmlCrefComposer"/>
		/// </summary>
		public ILanguage Language
		{
			get { return _lang; }
		}

		/// <summary>
		/// Creates a reference composer using the current <see cref="ILanguage"/>.
		/// </summary>
		public XmlCrefComposer(): this(LanguageManager.CurrentLanguage) {}

		/// <summary>
		/// Creates a reference composer using the specified <see cref="ILanguage"/>.
		/// </summary>
		public XmlCrefComposer(ILanguage lang)
		{
			// The language is stored only for the Language property. Compose never reads it, so
			// output does not depend on it.
			_lang = lang;
		}

		/// <summary>
		/// Composes the Xml cref for the object by deferring the call to the
		/// static <see cref="MELMEREN.CodeCompletion.XmlDoc.XmlCrefComposer"/>
		/// </summary>
		/// <exception cref="System.ArgumentException">
		/// This implementation of IXmlCrefComposer creates crefs for
		/// <see cref="MELMEREN.CodeCompletion.ICodeCompletionObject"/>s. If the 
		/// IDeclaration does not implement <see cref="MELMEREN.CodeCompletion.ICodeCompletionObject"/>,
		/// a ArgumentException will be thrown.
		/// </exception>
		public string Compose(ICodeObject obj)
		{
			if (obj == null) throw new ArgumentNullException("obj");

			ICodeCompletionObject objcco = obj as ICodeCompletionObject;
			// Only code-completion objects are supported. Anything else is rejected, and the
			// message uses the object's ToString.
			if (objcco == null) throw new ArgumentException("XmlCrefComposer doesn't support type: '" + obj + "'");

			return MELMEREN.CodeCompletion.XmlDoc.XmlCrefComposer.Instance.Compose(objcco);
		}

		private ILanguage _lang;
		protected static XmlCrefComposer _crefComposer;

		/// <summary>
		/// Runs the default constructor, which reads LanguageManager.CurrentLanguage. That in turn
		/// runs LanguageManager's static constructor, so C# is the language here unless
		/// CurrentLanguage was changed first.
		/// </summary>
		static XmlCrefComposer()
		{
			_crefComposer = new XmlCrefComposer();
		}
	}
}
