/*
 * Models user-declared types for a source code editor's code model and exposes them to code
 * completion. The abstract base keeps a name, an access level and a hiding flag as value objects
 * owned by the declaration, and it maps the access level to code completion flags. Delegate adds a
 * return type, generic type parameters, formal parameters and an unsafe flag. Enumeration adds an
 * underlying type and a member list, and it also serves as its own type literal. Deep copies
 * follow one order: a static CreateDeepClone builds an empty instance through the public
 * constructor, then OnCreateDeepClone copies data, calling the base version first so the base
 * fields are filled before the subclass fields.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
    #region TypeDeclaration
    /// <summary>
    /// Type declaration.
    /// </summary>
    [Serializable]
    [XMLAttribute ("name", "Name")]
    [XMLAttribute ("access", "Access")]
    [XMLAttribute ("hidingAllowed", "IsHiding")]
    public abstract class TypeDeclaration : TypeMemberCCObject, ITypeDeclaration, ICodeCompletionObject
    {
        /// <summary>
        /// The class attributes map the XML attributes name, access and hidingAllowed to the Name,
        /// Access and IsHiding properties; the loader constructor does not assign these fields
        /// itself.
        /// </summary>
        internal StringValue name;
        internal MemberAccessValue access;
        internal BooleanValue hidingAllowed;

        #region IHierarchical Member

        public IModule Module
        {
            get
            {
                // Starts at this declaration and follows Owner links until an IModule is found, so
                // this object counts if it is itself a module; returns null when the chain ends
                // without one.
                IChangeNotifier currentObject = this;
                while (currentObject != null && (
                    !(currentObject is IModule)))
                    currentObject = currentObject.Owner;
                return currentObject as IModule;
            }
        }

        public IAssembly Assembly
        {
            get
            {
                // Same upward walk as Module but stops at the first IAssembly; returns null if no
                // owner on the chain is an assembly.
                IChangeNotifier currentObject = this;
                while (currentObject != null && (
                    !(currentObject is IAssembly)))
                    currentObject = currentObject.Owner;
                return currentObject as IAssembly;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor called from XmlLoader and sublasses.
        /// </summary>
        ///
        /// <param name="info">
        /// Loads info
        /// </param>
        protected TypeDeclaration (XmlLoaderInfo info)
            : base (info)
        { }

        /// <summary>
        /// Constructor called from factory.
        /// </summary>
        ///
        /// <param name="owner">
        /// The <see cref="LanguageEntity"/> which owns the new instance.
        /// </param>
        /// <param name="name">
        /// The name of the type declaration.
        /// </param>
        /// <param name="access">
        /// The access of the type declaration.
        /// </param>
        /// <param name="hidingAllowed">
        /// Indicates whether hiding of inherited members is allowed.
        /// </param>
        public TypeDeclaration (LanguageEntity owner, string name, MemberAccess access, bool hidingAllowed)
            : base (owner)
        {
            // The raw arguments are wrapped in value objects owned by this declaration; every
            // getter below hands out these wrappers, not plain strings or enums.
            this.name = new StringValue (this, name);
            this.access = new MemberAccessValue (this, access);
            this.hidingAllowed = new BooleanValue (this, hidingAllowed);
        }
        #endregion

        #region OnCreateDeepClone
        /// <summary>
        /// Copies name, access and hiding from the source into the wrappers that already exist, so
        /// it relies on the public constructor having created them. Any codeObject that is not an
        /// ITypeDeclaration, including one of the wrong type, raises ArgumentNullException.
        /// </summary>
        protected override void OnCreateDeepClone (ICodeObject codeObject)
        {
            base.OnCreateDeepClone (codeObject);

            ITypeDeclaration tsdSource = codeObject as ITypeDeclaration;
            if (tsdSource == null)
                throw new ArgumentNullException ("codeObject");

            // Only the Value of each wrapper is replaced; the wrapper objects and their owner link
            // stay the ones created for this instance.
            this.access.Value = tsdSource.Access.Value;
            this.hidingAllowed.Value = tsdSource.IsHiding.Value;
            this.name.Value = tsdSource.Name.Value;
        }
        #endregion

        #region ITypeDeclaration Membmers
        /// <summary>
        /// The explicit interface members and the public properties return the same wrapper
        /// instances.
        /// </summary>
        IStringValue IHasName.Name
        {
            get { return name; }
        }

        IMemberAccessValue IHasMemberAccess.Access
        {
            get { return access; }
        }

        public StringValue Name { get { return name; } }

        public MemberAccessValue Access
        {
            get { return access; }
        }

        public override BooleanValue IsHiding
        {
            get { return hidingAllowed; }
        }

        #region CreatePersistantTypeReference members
        /// <summary>
        /// Passes null as the first argument and this declaration as the referenced type.
        /// </summary>
        public ITypeReference CreatePersistantReference()
        {
            return TypeReference.CreatePersistantReference (null, this);
        }
        #endregion
        #endregion

        #region ICodeCompletionObject Members

        public string FullName
        {
            get
            {
                // Always composes the name through the C# language, whatever language is current.
                return LanguageManager.CSharpLanguage.ComposeFullName ((ICodeObject)this);
            }
        }

        public ICodeCompletionObject CodeCompletionObject { get { return this; } }
        string ICodeCompletionObject.Name { get { return name.Value; } }
        protected override CodeCompletionAdditionals CodeCompletionAdditionals
        {
            get
            {
                // Starts from the base flags and ORs in at most one access flag; for example
                // Internal yields the base flags plus InternalMember, while Private adds nothing.
                // An access value outside the listed cases throws InvalidOperationException.
                CodeCompletionAdditionals result = base.CodeCompletionAdditionals;

                switch (access.Value)
                {
                    case MemberAccess.Private:
                        break;
                    case MemberAccess.Public:
                        result |= CodeCompletionAdditionals.PublicMember;
                        break;
                    case MemberAccess.Internal:
                        result |= CodeCompletionAdditionals.InternalMember;
                        break;
                    case MemberAccess.Protected:
                        result |= CodeCompletionAdditionals.ProtectedMember;
                        break;
                    case MemberAccess.ProtectedInternal:
                        result |= CodeCompletionAdditionals.ProtectedInternalMember;
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                return result;
            }
        }
        #endregion
    }
    #endregion

    #region Delegate
    /// <summary>
    /// Delegate type declaration.
    /// </summary>
    [Serializable]
    [XMLElement (290, "returnType", "ReturnType")]
    [XMLElement (300, "formalParameters", "Parameters")]
    [XMLAttribute ("unsafeModifier", "UnsafeModifier", Default=false)]
    public class Delegate : TypeDeclaration,
        IDelegate,
        ICodeCompletionContainer, ICodeCompletionObject
    {
        /// <summary>
        /// Created only by the public constructor; the XML attribute defaults it to false when
        /// absent.
        /// </summary>
        internal BooleanValue unsafeModifier;
        internal GenericTypeParameterCollection typeParameters;
        internal FormalParameterList formalParameters;
        internal TypeReference returnType;

        #region IHasUnsafeMember Members

        IBooleanValue IHasUnsafeMember.IsUnsafeMember { get { return unsafeModifier; } }
        public BooleanValue IsUnsafeMember { get { return unsafeModifier; } }
        #endregion


        #region Factory
        /// <summary>
        /// Creates a new Delegate.
        /// </summary>
        ///
        /// <param name="parent">
        /// The LanguageEntity in which the child will be stored.
        /// </param>
        public static Delegate CreateDelegate (LanguageEntity parent)
        {
            // When a parent is given, NameCreation derives the name from this base text and the
            // parent; with a null parent the literal text is used. New delegates are public, not
            // hiding, and return void from the current language's built-in types.
            string name = "NewDelegateHandler";

            if (parent != null)
                name = NameCreation.CreateName (parent, name);

            return new Delegate (
                parent, name, MemberAccess.Public, false,
                LanguageManager.CurrentLanguage.BuiltinTypes.voidT);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor called from XmlLoader.
        /// </summary>
        ///
        /// <param name="info">
        /// Loads info
        /// </param>
        protected Delegate (XmlLoaderInfo info)
            : base (info)
        {
            // The loader constructor creates only the type parameter collection; the return type
            // and formal parameters are named as XML elements on the class, and the unsafe flag as
            // an XML attribute.
            typeParameters = new GenericTypeParameterCollection (this);
        }

        /// <summary>
        /// Standard constructor.
        /// </summary>
        ///
        /// <param name="owner">
        /// The <see cref="LanguageEntity"/> which owns the new instance.
        /// </param>
        public Delegate (LanguageEntity owner, string name, MemberAccess access, bool hidingAllowed, ITypeReference returnType)
            : base (owner, name, access, hidingAllowed)
        {
            typeParameters = new GenericTypeParameterCollection (this);
            formalParameters = new FormalParameterList (this);
            this.returnType = new TypeReference (this, returnType);
            unsafeModifier = new BooleanValue (this, false);
        }
        #endregion

        #region CreateDeepClone Factory
        public static Delegate CreateDeepClone (IDelegate delegateInstance)
        {
            if (delegateInstance == null)
                throw new ArgumentNullException ("delegateInstance");

            // Null owner, name and return type give a placeholder whose wrappers and collections
            // exist but are empty; OnCreateDeepClone then fills them from the source.
            Delegate clone = new Delegate (null, null, MemberAccess.Public, false, null);
            clone.OnCreateDeepClone (delegateInstance);
            return clone;
        }

        protected override void OnCreateDeepClone (ICodeObject codeObject)
        {
            base.OnCreateDeepClone (codeObject);

            IDelegate delegateSource = codeObject as IDelegate;
            if (delegateSource == null)
                throw new ArgumentNullException ("codeObject");

            // The TypeReference made by the constructor is replaced with a clone of the source's
            // return type, and the new object is passed to LinkChildObject.
            LinkChildObject (returnType = TypeReference.CreateDeepClone (delegateSource.ReturnType));

            for (int i = 0; i < delegateSource.TypeParameters.Count; i++)
            {
                // Clones are appended in source order to the collection, which the constructor
                // left empty, so indices match the source.
                this.typeParameters.Add (GenericTypeParameter.CreateDeepClone (delegateSource.TypeParameters[i]));
            }

            // A null source list is skipped. The params-style array parameter is cloned only when
            // present, then each fixed parameter is cloned and appended in order into the list
            // created by the constructor.
            if (delegateSource.FormalParameters != null)
            {
                if (delegateSource.FormalParameters.ArrayParameter != null)
                    this.FormalParameters.ArrayParameter =
                        ArrayFormalParameter.CreateDeepClone (delegateSource.FormalParameters.ArrayParameter);

                for (int i = 0; i < delegateSource.FormalParameters.FixedParameters.Count; i++)
                    this.FormalParameters.FixedParameters.Add
                        (FixedFormalParameter.CreateDeepClone (delegateSource.FormalParameters.FixedParameters[i]));
            }

            // Copied last, into the wrapper the public constructor created.
            this.unsafeModifier.Value = delegateSource.IsUnsafeMember.Value;
        }
        #endregion

        #region IDelegate Member
        public GenericTypeParameterCollection TypeParameters
        {
            get { return typeParameters; }
        }

        IGenericTypeParameterCollection IDelegate.TypeParameters
        {
            get { return typeParameters; }
        }

        IFormalParameterList IHasFormalParameterList.FormalParameters
        {
            get { return this.formalParameters; }
        }

        ITypeReference IDelegate.ReturnType
        {
            get { return returnType; }
        }

        public FormalParameterList FormalParameters
        {
            get { return this.formalParameters; }
        }

        public ITypeReference ReturnType
        {
            get { return returnType; }
        }
        #endregion

        #region ICodeCompletionObject Members

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get { return CodeCompletionClassification.Delegate; }
        }

        ICodeCompletionParameters ICodeCompletionObject.TypeParameters { get { return this.typeParameters; } }
        ICodeCompletionContainer ICodeCompletionObject.Container { get { return this; } }
        /// <summary>
        /// For code completion a delegate reports its return type's literal as its type.
        /// </summary>
        ITypeLiteral ICodeCompletionObject.Type { get { return returnType.Value; } }
        ICodeCompletionParameters ICodeCompletionObject.FormalParameters { get { return this.formalParameters; } }

        #region ICodeCompletionContainer Members

        void ICodeCompletionContainer.ListUsingNamespaces (ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListAliases (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListTypeParameters (string nameFilter, ICodeCompletionResult result)
        {
            // Adds each type parameter whose name equals the filter exactly, using case-sensitive
            // string equality; a null filter adds all of them. Each element is cast to
            // ICodeCompletionObject, and the cast throws if an element does not implement it.
            IGenericTypeParameterCollection typeParameters = this.TypeParameters;
	        for (int i = 0, count = typeParameters.Count; i < count; i++)
			{
				ICodeCompletionObject subresult = ((ICodeCompletionObject) typeParameters[i]);
		        if (nameFilter == null || nameFilter == subresult.Name)
			        result.Add (subresult);
			}
		}

		void ICodeCompletionContainer.ListNamespaces (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
		}

		void ICodeCompletionContainer.ListTypes (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
		}

		void ICodeCompletionContainer.ListNontypeMembers (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
		}

		void ICodeCompletionContainer.ListVariables (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
		}
		#endregion
		#endregion
	}
	#endregion

	#region Enumeration
	/// <summary>
	/// Enumeration declaration that lists its members for code completion and can stand in as a
	/// type literal naming itself.
	/// </summary>
	public class Enumeration : TypeDeclaration, IEnumeration, ICodeCompletionContainer, ITypeLiteral, ICodeCompletionObject
	{
		/// <summary>
		/// Shared by every enumeration: built once in the static constructor as a reflected
		/// reference to System.Enum with no owner.
		/// </summary>
		private static ITypeReference baseType;

		internal TypeReference underlyingType;
		internal EnumerationMemberCollection members;

		#region IEnum Members

		/// <summary>
		/// Returns the same shared reference for every instance, not a per-declaration one.
		/// </summary>
		public ITypeReference BaseType { get { return baseType; } }

		static Enumeration ()
		{
			baseType = MELMEREN.SourceCode.ReflectedData.TypeReference.FromSystemType (null, typeof (Enum));
		}
		#endregion

		#region Factory

		/// <summary>
        /// Creates a new Enumeration.
        /// </summary>
        ///
        /// <param name="parent">
        /// The LanguageEntity in which the child will be stored.
        /// </param>
        public static IEnumeration CreateEnumerator (LanguageEntity parent)
        {
            // Same naming rule as for delegates; new enumerations are public, not hiding, and have
            // the current language's int as underlying type.
            string name = "NewEnumeration";

            if (parent != null)
                name = NameCreation.CreateName (parent, name);

            return new Enumeration (
                parent, name, MemberAccess.Public, false,
                LanguageManager.CurrentLanguage.BuiltinTypes.intT);
        }
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor called from XmlLoader.
		/// </summary>
		///
		/// <param name="info">
		/// Loads info
		/// </param>
		protected Enumeration (XmlLoaderInfo info) : base (info)
		{
			// The loader constructor creates only the member collection; underlyingType is not
			// assigned here.
			members = new EnumerationMemberCollection (this);
		}

		/// <summary>
		/// Chains to the full constructor with a null name and a null underlying type;
		/// CreateDeepClone uses it to build an empty target.
		/// </summary>
		public Enumeration (LanguageEntity owner)
			: this (owner, null, MemberAccess.Public, false, null)
		{ }

		/// <summary>
		/// Standard constructor.
		/// </summary>
		///
		/// <param name="owner">
		/// The <see cref="LanguageEntity"/> which owns the new instance.
		/// </param>
		///
		/// <param name="name">
		/// The name of the new instance.
		/// </param>
		///
		/// <param name="access">
		/// The access of the new instance.
		/// </param>
		///
		/// <param name="hidingAllowed">
		/// If hiding is allowed for the new instance.
		/// </param>
		public Enumeration (LanguageEntity owner, string name, MemberAccess access, bool hidingAllowed, ITypeReference underlyingType)
			: base (owner, name, access, hidingAllowed)
		{
			this.underlyingType = new TypeReference (this, underlyingType);
			members = new EnumerationMemberCollection (this);
		}
		#endregion

		#region CreateDeepClone Factory
		public static Enumeration CreateDeepClone (IEnumeration enumeration)
		{
		    if (enumeration == null)
		        throw new ArgumentNullException ("enumeration");

		    // The cast selects this constructor, since a bare null would be ambiguous between it
		    // and the XmlLoaderInfo constructor.
		    Enumeration clone = new Enumeration ((LanguageEntity)null);
		    clone.OnCreateDeepClone (enumeration);
		    return clone;
		}

        protected override void OnCreateDeepClone (ICodeObject codeObject)
		{
			base.OnCreateDeepClone (codeObject);

            IEnumeration enumSource = codeObject as IEnumeration;
            if (enumSource == null)
                throw new ArgumentNullException ("codeObject");

            // Replaces the constructor's placeholder reference with a clone of the source's
            // underlying type and passes it to LinkChildObject.
            LinkChildObject (underlyingType = TypeReference.CreateDeepClone (enumSource.UnderlyingType));

            // A null source collection is skipped; otherwise each member is cloned and appended in
            // order to the collection the constructor created empty.
            if (enumSource.Members != null)
                for (int i = 0; i < enumSource.Members.Count; i++)
                    members.Add (EnumerationMember.CreateDeepClone (enumSource.Members[i]));
		}
		#endregion

		#region ICSEnumerationDeclaration Members
		ITypeReference IEnumeration.UnderlyingType
		{
			get { return underlyingType; }
		}

		IEnumerationMemberCollection IEnumeration.Members
		{
			get { return members; }
		}

		public TypeReference UnderlyingType
		{
			get { return underlyingType; }
		}

		public EnumerationMemberCollection Members
		{
			get { return members; }
		}
		#endregion

        #region ICodeCompletionObject Members

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get { return CodeCompletionClassification.Enumeration; }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container { get { return this; } }
        /// <summary>
        /// Code completion reports the underlying type's literal, for example int for an
        /// enumeration made by the factory.
        /// </summary>
        ITypeLiteral ICodeCompletionObject.Type { get { return this.underlyingType.Value; } }

        #region ICodeCompletionContainer Members

        void ICodeCompletionContainer.ListUsingNamespaces (ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListAliases (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListTypeParameters (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListNamespaces (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
        }

        void ICodeCompletionContainer.ListTypes (string nameFilter, ICodeCompletionResult result) { // Nothing to list here
        }

        void ICodeCompletionContainer.ListNontypeMembers (string nameFilter, ICodeCompletionResult result)
        {
            // Adds members whose name equals the filter exactly; a null filter adds every member.
            // Members are the only items this container lists.
            foreach (EnumerationMember member in this.Members)
                if (nameFilter == null || nameFilter == member.Name.Value)
                    result.Add (member);
        }

        void ICodeCompletionContainer.ListVariables (string nameFilter, ICodeCompletionResult result) { // Nothing to list here.
        }
        #endregion

        #region ITypeLiteral Members
        /// <summary>
        /// Only Category, Name and PreresolvedResolution return values; Keyword, ArrayDimensions
        /// and Type throw InvalidOperationException for this TypeName category.
        /// </summary>
        TypeLiteralCategory ITypeLiteral.Category { get { return TypeLiteralCategory.TypeName; } }
        string ITypeLiteral.Keyword { get { throw new InvalidOperationException(); } }
        /// <summary>
        /// Builds a new one-part name from the simple name only, not from FullName, on each call.
        /// </summary>
        GeneralName ITypeLiteral.Name { get { return new GeneralName (new SimpleName (this.Name.Value)); } }
        int ITypeLiteral.ArrayDimensions { get { throw new InvalidOperationException(); } }
        ITypeLiteral ITypeLiteral.Type { get { throw new InvalidOperationException(); } }
        ICodeCompletionObjectResolution ITypeLiteral.PreresolvedResolution
        {
            get
            {
                // A new resolution is built on each call, holding only this enumeration with the
                // empty substitution map, so no name lookup is needed to resolve the literal.
                DefaultCodeCompletionObjectResolution result = new DefaultCodeCompletionObjectResolution();
                result.Add (this, TypeSubstitutionMap.EmptyMap);
                return result;
            }
        }
        #endregion
        #endregion
    }
    #endregion

}
