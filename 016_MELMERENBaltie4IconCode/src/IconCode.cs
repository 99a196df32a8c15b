/*
 * Holds program code as an ordered collection of icon commands and converts between those commands
 * and the short names used to store them. A nested provider keeps two static tables, one from type
 * to name and one from name to constructor cache. FromSourceString splits a comma-separated list
 * and passes each entry to FromName, which looks up the text before the first '_' and builds the
 * command by reflection, caching the constructor it finds. The static constructor registers the
 * type, a converter and XML extensions once. Each instance owns its collection and an updater made
 * at construction, and navigation and completion use that updater's code nodes.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Baltie4;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.XUtility.Collections;
using MELMEREN.CodeCompletion;
using System.Windows.Forms;
using MELMEREN.XUtility;
using Point=System.Drawing.Point;
using System.Reflection;
using MELMEREN.Tools.Utility;
using MELMEREN.Baltie4.IconCode.Xml;

namespace MELMEREN.Baltie4.IconCode
{
  /// <summary>
  /// Each instance pairs its icon collection with an updater and, on demand, one generator. The
  /// icons field is marked with the nested provider, which supplies the names its commands are
  /// stored under.
  /// </summary>
  [Serializable]
  [MELMEREN.SourceCode.UserData.XMLCollection(300, "icons", "Icon", typeof(IconCommand))]
  
  public class IconCode : Code, ICloneable
  {
    /// <summary>
    /// Serves the icons field as its name provider: it turns command types into stored names and
    /// stored names back into types. Both tables are static, so every IconCode shares one registry,
    /// and a registration made anywhere through AddNameOverride is visible to all later lookups.
    /// </summary>
    public class IconCommandNameOverrideProvider : IXmlNameOverrideProvider
    {
      /// <summary>
      /// Saved files store only these names, so renaming an entry here breaks loading of files that
      /// use the old name. Names need not equal type names ("EOL", "Inv", "RENSANIA.Write3D"), and
      /// the lookup in FromName takes the text before the first '_', so a name must not contain
      /// '_'.
      /// </summary>
      static IconCommandNameOverrideProvider()        
      {
        // Each call registers both directions. If the type or the name is already present, the
        // earlier entry is kept, so the order of this list decides which registration wins.
        AddNameOverride(typeof(BaltieWaitForTextCommand), "WaitForText");
        AddNameOverride(typeof(ApplicationExitCommand), "ApplicationExit");
        AddNameOverride(typeof(BaltieSendTextCommand), "SendText");
        AddNameOverride(typeof(SkyBoxCommand), "SkyBox");
        AddNameOverride(typeof(SaveSceneCommand), "SaveScene");
        AddNameOverride(typeof(SaveBankCommand), "SaveBank");
        AddNameOverride(typeof(LoadSceneCommand), "LoadScene");
        AddNameOverride(typeof(LoadBankCommand), "LoadBank");
        AddNameOverride(typeof(BaltieShowCommand), "Show");
        AddNameOverride(typeof(PlaySoundCommand), "PlaySound");
        AddNameOverride(typeof(BaltieHideCommand), "Hide");
        AddNameOverride(typeof(BaltieGoCommand), "Go");
        AddNameOverride(typeof(BaltieDirectionCommand), "BaltieDirection");
        AddNameOverride(typeof(BaltieConjureCommand), "Conjure");
        AddNameOverride(typeof(BaltieModelInFrontOfCommand), "ModelInFrontOf");
        AddNameOverride(typeof(BaltieFrontPositionCommand), "FrontPosition");
        AddNameOverride(typeof(BaltieGetModelInFrontOfCommand), "GetModelInFrontOf");
        AddNameOverride(typeof(BaltieNearestTileDistanceCommand), "NearestTileDistance");
        AddNameOverride(typeof(BaltieRecedeCommand), "Recede");
        AddNameOverride(typeof(BaltieDownCommand), "Down");
        AddNameOverride(typeof(BaltieTurnLeftCommand), "TurnLeft");
        AddNameOverride(typeof(BaltieTurnRightCommand), "TurnRight");
        AddNameOverride(typeof(BaltieUpCommand), "Up");
        AddNameOverride(typeof(BraceCommand), "Brace");
        AddNameOverride(typeof(NumeralCommand), "Number");
        AddNameOverride(typeof(PenCommand), "Pen");
        AddNameOverride(typeof(SolidBrushCommand), "SolidBrush");
        AddNameOverride(typeof(IndentCommand), "Indent");
        AddNameOverride(typeof(EndOfLineCommand), "EOL");
        AddNameOverride(typeof(BlockCommentCommand), "BlockComment");
        AddNameOverride(typeof(BreakKeywordCommand), "Break");
        AddNameOverride(typeof(IfKeywordCommand), "If");
        AddNameOverride(typeof(ElseKeywordCommand), "Else");
        AddNameOverride(typeof(RoundBracketCommand), "RoundBracket");
        AddNameOverride(typeof(SquareBracketCommand), "SquareBracket");
        AddNameOverride(typeof(WhileKeywordCommand), "While");
        AddNameOverride(typeof(OutKeywordCommand), "Out");
        AddNameOverride(typeof(InOutKeywordCommand), "InOut");
        AddNameOverride(typeof(UsingKeywordCommand), "Using");
        AddNameOverride(typeof(ForKeywordCommand), "For");
        AddNameOverride(typeof(LanguageConstructionCommand), "LanguageConstruction");
        AddNameOverride(typeof(ForeachKeywordCommand), "Foreach");
        AddNameOverride(typeof(ContinueKeywordCommand), "Continue");
        AddNameOverride(typeof(CommaCommand), "Comma");
        AddNameOverride(typeof(SemiCommaCommand), "Semicomma");
        AddNameOverride(typeof(LineCommentCommand), "LineComment");
        AddNameOverride(typeof(LiteralCommand), "Literal");
        AddNameOverride(typeof(OperatorSymbolCommand), "OpSymbol");
        AddNameOverride(typeof(TextCommentCommand), "Comment");
        AddNameOverride(typeof(InlineCodeCommand), "Code");
        AddNameOverride(typeof(SourceCodeMethodCallCommand), "MethodCall");
        AddNameOverride(typeof(SourceCodeMethodHeaderCommand), "MethodHeader");
        AddNameOverride(typeof(EqualsCommand), "Equals");
        AddNameOverride(typeof(BaltieSayCommand), "Say");
        AddNameOverride(typeof(WaitCommand), "Wait");
        // This entry is distinct from "Number", which maps to NumeralCommand. The two names select
        // different types, so both must stay.
        AddNameOverride(typeof(NumberCommand), "NumberCommand");
        AddNameOverride(typeof(BaltieSpeedCommand), "Speed");
        AddNameOverride(typeof(CountedCycleCommand), "CountedCycle");
        AddNameOverride(typeof(ClearSpaceCommand), "ClearSpace");
        AddNameOverride(typeof(BaltieUnconjureCubeCommand), "UnconjureCube");
        AddNameOverride(typeof(BaltieUnconjureLastModelCommand), "UnconjureLastModel");
        AddNameOverride(typeof(SetCameraPositionCommand), "SetCameraPosition");
        AddNameOverride(typeof(ThreadInitializationCommand), "ThreadInit");
        AddNameOverride(typeof(VariableCallCommand), "VarCall");
        AddNameOverride(typeof(VariableHeaderCommand), "Variable");
        AddNameOverride(typeof(TryKeywordCommand), "Try");
        AddNameOverride(typeof(LogicalOperatorCommand), "OpLogical");
        AddNameOverride(typeof(CatchKeywordCommand), "Catch");
        AddNameOverride(typeof(FinallyKeywordCommand), "Finally");
        AddNameOverride(typeof(LockKeywordCommand), "Lock");
        AddNameOverride(typeof(DoKeywordCommand), "Do");
        AddNameOverride(typeof(UnsafeKeywordCommand), "Unsafe");
        AddNameOverride(typeof(TypeCastKeywordCommand), "TypeCast");
        AddNameOverride(typeof(UncheckedKeywordCommand), "Unchecked");
        AddNameOverride(typeof(CheckedKeywordCommand), "Checked");
        AddNameOverride(typeof(ReturnKeywordCommand), "Return");
        AddNameOverride(typeof(RandomNumberCommand), "Random");
        AddNameOverride(typeof(ThrowKeywordCommand), "Throw");
        AddNameOverride(typeof(SwitchKeywordCommand), "Switch");
        AddNameOverride(typeof(SwitchCaseKeywordCommand), "SwitchCase");
        AddNameOverride(typeof(SwitchDefaultKeywordCommand), "SwitchDefault");
        AddNameOverride(typeof(InverseFunctionCommand), "Inv");
        AddNameOverride(typeof(ColorCommand), "Color");
        AddNameOverride(typeof(FontCommand), "Font");
        AddNameOverride(typeof(TernaryCondCommand), "TernaryCond");
        AddNameOverride(typeof(TernarySepCommand), "TernarySep");
        AddNameOverride(typeof(LittleBaltieCommand), "LittleBaltie");
        AddNameOverride(typeof(SetCharacterCommand), "SetCharacter");
        AddNameOverride(typeof(BaltieDeclarationCommand), "BaltieDecl");
        AddNameOverride(typeof(BaltieSetColorsCommand), "SetColors");
        AddNameOverride(typeof(SafeTypeCastKeywordCommand), "SafeTypeCast");
        AddNameOverride(typeof(TypeIsSubclassOfKeywordCommand), "TypeIsSubclassOf");
        // A dot in a name does not affect the lookup, since only '_' splits names in FromName.
        // "RENSANIA.Write3D" is stored and looked up whole.
        AddNameOverride(typeof(RENSANIAWrite3DCommand), "RENSANIA.Write3D");
        AddNameOverride(typeof(BaltieWithCloudletCommand), "WithCloudlet");
        AddNameOverride(typeof(BaltieWithoutCloudletCommand), "WithoutCloudlet");
        AddNameOverride(typeof(MousePositionCommand), "MousePosition");
        AddNameOverride(typeof(MouseButtonsCommand), "MouseButtons");
        AddNameOverride(typeof(LoadImageCommand), "LoadImage");
        AddNameOverride(typeof(RENSANIASaveImageCommand), "RENSANIA.SaveImage");
        AddNameOverride(typeof(RENSANIADrawImageCommand), "RENSANIA.DrawImage");
        AddNameOverride(typeof(ReadAllLinesCommand), "ReadAllLines");
        AddNameOverride(typeof(IsKeyPressedCommand), "RENSANIA.IsKeyPressed");
        AddNameOverride(typeof(TimerCommand), "Timer");
        AddNameOverride(typeof(AnimationDefinitionCommand), "AnimationDefinition");
        AddNameOverride(typeof(AnimationStartPositionCommand), "AnimationStartPosition");
        AddNameOverride(typeof(AnimationEndPositionCommand), "AnimationEndPosition");
        AddNameOverride(typeof(AnimationStartColorCommand), "AnimationStartColor");
        AddNameOverride(typeof(AnimationEndColorCommand), "AnimationEndColor");
        AddNameOverride(typeof(AnimationPhaseLoopTypeCommand), "AnimationPhaseLoopType");
        AddNameOverride(typeof(AnimationPhaseLoopCountCommand), "AnimationPhaseLoopCount");
        AddNameOverride(typeof(AnimationLoopTypeCommand), "AnimationLoopType");
        AddNameOverride(typeof(AnimationLoopCountCommand), "AnimationLoopCount");
        AddNameOverride(typeof(AnimationLoopTimeCommand), "AnimationLoopTime");
        AddNameOverride(typeof(AnimationGoCommand), "AnimationGo");
        AddNameOverride(typeof(AnimationStopCommand), "AnimationStop");
        AddNameOverride(typeof(AnimationJoinCommand), "AnimationJoin");
        AddNameOverride(typeof(AnimationPhaseCommand), "AnimationPhase");
        AddNameOverride(typeof(AnimationVisibilityCommand), "AnimationVisibility");
        AddNameOverride(typeof(AnimationRewindCommand), "AnimationRewind");
        AddNameOverride(typeof(CountedCycleCounterCommand), "CountedCounter");
        AddNameOverride(typeof(ImageCommentCommand), "ImageComment");
        AddNameOverride(typeof(CountedCycleFinalValueCommand), "CountedFinalValue");
        AddNameOverride(typeof(DateTimeCommand), "DateTime");
        AddNameOverride(typeof(ConvertToDateTimeCommand), "ConvertToDateTime");
        AddNameOverride(typeof(AudioPlayCommand), "AudioPlay");
        AddNameOverride(typeof(AudioStopCommand), "AudioStop");
        AddNameOverride(typeof(AudioPauseCommand), "AudioPause");
        AddNameOverride(typeof(AudioDurationCommand), "AudioDuration");
        AddNameOverride(typeof(AudioCurrentPositionCommand), "AudioCurrentPosition");
        AddNameOverride(typeof(AudioVolumeCommand), "AudioVolume");
        AddNameOverride(typeof(AudioBalanceCommand), "AudioBalance");
        AddNameOverride(typeof(VideoPlayCommand), "VideoPlay");
        AddNameOverride(typeof(VideoAddCommand), "VideoAdd");
        AddNameOverride(typeof(VideoStopCommand), "VideoStop");
        AddNameOverride(typeof(VideoPauseCommand), "VideoPause");
        AddNameOverride(typeof(VideoDurationCommand), "VideoDuration");
        AddNameOverride(typeof(VideoCurrentPositionCommand), "VideoCurrentPosition");
        AddNameOverride(typeof(VideoVolumeCommand), "VideoVolume");
        AddNameOverride(typeof(VideoBalanceCommand), "VideoBalance");
        AddNameOverride(typeof(BaltieRecognizeCommandCommand), "BaltieRecognizeCmd");
        AddNameOverride(typeof(ObjectCreateCommand), "ObjectCreate");
        AddNameOverride(typeof(ThisReferenceCommand), "ThisReference");
        AddNameOverride(typeof(BaltieSpriteCommand), "BaltieSprite");
        AddNameOverride(typeof(DrawTextFormatCommand), "DrawTextFormat");
        AddNameOverride(typeof(PressTimerCommand), "PressTimer");
        AddNameOverride(typeof(StopAndResetTimerCommand), "StopAndResetTimer");
        AddNameOverride(typeof(StopResetAndStartTimerCommand), "StopResetAndStartTimer");
        AddNameOverride(typeof(AudioTableCommand), "AudioTable");
        AddNameOverride(typeof(VideoTableCommand), "VideoTable");
        AddNameOverride(typeof(AnimationTableCommand), "AnimationTable");
        AddNameOverride(typeof(BodyOpeningTagCommand), "BodyOpening");
        AddNameOverride(typeof(BodyClosingTagCommand), "BodyClosing");
        AddNameOverride(typeof(HtmlOpeningTagCommand), "HtmlOpening");
        AddNameOverride(typeof(HtmlClosingTagCommand), "HtmlClosing");
        AddNameOverride(typeof(TableOpeningTagCommand), "TableOpening");
        AddNameOverride(typeof(TableClosingTagCommand), "TableClosing");
        AddNameOverride(typeof(TrOpeningTagCommand), "TrOpening");
        AddNameOverride(typeof(TrClosingTagCommand), "TrClosing");
        AddNameOverride(typeof(TdOpeningTagCommand), "TdOpening");
        AddNameOverride(typeof(TdClosingTagCommand), "TdClosing");
        AddNameOverride(typeof(HeadOpeningTagCommand), "HeadOpening");
        AddNameOverride(typeof(HeadClosingTagCommand), "HeadClosing");
        AddNameOverride(typeof(POpeningTagCommand), "POpening");
        AddNameOverride(typeof(PClosingTagCommand), "PClosing");
        AddNameOverride(typeof(BoldOpeningTagCommand), "BOpening");
        AddNameOverride(typeof(BoldClosingTagCommand), "BClosing");
        AddNameOverride(typeof(ItalicOpeningTagCommand), "IOpening");
        AddNameOverride(typeof(ItalicClosingTagCommand), "IClosing");
        AddNameOverride(typeof(UnderlineOpeningTagCommand), "UOpening");
        AddNameOverride(typeof(UnderlineClosingTagCommand), "UClosing");
        AddNameOverride(typeof(FontOpeningTagCommand), "FontOpening");
        AddNameOverride(typeof(FontClosingTagCommand), "FontClosing");
        AddNameOverride(typeof(TitleOpeningTagCommand), "TitleOpening");
        AddNameOverride(typeof(TitleClosingTagCommand), "TitleClosing");
        AddNameOverride(typeof(AOpeningTagCommand), "AOpening");
        AddNameOverride(typeof(ImgOpeningTagCommand), "ImgOpening");
        AddNameOverride(typeof(CenterOpeningTagCommand), "CenterOpening");
        AddNameOverride(typeof(BlockquoteOpeningTagCommand), "BlockquoteOpening");
        AddNameOverride(typeof(ULOpeningTagCommand), "ULOpening");
        AddNameOverride(typeof(OLOpeningTagCommand), "OLOpening");
        AddNameOverride(typeof(LIOpeningTagCommand), "LIOpening");
        AddNameOverride(typeof(DDOpeningTagCommand), "DDOpening");
        AddNameOverride(typeof(DTOpeningTagCommand), "DTOpening");
        AddNameOverride(typeof(DLOpeningTagCommand), "DLOpening");
        AddNameOverride(typeof(PreOpeningTagCommand), "PreOpening");
        AddNameOverride(typeof(StrongOpeningTagCommand), "StrongOpening");
        AddNameOverride(typeof(CodeOpeningTagCommand), "CodeOpening");
        AddNameOverride(typeof(EmOpeningTagCommand), "EmOpening");
        AddNameOverride(typeof(H1OpeningTagCommand), "H1Opening");
        AddNameOverride(typeof(H2OpeningTagCommand), "H2Opening");
        AddNameOverride(typeof(H3OpeningTagCommand), "H3Opening");
        AddNameOverride(typeof(H4OpeningTagCommand), "H4Opening");
        AddNameOverride(typeof(H5OpeningTagCommand), "H5Opening");
        AddNameOverride(typeof(H6OpeningTagCommand), "H6Opening");
        AddNameOverride(typeof(SubOpeningTagCommand), "SubOpening");
        AddNameOverride(typeof(SupOpeningTagCommand), "SupOpening");
        AddNameOverride(typeof(SubClosingTagCommand), "SubClosing");
        AddNameOverride(typeof(SupClosingTagCommand), "SupClosing");
        AddNameOverride(typeof(AClosingTagCommand), "AClosing");
        AddNameOverride(typeof(ImgClosingTagCommand), "ImgClosing");
        AddNameOverride(typeof(CenterClosingTagCommand), "CenterClosing");
        AddNameOverride(typeof(BlockquoteClosingTagCommand), "BlockquoteClosing");
        AddNameOverride(typeof(ULClosingTagCommand), "ULClosing");
        AddNameOverride(typeof(OLClosingTagCommand), "OLClosing");
        AddNameOverride(typeof(LIClosingTagCommand), "LIClosing");
        AddNameOverride(typeof(DDClosingTagCommand), "DDClosing");
        AddNameOverride(typeof(DTClosingTagCommand), "DTClosing");
        AddNameOverride(typeof(DLClosingTagCommand), "DLClosing");
        AddNameOverride(typeof(PreClosingTagCommand), "PreClosing");
        AddNameOverride(typeof(StrongClosingTagCommand), "StrongClosing");
        AddNameOverride(typeof(CodeClosingTagCommand), "CodeClosing");
        AddNameOverride(typeof(EmClosingTagCommand), "EmClosing");
        AddNameOverride(typeof(H1ClosingTagCommand), "H1Closing");
        AddNameOverride(typeof(H2ClosingTagCommand), "H2Closing");
        AddNameOverride(typeof(H3ClosingTagCommand), "H3Closing");
        AddNameOverride(typeof(H4ClosingTagCommand), "H4Closing");
        AddNameOverride(typeof(H5ClosingTagCommand), "H5Closing");
        AddNameOverride(typeof(H6ClosingTagCommand), "H6Closing");
        AddNameOverride(typeof(CloseOpeningXmlTagCommand), "CloseOpeningTag");
        AddNameOverride(typeof(HrTagCommand), "Hr");
        AddNameOverride(typeof(BrTagCommand), "Br");
        AddNameOverride(typeof(SmallClosingTagCommand), "SmallClosing");
        AddNameOverride(typeof(BigClosingTagCommand), "BigClosing");
        AddNameOverride(typeof(BigOpeningTagCommand), "BigOpening");
        AddNameOverride(typeof(SmallOpeningTagCommand), "SmallOpening");
        AddNameOverride(typeof(BeepCommand), "RENSANIA.Beep");
        AddNameOverride(typeof(ClearInputQueueCommand), "RENSANIA.ClearInputQueue");
        AddNameOverride(typeof(LastKeyCharCommand), "RENSANIA.LastKeyChar");
        AddNameOverride(typeof(LastKeyCommand), "RENSANIA.LastKey");
        AddNameOverride(typeof(ReadInputCommand), "RENSANIA.ReadInput");
        AddNameOverride(typeof(WaitForInputCommand), "RENSANIA.WaitForInput");
        AddNameOverride(typeof(Baltie2DAreaClearBackgroundCommand), "Baltie2DAreaClearBackground");
        AddNameOverride(typeof(RectangleCommand), "Rectangle");
        AddNameOverride(typeof(BoxCommand), "Box");
        AddNameOverride(typeof(Vector3Command), "Vector3");
        AddNameOverride(typeof(PointCommand), "Point");
        AddNameOverride(typeof(IsPointInRectangleCommand),"IsPointInRectangle");
        AddNameOverride(typeof(TransparencyCommand), "Transparency");
        AddNameOverride(typeof(IsVectorInBoxCommand), "IsVectorInBox");
        AddNameOverride(typeof(MoreBaltie2DCommandsFakeUnionCommand), "MoreBaltie2DCommandsFakeUnion");
        AddNameOverride(typeof(MoreBaltie3DCommandsFakeUnionCommand), "MoreBaltie3DCommandsFakeUnion");
      }

      /// <summary>
      /// Adds to each table independently. For a duplicate type the old name stays in typeToName,
      /// and for a duplicate name the old cache item stays in nameToCacheType. So registering a
      /// used name with a new type adds only the type-to-name direction, and loading that name
      /// still yields the first type.
      /// </summary>
      public static void AddNameOverride(Type type, string name)
      {
        if (!typeToName.Contains(type))
        {
          typeToName.Add(type, name);
        }

        // The cache item starts with only Type set. FromName fills its constructor fields lazily,
        // the first time each kind of construction is needed for this name.
        ConstructorCacheItem ci = new ConstructorCacheItem();
        ci.Type = type;

        if (!nameToCacheType.Contains(name))
        {
          nameToCacheType.Add(name, ci);
        }
      }

      /// <summary>
      /// Keyed by stored name, with one ConstructorCacheItem per name. Static field initializers
      /// run before the static constructor body whatever their position in the text, so both tables
      /// exist when the registrations above execute.
      /// </summary>
      static Hashtable nameToCacheType = new Hashtable(1024);
      
      /// <summary>
      /// Keyed by command type, with its stored name as the value. Hashtable.Contains throws on a
      /// null key, so a null type cannot be registered.
      /// </summary>
      static Hashtable typeToName = new Hashtable(1024);
      
      /// <summary>
      /// Exposes the type-to-name table itself. Enumerating it yields DictionaryEntry pairs whose
      /// Key is the Type and whose Value is the name, in hash order rather than registration order.
      /// </summary>
      public static IEnumerable AllCommands
      {
        get
        {
          return typeToName;
        }
      }

      /// <summary>
      /// Returns null for an unknown name, because the Hashtable indexer yields null for a missing
      /// key. FromName relies on this to detect unknown commands.
      /// </summary>
      internal static ConstructorCacheItem GetCacheTypeFromName( string name )
      {
        return (ConstructorCacheItem)nameToCacheType[ name ];
      }

      /// <summary>
      /// Retrieves the type from it's name.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <returns>System.Object.</returns>
      public static Type GetTypeFromName(string name)
      {
        // An unknown name gives null here rather than an exception, so callers must check the
        // result.
        ConstructorCacheItem ci = (ConstructorCacheItem)nameToCacheType[name];
        if(ci == null)
          return null;
        return ci.Type;
      }

      /// <summary>
      /// Gets the name override.
      /// </summary>
      /// <param name="obj">The type.</param>
      /// <returns>System.String.</returns>
      public static string GetNameOverride(object obj)
      {
        // An object that supplies its own name takes priority over the table, so instances of one
        // type can be stored under different names.
        if (obj is ICustomNameOverrideProvider)
        {
          return ((ICustomNameOverrideProvider)obj).GetNameOverride();
        }

        // A Type argument is looked up directly, so a name can be found without an instance. Keys
        // are exact types, so an unregistered subclass returns null even when its base class is
        // registered.
        if (obj is Type)
        {
          return typeToName[ obj ] as string;
        }
        // A null argument reaches this line and throws NullReferenceException, because neither
        // type test matches null.
        return typeToName[obj.GetType()] as string;
      }

      /// <summary>
      /// Retrieves the type from it's name.
      /// </summary>
      /// <param name="name">The name.</param>
      /// <param name="type">The type.</param>
      /// <returns><c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
      public bool GetTypeFromName(string name, out Type type)
      {
        // Instance form of the lookup used through the provider interface. It reads the same
        // static table and returns false, with type set to null, for an unknown name.
        ConstructorCacheItem ci = (ConstructorCacheItem)nameToCacheType[name];  
        if (ci == null)
          {
            type = null;
            return false;
          }
        type = ci.Type;
        return true;
      }

      /// <summary>
      /// Gets the name override.
      /// </summary>
      /// <param name="obj">The type.</param>
      /// <param name="name">The name.</param>
      /// <returns><c>true</c> if it succeeds, <c>false</c> if it fails.</returns>
      public bool GetNameOverride(object obj, out string name)
      {
        // A custom provider makes this return true whatever string it gives back, even a null one.
        if (obj is ICustomNameOverrideProvider)
        {
          name = ((ICustomNameOverrideProvider)obj).GetNameOverride();
          return true;
        }

        // Unlike the static overload, this one has no Type branch, so the lookup always uses the
        // object's runtime type. The result is false when that exact type is not registered.
        name = typeToName[obj.GetType()] as string;

        return name != null;
      }
    }

    /// <summary>
    /// The icons.
    /// </summary>
    [XMLNameOverrideProvider(typeof(IconCommandNameOverrideProvider))]
    protected IconCollection icons;

    /// <summary>
    /// The setter only replaces the field. The updater created in the constructor is not recreated.
    /// </summary>
    public IconCollection Icons
    {
      set
      {
        icons = value;
      }
      get
      {
        return icons;
      }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="IconCode"/> is empty.
    /// </summary>
    /// <value><c>true</c> if empty; otherwise, <c>false</c>.</value>
    public override bool IsEmpty
    {
      get
      {
        // Depends on icons being non-null. Both constructors ensure this, but a null assigned
        // through Icons would make this throw.
        return icons.Count == 0;
      }
    }

    #region Constructors

    /// <summary>
    /// Constructor for the XML loader. It assigns the collection before building the updater, so
    /// the field is already set when the updater receives this instance.
    /// </summary>
    protected IconCode( XmlLoaderInfo info ) 
      : base(info)
    {
      icons = new IconCollection(this);
      // CreateIconCodeUpdater is virtual, so an override in a subclass runs here, before the
      // subclass constructor body. The override cannot rely on fields that body sets.
      CreateIconCodeUpdater();
    }

    /// <summary>
    /// Guards Initialize so that its registrations run once. The static constructor calls it, and
    /// any later explicit call returns at once.
    /// </summary>
    static bool        isInitialize = false;
    private static Type typeConsoleClass;
    private static Type typeFormClass;
    private static Type typeBaltieClass;
    private static Type typeIconMethod;
    private static Type typeRootNamespace;
    private static Type typeNestedNamespace;
    private static Type typeNamespace;

    private static Type typePrototypeCommand;
    private static Type typeFakeUnionPrototypeCommand;

    /// <summary>
    /// Parameter signatures for GetConstructor, built once so that FromName does not allocate a new
    /// array on every lookup.
    /// </summary>
    private static Type [] fakeUnionPrototypeConstructorTypes;
    private static Type [] prototypeConstructorTypes;
    private static Type [] stringArgConstructorTypes;
    private static Type [] nullConstructorTypes;



    /// <summary>
    /// Runs on the first use of IconCode. It caches the type handles and constructor signatures
    /// that FromName and Initialize use, then performs the one-time registration.
    /// </summary>
    static IconCode()
    {      
      typeConsoleClass = typeof(ConsoleClass);
      typeFormClass = typeof(FormClass);
      typeBaltieClass = typeof(BaltieClass);
      typeIconMethod = typeof(IconMethod);
      typeRootNamespace = typeof(RootNamespace);
      typeNestedNamespace = typeof(NestedNamespace);
      typeNamespace = typeof(Namespace);

      typePrototypeCommand = typeof(PrototypeCommand);
      typeFakeUnionPrototypeCommand = typeof(FakeUnionPrototypeCommand);
      

      fakeUnionPrototypeConstructorTypes = new Type[] { typeof(IconPrototypeManager.FakeUnionPrototype) };
      prototypeConstructorTypes = new Type[] { typeof(IconPrototypeManager.IconPrototype) };
      stringArgConstructorTypes = new Type[] { typeof(String) };
      // An empty signature selects the public parameterless constructor.
      nullConstructorTypes = new Type[0];

      Initialize();
    }

    /// <summary>
    /// Registers IconCode with the code-value system under "IconCode" and adds the icon type
    /// converter. It then tells the XML extension service where each element may appear: IconMethod
    /// as a member of five class types, four class element names as members of each of the three
    /// namespace types, and DirectIconNamespaceContent only in the root namespace.
    /// </summary>
    public static void Initialize()
    {
      if (isInitialize)
      {
        return;
      }
      // The flag is set before any registration, so a re-entrant call made during them returns
      // instead of registering twice.
      isInitialize = true;
      CodeValue.AddCustomCodeType(typeof(IconCode), "IconCode");
      XMLSimpleTypeConverter.AddCustomTypeConverter(new IconTypeConverter());
      XMLExtensionService.Instance.AddExtension(
        typeof(MELMEREN.SourceCode.UserData.Class), "ClassMembers", "IconMethod", typeIconMethod);
      XMLExtensionService.Instance.AddExtension(
        typeof(IconCodeClass), "ClassMembers", "IconMethod", typeIconMethod);
      XMLExtensionService.Instance.AddExtension(
        typeConsoleClass, "ClassMembers", "IconMethod", typeIconMethod);
      XMLExtensionService.Instance.AddExtension(
        typeBaltieClass, "ClassMembers", "IconMethod", typeIconMethod);
      XMLExtensionService.Instance.AddExtension(
        typeFormClass, "ClassMembers", "IconMethod", typeIconMethod);
      
      XMLExtensionService.Instance.AddExtension(typeNamespace, "NamespaceMembers", "BaltieClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeNamespace, "NamespaceMembers", "IconCodeClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeNamespace, "NamespaceMembers", "FormClass", typeFormClass);
      XMLExtensionService.Instance.AddExtension(typeNamespace, "NamespaceMembers", "ConsoleClass", typeConsoleClass);
      XMLExtensionService.Instance.AddExtension(typeNestedNamespace, "NamespaceMembers", "BaltieClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeNestedNamespace, "NamespaceMembers", "IconCodeClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeNestedNamespace, "NamespaceMembers", "FormClass", typeFormClass);
      XMLExtensionService.Instance.AddExtension(typeNestedNamespace, "NamespaceMembers", "ConsoleClass", typeConsoleClass);
      XMLExtensionService.Instance.AddExtension(typeRootNamespace, "NamespaceMembers", "BaltieClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeRootNamespace, "NamespaceMembers", "IconCodeClass", typeBaltieClass);
      XMLExtensionService.Instance.AddExtension(typeRootNamespace, "NamespaceMembers", "FormClass", typeFormClass);
      XMLExtensionService.Instance.AddExtension(typeRootNamespace, "NamespaceMembers", "ConsoleClass", typeConsoleClass);
      XMLExtensionService.Instance.AddExtension(typeRootNamespace, "NamespaceMembers", 
        "DirectIconNamespaceContent", typeof(DirectIconNamespaceContent));
      IconPrototypeManager.GetIconPrototype( null ); // just enforce it's static constructor

    }

    /// <summary>
    /// Parses a comma-separated list of command names into an array with one slot per list entry.
    /// Blank entries become null slots, so positions are kept: "Go, ,TurnLeft" gives a
    /// BaltieGoCommand, null and a BaltieTurnLeftCommand, and "Go," ends with a null. A null input
    /// returns an empty array.
    /// </summary>
    public static IconCommand[] FromSourceString(string value)
    {
      if (value == null)
        return new IconCommand[0];

      // Because the split is on ',', neither a name nor its '_' suffix can contain a comma. Such a
      // suffix would be cut into separate entries.
      string[] list = value.Split(',');
      FastArray<IconCommand> verticalIconsList = new FastArray<IconCommand>();
      foreach (string s in list)
      {
        // Trimming lets entries be separated by ", " as well as ",". It also means leading or
        // trailing spaces never reach a name or its suffix.
        string icon = s.Trim();
        if (icon.Length != 0)
        {
          try
          {
            // Uses the throwing overload, so unknown names and missing constructors surface as
            // exceptions that are handled below.
            IconCommand item = FromName(icon);
            verticalIconsList.Add(item);
          }
          catch (Exception e)
          {
            // While a Windows Forms message loop runs, the error goes to the application's
            // thread-exception handler and a null slot is kept, so the rest of the list still
            // loads. Without a loop, the exception propagates and the whole parse fails.
            if (System.Windows.Forms.Application.MessageLoop)
            {
              Application.OnThreadException(e);
              verticalIconsList.Add(null);
            }
            else
            {
              throw;
            }

          }
        }
        else
        {
          verticalIconsList.Add(null);
        }
      }
      return verticalIconsList.ToArray();
    }

    /// <summary>
    /// Throws for an unknown name. Use the two-argument overload with false to get null instead.
    /// </summary>
    public static IconCommand FromName(string name)
    {
      return FromName(name, true);
    }
     
    /// <summary>
    /// Builds a new command from a stored name, using the text before the first '_' to select the
    /// registered type. PrototypeCommand and FakeUnionPrototypeCommand receive a prototype fetched
    /// by that same text. Other types receive the text after the first '_' as a string argument
    /// when there is one, and otherwise their parameterless constructor is used. A null name
    /// returns null in both modes.
    /// </summary>
    public static IconCommand FromName( string name, bool throwExceptionOnError )
    {
      if(name == null)
        return null;
      // Only the first two parts are ever used. "Number_5" looks up "Number" (NumeralCommand) and
      // passes "5" to its string constructor, while "A_b_c" passes just "b". A name without '_'
      // gives a single part.
      string[] nameParts = name.Split('_');
      ConstructorCacheItem cit = IconCommandNameOverrideProvider.GetCacheTypeFromName(nameParts[0]);
      // In non-throwing mode an unknown name returns null, and an unknown name in FromSourceString
      // ends up in its exception handling.
      if (cit == null || cit.Type == null)
      {
        if( throwExceptionOnError )
        {
          throw new ArgumentOutOfRangeException("Command name '" + name + "' cannot be found.");
        }
        else
        {
          return null;
        }
      }
      Type type = cit.Type;

      // Types are compared exactly, so a subclass of PrototypeCommand would fall through to the
      // string or parameterless branch.
      if (type.Equals(typePrototypeCommand))
      {
        // The constructor is looked up once per cache item and stored on it, so later calls for
        // the same name skip reflection. In non-throwing mode a missing constructor returns null
        // and leaves the cache empty, so the search is repeated on the next call.
        if (cit.PrototypeConstructor == null)
        {
          cit.PrototypeConstructor = cit.Type.GetConstructor(
            BindingFlags.Public | BindingFlags.Instance, null,
            CallingConventions.Standard, prototypeConstructorTypes, null);
          if( throwExceptionOnError )
          {
            if(cit.PrototypeConstructor == null)
            {
              throw new InvalidOperationException("Cannot find prototype constructor on " + 
                cit.Type.FullName);
            }
          }
          else if(cit.PrototypeConstructor == null)
          {
            return null;
          }
        }

        // The prototype is fetched by the base name, not the full name, so any '_' suffix is
        // ignored for prototype commands.
        return (IconCommand)cit.PrototypeConstructor.Invoke(BindingFlags.Public | BindingFlags.Instance,
          null, new object[] {IconPrototypeManager.GetIconPrototype(nameParts[0])}, null );
      }
      else if( type.Equals( typeFakeUnionPrototypeCommand ) )
      {
        // Uses the same caching as the prototype branch, but the argument comes from the
        // fake-union prototype lookup.
        if ( cit.PrototypeConstructor == null )
        {
          cit.PrototypeConstructor = cit.Type.GetConstructor(
            BindingFlags.Public | BindingFlags.Instance, null,
            CallingConventions.Standard, fakeUnionPrototypeConstructorTypes, null);
          if( throwExceptionOnError )
          {
            if(cit.PrototypeConstructor == null)
            {
              throw new InvalidOperationException("Cannot find prototype constructor on " + 
                cit.Type.FullName);
            }
          }
          else if(cit.PrototypeConstructor == null)
          {
            return null;
          }
        }

        return (IconCommand)cit.PrototypeConstructor.Invoke(BindingFlags.Public | BindingFlags.Instance,
          null, new object[] {IconPrototypeManager.GetFakeUnionPrototype(nameParts[0])}, null );
      }
      else if(nameParts.Length > 1)
      {
        // A trailing '_' still chooses this branch: "Number_" passes an empty string rather than
        // using the parameterless constructor.
        if(cit.StringArgConstructor == null)
        {
          cit.StringArgConstructor = cit.Type.GetConstructor(
            BindingFlags.Public | BindingFlags.Instance, null,
            CallingConventions.Standard, stringArgConstructorTypes, null);
          if( throwExceptionOnError )
          {
            if(cit.StringArgConstructor == null)
            {
              throw new InvalidOperationException("Cannot find prototype constructor on " + 
                cit.Type.FullName);
            }
          }
          else if(cit.StringArgConstructor == null)
          {
            return null;
          }
        }
        // Parts after the second '_' are dropped, because only nameParts[1] is passed.
        return (IconCommand)cit.StringArgConstructor.Invoke(BindingFlags.Public | BindingFlags.Instance,
          null, new object[] {nameParts[1]}, null );
      }
      else
      {
        // Reached only for names without '_' whose type is neither prototype kind. A constructor
        // found here also stays cached on the item.
        if(cit.DefaultConstructor == null)
        {
          cit.DefaultConstructor = cit.Type.GetConstructor(
            BindingFlags.Public | BindingFlags.Instance, null,
            CallingConventions.Standard, nullConstructorTypes, null);

          if( throwExceptionOnError )
          {
            if(cit.DefaultConstructor == null)
            {
              throw new InvalidOperationException("Cannot find prototype constructor on " + 
                cit.Type.FullName);
            }
          }
          else if(cit.DefaultConstructor == null)
          {
            return null;
          }
        }

        // A null argument array invokes the parameterless constructor found above.
        return (IconCommand)cit.DefaultConstructor.Invoke(BindingFlags.Public | BindingFlags.Instance,
          null, null, null);
        
      }
    }
   
    
    /// <summary>
    /// One entry per registered name, shared by every IconCode through the static table. Each
    /// constructor field is filled on its own the first time its path is taken, so one name can
    /// cache both a string and a parameterless constructor.
    /// </summary>
    internal class ConstructorCacheItem
    {
      public Type Type;
      public ConstructorInfo PrototypeConstructor;
      public ConstructorInfo StringArgConstructor;
      public ConstructorInfo DefaultConstructor;
    }

    #endregion


    /// <summary>
    /// Initializes a new instance of the <see cref="IconCode"/> class.
    /// </summary>
    public IconCode(LanguageEntity owner) : base(owner)
    { 
      // Creates the collection bound to this code before the updater, in the same order as the
      // XML-loading constructor.
      icons = new IconCollection(this);
      CreateIconCodeUpdater();
    }

    /// <summary>
    /// Set by CreateIconCodeUpdater during construction. Updater, GetUpdaterCodeNode and
    /// GetCodeCompletionNode all read code nodes through it.
    /// </summary>
    protected AbstractIconCodeUpdater updater;

    public AbstractIconCodeUpdater Updater
    {
      get
      {
        return updater;
      }
    }

    /// <summary>
    /// Called from both constructors. A subclass can override it to supply a different updater for
    /// the same code.
    /// </summary>
    protected virtual void CreateIconCodeUpdater()
    {
      this.updater = new IconCodeUpdater( this );
    }

    protected IconCodeGenerator generator;

    /// <summary>
    /// Creates the generator on the first call and returns the same object afterwards, so all code
    /// generation for this instance shares one generator.
    /// </summary>
    public override ICodeGenerator CreateCodeGenerator()
    {
      if (generator == null)
      {
        generator = new IconCodeGenerator(false);
      }
      return generator;
    }

    /// <summary>
    /// Gets the active point at the given index.
    /// </summary>
    /// <param name="atIndex">The index.</param>
    /// <param name="template">The template.</param>
    /// <returns>The active point.</returns>
    public MELMEREN.CSharpParser.ActivePoint GetActivePoint(int atIndex, Template template)
    {
      // Builds a new tokenizer over the current Icons with the icon-code grammar and the given
      // template, so the result reflects the collection at call time. The finder then scans the
      // statements for the position atIndex.
      IconCodeActivePointFinder pf = new IconCodeActivePointFinder(atIndex, new BaltieTokenizer(IconCodeParserBase.IconCodeGrammar, Icons, template));
      pf.FindInStatements();
      return pf.ActivePoint;
    }

    #region Nav


    /// <summary>
    /// Finds the most specific code node for the given coordinates, searching the per-thread nodes
    /// first. When several contain the coordinates, a candidate replaces the current match if it
    /// starts after it or ends before it, which favours inner regions. The root is searched only
    /// when no thread node matches, and the root itself is the fallback. The result is null only if
    /// nothing matched and the updater has no root node.
    /// </summary>
    public CodeNode GetUpdaterCodeNode(SourceCode.TextCoordinates forCmdCoords)
    {
      ExtensionCodeNode rootCnode = Updater.CodeNode;
      ExtensionCodeNode[] cnodes = Updater.ThreadCodeNodes;
      CodeNode got = null;
      // Updater.ThreadCodeNodes may be null, in which case only the root is consulted.
      if (cnodes != null)
      {
        for (int i = 0; i < cnodes.Length; i++)
        {
          CodeNode test = cnodes[i].Find(forCmdCoords);
          if (test != null)
          {
            if (got == null)
              got = test;
            else
            {
              if (got.Region.Start.Coordinates < test.Region.Start.Coordinates || 
                test.Region.End.Coordinates < got.Region.End.Coordinates)
                got = test;
            }
          }
        }
      }
      if (got == null && rootCnode != null)
      {
        got = rootCnode.Find(forCmdCoords);
        if (got == null)
        {
          got = rootCnode;
        }
      }
      return got;
    }
    #endregion

    #region Code Completion

    /// <summary>
    /// Code completion works on the updater's root node, the same node GetUpdaterCodeNode falls
    /// back to.
    /// </summary>
    protected override ExtensionCodeNode GetCodeCompletionNode()
    {
      return Updater.CodeNode;
    }

    #endregion
    /// <summary>
    /// Builds a copy with a null owner. Its constructor gives it a fresh collection and updater,
    /// and each command is cloned into that collection in the original order. The generator stays
    /// unset until CreateCodeGenerator is called on the copy.
    /// </summary>
    public object Clone()
    {
      IconCode code = new IconCode((LanguageEntity)null);
      foreach (IconCommand ic in icons)
      {
        code.icons.FastAddWithNoCheck(ic.Clone());
      }
      return code;
    }

  }
}
