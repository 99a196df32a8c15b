/*
 * Root class for reflected type members. It keeps the reflection attribute provider that
 * subclasses read attributes from, finds XML documentation by cref through the root namespace's
 * documentation manager, works out the editor-browsable state, and implements the code-completion
 * object. Code-completion flags start in the virtual CodeCompletionAdditionals property, which the
 * subclasses shown extend by calling base and OR-ing in their own flags. Members that only some
 * entities can answer throw InvalidOperationException here and are reimplemented by Field and
 * Property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

using MELMEREN.CodeCompletion;

using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode.ReflectedData {
	/// <summary>
	/// TypeMember
	/// </summary>
	public abstract class TypeMember : LanguageEntity, ITypeMember, ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionAttributeSet {

		#region IHasXmlDocumentation Members

		/// <summary>
		/// The documentation string is held weakly so it can be collected and fetched again later;
		/// notFound records a failed lookup permanently so that it is not repeated.
		/// </summary>
		private System.WeakReference node = new WeakReference(null);
		private bool notFound = false;

		public string GetXmlDocumentationOuter() {
			string xmlInner = this.GetXmlDocumentationInner();
			// Null or empty inner text gives null rather than an empty member element.
			if (xmlInner == null || xmlInner.Length == 0)
				return null;
			return "<member>" + xmlInner + "</member>";
		}

		public string GetXmlDocumentationInner() {
			try {
				if (notFound)
					return null;
				if (node.Target != null)
					return (string)node.Target;
				// Checked again under the lock so that two threads do not both run the lookup. An
				// exception while composing the cref or finding the document returns null without
				// setting notFound, so a later call tries again.
				lock(this) {
					if (node.Target != null)
						return (string)node.Target;
					string cref = XmlCrefComposer.ComposeCref(this);
					node.Target = ((RootNamespace) Utils.GetRootNamespace(this)).DocumentationManager.FindDocByCRef(cref);
					if (node.Target == null)
						notFound = true;
					return (string)node.Target;
				}
			} catch (Exception) {
				return null;
			}
		}

		#endregion

		#region IHiding Members

		public abstract IBooleanValue IsHiding {
			get;
		}

		#endregion

		#region ITypeMember Members

		[CLSCompliant(false)]
		public ITypeDeclaration DeclaringMember {
			get {
				return Parent as ITypeDeclaration;
			}
		}

		#endregion

		#region IHasMemorizer Members

		private System.ComponentModel.EditorBrowsableState browsableState;
		private bool browsableStateLoaded;

		public System.ComponentModel.EditorBrowsableState EditorBrowsableState {
			get {
				if(!browsableStateLoaded) {
					bool detected;
					// The provider is asked first. Only when it reports nothing detected is the
					// member's own EditorBrowsableAttribute read, and a member without one counts
					// as Always. The result is computed once and then stored.
					browsableState = EditorBrowsableProvider.GetEditorBrowsableState(this, out detected);
					if(!detected) {
						if(attributeProvider.IsDefined(typeof(EditorBrowsableAttribute), false)) {
							EditorBrowsableAttribute[] copies = (EditorBrowsableAttribute[])attributeProvider.GetCustomAttributes(typeof(EditorBrowsableAttribute), false);
							if(copies != null && copies.Length > 0)
								browsableState = copies[0].State;
						} else browsableState = EditorBrowsableState.Always;
					}
					browsableStateLoaded = true;
				}
				return browsableState;
			}
		}

		#endregion

		private bool obfuscated;

		public bool Obfuscated {
			get {
				return obfuscated;
			}
		}

		protected readonly ICustomAttributeProvider attributeProvider;

		public ICustomAttributeProvider AttributeProvider {
			get {
				return attributeProvider;
			}
		}

		public TypeMember(LanguageEntity parentEntity, bool parentObfuscated, ICustomAttributeProvider attributeProvider) : base(parentEntity) {
			// A null provider is rejected at construction, so later code reads attributeProvider
			// without checking it.
			if (attributeProvider == null)
				throw new ArgumentNullException("attributeProvider");
			this.obfuscated = parentObfuscated;
			this.attributeProvider = attributeProvider;
		}

		#region ICodeCompletionObject Members

		internal ICompilationUnitSegmentRegion location;

		/// <summary>
		/// Records a region from a location made with locationCoords to one made after its
		/// character is advanced by one, and writes the advance back through ref; for example,
		/// (3,7) leaves (3,8) for the caller. If the advanced character goes negative, the
		/// coordinates become column 0 of the next line.
		/// </summary>
		internal void UpdateCodeCompletionLocation(ICompilationUnitSegment segment, TextLocation parentTextLocation, ref TextCoordinates locationCoords) {
			TextLocation resultTextLocation = new FixedTextLocation(parentTextLocation, locationCoords);
			if((locationCoords.Character = locationCoords.Character + 1) < 0)
				locationCoords = new TextCoordinates(locationCoords.Line + 1, 0);
			location = new DefaultCompilationUnitSegmentRegion(segment, new FixedTextRegion(
				resultTextLocation, new FixedTextLocation(parentTextLocation, locationCoords)));
		}

		ICompilationUnitSegmentRegion ICodeCompletionObject.Location {
			get { return location; }
		}

		ICodeCompletionObject ICodeCompletionObject.Parent {
			get {
				// The cast is unchecked, so a parent that is not an ICodeCompletionObject throws
				// InvalidCastException.
				return (ICodeCompletionObject)this.Parent;
			}
		}

		/// <summary>
		/// Field and Property list the interface again and supply their own Classification, which
		/// replaces this throwing one for them.
		/// </summary>
		CodeCompletionClassification IHasCodeCompletionClassification.Classification {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		string ICodeCompletionObject.Name
		{
			get {
				// Empty here; Field and Property return their own names instead.
				return string.Empty;
			}
		}

		ICodeCompletionParameters ICodeCompletionObject.TypeParameters {
			get {
				return AbstractCodeCompletionParameters.EmptyParameters;
			}
		}

		GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionContainer ICodeCompletionObject.Container {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		GeneralName ICodeCompletionObject.NamespaceOrTypeName {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ITypeLiteral ICodeCompletionObject.Type {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionConstraints ICodeCompletionObject.Constraints {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		CodeCompletionAdditionals ICodeCompletionObject.Additionals {
			get {
				return CodeCompletionAdditionals;
			}
		}

		ICodeCompletionBoundary ICodeCompletionObject.VisibleTo {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		ICodeCompletionAttributeSet ICodeCompletionObject.Attributes {
			get {
				return this;
			}
		}

		ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References {
			get {
				throw new InvalidOperationException(string.Format("Not valid for '{0}'.", this));
			}
		}

		System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation {
			get {
				return CodeCompletionUtilities.GetXmlDocumentation(this);
			}
		}

		object ICodeCompletionObject.UnderlyingObject {
			get {
				return this;
			}
		}

		#endregion

		protected virtual CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				// Start of the flag chain: one flag when the constructor's boolean argument was
				// true, otherwise zero. Each override above calls this first.
				return Obfuscated ? CodeCompletionAdditionals.Obfuscated : 0;
			}
		}

		#region ICodeCompletionAttributeSet Members

		/// <summary>
		/// Both members delegate to the inherited Attributes collection, filtering or testing by
		/// type name.
		/// </summary>
		IEnumerable<ICodeCompletionAttribute> ICodeCompletionAttributeSet.GetAttributes(GeneralName typeName) {
			return Attributes.FilterAttributes(typeName);
		}

		bool ICodeCompletionAttributeSet.Contains(GeneralName typeName) {
			return Attributes.IsDefined(typeName);
		}

		#endregion
	}
}
