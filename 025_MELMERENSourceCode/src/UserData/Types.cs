/*
 * Models class, structure and interface declarations, and the parameter lists of methods, indexers
 * and delegates, as editable objects that carry XML mapping attributes and that code completion
 * can query. A Class keeps its kind, inheritance modifier, base type, implemented interfaces, type
 * parameters and members in owned child values and collections. It answers completion queries by
 * filtering its members by classification and by handing the query to the parsed node of any raw
 * code block among them. FormalParameterList joins its fixed parameters and an optional array
 * parameter into one indexed sequence with the array parameter last. Deep clones are built by
 * creating an ownerless instance and then copying values and cloned children into it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;

namespace MELMEREN.SourceCode.UserData
{
  #region Class

  [Serializable]
  [XMLCollection(400, "implementedInterfaces", "Implements", typeof(TypeReference))]
  [XMLCollection(500, "members", ExtensionIdentifier="ClassMembers")]
  [XMLCollection(340, "typeParameters", "TypeParameter", typeof(GenericTypeParameter))]

  [XMLAttribute("classType", "ClassType")]
  [XMLElement(360, "baseType", "BaseType")]
  [XMLAttribute("inheritance", "Inheritance")]
  public class Class : TypeDeclaration, IClass, ICodeCompletionObject, IHasCodeCompletionClassification,
    ICodeCompletionContainer, ICodeCompletionBaseTypes
  {
    internal GenericTypeParameterCollection typeParameters;
    internal ClassTypeValue classType;
    internal TypeReference baseType;
    internal InheritanceModifierValue inheritance;
    internal TypeReferenceCollection implementedInterfaces;
    /// <summary>
    /// Each attribute gives the XML element name used for one concrete member type stored in the
    /// members collection; for example a DirectClassContent member is written under the name
    /// DirectCode.
    /// </summary>
    [XMLNameOverride(typeof(Property), "Property")]
    [XMLNameOverride(typeof(Delegate), "Delegate")]
    [XMLNameOverride(typeof(Enumeration), "Enumeration")]
    [XMLNameOverride(typeof(TypeConstructor), "TypeConstructor")]
    [XMLNameOverride(typeof(Constructor), "Constructor")]
    [XMLNameOverride(typeof(Destructor), "Destructor")]
    [XMLNameOverride(typeof(Field), "Field")]
    [XMLNameOverride(typeof(Class), "Class")]
    [XMLNameOverride(typeof(CastOperator), "CastOperator")]
    [XMLNameOverride(typeof(DirectClassContent), "DirectCode")]
    [XMLNameOverride(typeof(Event), "Event")]
    [XMLNameOverride(typeof(Method), "Method")]
    [XMLNameOverride(typeof(Indexer), "Indexer")]
    [XMLNameOverride(typeof(SymbolOperator), "Operator")]
    internal TypeMemberCollection members;

    /// <summary>
    /// Creates a new public class with a name that is unique within the parent.
    /// </summary>
    public static Class CreateClass(LanguageEntity parent)
    {
      // With a null parent the default name is used as is, with no uniqueness check; with a
      // parent, NameCreation derives the name from it.
      string name = "NewClass";
      if (parent != null) name = NameCreation.CreateName(parent, name);

      // The new class has no base type, is neither abstract nor sealed, and has hiding turned off;
      // the factories differ only in name and stereotype.
      return new Class(parent, name, ClassStereotype.Class, MemberAccess.Public,
        false, null, ClassInheritance.None);
    }
    /// <summary>
    /// Creates a new public structure with a name that is unique within the parent.
    /// </summary>
    public static Class CreateStructure(LanguageEntity parent)
    {
      string name = "NewStructure";
      if (parent != null) name = NameCreation.CreateName(parent, name);

      return new Class(parent, name, ClassStereotype.Structure, MemberAccess.Public,
        false, null, ClassInheritance.None);
    }
    /// <summary>
    /// Creates a new public interface with a name that is unique within the parent.
    /// </summary>
    public static Class CreateInterface(LanguageEntity parent)
    {
      string name = "NewInterface";
      if (parent != null) name = NameCreation.CreateName(parent, name);

      return new Class(parent, name, ClassStereotype.Interface,
        MemberAccess.Public, false, null, ClassInheritance.None);
    }

    /// <summary>
    /// This constructor creates only the three collections, and leaves classType, inheritance and
    /// baseType unassigned.
    /// </summary>
    protected Class(XmlLoaderInfo info) : base(info) 
    {
      this.InitCollections();
    }
    /// <summary>
    /// Copies the kind and inheritance values, then appends deep clones of the type parameters,
    /// base type, interfaces and members. It appends rather than replaces, so it expects freshly
    /// created, empty collections such as those made by CreateDeepClone. It throws when codeObject
    /// is null or is not an IClass.
    /// </summary>
    protected override void OnCreateDeepClone(ICodeObject codeObject)
    {
      base.OnCreateDeepClone(codeObject);

      IClass cls = codeObject as IClass;
      if (cls == null) throw new ArgumentNullException("codeObject");
      this.classType.Value = cls.ClassType.Value;
      this.inheritance.Value = cls.Inheritance.Value;
      for (int i = 0; i < cls.TypeParameters.Count; i++)
      {
        this.typeParameters.Add(GenericTypeParameter.CreateDeepClone(cls.TypeParameters[i]));
      }
      // The constructor already created a base type reference, so the clone replaces it and links
      // the copy as a child of this class.
      this.LinkChildObject(this.baseType = TypeReference.CreateDeepClone(cls.BaseType));
      for (int i = 0; i < cls.ImplementedInterfaces.Count; i++)
        this.implementedInterfaces.Add(TypeReference.CreateDeepClone(cls.ImplementedInterfaces[i]));
      for (int i = 0; i < cls.Members.Count; i++)
        this.Members.Add(TypeMember.CreateDeepClone(cls.Members[i]));
    }
    public static Class CreateDeepClone(IClass cls)
    {
      if (cls == null) throw new ArgumentNullException("cls");
      // The clone starts ownerless, with an empty name and default kind and inheritance, and
      // OnCreateDeepClone overwrites these values.
      Class clone = new Class((LanguageEntity)null);
      clone.OnCreateDeepClone(cls);
      return clone;
    }

    /// <summary>
    /// Creates a new <see cref="Class"/> instance.
    /// </summary>
    public Class(LanguageEntity owner) :
      this(owner, System.String.Empty, ClassStereotype.Class, MemberAccess.Public,
      false, null, ClassInheritance.None)
    {
    }
    /// <summary>
    /// Creates a new <see cref="Class"/> instance.
    /// </summary>
    public Class(LanguageEntity owner,string name, ClassStereotype clsType,
      MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance) : 
      base(owner, name, access, hidingAllowed)
    {
      // The collections are created before the single values, so none of the fields stays null
      // after construction; a null baseType argument still yields a non-null TypeReference owned
      // by this class.
      this.InitCollections();
      this.classType = new ClassTypeValue(this,clsType);
      this.inheritance = new InheritanceModifierValue(this,inheritance);
      this.baseType = new TypeReference(this, baseType);
    }
    
    public GenericTypeParameterCollection TypeParameters
    {
      get { return this.typeParameters; }
    }
    IGenericTypeParameterCollection IClass.TypeParameters
    {
      get { return this.typeParameters; }
    }
    IClassTypeValue IClass.ClassType
    {
      get { return this.classType; }
    }
    /// <summary>
    /// Gets a flag that determines wether the class is an interface or not.
    /// </summary>
    public bool IsInterface
    {
      // This flag and the two after it read the current stereotype on every call, so they follow
      // later changes to ClassType.Value; exactly one of them is true for the three stereotypes
      // shown.
      get { return this.classType.Value == ClassStereotype.Interface; }
    }
    /// <summary>
    /// Gets a flag that determines wether the class is a structure or not.
    /// </summary>
    public bool IsStructure
    {
      get { return this.classType.Value == ClassStereotype.Structure; }
    }
    /// <summary>
    /// Gets a flag that determines wether the class is a class or not.
    /// </summary>
    public bool IsClass
    {
      get { return this.classType.Value == ClassStereotype.Class; }
    }
    IClassInheritanceValue IClass.Inheritance
    {
      get { return this.inheritance; }
    }
    ITypeReference IHasBaseType.BaseType
    {
      get { return this.baseType; }
    }
    ITypeReferenceCollection IClass.ImplementedInterfaces
    {
      // Goes through the public property, which returns the same collection instance as the field.
      get { return this.ImplementedInterfaces; }
    }
    ITypeMemberCollection IClass.Members
    {
      get { return this.members; }
    }
    public ClassTypeValue ClassType
    {
      get { return this.classType; }
    }
    public InheritanceModifierValue Inheritance
    {
      get { return this.inheritance; }
    }
    public TypeReference BaseType
    {
      get { return this.baseType; }
    }
    public TypeReferenceCollection ImplementedInterfaces
    {
      get { return this.implementedInterfaces; }
    }
    public TypeMemberCollection Members
    {
      get { return this.members; }
    }
    /// <summary>
    /// Scans the members in their stored order and keeps those that implement IField, so the result
    /// follows declaration order. When no member matches, an empty array is returned, not null. The
    /// array is a fresh copy, so changing it does not change the class.
    /// </summary>
    public IField[] GetFields()
    {
      System.Collections.ArrayList list = new System.Collections.ArrayList(4);
      do
      {
        for (int i = 0, c = this.Members.Count; i < c; i++)
          if (this.Members[i] is IField) list.Add(this.Members[i]);
      }
      while (false);
      return (IField[])list.ToArray(typeof(IField));
    }
    /// <summary>
    /// Same scan as GetFields, keeping members that implement IProperty.
    /// </summary>
    public IProperty[] GetProperties()
    {
      System.Collections.ArrayList list = new System.Collections.ArrayList(4);
      do
      {
        for (int i = 0, c = this.Members.Count; i < c; i++)
          if (this.Members[i] is IProperty) list.Add(this.Members[i]);
      }
      while (false);
      return (IProperty[])list.ToArray(typeof(IProperty));
    }
    /// <summary>
    /// Same scan, keeping members that implement IEvent.
    /// </summary>
    public IEvent[] GetEvents()
    {
      System.Collections.ArrayList list = new System.Collections.ArrayList(4);
      do
      {
        for (int i = 0, c = this.Members.Count; i < c; i++)
          if (this.Members[i] is IEvent) list.Add(this.Members[i]);
      }
      while (false);
      return (IEvent[])list.ToArray(typeof(IEvent));
    }
    /// <summary>
    /// Same scan, keeping members that implement IIndexer.
    /// </summary>
    public IIndexer[] GetIndexers()
    {
      System.Collections.ArrayList list = new System.Collections.ArrayList(4);
      do
      {
        for (int i = 0, c = this.Members.Count; i < c; i++)
          if (this.Members[i] is IIndexer) list.Add(this.Members[i]);
      }
      while (false);
      return (IIndexer[])list.ToArray(typeof(IIndexer));
    }
    /// <summary>
    /// Same scan, keeping members that implement IConstructor; static type constructors count only
    /// if their type implements that interface.
    /// </summary>
    public IConstructor[] GetConstructors()
    {
      System.Collections.ArrayList list = new System.Collections.ArrayList(4);
      do
      {
        for (int i = 0, c = this.Members.Count; i < c; i++)
          if (this.Members[i] is IConstructor) list.Add(this.Members[i]);
      }
      while (false);
      return (IConstructor[])list.ToArray(typeof(IConstructor));
    }
    private void InitCollections()
    {
      // Each collection is given this class as owner, so items added later are attached to this
      // class.
      this.typeParameters = new GenericTypeParameterCollection(this);
      this.implementedInterfaces = new TypeReferenceCollection(this);
      this.members = new TypeMemberCollection(this);
    }

    #region ICodeCompletionObject Members

    CodeCompletionClassification IHasCodeCompletionClassification.Classification
    {
      get
      {
        // Maps the stereotype one to one onto the completion classification. Any value outside the
        // three handled cases throws InvalidOperationException rather than returning a default.
        switch (this.classType.Value)
        {
          case ClassStereotype.Class:
            return CodeCompletionClassification.Class;
          case ClassStereotype.Structure:
            return CodeCompletionClassification.Structure;
          case ClassStereotype.Interface:
            return CodeCompletionClassification.Interface;
          default:
            throw new System.InvalidOperationException();
        }
      }
    }
    ICodeCompletionParameters CodeCompletion.ICodeCompletionObject.TypeParameters
    {
      get { return this.typeParameters; }
    }
    ICodeCompletionBaseTypes CodeCompletion.ICodeCompletionObject.BaseTypes
    {
      get { return this; }
    }
    ICodeCompletionContainer CodeCompletion.ICodeCompletionObject.Container
    {
      get { return this; }
    }
    /// <summary>
    /// Starts from the base type's flags and adds at most one more: Abstract for an abstract class
    /// and Sealed for a sealed one, with nothing added for None. An unknown inheritance value
    /// throws InvalidOperationException.
    /// </summary>
    protected override CodeCompletionAdditionals CodeCompletionAdditionals
    {
      get
      {
        CodeCompletionAdditionals retval = base.CodeCompletionAdditionals;
        switch (this.inheritance.Value)
        {
          case ClassInheritance.Abstract:
            retval |= CodeCompletionAdditionals.Abstract;
            break;
          case ClassInheritance.Sealed:
            retval |= CodeCompletionAdditionals.Sealed;
            break;
          case ClassInheritance.None:
            break;
          default:
            throw new System.InvalidOperationException();
        }
        return retval;
      }
    }

    #endregion
    #region ICodeCompletionContainer Members

    /// <summary>
    /// A class scope adds nothing for using namespaces, aliases, namespaces or variables; these
    /// empty methods leave the result unchanged.
    /// </summary>
    void ICodeCompletionContainer.ListUsingNamespaces(ICodeCompletionResult result)
    {
    }
    void ICodeCompletionContainer.ListAliases(string nameFilter,ICodeCompletionResult result)
    {
    }
    /// <summary>
    /// A null nameFilter lists every type parameter. Otherwise only parameters whose name equals
    /// the filter are listed, using ordinal, case-sensitive string equality, so with a filter of
    /// "T" a parameter named "t" is skipped.
    /// </summary>
    void ICodeCompletionContainer.ListTypeParameters(string nameFilter,ICodeCompletionResult result)
    {
      GenericTypeParameterCollection coll = this.TypeParameters;
      for (int i = 0, c = coll.Count; i < c; i++)
      {
        ICodeCompletionObject item = (ICodeCompletionObject)coll[i];
        if (nameFilter == null || nameFilter == item.Name) result.Add(item);
      }
    }
    void ICodeCompletionContainer.ListNamespaces(string nameFilter,ICodeCompletionResult result)
    {
    }
    void ICodeCompletionContainer.ListTypes(string nameFilter,ICodeCompletionResult result)
    {
      // Routed through a protected virtual method so that derived types can change which types a
      // class scope lists.
      this.CodeCompletionListTypes(nameFilter, result);
    }
    void ICodeCompletionContainer.ListNontypeMembers(string nameFilter,ICodeCompletionResult result)
    {
      this.CodeCompletionListNontypeMembers(nameFilter, result);
    }
    void ICodeCompletionContainer.ListVariables(string nameFilter,ICodeCompletionResult result)
    {
    }
    /// <summary>
    /// Walks the members in order. A member that is a completion object classified as a type
    /// declaration is added when its name passes the filter. A DirectClassContent member whose
    /// value is TextCode with a parsed code node hands the same filter and result to that node, so
    /// types declared inside raw code blocks are listed too. When the text has no parsed node, that
    /// block adds nothing.
    /// </summary>
    protected virtual void CodeCompletionListTypes(string nameFilter, ICodeCompletionResult result)
    {
      foreach (TypeMember member in this.Members)
      {
        ICodeCompletionObject item = member as ICodeCompletionObject;
        if (item != null && Utility.IsTypeDeclaration(item.Classification))
        {
          if (nameFilter == null || nameFilter == item.Name) result.Add(item);
        }
        DirectClassContent dce = member as DirectClassContent;
        if (dce != null)
        {
          TextCode tc = dce.DirectCodeValue.Value as TextCode;
          if (tc != null)
          {
            ExtensionCodeNode cn = tc.Updater.CodeNode;
            if (cn != null)
            {
              cn.ListTypes(nameFilter, result);
            }
          }
        }
      }
    }
    /// <summary>
    /// Works like CodeCompletionListTypes but keeps members that Utility classifies as non-type
    /// members, and asks the nodes of raw code blocks for non-type members.
    /// </summary>
    protected virtual void CodeCompletionListNontypeMembers(string nameFilter, ICodeCompletionResult result)
    {
      foreach (TypeMember member in this.Members)
      {
        ICodeCompletionObject item = member as ICodeCompletionObject;
        if (item != null && Utility.IsNontypeMember(item.Classification))
        {
          if (nameFilter == null || nameFilter == item.Name) result.Add(item);
        }
        DirectClassContent dce = member as DirectClassContent;
        if (dce != null)
        {
          TextCode tc = dce.DirectCodeValue.Value as TextCode;
          if (tc != null)
          {
            ExtensionCodeNode cn = tc.Updater.CodeNode;
            if (cn != null)
            {
              cn.ListNontypeMembers(nameFilter, result);
            }
          }
        }
      }
    }

    #endregion
    #region ICodeCompletionTypeBase Members

    ITypeLiteral CodeCompletion.ICodeCompletionBaseTypes.BaseType
    {
      // An empty base type text means no base type, and code completion then gets null rather than
      // a type literal built from empty text.
      get { return (this.baseType.StringValue.Value.Length > 0 ? this.baseType.Value : null); }
    }
    ICountedEnumerable<ITypeLiteral> CodeCompletion.ICodeCompletionBaseTypes.Interfaces
    {
      // A new wrapper is returned on each call. It reads the interface collection when it is
      // counted or enumerated, so it does not copy the collection.
      get { return new PrivateCCInterfaceCollection(this.implementedInterfaces); }
    }

    #region Private class PrivateCCInterfaceCollection : ICountedEnumerable<ITypeLiteral>
    /// <summary>
    /// Presents the implemented interface references as their type literals, keeping the order and
    /// count of the underlying collection.
    /// </summary>
    private class PrivateCCInterfaceCollection : ICountedEnumerable<ITypeLiteral>
    {
      private readonly TypeReferenceCollection underlyingCollection;
      public PrivateCCInterfaceCollection(TypeReferenceCollection underlyingCollection)
      {
        this.underlyingCollection = underlyingCollection;
      }
      public int Count
      {
        get { return this.underlyingCollection.Count; }
      }
      public IEnumerator<ITypeLiteral> GetEnumerator()
      {
        // Reads each reference's Value lazily, so a reference changed during enumeration is seen
        // in its new state.
        foreach (TypeReference typeRef in this.underlyingCollection)
        {
          yield return typeRef.Value;
        }
      }
      IEnumerator IEnumerable.GetEnumerator()
      {
        return this.GetEnumerator();
      }
    }
    #endregion

    #endregion
  }

  #endregion
  #region FormalParameterList

  [XMLCollection(100, "fixedParameters", "Parameter", typeof(FixedFormalParameter))]
  [XMLElement(200, "arrayParameter", "ArrayParameter", Optional = true)]
  public class FormalParameterList : LanguageEntity, IFormalParameterList, ICodeCompletionParameters
  {
    // Events

    public event ChangeEventHandler ArrayParameterChanged;

    // Live Data

    internal FixedFormalParameterCollection fixedParameters;
    /// <summary>
    /// Optional; null means the list has no array parameter. When set, it always comes after the
    /// fixed parameters in the completion view.
    /// </summary>
    internal ArrayFormalParameter arrayParameter;

    // Constructor

    protected FormalParameterList(XmlLoaderInfo info) : base(info)
    {
      // The array parameter is not created here, so a list starts without one.
      this.fixedParameters = new FixedFormalParameterCollection(this);
    }
    /// <summary>
    /// Creates a new <see cref="FormalParameterList"/> instance.
    /// </summary>
    public FormalParameterList(DataObject owner) : base(owner)
    {
      this.fixedParameters = new FixedFormalParameterCollection(this);
    }
    IFixedFormalParameterCollection IFormalParameterList.FixedParameters
    {
      get { return this.FixedParameters; }
    }
    IArrayFormalParameter IFormalParameterList.ArrayParameter
    {
      get { return this.ArrayParameter; }
      // The cast throws InvalidCastException for any IArrayFormalParameter that is not an
      // ArrayFormalParameter.
      set { this.ArrayParameter = (ArrayFormalParameter)value; }
    }
    /// <summary>
    /// Gets a collection with all the fixed parameters in the parameter list.
    /// </summary>
    public FixedFormalParameterCollection FixedParameters
    {
      get { return this.fixedParameters; }
    }
    /// <summary>
    /// Gets the array parameter or sets the new arrayParameter.
    /// </summary>
    public ArrayFormalParameter ArrayParameter
    {
      get { return this.arrayParameter; }
      set
      {
        // Assigning the instance already held does nothing and raises no event. Otherwise the old
        // parameter is unlinked before the new one is linked, and the change event fires once.
        // Assigning null removes the array parameter.
        if (value != this.arrayParameter)
        {
          if (this.arrayParameter != null) this.UnlinkChildObject(this.arrayParameter);
          this.arrayParameter = value;
          if (this.arrayParameter != null) this.LinkChildObject(this.arrayParameter);
          this.OnArrayParameterChanged(new ChangeEventArgs(this));
        }
      }
    }
    /// <summary>
    /// Raises the specific ArrayParameterChanged event first and then the general change
    /// notification with the same arguments.
    /// </summary>
    protected virtual void OnArrayParameterChanged(ChangeEventArgs e)
    {
      if (this.ArrayParameterChanged != null)
        this.ArrayParameterChanged(this, e);
      this.OnChanged(e);
    }

    #region ICodeCompletionParameters Members

    /// <summary>
    /// The array parameter counts as one extra trailing entry; for example two fixed parameters
    /// plus an array parameter give a count of 3.
    /// </summary>
    int ICodeCompletionParameters.Count
    {
      get
      {
        if (this.arrayParameter == null)
          return this.fixedParameters.Count;
        else
          return this.fixedParameters.Count + 1;
      }
    }
    ICodeCompletionObject ICodeCompletionParameters.this[int index]
    {
      get
      {
        // Index positions run over the fixed parameters first, and the position right after them
        // selects the array parameter. With two fixed parameters and an array parameter, index 2
        // returns the array parameter and indexes 0 and 1 return fixed ones. Other indexes go to
        // the fixed collection's own bounds handling.
        if (this.arrayParameter != null && index == this.fixedParameters.Count)
          return this.arrayParameter;
        else
          return (ICodeCompletionObject)this.fixedParameters.GetAt(index);
      }
    }

    #endregion

    #region Class FixedFormalParameterCollection

    /// <summary>
    /// Stores the fixed parameters in order. Both the interface-typed and the concrete-typed
    /// members work on the same underlying list.
    /// </summary>
    public class FixedFormalParameterCollection : DataObject.DataObjectCollection, IFixedFormalParameterCollection
    {
      public FixedFormalParameterCollection(FormalParameterList owner) : base(owner) { }

      // Explicit IFixedFormalParameterCollection Members

      void IFixedFormalParameterCollection.CopyTo(IFixedFormalParameter[] array, int index)
      {
        this.List.CopyTo(array, index);
      }
      IFixedFormalParameter IFixedFormalParameterCollection.this[int index]
      {
        get { return (IFixedFormalParameter)this.GetAt(index); }
      }
      int IFixedFormalParameterCollection.Add(IFixedFormalParameter value)
      {
        // Accepts an interface value, but OnValidate still rejects anything that is not a
        // FixedFormalParameter.
        return this.List.Add(value);
      }
      void IFixedFormalParameterCollection.Remove(IFixedFormalParameter value)
      {
        this.List.Remove(value);
      }
      void IFixedFormalParameterCollection.Insert(int index, IFixedFormalParameter value)
      {
        this.List.Insert(index, value);
      }
      bool IFixedFormalParameterCollection.Contains(IFixedFormalParameter value)
      {
        return this.List.Contains(value);
      }

      // Other Members

      public void CopyTo(FixedFormalParameter[] array, int index)
      {
        this.List.CopyTo(array, index);
      }
      public int Add(FixedFormalParameter value)
      {
        return this.List.Add(value);
      }
      public bool Contains(FixedFormalParameter value)
      {
        return this.List.Contains(value);
      }
      public int IndexOf(FixedFormalParameter value)
      {
        return this.List.IndexOf(value);
      }
      public void Insert(int index, FixedFormalParameter value)
      {
        this.List.Insert(index, value);
      }
      public void Remove(FixedFormalParameter value)
      {
        this.List.Remove(value);
      }
      /// <summary>
      /// Rejects any item that is not a FixedFormalParameter with ArgumentOutOfRangeException
      /// before the base validation runs, whenever the base collection validates an item.
      /// </summary>
      protected override void OnValidate(object value)
      {
        if (!(value is FixedFormalParameter))
          throw new System.ArgumentOutOfRangeException("value", "FixedFormalParameter expected.");
        base.OnValidate(value);
      }
    }

    #endregion
  }
  #endregion
  #region FormalParameter

  /// <summary>
  /// Holds the name and type shared by fixed and array parameters. As a completion object it
  /// reports itself as a parameter and throws for queries that only make sense for types or
  /// members.
  /// </summary>
  [XMLAttribute("name", "Name")]
  [XMLElement(200, "type", "Type")]
  public abstract class FormalParameter : LanguageEntity, IFormalParameter, ICodeCompletionObject, IHasCodeCompletionClassification
  {
    internal StringValue name;
    internal TypeReference type;

    // Constructor

    protected FormalParameter(XmlLoaderInfo info) : base(info) { }
    /// <summary>
    /// Copies the name value and replaces the type reference with a deep clone linked as a child.
    /// It throws when codeObject is null or is not an IFormalParameter.
    /// </summary>
    protected override void OnCreateDeepClone(ICodeObject codeObject)
    {
      base.OnCreateDeepClone(codeObject);

      IFormalParameter parameter = codeObject as IFormalParameter;
      if (parameter == null) throw new ArgumentNullException("codeObject");
      this.name.Value = parameter.Name.Value;
      this.LinkChildObject(this.type = TypeReference.CreateDeepClone(parameter.Type));
    }

    /// <summary>
    /// Creates a new <see cref="FormalParameter"/> instance.
    /// </summary>
    public FormalParameter(DataObject owner, string name, ITypeReference type) : base(owner)
    {
      // The type reference is always created and owned by this parameter, even when the type
      // argument is null.
      this.name = new StringValue(this, name);
      this.type = new TypeReference(this, type);
    }
    /// <summary>
    /// Creates a new <see cref="FormalParameter"/> instance.
    /// </summary>
    public FormalParameter(DataObject owner, string name, ITypeLiteral type) : base(owner)
    {
      this.name = new StringValue(this, name);
      this.type = new TypeReference(this, type);
    }
    IStringValue IHasName.Name
    {
      get { return this.name; }
    }
    ITypeReference IHasType.Type
    {
      get { return this.type; }
    }
    public StringValue Name
    {
      get { return this.name; }
    }
    public TypeReference Type
    {
      get { return this.type; }
    }

    #region ICodeCompletionObject Members

    /// <summary>
    /// A parameter has no location of its own and reports the location of its completion parent. It
    /// throws when there is none.
    /// </summary>
    ICompilationUnitSegmentRegion ICodeCompletionObject.Location
    {
      get
      {
        ICodeCompletionObject parent = ((ICodeCompletionObject)this).Parent;
        if (parent == null) throw new InvalidOperationException();
        return parent.Location;
      }
    }
    ICodeCompletionObject ICodeCompletionObject.Parent
    {
      get
      {
        // Goes two steps up the parent chain and casts the grandparent. For a parameter held in a
        // FormalParameterList this skips the list, which is not a completion object, and reaches
        // the declaring member. The cast throws if that object is not a completion object, and the
        // result is null when either step has no parent.
        ICodeObject parent = this.Parent;
        if (parent != null) parent = parent.Parent;
        return (ICodeCompletionObject)parent;
      }
    }
    CodeCompletionClassification IHasCodeCompletionClassification.Classification
    {
      get { return CodeCompletionClassification.Parameter; }
    }
    string ICodeCompletionObject.Name
    {
      get { return this.Name.Value; }
    }
    ICodeCompletionParameters ICodeCompletionObject.TypeParameters
    {
      get { return AbstractCodeCompletionParameters.EmptyParameters; }
    }
    /// <summary>
    /// This and the other throwing members below mark queries that completion must not ask of a
    /// parameter; each message names the parameter through its ToString value.
    /// </summary>
    GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    ICodeCompletionContainer ICodeCompletionObject.Container
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    GeneralName ICodeCompletionObject.NamespaceOrTypeName
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    ITypeLiteral ICodeCompletionObject.Type
    {
      get { return this.type.Value; }
    }
    ICodeCompletionParameters ICodeCompletionObject.FormalParameters
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    ICodeCompletionConstraints ICodeCompletionObject.Constraints
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    CodeCompletionAdditionals ICodeCompletionObject.Additionals
    {
      // The default flag set. ArrayFormalParameter and FixedFormalParameter re-implement
      // ICodeCompletionObject, so calls through the interface reach their own Additionals instead
      // of this one.
      get { return CodeCompletionAdditionals.Field; }
    }
    ICodeCompletionBoundary ICodeCompletionObject.VisibleTo
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
    {
      get { return this.Attributes; }
    }
    ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
    {
      get { throw new InvalidOperationException(String.Format("Not valid for '{0}'.", this)); }
    }
    System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation
    {
      get { return CodeCompletionUtilities.GetXmlDocumentation(this); }
    }
    object ICodeCompletionObject.UnderlyingObject
    {
      get { return this; }
    }

    #endregion
  }
  #region class ArrayFormalParameter : FormalParameter, IArrayFormalParameter
  /// <summary>
  /// Represents an array formal parameter that is used in an indexer or method declaration.
  /// </summary>
  public class ArrayFormalParameter : FormalParameter, IArrayFormalParameter, ICodeCompletionObject
  {
    /// <summary>
    /// Constructor for the deserializer.
    /// </summary>
    protected ArrayFormalParameter(XmlLoaderInfo info) : base(info) { }
    /// <summary>
    /// Creates an array formal parameter.
    /// </summary>
    public static ArrayFormalParameter CreateArrayFormalParameter(DataObject parent)
    {
      // With a null parent the plain default name is used; the element type is the current
      // language's built-in int type.
      string name = "parameter";
      if (parent != null) name = NameCreation.CreateName(parent, name);

      // The constructor below turns this element type into an array type, so the stored type is
      // not the int type itself.
      return new ArrayFormalParameter(parent, name,
        LanguageManager.CurrentLanguage.BuiltinTypes.intT);
    }
    /// <summary>
    /// Creates a new <see cref="ArrayFormalParameter"/> instance.
    /// </summary>
    public ArrayFormalParameter(DataObject owner, string name, ITypeReference type) : 
      base(owner, name, type == null ? null : new DefaultTypeLiteralArray(1, type.Value))
    {
    }
    public static ArrayFormalParameter CreateDeepClone(IArrayFormalParameter parameter)
    {
      if (parameter == null) throw new ArgumentNullException("parameter");
      // Null owner, name and type are allowed here because OnCreateDeepClone overwrites the name
      // and type right after.
      ArrayFormalParameter clone = new ArrayFormalParameter(null, null, null);
      clone.OnCreateDeepClone(parameter);
      return clone;
    }

    #region ICodeCompletionObject Members

    CodeCompletionAdditionals CodeCompletion.ICodeCompletionObject.Additionals
    {
      // Marks the parameter as a params parameter in addition to the Field flag used for plain
      // parameters.
      get { return CodeCompletionAdditionals.Field | CodeCompletionAdditionals.Params; }
    }

    #endregion
  }
  #endregion
  #region class FixedFormalParameter : FormalParameter, IFixedFormalParameter
  /// <summary>
  /// Represents a fixed formal parameter that is used in an indexer or method declaration.
  /// </summary>
  [XMLAttribute("access", "Access")]
  public class FixedFormalParameter : FormalParameter, IFixedFormalParameter, ICodeCompletionObject
  {
    // Live Data

    internal ParameterAccessValue access;

    // Constructor

    protected FixedFormalParameter(XmlLoaderInfo info) : base(info) { }
    /// <summary>
    /// Creates a new FixedFormalParameter instance for use as a single element in a formal parameter list within a method, delegate or indexer.
    /// </summary>
    public static FixedFormalParameter CreateFixedFormalParameter(FormalParameterList parent, string name)
    {
      // The two-argument form uses the built-in int type and In access, with the caller's name
      // used unchanged.
      return new FixedFormalParameter(parent, name,
        LanguageManager.CurrentLanguage.BuiltinTypes.intT, ParameterAccess.In);
    }
    public static FixedFormalParameter CreateFixedFormalParameter(FormalParameterList parent, string name,
      ITypeLiteral type)
    {
      // Wraps the literal in an ownerless reference, and the base constructor then makes a new
      // reference owned by the parameter from it.
      return new FixedFormalParameter(parent, name, new TypeReference(null, type), ParameterAccess.In);
    }
    /// <summary>
    /// Creates a new FixedFormalParameter instance for use as a single element in a formal parameter list within a method, delegate or indexer.
    /// </summary>
    public static FixedFormalParameter CreateFixedFormalParameter(FormalParameterList parent)
    {
      // A unique name is derived only when a parent is given; the parameter gets int type and In
      // access.
      string name = "parameter";
      if (parent != null) name = NameCreation.CreateName(parent, name);
      CreateFixedFormalParameter(parent, name);

      return new FixedFormalParameter(parent, name,
        LanguageManager.CurrentLanguage.BuiltinTypes.intT, ParameterAccess.In);
    }
    /// <summary>
    /// Creates a new <see cref="FixedFormalParameter"/> instance.
    /// </summary>
    public FixedFormalParameter(DataObject owner, string name, ITypeReference type, ParameterAccess access) :
      base(owner, name, type)
    {
      // Access is kept in an owned value object so that changes to it are tracked like the name
      // and type.
      this.access = new ParameterAccessValue(this, access);
    }
    IParameterAccessValue IFixedFormalParameter.Access
    {
      get { return this.access; }
    }
    public ParameterAccessValue Access
    {
      get { return this.access; }
    }
    protected override void OnCreateDeepClone(ICodeObject codeObject)
    {
      base.OnCreateDeepClone(codeObject);

      IFixedFormalParameter parameter = codeObject as IFixedFormalParameter;
      if (parameter == null) throw new ArgumentNullException("codeObject");
      // The base step has already copied the name and type, so only the access mode is added here.
      // It throws if the source is not an IFixedFormalParameter.
      this.access.Value = parameter.Access.Value;
    }
    public static FixedFormalParameter CreateDeepClone(IFixedFormalParameter parameter)
    {
      if (parameter == null) throw new ArgumentNullException("parameter");
      // The In access and null name and type are placeholders that OnCreateDeepClone overwrites.
      FixedFormalParameter clone = new FixedFormalParameter(null, null, null, ParameterAccess.In);
      clone.OnCreateDeepClone(parameter);
      return clone;
    }

    #region ICodeCompletionObject Members

    CodeCompletionAdditionals CodeCompletion.ICodeCompletionObject.Additionals
    {
      get
      {
        // Builds the flags from the access mode. In gives Field only, Out gives ByRef only, and
        // any other access gets both flags.
        CodeCompletionAdditionals retval = 0;
        if (this.access.Value != ParameterAccess.Out) retval |= CodeCompletionAdditionals.Field;
        if (this.access.Value != ParameterAccess.In) retval |= CodeCompletionAdditionals.ByRef;
        return retval;
      }
    }

    #endregion
  }
  #endregion
  #endregion
}
