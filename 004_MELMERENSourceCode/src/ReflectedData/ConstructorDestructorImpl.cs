/*
 * Wraps reflected .NET constructors and destructors so they can be read through the source-model
 * interfaces and offered to code completion. A Constructor takes its access from the
 * ConstructorInfo attributes and builds its parameter list on first use; that one list feeds the
 * unsafe check, the completion parameter view and variable listing. A Destructor gets a fixed
 * protected access, is never unsafe and lists no variables. Both hand out the shared
 * ReflectedCodeValue.Instance as their code and act as their own completion container.
 */
using System;
using System.Reflection;
using System.Security.Permissions;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.ReflectedData;

namespace MELMEREN.SourceCode.ReflectedData {
    /// <summary>
    /// Represents the .Net Constructor member.
    /// </summary>
    public class Constructor : AccessTypeMember, IConstructor, ICodeCompletionObject, ICodeCompletionContainer {
        /// <summary>
        /// Cached parameter list: null until FormalParameters is first read, then reused so every
        /// caller sees the same instance.
        /// </summary>
        private FormalParameterList _formalParameters;

        #region IBasicMember Members

        public ICodeValue Code {
            // Every instance returns the same shared value rather than code of its own.
            get { return ReflectedCodeValue.Instance; }
        }

        #endregion

        protected override void DemandAttributes(object attributes) {
            // Passing false to GetCustomAttributes leaves out attributes inherited from base
            // members.
            LanguageEntity.CopyAttributeTo(attributes, AttributeTarget.All/* Is not used */, attributeProvider.GetCustomAttributes(false));
            // The cast throws InvalidCastException if attributeProvider is not a ConstructorInfo.
            Method.DemandMethodImplAttribute(attributes, ((ConstructorInfo)attributeProvider).GetMethodImplementationFlags());
        }

        /// <summary>
        /// Creates a new object that wrapes an existance of the <see cref="System.Reflection.ConstructorInfo"/> class using the <see cref="IConstructor"/> interface.
        /// </summary>
        /// <param name="parentEntity">Specifies the parent entity of this instance.</param>
        /// <param name="info">Specifies the the original .net ConstructorInfo from which this object reads its properties.</param>
        /// <param name="parentObfuscated">Determines whether the constructor info is from an obfuscated assembly.</param>
        public Constructor(LanguageEntity parentEntity, ConstructorInfo info, bool parentObfuscated)
            : base(parentEntity, Method.GetAccessFor(info.Attributes), parentObfuscated, info) {
        }

        #region Virtual Members Overrides
        public override IBooleanValue IsUnsafeMember {
            get {
                // Reading FormalParameters here builds the cached list if needed. The params array
                // is checked before the fixed parameters, and the first unsafe type ends the
                // search; for (int* p, string s) the result is true as soon as p is reached.
                if (this.FormalParameters.ArrayParameter != null && this.FormalParameters.ArrayParameter.Type.IsUnsafe)
                    return BooleanValue.TrueValue;
                foreach (IFormalParameter parameter in this.FormalParameters.FixedParameters)
                    if (parameter.Type.IsUnsafe)
                        return BooleanValue.TrueValue;
                return BooleanValue.FalseValue;
            }
        }

        /// <summary>
        /// Every wrapped constructor reports instance scope; the reflected info is not consulted.
        /// </summary>
        public override IMemberScopeValue Scope {
            get {
                return MemberScopeValue.InstanceValue;
            }
        }
        #endregion

        /// <summary>
        /// Forwards to the public property so both views share the cached list.
        /// </summary>
        IFormalParameterList IHasFormalParameterList.FormalParameters {
            get { return FormalParameters; }
        }

        /// <summary>
        /// Gets the list of formal parameters.
        /// </summary>
        public FormalParameterList FormalParameters {
            get {
                // The lock makes threads that race on the first read build the list once and share
                // it; without it each could create and return a different instance.
                lock (SyncRoot) {
                    if (_formalParameters == null) _formalParameters = new FormalParameterList(this, ((ConstructorInfo)attributeProvider).GetParameters());
                    return _formalParameters;
                }
            }
        }

        #region IConstructor Members

        /// <summary>
        /// No super-call information is read from the reflected constructor, so this is null.
        /// </summary>
        public ISuperCallValue SuperCall {
            get { return null; }
        }

        public IPositionalParameterCollection SuperConstructorArgs {
            get { return null; }
        }

        #endregion

        #region Obsolate

        public override IBooleanValue IsHiding {
            get {
                return BooleanValue.FalseValue;
            }
        }

        #endregion

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get { return CodeCompletionClassification.Constructor; }
        }

        /// <summary>
        /// The constructor is its own container, so completion inside it reaches its parameters
        /// through ListVariables.
        /// </summary>
        ICodeCompletionContainer ICodeCompletionObject.Container {
            get { return this; }
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get { return FormalParameters; }
        }

        /// <summary>
        /// Only variable listing contributes entries; all other listings add nothing.
        /// </summary>
        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) { }

        /// <summary>
        /// A null filter lists every parameter; otherwise the name must match exactly, case
        /// included. Fixed parameters come first, in declaration order, then any params array; for
        /// (int x, params object[] rest) the filter "x" adds only x.
        /// </summary>
        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
            FormalParameterList parameters = this.FormalParameters;

            foreach (FormalParameter parameter in parameters.FixedParameters)
                if (nameFilter == null || nameFilter == parameter.Name.Value)
                    result.Add(parameter);
            FormalParameter parameterArray = parameters.ArrayParameter;
            if (parameterArray != null)
                if (nameFilter == null || nameFilter == parameterArray.Name.Value)
                    result.Add(parameterArray);
        }
    }

    /// <summary>
    /// Represents the .Net Destructor member.
    /// </summary>
    public class Destructor : ProperTypeMember, IDestructor, ICodeCompletionObject, ICodeCompletionContainer {
        /// <summary>
        /// Set once in the constructor and never changed.
        /// </summary>
        private MemberAccessValue access;

        #region IDestructor Members

        public IMemberAccessValue Access {
            get { return access; }
        }

        public ICodeValue Code {
            get { return ReflectedCodeValue.Instance; }
        }

        #endregion

        #region IBasicMember Members

        /// <summary>
        /// No parameter or type is examined, so a destructor is never reported as unsafe.
        /// </summary>
        public override IBooleanValue IsUnsafeMember {
            get {
                return BooleanValue.FalseValue;
            }
        }

        #endregion

        protected override void DemandAttributes(object attributes) {
            LanguageEntity.CopyAttributeTo(attributes, AttributeTarget.All/* Is not used */, attributeProvider.GetCustomAttributes(false));
        }

        /// <summary>
        /// Creates a new object that wrapes an existance of the <see cref="System.Reflection.MethodInfo"/> class using the <see cref="IDestructor"/> interface.
        /// </summary>
        /// <param name="parentEntity">Specifies the parent entity of this instance.</param>
        /// <param name="parentObfuscated">Determines whether the destructor is from an obfuscated assembly.</param>
        /// <param name="attributeProvider">Specifies the the original .net member from which this object reads its attributes.</param>
        public Destructor(LanguageEntity parentEntity, bool parentObfuscated, ICustomAttributeProvider attributeProvider)
            : base(parentEntity, parentObfuscated, attributeProvider) {
            // Access is fixed to protected whatever the attributes of the wrapped member are.
            access = MemberAccessValue.GetMemberAccessValue(MemberAccess.Protected);
        }

        #region Obsolate

        /// <summary>
        /// Every wrapped destructor reports instance scope.
        /// </summary>
        public override IMemberScopeValue Scope {
            get {
                return MemberScopeValue.InstanceValue;
            }
        }

        public override IBooleanValue IsHiding {
            get {
                return BooleanValue.FalseValue;
            }
        }

        #endregion

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get { return CodeCompletionClassification.Destructor; }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get { return this; }
        }

        /// <summary>
        /// Starts from the base flags, clears Single and adds Destructor; a base value of Single
        /// plus any other flag becomes that flag plus Destructor.
        /// </summary>
        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
                result &= ~CodeCompletionAdditionals.Single;
                result |= CodeCompletionAdditionals.Destructor;
                return result;
            }
        }

        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) { }
        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) { }
        /// <summary>
        /// A destructor has no parameters, so no variables are listed.
        /// </summary>
        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) { }
    }
}
