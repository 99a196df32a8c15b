/*
 * Icon command for a method header: it finds the IconMethod two owners up, exposes that method's
 * Name and Type, and raises its own change event whenever either of them changes. Method resolves
 * the link lazily, and the Name_Changed handler is hooked wherever the link is made: in the
 * constructor, in the Method getter or in Clone. GetUsedNames collects the names visible in the
 * containing class through the code completion resolver. IsUniqueName checks a candidate
 * identifier against such a collection, against the class name and against the current language's
 * identifier rules.
 */
namespace MELMEREN.Baltie4.IconCode {
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using MELMEREN.Localization;
	using MELMEREN.SourceCode;
    using MELMEREN.SourceCode.Languages;
    using MELMEREN.SourceCode.ReflectedData;
    using MELMEREN.SourceCode.UserData;

	using ICodeCompletionResult = MELMEREN.CodeCompletion.ICodeCompletionResult;
	using Resolver = MELMEREN.CodeCompletion.Resolver;
	using ICodeCompletionObject = MELMEREN.CodeCompletion.ICodeCompletionObject;
	using ICodeCompletionContainer = MELMEREN.CodeCompletion.ICodeCompletionContainer;
	using ObjectResolutionItem = MELMEREN.CodeCompletion.ObjectResolutionItem;
	using TypeSubstitutionMap = MELMEREN.CodeCompletion.TypeSubstitutionMap;
	using CodeCompletionClassification = MELMEREN.CodeCompletion.CodeCompletionClassification;
	using CCUtility = MELMEREN.CodeCompletion.Utility;
	using ResolutionContext = MELMEREN.CodeCompletion.ResolutionContext;
	using StringValue = MELMEREN.SourceCode.UserData.StringValue;
	using DataObject = MELMEREN.SourceCode.UserData.DataObject;
	using Class = MELMEREN.SourceCode.UserData.Class;
	using TypeReference = MELMEREN.SourceCode.ReflectedData.TypeReference;

	/// <summary>
	/// Source code method header.
	/// </summary>
	[Serializable]
	public class SourceCodeMethodHeaderCommand : IconCommand, IHasUserImage, ITypedCommand {
		/// <summary>
		/// Cached method, null until resolved; handlers are attached to its Name and Type at the
		/// same moment it is set.
		/// </summary>
		private IconMethod method;
		
		/// <summary>
		/// The underlying method if any.
		/// </summary>
		public IconMethod Method {
			get {
				// While resolution fails the getter returns null without caching, so it tries
				// again on the next call; it fails when Owner is null or when Owner.Owner is not
				// an IconMethod.
				if (method == null) {
					if (Owner == null) {
						return null;
					}
					method = Owner.Owner as IconMethod;
					if (method == null) {
						return null;
					}
					// The handlers are hooked only when the cache is filled, so repeated reads add
					// no duplicate handlers.
					method.Name.ValueChanged += new ChangeEventHandler(Name_Changed);
					method.Type.ValueChanged += new ChangeEventHandler(Name_Changed);
				}
				return method;
			}
		}

		public override object UnderlyingObject {
			get {
				// A base value equal to the command itself is replaced by the method on first
				// read, so callers see the method rather than the header.
				if (base.UnderlyingObject == this) {
					base.UnderlyingObject = this.Method;
				}
				return base.UnderlyingObject;
			}
			set {
				base.UnderlyingObject = value;
			}
		}

		public override bool IsCommandSupported(Template template) {
			if (template == null) {
				throw new ArgumentNullException("template");
			}
			return true;
		}

		public override IconCommand Clone() {
			SourceCodeMethodHeaderCommand clone = (SourceCodeMethodHeaderCommand) base.Clone();
			// Clone custom stuff
			clone.method = this.method;
			if (clone.method != null) {
				clone.method.Name.ValueChanged += new ChangeEventHandler(clone.Name_Changed);
				clone.method.Type.ValueChanged += new ChangeEventHandler(clone.Name_Changed);
			}
			// Only the image text is assigned, and the step is skipped when the clone has no
			// userImage.
			if (clone.userImage != null) {
				clone.userImage.Value = this.userImage.Value;
			}
			return clone;
		}
		
        /// <summary>
        /// Does not create userImage; Initialize, which takes the same loader info, creates it.
        /// </summary>
        protected SourceCodeMethodHeaderCommand(XmlLoaderInfo info) : base(info) {
        }

		public SourceCodeMethodHeaderCommand() : base() {
			userImage = new StringValue(this, string.Empty);
			userImage.SetFlag(DataObject.IsGeneratedFlagObject, true);
		}

		/// <summary>
		/// Subscribes the same handler as the Method getter, and a later read of Method finds the
		/// cache filled, so it does not subscribe again.
		/// </summary>
		public SourceCodeMethodHeaderCommand(IconMethod method) : this() {
			this.method = method;
			if (method != null) {
				this.method.Type.ValueChanged += new ChangeEventHandler(Name_Changed);
				this.method.Name.ValueChanged += new ChangeEventHandler(Name_Changed);
			}
		}

		protected internal override void Initialize(XmlLoaderInfo info) {
			userImage = new StringValue(this, string.Empty);
			userImage.SetFlag(DataObject.IsGeneratedFlagObject, true);
		}

		private StringValue userImage;

		public StringValue UserImage {
			get {
				return userImage;
			}
		}
		
		/// <summary>
		/// Outside design mode the tooltip is the localized text for ToolTipBaseKey plus
		/// ".ToolTip.Editable". It receives the escaped Type and Name joined by a space and made
		/// bold; for a method of type void named Run, that argument is built from "void Run".
		/// </summary>
		public override string ToolTip {
			get {
				if (this.DesignMode) {
					return base.ToolTip;
				}
				
				// Create use text
				return LocalizationManager.GetString(this.ToolTipBaseKey + ".ToolTip.Editable", this.MakeBoldTooltip(this.MakeToolTipSafeString(this.Type.Value) + " "  + this.MakeToolTipSafeString(this.Name.Value)));
			}
		}

		public IStringValue Type {
			get {
				if (this.Method == null) {
					// With no method, the header reports void as its type here and an empty value
					// from Name.
					return TypeReference.FromSystemType(typeof(void)).StringValue;
				}
				return this.Method.Type.StringValue;
			}
		}

		public IStringValue Name {
			get {
				if (this.Method == null) {
					return StringValue.EmptyValue;
				}
				return this.Method.Name;
			}
		}

		/// <summary>
		/// Requires a resolved Method whose Parent is a Class. Each partial declaration of the
		/// containing class is visited, and its type parameters, nested types and other members are
		/// fed to CollectUsedNamesResult. The list comes back empty when the class has no code
		/// completion object.
		/// </summary>
		public IEnumerable GetUsedNames() {
			ArrayList results = new ArrayList();
			MethodBase member = this.Method;
			ICodeCompletionObject resolvedContainer = ((Class) member.Parent).CodeCompletionObject;
			if (resolvedContainer != null) {
				// Resolve members
				Resolver resolver = new Resolver(new ResolutionContext(resolvedContainer));
				IEnumerable<ObjectResolutionItem> partials = resolver.GetAllPartials(resolvedContainer, TypeSubstitutionMap.EmptyMap);
				CollectUsedNamesResult destination = new CollectUsedNamesResult(results);
				foreach (ObjectResolutionItem partialClass in partials) {
					ICodeCompletionContainer immediateBase = partialClass.Object.Container;
					immediateBase.ListTypeParameters(null, destination);
					immediateBase.ListTypes(null, destination);
					immediateBase.ListNontypeMembers(null, destination);
				}
			}
			return results;
		}
		
		/// <summary>
		/// Adds code completion objects to the caller's list, keeping variables, properties,
		/// fields, methods, type parameters and anything CCUtility reports as a type declaration;
		/// all other kinds are dropped.
		/// </summary>
		private class CollectUsedNamesResult :
			ICodeCompletionResult {
			private readonly System.Collections.ArrayList destination;

			public CollectUsedNamesResult(System.Collections.ArrayList destination) {
				this.destination = destination;
			}

			public void Add(ICodeCompletionObject ccObject) {
				CodeCompletionClassification classification = ccObject.Classification;
				switch (classification) {
					case CodeCompletionClassification.Variable:
					case CodeCompletionClassification.Property:
					case CodeCompletionClassification.Field:
					case CodeCompletionClassification.Method:
					case CodeCompletionClassification.TypeParameter:
						this.destination.Add(ccObject);
						break;
					default:
						if (CCUtility.IsTypeDeclaration(classification)) {
							this.destination.Add(ccObject);
						}
						break;
				}
			}
		}

		public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings) {
			if (!base.Matchs(iconCommand, settings)) {
				return false;
			}
			if (settings.MatchIconTypeOnly) {
				return true;
			}
			// Names compare case-insensitively when MatchCase is false, so Run and run match then;
			// the cast requires the other command to be of this class.
			return string.Compare(this.Name.Value, ((SourceCodeMethodHeaderCommand) iconCommand).Name.Value, !settings.MatchCase) == 0;
		}
		
		public bool IsUniqueName(string identifier) {
			return this.IsUniqueName(identifier, null);
		}
		/// <summary>
		/// With no parent, every identifier is accepted, even an invalid one. Otherwise the
		/// identifier is rejected if it equals the parent's name, is invalid in the current
		/// language, or equals the name of an object in names; nested enumerables are searched
		/// recursively and comparisons are case-sensitive. Objects whose underlying object is this
		/// header's are skipped, so the method's own entry, say Run, does not mark Run as taken.
		/// </summary>
		public bool IsUniqueName(string identifier, IEnumerable names) {
			if (this.Method.Parent == null) {
				return true;
			}
			// The parent must implement IHasName, or the cast throws.
			if (identifier == ((IHasName) this.Method.Parent).Name.Value) {
				return false;
			}
			if (!LanguageManager.CurrentLanguage.ValidateIdentifierName(identifier)) {
				return false;
			}
			if (names != null) {
				foreach (object obj in names) {
				ICodeCompletionObject ccObject = obj as ICodeCompletionObject;
				if (ccObject != null && ccObject.UnderlyingObject != this.UnderlyingObject) {
					if (identifier == ccObject.Name) {
						return false;
					}
				}
					IEnumerable enumer = obj as IEnumerable;
					if (enumer != null) {
						if (!this.IsUniqueName(identifier, enumer)) {
							return false;
						}
					}
				}
			}
			return true;
		}
		public string ScopeToolTipName {
			get {
				return "Method";
			}
		}

		/// <summary>
		/// Forwards a change to the method's name or type as a change of the header itself.
		/// </summary>
		private void Name_Changed(object sender, ChangeEventArgs e) {
			this.OnChanged(e);
		}
	}
}
