/*
 * Models an event member as a tree of child value objects: a name, a delegate type reference, add
 * and remove accessors, and an explicit-interface reference. Instances come from CreateEvent, from
 * the constructors, from XML loading, or from CreateDeepClone. CreateEvent gives a pattern-derived
 * name, the EventHandler delegate type and empty text bodies. Replacing an accessor unlinks the
 * old child, links the new one, then raises the accessor's own change event followed by the
 * general OnChanged. For code completion the event is an Event-classified entry typed by its
 * delegate type, and its container listings add nothing.
 */
namespace MELMEREN.SourceCode.UserData {
    using System;
    using System.Runtime.CompilerServices;
    using MELMEREN.SourceCode.Languages;
    using MELMEREN.CodeCompletion;


    /// <summary>
    /// The XML attributes map the fields named in their second argument to XML names;
    /// xmlDocumentation is optional, so it may be absent in a loaded document.
    /// </summary>
    [Serializable]
    [XMLAttribute("name", "Name")]
    [XMLElement(11, "xmlDocumentation", "XmlDocumentation", Optional = true)]
    [XMLElement(200, "delegateType", "DelegateType")]
    [XMLElement(300, "addAccessor", "Add")]
    [XMLElement(400, "removeAccessor", "Remove")]
    [XMLElement(600, "interfaceType", "Implements")]
    public class Event : LinkageTypeMember, IEvent, ICodeCompletionObject, ICodeCompletionContainer {
        protected XmlDocumentation xmlDocumentation;
        /// <summary>
        /// Shared reference to System.EventHandler, built once in the static constructor and passed
        /// as the delegate type of every event made by CreateEvent.
        /// </summary>
        private static ITypeReference eventHandler;
        internal StringValue name;
        internal TypeReference delegateType;
        internal Accessor addAccessor;
        internal Accessor removeAccessor;
        internal TypeReference interfaceType;

        public override bool HasXmlDocumentation {
            // Reports whether documentation exists without creating it; the XmlDocumentation
            // getter creates it on first read.
            get {return (! (xmlDocumentation == null));}
        }

        public override XmlDocumentation XmlDocumentation {
            get {
                // Double-checked creation: the second null test inside the lock keeps two racing
                // threads from each building a documentation object.
                if(xmlDocumentation == null) lock(this) {
                    if(xmlDocumentation == null) xmlDocumentation = new XmlDocumentation(this);
                }
                return xmlDocumentation;
            }
        }

        static Event() {
            bool error;
            // Runs once, before Event is first used, so CreateEvent always finds eventHandler set.
            eventHandler = new TypeReference(null, Utility.BuildTypeLiteral(typeof(EventHandler), null, out error));
        }

        public static Event CreateEvent(LanguageEntity parent) {
            string name = NameCreation.NamePatterns.EventPattern;
            // Without a parent the bare event pattern becomes the name; with one, CreateName
            // derives it from the parent and the pattern.
            if(parent != null) name = NameCreation.CreateName(parent, name);
            // Defaults are public, no scope, no linkage, hiding not allowed and null code for both
            // accessors.
            Event eventInstance = new Event(parent, name, eventHandler, MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, null, null);
            // The null accessor bodies from the constructor are then replaced by text code that
            // shares the event's SyncLock.
            eventInstance.AddAccessor.Code.Value = new TextCode(null, eventInstance.SyncLock);
            eventInstance.RemoveAccessor.Code.Value = new TextCode(null, eventInstance.SyncLock);
            return eventInstance;
        }

        /// <summary>
        /// The XML-loading constructor sets none of this class's fields itself.
        /// </summary>
        protected Event(XmlLoaderInfo info) : base(info) {}

        /// <summary>
        /// An ownerless or fresh event gets an empty name, void as its delegate type and null
        /// accessor bodies.
        /// </summary>
        public Event(LanguageEntity owner) : this(owner, string.Empty, LanguageManager.CurrentLanguage.BuiltinTypes.voidT, MemberAccess.Public, MemberScope.None, CodeLinkage.None, false, null, null) {}

        public Event(LanguageEntity owner, string name, ITypeReference delegateType, MemberAccess access,
                     MemberScope scope, CodeLinkage virtuality, bool hidingAllowed, Code addCode,
                     Code removeCode) : base(owner, access, scope, hidingAllowed, virtuality) {
            this.name = new StringValue(this, name);
            this.delegateType = new TypeReference(this, delegateType);
            this.addAccessor = new Accessor(this, addCode);
            this.removeAccessor = new Accessor(this, removeCode);
            // Starts with no interface; ExplicitImplementingInterface reads IsAssigned on this
            // reference.
            interfaceType = new TypeReference(this, (ITypeReference)null, true);
        }

        /// <summary>
        /// Builds an ownerless event through the default constructor, then copies from the source;
        /// a null source throws.
        /// </summary>
        public static Event CreateDeepClone(IEvent eventInstance) {
            if(eventInstance == null) throw new ArgumentNullException("eventInstance");
            Event clone = new Event((LanguageEntity)null);
            clone.OnCreateDeepClone(eventInstance);
            return clone;
        }

        /// <summary>
        /// Copies the interface, name and delegate type; the accessors stay the ones the
        /// constructor built.
        /// </summary>
        protected override void OnCreateDeepClone(ICodeObject codeObject) {
            base.OnCreateDeepClone(codeObject);
            IEvent source = codeObject as IEvent;
            // Also throws when codeObject is not null but is not an IEvent.
            if(source == null) throw new ArgumentNullException("codeObject");
            // The cloned reference becomes the field and is linked as a child of this event.
            LinkChildObject(interfaceType = TypeReference.CreateDeepClone(source.ExplicitInterface));
            // The name is copied as a value into this event's own StringValue.
            this.name.Value = source.Name.Value;
            LinkChildObject(delegateType = TypeReference.CreateDeepClone(source.DelegateType));
        }

        ITypeReference IExplicitInterfaceImplementation.ExplicitInterface {
            get {return this.interfaceType;}
        }

        IStringValue IHasName.Name {
            get {return name;}
        }
        ITypeReference IEvent.DelegateType {
            get {return delegateType;}
        }

        IAccessor IEvent.AddAccessor {
            get {return AddAccessor;}
            // The cast means an IAccessor that is not an Accessor throws InvalidCastException.
            set {AddAccessor = (Accessor)value;}
        }

        IAccessor IEvent.RemoveAccessor {
            get {return RemoveAccessor;}
            set {RemoveAccessor = (Accessor)value;}
        }

        public TypeReference ExplicitInterface {
            get {return interfaceType;}
        }

        public StringValue Name {
            get {return name;}
        }

        public TypeReference DelegateType {
            get {return delegateType;}
        }

        public Accessor AddAccessor {
            get {return addAccessor;}
            // Null throws; assigning the current accessor again does nothing and raises no event.
            // The old child is unlinked before the new one is linked and listeners are told.
            set {
                if(value == null) throw new ArgumentNullException("AddAccessor");
                if(value != addAccessor){
                    UnlinkChildObject(this.addAccessor);
                    this.addAccessor = value;
                    LinkChildObject(this.addAccessor);
                    OnAddAccessorChanged(new ChangeEventArgs(this));
                }
            }
        }

        public Accessor RemoveAccessor {
            get {return removeAccessor;}
            set {
                if(value == null) throw new ArgumentNullException("RemoveAccessor");
                if(value != removeAccessor){
                    UnlinkChildObject(this.removeAccessor);
                    this.removeAccessor = value;
                    LinkChildObject(this.removeAccessor);
                    OnRemoveAccessorChanged(new ChangeEventArgs(this));
                }
            }
        }

        private ChangeEventHandler addAccessorChanged;

        public event ChangeEventHandler AddAccessorChanged {
            // Synchronized locks on this, so subscribing and unsubscribing are serialized with
            // each other and with the lock in the XmlDocumentation getter.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {addAccessorChanged += value;}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {addAccessorChanged -= value;}
        }

        private ChangeEventHandler removeAccessorChanged;

        public event ChangeEventHandler RemoveAccessorChanged {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {removeAccessorChanged += value;}
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {removeAccessorChanged -= value;}
        }

        /// <summary>
        /// Specific listeners run first, then the general change notification.
        /// </summary>
        protected virtual void OnAddAccessorChanged(ChangeEventArgs e) {
            if(addAccessorChanged != null) addAccessorChanged(this, e);
            OnChanged(e);
        }

        protected virtual void OnRemoveAccessorChanged(ChangeEventArgs e) {
            if(removeAccessorChanged != null) removeAccessorChanged(this, e);
            OnChanged(e);
        }


        public bool ExplicitImplementingInterface {
            // True only when the explicit-interface reference has been assigned.
            get {return ExplicitInterface.IsAssigned;}
        }
        CodeCompletionClassification IHasCodeCompletionClassification.Classification {
            get {return CodeCompletionClassification.Event;}
        }

        string ICodeCompletionObject.Name {
            get {return name.Value;}
        }

        GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface {
            get {
                // Returns null when no interface is assigned or the reference resolves to no type;
                // otherwise the type's name.
                if(! interfaceType.IsAssigned) return null;
                ITypeLiteral type = interfaceType.Value;
                if(type == null) return null;
                return type.Name;
            }
        }

        ICodeCompletionContainer ICodeCompletionObject.Container {
            get {return this;}
        }

        ITypeLiteral ICodeCompletionObject.Type {
            // Code completion sees the event's type as its delegate type.
            get {return delegateType.Value;}
        }

        protected override CodeCompletionAdditionals CodeCompletionAdditionals {
            get {
                return base.CodeCompletionAdditionals;
            }
        }

        /// <summary>
        /// None of these listings add results for an event.
        /// </summary>
        void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {}    

        void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {}

        void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {}
        
        void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {}
    }
}
