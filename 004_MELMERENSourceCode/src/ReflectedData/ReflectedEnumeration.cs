/*
 * Wraps reflected runtime types as source-model declarations for code completion: enumerations as
 * Enumeration and classes, structures and interfaces as Class. Each wrapper reads a System.Type
 * passed to its constructor and fills most of its data lazily on first access. Member collections
 * are built under the inherited SyncRoot lock and reported through the ICodeCompletionContainer
 * listing methods. For Class, the first read of Members loads every declared member and then links
 * each method, property, indexer or event to the interface it implicitly implements, using the
 * runtime interface map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.ReflectedData {
  #region Interfaces

  /// <summary>
	/// Wraps an enumeration.
	/// </summary>
  public class Enumeration : TypeDeclaration, IEnumeration, ICodeCompletionObject, ICodeCompletionContainer, ITypeLiteral {
    /// <summary>
    /// Reference to the reflected base type. For an enum this is normally System.Enum; the
    /// parameterless overload is used when reflection reports no base type.
    /// </summary>
    private ITypeReference baseType;
    protected internal Enumeration(LanguageEntity parentEntity, Type systemType, string name, bool obfuscated)
      : base(parentEntity, systemType, name, obfuscated) {
      this.baseType = systemType.BaseType != null
        ? TypeReference.FromSystemType(this, systemType.BaseType)
        : TypeReference.FromSystemType(this);
    }

    /// <summary>
    /// Gets the base type of the enumeration.
    /// </summary>
    public ITypeReference BaseType {
      get {
        return this.baseType;
      }
    }

    private EnumerationMemberCollection members;
    private TypeReference type;
    private IBooleanValue isFlags;

    /// <summary>
    /// Computed once from whether FlagsAttribute is declared directly on the enum type (inherit =
    /// false), then cached. The check is not locked, so two threads may both compute it, but they
    /// get the same value.
    /// </summary>
    public IBooleanValue IsFlags {
      get {
        if(this.isFlags == null) {
          this.isFlags = BooleanValue.GetBooleanValue(this.systemType.IsDefined(typeof(FlagsAttribute), false));
        }
        return this.isFlags;
      }
    }

    /// <summary>
    /// Copies only the custom attributes declared on the enum itself; inherited attributes are not
    /// requested.
    /// </summary>
    protected override void DemandAttributes(object attributes) {
      CopyAttributeTo(attributes, AttributeTarget.Default, this.systemType.GetCustomAttributes(false));
    }

    /// <summary>
    /// Builds the member list once, using double-checked locking on SyncRoot. Each name becomes an
    /// EnumerationMember that carries the boxed enum value and a display string produced by the
    /// current language's formatter.
    /// </summary>
    public IEnumerationMemberCollection Members {
      get {
        if(this.members == null) {
          lock(this.SyncRoot) {
            if(this.members == null) {
              this.members = new EnumerationMemberCollection(this);
              try {
                // Enum.GetNames and Enum.GetValues return their items in the same order, sorted by
                // value, so index i pairs each name with its value.
                string[] names = Enum.GetNames(this.systemType);
                // An enumeration nested in a generic type cannot have its values boxed; its fields give the raw constants.
                Array values = this.systemType.ContainsGenericParameters ? null : Enum.GetValues(this.systemType);
                Type underlayingType = Enum.GetUnderlyingType(this.systemType);
                for(int i = 0; i < names.Length; i++) {
                  // Without a values array, each value is read as the field's raw constant. That
                  // constant is already of the underlying type rather than the enum type. Example:
                  // for enum E : byte { X = 3 }, the boxed value is E.X in one path and (byte)3 in
                  // the other.
                  object boxedValue = values != null ? values.GetValue(i) : this.systemType.GetField(names[i]).GetRawConstantValue();
                  // Normalizes both paths to the underlying integral type, so the formatter always
                  // receives a plain number. In the example above, either path yields (byte)3.
                  object underlyingValue = Convert.ChangeType(boxedValue, underlayingType, CultureInfo.InvariantCulture);
                  string name = names[i];
                  // Flags enums and ordinary enums differ only in the boolean passed to
                  // FormatValue, so their values can be shown in different styles.
                  if(this.IsFlags.Value) {
                    this.members.Add(new EnumerationMember(this, name, boxedValue,
                      LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(underlyingValue, true), this.Obfuscated));
                  }
                  else {
                    this.members.Add(new EnumerationMember(this, name, boxedValue,
                      LanguageManager.CurrentLanguage.CreateFormatter().FormatValue(underlyingValue, false), this.Obfuscated));
                  }
                }
              }
              catch(Exception ex) {
                // Any failure while reading names, values or fields is rethrown as
                // InvalidOperationException naming the enum's full type name, with the original
                // error kept as the inner exception.
                throw new InvalidOperationException("Cannot enumerate members in " + this.systemType.FullName, ex);
              }
            }
          }
        }
        return this.members;
      }
    }

    /// <summary>
    /// Lazily resolves the integral type behind the enum, for example int by default or byte for
    /// enum E : byte.
    /// </summary>
    public ITypeReference UnderlyingType {
      get {
        if(this.type == null) {
          this.type = TypeReference.FromSystemType(this, Enum.GetUnderlyingType(this.systemType));
        }
        return this.type;
      }
    }
    #endregion

    #region ICodeCompletionObject, ICodeCompletionContainer, IHasCodeCompletionClassification
    CodeCompletionClassification IHasCodeCompletionClassification.Classification {
      get {
        return CodeCompletionClassification.Enumeration;
      }
    }

    ICodeCompletionContainer ICodeCompletionObject.Container {
      get {
        return this;
      }
    }

    /// <summary>
    /// For completion purposes the enum's type is its underlying integral type, not the enum
    /// itself.
    /// </summary>
    ITypeLiteral ICodeCompletionObject.Type {
      get {
        return this.UnderlyingType.Value;
      }
    }

    void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    /// <summary>
    /// Enum members are the only non-type members listed. A null filter lists all of them;
    /// otherwise only names equal to the filter, compared with ordinal, case-sensitive string
    /// equality, are added.
    /// </summary>
    void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {
      foreach(EnumerationMember expr in this.Members) {
        if(nameFilter == null || nameFilter == expr.Name.Value) {
          result.Add(expr);
        }
      }
    }

    void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    #endregion

    #region ITypeLiteral

    /// <summary>
    /// An enumeration is always a named type literal. Keyword, ArrayDimensions and Type below throw
    /// InvalidOperationException, so only Name and PreresolvedResolution answer for it.
    /// </summary>
    TypeLiteralCategory ITypeLiteral.Category {
      get {
        return TypeLiteralCategory.TypeName;
      }
    }

    string ITypeLiteral.Keyword {
      get {
        throw new InvalidOperationException();
      }
    }

    GeneralName ITypeLiteral.Name {
      get {
        return new GeneralName(new SimpleName(this.Name.Value));
      }
    }

    int ITypeLiteral.ArrayDimensions {
      get {
        throw new InvalidOperationException();
      }
    }

    ITypeLiteral ITypeLiteral.Type {
      get {
        throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Returns a fresh resolution on each call that holds just this enum, with no type
    /// substitutions.
    /// </summary>
    ICodeCompletionObjectResolution ITypeLiteral.PreresolvedResolution {
      get {
        DefaultCodeCompletionObjectResolution result = new DefaultCodeCompletionObjectResolution();
        result.Add(this, TypeSubstitutionMap.EmptyMap);
        return result;
      }
    }
    #endregion
  }

  /// <summary>
  /// Wraps a class, structure or interface.
  /// </summary>
  public class Class : TypeDeclaration, IClass, ICodeCompletionObject, ICodeCompletionContainer, ICodeCompletionBaseTypes {
    /// <summary>
    /// Shared empty modifier array passed to the reflection lookup of the parameterless Finalize
    /// method.
    /// </summary>
    private static readonly ParameterModifier[] EmptyParameterModifiers = new ParameterModifier[0];

    private GenericTypeParameterCollection typeParameters;
    private ClassTypeValue classType;
    private InheritanceModifierValue inheritance;
    private ITypeReference baseType;
    private TypeReferenceCollection implementedInterfaces;
    /// <summary>
    /// Created empty by the constructor and filled on first read of Members. Members read through
    /// this field before that load sees an empty collection.
    /// </summary>
    private TypeMemberCollection members;

    internal TextCoordinates membersCCLocationCoords = TextCoordinates.Zero;
    
    /// <summary>
    /// Set once the one-time member load has started; both checks in Members read it.
    /// </summary>
    internal bool membersCompletelyLoaded = false;

    protected internal Class(LanguageEntity parentEntity, Type systemType, string name, bool obfuscated)
      : base(parentEntity, systemType, name, obfuscated) {
      this.typeParameters = new GenericTypeParameterCollection(this, systemType);
      // Reflection marks classes and delegates as IsClass. Every other type is treated as an
      // interface if IsInterface is set, and as a structure otherwise.
      this.classType = ClassTypeValue.GetClassTypeValue(systemType.IsClass
        ? ClassStereotype.Class : systemType.IsInterface ? ClassStereotype.Interface : ClassStereotype.Structure);
      // IL marks a C# static class as both abstract and sealed, so that combination maps to
      // Static. Abstract alone maps to Abstract, sealed alone to Sealed, and neither to Normal.
      if(this.IsClass) {
        // The values must be mapped this way between reflection and source code wrapper
        this.inheritance = InheritanceModifierValue.GetInheritanceModifierValue(systemType.IsAbstract
          ? (systemType.IsSealed ? ClassInheritance.Static : ClassInheritance.Abstract) : (systemType.IsSealed ? ClassInheritance.Sealed : ClassInheritance.Normal));
      }
      else {
        // Structures are always sealed and interfaces always abstract in reflection, so mapping
        // their flags would mislabel them. They are fixed to Normal instead.
        this.inheritance = InheritanceModifierValue.GetInheritanceModifierValue(ClassInheritance.Normal);
      }
      // Interfaces and System.Object have no reflected base type and get the parameterless
      // reference. ICodeCompletionBaseTypes.BaseType then reports no base type for them.
      this.baseType = systemType.BaseType != null
        ? TypeReference.FromSystemType(this, systemType.BaseType)
        : TypeReference.FromSystemType(this);
      this.members = new TypeMemberCollection(this);
    }

    public IGenericTypeParameterCollection TypeParameters {
      get {
        return this.typeParameters;
      }
    }

    /// <summary>
    /// Gets the class category (class, interface or structure).
    /// </summary>
    public IClassTypeValue ClassType {
      get {
        return this.classType;
      }
    }

    /// <summary>
    /// Gets the <see cref="ClassInheritance">inheritance</see> modifier of the class.
    /// </summary>
    public IClassInheritanceValue Inheritance {
      get {
        return this.inheritance;
      }
    }

    /// <summary>
    /// Gets whether the represented type is an interface.
    /// </summary>
    public bool IsInterface {
      get {
        return this.classType.Value == ClassStereotype.Interface;
      }
    }

    /// <summary>
    /// Gets whether the represented type is a structure.
    /// </summary>
    public bool IsStructure {
      get {
        return this.classType.Value == ClassStereotype.Structure;
      }
    }

    /// <summary>
    /// Gets whether the represented type is a class.
    /// </summary>
    public bool IsClass {
      get {
        return this.classType.Value == ClassStereotype.Class;
      }
    }

    /// <summary>
    /// Gets the base type of the class. The default value is <see cref="System.Object"/>.
    /// </summary>
    public ITypeReference BaseType {
      get {
        return this.baseType;
      }
    }

    ITypeReferenceCollection IClass.ImplementedInterfaces {
      get {
        return this.ImplementedInterfaces;
      }
    }

    /// <summary>
    /// Lists only the interfaces this type adds directly. It first drops interfaces that the base
    /// type already implements, then drops any interface inherited by another interface left in the
    /// list. The result is cached on first access.
    /// </summary>
    public TypeReferenceCollection ImplementedInterfaces {
      get {
        if(this.implementedInterfaces == null) {
          this.implementedInterfaces = new TypeReferenceCollection(this);
          // baseType.interfaces should not be present in the ImplementedInterfaces
          Type baseType = this.systemType.BaseType;
          Type[] baseInterfaces = null;
          // Without a base type (interfaces, System.Object) nothing is filtered in the first pass.
          if(baseType != null) {
            baseInterfaces = baseType.GetInterfaces();
          }
          Type[] allInterfaces = this.systemType.GetInterfaces();
          List<Type> implementedInterfaces = new List<Type>(4);
          for(int i = 0, interfacesCount = allInterfaces.Length; i < interfacesCount; i++) {
            Type iValue = allInterfaces[i];
            bool found = false;
            if(baseInterfaces != null) {
              for(int j = 0, baseInterfacesCount = baseInterfaces.Length; j < baseInterfacesCount; j++) {
                if(baseInterfaces[j].Equals(iValue)) {
                  found = true;
                  break;
                }
              }
            }
            if(found == false) {
              implementedInterfaces.Add(iValue);
            }
          }
          // Example: for class C : IList<int>, GetInterfaces returns IList<int>, ICollection<int>,
          // IEnumerable<int> and IEnumerable. Only IList<int> survives, because the other three
          // appear in IList<int>.GetInterfaces().
          for(int i = 0; i < implementedInterfaces.Count; i++) {
            bool excluded = false;
            for(int j = 0; j < implementedInterfaces.Count; j++) {
              // An interface is never compared against itself, so it cannot exclude itself.
              if(implementedInterfaces[j] != implementedInterfaces[i]) {
                Type[] inheritedInterfaces = implementedInterfaces[j].GetInterfaces();
                for(int x = 0; x < inheritedInterfaces.Length; x++) {
                  if(implementedInterfaces[i] == inheritedInterfaces[x]) {
                    excluded = true;
                    break;
                  }
                }
              }
            }
            if(!excluded) {
              this.implementedInterfaces.Add(TypeReference.FromSystemType(this, implementedInterfaces[i]));
            }
          }
        }
        return this.implementedInterfaces;
      }
    }

    /// <summary>
    /// Reads Members, which triggers the full load if needed, and keeps the members that are
    /// fields, in collection order. The result is an empty array when none match. GetProperties,
    /// GetEvents, GetIndexers and GetConstructors below follow the same pattern for their kinds.
    /// </summary>
    public IField[] GetFields() {
      List<IField> list = new List<IField>(4);
      TypeMemberCollection typeMembers = this.Members;
      for(int i = 0, count = typeMembers.Count; i < count; i++) {
        IField field = typeMembers[i] as IField;
        if(field != null) {
          list.Add(field);
        }
      }
      return list.ToArray();
    }

    public IProperty[] GetProperties() {
      List<IProperty> list = new List<IProperty>(4);
      TypeMemberCollection typeMembers = this.Members;
      for(int i = 0, count = typeMembers.Count; i < count; i++) {
        IProperty prop = typeMembers[i] as IProperty;
        if(prop != null) {
          list.Add(prop);
        }
      }
      return list.ToArray();
    }

    [CLSCompliant(false)]
    public IEvent[] GetEvents() {
      List<IEvent> list = new List<IEvent>(4);
      TypeMemberCollection typeMembers = this.Members;
      for(int i = 0, count = typeMembers.Count; i < count; i++) {
        IEvent evnt = typeMembers[i] as IEvent;
        if(evnt != null) {
          list.Add(evnt);
        }
      }
      return list.ToArray();
    }

    public IIndexer[] GetIndexers() {
      List<IIndexer> list = new List<IIndexer>(4);
      TypeMemberCollection typeMembers = this.Members;
      for(int i = 0, count = typeMembers.Count; i < count; i++) {
        IIndexer indexer = typeMembers[i] as IIndexer;
        if(indexer != null) {
          list.Add(indexer);
        }
      }
      return list.ToArray();
    }

    public IConstructor[] GetConstructors() {
      List<IConstructor> list = new List<IConstructor>(4);
      TypeMemberCollection typeMembers = this.Members;
      for(int i = 0, count = typeMembers.Count; i < count; i++) {
        IConstructor constructor = typeMembers[i] as IConstructor;
        if(constructor != null) {
          list.Add(constructor);
        }
      }
      return list.ToArray();
    }

    ITypeMemberCollection IClass.Members {
      get {
        return this.Members;
      }
    }

    /// <summary>
    /// On first read, loads every member declared on this type in a fixed order: static
    /// constructor, finalizer, nested types, instance constructors, fields, properties and
    /// indexers, methods, then events. It then maps interface implementations. A SecurityException
    /// on any single member is logged and that member is skipped.
    /// </summary>
    public TypeMemberCollection Members {
      get {
        if(!this.membersCompletelyLoaded) {
          lock(this.SyncRoot) {
            if(!this.membersCompletelyLoaded) {
              try {
                // The flag is set before loading. Because the lock is re-entrant, a call to
                // Members on the same thread during the load returns the collection as filled so
                // far instead of starting a second load.
                membersCompletelyLoaded = true;
                // The static constructor is added here as a TypeConstructor. This is why the
                // constructor query further down asks only for instance constructors.
                System.Reflection.ConstructorInfo constr = this.systemType.TypeInitializer;
                if(constr != null) {
                  try {
                    this.members.Add(new TypeConstructor(this, this.systemType.TypeInitializer, this.Obfuscated));
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // The finalizer is looked up as a declared, non-public, parameterless instance
                // method named Finalize and added as a Destructor. The method loop below skips the
                // same method so it is not listed twice.
                try {
                  // Destructors
                  System.Reflection.MethodInfo methodInfo =
                    this.systemType.GetMethod("Finalize", System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance,
                    null, System.Type.EmptyTypes, EmptyParameterModifiers);
                  if(methodInfo != null) {
                    this.members.Add(new Destructor(this, this.Obfuscated, methodInfo));
                  }
                }
                catch(System.Security.SecurityException ex) {
                  XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                }
                // Nested types
                foreach(Type type in this.systemType.GetNestedTypes(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)) {
                  // Each nested type, public or not, becomes its own declaration through
                  // AddNestedTypeDeclaration and is added to this type's members.
                  try {
                    this.AddNestedTypeDeclaration(type);
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                //
                // Constructors
                //
                System.Reflection.ConstructorInfo[] constructors = this.systemType.GetConstructors(
                  System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                  | System.Reflection.BindingFlags.Instance);
                // Only instance constructors declared on this type are added; the static one was
                // handled above.
                foreach(System.Reflection.ConstructorInfo ci in constructors) {
                  try {
                    this.members.Add(new Constructor(this, ci, this.Obfuscated));
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // Fields
                System.Reflection.FieldInfo[] fields = this.systemType.GetFields(System.Reflection.BindingFlags.DeclaredOnly |
                  System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                foreach(System.Reflection.FieldInfo field in fields) {
                  try {
                    // A private field whose name matches an event of the same static or instance
                    // kind is treated as that event's backing delegate. It is skipped so that only
                    // the event appears.
                    if(field.IsPrivate && this.systemType.GetEvent(field.Name,
                      System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | (field.IsStatic ? System.Reflection.BindingFlags.Static : System.Reflection.BindingFlags.Instance)) != null
                      ) {
                      continue;// Ignore fields used as event delegates
                    }
                    this.members.Add(new Field(this, field, Obfuscated || ObfuscationDetector.Detect(field.Name)));
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // Properties and indexers
                System.Reflection.PropertyInfo[] properties = this.systemType.GetProperties(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                foreach(System.Reflection.PropertyInfo pi in properties) {
                  try {
                    // A property with at least one index parameter becomes an Indexer; one with
                    // none becomes a Property.
                    this.members.Add(pi.GetIndexParameters().Length <= 0
                      ? new Property(this, pi, Obfuscated || ObfuscationDetector.Detect(pi.Name))
                      : new Indexer(this, pi, this.Obfuscated || ObfuscationDetector.Detect(pi.Name)));
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // Methods
                System.Reflection.MethodInfo[] methods = this.systemType.GetMethods(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                foreach(System.Reflection.MethodInfo mi in methods) {
                  try {
                    // Ordinary methods become Method members. Special-name methods, such as
                    // accessors and operator methods, go to Operator.CreateOperator instead.
                    if(mi.IsSpecialName == false) {
                      // Skips protected void Finalize(), which was already added as a Destructor.
                      if(mi.ReturnType == typeof(void) && mi.IsFamily && mi.Name == "Finalize" && mi.GetParameters().Length == 0) {
                        continue;
                      }
                      this.members.Add(new Method(this, mi, this.Obfuscated || ObfuscationDetector.Detect(mi.Name)));
                    }
                    else {
                      if(mi.IsSpecialName) {
                        // CreateOperator returns null for special-name methods it does not turn
                        // into an operator, such as property accessors, and only non-null results
                        // are added.
                        Operator op = Operator.CreateOperator(this, mi, Obfuscated || ObfuscationDetector.Detect(mi.Name));
                        if(op != null) {
                          this.members.Add(op);
                        }
                      }
                    }
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // Events
                System.Reflection.EventInfo[] events = this.systemType.GetEvents(System.Reflection.BindingFlags.DeclaredOnly | System.Reflection.BindingFlags.Public |
                  System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static);
                foreach(System.Reflection.EventInfo ei in events) {
                  try {
                    this.members.Add(new Event(this, ei, Obfuscated || ObfuscationDetector.Detect(ei.Name)));
                  }
                  catch(System.Security.SecurityException ex) {
                    XUtility.ErrorReportingLogger.ReportNonfatalException(ex);
                  }
                }
                // Runs last because it walks the members collected above to attach their implicit
                // interfaces.
                this.__UpdateInterfacesMap();
              }
              catch(System.Threading.ThreadAbortException) {
              }
              catch(System.Threading.ThreadStateException) {
              }
              catch(Exception ex) {
                // Any other failure during the load is rethrown as InvalidOperationException
                // naming the type.
                throw new InvalidOperationException("Cannot get members in " + this.systemType.FullName, ex);
              }
            }
          }
        }
        return this.members;
      }
    }

    /// <summary>
    /// Internal method for adding nested type declarations (i.e. when returning the members the first time)
    /// </summary>
    internal TypeDeclaration AddNestedTypeDeclaration(Type type) {
      // Uses the reflected short name. For a generic nested type this includes the arity suffix,
      // for example Inner`1.
      string name = type.Name;
      TypeDeclaration decl = CreateTypeDeclaration(this, type, name, ObfuscationDetector.Detect(name));
      this.members.Add(decl);
      return decl;
    }

    /// <summary>
    /// True when the abstract type leaves a method of the interface to an abstract method of a
    /// base class that does not implement the interface (Type for _Type, MethodInfo for
    /// _MethodInfo, DataServiceQuery for IQueryable): Mono's GetInterfaceMap crashes the process
    /// on such a pair.
    /// </summary>
    private static bool LeavesToInheritedAbstract(Type type, Type interfaceType) {
      // Only abstract types can leave an interface method to an inherited abstract method, so any
      // other type returns false at once.
      if(!type.IsAbstract) {
        return false;
      }
      // For each interface method, looks up a method on the type with the same name and parameter
      // types, including non-public and inherited ones.
      foreach(MethodInfo interfaceMethod in interfaceType.GetMethods()) {
        ParameterInfo[] parameters = interfaceMethod.GetParameters();
        Type[] parameterTypes = new Type[parameters.Length];
        for(int i = 0; i < parameters.Length; i++) {
          parameterTypes[i] = parameters[i].ParameterType;
        }
        MethodInfo method;
        try {
          method = type.GetMethod(interfaceMethod.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
        }
        catch(AmbiguousMatchException) {
          // When several overloads match, the lookup cannot decide, and that interface method is
          // skipped rather than failing the check.
          continue;
        }
        // True only when the match is abstract, is declared on a base class rather than on this
        // type, and that base class does not itself implement the interface.
        if(method != null && method.IsAbstract && method.DeclaringType != type && !interfaceType.IsAssignableFrom(method.DeclaringType)) {
          return true;
        }
      }
      return false;
    }

    private void __UpdateInterfacesMap() {
      // Interfaces implement nothing, so they have no map to read.
      if(this.IsInterface) {
        return;
      }
      if(this.systemType.GetInterfaces().Length > 0) {
        // Maps each implementing method of this type to the interface method it implements,
        // gathered across all of the type's interfaces. A later interface overwrites an earlier
        // entry for the same implementing method.
        Hashtable hashInterfaces = new Hashtable();
        Type[] interfaces = this.systemType.GetInterfaces();
        for(int i = 0, count = interfaces.Length; i < count; i++) {
          Type aInterface = interfaces[i];
          // Guards GetInterfaceMap against being asked for the type itself, and for the pairs
          // whose map crashes Mono.
          if(this.systemType != aInterface && !LeavesToInheritedAbstract(this.systemType, aInterface)) {
            InterfaceMapping map = this.systemType.GetInterfaceMap(aInterface);
            // Entries with a null target or a null interface method are skipped, so every stored
            // key and value is non-null.
            if(map.TargetMethods != null && map.InterfaceMethods != null) {
              for(int j = 0, subCount = map.TargetMethods.Length; j < subCount; j++) {
                MethodInfo key = map.TargetMethods[j];
                if(key != null && map.InterfaceMethods[j] != null) {
                  hashInterfaces[key] = map.InterfaceMethods[j];
                }
              }
            }
          }
        }
        // Looks up each property, method, indexer and event member in the map. A Hashtable returns
        // null for a missing key, so unmapped members are left unchanged.
        for(int i = 0, count = this.members.Count; i < count; i++) {
          TypeMember member = this.members[i];
          if(member is Property || member is Method || member is Indexer || member is Event) {
            MethodInfo interfaceMethodInfo = null;
            if(member is Property || member is Indexer) {
              System.Reflection.PropertyInfo propertyInfo = member is Property ? ((Property)member).PropertyInfo : ((Indexer)member).PropertyInfo;
              // GetGetMethod and GetSetMethod without arguments return only public accessors, so
              // properties and indexers are matched through public accessors alone. The getter is
              // tried first, then the setter.
              System.Reflection.MethodInfo methodInfo = propertyInfo.GetGetMethod();
              if(methodInfo != null) {
                interfaceMethodInfo = (MethodInfo)(hashInterfaces[methodInfo]);
              }
              if(interfaceMethodInfo == null) {
                methodInfo = propertyInfo.GetSetMethod();
                if(methodInfo != null) {
                  interfaceMethodInfo = (MethodInfo)(hashInterfaces[methodInfo]);
                }
              }
            }
            // A method is looked up by its own MethodInfo. Example: for class C : IDisposable with
            // public void Dispose(), the map holds C.Dispose to IDisposable.Dispose, so that
            // member gets IDisposable.
            if(member is Method) {
              interfaceMethodInfo = ((Method)member).MethodInfo;
              interfaceMethodInfo = (MethodInfo)hashInterfaces[interfaceMethodInfo];
            }
            if(member is Event) {
              System.Reflection.EventInfo eventInfo = ((Event)member).EventInfo;
              // Events try their public add accessor, then remove, then raise, and stop at the
              // first accessor found in the map.
              System.Reflection.MethodInfo methodInfo = eventInfo.GetAddMethod();
              if(methodInfo != null) {
                interfaceMethodInfo = (MethodInfo)hashInterfaces[methodInfo];
              }
              if(interfaceMethodInfo == null) {
                methodInfo = eventInfo.GetRemoveMethod();
                if(methodInfo != null) {
                  interfaceMethodInfo = (MethodInfo)hashInterfaces[methodInfo];
                }
              }
              if(interfaceMethodInfo == null) {
                methodInfo = eventInfo.GetRaiseMethod();
                if(methodInfo != null) {
                  interfaceMethodInfo = (MethodInfo)hashInterfaces[methodInfo];
                }
              }
            }
            // The member records a reference to the interface that declares the matched interface
            // method.
            if(interfaceMethodInfo != null) {
              if(member is Method) {
                ((Method)member)._implicitInterface = TypeReference.FromSystemType(member, interfaceMethodInfo.DeclaringType);
              }
              else if(member is Property) {
                ((Property)member)._implicitInterface = TypeReference.FromSystemType(member, interfaceMethodInfo.DeclaringType);
              }
              else if(member is Indexer) {
                ((Indexer)member)._implicitInterface = TypeReference.FromSystemType(member, interfaceMethodInfo.DeclaringType);
              }
              else if(member is Event) {
                ((Event)member)._implicitInterface = TypeReference.FromSystemType(member, interfaceMethodInfo.DeclaringType);
              }
            }
          }
        }
      }
    }

    protected override void DemandAttributes(object attributes) {
      System.Reflection.TypeAttributes typeAttributes = this.systemType.Attributes;
      // Any layout bits other than auto cause a StructLayoutAttribute to be added before the
      // type's own custom attributes. For example, a C# struct is sequential by default and gets
      // LayoutKind.Sequential, while a default class gets nothing.
      bool makeLayoutAttribute = (typeAttributes & System.Reflection.TypeAttributes.LayoutMask) != System.Reflection.TypeAttributes.AutoLayout;
      if(makeLayoutAttribute) {
        System.Runtime.InteropServices.LayoutKind layoutKind = System.Runtime.InteropServices.LayoutKind.Auto;
        // Each test masks the layout field down to the bits of one layout kind. If neither test
        // matches, the kind stays Auto.
        if((typeAttributes & System.Reflection.TypeAttributes.SequentialLayout & System.Reflection.TypeAttributes.LayoutMask) != 0) {
          layoutKind = System.Runtime.InteropServices.LayoutKind.Sequential;
        }
        else if((typeAttributes & System.Reflection.TypeAttributes.ExplicitLayout & System.Reflection.TypeAttributes.LayoutMask) != 0) {
          layoutKind = System.Runtime.InteropServices.LayoutKind.Explicit;
        }
        CopyAttributeTo(attributes, AttributeTarget.Default, new object[] { new System.Runtime.InteropServices.StructLayoutAttribute(layoutKind) });
      }
      // Then copies the custom attributes declared on the type itself, without inherited ones.
      CopyAttributeTo(attributes, AttributeTarget.Default, this.systemType.GetCustomAttributes(false /* not interesting */));
    }

    #region ICodeCompletionObject, ICodeCompletionContainer, ICodeCompletionBaseTypes

    CodeCompletionClassification IHasCodeCompletionClassification.Classification {
      get {
        // Maps the stereotype fixed in the constructor. The default branch throws for any
        // stereotype outside the three set there.
        switch(this.classType.Value) {
          case ClassStereotype.Class: return CodeCompletionClassification.Class;
          case ClassStereotype.Structure: return CodeCompletionClassification.Structure;
          case ClassStereotype.Interface: return CodeCompletionClassification.Interface;
          default: throw new InvalidOperationException();
        }
      }
    }

    ICodeCompletionParameters ICodeCompletionObject.TypeParameters {
      get {
        return this.typeParameters;
      }
    }

    ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes {
      get {
        return this;
      }
    }

    ICodeCompletionContainer ICodeCompletionObject.Container {
      get {
        return this;
      }
    }

    protected override CodeCompletionAdditionals CodeCompletionAdditionals {
      get {
        CodeCompletionAdditionals result = base.CodeCompletionAdditionals;
        // Adds the flag matching the inheritance modifier to the base additionals. Normal adds
        // nothing, and any other value throws.
        switch(this.inheritance.Value) {
          case ClassInheritance.Abstract: result |= CodeCompletionAdditionals.Abstract; return result;
          case ClassInheritance.Sealed: result |= CodeCompletionAdditionals.Sealed; return result;
          case ClassInheritance.Static: result |= CodeCompletionAdditionals.Static; return result;
          case ClassInheritance.Normal: return result;
          default: throw new InvalidOperationException();
        }
      }
    }

    void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListAliases(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    /// <summary>
    /// Lists the type's generic parameters. A null filter lists all of them; otherwise only exact
    /// name matches are added.
    /// </summary>
    void ICodeCompletionContainer.ListTypeParameters(string nameFilter, ICodeCompletionResult result) {
      IGenericTypeParameterCollection tpars = this.TypeParameters;
      for(int i = 0, count = tpars.Count; i < count; i++) {
        ICodeCompletionObject cco = (ICodeCompletionObject)tpars[i];
        if((nameFilter == null) || (nameFilter == cco.Name)) {
          result.Add(cco);
        }
      }
    }

    void ICodeCompletionContainer.ListNamespaces(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    void ICodeCompletionContainer.ListTypes(string nameFilter, ICodeCompletionResult result) {
      // With a filter, only members with that name are fetched, and only those classified as type
      // declarations are added.
      if(nameFilter != null) {
        List<TypeMember> members = this.Members.GetMembersByName(nameFilter);
        // GetMembersByName can return null when nothing has that name, which ends the listing with
        // no results.
        if(members == null) {
          return;
        }
        for(int i = 0, count = members.Count; i < count; i++) {
          ICodeCompletionObject member = members[i];
          if(Utility.IsTypeDeclaration(member.Classification)) {
            result.Add(member);
          }
        }
      }
      else {
        // Without a filter, every member is scanned and nested type declarations are added.
        TypeMemberCollection members = this.Members;
        for(int i = 0, count = members.Count; i < count; i++) {
          ICodeCompletionObject member = members[i];
          if(Utility.IsTypeDeclaration(member.Classification)) {
            if((nameFilter == null) || (nameFilter == member.Name)) {
              result.Add(member);
            }
          }
        }
      }
    }

    void ICodeCompletionContainer.ListNontypeMembers(string nameFilter, ICodeCompletionResult result) {
      if(nameFilter != null) {
        // Mirrors ListTypes, but keeps members classified as non-type members, such as fields,
        // methods and properties.
        List<TypeMember> members = this.Members.GetMembersByName(nameFilter);
        if(members == null) {
          return;
        }
        for(int i = 0, count = members.Count; i < count; i++) {
          ICodeCompletionObject member = members[i];
          if(Utility.IsNontypeMember(member.Classification)) {
            result.Add(member);
          }
        }
      }
      else {
        TypeMemberCollection members = this.Members;
        for(int i = 0, count = members.Count; i < count; i++) {
          ICodeCompletionObject member = members[i];
          if(Utility.IsNontypeMember(member.Classification)) {
            if((nameFilter == null) || (nameFilter == member.Name)) {
              result.Add(member);
            }
          }
        }
      }
    }

    void ICodeCompletionContainer.ListVariables(string nameFilter, ICodeCompletionResult result) {
      // Nothing to do
    }

    ITypeLiteral ICodeCompletionBaseTypes.BaseType {
      get {
        // Returns null when the base type reference has no text, as it does for interfaces and
        // System.Object, so no base type is offered.
        return this.baseType.StringValue.Value.Length > 0 ? this.baseType.Value : null;
      }
    }

    ICountedEnumerable<ITypeLiteral> ICodeCompletionBaseTypes.Interfaces {
      get {
        // A new wrapper is returned on each call. It reads the cached ImplementedInterfaces
        // collection directly rather than copying it.
        return new PrivateCCInterfaceCollection(this.ImplementedInterfaces);
      }
    }

    /// <summary>
    /// Adapts the TypeReferenceCollection to the ICountedEnumerable of type literals that code
    /// completion expects. Count passes straight through and items are converted as they are
    /// enumerated.
    /// </summary>
    private class PrivateCCInterfaceCollection : ICountedEnumerable<ITypeLiteral> {
      private readonly TypeReferenceCollection underlyingCollection;

      public PrivateCCInterfaceCollection(TypeReferenceCollection underlyingCollection) {
        this.underlyingCollection = underlyingCollection;
      }

      public int Count {
        get {
          return this.underlyingCollection.Count;
        }
      }

      public IEnumerator<ITypeLiteral> GetEnumerator() {
        // Each reference is resolved to its type literal only when the enumerator reaches it.
        foreach(TypeReference typeRef in this.underlyingCollection) {
          yield return typeRef.Value;
        }
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
      }
    }
  #endregion
  }
}
