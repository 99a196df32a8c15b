using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using MELMEREN;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.Collections;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.Languages;
using MELMEREN.Tools.Utility;
using MELMEREN.Tools.Utility.CustomTypeDescriptors;
using MELMEREN.Tools.Utility.Objects;
using MELMEREN.XUtility;
using Debug = System.Diagnostics.Debug;
using System.ComponentModel;
using MELMEREN.SourceCode.UserData;



namespace MELMEREN.Baltie4.IconCode
{
    /// <summary>
    /// Represents a variable declaration.
    /// </summary>
    /// <remarks>
    /// A variable header is the combination of a type name (a hint for declaration purposes), a modifier, and a name.
    /// Additionally, access and scope modifiers are available.
    /// </remarks>
    [Serializable]
    [XMLAttribute("scope", "Scope", Default = MemberScope.Public)]
    [XMLAttribute("modifier", "Modifier", Default = FieldModifier.None)]
    [XMLAttribute("name", "Name")]
    [XMLAttribute("type", "Type")]
	[XMLAttribute("access", "Access", Default = MemberAccess.Private)]
    public class VariableHeaderCommand : IconCommand, ITypedCommand
    {
        /// <summary>
        /// Returns the hint for the declaration type.
        /// </summary>
        /// <value>A string.</value>
        public string HintDeclarationType { get { return hintDeclarationType; } }

        /// <summary>
        /// Returns the hint whether the element is an array or if it would be an array in that case.
        /// </summary>
        /// <value>A boolean.</value>
        public bool HintDeclarationArray { get { return hintDeclarationArray; } }

        /// <summary>
        /// Determines if the template is not null.
        /// </summary>
        /// <param name="template">A <see cref="Template"/> instance.</param>
        /// <returns>True.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="template"/> is null.</exception>
        public override bool IsCommandSupported(Template template)
        {
            if (template == null) throw new ArgumentNullException("template");
	        return true;
        }

	    /// <summary>
        /// Sets the hints for the declaration type.
        /// </summary>
		/// <param name="declType">The declaration type.</param>
		/// <param name="array">Whether <paramref name="declType"/> is an array declaration or would be an array declaration, if so.</param>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="declType"/> is null.</exception>
		/// <see cref="HintDeclarationType"/>
		/// <see cref="HintDeclarationArray"/>
	    public void SetHintDeclarationType(string declType, bool array)
        {
            if (declType == null) throw new ArgumentNullException("declType");
			// The check skips assignment and the event when neither hint changes, so handlers fire
			// only on an actual change.
			if((hintDeclarationType != declType) || (hintDeclarationArray != array))  {
				hintDeclarationType = declType;
				hintDeclarationArray = array;
				// The field is read once into the test; handlers added or removed on another
				// thread between test and call are not guarded against.
				if (hintDeclarationChanged != null)  {
					hintDeclarationChanged(this, EventArgs.Empty);
				}
			}
        }
		private bool hintDeclarationArray;
	    /// <summary>
	    /// Starts empty rather than null, so CreateDefinition can append it before any hint has
	    /// been set.
	    /// </summary>
	    private string hintDeclarationType = string.Empty;
		private EventHandler hintDeclarationChanged;
		/// <summary>
        /// Occurs when the hint for the declaration type changes.
        /// </summary>
        /// <see cref="HintDeclarationType"/>
		/// <see cref="HintDeclarationArray"/>
		/// <remarks>
		/// Note that this only will change if you call <see cref="SetHintDeclarationType"/> method, because the variable header itself doesn't know about the nearest declaration type.
		/// </remarks>
		public event EventHandler HintDeclarationChanged {
			// Explicit accessors route subscriptions to the private delegate that
			// SetHintDeclarationType raises.
			add {
				hintDeclarationChanged += value;
			}
			remove {
				hintDeclarationChanged -= value;
			}
		}

		#region Additionals

        /// <summary>
        /// Modifier object for saving object-specific values
        /// </summary>
        protected FieldModifierValue modifier;

        /// <summary>
        /// Gets the field modifier object.
        /// </summary>
        /// <value>The <see cref="FieldModifierValue"/>.</value>
        /// <see cref="FieldModifier"/>
        /// <see cref="FieldModifierValue"/>
        public FieldModifierValue Modifier {
            get {
                return modifier;
            }
        }

        protected MemberScopeValue scope;

        /// <summary>
        /// Gets the field scope object.
        /// </summary>
        /// <value>The <see cref="MemberScopeValue"/>.</value>
        /// <see cref="MemberScope"/>
        /// <see cref="MemberScopeValue"/>
        public MemberScopeValue Scope {
            get {
                return scope;
            }
        }

        /// <summary>
        /// Access object for saving object-specific values
        /// </summary>
        protected MemberAccessValue access;

        /// <summary>
        /// Gets the field access object.
        /// </summary>
        /// <value>The <see cref="MemberAccessValue"/>.</value>
        /// <see cref="MemberAccessValue"/>
        /// <see cref="MemberAccess"/>
        public MemberAccessValue Access {
            get {
                return access;
            }
        }

        #endregion
        #region Attributes

        #region Scope Attribute

        private VariableScope variableScope = VariableScope.MethodContent;

        /// <summary>
        /// Gets the field scope attribute.
        /// </summary>
        /// <value>The <see cref="VariableScope"/>.</value>
        /// <see cref="VariableScope"/>
        public VariableScope VariableScope {
            // The getter also caches the scope it derives, so a command later detached from its
            // IconCode keeps reporting the last scope it saw instead of falling back to
            // MethodContent.
            get {
                if (IconCode is IconCodeClassContent) {
                    return variableScope = VariableScope.ClassContent;
                }
                if (IconCode is IconMethodHeader) {
                    return variableScope = VariableScope.MethodHeader;
                }
                // A local variable sits two levels below its IconMethod, hence the Owner.Owner
                // check.
                if ((IconCode != null) && (IconCode.Owner != null) && (IconCode.Owner.Owner is IconMethod)) {
                    return variableScope = VariableScope.MethodContent;
                }
                return variableScope;
            }
        }
        #endregion

        /// <summary>
        /// Gets the command's tool tip name.
        /// </summary>
        /// <value>A string.</value>
        public override string ToolTipName {
            get {
                string key = ToolTipBaseKey + ".ToolTip";
                // Every VariableScope value must map to a key here; a new enum member would reach
                // the default and throw.
                switch (VariableScope) {
                    case VariableScope.MethodContent:
                        if (Modifier.Value == FieldModifier.None) {
                            key += ".LocalVariable";
                        } else {
                            key += ".LocalConstant";
                        }
                        break;
                    case VariableScope.MethodHeader:
                        key += ".Parameter";
                        break;
                    case VariableScope.ClassContent:
                        if (Modifier.Value == FieldModifier.None) {
                            key += ".ClassVariable";
                        } else {
                            key += ".ClassConstant";
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // In design mode no definition is built, so the localized text gets an empty
                // argument.
                if (DesignMode) {
                    return LocalizationManager.GetString(key, "");
                }
                // Example: a class constant resolves the key ToolTipBaseKey +
                // ".ToolTip.ClassConstant" and passes the bolded definition as the format
                // argument.
                return LocalizationManager.GetString(key, MakeBoldTooltip(CreateDefinition()));
            }
        }

        #region Name Attribute
        /// <summary>
        /// The name object.
        /// </summary>
        protected StringValue name;

        /// <summary>
        /// Gets the name object.
        /// </summary>
        /// <value>An <see cref="IStringValue"/>.</value>
        public IStringValue Name
        {
            get { return name; }
        }
		#endregion
        #region Type Attribute

        /// <summary>
        /// The type object.
        /// </summary>
        protected StringValue type;

        /// <summary>
        /// Gets the type object.
        /// </summary>
        /// <value>An <see cref="IStringValue"/>.</value>
        public IStringValue Type
        {
            get { return type; }
        }
        #endregion
        #endregion
    
        /// <summary>
        /// The constructor for deserialization.
        /// </summary>
        /// <param name="info">The XML loader additionals for the DataObject.</param>
        protected VariableHeaderCommand(XmlLoaderInfo info) : base(info) {}

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableHeaderCommand"/> class.
        /// </summary>
        public VariableHeaderCommand()
            : this(string.Empty, "int")
        {
        }
        
        /// <summary>
        /// Creates a deep copy of this command.
        /// </summary>
        /// <returns>The cloned <see cref="VariableHeaderCommand"/>.</returns>
        public override IconCommand Clone()  {
			// The base clone creates the value objects; only their contents are copied here, so
			// the clone does not share StringValue or modifier instances with this command.
			VariableHeaderCommand clone = (VariableHeaderCommand) base.Clone();
			clone.name.Value = name.Value;
			clone.variableScope = variableScope;
			clone.access.Value = access.Value;
			clone.scope.Value = scope.Value;
			clone.modifier.Value = modifier.Value;
			clone.type.Value = type.Value;
			clone.hintDeclarationArray = hintDeclarationArray;
			clone.hintDeclarationType = hintDeclarationType;
			return clone;
		}

        /// <summary>
        /// Returns whether this icon matches the icon given in <paramref name="iconCommand"/>.
        /// </summary>
        /// <param name="iconCommand">The <see cref="IconCommand"/> to match against.</param>
        /// <param name="settings">The  <see cref="IconCommandMatchSettings"/> used in matching.</param>
        /// <returns>True, if this <see cref="IconCommand"/> matches <paramref name="iconCommand"/>, false otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="iconCommand"/> is null.</exception>
        public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings) {
            if (!base.Matchs(iconCommand, settings)) return false;
            // The cast relies on base.Matchs having returned false for any command of another
            // type.
            VariableHeaderCommand tCommand = (VariableHeaderCommand) iconCommand;
            // Type-only matching ignores name and type but still requires equal access and scope.
            if (settings.MatchIconTypeOnly) {
                return access.Value == tCommand.access.Value
                    && scope.Value == tCommand.scope.Value;
            } else {
                // The third argument of string.Compare is ignoreCase, so MatchCase false gives a
                // case-insensitive comparison.
                return string.Compare(name.Value, tCommand.name.Value, !settings.MatchCase) == 0
                    && access.Value == tCommand.access.Value
                    && scope.Value == tCommand.scope.Value
                    && string.Compare(type.Value, tCommand.type.Value, !settings.MatchCase) == 0;
            }
        }

        protected override void OnChanged(ChangeEventArgs e) {
			base.OnChanged(e);
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="VariableHeaderCommand"/> class.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <param name="type">The type of the field.</param>
        public VariableHeaderCommand(string name, string type)
        {
            // Each value object is bound to this command as owner; Clone assumes all five exist.
            this.name = new StringValue(this, name);
            this.type = new StringValue(this, type);
            access = new MemberAccessValue(this, MemberAccess.Private);
            scope = new MemberScopeValue(this, MemberScope.Public);
            modifier = new FieldModifierValue(this, FieldModifier.None);
        }
        
        /// <summary>
        /// Returns a string representation of this command's definition.
        /// </summary>
        /// <returns>The definition for this command.</returns>
        public virtual string CreateDefinition() 
        {
            StringBuilder builder = new StringBuilder();
            ILanguageFormatter formatter = LanguageManager.CurrentLanguage.CreateFormatter();
            
            // Access and scope modifiers apply only to class fields; locals and parameters get
            // only the field modifier.
            if (VariableScope == VariableScope.ClassContent) {
                builder.Append(formatter.FormatAccessModifier(access.Value));
                builder.Append(formatter.FormatMemberScope(scope.Value));
            }
            builder.Append(formatter.FormatFieldModifier(Modifier.Value));
            // The declared type comes from the hint, not from the Type attribute, so the
            // definition is empty-typed until a hint is set.
            builder.Append(MakeGeneratedCodeSafeString(HintDeclarationType));
            builder.Append(" ");
            builder.Append(MakeGeneratedCodeSafeString(name.Value));
            return builder.ToString();
        }

        /// <summary>
        /// Ensures a unique name with respect to the given objects.
        /// </summary>
        /// <param name="objects">An enumeration with objects that are used in the source context as additional</param>
        public void EnsureUniqueName(IEnumerable objects)
        {
            name.Value = GetUniqueName(objects);
        }

        /// <summary>
        /// Ensures a unique name with respect to the names used in the context of this variable.
        /// </summary>
        public void EnsureUniqueName()
        {
            name.Value = GetUniqueName();
        }

        /// <summary>
        /// Returns a unique name for this variable icon.
        /// </summary>
        /// <returns>The unique name for this variable.</returns>
        public string GetUniqueName()
        {
            return GetUniqueName(GetUsedNames());
        }

        /// <summary>
        /// Gets a value indicating if the specified name is unique.
        /// </summary>
        /// <param name="testName">Name to test.</param>
        /// <returns>True, if name is unique, false otherwise.</returns>
        public bool IsUniqueName(string testName)
        {
            return IsUniqueName(testName, GetUsedNames());
        }

        /// <summary>
        /// Gets a value indicating if the specified identifier is unique with respect to the specified enumeration of objects.
        /// </summary>
        /// <param name="identifier">The identifier to test.</param>
        /// <param name="contextNames">Object enumeration to test identifier against.</param>
        /// <returns>True, if identifier is unique, false otherwise.</returns>
        public bool IsUniqueName(string identifier, IEnumerable contextNames)
        {
            // A null context means nothing to collide with, so any name counts as unique.
            if (contextNames == null) return true;
            foreach (object current in contextNames) {
                ICodeCompletionObject ccObject = current as ICodeCompletionObject;
                // Objects whose UnderlyingObject is this command are skipped, so a variable never
                // collides with itself.
                if (ccObject != null && ccObject.UnderlyingObject != UnderlyingObject && identifier == ccObject.Name) {
				    return false;
                }
                // Nested enumerables are searched recursively, so groups of names can be passed
                // without flattening.
                IEnumerable enumObject = current as IEnumerable;
			    if (enumObject != null) {
				    if (!IsUniqueName(identifier, enumObject)) {
					    return false;
				    }
			    }
            }
            return true;
        }

        /// <summary>
        /// Gets the tool tip name of the scope.
        /// </summary>
        /// <value>The scope tool tip name.</value>
        public string ScopeToolTipName {
            get {
                string id = string.Empty;
                switch(VariableScope) {
                    case VariableScope.ClassContent:
                        id += "ClassField";
                        break;
                    case VariableScope.MethodContent:
                        id += "MethodVariable";
                        break;
                    case VariableScope.MethodHeader:
                        id += "MethodParameter";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // The suffix is appended after the scope id, e.g. a class constant yields
                // "ClassField.Const".
                if (Modifier.Value != FieldModifier.None) {
                    id += ".Const";
                }
                return id;
            }
        }

        /// <summary>
        /// Gets a unique variable name based on the current name that does not exist in <paramref name="contextNames"/>.
        /// </summary>
        /// <param name="contextNames">Object enumeration to test names against.</param>
        /// <returns>A unique variable name.</returns>
        public string GetUniqueName(IEnumerable contextNames)
        {
            string baseName = name.Value;
            
            // An empty name takes a localized pattern, which differs for plain fields and
            // constants.
            if (baseName.Length == 0) {
                if (Modifier.Value == FieldModifier.None) {
                    baseName = LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Variable.FieldNamePattern");
                } else {
                    baseName = LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Variable.ConstantNamePattern");
                }
            }
            
            if (IsUniqueName(baseName, contextNames)) return baseName;
            
            int index = 1;
            // remove numbers at the end if there are numbers to change the name
            int pos = baseName.Length - 1;
            // Scans back over trailing digits; pos ends at the last non-digit, or -1 if the name
            // is all digits.
            for (; pos >= 0; pos--) {
                if (!Char.IsNumber(baseName, pos)) {
                    break;
                }
            }
            // if there are numbers add them to the index
            if (pos != baseName.Length - 1) {
                string indexName = baseName.Substring(pos + 1);
                // Convert.ToInt32 throws OverflowException when the trailing digits exceed
                // int.MaxValue.
                index = Convert.ToInt32(indexName);
                // Example: "count3" splits into base "count" and index 3, so the first candidate
                // tried is "count4".
                baseName = baseName.Substring(0, pos + 1);
            }
            
            // Starts above the existing index; with no trailing digits index is 1, so "x" becomes
            // "x2" first.
            do {
                index++;
            } while (!IsUniqueName(baseName + index.ToString(CultureInfo.InvariantCulture), contextNames));
            
            return baseName + index.ToString(CultureInfo.InvariantCulture);
        }

		/// <summary>
		/// Collects only constant fields (every field when <c>allFields</c> is set), properties and
		/// events reported by code completion; other classifications are dropped.
		/// </summary>
		private class CollectUsedNamesResult : ICodeCompletionResult  {
			private readonly ArrayList destination;
			private readonly bool allFields;
			public CollectUsedNamesResult(ArrayList destination, bool allFields) {
				this.destination = destination;
				this.allFields = allFields;
			}
			public void Add(ICodeCompletionObject ccObject) {
				switch(ccObject.Classification) {
					case CodeCompletionClassification.Field:
						if(this.allFields || (ccObject.Additionals & CodeCompletionAdditionals.Constant) != CodeCompletionAdditionals.None)  {
							destination.Add(ccObject);
						}
						break;
					case CodeCompletionClassification.Property:
					case CodeCompletionClassification.Event:
						destination.Add(ccObject);
						break;
				}
			}
		}
        /// <summary>
        /// Gets all the names that are used in the context of this variable.
        /// </summary>
        /// <returns>An enumeration with the used names in the respective program.</returns>
        public IEnumerable GetUsedNames()
        {
            // Updaters are suspended while the code model is queried and always resumed in the
            // finally block, even if resolution throws.
            AbstractUpdater.SuspendAll();
            try {
                ArrayList collection = new ArrayList();
                IconCode code = IconCode;
                // Parameters and class fields are checked against class members; every other
                // placement is treated as a local.
                if (code is IconMethodHeader || code is IconCodeClassContent) {   //true if variable is method parameter or class variable
                    ICodeCompletionObject classCCObject = null;
                    if (code is IconMethodHeader)   {  //method parameter
                        IconMethodHeader header = (IconMethodHeader) code;
                        if (header.Method.Parent is Class)  {
                            classCCObject = ((Class)header.Method.Parent).CodeCompletionObject;
                        }
                    }
                    if (code is IconCodeClassContent)   {
                        classCCObject = ((IconCodeClassContent)code).Class.CodeCompletionObject;
                    }
                    if(classCCObject != null)  {
                        Resolver resolver = new Resolver(new ResolutionContext(classCCObject));
				        IEnumerable<ObjectResolutionItem> partials = resolver.GetAllPartials(classCCObject, TypeSubstitutionMap.EmptyMap);	
                        
				        // A class field may not take the name of another field; a parameter may.
				        CollectUsedNamesResult collectResult = new CollectUsedNamesResult(collection, code is IconCodeClassContent);

                        // (Method header) Variables defined in class
				        foreach(ObjectResolutionItem objectItem in partials) {
					        ICodeCompletionContainer container = objectItem.Object.Container;
                            container.ListTypeParameters(null, collectResult);
                            container.ListNontypeMembers(null, collectResult);
					        container.ListVariables(null, collectResult);
				        }
                    }

                    // Sibling parameters of the same method are added so two parameters cannot
                    // share a name.
                    if (code is IconMethodHeader) {
                        FormalParameterList parameters = ((IconMethodHeader)code).Method.FormalParameters;
                        foreach (FixedFormalParameter fixedParam in parameters.FixedParameters) {
                            collection.Add(fixedParam);
                        }
                        ArrayFormalParameter arrayParam = parameters.ArrayParameter;
                        if (arrayParam != null) {
                            collection.Add(arrayParam);
                        }
                    }
                } else if(code != null && code.Icons != null) {  //Variable Local
                    ICodeCompletionObject destination = null;
                    TextCoordinates icons;
                    // Coordinates of this icon limit the resolution context to names visible at
                    // that point.
                    if(!BaltieTokenizer.GetCoordinatesOf(code.Icons, this, out icons))  {
                        icons = TextCoordinates.Zero;  //if false is returned, its a variable in library file. search start at 0
                    }
                    
                    CodeNode destinationNode = code.GetUpdaterCodeNode(icons);
                    if(destinationNode != null) {
                        destination = destinationNode.NearestCCObject;
                    }
                    
                    if (destination != null) {
                        destination = Utility.GetResolutionObject(destination);
                    }
                    if (destination != null)  {
                        Resolver resolver = new Resolver(new ResolutionContext(destination, new FixedTextLocation(code.ParentTextLocation, icons)));

                        CollectUsedNamesResult collectResult = new CollectUsedNamesResult(collection, false);

                        ICodeCompletionContainer container = destination.Container;

                        container.ListTypeParameters(null, collectResult);
                        container.ListNontypeMembers(null, collectResult);
                        container.ListVariables(null, collectResult);
                    }
                }
                // Empty when the scope cannot be resolved, which makes every name unique.
                return collection;
            } finally {
                AbstractUpdater.ResumeAll();
            }
        }
    }
}
