/*
 * Holds a reference to a type as a parsed type literal plus, for mapped literals only, the raw
 * text it came from, and exposes it both as a literal and as a string. Every change goes through
 * SetValue, which skips lexically equal values, raises a change event and so clears the cached
 * code-completion resolution. CodeCompletionResolve resolves the literal against the nearest
 * code-completion object of the owner and caches the first usable result. A reference built by
 * CreatePersistantReference follows a name value, re-parsing it whenever that name changes. XML
 * persistence stores only the string form in a "Value" attribute and re-parses it on load with the
 * current language.
 */
namespace MELMEREN.SourceCode.UserData {
  using System;
  using System.Xml;

  using Languages = MELMEREN.SourceCode.Languages;

  using MELMEREN.CodeCompletion;
  using MELMEREN.CSharpParser.CodeCompletion;

  public class TypeReference: GeneralValue, ITypeReference,
    IXmlCustomSerializer2, IStringValue {
    /// <summary>
    /// Name value this reference tracks; set only by CreatePersistantReference and read when that
    /// value raises ValueChanged.
    /// </summary>
    private IStringValue persistantValue;

    /// <summary>
    /// Raw text kept only while the literal is Mapped; null for any other category, so the string
    /// form is then produced by formatting the literal.
    /// </summary>
    private string val;

    private ITypeLiteral valTypeLiteral;

    /// <summary>
    /// Cached resolution, cleared in OnValueChanged; null means not yet resolved.
    /// </summary>
    private ICodeCompletionObjectResolution resolution;

    /// <summary>
    /// When true, SetValue rejects any literal whose category is not Name; the XML constructor sets
    /// it for elements named "Implements".
    /// </summary>
    private readonly bool nameReferenceOnly;

    /// <summary>
    /// Parses the current name text with TypeLiteralBuilder (a null text counts as empty), then
    /// subscribes so later edits of the name re-parse into Value.
    /// </summary>
    public static TypeReference CreatePersistantReference(DataObject parent,
      IHasName name) {
      if(name == null) { throw new ArgumentNullException("name"); }
      string textName = name.Name.Value;
      if(textName == null) { textName = string.Empty; }
      TypeReference result = new TypeReference(parent,
        TypeLiteralBuilder.Parse(textName));
      result.persistantValue = name.Name;
      result.Attach(name.Name);
      return result;
    }

    /// <summary>
    /// A TypeReference source keeps its nameReferenceOnly flag; any other ITypeReference is copied
    /// with the flag false. The copy has no parent and does not follow a persistent name.
    /// </summary>
    public static TypeReference CreateDeepClone(ITypeReference reference) {
      if(reference == null) { throw new ArgumentNullException("reference"); }
      TypeReference typeReference = reference as TypeReference;
      if(typeReference == null) {
        return new TypeReference(null, reference);
      }
      return new TypeReference(null, typeReference,
        typeReference.nameReferenceOnly);
    }
    
    public TypeReference(DataObject parent, ITypeReference type)
      : this(parent, type, false) { }

    /// <summary>
    /// Copies the literal and, for a Mapped literal, its raw text; a null type or literal becomes
    /// DefaultTypeLiteralError.Instance.
    /// </summary>
    public TypeReference(DataObject parent, ITypeReference type,
      bool nameReferenceOnly)
      : base(parent) {
      this.valTypeLiteral = type == null ? null : type.Value;
      if(this.valTypeLiteral == null) {
        this.valTypeLiteral = DefaultTypeLiteralError.Instance;
      }
      this.val = this.valTypeLiteral.Category ==
        TypeLiteralCategory.Mapped ?
        type == null ? string.Empty : type.StringValue.Value :
        null;
      this.nameReferenceOnly = nameReferenceOnly;
      // A Mapped literal has non-null val here, so with nameReferenceOnly only Name and Mapped
      // categories get past this check.
      if(this.val == null &&
        this.valTypeLiteral.Category != TypeLiteralCategory.Name &&
        this.nameReferenceOnly) {
        throw new ArgumentException(string.Empty, "type");
      }
    }

    public TypeReference(DataObject parent,
      ITypeLiteral value)
      : this(parent, value, false) { }
    
    /// <summary>
    /// A Mapped literal given directly has no source text, so val becomes empty and IsAssigned
    /// reports false.
    /// </summary>
    public TypeReference(DataObject parent,
      ITypeLiteral value, bool nameReferenceOnly)
      : base(parent) {
      this.valTypeLiteral = value == null ?
        DefaultTypeLiteralError.Instance : value;
      this.val = this.valTypeLiteral.Category == TypeLiteralCategory.Mapped ?
        string.Empty : null;
      this.nameReferenceOnly = nameReferenceOnly;
      if(this.val == null &&
        this.valTypeLiteral.Category != TypeLiteralCategory.Name &&
        this.nameReferenceOnly) {
        throw new ArgumentException(string.Empty, "type");
      }
    }

    public TypeReference(DataObject parent, GeneralName value)
      : this(parent, value, false) { }

    /// <summary>
    /// Wraps the name in a Name-category literal; no nameReferenceOnly check is made here.
    /// </summary>
    public TypeReference(DataObject parent, GeneralName value,
      bool nameReferenceOnly)
      : base(parent) {
      this.valTypeLiteral = value == null ?
        DefaultTypeLiteralError.Instance :
        new DefaultTypeLiteralName(value);
      this.val = this.valTypeLiteral.Category == TypeLiteralCategory.Mapped ?
        string.Empty : null;
      this.nameReferenceOnly = nameReferenceOnly;
    }
    
    public TypeReference(DataObject parent, string value)
      : this(parent, value, false) { }

    /// <summary>
    /// Parses with the current language, so the resulting literal depends on which language is
    /// active; a Mapped result keeps the text as given.
    /// </summary>
    public TypeReference(DataObject parent, string value,
      bool nameReferenceOnly)
      : base(parent) {
      if(value == null) { value = string.Empty; }
      {
        ITypeLiteral parsedValue = Languages.LanguageManager.CurrentLanguage.
          ParseType(value);
        this.valTypeLiteral = parsedValue;
      }
      this.val = this.valTypeLiteral.Category == TypeLiteralCategory.Mapped ?
        value : null;
      this.nameReferenceOnly = nameReferenceOnly;
    }

    protected TypeReference(XmlLoaderInfo info)
      : base(info) {
      if(info.LocalName == "Implements") {
        this.nameReferenceOnly = true;
      }
    }

    private void Attach(IStringValue value) {
      if(value == null) { throw new ArgumentNullException("value"); }
      value.ValueChanged += new ChangeEventHandler(value_ValueChanged);
    }
    
    public IStringValue StringValue {
      get {
        return this;
      }
    }

    /// <summary>
    /// Only a Mapped literal can be unassigned, namely when its raw text is empty; every other
    /// category counts as assigned.
    /// </summary>
    public bool IsAssigned {
      get {
        if(this.val == null) { return true; }
        return this.val.Length > 0;
      }
    }

    public bool IsUnsafe {
      get {
        return Utility.IsUnsafe(this.Value);
      }
    }
    
    /// <summary>
    /// A preresolved resolution on the literal takes priority; otherwise the literal is resolved in
    /// the context of the nearest code-completion object found from Owner.
    /// </summary>
    public ICodeCompletionObjectResolution CodeCompletionResolve() {
      if(this.resolution == null) {
        ICodeCompletionObjectResolution resolution =
          this.valTypeLiteral.PreresolvedResolution;
        if(resolution == null) {
          ICodeCompletionObject r = CodeCompletionUtilities.
            GetNearestObject(this.Owner);
          if(r !=
            null) {
            r = Utility.GetResolutionObject(r);
            if(r != null) {
              Resolver resolver = new Resolver(new ResolutionContext(r));
              resolution = resolver.ResolveTypeLiteral(this.valTypeLiteral);
            }
          }
        }
        // Nothing could be resolved: the empty resolution is returned without caching, so a later
        // call tries again.
        if(resolution == null) {
          return DefaultResolutions.EmptyObjectResolution;
        }
        // A result is kept only if it is non-empty, consistently classified and its representant
        // is a type declaration; anything else is cached as the empty resolution.
        if(resolution.Count == 0 ||
          !resolution.IsClassificationConsistent ||
          !Utility.IsTypeDeclaration(
            resolution.Representant.Object.Classification)
          ) {
          resolution = DefaultResolutions.EmptyObjectResolution;
        }
        this.resolution = resolution.Count > 0 &&
          resolution.IsClassificationConsistent &&
          Utility.IsTypeDeclaration(
            resolution.Representant.Object.Classification) ?
          resolution :
          DefaultResolutions.EmptyObjectResolution;
      }
      return this.resolution;
    }

    /// <summary>
    /// The cache is cleared before the base raises the event, so handlers calling
    /// CodeCompletionResolve see the new value.
    /// </summary>
    protected override void OnValueChanged(ChangeEventArgs e) {
      this.resolution = null;
      base.OnValueChanged(e);
    }

    /// <summary>
    /// Goes through the Value setter, so a name parsing to a non-Name literal throws when
    /// nameReferenceOnly is set.
    /// </summary>
    private void value_ValueChanged(object sender, ChangeEventArgs e) {
      string stringValue = this.persistantValue.Value;
      if(stringValue == null) { stringValue = string.Empty; }
      Value = TypeLiteralBuilder.Parse(stringValue);
    }

    /// <summary>
    /// The event carries old and new literals; raw text changes alone raise it only for Mapped
    /// literals.
    /// </summary>
    private void SetValue(ITypeLiteral typeLiteral, string stringValue) {
      if(typeLiteral.Category != TypeLiteralCategory.Name &&
        this.nameReferenceOnly) {
        throw new ArgumentException(string.Empty);
      }
      ITypeLiteral oldTypeLiteral = this.valTypeLiteral;
      string oldVal = this.val;
      if(typeLiteral.Category == TypeLiteralCategory.Mapped) {
        if(Utility.LexicallyEquals(oldTypeLiteral, typeLiteral) &&
          oldVal == stringValue) {
          return;
        }
        this.valTypeLiteral = typeLiteral;
        this.val = stringValue;
      } else {
        // For non-Mapped categories only lexical equality matters and val is reset to null.
        if(Utility.LexicallyEquals(oldTypeLiteral, typeLiteral)) {
          return;
        }
        this.valTypeLiteral = typeLiteral;
        this.val = null;
      }
      ValueChangeEventArgs e = new ValueChangeEventArgs(this, oldTypeLiteral,
        this.valTypeLiteral);
      OnValueChanged(e);
    }

    public virtual ITypeLiteral Value {
      get {
        return this.valTypeLiteral;
      }
      set {
        if(value == null) {
          throw new ArgumentNullException();
        }
        if(value != this.valTypeLiteral) {
          // Passes empty text, so a Mapped literal assigned here ends up unassigned per
          // IsAssigned; identical references are skipped before SetValue.
          SetValue(value, string.Empty);
        }
      }
    }

    /// <summary>
    /// For example, a Mapped literal set from text returns that exact text, while other categories
    /// are re-formatted by the current language.
    /// </summary>
    string IStringValue.Value {
      get {
        if(this.val == null) {
          return Languages.LanguageManager.CurrentLanguage.FormatType(
            this.valTypeLiteral);
        }
        return this.val;
      }
      set {
        // Null is treated as empty text before parsing.
        if(value == null) { value = string.Empty; }         
        ITypeLiteral typeLiteral = Languages.LanguageManager.CurrentLanguage.
          ParseType(value);
        SetValue(typeLiteral, value);
      }
    }

    /// <summary>
    /// Setting a non-string value throws InvalidCastException from the cast; null becomes empty via
    /// the string setter.
    /// </summary>
    public override object UntypedValue {
      get {
        return this.StringValue.Value;
      }
      set {
        this.StringValue.Value = (string) value;
      }
    }

    public override System.Type ValueType {
      get {
        return typeof(string);
      }
    }
    
    bool IXmlCustomSerializer2.CanSave {
      get {
        return true;
      }
    }
        
    /// <summary>
    /// Writes the string form, which the Load below re-parses.
    /// </summary>
    void IXmlCustomSerializer2.Save(IXmlSaver saverObjManager) {
      saverObjManager.Writer.WriteAttributeString("Value",
        this.StringValue.Value);
    }

    /// <summary>
    /// Sets the fields directly, so no change event is raised and no nameReferenceOnly check is
    /// made.
    /// </summary>
    void IXmlCustomSerializer2.Load(IXmlLoader loaderObjManager) {
      XmlReader reader = loaderObjManager.Reader;
      string value = reader.GetAttribute("Value");
      if(value == null) { value = string.Empty; }
      {
        ITypeLiteral parsedValue = Languages.LanguageManager.CurrentLanguage.ParseType(value);
        this.valTypeLiteral = parsedValue;
      }
      this.val = this.valTypeLiteral.Category == TypeLiteralCategory.Mapped ?
        value : null;
      // Captured before Read moves off the start tag; a non-empty element may hold only whitespace
      // before its end tag, which ReadEndElement consumes, leaving the reader on the next content.
      bool isEmpty = reader.IsEmptyElement;
      if(reader.Read()) {
        reader.MoveToContent();
        if(!isEmpty) {
          reader.ReadEndElement();
          reader.MoveToContent();
        }
      }
    }
  }
}
