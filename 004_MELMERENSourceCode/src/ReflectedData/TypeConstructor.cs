/*
 * Models two kinds of type member, read through reflection, for the code model and code
 * completion. TypeConstructor wraps a ConstructorInfo with fixed answers: private access, class
 * scope, not hiding, not unsafe and reflected code. Its attributes are copied from the reflected
 * constructor on demand, and as a code-completion container it lists nothing. EnumerationMember
 * holds a name, its native value and the text of its initial expression, and acts as its own
 * read-only name value. It looks up its XML documentation by cref through the root namespace's
 * documentation manager and caches the string weakly; completion queries that do not apply to it
 * throw InvalidOperationException.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.XmlDoc;

namespace MELMEREN.SourceCode.ReflectedData {
    public class TypeConstructor : ProperTypeMember, ITypeConstructor, IHasAttributes, IHasMemberAccess, IChangeNotifier, IHasReadOnly, IHasMemorizer, IHiding,
            IProperTypeMember, ITypeMember, ICodeObject, IHasMemberScope, IHasCode, INamespaceMember, IHasUnsafeMember,
            ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionContainer {

		/// <summary>
		/// Set once in the constructor to the Private value and not reassigned here, so Access
		/// reports private for every instance.
		/// </summary>
		private MemberAccessValue access;
		public IMemberAccessValue Access {
			get { return access;}
		}

        public TypeConstructor(LanguageEntity parentEntity, ConstructorInfo info, bool parentObfuscated)
            : base(parentEntity, parentObfuscated, info) {

            // Access is fixed at private without reading the ConstructorInfo's own visibility; the
            // code-completion flags below agree with it.
            access = MemberAccessValue.GetMemberAccessValue(MemberAccess.Private);
        }

		protected override void DemandAttributes(object attributes) {
			// Attributes are read with inherit set to false, so only those declared on this
			// constructor itself are copied, with no specific attribute target.
			CopyAttributeTo(attributes, AttributeTarget.None, this.attributeProvider.GetCustomAttributes(false));
		}

        public override IBooleanValue IsUnsafeMember {
            get {
                return BooleanValue.FalseValue;
            }
        }

        public ICodeValue Code {
            get {
                // The same shared instance is returned for every reflected constructor rather than
                // a per-member value.
                return ReflectedCodeValue.Instance;
            }
        }

        public override IMemberScopeValue Scope {
            // Fixed class scope, like the fixed hiding and unsafe answers, never consults the
            // reflected info.
            get { return MemberScopeValue.ClassValue; }
        }

        public override IBooleanValue IsHiding {
            get { return BooleanValue.FalseValue; }
        }

        // ICodeCompletionObject implementation.

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get {
                // The type initializer (static constructor), which takes no parameters.
                return CodeCompletionClassification.TypeConstructor;
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get {
                // The constructor is its own completion container, and every List method below
                // adds nothing, so no namespaces, types, members or variables are offered from
                // inside it.
                return this;
            }
        }

        protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                // Starts from the base flags and replaces only the visibility bits. Example: base
                // flags IsPublic plus X give (flags & ~(IsPublic|IsPrivate|IsProtected)) |
                // IsPrivate, which is X plus IsPrivate, so IsPrivate is the only visibility bit
                // left.
                MELMEREN.CodeCompletion.CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
                result = result & ~(MELMEREN.CodeCompletion.CodeCompletionAdditionals.IsPublic | MELMEREN.CodeCompletion.CodeCompletionAdditionals.IsPrivate | MELMEREN.CodeCompletion.CodeCompletionAdditionals.IsProtected)
                    | MELMEREN.CodeCompletion.CodeCompletionAdditionals.IsPrivate;
                return result;
            }
        }

        // ICodeCompletionContainer implementation.

        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {
        }

        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {
        }

        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {
        }

        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {
        }

        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {
        }

        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {
		}

        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
        }
    }

    /// <summary>
    /// Wraps one enumeration constant. The object serves as its own IStringValue, IGeneralValue and
    /// attribute set, so Name, UntypedValue and the completion Attributes hand back this object or
    /// read the stored name.
    /// </summary>
    public class EnumerationMember : LanguageEntity, IEnumerationMember, IHasName, IStringValue, IHasMemorizer, ICodeObject, IHasAttributes,
            IGeneralValue, IHasReadOnly, IChangeNotifier, IHasXmlDocumentation, ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionAttributeSet {

        /// <summary>
        /// The constant's value exactly as given by the creator, exposed through NativeValue.
        /// </summary>
        private object nativeValue;

        internal EditorBrowsableState browsableState;

        public string GetXmlDocumentationOuter() {
            // A null inner result concatenates as an empty string, giving just an empty member
            // element.
            return "<member>" + GetXmlDocumentationInner() + "</member>";
        }

        public string GetXmlDocumentationInner() {
            string cref;

            try {
                // Fast path without the lock returns a live cached string. The cache is a
                // WeakReference, so a collected string is looked up again.
                if(node.Target != null) {
                    return (string)node.Target;
                }
                lock(this) {
                    // Checked again inside the lock so a thread that waited reuses a string
                    // another thread has just cached.
                    if(node.Target != null) {
                        return (string)node.Target;
                    }

                    cref = XmlCrefComposer.ComposeCref(this);
                    // The composed cref is resolved through the root namespace's documentation
                    // manager. A null result is cached as null, so a member without documentation
                    // is looked up again on every call.
                    node.Target = ((RootNamespace)XmlDoc.Utils.GetRootNamespace(this)).DocumentationManager.FindDocByCRef(cref);
                    return (string)node.Target;
                }
            }
            catch(System.Exception) {
                // Any failure yields null instead of throwing, including a root namespace that is
                // not a RootNamespace or a missing manager.
                return null;
            }
        }

        private StringValue initialExpression;
        public IStringValue InitialExpression {
            get {
                return initialExpression;
            }
        }

        /// <summary>
        /// Weak cache for the documentation string, starting empty.
        /// </summary>
        private System.WeakReference node = new System.WeakReference(null);

        public Enumeration Enumeration {
            get {
                // Null when there is no parent or the parent is not an Enumeration.
                return this.Parent as Enumeration;
            }
        }

        private bool obfuscated;

        public object NativeValue {
            get {
                return nativeValue;
            }
        }

        private string name;

        public bool Obfuscated {
            get {
                return obfuscated;
            }
        }

        public EnumerationMember(LanguageEntity parentEntity, string name, object nativeValue, string value, bool parentObfuscated)
            : base(parentEntity) {

            this.name = name;
            this.initialExpression = new StringValue(this, value);
            this.nativeValue = nativeValue;
            // Flagged only when the parent was flagged and the name itself has the mangled
            // 17-character shape; the flag later adds IsTrivialName.
            this.obfuscated = parentObfuscated && ObfuscationDetector.Detect(name);
        }

        protected override void DemandAttributes(object attributes) {
        }

        // IHasName implementation.

        public IStringValue Name {
            get { return this; }
        }

        string IStringValue.Value {
            get { return this.name; }

            set {
                BuildReadOnlyException();
            }
        }

        event ChangeEventHandler IGeneralValue.ValueChanged {
            // Subscriptions are discarded: no handler is stored, so none is ever called.
            add { }
            remove { }
        }

        object IGeneralValue.UntypedValue {
            get { return this.name; }

            set {
                BuildReadOnlyException();
            }
        }

        // ICodeCompletionObject implementation.

        ICompilationUnitSegmentRegion ICodeCompletionObject.Location {
            get {
                // The member has no location of its own and borrows its parent's; with no parent
                // this throws InvalidOperationException.
                ICodeCompletionObject parent = ((ICodeCompletionObject)this).Parent;
                if(parent == null)
                    throw new InvalidOperationException();

                return parent.Location;
            }
        }

        ICodeCompletionObject ICodeCompletionObject.Parent {
            get { return (ICodeCompletionObject)this.Parent; }
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get {
                return CodeCompletionClassification.EnumMemberField;
            }
        }

        string ICodeCompletionObject.Name {
            get { return this.name; }
        }

        ICodeCompletionParameters ICodeCompletionObject.TypeParameters {
            get { return AbstractCodeCompletionParameters.EmptyParameters; }
        }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
            get { throw new InvalidOperationException("Not valid for '" + this.ToString() + "'."); }
        }

        ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes {
            get { throw new InvalidOperationException("Not valid for '" + this.ToString() + "'."); }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get {
                throw new InvalidOperationException("Not valid for '" + this.ToString() + "'.");
            }
        }

        CodeCompletionAdditionals ICodeCompletionObject.Additionals {
            get {
                // Built from empty flags: IsPublic is always set, and IsTrivialName only for a
                // flagged member.
                CodeCompletionAdditionals result = default(CodeCompletionAdditionals);

                result |= CodeCompletionAdditionals.IsPublic;

                if(obfuscated)
                    result |= CodeCompletionAdditionals.IsTrivialName;

                return result;
            }
        }

        ICodeCompletionBoundary ICodeCompletionObject.VisibleTo {
            get { throw new InvalidOperationException("Not valid for '" + this.ToString() + "'."); }
        }

        ICodeCompletionAttributeSet ICodeCompletionObject.Attributes {
            get {
                return this;
            }
        }

        MELMEREN.CodeCompletion.GeneralName ICodeCompletionObject.NamespaceOrTypeName {
            get {
                throw new InvalidOperationException("Not valid for '" + this.ToString() + "'.");
            }
        }

        ITypeLiteral ICodeCompletionObject.Type {
            get {
                // The enum type itself is the member's type; when the parent is not an
                // Enumeration, the shared error type literal is returned.
                Enumeration parent = (this.Parent as Enumeration);
                if(parent != null)
                    return parent;
                else
                    return DefaultTypeLiteralError.Instance;
            }
        }

        MELMEREN.CodeCompletion.ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get {
                throw new InvalidOperationException("Not valid for '" + this.ToString() + "'.");
            }
        }

        MELMEREN.CodeCompletion.ICodeCompletionConstraints ICodeCompletionObject.Constraints {
            get {
                throw new InvalidOperationException("Not valid for '" + this.ToString() + "'.");
            }
        }

        ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References {
            get {
                throw new InvalidOperationException("Not valid for '" + this.ToString() + "'.");
            }
        }


        XmlReader ICodeCompletionObject.XmlDocumentation {
            get {
                return CodeCompletionUtilities.GetXmlDocumentation(this);
            }
        }

        object ICodeCompletionObject.UnderlyingObject {
            get {
                return this;
            }
        }

        // ICodeCompletionAttributeSet implementation.

        IEnumerable<ICodeCompletionAttribute> ICodeCompletionAttributeSet.GetAttributes(GeneralName typeName) {
            // Both attribute queries go through the inherited Attributes collection, filtering or
            // testing by type name.
            return Attributes.FilterAttributes(typeName);
        }

        bool ICodeCompletionAttributeSet.Contains(GeneralName typeName) {
            return Attributes.IsDefined(typeName);
        }
    }
}
