/*
 * Builds a project class whose body comes from an icon program. It holds a template name, a
 * placement name, characters, image overrides, an icon content and a DirectClassContent member.
 * PerformGeneration writes one private field for each character whose Occurrence is above zero,
 * then, if there are icons, passes iconContent to the code generator it creates.
 * PerformGeneratedBodyGeneration fills the bodies of InitializeInstance and InitializeBalties from
 * the same characters. Template is looked up from the template name on first use and cached until
 * the name's Changed event clears it. Code completion adds the extension node's members, the
 * updater's members and one field entry per used character.
 */
using System;
using System.ComponentModel;

using MELMEREN.XUtility;
using MELMEREN.Parser;

using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Project;
using MELMEREN.SourceCode.Languages;

using MELMEREN.CodeCompletion;
using MELMEREN.Localization;
using MELMEREN.IDE;

using MELMEREN.CSharpParser;

namespace MELMEREN.Baltie4.IconCode
{
	[XMLElement(200, "iconContent", "IconMethodHeader", Optional=true)]
	[XMLAttribute("template", "Template", Default="Baltie 3D Application", SaveDefaultValue=true)]
	[XMLAttribute("placementName", "PlacementName", Default="")]
	[XMLCollection(11, "characters", "Characters", typeof(AbstractCharacter))]
	public class IconCodeClass : Class, ICustomClassGenerator, IHasCharacters
	{
		/// <summary>
		/// Both constructors create this collection through InitializeCollection, so it is non-null
		/// after construction.
		/// </summary>
		[XMLNameOverride(typeof(UserImageOverride), "UserImageOverride")]
		protected UserImageOverrideCollection imageOverrides;
		public UserImageOverrideCollection UserImageOverrides
		{
			get { return imageOverrides; }
		}


		protected DirectClassContent directClassContent;
		protected IconCodeClassContent iconContent;
		protected StringValue template;
		protected StringValue placementName;
		
		/// <summary>
		/// Cache for the template found by name; template_Changed sets it back to null so the next
		/// Template read looks the name up again.
		/// </summary>
		private Template currentTemplate;
		
		public Template Template
		{
			get
			{
				// A failed lookup is not cached, so while the name is unknown every read throws
				// ApplicationException.
				if (currentTemplate == null)
				{
					currentTemplate = TemplateManager.TemplateFromName(template.Value);
					if (currentTemplate == null)
						throw new ApplicationException("Cannot find template '"+template.Value+"'");
				}
				return currentTemplate;
			}
		}
		
		/// <summary>
		/// Goes through Template, so it throws the same ApplicationException when the template name
		/// cannot be found.
		/// </summary>
		public string TemplateCategory 
		{
			get { return Template.Category; }
		}
		
		public StringValue TemplateName
		{
			get { return template; }
		}
		
		public StringValue PlacementName
		{
			get { return placementName; }
		}

		/// <summary>
		/// Returns the first DirectClassContent among Members and caches it. If there is none, it
		/// creates an empty one and adds it to Members, so reading this property can change
		/// Members.
		/// </summary>
		public DirectClassContent DirectClassContent
		{
			get
			{
				if (directClassContent == null)
				{
					foreach (TypeMember member in Members)
						if (member is DirectClassContent)
						{
							directClassContent = member as DirectClassContent;
							break;
						}
				}

				if (directClassContent == null)
				{
					directClassContent = new DirectClassContent(this, String.Empty);
					Members.Add(directClassContent);
				}
				
				return directClassContent;
			}
		}
		
		public IconCodeClassContent IconContent
		{
			get { return iconContent; }
		}
		
		/// <summary>
		/// Subscribes to the template value's changes before anything reads Template, and adds an
		/// empty DirectClassContent that the DirectClassContent getter then finds in its cache.
		/// </summary>
		public IconCodeClass(LanguageEntity owner, string template, string name, ClassStereotype clsType, MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance)
			: base(owner, name, clsType, access, hidingAllowed, baseType, inheritance)
		{
			this.template = new StringValue(this, template);
			this.template.Changed += new ChangeEventHandler(template_Changed);

			placementName = new StringValue(this, String.Empty);

			iconContent = new IconCodeClassContent(this);
			
			directClassContent = new DirectClassContent(this, String.Empty);
			Members.Add(directClassContent);
			
			InitializeExtensionCodeNodes();
			
			InitializeCollection();
		}
		
		protected virtual void InitializeNameOverrides()
		{
		}
		
		/// <summary>
		/// Completes an instance built from XmlLoaderInfo. The Xml constructor neither creates
		/// iconContent nor subscribes to template changes, so both happen here. Without the
		/// subscription, a renamed template would leave a stale cached Template.
		/// </summary>
		protected internal override void Initialize(XmlLoaderInfo info)
		{
			if (iconContent == null)
				iconContent = new IconCodeClassContent(this);
			
			this.template.Changed += new ChangeEventHandler(template_Changed);
			
			OnChanged(new ChangeEventArgs(this));
		}

		/// <summary>
		/// Both constructors call this, so characters and imageOverrides always exist. The virtual
		/// InitializeNameOverrides hook runs last, after both collections are in place.
		/// </summary>
		private void InitializeCollection()
		{
			imageOverrides = new UserImageOverrideCollection(this);
			characters = new CharacterCollection(this);

			InitializeNameOverrides();
		}

		// Xml constructor
		protected IconCodeClass(XmlLoaderInfo info)
			: base(info)
		{
			InitializeExtensionCodeNodes();			
			InitializeCollection();
		}	
		
		
		
		/// <summary>
		/// The characters the icon program can use; the overrides give the four character types
		/// short XML element names. Generation and code completion only use entries whose
		/// Occurrence is above zero.
		/// </summary>
		[XMLNameOverride(typeof(Baltie3DCharacter), "Baltie3D")]
		[XMLNameOverride(typeof(VicariousBaltie3DCharacter), "VicariousBaltie3D")]
		[XMLNameOverride(typeof(VicariousBaltie2DCharacter), "VicariousBaltie2D")]
		[XMLNameOverride(typeof(Baltie2DCharacter), "Baltie2D")]
		protected CharacterCollection characters;

		
		/// <summary>
		/// Dispatches by method name. Only InitializeInstance and InitializeBalties get a generated
		/// body; for any other method nothing is written.
		/// </summary>
		public virtual void PerformGeneratedBodyGeneration(IMethod method, IContainerGenerator containerGenerator, GeneratorWriter writer, ICode graph, ParserErrorHandler parserErrorHandler)
		{
			if (method.Name.Value == "InitializeInstance")
				GenerateInitializeInstance(method, writer);
			else if (method.Name.Value == "InitializeBalties")
				GenerateInitializeBalties(method, writer);
		}
		
		/// <summary>
		/// Writes the initialization code of each used character and skips characters whose code is
		/// an empty string.
		/// </summary>
		protected virtual void GenerateInitializeBalties(IMethod method, GeneratorWriter writer)
		{
			foreach (AbstractCharacter character in characters)
				if (character.Occurrence > 0)
				{
					string results = character.GenerateInitializeCode();
					if (results.Length != 0)
						writer.WriteLine(results);
				}
		}
		
		/// <summary>
		/// The break limits output to one PrepareBaltieSprite line however many characters are
		/// used; with no used character the body stays empty.
		/// </summary>
		protected virtual void GenerateInitializeInstance(IMethod method, GeneratorWriter writer)
		{
			foreach (AbstractCharacter character in characters)
				if (character.Occurrence > 0)
				{
					writer.WriteLine("this.PrepareBaltieSprite();");
					break;
				}
		}
		
		/// <summary>
		/// Overload that passes null for both the command manager and the command list.
		/// </summary>
		public void RemapCharacters(IIconCodeEnumerable enumerator, CharacterMap remap)
		{
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");
			if (remap == null)
				throw new ArgumentNullException("remap");

			RemapCharacters(enumerator, remap, null, null);
		}
		
		/// <summary>
		/// Visits every icon from the enumerator. Only a CharacterCommand whose CanChangeCharacter
		/// is true remaps its characters through remap; null entries and other commands are
		/// skipped. notify and list are passed on unchanged.
		/// </summary>
		public void RemapCharacters(IIconCodeEnumerable enumerator, CharacterMap remap, CommandManager notify, CommandManager.CommandCollection list)
		{
			if (enumerator == null)
				throw new ArgumentNullException("enumerator");
			if (remap == null)
				throw new ArgumentNullException("remap");


			foreach (IconCommand command in enumerator)
				if (command != null && command is CharacterCommand && ((CharacterCommand)command).CanChangeCharacter)
					((CharacterCommand)command).RemapCharacters(remap, notify, list);
		}
		
		public CharacterCollection Characters
		{
			get { return characters; }
		}

		#region ICustomClassGenerator Members

		/// <summary>
		/// Field declarations are written even when there are no icons. For example, two used
		/// characters and an empty icon list give two field lines and nothing more; the blank line
		/// and the icon code follow only when at least one icon exists.
		/// </summary>
		public virtual void PerformGeneration(IContainerGenerator containerGenerator, GeneratorWriter writer, IGenerator generator, ParserErrorHandler parserErrorHandler)
		{
			// The characters the icons use are fields of the class, which InitializeBalties sets.
			foreach (AbstractCharacter character in characters)
				if (character.Occurrence > 0)
					writer.WriteLine("private " + character.CharacterCodeType + " " + character.GenerateVariableName(false) + ";");

			if (iconContent.Icons.Count == 0)
				return;
		
			writer.WriteLine();
			
			// The result is cast to IconCodeGenerator, so CreateCodeGenerator must return one or
			// the cast throws.
			IconCodeGenerator codeGenerator = (IconCodeGenerator)iconContent.CreateCodeGenerator();
			codeGenerator.Generate(containerGenerator, generator, writer, iconContent, parserErrorHandler, ScopeType.NoScope);
		}

		#endregion

		/// <summary>
		/// Created in both constructors by InitializeExtensionCodeNodes; its members and types are
		/// merged into this class's code completion.
		/// </summary>
		private ExtensionCodeNode extensionCodeNode;

		private void InitializeExtensionCodeNodes()
		{
			ExtensionCodeNode icon = new ExternalParentCodeNode(this);
			this.extensionCodeNode = icon;
		}

		/// <summary>
		/// Adds, after the base members, the members of the extension node and of the updater's
		/// node when present, then one field entry for each used character. A null filter lists
		/// every used character; otherwise only an exact name match is listed.
		/// </summary>
		protected override void CodeCompletionListNontypeMembers(string nameFilter, ICodeCompletionResult result)
		{
			base.CodeCompletionListNontypeMembers(nameFilter, result);
			if (this.extensionCodeNode != null)
				this.extensionCodeNode.ListNontypeMembers(nameFilter, result);
			
			ExtensionCodeNode updaterCodeNode = iconContent.Updater.CodeNode;
			if (updaterCodeNode != null) 
				updaterCodeNode.ListNontypeMembers(nameFilter, result);
			
			foreach (AbstractCharacter character in characters)
				if (character.Occurrence > 0)
				{
					if (nameFilter == null || nameFilter == character.Name.Value)
						result.Add(new VirtualBaltieFieldAdapter(character, this));
				}
		}
		
		/// <summary>
		/// Presents a character to code completion as an instance field of the class, taking its
		/// location and parent from the owning class. Members it cannot answer throw
		/// InvalidOperationException.
		/// </summary>
		private class VirtualBaltieFieldAdapter : ICodeCompletionObject, IHasCodeCompletionClassification
		{
			private readonly AbstractCharacter character;
			private readonly ICodeCompletionObject parentObject;
			
			public VirtualBaltieFieldAdapter(AbstractCharacter character, ICodeCompletionObject parentObject)
			{
				if (character == null)
					throw new ArgumentNullException("character");
				if (parentObject == null)
					throw new ArgumentNullException("parentObject");
					
				this.character = character;
				this.parentObject = parentObject;
			}

			#region IHasCodeCompletionClassification Members

			CodeCompletionClassification IHasCodeCompletionClassification.Classification
			{
				get { return CodeCompletionClassification.Field; }
			}

			#endregion

			#region ICodeCompletionObject Members

			ICompilationUnitSegmentRegion ICodeCompletionObject.Location
			{
				get { return parentObject.Location; }
			}

			ICodeCompletionObject ICodeCompletionObject.Parent
			{
				get { return parentObject; }
			}

			string ICodeCompletionObject.Name
			{
				get { return character.Name.Value; }
			}

			ICodeCompletionParameters ICodeCompletionObject.TypeParameters
			{
				get { return AbstractCodeCompletionParameters.EmptyParameters; }
			}

			GeneralName ICodeCompletionObject.ExplicitlyImplementedInterface
			{
				get { throw new InvalidOperationException(); }
			}

			ICodeCompletionBaseTypes ICodeCompletionObject.BaseTypes
			{
				get { throw new InvalidOperationException(); }
			}

			ICodeCompletionContainer ICodeCompletionObject.Container
			{
				get { throw new InvalidOperationException(); }
			}

			GeneralName ICodeCompletionObject.NamespaceOrTypeName
			{
				get { throw new InvalidOperationException(); }
			}

			ITypeLiteral ICodeCompletionObject.Type
			{
				get { 
					// A character with no code type is reported with the error type literal
					// instead of null.
					ITypeLiteral result = character.CharacterCodeType;
					if (result == null) 
						result = DefaultTypeLiteralError.Instance;
					return result; 
				}
			}

			ICodeCompletionParameters ICodeCompletionObject.FormalParameters
			{
				get { throw new InvalidOperationException(); }
			}

			ICodeCompletionConstraints ICodeCompletionObject.Constraints
			{
				get { throw new InvalidOperationException(); }
			}

			CodeCompletionAdditionals ICodeCompletionObject.Additionals
			{
				get {
					return CodeCompletionAdditionals.InstanceMember;
				}
			}

			ICodeCompletionBoundary ICodeCompletionObject.VisibleTo
			{
				get { throw new InvalidOperationException(); }
			}

			ICodeCompletionAttributeSet ICodeCompletionObject.Attributes
			{
				get { return AbstractCodeCompletionAttributeSet.EmptyAttributeSet; }
			}
			
			ICountedEnumerable<ICodeCompletionReference> ICodeCompletionObject.References
			{
				get { throw new InvalidOperationException(); }
			}

			System.Xml.XmlReader ICodeCompletionObject.XmlDocumentation
			{
				get { return null; }
			}

			object ICodeCompletionObject.UnderlyingObject
			{
				get { return null; }
			}
			#endregion
		}
		
		/// <summary>
		/// Types come from the base, then the extension node and the updater's node; characters add
		/// no types.
		/// </summary>
		protected override void CodeCompletionListTypes(string nameFilter, ICodeCompletionResult result)
		{
			base.CodeCompletionListTypes(nameFilter, result);
			if (this.extensionCodeNode != null)
				this.extensionCodeNode.ListTypes(nameFilter, result);
				
			ExtensionCodeNode updaterCodeNode = iconContent.Updater.CodeNode;
			if (updaterCodeNode != null) 
				updaterCodeNode.ListTypes(nameFilter, result);
		}
		
		
		#region Static Members
		
		/// <summary>
		/// Type literal for System.Random, built from the namespace name and the type name.
		/// </summary>
		private static readonly ITypeLiteral SystemRandomTypeLiteral = new DefaultTypeLiteralName(
			new GeneralName(new SimpleName("System"), new QualName(new SimpleName("Random"))));

		/// <summary>
		/// Runs IconCode.Initialize once before IconCodeClass is first used.
		/// </summary>
		static IconCodeClass()
		{
			IconCode.Initialize();
		}
		
		#endregion
		
		
		/// <summary>
		/// Clearing the cache makes the next Template read resolve the new name.
		/// </summary>
		private void template_Changed(object sender, ChangeEventArgs e)
		{
			currentTemplate = null;
		}
	}
}
