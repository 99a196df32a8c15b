using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.ReflectedData;
using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    /// Represents the .Net Indexer member.
    /// </summary>
    public class Indexer : AccessTypeMember, IIndexer, IImplicitInterfaceImplementation, ICodeCompletionObject, ICodeCompletionContainer
    {
        /// <summary>
        /// Set outside this class; stays null unless another part of the assembly assigns it, which
        /// is why ImplicitImplementingInterface checks for null before IsAssigned.
        /// </summary>
        internal TypeReference _implicitInterface;

        private TypeReference _type;
        private FormalParameterList formalParameters;
        private Accessor getAccessor;
        private Accessor setAccessor;
        private BooleanValue hidingAllowed;
        private TypeReference interfaceType;
        private CodeLinkageValue virtuality;

        /// <summary>
        /// Creates a new object that represents the Indexer member.
        /// </summary>
        /// <param name="parentEntity">Specifies the parent entity of this instance.</param>
        /// <param name="info">Specifies the original .net property from which this object reads its properties.</param>
        /// <param name="parentObfuscated">Determines whether the property info is from an obfuscated assembly.</param>
        public Indexer(LanguageEntity parentEntity, PropertyInfo info, bool parentObfuscated)
            : base(parentEntity, Method.GetAccessFor(Property.GetDirectiveMethod(info).Attributes), parentObfuscated, info) {
            // The interface name returned here is not kept; only the interface type reference is
            // stored.
            string interfaceName;
            interfaceType = Method.GetExplicitInterface(this, info, out interfaceName);
            // The indexer's result type is the property type; the index arguments come separately
            // from GetIndexParameters.
            _type = TypeReference.FromSystemType(this, info.PropertyType);
            formalParameters = new FormalParameterList(this, info.GetIndexParameters());
            // Each accessor is created even when the property cannot read or write, so getAccessor
            // and setAccessor are never null and callers check IsDeclared instead.
            getAccessor = new Accessor(this, info.CanRead, info.GetGetMethod());
            // GetGetMethod and GetSetMethod with no argument return only public accessors, so a
            // non-public accessor is passed as null along with a true CanRead or CanWrite flag.
            setAccessor = new Accessor(this, info.CanWrite, info.GetSetMethod());
            // Linkage is taken from the same directive method that supplied the access level, so
            // access and virtuality always describe one accessor.
            virtuality = CodeLinkageValue.GetCodeLinkageValue(Method.GetVirtualityFor(Property.GetDirectiveMethod(info)));
            // Reflected indexers never report hiding; this value is fixed at false.
            hidingAllowed = BooleanValue.GetBooleanValue(false);
        }

        /// <summary>
        /// Extracts attributes from a custom attribute provider and adds them into the extra services of this object.
        /// </summary>
        /// <param name="attributes">Specifies the custom attribute provider who's attributes must be extracted.</param>
        protected override void DemandAttributes(object attributes) {
            LanguageEntity.CopyAttributeTo(attributes, AttributeTarget.All/* Is not used */, attributeProvider.GetCustomAttributes(false));
        }

        /// <summary>
        /// Determines whether this member is unsafe.
        /// </summary>
        public override IBooleanValue IsUnsafeMember {
            get {
                // The member is unsafe as soon as the result type or any parameter type is unsafe;
                // the params array parameter is checked separately because FixedParameters does
                // not include it.
                if (_type.IsUnsafe || formalParameters.ArrayParameter != null && formalParameters.ArrayParameter.Type.IsUnsafe)
                    return BooleanValue.TrueValue;
                foreach (IFormalParameter parameter in formalParameters.FixedParameters)
                    if (parameter.Type.IsUnsafe)
                        return BooleanValue.TrueValue;
                return BooleanValue.FalseValue;
            }
        }

        /// <summary>
        /// Determines whether this indexer is an implicit implementation of an interface indexer.
        /// </summary>
        public bool ImplicitImplementingInterface {
            // Unlike the explicit case, _implicitInterface can be null, so the null test must come
            // before IsAssigned.
            get { return _implicitInterface != null && _implicitInterface.IsAssigned; }
        }

        ITypeReference IImplicitInterfaceImplementation.ImplicitInterface {
            get { return _implicitInterface; }
        }

        /// <summary>
        /// Returns the interface of which this object is an implicit implementation.
        /// </summary>
        public TypeReference ImplicitInterface {
            get { return _implicitInterface; }
        }

        /// <summary>
        /// Determines whether this member is an explicit implementation of an interface member.
        /// </summary>
        public bool ExplicitImplementingInterface {
            // interfaceType is always set in the constructor, so no null test is needed here.
            get { return interfaceType.IsAssigned; }
        }

        /// <summary>
        /// Determine the explicit interface of which this object is explicit implementing.
        /// </summary>
        public ITypeReference ExplicitInterface {
            get { return interfaceType; }
        }

        /// <summary>
        /// Determines the linkage of this object.
        /// </summary>
        public ICodeLinkageValue Linkage {
            get { return virtuality; }
        }

        /// <summary>
        /// Determines the scope of this object.
        /// </summary>
        public override IMemberScopeValue Scope {
            // Indexers are always instance members, so the scope is fixed.
            get { return MemberScopeValue.InstanceValue; }
        }

        /// <summary>
        /// Determines whether hiding of this object is allowed.
        /// </summary>
        public override IBooleanValue IsHiding {
            get { return hidingAllowed; }
        }

        /// <summary>
        /// Returns the result type of this object.
        /// </summary>
        [CLSCompliant(false)]
        public ITypeReference Type {
            get { return _type; }
        }

        /// <summary>
        /// Returns the formal parameters of this object.
        /// </summary>
        public IFormalParameterList FormalParameters {
            get { return formalParameters; }
        }

        /// <summary>
        /// Returns the property info with which this object is created.
        /// </summary>
        public PropertyInfo PropertyInfo {
            // The attribute provider passed to the base constructor is the PropertyInfo, so this
            // cast succeeds for every instance built by the constructor.
            get { return attributeProvider as PropertyInfo; }
        }

        /// <summary>
        /// Gets or sets the get-accessor of this object.
        /// </summary>
        public IAccessor GetAccessor {
            get { return getAccessor; }
            // Reflected members are read-only; any assignment throws.
            set { throw BuildReadOnlyException(); }
        }

        /// <summary>
        /// Gets or sets the set-accessor of this object.
        /// </summary>
        public IAccessor SetAccessor {
            get { return setAccessor; }
            set { throw BuildReadOnlyException(); }
        }

        /// <summary>
        /// Represents the notification after the value of the GetAccessor property has changed.
        /// </summary>
        public event ChangeEventHandler GetAccessorChanged { add { } remove { } }

        /// <summary>
        /// Represents the notification after the value of the SetAccessor property has changed.
        /// </summary>
        public event ChangeEventHandler SetAccessorChanged { add { } remove { } }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get { return CodeCompletionClassification.Indexer; }
        }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
            get {
                // Code completion expects null rather than an unassigned reference when the
                // indexer is not an explicit implementation.
                if (!interfaceType.IsAssigned)
                    return null;
                ITypeLiteral typeLiteral = interfaceType.Value;
                // An assigned reference can still have no resolved literal, in which case no name
                // is reported.
                return typeLiteral == null ? null : typeLiteral.Name;
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get { return this; }
        }

        ITypeLiteral ICodeCompletionObject.Type {
            get { return _type.Value; }
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get { return formalParameters; }
        }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
                // An accessor counts only when it is declared, not merely when the object exists,
                // since both accessors are always created.
                if (setAccessor.IsDeclared.Value)
                    result |= CodeCompletionAdditionals.SetAccessor;
                if (getAccessor.IsDeclared.Value)
                    result |= CodeCompletionAdditionals.GetAccessor;
                return result;
            }
        }

        /// <summary>
        /// An indexer introduces no namespaces, aliases, type parameters, types or members, so only
        /// ListVariables reports anything.
        /// </summary>
        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {}
        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {}
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {}
        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {}
        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {}
        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {}

        /// <summary>
        /// Lists the index parameters as variables in scope; a null filter returns every parameter,
        /// otherwise only exact name matches are returned.
        /// </summary>
        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
            foreach (FormalParameter parameter in formalParameters.FixedParameters)
                if (nameFilter == null || nameFilter == parameter.Name.Value)
                    result.Add(parameter);
            // The params array parameter comes last, after the fixed parameters, and is null when
            // the indexer has none.
            FormalParameter arrayParameter = formalParameters.ArrayParameter;
            if (arrayParameter != null)
                if (nameFilter == null || nameFilter == arrayParameter.Name.Value)
                    result.Add(arrayParameter);
        }
    }
}
