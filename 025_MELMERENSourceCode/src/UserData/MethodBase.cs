/*
 * Shared base for method-like members: subclasses own the storage behind the abstract properties
 * and setters, and this class builds deep cloning, the explicit interface mappings, XML field
 * delegation and code completion on top of them. Cloning swaps the interface and return type
 * references through the setters and appends cloned type and formal parameters. For completion it
 * lists its type parameters and formal parameters, filtered by exact name when a filter is given;
 * the other listings add nothing.
 */
namespace MELMEREN.SourceCode.UserData {
    using System;
    using MELMEREN.CodeCompletion;

    public abstract class MethodBase : LinkageTypeMember, IMethod, IXmlCustomFieldDelegator, ICodeCompletionObject, ICodeCompletionContainer {
        protected abstract void SetType(TypeReference type);
        protected abstract void SetExplicitInterface(TypeReference type);
        public abstract GenericTypeParameterCollection TypeParameters {get;}
        public abstract TypeReference ExplicitInterface {get;}
        public abstract StringValue Name {get;}
        public abstract TypeReference Type {get;}
        public abstract FormalParameterList FormalParameters {get;}
        public abstract ExternBooleanValue IsExtern {get;}
        public abstract CodeValue Code {get;}

        /// <summary>
        /// The XML loader asks about a field by name; only "code" is forwarded to the Code value,
        /// and any other name, or a refusal by Code, nulls all outputs and returns false.
        /// </summary>
        bool IXmlCustomFieldDelegator.GetCustomFieldInfo(string fieldName, out object obj, out System.Reflection.FieldInfo field, out XMLNameOverrideAttribute[] names) {
            if(fieldName == "code" && Code.GetCustomFieldInfo(out obj, out field, out names)) return(true);
            obj = null;
            field = null;
            names = null;
            return(false);
        }

        protected MethodBase(XmlLoaderInfo info) : base(info) {}

        public MethodBase(LanguageEntity owner, MemberAccess access, MemberScope scope, bool hidingAllowed,
                      CodeLinkage virtuality)
                      : base(owner, access, scope, hidingAllowed, virtuality) {}

        /// <summary>
        /// Copies the source's interface, type, name, extern flag, type parameters and parameters
        /// into this object. The body is not copied here. Parameters are appended, so the target
        /// is expected to start with empty lists, as a fresh clone does.
        /// </summary>
        protected override void OnCreateDeepClone(ICodeObject codeObject) {
            // Throws when the source is null or not an IMethod.
            base.OnCreateDeepClone(codeObject);
            IMethod source = codeObject as IMethod;
            if(source == null) throw new ArgumentNullException("codeObject");
            // The setters let the subclass unlink its old reference and link the clone.
            SetExplicitInterface(TypeReference.CreateDeepClone(source.ExplicitInterface));
            SetType(TypeReference.CreateDeepClone(source.Type));
            // Name and extern flag are copied as values into this method's existing objects.
            Name.Value = source.Name.Value;
            IsExtern.Value = source.IsExtern.Value;
            for(int i = 0; i < source.TypeParameters.Count; i++) {
                TypeParameters.Add(GenericTypeParameter.CreateDeepClone(source.TypeParameters[i]));
            }
            // With a null list nothing is copied; otherwise the array parameter is cloned only if
            // present and fixed parameters are appended in source order.
            if(source.FormalParameters != null) {
                if(source.FormalParameters.ArrayParameter != null) 
                    FormalParameters.ArrayParameter = ArrayFormalParameter.CreateDeepClone(source.FormalParameters.ArrayParameter);
                for(int i = 0; i < source.FormalParameters.FixedParameters.Count; i++)
					FormalParameters.FixedParameters.Add(FixedFormalParameter.CreateDeepClone(source.FormalParameters.FixedParameters[i]));
            }
        }

        public bool ExplicitImplementingInterface {
            get {return ExplicitInterface.IsAssigned;}
        }

        IGenericTypeParameterCollection IMethod.TypeParameters {
            get {return TypeParameters;}
        }

        IBooleanValue IMethod.IsExtern {
            get {return IsExtern;}
        }

        IFormalParameterList IHasFormalParameterList.FormalParameters {
            get {return FormalParameters;}
        }

        ICodeValue IHasCode.Code {
            get {return Code;}
        }

        IStringValue IHasName.Name {
            get {return Name;}
        }

        ITypeReference IHasType.Type {
            get {return Type;}
        }

        ITypeReference IExplicitInterfaceImplementation.ExplicitInterface {
            get {return ExplicitInterface;}
        }

        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get {return CodeCompletionClassification.Method;}
        }

        string ICodeCompletionObject.Name {
            get {return Name.Value;}
        }

        ICodeCompletionParameters ICodeCompletionObject.TypeParameters {
            get {return TypeParameters;}
        }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
            get {
                TypeReference result = ExplicitInterface;
                // Null when no interface is assigned or the reference resolves to no type.
                if(! result.IsAssigned) return null;
                ITypeLiteral type = result.Value;
                if(type == null) return null;
                return type.Name;
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get {return this;}
        }

        ITypeLiteral ICodeCompletionObject.Type {
            get {return Type.Value;}
        }

        ICodeCompletionParameters ICodeCompletionObject.FormalParameters {
            get {return FormalParameters;}
        }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                return base.CodeCompletionAdditionals;
            }
        }

        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {}    

        /// <summary>
        /// A null filter lists every type parameter; otherwise the match is exact and
        /// case-sensitive, so filter "T" over T and U adds only T.
        /// </summary>
        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {
            GenericTypeParameterCollection parameters = TypeParameters;
            for(int i = 0, c = parameters.Count; i < c; ++i) {
                // Relies on each GenericTypeParameter implementing ICodeCompletionObject;
                // otherwise the cast throws.
                ICodeCompletionObject typeParameter = (ICodeCompletionObject)parameters[i];
                if((nameFilter == null) || (nameFilter == typeParameter.Name)) result.Add(typeParameter);
            }
        }

        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {}
        
        /// <summary>
        /// Fixed parameters are added in order, then the array parameter last if there is one, each
        /// passing the same exact-name filter.
        /// </summary>
        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
            FormalParameterList parameters = FormalParameters;
            foreach(FormalParameter parameter in parameters.FixedParameters)
                if((nameFilter == null) || (nameFilter == parameter.Name.Value)) result.Add(parameter);
            FormalParameter arrayParameter = parameters.ArrayParameter;
            if(arrayParameter != null) if((nameFilter == null) || (nameFilter == arrayParameter.Name.Value)) result.Add(arrayParameter); 
        }
}
}
