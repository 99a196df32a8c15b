namespace MELMEREN.Baltie4.IconCode
{
	using System;
			
	using MELMEREN.XUtility;

	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.UserData;
	using MELMEREN.SourceCode.Languages;
	using MELMEREN.Baltie4;
	using UserData = MELMEREN.SourceCode.UserData;

	using Event = MELMEREN.SourceCode.UserData.Event;
	using Field = MELMEREN.SourceCode.UserData.Field;

	/// <summary>
	/// Represents a method of a IconCode.
	/// </summary>
	[Serializable()]
	[MELMEREN.SourceCode.UserData.XMLElement(1000, "code", "")]
	[MELMEREN.SourceCode.UserData.XMLElement(600, "interfaceType", "Implements")]
	[MELMEREN.SourceCode.UserData.XMLAttribute("headerLocked", "HeaderLocked", Default = false )]
	[MELMEREN.SourceCode.UserData.XMLElement(7, "iconMethodHeader", "IconMethodHeader")]
	[MELMEREN.SourceCode.UserData.XMLCollection(2, "typeParameters", "TypeParameter", typeof(GenericTypeParameter))]
	[MELMEREN.SourceCode.UserData.XMLElement(200, "type", "Type")]
	[MELMEREN.SourceCode.UserData.XMLAttribute("name", "Name")]
	[MELMEREN.SourceCode.UserData.XMLElement(300, "formalParameters", "Parameters", Ignore=true, Optional=true)]
	[XMLCollection(5, "characters", "Characters", typeof(AbstractCharacter))]
	public class IconMethod : MELMEREN.SourceCode.UserData.MethodBase, ICustomGenerator, IHasCharacters
	{
		/// <summary>
		/// The static constructor makes sure IconCode is initialized before any IconMethod is
		/// created or loaded from xml.
		/// </summary>
		static IconMethod()
		{
			IconCode.Initialize();
		}

		/// <seealso cref="MethodBase.HasXmlDocumentation"/>
		public override bool HasXmlDocumentation 
		{
			get 
			{
				// This tests the field directly, because reading the XmlDocumentation property
				// would create the documentation as a side effect.
				return xmlDocumentation != null;
			}
		}

		/// <seealso cref="MethodBase.XmlDocumentation"/>
		public override XmlDocumentation XmlDocumentation 
		{
			get 
			{
				if (this.xmlDocumentation == null)
				{
					// Double-checked locking on this instance: the second null test stops two
					// threads that both saw null from each creating a documentation object.
					lock (this)
					{
						if (this.xmlDocumentation == null)
						{
							this.xmlDocumentation = new XmlDocumentation(this);
							// The lazily created documentation is flagged as generated, the same
							// way Initialize flags documentation loaded from xml.
							this.xmlDocumentation.SetFlag(IsGeneratedFlagObject, true);
						}
					}
				}
				return this.xmlDocumentation; 
			}
		}

		#region Variablen- und Propertydeklarationen

		/// <summary>
		/// The xml documentation of the method.
		/// </summary>
		protected MELMEREN.SourceCode.UserData.XmlDocumentation xmlDocumentation;

		/// <summary>
		/// The header element name is chosen by IconCode.IconCommandNameOverrideProvider rather
		/// than by the field's own name.
		/// </summary>
		[MELMEREN.SourceCode.UserData.XMLNameOverrideProvider(typeof(IconCode.IconCommandNameOverrideProvider))]
		protected IconMethodHeader iconMethodHeader;
		protected BooleanValue headerLocked;

		/// <summary>
		/// Each character type gets its own element name, so the collection can say which concrete
		/// type to create for each stored character.
		/// </summary>
		[XMLNameOverride( typeof(Baltie2DCharacter), "Baltie2D" )]
		[XMLNameOverride( typeof(VicariousBaltie3DCharacter), "VicariousBaltie3D" )]
		[XMLNameOverride( typeof(Baltie3DCharacter), "Baltie3D" )]
		[XMLNameOverride( typeof(VicariousBaltie2DCharacter), "VicariousBaltie2D" )]
		private CharacterCollection characters;

		private MELMEREN.SourceCode.UserData.GenericTypeParameterCollection typeParameters;
		private UserData.StringValue name;
		private UserData.TypeReference type;
		private UserData.FormalParameterList formalParameters;
		private UserData.TypeReference interfaceType;
		private UserData.ExternBooleanValue isExtern;
		private UserData.CodeValue code;

		/// <summary>
		/// Gets the header of the icon method.
		/// </summary>
		public IconCode IconMethodHeader
		{
			get { return this.iconMethodHeader; }
		}

		/// <summary>
		/// Gets the information whether the defintion of the icon header is write protected.
		/// </summary>
		public BooleanValue HeaderLocked
		{
			get { return this.headerLocked; }
		}

		/// <summary>
		/// Gets the characters of the icon method.
		/// </summary>
		public CharacterCollection Characters
		{
			get { return this.characters; }
		}

		/// <seealso cref="MethodBase.TypeParameters"/>
		public override GenericTypeParameterCollection TypeParameters
		{	
			get { return this.typeParameters; }
		}

		/// <seealso cref="MethodBase.ExplicitInterface"/>
		public override TypeReference ExplicitInterface
		{	
			get { return this.interfaceType; }
		}

		/// <seealso cref="MethodBase.Name"/>
		public override UserData.StringValue Name
		{	
			get { return this.name; }
		}

		/// <seealso cref="MethodBase.Type"/>
		public override UserData.TypeReference Type
		{	
			get { return this.type; }
		}

		/// <seealso cref="MethodBase.FormalParameters"/>
		public override FormalParameterList FormalParameters
		{	
			get { return this.formalParameters; }
		}

		/// <seealso cref="MethodBase.IsExtern"/>
		public override ExternBooleanValue IsExtern
		{	
			get { return this.isExtern; }
		}

		/// <seealso cref="MethodBase.Code"/>
		public override UserData.CodeValue Code
		{	
			get { return this.code; }
		}
		#endregion


		#region Initialization (incl. xml loading and copy constructor)
		/// <summary>
		/// Loads a <see cref="IconMethod"/> from a xml stream.
		/// </summary>
		/// <param name="info">Information for loading the node or null if the node wasn't loaded from a xml source.</param>
		protected IconMethod(XmlLoaderInfo info) : base(info)
		{
			this.typeParameters = new GenericTypeParameterCollection(this);
			this.code = new CodeValue(this, null);
			this.characters = new CharacterCollection(this);

			// The xml loading constructor assigns no name, type, header or lock; these are
			// expected to be filled in from the xml elements and attributes declared on the class.
			formalParameters = new FormalParameterList(this);
			formalParameters.SetFlag(IsGeneratedFlagObject, true);
			
			// isExtern is built from this.code, so code has to be assigned on the line before this
			// one.
			this.isExtern = new ExternBooleanValue(this, this.code);
		}
		
		/// <seealso cref="MethodBase.Initialize"/>
		protected internal override void Initialize(XmlLoaderInfo info)
		{
			base.Initialize(info);

			// Older files may contain no formalParameters element, in which case the field is
			// still null after base.Initialize and an empty list takes its place.
			if (this.formalParameters == null)
			{
				// for downwards compatibility
				this.formalParameters = new FormalParameterList(this);
			}
			// This flag is set again after loading, because a loaded list replaces the one made in
			// the constructor.
			this.formalParameters.SetFlag(IsGeneratedFlagObject, true);

			if (this.xmlDocumentation != null)
			{
				this.xmlDocumentation.SetFlag(IsGeneratedFlagObject, true);
			}

			((IconMethodHeaderUpdater)this.iconMethodHeader.Updater).Run();
		}
			

		/// <summary>
		/// Creates a new <see cref="IconMethod"/>.
		/// </summary>
		/// <param name="owner">The new owner of this node.</param>
		/// <param name="name">The new name of this node.</param>
		/// <param name="type">A <see cref="TypeReference"/>.</param>
		/// <param name="access">A <see cref="MemberAccess"/>.</param>
		/// <param name="scope">A <see cref="MemberScope"/>.</param>
		/// <param name="virtuality">A <see cref="CodeLinkage"/>.</param>
		/// <param name="hidingAllowed">True if hiding of code is allowed.</param>
		/// <param name="code">A <see cref="Code"/>.</param>
		public IconMethod(LanguageEntity owner, 
				string name, 
				ITypeReference type, 
				MemberAccess access,
				MemberScope scope,
				CodeLinkage virtuality,
				bool hidingAllowed,
				Code code) : base(owner, access, scope, hidingAllowed, virtuality)
		{
			this.typeParameters = new GenericTypeParameterCollection(this);
			this.name = new StringValue(this, name);
			this.type = new TypeReference(this, type);

			characters = new CharacterCollection(this);

			formalParameters = new FormalParameterList(this);
			formalParameters.SetFlag(IsGeneratedFlagObject, true);
			
			this.interfaceType = new TypeReference(this, (MELMEREN.CodeCompletion.ITypeLiteral)null);
			// code is assigned before this line, so the ExternBooleanValue here receives
			// the assigned this.code, as in the loading constructor.
			this.code = new CodeValue(this, code);
			this.isExtern = new ExternBooleanValue( this, this.code );

			this.iconMethodHeader = new IconMethodHeader( this );
			this.headerLocked = new BooleanValue( this, false );
		}

		/// <seealso cref="MethodBase.SetExplicitInterface"/>
		protected override void SetExplicitInterface(TypeReference type)
		{
			// The old reference is unlinked before it is replaced, so the node tree never keeps a
			// child that the method no longer owns. A null argument simply clears the explicit
			// interface.
			if (this.interfaceType != null)
			{
				this.UnlinkChildObject(this.interfaceType);
			}
			this.interfaceType = type;
			if (this.interfaceType != null)
			{
				this.LinkChildObject(this.interfaceType);
			}
		}
	
		/// <seealso cref="MethodBase.SetType"/>
		protected override void SetType(TypeReference type)
		{
			// This follows the same unlink-then-link order as SetExplicitInterface; passing null
			// leaves no type linked.
			if (this.type != null)
			{
				this.UnlinkChildObject(this.type);
			}
			this.type = type;
			if (this.type != null)
			{
				this.LinkChildObject(this.type);
			}
		}
		#endregion

		#region Erzeugen einer neuen Methode
		/// <summary>
		/// Erzeugt eine neue Methode.
		/// </summary>
		/// <param name="parent">Die Klasse, zu welcher die Methode gehören soll.</param>
		/// <param name="code">Der Source Code.</param>
		public static IconMethod CreateIconMethod(Class parent, Code code)
		{
			string name = NameCreation.NamePatterns.MethodPattern;
			if (parent != null)
			{
				// Only with a parent can the name be made unique among that parent's members;
				// without one the bare pattern is used as the name.
				name = NameCreation.CreateName(parent, name);
			}
			return new IconMethod(parent, name, LanguageManager.CurrentLanguage.BuiltinTypes.voidT, MemberAccess.Public, MemberScope.Instance, CodeLinkage.Normal, false, code);
		}
		#endregion


		#region IContainerGenerator implants
		/// <summary>
		/// Writes the errors of the icon method header as error directives.
		/// </summary>
		/// <param name="containerGenerator">A <see cref="IContainerGenerator"/>.</param>
		/// <param name="writer">A <see cref="GeneratorWriter"/>.</param>
		/// <param name="generator">The called generator.</param>
		/// <param name="parserErrorHandler">Used for displaying parser errors.</param>
		public void PerformGeneration(IContainerGenerator containerGenerator, MELMEREN.SourceCode.GeneratorWriter writer, IGenerator generator, MELMEREN.Parser.ParserErrorHandler parserErrorHandler)
		{
			// Each header parse error becomes a "#error" line, so the compiler of the generated
			// source reports it. A null error list means nothing is written.
			if( this.iconMethodHeader.Updater.Errors != null )
			{
				foreach( IconCodeParserError parserError in this.iconMethodHeader.Updater.Errors )
				{
					writer.WriteLine( "#error " + parserError.Error.ErrorText );
				}
			}
		}
		#endregion

	}
}
