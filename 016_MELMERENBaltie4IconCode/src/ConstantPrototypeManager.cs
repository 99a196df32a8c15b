/*
 * Keeps a process-wide registry of constant prototypes, filled from an embedded XML resource when
 * the class is first used. Prototypes are indexed by name in a hashtable and kept in load order in
 * a list for enumeration and category queries. Each prototype describes an icon's look and builds
 * a localized description of its value: GetStaticValue resolves code-reference text against the
 * current project's references, and the GetValue overloads read the named static member into a
 * value, a type string and an error state. ConstantPrototypeValue wraps a prototype as an editable
 * value that raises change events.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

using System.Windows.Forms;

using System.Xml;
using System.Xml.Serialization;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.Languages;
using MELMEREN.CodeCompletion.XmlDoc;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode {
	using MELMEREN.SourceCode.ReflectedData;
	using GeneralValue = MELMEREN.SourceCode.UserData.GeneralValue;
	using DataObject = MELMEREN.SourceCode.UserData.DataObject;

	[Serializable]
	public class ConstantPrototypeManager {
		#region Index
		/// <summary>
		/// The table is filled before the list, so a duplicate PrototypeName makes Hashtable.Add
		/// throw before the list grows, and both keep the same entries.
		/// </summary>
		static Hashtable table;
		/// <summary>
		/// Preserves load order, which enumeration and GetConstantsForSubCategory follow.
		/// </summary>
		static List<ConstantPrototype> list;
		#endregion

		static ConstantPrototypeManager() {
			table = new Hashtable();
			list  = new List<ConstantPrototype>();
			// Runs once before first use; an exception while reading the resource surfaces as a
			// type initialization failure on every later access.
			LoadConstantPrototype(Assembly.GetExecutingAssembly().GetManifestResourceStream("MELMEREN.Baltie4.IconCode.Templates.Constants.xml"));
		}

		public static ConstantPrototype GetConstantPrototype(string name) {
			// A null name gives null instead of a Hashtable exception, and an unknown name also
			// gives null because the indexer returns null for missing keys.
			if(name==null) return null;
			return (ConstantPrototype) table[name];
		}
		public static void AddConstantPrototype(ConstantPrototype prototype) {
			// add to index
			table.Add(prototype.PrototypeName, prototype);
			list.Add(prototype);
		}
		public static int Count     { get { return table.Count;      } }
		/// <summary>
		/// Each read hands out a new enumerator over the list; adding a prototype during
		/// enumeration invalidates it.
		/// </summary>
		public static IEnumerator GetEnumerator { get { return list.GetEnumerator(); } }


		/// <summary>
		/// Every prototype's data sits in the attributes of a ConstantPrototype element. Loading
		/// stops at the first node that is not such an element.
		/// </summary>
		private static void LoadConstantPrototype(Stream inStream) {
			#region readIconTemplate.open the file
			XmlTextReader reader = new XmlTextReader(inStream);
			reader.WhitespaceHandling = WhitespaceHandling.None;

			// Consumes the root start tag and one nested container start tag; a file without two
			// nested start tags makes ReadStartElement throw.
			reader.ReadStartElement();
			reader.ReadStartElement();
			#endregion
			#region readIcons
			// Moves onto the first child, which the loop expects to be a ConstantPrototype
			// element.
			reader.Read();
			while(reader.NodeType==XmlNodeType.Element && reader.Name=="ConstantPrototype") {
				// read the attributes of an icon
				int AttributeCount = reader.AttributeCount;
				ConstantPrototype __iconFormat = new ConstantPrototype();
				// Attributes are visited by position, the first through MoveToFirstAttribute and
				// each later one through MoveToNextAttribute.
				for(int i=0; i < AttributeCount; i++) {
					if(i==0) reader.MoveToFirstAttribute();
					else     reader.MoveToNextAttribute();

					string val = reader.Value;
					switch(reader.Name) {
					case "ConstraintTemplateCategory":
						// Semicolon-separated tokens are replaced in place by Template constants,
						// so "2D;Console" becomes TwoDCategory and ConsoleCategory.
						__iconFormat.ConstraintTemplateCategory = val.Split(';');
						if( __iconFormat.ConstraintTemplateCategory.Length == 0 ) __iconFormat.ConstraintTemplateCategory = null;
						else for(int j=0; j < __iconFormat.ConstraintTemplateCategory.Length; j++) {
								switch(__iconFormat.ConstraintTemplateCategory[j]) {
								case "2D":   __iconFormat.ConstraintTemplateCategory[j] = Template.TwoDCategory;     break;
								case "3D":   __iconFormat.ConstraintTemplateCategory[j] = Template.ThreeDCategory;   break;
								case "Console": __iconFormat.ConstraintTemplateCategory[j] = Template.ConsoleCategory; break;
								case "HTML": __iconFormat.ConstraintTemplateCategory[j] = Template.HTMLCategory;       break;
								case "Windows":__iconFormat.ConstraintTemplateCategory[j] = Template.WindowsCategory;break;
								// An unknown token is reported through the thread-exception
								// handler with the whole attribute value and left as it is;
								// continue moves to the next token.
								default: Application.OnThreadException(new NotSupportedException(val));                continue;
								}
							}
						break;
					case "IsCrefSyntax":
						__iconFormat.IsCrefSyntax= XmlConvert.ToBoolean(val);
						break;
					case "ToolTip":
						__iconFormat.ToolTip     = val;
						break;
					case "Type":
						__iconFormat.Type        = val;
						break;
					case "Category":
						__iconFormat.Category    = val;
						break;
					case "SubCategory":
						__iconFormat.SubCategory = val;
						break;
					case "PrototypeName":
						__iconFormat.PrototypeName = val;
						break;
					case "TextCode":
						__iconFormat.TextCode    = val;
						break;
					case "ImageIndex":
						__iconFormat.ImageIndex  = XmlConvert.ToInt32(val);
						break;
					case "StandardBackground":
						__iconFormat.StandardBackground= XmlConvert.ToBoolean(val);
						break;
					case "BackgroundColorR":
						__iconFormat.BackgroundColorR  = XmlConvert.ToInt32(val);
						break;
					case "BackgroundColorG":
						__iconFormat.BackgroundColorG  = XmlConvert.ToInt32(val);
						break;
					case "BackgroundColorB":
						__iconFormat.BackgroundColorB  = XmlConvert.ToInt32(val);
						break;
					case "ForeColor":
						string[] rgb = val.Split(',');
						// Expects decimal "R,G,B", for example "0,128,255". Fewer than three parts
						// throws IndexOutOfRangeException, and a component outside 0 to 255 makes
						// FromArgb throw.
						__iconFormat.ForeColor = Color.FromArgb(XmlConvert.ToInt32(rgb[0]), XmlConvert.ToInt32(rgb[1]), XmlConvert.ToInt32(rgb[2]));
						break;
					// Any unrecognized attribute aborts loading and names the attribute.
					default: throw new NotImplementedException(reader.Name);
					}
				}
				// After registering, the reader skips end tags and text up to the next element or
				// the end of input; either ends the loop unless that element is another
				// ConstantPrototype.
				AddConstantPrototype(__iconFormat);
				while(reader.Read()) if(reader.NodeType==XmlNodeType.Element) break;
			}
			#endregion
			#region close
			reader.Close();
			#endregion
		}
		/// <summary>
		/// Linear scan in load order. Category and subcategory must both match by string equality,
		/// and an empty array comes back when nothing matches.
		/// </summary>
		public static ConstantPrototype[] GetConstantsForSubCategory(string category, string subCategory) {
			List<ConstantPrototype> subList = new List<ConstantPrototype>();
			foreach(ConstantPrototype iconFormat in list) {
				if(iconFormat.SubCategory!=subCategory || iconFormat.Category!=category) continue;
				subList.Add(iconFormat);
			}
			return subList.ToArray();
		}
		public class ConstantPrototypeValue : GeneralValue {
			protected ConstantPrototype val;
			public ConstantPrototypeValue(DataObject owner, ConstantPrototype value) : base(owner) {
				val = value;
			}
			/// <summary>
			/// The untyped setter casts, so a non-prototype object throws InvalidCastException
			/// while null is accepted.
			/// </summary>
			public override object UntypedValue { get { return Value; } set { Value = (ConstantPrototype)value; } }
			public override Type ValueType { get { return typeof(ConstantPrototype); } }
			public ConstantPrototype Value {
				get { return val; }
				set {
					// Comparison and assignment are locked together, but the getter reads without
					// the lock.
					lock(this) {
						// Reference comparison means reassigning the same instance raises no
						// event, while a different instance with equal fields does.
						if(!ReferenceEquals(value, val)) {
							val = value;
							OnValueChanged(new ChangeEventArgs(this));
						}
					}
				}
			}
		}

		[Serializable]
		public class ConstantPrototype {
			#region Index
			public string ToolTip          = string.Empty;

			public string Type             = string.Empty;
			/// <summary>
			/// Prototypes whose XML omits Category fall under "General".
			/// </summary>
			public string Category         = "General";
			public string SubCategory      = string.Empty;
			public string PrototypeName    = string.Empty;

			public string TextCode         = string.Empty;
			
			/// <summary>
			/// Stays -1 when the XML gives no ImageIndex.
			/// </summary>
			public int    ImageIndex       = -1;

			/// <summary>
			/// -1 in any component means no background colour; see BackgroundColor.
			/// </summary>
			public int    BackgroundColorR = -1;
			public int    BackgroundColorG = -1;
			public int    BackgroundColorB = -1;
			public Color  ForeColor = Color.Empty;

			public static readonly Color RecoloredForegroundColor = Color.FromArgb(0, 0, 255);

			/// <summary>
			/// Stays null when the XML has no ConstraintTemplateCategory attribute.
			/// </summary>
			public string[] ConstraintTemplateCategory = null;
			public bool  StandardBackground  = false;
			#endregion
			
			/// <summary>
			/// Selects between resolving the text as a code reference and treating the constant as
			/// known only at run time.
			/// </summary>
			public bool  IsCrefSyntax        = false;

			private static ILanguageFormatter Formatter {
				get {
					// A new formatter is created for the current language on every access.
					return LanguageManager.CurrentLanguage.CreateFormatter();
				}
			}
			/// <summary>
			/// Gets the value and state from GetStaticValue, formats it, then maps the final state
			/// to a localized string. If the formatter cannot handle a value, the template code or
			/// TextCode is shown instead. The formatting branches may downgrade the state to
			/// NoStringRepresentation.
			/// </summary>
			public string CreateFormattedValue() {
				EvaluationErrorState errorState;
				string type;
				string formattedValue = null;
				ILanguageFormatter formatter = Formatter;

				bool isDirectValue;
				object value = GetStaticValue(out errorState, out type, out isDirectValue);

				// isDirectValue is true only for "$:" text, where the value is already the text
				// after the prefix and is shown verbatim.
				if(IsCrefSyntax && isDirectValue!=false) {
					formattedValue = value.ToString();
				}
				else if(errorState==EvaluationErrorState.Success)	{
					if(formatter.CanFormatValue(value)) {
						formattedValue = formatter.FormatValue(value);
						// For enum values, " = " and the underlying integral value are appended,
						// and the enum's [Flags] marking is passed to the formatter.
						if(value!=null && value.GetType().IsSubclassOf(typeof(Enum))) {
							bool hasFlagsAttribute = value.GetType().IsDefined(typeof(FlagsAttribute), false);
							formattedValue += " = " + formatter.FormatValue(Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())), hasFlagsAttribute);
						}
					}
					else {
						// When the project service is present, code specific to the current
						// template replaces TextCode whenever a template is current.
						IIconCodeProjectService service = (IIconCodeProjectService) XServiceManager.Services[typeof(IIconCodeProjectService)];
						if(service != null) {
							formattedValue = TextCode;
							if(service.CurrentTemplate != null) {
								formattedValue = service.CurrentTemplate.GetTemplateSpecificCode(PrototypeName);
							}
							if(IsCrefSyntax) {
								// For code-reference text the first two characters are dropped, so
								// "F:Ns.T.Field" becomes "Ns.T.Field".
								if(formattedValue!=null && formattedValue.Length > 2) {
									formattedValue = formattedValue.Substring(2);
								}
								else {
									// Null text or text of two characters or fewer has nothing
									// left to show.
									errorState = EvaluationErrorState.NoStringRepresentation;
								}
							}
						}
						else {
							errorState = EvaluationErrorState.NoStringRepresentation;
						}
					}
				}

				switch(errorState) {
				case EvaluationErrorState.NoFound:
					return Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype.NoFoundString");
				case EvaluationErrorState.NoStringRepresentation:
					return Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype.NoStringRepresentationString", type);
				case EvaluationErrorState.RuntimeValueOnly:
					return Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype.RuntimeValueOnlyString", type);
				case EvaluationErrorState.Success:
					// A null or empty type selects the resource that omits the type.
					if(type==null || type.Length==0) {
						return Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype.SuccessStringNoType", formattedValue);
					}
					return Localization.LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.ConstantPrototypeManager.ConstantPrototype.SuccessString", formattedValue, type);
				default:
					// Reached only for a value outside the four declared states.
					throw new InvalidOperationException(errorState.ToString());
				}
			}
			public enum EvaluationErrorState {
				Success,
				NoFound,
				RuntimeValueOnly,
				NoStringRepresentation,
			}
			/// <summary>
			/// Only code-reference prototypes can produce a value at design time; all others return
			/// null with RuntimeValueOnly and at most a type label. For code references, text that
			/// resolves to a method, property, field or enum member is read by the matching
			/// GetValue overload. When the service is missing, nothing resolves, or the result is
			/// another kind, the result is NoFound with a null type.
			/// </summary>
			public object GetStaticValue(out EvaluationErrorState state, out string type, out bool directValue) {
				directValue = false;
				if(IsCrefSyntax) {
					IIconCodeProjectService service = (IIconCodeProjectService) XServiceManager.Services[typeof(IIconCodeProjectService)];
					if(service != null) {
						string text = null;
						if(service.CurrentTemplate != null) {
							text = service.CurrentTemplate.GetTemplateSpecificCode(PrototypeName);
						}
						// Falls back to TextCode when there is no template or it supplies no code.
						if(text==null) {
							text = TextCode;
						}
						// For example "$:42" returns "42" with Success and Type as the type; "$:"
						// alone is too short and goes on to resolution.
						if(text.Length > 2 && text.StartsWith("$:")) {
							type		= Type;
							state		= EvaluationErrorState.Success;
							directValue = true;
							return text.Substring(2);
						}

						List<ICodeCompletionObject> databases = new List<ICodeCompletionObject>();

						// CurrentProject must be set here, since its references and active
						// configuration are read without a null check.
						CodeCompletionUtilities.ToCompilationUnits(service.CurrentProject.References, databases);
						
						if(!service.CurrentProject.ActiveConfiguration.DoNotUseMscorlib) {

							// Adds the code-completion root of the assembly that defines
							// System.Object unless the active configuration opts out.
							IRootNamespace root = MELMEREN.SourceCode.ReflectedData.RootNamespaceCache.GetRootNamespace(typeof(Object).Assembly.GetName());
							if(root!=null) {
								ICodeCompletionObject database = root.CodeCompletionRoot;
								if(database!=null) {
									databases.Add(database);
								}
							}
						}

						XmlCrefResolver resolver = new XmlCrefResolver(databases.ToArray());
						ICodeCompletionObjectResolution resolution = resolver.Resolve(text);
						// An empty resolution, or one whose matches are classified inconsistently,
						// counts as not found.
						if(resolution!=null && resolution.Count>0 && resolution.IsClassificationConsistent) {
							object underlyingObject = resolution.Representant.Object.UnderlyingObject;
							if(underlyingObject is Method) {
								return GetValue((Method)underlyingObject, out state, out type);
							}
							if(underlyingObject is Property) {
								return GetValue((Property)underlyingObject, out state, out type);
							}
							if(underlyingObject is Field) {
								return GetValue((Field)underlyingObject, out state, out type);
							}
							if(underlyingObject is EnumerationMember) {
								return GetValue((EnumerationMember)underlyingObject, out state, out type);
							}
						}
					}
					type  = null;
					state = EvaluationErrorState.NoFound;
				}
				else {
					// Non-reference constants report Type, using the language's own spelling when
					// it names a built-in type.
					if(Type!=null && Type.Length>0) {
						ITypeReference builtinType = LanguageManager.CurrentLanguage.BuiltinTypes.GetBuiltinTypeFromSystemType(Type);
						type = (builtinType==null) ? Type : LanguageManager.CurrentLanguage.FormatType(builtinType.Value);
					}
					else {
						type = null;
					}
					state = EvaluationErrorState.RuntimeValueOnly;
				}
				return null;
			}
			/// <summary>
			/// The type is set before the scope check, so callers get it even when no value can be
			/// read. Instance methods cannot be evaluated without an object. Static ones are
			/// invoked with no arguments, and any exception becomes RuntimeValueOnly.
			/// </summary>
			private object GetValue(Method method, out EvaluationErrorState state, out string type) {
				if(method == null) {
					throw new ArgumentNullException("method");
				}
				type = LanguageManager.CurrentLanguage.FormatType(method.Type.Value);
				if(method.Scope.Value == MemberScope.Instance) {
					state = EvaluationErrorState.RuntimeValueOnly;
					return null;
				}
				try {
					object value = method.Invoke(null, new object[0]);
					state = EvaluationErrorState.Success;
					return value;
				}
				catch(Exception ) {
					
				}
				state = EvaluationErrorState.RuntimeValueOnly;
				return null;
			}
			/// <summary>
			/// Same scheme as the method overload: an instance property gives RuntimeValueOnly, a
			/// static one is invoked with no arguments, and any exception becomes RuntimeValueOnly.
			/// </summary>
			private object GetValue(Property property, out EvaluationErrorState state, out string type) {
				if(property == null) {
					throw new ArgumentNullException("property");
				}
				type = LanguageManager.CurrentLanguage.FormatType(property.Type.Value);
				if(property.Scope.Value == MemberScope.Instance) {
					state = EvaluationErrorState.RuntimeValueOnly;
					return null;
				}
				
				try {
					object value = property.Invoke(null, new object[0]);
					state = EvaluationErrorState.Success;
					return value;
				}
				catch(Exception) {
					state = EvaluationErrorState.RuntimeValueOnly;
				}
				return null;
			}
			/// <summary>
			/// Reports the enumeration's FullName instead of a language-formatted type, and turns a
			/// failing NativeValue read into RuntimeValueOnly.
			/// </summary>
			private object GetValue(EnumerationMember enumerationMember, out EvaluationErrorState state, out string type) {
				if(enumerationMember == null) {
					throw new ArgumentNullException("enumerationMember");
				}
				type = enumerationMember.Enumeration.FullName;
				try {
					object value = enumerationMember.NativeValue;
					state = EvaluationErrorState.Success;
					return value;
				}
				catch(Exception) {
					state = EvaluationErrorState.RuntimeValueOnly;
				}
				return null;
			}
			/// <summary>
			/// A static field also needs a native static value; otherwise, or when reading it
			/// throws, the result is RuntimeValueOnly.
			/// </summary>
			private object GetValue(Field field, out EvaluationErrorState state, out string type) {
				if(field == null) {
					throw new ArgumentNullException("field");
				}
				type = LanguageManager.CurrentLanguage.FormatType(field.Type.Value);
				if(field.Scope.Value == MemberScope.Instance) {
					state = EvaluationErrorState.RuntimeValueOnly;
					return null;
				}
				try {
					if(!field.IsNativeStaticValue) {
						state = EvaluationErrorState.RuntimeValueOnly;
						return null;
					}
					object value = field.NativeStaticValue;
					state = EvaluationErrorState.Success;
					return value;
				}
				catch(Exception ) {
					state = EvaluationErrorState.RuntimeValueOnly;
				}
				return null;
			}
			public Color BackgroundColor { 
				get {
					// Any negative component gives Transparent, so R=255, G=-1, B=0 is
					// transparent; a component above 255 makes FromArgb throw.
					if(BackgroundColorR<0 || BackgroundColorG<0 || BackgroundColorB<0) return Color.Transparent;
					return Color.FromArgb(BackgroundColorR, BackgroundColorG, BackgroundColorB);
				}
			}
		}
		#region Prototypes
		[Serializable]
		public class Prototypes {
			#region Constructor
			public Prototypes() {
			}
			
			public ConstantPrototype[] ConstantPrototypes;
			#endregion
		}
		#endregion
	}
}
