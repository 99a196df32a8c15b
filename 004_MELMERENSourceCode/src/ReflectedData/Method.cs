/*
 * Models a method loaded through reflection as a language entity that can be browsed and offered
 * in code completion. Static helpers translate reflection metadata into the model's terms: access
 * level from attribute flags, linkage from the virtual, abstract and final bits plus the base
 * definition, the explicitly implemented interface from a dotted member name, and MethodImpl
 * attributes built from implementation flags; Event calls several of these helpers too. The
 * constructor resolves the name, return type, type parameters and interface at once. Formal
 * parameters and the ILCode wrapper are created later, under locks, on first access.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Parser;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData
{
    /// <summary>
    ///		Represents a method declaration in runtime.
    /// </summary>
    public class Method: LinkageTypeMember, IMethod, IStringValue, IImplicitInterfaceImplementation, ICodeCompletionObject, ICodeCompletionContainer
    {
        /// <summary>
        /// Generic parameters read from the MethodInfo in the constructor; ListTypeParameters
        /// offers them to code completion.
        /// </summary>
        private GenericTypeParameterCollection typeParameters;
        [CLSCompliant(false)]
        protected TypeReference _type;
        /// <summary>
        /// Built on the first read of FormalParameters; null until then.
        /// </summary>
        private FormalParameterList _formalParameters;
        private BooleanValue hidingAllowed;
        private BooleanValue isExtern;
        /// <summary>
        /// Reference to the explicitly implemented interface, or the reference with no type that
        /// GetExplicitInterface returns for other members; its IsAssigned flag drives
        /// ExplicitImplementingInterface.
        /// </summary>
        private TypeReference interfaceType;
        /// <summary>
        /// Implicitly implemented interface; this class never assigns it, so it can be null, which
        /// ImplicitImplementingInterface tests for.
        /// </summary>
        internal TypeReference _implicitInterface;
        /// <summary>
        /// Created by the first GetILCode call and reused after that.
        /// </summary>
        private ILCode ilCode;
        /// <summary>
        /// Short name with no interface prefix or generic arity suffix; the IStringValue and code
        /// completion name members return it.
        /// </summary>
        private string name;

        /// <summary>
        ///		Returns a MemberAccess value related to a specific System.Reflection.MethodAttributes value.
        /// </summary>
        /// <param name="flags">The MethodAttributes value to get the MemberAccess related to it.</param>
        /// <returns>A MemberAccess value related to a specific System.Reflection.MethodAttributes value</returns>
        public static MemberAccess GetAccessFor(System.Reflection.MethodAttributes flags)
        {
            // Only the MemberAccessMask bits are compared, so flags such as Static or Virtual do
            // not change the result; for example Public|Static|HideBySig yields Public. Both
            // assembly-only and family-and-assembly access map to Internal.
            if ((flags & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Assembly ||
                (flags & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.FamANDAssem)
                return MemberAccess.Internal;
            if ((flags & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Public)
                return MemberAccess.Public;
            if ((flags & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.Family)
                return MemberAccess.Protected;
            if ((flags & System.Reflection.MethodAttributes.MemberAccessMask) == System.Reflection.MethodAttributes.FamORAssem)
                return MemberAccess.ProtectedInternal;
            // Private and PrivateScope, as well as any other value of the masked bits, fall
            // through to Private.
            return MemberAccess.Private;
        }

        /// <summary>
        ///		Searches the explicit interface for a specific System.Reflection.MemberInfo,
        ///		returning a reference to it.
        /// </summary>
        /// <param name="info">The System.Reflection.MemberInfo to search its interface.</param>
        /// <param name="name">Output local name, if info is an explicit interface implementation.</param>
        /// <returns>A type reference to the explicitly implemented interface, if the specified
        /// MemberInfo represents an explicit interface implementation; otherwise, null.</returns>
        public static TypeReference GetExplicitInterface(LanguageEntity parent, System.Reflection.MemberInfo info, out string name)
        {
            // An explicit implementation carries the interface's full name before the member name,
            // e.g. System.IDisposable.Dispose; splitting at the last Type.Delimiter ('.') gives
            // the interface name System.IDisposable and the local name Dispose.
            name = info.Name;
            int pos = name.LastIndexOf(System.Type.Delimiter);
            // With no dot the member is ordinary: its name stays whole and a reference with no
            // type is returned.
            if (pos == -1)
                return TypeReference.FromSystemType(parent);
            string intrName = name.Substring(0, pos);
            name = name.Substring(pos + 1);
            TypeReference result = null;
            // The prefix is compared with the formatted name of each interface the declaring type
            // implements; the first exact match wins.
            foreach (System.Type sytp in info.DeclaringType.GetInterfaces())
            {
                bool ignored;
                ITypeLiteral iface = Utility.BuildTypeLiteral(sytp, null, out ignored);
                if (Utility.Format(iface) == intrName)
                {
                    result = TypeReference.FromSystemType(parent, sytp);
                    break;
                }
            }
            // If no interface matches, the name stays shortened but the reference with no type is
            // returned, so the member is not reported as an explicit implementation.
            if (result == null)
                return TypeReference.FromSystemType(parent);
            return result;
        }

        /// <summary>
        ///		Gets a CodeLinkage value from a specific System.Reflection.MethodInfo.
        /// </summary>
        /// <param name="info">The System.Reflection.MethodInfo to get the CodeLinkage instance.</param>
        /// <returns>The CodeLinkage value from a specific System.Reflection.MethodInfo</returns>
        public static CodeLinkage GetVirtualityFor(System.Reflection.MethodInfo info)
        {
            // Interface members get Static linkage whatever their virtual and abstract flags say.
            if (info.DeclaringType.IsInterface)
                return CodeLinkage.Static;
            if (info.IsVirtual)
            {
                // Among virtual methods, abstract is checked first, and private virtual methods
                // then map to Static.
                if (info.IsAbstract)
                    return CodeLinkage.Abstract;
                else if (info.IsPrivate)
                    return CodeLinkage.Static;
                else if (info.GetBaseDefinition().DeclaringType == info.DeclaringType)
                {
                    // A base definition declared in this same type means the method opens a new
                    // slot: final ones report Static, the rest Virtual.
                    if (info.IsFinal)
                        return CodeLinkage.Static;
                    else return CodeLinkage.Virtual;
                }
                else
                {
                    // Otherwise the method overrides an inherited slot, and the Final flag chooses
                    // between Override and OverrideSealed.
                    if (!info.IsFinal)
                        return CodeLinkage.Override;
                    else return CodeLinkage.OverrideSealed;
                }
            }
            else return CodeLinkage.Static;
        }

        /// <summary>
        /// Adds a generated MethodImplAttribute to attributes when the implementation flags hold
        /// anything beyond plain IL with no options.
        /// </summary>
        internal static void DemandMethodImplAttribute(object attributes, System.Reflection.MethodImplAttributes methodImpl)
        {
            // Keeps only the option bits that have MethodImplOptions counterparts; the cast works
            // because these bits have the same numeric values in both enums.
            System.Runtime.CompilerServices.MethodImplOptions fl = (System.Runtime.CompilerServices.MethodImplOptions) (methodImpl&(
                System.Reflection.MethodImplAttributes.Unmanaged|System.Reflection.MethodImplAttributes.ForwardRef|
                System.Reflection.MethodImplAttributes.Synchronized|System.Reflection.MethodImplAttributes.NoInlining|
                System.Reflection.MethodImplAttributes.InternalCall));
            // The code type (IL, native, OPTIL or runtime) is held in the low CodeTypeMask bits
            // and is cast to MethodCodeType.
            System.Runtime.CompilerServices.MethodCodeType ct =
                (System.Runtime.CompilerServices.MethodCodeType) (methodImpl&
                    System.Reflection.MethodImplAttributes.CodeTypeMask);
            // Plain IL with no option bits needs no attribute. For example, a Synchronized IL
            // method gives fl = Synchronized and ct = IL, producing MethodImpl(Synchronized) with
            // MethodCodeType IL.
            if (ct != MethodCodeType.IL || fl != 0)
            {
                System.Runtime.CompilerServices.MethodImplAttribute mia =
                    new System.Runtime.CompilerServices.MethodImplAttribute(fl);
                mia.MethodCodeType = ct;
                CopyAttributeTo(attributes, AttributeTarget.ReferencedElement, mia);
            }
        }

        // Inherit documentation.
        protected override void DemandAttributes(object attributes)
        {
            // Custom attributes are copied first; passing false leaves out inherited ones.
            CopyAttributeTo(attributes, AttributeTarget.ReferencedElement, attributeProvider.GetCustomAttributes(false));
            System.Reflection.MethodImplAttributes flags = ((System.Reflection.MethodInfo) attributeProvider).GetMethodImplementationFlags();
            // PreserveSig is outside both masks used by DemandMethodImplAttribute, so toggling it
            // does not change that method's result; PreserveSig is reported as its own attribute
            // just below.
            DemandMethodImplAttribute(attributes, flags^System.Reflection.MethodImplAttributes.PreserveSig);
            if ((flags&System.Reflection.MethodImplAttributes.PreserveSig) == System.Reflection.MethodImplAttributes.PreserveSig)
                CopyAttributeTo(attributes, AttributeTarget.ReferencedElement, new System.Runtime.InteropServices.PreserveSigAttribute());
            // Return-value attributes go to the ReturnValue target so they stay apart from the
            // method's own attributes.
            if (((System.Reflection.MethodInfo) attributeProvider).ReturnTypeCustomAttributes != null)
                CopyAttributeTo(attributes, AttributeTarget.ReturnValue,
                    ((System.Reflection.MethodInfo) attributeProvider).ReturnTypeCustomAttributes.GetCustomAttributes(false));
        }

        public Method(LanguageEntity parentEntity, System.Reflection.MethodInfo info, bool parentObfuscated): base(parentEntity,
            GetAccessFor(info.Attributes), (info.IsStatic ? MemberScope.Static : MemberScope.Instance),
            GetVirtualityFor(info), parentObfuscated && ObfuscationDetector.Detect(info.Name), info)
        {
            // The base constructor has already stored info as attributeProvider, which later
            // members cast back to MethodInfo.
            this.typeParameters = new GenericTypeParameterCollection(this, info);
            // GetExplicitInterface also writes out the local name, with any interface prefix
            // removed.
            this.interfaceType = GetExplicitInterface(this, info, out name);

            // A backtick starts a generic arity suffix, which is cut off; for example Convert`1
            // becomes Convert.
            int cp = name.IndexOf('`');
            if (cp >= 0)
                name = name.Substring(0, cp);

            this._type = TypeReference.FromSystemType(this, info.ReturnType);
            this.isExtern = BooleanValue.GetBooleanValue(false);
            this.hidingAllowed = BooleanValue.GetBooleanValue(false);
            // Hiding is reported when the method hides by signature or any VtableLayoutMask bit
            // (the new-slot flag) is set.
            this.hidingAllowed = BooleanValue.GetBooleanValue(info.IsHideBySig ||
                (info.Attributes&System.Reflection.MethodAttributes.VtableLayoutMask) != 0);
        }

        public IGenericTypeParameterCollection TypeParameters
            { get{ return this.typeParameters; } }

        /// <summary>
        /// Calls straight through to MethodInfo.Invoke, so an exception thrown by the target method
        /// arrives wrapped in a TargetInvocationException.
        /// </summary>
        public object Invoke(object obj, params object[] parameters)
        {
            return ((System.Reflection.MethodInfo) attributeProvider).Invoke(obj, parameters);
        }

        public override IBooleanValue IsUnsafeMember
        {
            get
            {
                // The method counts as unsafe when its return type, its params array parameter or
                // any fixed parameter has an unsafe type; reading FormalParameters here may build
                // the parameter list for the first time.
                if (this._type.IsUnsafe || (this.FormalParameters.ArrayParameter != null &&
                    this.FormalParameters.ArrayParameter.Type.IsUnsafe))
                    return BooleanValue.TrueValue;
                foreach (FormalParameter fp in this.FormalParameters.FixedParameters)
                    if (fp.Type.IsUnsafe)
                        return BooleanValue.TrueValue;
                return BooleanValue.FalseValue;
            }
        }

        /// <summary>
        /// Every reflected method returns the same shared ReflectedCodeValue instance.
        /// </summary>
        public ICodeValue Code
            { get{ return ReflectedCodeValue.Instance; } }

        /// <summary>
        ///		Returns a boolean value indicating if the current entity is an interface implementation.
        /// </summary>
        /// <remarks>This method implements the <see cref="IExplicitInterfaceImplementation" /> interface.</remarks>
        public bool ExplicitImplementingInterface { get{ return this.interfaceType.IsAssigned; } }

        /// <summary>
        ///		If the current entity is an explicit interface implementation, returns
        ///		a type reference for this interface; in the contrary case, returns <b>null</b>.
        /// </summary>
        /// <remarks>This method implements the <see cref="IExplicitInterfaceImplementation" /> interface.</remarks>
        public ITypeReference ExplicitInterface { get{ return this.interfaceType; } }

        public override IBooleanValue IsHiding { get{ return this.hidingAllowed; } }

        [CLSCompliant(false)]
        public ITypeReference Type { get{ return this._type; } }

        IFormalParameterList IHasFormalParameterList.FormalParameters { get { return this.FormalParameters; } }
        public FormalParameterList FormalParameters
        {
            get
            {
                // Double-checked creation: the outer test skips the lock once the list exists, and
                // the inner test under SyncRoot keeps two threads from both building it.
                if (_formalParameters == null)
                    lock (SyncRoot)
                    {
                        if (_formalParameters == null)
                            _formalParameters = new FormalParameterList(this,
                                ((System.Reflection.MethodInfo) attributeProvider).GetParameters());
                    }
                return _formalParameters;
            }
        }

        public IBooleanValue IsExtern { get{ return isExtern; } }

        /// <summary>
        ///		Returns a boolean value indicating if the current entity is an interface implementation.
        /// </summary>
        /// <remarks>This method implements the <see cref="IImplicitInterfaceImplementation" /> interface.</remarks>
        public bool ImplicitImplementingInterface { get{ return _implicitInterface != null && _implicitInterface.IsAssigned; } }

        /// <summary>
        /// Only the wrapper is created here, under a lock on this method; the disassembler runs
        /// later, when ILCode.GetILCode is called.
        /// </summary>
        public ILCode GetILCode()
        {
            lock (this)
            {
                if (ilCode == null)
                    ilCode = new ILCode(this, MethodInfo);
            }
            return ilCode;
        }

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

        public IStringValue Name { get{ return this; } }

        /// <summary>
        /// Null when attributeProvider is not a MethodInfo, because as is used instead of a cast.
        /// </summary>
        public MethodInfo MethodInfo { get{ return attributeProvider as MethodInfo; } }

        string IStringValue.Value
        {
            get{ return this.name; }
            set{ BuildReadOnlyException(); }
        }
        event ChangeEventHandler IGeneralValue.ValueChanged { add{} remove{} }
        object IGeneralValue.UntypedValue
        {
            get{ return this.name; }
            set{ BuildReadOnlyException(); }
        }

        #region Code completion members

        CodeCompletionClassification IHasCodeCompletionClassification.Classification
        {
            get{ return CodeCompletionClassification.Method; }
        }

        string ICodeCompletionObject.Name { get{ return this.name; } }

        ICodeCompletionParameters ICodeCompletionObject.TypeParameters { get{ return this.typeParameters; } }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
        {
            get
            {
                // An unassigned interface reference, or one whose type literal is null, gives no
                // interface name.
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

        ITypeLiteral ICodeCompletionObject.Type { get{ return this._type.Value; } }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters { get{ return this.FormalParameters; } }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals
        {
            get
            {
                return base.CodeCompletionAdditionals;
            }
        }

        /// <summary>
        /// A method offers no using namespaces, aliases, namespaces, types or non-type members;
        /// only its type parameters and variables are listed below.
        /// </summary>
        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result)
        {
        }

        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result)
        {
        }

        /// <summary>
        /// Adds the generic parameters whose name equals nameFilter exactly, or all of them when
        /// nameFilter is null; each element must implement ICodeCompletionObject for the cast to
        /// succeed.
        /// </summary>
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result)
        {
            IGenericTypeParameterCollection col = this.TypeParameters;
            for (int i0 = 0, cnt = col.Count; i0 < cnt; i0++)
            {
                ICodeCompletionObject obj = (ICodeCompletionObject) col[i0];
                if (nameFilter == null || nameFilter == obj.Name)
                    result.Add(obj);
            }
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
            // Parameters are the variables in a method's scope: fixed ones are added first, then
            // the params array parameter if there is one, each matched by exact name or taken
            // without a check when nameFilter is null.
            FormalParameterList fpl = this.FormalParameters;
            foreach (FormalParameter fp in fpl.FixedParameters)
                if (nameFilter == null || nameFilter == fp.Name.Value)
                    result.Add(fp);
            FormalParameter fap = fpl.ArrayParameter;
            if (fap != null)
                if (nameFilter == null || nameFilter == fap.Name.Value)
                    result.Add(fap);
        }

        #endregion
    }
}
