namespace MELMEREN.SourceCode.UserData {
    using System;
    using System.Reflection;
    using MELMEREN.CodeCompletion;
    using MELMEREN.SourceCode.Languages;

    /// <summary>
    /// Persisted shape of a method. The number in each XMLElement attribute is taken to order the
    /// elements, so "xmlDocumentation" (11) comes first and "code" (1000) last; the name is written
    /// as an attribute, not an element.
    /// </summary>
    [Serializable]
    [XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
    [XMLCollection(180, "typeParameters", "TypeParameter", typeof(GenericTypeParameter))]
    [XMLElement(200, "type", "Type")]
    [XMLAttribute("name", "Name")]
    [XMLElement(300, "formalParameters", "Parameters")]
    [XMLElement(600, "interfaceType", "Implements")]
    [XMLElement(1000, "code", "")]
    public class Method : MethodBase {
        protected XmlDocumentation xmlDocumentation;
        internal GenericTypeParameterCollection typeParameters;
        internal StringValue name;
        internal TypeReference type;
        internal FormalParameterList formalParameters;
        internal TypeReference interfaceType;
        ExternBooleanValue isExtern;
        CodeValue code;
        /// <summary>
        /// Replaces the explicit-interface reference, unlinking the old child before linking the
        /// new one so the previous reference no longer has this method as its parent. Null is
        /// rejected, so an unassigned interface must be a TypeReference whose IsAssigned is false.
        /// </summary>
        protected override void SetExplicitInterface(TypeReference type) {
            if(type == null) throw (new ArgumentNullException("type"));
            if(interfaceType != null) UnlinkChildObject(interfaceType);
            interfaceType = type;
            if(interfaceType != null) LinkChildObject(interfaceType);
        }

        /// <summary>
        /// Same unlink-then-link swap as SetExplicitInterface, applied to the return type.
        /// </summary>
        protected override void SetType(TypeReference type) {
            if(type == null) throw (new ArgumentNullException("type"));
            if(this.type != null) UnlinkChildObject(this.type);
            this.type = type;
            if(this.type != null) LinkChildObject(this.type);
        }

        public override bool HasXmlDocumentation {
            get {return (! (xmlDocumentation == null));}
        }

        public override XmlDocumentation XmlDocumentation {
            get {
                // Double-checked creation under a lock on this instance: two threads reading the
                // property at once still share one XmlDocumentation. HasXmlDocumentation never
                // triggers this creation.
                if(xmlDocumentation == null) lock(this) {
                    if(xmlDocumentation == null) xmlDocumentation = new XmlDocumentation(this);
                }
                return xmlDocumentation;
            }
        }

        /// <summary>
        /// Builds a public, void, non-virtual method named from the method name pattern, made
        /// unique against the parent when one is given. Its body starts as an empty TextCode
        /// sharing the method's SyncLock.
        /// </summary>
        public static IMethod CreateMethod(LanguageEntity parent) {
            string name = NameCreation.NamePatterns.MethodPattern;
            if(parent != null) name = NameCreation.CreateName(parent, name);
            Method method = new Method(parent, name, LanguageManager.CurrentLanguage.BuiltinTypes.voidT, MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, null);
            method.Code.Value = new TextCode(null, method.SyncLock);
            return method;
        }

        /// <summary>
        /// Constructor for the XML loader. Name, type, formal parameters and interface type are
        /// left null here, so they have to be filled in before the instance is used. isExtern is
        /// built over the same CodeValue as the body.
        /// </summary>
        protected Method(XmlLoaderInfo info) : base(info) {
            typeParameters = new GenericTypeParameterCollection(this);
            code = new CodeValue(this, null);
            isExtern = new ExternBooleanValue(this, code);
        }

        /// <summary>
        /// The clone starts with no owner and is filled in from the source. Throws if the source is
        /// null.
        /// </summary>
        public static Method CreateDeepClone(IMethod method) {
            if(method == null) throw (new ArgumentNullException("method"));
            Method clone = new Method(null);
            clone.OnCreateDeepClone(method);
            return clone;
        }

        public Method(LanguageEntity owner) : this(owner, string.Empty, LanguageManager.CurrentLanguage.BuiltinTypes.voidT, MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, null) {}

        /// <summary>
        /// isExtern wraps this.code, so setting IsExtern and setting the body act on the same
        /// CodeValue.
        /// </summary>
        public Method(LanguageEntity owner, string name, ITypeReference type, MemberAccess access, MemberScope scope, CodeLinkage virtuality, bool hidingAllowed, Code code) : base(owner, access, scope, hidingAllowed, virtuality) {
            typeParameters = new GenericTypeParameterCollection(this);
            this.name = new StringValue(this, name);
            this.type = new TypeReference(this, type);
            formalParameters = new FormalParameterList(this);
            // Built with null and the third argument set, which leaves the method not explicitly
            // implementing any interface.
            interfaceType = new TypeReference(this, null, true);
            this.code = new CodeValue(this, code);
            isExtern = new ExternBooleanValue(this, this.code);
        }

        public override GenericTypeParameterCollection TypeParameters {
            get {return typeParameters;}
        }

        public override TypeReference ExplicitInterface {
            get {return interfaceType;}
        }

        public override StringValue Name {
            get {return name;}
        }

        public override TypeReference Type {
            get {return type;}
        }

        public override FormalParameterList FormalParameters {
            get {return formalParameters;}
        }

        public override ExternBooleanValue IsExtern {
            get {return isExtern;}
        }

        public override CodeValue Code {
            get{return code;}
        }
    }
}
