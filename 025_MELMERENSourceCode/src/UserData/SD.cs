/*
 * Models constructor-like members and enumeration members of a source-code tree, along with typed
 * collections of type members and enumeration members. Constructor, Destructor and TypeConstructor
 * each keep their body in a CodeValue and create XML documentation lazily under a lock. When the
 * XML layer asks about the "code" field, each hands the question to that CodeValue. Each builds a
 * deep clone by constructing a detached instance and then copying from the source in
 * OnCreateDeepClone. For code completion each of the three is its own container: Constructor lists
 * its formal parameters as variables, and the others list nothing. EnumerationMember answers
 * completion queries by delegating to its parent, returning fixed values, or throwing
 * InvalidOperationException for questions that don't apply, and the two collections add typed
 * access over an untyped list.
 */
using System;

namespace MELMEREN.SourceCode.UserData {
	// --------------------------------------------------------------------[Constructor]

	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional=true)]
	[XMLAttribute("superCall", "SuperCall")]
	[XMLElement(100, "formalParameters", "Parameters")]
	[XMLCollection(200, "superConstructorArgs", "SuperConstructorArgs", typeof(PositionalParameter))]
	[XMLElement(1000, "code", "Code")]
	public class Constructor: AccessTypeMember, IConstructor, IXmlCustomFieldDelegator, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.ICodeCompletionContainer {
		/// <summary>
		/// Created on the first read of XmlDocumentation and null until then, which is exactly what
		/// HasXmlDocumentation tests.
		/// </summary>
		protected	XmlDocumentation		xmlDocumentation;
		/// <summary>
		/// Super-call holder; the overloads that take no SuperCall start it at SuperCall.None.
		/// </summary>
		internal	SuperCallValue			superCall;
		/// <summary>
		/// Arguments for the super call; OnCreateDeepClone appends clones of the source's arguments
		/// in their original order.
		/// </summary>
		internal	PositionalParameterCollection
											superConstructorArgs;
		/// <summary>
		/// Holds the fixed parameters and the optional array parameter; ListVariables reads both,
		/// and completion sees the same list.
		/// </summary>
		internal	FormalParameterList		formalParameters;
		/// <summary>
		/// Body holder; it also answers the XML layer for the "code" field in GetCustomFieldInfo.
		/// </summary>
		private		CodeValue				code;
		
		/// <summary>
		/// Reads the field directly, so it reports false until something has read XmlDocumentation,
		/// and it never creates an instance itself.
		/// </summary>
		public override bool				HasXmlDocumentation			{get {return xmlDocumentation != null;}}
		public override XmlDocumentation	XmlDocumentation {
			get {
				// The lock makes concurrent first reads produce a single instance; within this
				// class the field is only assigned inside the lock.
				lock (this) {
					if (xmlDocumentation == null)
						xmlDocumentation = new XmlDocumentation(this);
				}
				return xmlDocumentation;
			}
		}
		
		bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names) {
			// Only the "code" field is delegated, and only a successful lookup by the CodeValue
			// counts. Any other name, or a failed lookup, sets all three out values to null and
			// returns false.
			if (fieldName == @"code" && code.GetCustomFieldInfo(out obj, out field, out names))
				return true;
			obj = null;
			field = null;
			names = null;
			return false;
		}
		
		/// <summary>
		/// Loader path, used when reading from XML; it creates the argument collection and a code
		/// holder with no code.
		/// </summary>
		protected Constructor(XmlLoaderInfo info): base(info) {
			superConstructorArgs = new PositionalParameterCollection(this);
			code = new CodeValue(this, null);
		}
		/// <summary>
		/// Makes a constructor under parent with PrivateProtected access and no super call, and
		/// gives it an empty text body, so callers get a body already set rather than null.
		/// </summary>
		public  static Constructor CreateConstructor(LanguageEntity parent) {
			Constructor	constructor = new Constructor(parent, MemberAccess.PrivateProtected, null);
			// Assigned after construction because the TextCode is bound to the new constructor's
			// own SyncLock, which only exists once the object is built.
			constructor.Code.Value = new TextCode(null, constructor.SyncLock);
			return constructor;
		}
		/// <summary>
		/// Every other public constructor chains here, so all four holders exist on any publicly
		/// built instance.
		/// </summary>
		public Constructor(LanguageEntity owner, MemberAccess access, SuperCall superCall, Code code): base(owner, access) {
			formalParameters = new FormalParameterList(this);
			superConstructorArgs = new PositionalParameterCollection(this);
			this.superCall = new SuperCallValue(this, superCall);
			this.code = new CodeValue(this, code);
		}
		/// <summary>
		/// Null input throws ArgumentNullException. The clone has no owner and empty lists, and
		/// OnCreateDeepClone then copies the source into it.
		/// </summary>
		public  static Constructor CreateDeepClone(IConstructor constructor) {
			if (constructor == null)
				throw new ArgumentNullException(@"constructor");
			Constructor	constructorClone = new Constructor(null, MemberAccess.PrivateProtected, null);
			constructorClone.OnCreateDeepClone(constructor);
			return constructorClone;
		}
		/// <summary>
		/// Base copying runs first. A source that isn't an IConstructor then throws
		/// ArgumentNullException naming codeObject.
		/// </summary>
		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			IConstructor	_constructor = codeObject as IConstructor;
			if (_constructor == null)
				throw new ArgumentNullException(@"codeObject");
			// Parameters are deep-cloned and appended, so this relies on the clone's lists
			// starting empty, as they do after CreateDeepClone. For example, a source with fixed
			// parameters (a, b) and an array parameter yields a clone whose fixed list is [clone
			// of a, clone of b] and whose array parameter is also a clone. A source without
			// FormalParameters skips both steps.
			if (_constructor.FormalParameters != null) {
				if (_constructor.FormalParameters.ArrayParameter != null)
					FormalParameters.ArrayParameter = ArrayFormalParameter.CreateDeepClone(_constructor.FormalParameters.ArrayParameter);
				for (int i = 0; i < _constructor.FormalParameters.FixedParameters.Count; i++)
					FormalParameters.FixedParameters.Add(FixedFormalParameter.CreateDeepClone(_constructor.FormalParameters.FixedParameters[i]));
			}
			// Only the super-call Value is copied, into the clone's own holder, rather than
			// sharing the source's holder.
			if (_constructor.SuperCall != null)
				superCall.Value = _constructor.SuperCall.Value;
			if (_constructor.SuperConstructorArgs != null)
				for (int i = 0; i < _constructor.SuperConstructorArgs.Count; i++)
					superConstructorArgs.Add(PositionalParameter.CreateDeepClone(_constructor.SuperConstructorArgs[i]));
		}
		/// <summary>
		/// Shortest form: PrivateProtected access and no code, with SuperCall.None supplied by the
		/// next overload.
		/// </summary>
		public Constructor(LanguageEntity owner): this(owner, MemberAccess.PrivateProtected, null) {
		}
		public Constructor(LanguageEntity owner, MemberAccess access, Code code): this(owner, access, MELMEREN.SourceCode.SuperCall.None, code) {
		}
		
		//---IConstructor
		IFormalParameterList IHasFormalParameterList.FormalParameters {
			get {
				return FormalParameters;
			}
		}
		public FormalParameterList FormalParameters {
			get {
				return formalParameters;
			}
		}
		/// <summary>
		/// Constructors always act on an instance, so the scope is a fixed value rather than a
		/// stored one.
		/// </summary>
		public override MemberScopeValue Scope {
			get {
				return MemberScopeValue.InstanceValue;
			}
		}
		/// <summary>
		/// A constructor never hides an inherited member, so the value is fixed.
		/// </summary>
		public override BooleanValue IsHiding {
			get {
				return BooleanValue.FalseValue;
			}
		}
		ICodeValue IHasCode.Code {
			get {
				return code;
			}
		}
		/// <summary>
		/// Returns the same CodeValue the IHasCode view returns.
		/// </summary>
		public CodeValue Code {
			get {
				return code;
			}
		}
		ISuperCallValue IConstructor.SuperCall {
			get {
				return superCall;
			}
		}
		IPositionalParameterCollection IConstructor.SuperConstructorArgs {
			get {
				return superConstructorArgs;
			}
		}
		public SuperCallValue SuperCall {
			get {
				return superCall;
			}
		}
		public PositionalParameterCollection SuperConstructorArgs {
			get {
				return superConstructorArgs;
			}
		}
		
		//---ICodeCompletionObject
		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletion.CodeCompletionClassification.Constructor;
			}
		}
		/// <summary>
		/// Container is this object, so completion inside the body comes back to the List methods
		/// below.
		/// </summary>
		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container {
			get {
				return this;
			}
		}
		/// <summary>
		/// Completion parameters are the same FormalParameterList that FormalParameters exposes.
		/// </summary>
		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters {
			get {
				return this.formalParameters;
			}
		}
		
		//---ICodeCompletionContainer
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		/// <summary>
		/// These lookups add nothing; the constructor contributes only its parameters, through
		/// ListVariables.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		/// <summary>
		/// Adds fixed parameters in declaration order, then the array parameter if there is one. A
		/// null nameFilter adds all of them; otherwise only exact, case-sensitive matches on
		/// Name.Value are added, so the filter "x" matches x but not X or xy.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
			foreach (FormalParameter parameter in formalParameters.FixedParameters)
				if (nameFilter == null || nameFilter == parameter.Name.Value)
					result.Add(parameter);
			{
				// The braces give this second parameter variable its own scope, apart from the
				// loop variable above.
				FormalParameter	parameter = formalParameters.ArrayParameter;
				if (parameter != null)
					if (nameFilter == null || nameFilter == parameter.Name.Value)
						result.Add(parameter);
			}
		}
	}
	
	/// <summary>
	/// Destructor: its body lives in a CodeValue, its access is set to Protected when built, and it
	/// has instance scope and never hides a member. Unlike Constructor it has no parameters and
	/// lists no variables for completion.
	/// </summary>
	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional=true)]
	[XMLElement(1000, "code", "Code")]
	public class Destructor: ProperTypeMember, IDestructor, IXmlCustomFieldDelegator, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.ICodeCompletionContainer {
		/// <summary>
		/// Both constructors create this with Protected access; it is reached only through
		/// IHasMemberAccess, and OnCreateDeepClone overwrites its value with the source's.
		/// </summary>
		private 	IMemberAccessValue			access;
		protected	XmlDocumentation			xmlDocumentation;
		private		CodeValue					code;
		
		/// <summary>
		/// Same steps as CreateConstructor: the body is set after construction to an empty TextCode
		/// bound to the new object's SyncLock.
		/// </summary>
		public  static Destructor CreateDestructor(LanguageEntity parent) {
			Destructor	destructor = new Destructor(parent, null);
			destructor.Code.Value = new TextCode(null, destructor.SyncLock);
			return destructor;
		}
		
		//---IHasMemberAccess
		IMemberAccessValue IHasMemberAccess.Access {
			get {
				return access;
			}
		}
		
		/// <summary>
		/// Same lazy pattern as Constructor: true only after XmlDocumentation has been read at
		/// least once.
		/// </summary>
		public override bool						HasXmlDocumentation			{get {return xmlDocumentation != null;}}
		public override XmlDocumentation			XmlDocumentation {
			get {
				lock (this) {
					if (xmlDocumentation == null)
						xmlDocumentation = new XmlDocumentation(this);
				}
				return xmlDocumentation;
			}
		}
		
		bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names) {
			// As in Constructor, only "code" is delegated; anything else yields null out values
			// and false.
			if (fieldName == @"code" && code.GetCustomFieldInfo(out obj, out field, out names))
				return true;
			obj = null;
			field = null;
			names = null;
			return false;
		}
		
		/// <summary>
		/// Loader path; it builds the same code and access holders as the public constructor, with
		/// no code yet.
		/// </summary>
		protected Destructor(XmlLoaderInfo info): base(info) {
			code = new CodeValue(this, null);
			access = new MemberAccessValue(this, MemberAccess.Protected);
		}
		public Destructor(LanguageEntity owner, Code code): base(owner) {
			this.code = new CodeValue(this, code);
			access = new MemberAccessValue(this, MemberAccess.Protected);
		}
		/// <summary>
		/// Null input throws ArgumentNullException; otherwise a detached destructor with no owner
		/// and no code is filled by OnCreateDeepClone.
		/// </summary>
		public  static Destructor CreateDeepClone(IDestructor destructor) {
			if (destructor == null)
				throw new ArgumentNullException(@"destructor");
			Destructor	destructorClone = new Destructor(null, null);
			destructorClone.OnCreateDeepClone(destructor);
			return destructorClone;
		}
		/// <summary>
		/// After base copying, a source that isn't an IDestructor throws ArgumentNullException. The
		/// access value is copied into the clone's existing holder, which replaces its starting
		/// Protected value.
		/// </summary>
		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			IDestructor	_destructor = codeObject as IDestructor;
			if (_destructor == null)
				throw new ArgumentNullException(@"codeObject");
			access.Value = _destructor.Access.Value;
		}
		
		//---ITypeMember
		public override MemberScopeValue	Scope		{get {return MemberScopeValue.InstanceValue;}}
		public override BooleanValue		IsHiding	{get {return BooleanValue.FalseValue;}}
		
		//---IHasCode
		ICodeValue IHasCode.Code {
			get {
				return code;
			}
		}
		public CodeValue Code {
			get {
				return code;
			}
		}
		
		//---ICodeCompletionObject
		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletion.CodeCompletionClassification.Destructor;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container {
			get {
				return this;
			}
		}
		/// <summary>
		/// Starts from the base flags, clears HasAccessibility and HasPublicProtectedAccessibility,
		/// then sets HasProtectedAccessibility. With base flags HasAccessibility plus some other
		/// flag X, the result is X plus HasProtectedAccessibility; any other bits pass through
		/// unchanged.
		/// </summary>
		protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				MELMEREN.CodeCompletion.CodeCompletionAdditionals	additionals = base.CodeCompletionAdditionals;
				additionals &= ~(MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasAccessibility | MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasPublicProtectedAccessibility);
				additionals |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasProtectedAccessibility;
				return additionals;
			}
		}
		
		//---ICodeCompletionContainer
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		/// <summary>
		/// These lookups add nothing: a destructor has no parameters or local names to offer.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
	}
	
	/// <summary>
	/// Type constructor: it follows Destructor's pattern, but its access starts at Private and its
	/// scope is the class rather than an instance.
	/// </summary>
	[Serializable]
	[XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional=true)]
	[XMLElement(1000, "code", "Code")]
	public class TypeConstructor: ProperTypeMember, ITypeConstructor, IXmlCustomFieldDelegator, MELMEREN.CodeCompletion.ICodeCompletionObject, MELMEREN.CodeCompletion.ICodeCompletionContainer {
		private 	IMemberAccessValue			access;
		protected	XmlDocumentation			xmlDocumentation;
		private		CodeValue					code;
		
		/// <summary>
		/// The body is set after construction, as in CreateDestructor, so the TextCode can use this
		/// object's SyncLock.
		/// </summary>
		public  static TypeConstructor CreateTypeConstructor(LanguageEntity parent) {
			TypeConstructor	typeConstructor = new TypeConstructor(parent, null);
			typeConstructor.Code.Value = new TextCode(null, typeConstructor.SyncLock);
			return typeConstructor;
		}
		
		//---IHasMemberAccess
		IMemberAccessValue IHasMemberAccess.Access {
			get {
				return access;
			}
		}
		
		public override bool						HasXmlDocumentation			{get {return xmlDocumentation != null;}}
		public override XmlDocumentation			XmlDocumentation {
			get {
				lock (this) {
					if (xmlDocumentation == null)
						xmlDocumentation = new XmlDocumentation(this);
				}
				return xmlDocumentation;
			}
		}
		
		bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names) {
			// Only "code" is delegated; any other name, or a failed lookup, returns false with
			// null out values.
			if (fieldName == @"code" && code.GetCustomFieldInfo(out obj, out field, out names))
				return true;
			obj = null;
			field = null;
			names = null;
			return false;
		}
		
		protected TypeConstructor(XmlLoaderInfo info): base(info) {
			code = new CodeValue(this, null);
			// The access starts at Private here, not at Destructor's Protected.
			access = new MemberAccessValue(this, MemberAccess.Private);
		}
		public TypeConstructor(LanguageEntity owner, Code code): base(owner) {
			this.code = new CodeValue(this, code);
			access = new MemberAccessValue(this, MemberAccess.Private);
		}
		/// <summary>
		/// Null input throws ArgumentNullException; otherwise a detached instance with no owner and
		/// no code is filled by OnCreateDeepClone.
		/// </summary>
		public  static TypeConstructor CreateDeepClone(ITypeConstructor typeConstructor) {
			if (typeConstructor == null)
				throw new ArgumentNullException(@"typeConstructor");
			TypeConstructor	typeConstructorClone = new TypeConstructor(null, null);
			typeConstructorClone.OnCreateDeepClone(typeConstructor);
			return typeConstructorClone;
		}
		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			ITypeConstructor	_typeConstructor = codeObject as ITypeConstructor;
			if (_typeConstructor == null)
				throw new ArgumentNullException(@"codeObject");
			// Overwrites the starting Private value with the source's access value.
			access.Value = _typeConstructor.Access.Value;
		}
		
		//---ITypeMember
		public override MemberScopeValue	Scope		{get {return MemberScopeValue.ClassValue;}}
		/// <summary>
		/// A type constructor never hides a member, so the value is fixed.
		/// </summary>
		public override BooleanValue		IsHiding	{get {return BooleanValue.FalseValue;}}
		
		//---IHasCode
		ICodeValue IHasCode.Code {
			get {
				return code;
			}
		}
		public CodeValue Code {
			get {
				return code;
			}
		}
		
		//---ICodeCompletionObject
		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletion.CodeCompletionClassification.TypeConstructor;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container {
			get {
				return this;
			}
		}
		/// <summary>
		/// Uses the same flag rewrite as Destructor, independent of the stored access value.
		/// </summary>
		protected override MELMEREN.CodeCompletion.CodeCompletionAdditionals CodeCompletionAdditionals {
			get {
				MELMEREN.CodeCompletion.CodeCompletionAdditionals	additionals = base.CodeCompletionAdditionals;
				additionals &= ~(MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasAccessibility | MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasPublicProtectedAccessibility);
				additionals |= MELMEREN.CodeCompletion.CodeCompletionAdditionals.HasProtectedAccessibility;
				return additionals;
			}
		}
		
		//---ICodeCompletionContainer
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListUsingNamespaces(MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		/// <summary>
		/// These lookups add nothing: there are no parameters or names to offer.
		/// </summary>
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListAliases(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypeParameters(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNamespaces(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListTypes(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListNontypeMembers(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
		void MELMEREN.CodeCompletion.ICodeCompletionContainer.ListVariables(string nameFilter, MELMEREN.CodeCompletion.ICodeCompletionResult result) {
		}
	}
	
	// ----------------------------------------------------------[EnumerationMember]

	[Serializable]
	public class EnumerationMember: LanguageEntity, IEnumerationMember, MELMEREN.CodeCompletion.ICodeCompletionObject {
		/// <summary>
		/// Name holder; the public constructor creates it, while the loader constructor creates
		/// neither this nor initialExpression.
		/// </summary>
		internal	StringValue		name;
		/// <summary>
		/// The initial value expression, kept as text; it starts with a null value.
		/// </summary>
		internal	StringValue		initialExpression;
		
		protected EnumerationMember(XmlLoaderInfo info): base(info) {
		}
		public EnumerationMember(LanguageEntity owner, string name): base(owner) {
			this.name = new StringValue(this, name);
			initialExpression = new StringValue(this, null);
		}
		/// <summary>
		/// Null input throws ArgumentNullException; otherwise the clone starts with no owner and a
		/// null name, and OnCreateDeepClone copies the source into it.
		/// </summary>
		public  static EnumerationMember CreateDeepClone(IEnumerationMember enumerationMember) {
			if (enumerationMember == null)
				throw new ArgumentNullException(@"enumerationMember");
			EnumerationMember	enumerationMemberClone = new EnumerationMember(null, null);
			enumerationMemberClone.OnCreateDeepClone(enumerationMember);
			return enumerationMemberClone;
		}
		protected override void OnCreateDeepClone(ICodeObject codeObject) {
			base.OnCreateDeepClone(codeObject);
			IEnumerationMember	_enumerationMember = codeObject as IEnumerationMember;
			if (_enumerationMember == null)
				throw new ArgumentNullException(@"codeObject");
			// Copies the string values into the clone's own holders rather than sharing the
			// source's holders.
			initialExpression.Value = _enumerationMember.InitialExpression.Value;
			name.Value = _enumerationMember.Name.Value;
		}
		
		//---IHasName
		IStringValue IHasName.Name {
			get {
				return name;
			}
		}
		public StringValue Name {
			get {
				return name;
			}
		}
		
		//---IEnumerationMember
		IStringValue IEnumerationMember.InitialExpression {
			get {
				return initialExpression;
			}
		}
		public StringValue InitialExpression {
			get {
				return initialExpression;
			}
		}
		
		//---ICodeCompletionObject
		MELMEREN.CodeCompletion.ICompilationUnitSegmentRegion MELMEREN.CodeCompletion.ICodeCompletionObject.Location {
			get {
				// The location is borrowed from the parent; with no parent this throws
				// InvalidOperationException.
				MELMEREN.CodeCompletion.ICodeCompletionObject	parent = (this as MELMEREN.CodeCompletion.ICodeCompletionObject).Parent;
				if (parent == null)
					throw new InvalidOperationException();
				return parent.Location;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionObject MELMEREN.CodeCompletion.ICodeCompletionObject.Parent {
			get {
				// Hard cast: a parent that isn't an ICodeCompletionObject throws
				// InvalidCastException, and a missing parent yields null.
				return (MELMEREN.CodeCompletion.ICodeCompletionObject)Parent;
			}
		}
		MELMEREN.CodeCompletion.CodeCompletionClassification MELMEREN.CodeCompletion.IHasCodeCompletionClassification.Classification {
			get {
				return CodeCompletion.CodeCompletionClassification.EnumerationMember;
			}
		}
		string MELMEREN.CodeCompletion.ICodeCompletionObject.Name {
			get {
				// Completion gets the plain string, which is null if the name was never set.
				return name.Value;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.TypeParameters {
			get {
				// Enumeration members take no type parameters, so the shared empty set is
				// returned.
				return MELMEREN.CodeCompletion.AbstractCodeCompletionParameters.EmptyParameters;
			}
		}
		MELMEREN.CodeCompletion.GeneralName MELMEREN.CodeCompletion.ICodeCompletionObject.ExplicitlyImplementedInterface {
			get {
				// This and the other throwing members mark completion questions that don't apply
				// to an enumeration member; the message includes this object's ToString.
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionBaseTypes MELMEREN.CodeCompletion.ICodeCompletionObject.BaseTypes {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionContainer MELMEREN.CodeCompletion.ICodeCompletionObject.Container {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.GeneralName MELMEREN.CodeCompletion.ICodeCompletionObject.NamespaceOrTypeName {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.ITypeLiteral MELMEREN.CodeCompletion.ICodeCompletionObject.Type {
			get {
				// The type is the enclosing Enumeration. Any other parent, or none, gives the
				// shared error literal instead of throwing.
				if (Parent is Enumeration)
					return Parent as Enumeration;
				else
					return MELMEREN.CodeCompletion.DefaultTypeLiteralError.Instance;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionParameters MELMEREN.CodeCompletion.ICodeCompletionObject.FormalParameters {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionConstraints MELMEREN.CodeCompletion.ICodeCompletionObject.Constraints {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.CodeCompletionAdditionals MELMEREN.CodeCompletion.ICodeCompletionObject.Additionals {
			get {
				// Always reported as a constant, with no other flag set.
				return MELMEREN.CodeCompletion.CodeCompletionAdditionals.IsConstant;
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionBoundary MELMEREN.CodeCompletion.ICodeCompletionObject.VisibleTo {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		MELMEREN.CodeCompletion.ICodeCompletionAttributeSet MELMEREN.CodeCompletion.ICodeCompletionObject.Attributes {
			get {
				// Returns the Attributes this member inherits, seen through the completion
				// interface.
				return Attributes;
			}
		}
		MELMEREN.CodeCompletion.ICountedEnumerable<MELMEREN.CodeCompletion.ICodeCompletionReference> MELMEREN.CodeCompletion.ICodeCompletionObject.References {
			get {
				throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this));
			}
		}
		System.Xml.XmlReader MELMEREN.CodeCompletion.ICodeCompletionObject.XmlDocumentation {
			get {
				// The documentation reader comes from the shared completion utility, given this
				// member.
				return CodeCompletionUtilities.GetXmlDocumentation(this);
			}
		}
		object MELMEREN.CodeCompletion.ICodeCompletionObject.UnderlyingObject {
			get {
				// The completion object and the underlying object are the same instance.
				return this;
			}
		}
	}

	//---------------------------------------------------------[TypeMemberCollection]

	[Serializable]
	public class TypeMemberCollection: LanguageEntity.LanguageEntityCollection, ITypeMemberCollection {
		/// <summary>
		/// A list of type members owned by a Class. The interface methods and the typed public
		/// methods all act on the same List, so both views see the same items.
		/// </summary>
		public TypeMemberCollection(Class owner): base(owner) {
		}
		
		//---ITypeMemberCollection
		ITypeMember ITypeMemberCollection.this[int index] {
			get {
				// The as-cast returns null instead of throwing if the stored item isn't an
				// ITypeMember.
				return GetAt(index) as ITypeMember;
			}
		}
		public TypeMember this[int index] {
			get {
				return GetAt(index) as TypeMember;
			}
		}
		void ITypeMemberCollection.CopyTo(ITypeMember[] array , int index) {
			List.CopyTo(array, index);
		}
		int ITypeMemberCollection.Add(ITypeMember value) {
			// Returns the index the List assigns to the new item.
			return List.Add(value);
		}
		void ITypeMemberCollection.Remove(ITypeMember value) {
			List.Remove(value);
		}
		bool ITypeMemberCollection.Contains(ITypeMember value) {
			return List.Contains(value);
		}
		public void CopyTo(TypeMember[] array, int index) {
			List.CopyTo(array, index);
		}
		public int Add(TypeMember value) {
			return List.Add(value);
		}
		public bool Contains(TypeMember value) {
			return List.Contains(value);
		}
		public int IndexOf(TypeMember value) {
			return List.IndexOf(value);
		}
		public void Insert(int index, TypeMember value) {
			List.Insert(index, value);
		}
		public void Remove(TypeMember value) {
			List.Remove(value);
		}
		
		//---LanguageEntityCollection
		protected override void OnValidate(object value) {
			// Rejects anything that isn't a TypeMember with ArgumentOutOfRangeException before the
			// base checks run.
			if (!(value is TypeMember))
				throw new ArgumentOutOfRangeException("value", "TypeMember expected.");
			base.OnValidate(value);
		}
	}
	
	//---------------------------------------------[EnumerationMemberCollection]

	[Serializable]
	public class EnumerationMemberCollection: LanguageEntity.LanguageEntityCollection, IEnumerationMemberCollection {
		/// <summary>
		/// A list of enumeration members owned by an Enumeration, with the same shared-List design
		/// as TypeMemberCollection.
		/// </summary>
		public EnumerationMemberCollection(Enumeration owner): base(owner) {
		}
		
		//---IEnumerationMemberCollection
		IEnumerationMember IEnumerationMemberCollection.this[int index] {
			get {
				return GetAt(index) as IEnumerationMember;
			}
		}
		public EnumerationMember this[int index] {
			get {
				return GetAt(index) as EnumerationMember;
			}
		}

		void IEnumerationMemberCollection.CopyTo(IEnumerationMember[] array, int index) {
			List.CopyTo(array, index);
		}
		int IEnumerationMemberCollection.Add(IEnumerationMember value) {
			return List.Add(value);
		}
		void IEnumerationMemberCollection.Remove(IEnumerationMember value) {
			List.Remove(value);
		}
		/// <summary>
		/// This interface also exposes Insert, which ITypeMemberCollection does not.
		/// </summary>
		void IEnumerationMemberCollection.Insert(int index, IEnumerationMember value) {
			List.Insert(index, value);
		}
		bool IEnumerationMemberCollection.Contains(IEnumerationMember value) {
			return List.Contains(value);
		}
		public void CopyTo(EnumerationMember[] array, int index) {
			List.CopyTo(array, index);
		}
		public int Add(EnumerationMember value) {
			return List.Add(value);
		}
		public bool Contains(EnumerationMember value) {
			return List.Contains(value);
		}
		public int IndexOf(EnumerationMember value) {
			return List.IndexOf(value);
		}
		public void Insert(int index, EnumerationMember value) {
			List.Insert(index, value);
		}
		public void Remove(EnumerationMember value) {
			List.Remove(value);
		}
		
		//---LanguageEntityCollection
		protected override void OnValidate(object value) {
			// Rejects anything that isn't an EnumerationMember with ArgumentOutOfRangeException
			// before the base checks run.
			if (!(value is EnumerationMember))
				throw new ArgumentOutOfRangeException("value", "EnumerationMember expected.");
			base.OnValidate(value);
		}
	}
}
