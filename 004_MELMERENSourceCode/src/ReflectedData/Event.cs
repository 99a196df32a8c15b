using System;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    ///		Represents an event declaration in runtime.
    /// </summary>
    public class Event: LinkageTypeMember, IEvent, IStringValue, IImplicitInterfaceImplementation, ICodeCompletionObject, IHasCodeCompletionClassification, ICodeCompletionContainer
    {
        internal TypeReference _implicitInterface;
        private TypeReference delegateType;
        private Accessor addAccessor;
        private Accessor removeAccessor;
        private BooleanValue hidingAllowed;
        private TypeReference interfaceType;
        private string name;

        /// <summary>
        ///		Returns the Reflection.MethodInfo used as the internal entity directive.
        /// </summary>
        public static System.Reflection.MethodInfo GetDirectiveMethod(System.Reflection.EventInfo info)
        {
            // The add accessor is the preferred source of access, scope and virtuality, and the
            // remove accessor is the fallback. The result is null when neither exists, so the
            // constructor requires the event to have at least one accessor.
            System.Reflection.MethodInfo accessor = info.GetAddMethod(true);
            if (accessor != null) return accessor;
            accessor = info.GetRemoveMethod(true);
            return accessor;
        }

        // Inherit documentation.
        protected override void DemandAttributes(object attributes)
        {
            CopyAttributeTo(attributes, AttributeTarget.ReferencedElement,
                attributeProvider.GetCustomAttributes(false));
        }

        /// <summary>
        ///		Returns the Reflection.EventInfo related to the current object.
        /// </summary>
        public System.Reflection.EventInfo EventInfo { get{ return attributeProvider as System.Reflection.EventInfo; } }

        /// <summary>
        ///		Initialize a new instance of Event with a specific parent entity and
        ///		Reflection.EventInfo.
        /// </summary>
        ///	<param name="parentEntity">Parent entity of the new entity.</param>
        /// <param name="info">Reflection.EventInfo related to the new entity.</param>
        /// <param name="parentObfuscated">Indicates whether the parent entity is obfuscated.</param>
        public Event(LanguageEntity parentEntity, System.Reflection.EventInfo info, bool parentObfuscated) :
            base(parentEntity, Method.GetAccessFor(GetDirectiveMethod(info).Attributes),
            (GetDirectiveMethod(info).IsStatic ? MemberScope.Static : MemberScope.Instance),
            Method.GetVirtualityFor(GetDirectiveMethod(info)), parentObfuscated && ObfuscationDetector.Detect(info.Name), info)
        {
            // Splits an explicit implementation name and keeps only the short local name. The
            // splitting rules are described on Method.GetExplicitInterface.
            this.interfaceType = Method.GetExplicitInterface(this, info, out this.name);
            this.delegateType = TypeReference.FromSystemType(this, info.EventHandlerType);
            // Unlike GetDirectiveMethod, these calls find public accessors only, so a non-public
            // accessor is passed to Accessor as null.
            this.addAccessor = new Accessor(this, info.GetAddMethod());
            this.removeAccessor = new Accessor(this, info.GetRemoveMethod());
            // Events read from metadata are never reported as hiding.
            this.hidingAllowed = BooleanValue.GetBooleanValue(false);
        }

        /// <summary>
        /// An event is unsafe only through its delegate type, since it has no parameters of its
        /// own.
        /// </summary>
        public override IBooleanValue IsUnsafeMember
        { get{ return (delegateType.IsUnsafe ? BooleanValue.TrueValue : BooleanValue.FalseValue); } }

        /// <summary>
        ///		Returns a boolean value indicating if the current entity is an interface implementation.
        /// </summary>
        /// <remarks>This method implements the <see cref="IExplicitInterfaceImplementation" /> interface.</remarks>
        public bool ExplicitImplementingInterface { get{ return interfaceType.IsAssigned; } }

        /// <summary>
        ///		If the current entity is an explicit interface implementation, returns
        ///		a type reference for this interface; in the contrary case, returns <b>null</b>.
        /// </summary>
        /// <remarks>This method implements the <see cref="IExplicitInterfaceImplementation" /> interface.</remarks>
        public ITypeReference ExplicitInterface { get{ return interfaceType; } }

        public override IBooleanValue IsHiding
            { get{ return hidingAllowed; } }

        /// <summary>
        ///		Returns a boolean value indicating if the current entity is an interface implementation.
        /// </summary>
        /// <remarks>This method implements the <see cref="IImplicitInterfaceImplementation" /> interface.</remarks>
        public bool ImplicitImplementingInterface { get{ return _implicitInterface != null && _implicitInterface.IsAssigned; } }

        /// <summary>
        ///		If the current entity is an implicit interface implementation, returns
        ///		a type reference for this interface; in the contrary case, returns <b>null</b>.
        /// </summary>
        /// <remarks>This method implements the <see cref="IImplicitInterfaceImplementation" /> interface.</remarks>
        ITypeReference IImplicitInterfaceImplementation.ImplicitInterface { get{ return this._implicitInterface; } }

        /// <summary>
        ///		If the current entity is an implicit interface implementation, returns
        ///		a type reference for this interface; in the contrary case, returns <b>null</b>.
        /// </summary>
        public TypeReference ImplicitInterface { get{ return this._implicitInterface; } }

        [CLSCompliant(false)]
        public ITypeReference DelegateType
            { get{ return delegateType; } }

        public IAccessor AddAccessor
        {
            get{ return addAccessor; }
            // Reflected members are read-only, so assigning an accessor throws.
            set{ throw BuildReadOnlyException(); }
        }

        public IAccessor RemoveAccessor
        {
            get{ return removeAccessor; }
            set{ throw BuildReadOnlyException(); }
        }

        /// <summary>
        /// The accessors never change, so handlers are discarded and this event never fires.
        /// </summary>
        public event ChangeEventHandler AddAccessorChanged
        {
            add{}
            remove{}
        }

        public event ChangeEventHandler RemoveAccessorChanged
        {
            add{}
            remove{}
        }

        /// <summary>
        /// The event is its own name value. Value and UntypedValue both return the local name
        /// without any interface prefix.
        /// </summary>
        public IStringValue Name { get{ return this; } }
        string IStringValue.Value
        {
            get{ return name; }
            set{ BuildReadOnlyException(); }
        }
        event ChangeEventHandler IGeneralValue.ValueChanged { add{} remove{} }
        object IGeneralValue.UntypedValue
        {
            get{ return name; }
            set{ BuildReadOnlyException(); }
        }

        #region Code completion members

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get{ return CodeCompletionClassification.Event; }
        }

        string ICodeCompletionObject.Name { get{ return name; } }
        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
        {
            get
            {
                // Returns null both for members that are not explicit and when the interface
                // reference yields no type literal.
                if (!this.interfaceType.IsAssigned)
                    return null;
                ITypeLiteral tl = this.interfaceType.Value;
                if (tl == null)
                    return null;
                else return tl.Name;
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container
        {
            get{ return this; }
        }

        ITypeLiteral ICodeCompletionObject.Type { get{ return this.delegateType.Value; } }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals
        {
            get
            {
                return base.CodeCompletionAdditionals;
            }
        }

        /// <summary>
        /// An event declares no namespaces, aliases, types, type parameters or variables, so every
        /// listing below adds nothing.
        /// </summary>
        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result)
        {
        }

        #endregion
    }
}
