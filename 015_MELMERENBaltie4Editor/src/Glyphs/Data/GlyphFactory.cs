/*
 * Maps each icon command type to the glyph type that displays it, and builds glyphs for commands
 * on demand. The static constructor fills a type-keyed table with the built-in pairs. Each
 * registration finds the glyph's non-public single-argument constructor for that command type and
 * compiles a small dynamic method that calls it, so later creation does not go through reflection.
 * CreateInstance looks up the command's exact runtime type in the table and invokes the stored
 * delegate. All state is static and shared: the table, and a one-element type array that every
 * registration reuses.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data {
    /// <summary>
    /// Sealed, and used only through static members; the command-to-glyph table is process-wide, so
    /// a registration made anywhere affects every later CreateInstance call.
    /// </summary>
    public sealed class GlyphFactory {
        /// <summary>
        /// The private constructor stops instances from being created, since nothing here reads
        /// instance state.
        /// </summary>
        private GlyphFactory() {
        }

        /// <summary>
        /// Runs once, before the first static member is used. If any built-in registration throws
        /// here, the runtime wraps it in a TypeInitializationException, and the whole factory stays
        /// unusable for the life of the application domain.
        /// </summary>
        static GlyphFactory() {
            // The array is allocated with one slot because every glyph constructor looked up takes
            // exactly one argument. RegisterCommandType overwrites the slot with the concrete
            // command type before each lookup, so this initial value is replaced before it is ever
            // searched with.
            callingArgs = new Type[1] { typeof(IconCommand) };
            // An initial capacity of 1024 leaves ample room for the built-in entries registered
            // below plus later additions before the table has to grow.
            commandTypes = new Hashtable(1024);
            // Must run after both fields above are assigned, because every RegisterCommandType
            // call writes into callingArgs and adds to commandTypes; calling it earlier would
            // dereference the still-null fields.
            InitializeBuiltinGlyphs();
        }

        /// <summary>
        /// Registers the built-in pairs, 242 calls in all, one per line. Each key must be distinct
        /// because Hashtable.Add rejects duplicates. Repeating a command type anywhere in this list
        /// would throw inside the static constructor and disable the factory. Order has no effect
        /// on lookups.
        /// </summary>
        private static void InitializeBuiltinGlyphs() {
            // Each call validates both types, finds the glyph constructor that takes this command
            // type, compiles a delegate for it and stores it under the command type, so a
            // ReadAllLinesCommand later yields a ReadAllLinesGlyph.
            RegisterCommandType(typeof(ReadAllLinesCommand), typeof(ReadAllLinesGlyph));
            RegisterCommandType(typeof(BaltieDirectionCommand), typeof(BaltieDirectionGlyph));
            RegisterCommandType(typeof(DateTimeCommand), typeof(DateTimeGlyph));
            RegisterCommandType(typeof(ConvertToDateTimeCommand), typeof(ConvertToDateTimeGlyph));
            RegisterCommandType(typeof(LanguageConstructionCommand), typeof(LanguageConstructionGlyph));
            RegisterCommandType(typeof(ApplicationExitCommand), typeof(ApplicationExitGlyph));
            RegisterCommandType(typeof(BaltieRecedeCommand), typeof(BaltieRecedeGlyph));
            RegisterCommandType(typeof(BaltieSendTextCommand), typeof(BaltieSendTextGlyph));
            RegisterCommandType(typeof(BaltieWaitForTextCommand), typeof(BaltieWaitForTextGlyph));
            RegisterCommandType(typeof(PrototypeCommand), typeof(PrototypeGlyph));
            RegisterCommandType(typeof(FakeUnionPrototypeCommand), typeof(FakeUnionPrototypeGlyph));
            RegisterCommandType(typeof(SkyBoxCommand), typeof(SkyBoxGlyph));
            RegisterCommandType(typeof(TimerCommand), typeof(TimerGlyph));
            RegisterCommandType(typeof(LoadImageCommand), typeof(LoadImageGlyph));
            RegisterCommandType(typeof(RENSANIASaveImageCommand), typeof(RENSANIASaveImageGlyph));
            RegisterCommandType(typeof(RENSANIADrawImageCommand), typeof(RENSANIADrawImageGlyph));
            RegisterCommandType(typeof(InOutKeywordCommand), typeof(InOutKeywordGlyph));
            RegisterCommandType(typeof(OutKeywordCommand), typeof(OutKeywordGlyph));
            RegisterCommandType(typeof(MousePositionCommand), typeof(MousePositionGlyph));
            RegisterCommandType(typeof(MouseButtonsCommand), typeof(MouseButtonsGlyph));
            RegisterCommandType(typeof(IsKeyPressedCommand), typeof(IsKeyPressedGlyph));
            RegisterCommandType(typeof(ThreadInitializationCommand), typeof(ThreadInitializationGlyph));
            RegisterCommandType(typeof(SetCameraPositionCommand), typeof(SetCameraPositionGlyph));
            RegisterCommandType(typeof(BaltieUnconjureLastModelCommand), typeof(BaltieUnconjureLastModelGlyph));
            RegisterCommandType(typeof(BaltieUnconjureCubeCommand), typeof(BaltieUnconjureCubeGlyph));
            RegisterCommandType(typeof(MoreBaltie2DCommandsFakeUnionCommand), typeof(MoreBaltie2DCommandsFakeUnionGlyph));
            RegisterCommandType(typeof(MoreBaltie3DCommandsFakeUnionCommand), typeof(MoreBaltie3DCommandsFakeUnionGlyph));
            RegisterCommandType(typeof(BeepCommand), typeof(BeepGlyph));
            RegisterCommandType(typeof(ClearInputQueueCommand), typeof(ClearInputQueueGlyph));
            RegisterCommandType(typeof(LastKeyCharCommand), typeof(LastKeyCharGlyph));
            RegisterCommandType(typeof(LastKeyCommand), typeof(LastKeyGlyph));
            RegisterCommandType(typeof(PointCommand), typeof(PointGlyph));
            RegisterCommandType(typeof(RectangleCommand), typeof(RectangleGlyph));
            RegisterCommandType(typeof(BoxCommand), typeof(BoxGlyph));
            RegisterCommandType(typeof(Vector3Command), typeof(Vector3Glyph));
            RegisterCommandType(typeof(IsPointInRectangleCommand), typeof(IsPointInRectangleGlyph));
            RegisterCommandType(typeof(IsVectorInBoxCommand), typeof(IsVectorInBoxGlyph));
            RegisterCommandType(typeof(Baltie2DAreaClearBackgroundCommand), typeof(Baltie2DAreaClearBackgroundGlyph));
            RegisterCommandType(typeof(SaveSceneCommand), typeof(SaveSceneGlyph));
            RegisterCommandType(typeof(SaveBankCommand), typeof(SaveBankGlyph));
            RegisterCommandType(typeof(LoadSceneCommand), typeof(LoadSceneGlyph));
            RegisterCommandType(typeof(LoadBankCommand), typeof(LoadBankGlyph));
            RegisterCommandType(typeof(RENSANIAWrite3DCommand), typeof(RENSANIAWrite3DGlyph));
            RegisterCommandType(typeof(PlaySoundCommand), typeof(PlaySoundGlyph));
            RegisterCommandType(typeof(ClearSpaceCommand), typeof(ClearSpaceGlyph));
            RegisterCommandType(typeof(CountedCycleCommand), typeof(CountedCycleGlyph));
            RegisterCommandType(typeof(CountedCycleCounterCommand), typeof(CountedCycleCounterGlyph));
            RegisterCommandType(typeof(BaltieSpeedCommand), typeof(BaltieSpeedGlyph));
            RegisterCommandType(typeof(BaltieSayCommand), typeof(BaltieSayGlyph));
            RegisterCommandType(typeof(WaitCommand), typeof(WaitGlyph));
            RegisterCommandType(typeof(BaltieShowCommand), typeof(BaltieShowGlyph));
            RegisterCommandType(typeof(BaltieSpriteCommand), typeof(BaltieSpriteGlyph));
            RegisterCommandType(typeof(BaltieHideCommand), typeof(BaltieHideGlyph));
            RegisterCommandType(typeof(BaltieWithCloudletCommand), typeof(BaltieWithCloudletGlyph));
            RegisterCommandType(typeof(BaltieWithoutCloudletCommand), typeof(BaltieWithoutCloudletGlyph));
            RegisterCommandType(typeof(EqualsCommand), typeof(EqualsGlyph));
            RegisterCommandType(typeof(BaltieGoCommand), typeof(BaltieGoGlyph));
            RegisterCommandType(typeof(BaltieConjureCommand), typeof(BaltieConjureGlyph));
            RegisterCommandType(typeof(BaltieModelInFrontOfCommand), typeof(BaltieModelInFrontOfGlyph));
            RegisterCommandType(typeof(BaltieFrontPositionCommand), typeof(BaltieFrontPositionGlyph));
            RegisterCommandType(typeof(BaltieGetModelInFrontOfCommand), typeof(BaltieGetModelInFrontOfGlyph));
            RegisterCommandType(typeof(BaltieNearestTileDistanceCommand), typeof(BaltieNearestTileDistanceGlyph));
            RegisterCommandType(typeof(BaltieDownCommand), typeof(BaltieDownGlyph));
            RegisterCommandType(typeof(BaltieTurnLeftCommand), typeof(BaltieTurnLeftGlyph));
            RegisterCommandType(typeof(TransparencyCommand), typeof(TransparencyGlyph));
            RegisterCommandType(typeof(IndentCommand), typeof(IndentGlyph));
            RegisterCommandType(typeof(BlockCommentCommand), typeof(BlockCommentGlyph));
            RegisterCommandType(typeof(EndOfLineCommand), typeof(EndOfLineGlyph));
            RegisterCommandType(typeof(BaltieTurnRightCommand), typeof(BaltieTurnRightGlyph));
            RegisterCommandType(typeof(BaltieUpCommand), typeof(BaltieUpGlyph));
            RegisterCommandType(typeof(BraceCommand), typeof(BraceGlyph));
            RegisterCommandType(typeof(NumeralCommand), typeof(NumeralGlyph));
            RegisterCommandType(typeof(LiteralCommand), typeof(LiteralGlyph));
            RegisterCommandType(typeof(LineCommentCommand), typeof(LineCommentGlyph));
            RegisterCommandType(typeof(CommaCommand), typeof(CommaGlyph));
            RegisterCommandType(typeof(SemiCommaCommand), typeof(SemiCommaGlyph));
            RegisterCommandType(typeof(ContinueKeywordCommand), typeof(ContinueKeywordGlyph));
            RegisterCommandType(typeof(ForKeywordCommand), typeof(ForKeywordGlyph));
            RegisterCommandType(typeof(ForeachKeywordCommand), typeof(ForeachKeywordGlyph));
            RegisterCommandType(typeof(WhileKeywordCommand), typeof(WhileKeywordGlyph));
            RegisterCommandType(typeof(UsingKeywordCommand), typeof(UsingKeywordGlyph));
            RegisterCommandType(typeof(SquareBracketCommand), typeof(SquareBracketGlyph));
            RegisterCommandType(typeof(RoundBracketCommand), typeof(RoundBracketGlyph));
            RegisterCommandType(typeof(ElseKeywordCommand), typeof(ElseKeywordGlyph));
            RegisterCommandType(typeof(IfKeywordCommand), typeof(IfKeywordGlyph));
            RegisterCommandType(typeof(BreakKeywordCommand), typeof(BreakKeywordGlyph));
            RegisterCommandType(typeof(OperatorSymbolCommand), typeof(OperatorSymbolGlyph));
            RegisterCommandType(typeof(TextCommentCommand), typeof(TextCommentGlyph));
            RegisterCommandType(typeof(ImageCommentCommand), typeof(ImageCommentGlyph));
            RegisterCommandType(typeof(InlineCodeCommand), typeof(InlineCodeGlyph));
            RegisterCommandType(typeof(SourceCodeMethodCallCommand), typeof(SourceCodeMethodCallGlyph));
            RegisterCommandType(typeof(SourceCodeMethodHeaderCommand), typeof(SourceCodeMethodHeaderGlyph));
            RegisterCommandType(typeof(VariableCallCommand), typeof(VariableCallGlyph));
            RegisterCommandType(typeof(VariableHeaderCommand), typeof(VariableHeaderGlyph));
            RegisterCommandType(typeof(DoKeywordCommand), typeof(DoKeywordGlyph));
            RegisterCommandType(typeof(TypeCastKeywordCommand), typeof(TypeCastKeywordGlyph));
            RegisterCommandType(typeof(CheckedKeywordCommand), typeof(CheckedKeywordGlyph));
            RegisterCommandType(typeof(UncheckedKeywordCommand), typeof(UncheckedKeywordGlyph));
            RegisterCommandType(typeof(LockKeywordCommand), typeof(LockKeywordGlyph));
            RegisterCommandType(typeof(TryKeywordCommand), typeof(TryKeywordGlyph));
            RegisterCommandType(typeof(CatchKeywordCommand), typeof(CatchKeywordGlyph));
            RegisterCommandType(typeof(FinallyKeywordCommand), typeof(FinallyKeywordGlyph));
            RegisterCommandType(typeof(LogicalOperatorCommand), typeof(LogicalOperatorGlyph));
            RegisterCommandType(typeof(ReturnKeywordCommand), typeof(ReturnKeywordGlyph));
            RegisterCommandType(typeof(ThrowKeywordCommand), typeof(ThrowKeywordGlyph));
            RegisterCommandType(typeof(RandomNumberCommand), typeof(RandomNumberGlyph));
            RegisterCommandType(typeof(SwitchKeywordCommand), typeof(SwitchKeywordGlyph));
            RegisterCommandType(typeof(SwitchCaseKeywordCommand), typeof(SwitchCaseKeywordGlyph));
            RegisterCommandType(typeof(SwitchDefaultKeywordCommand), typeof(SwitchDefaultKeywordGlyph));
            RegisterCommandType(typeof(InverseFunctionCommand), typeof(InverseFunctionGlyph));
            RegisterCommandType(typeof(ColorCommand), typeof(ColorGlyph));
            RegisterCommandType(typeof(PenCommand), typeof(PenGlyph));
            RegisterCommandType(typeof(SolidBrushCommand), typeof(SolidBrushGlyph));
            RegisterCommandType(typeof(FontCommand), typeof(FontGlyph));
            RegisterCommandType(typeof(TernaryCondCommand), typeof(TernaryCondGlyph));
            RegisterCommandType(typeof(TernarySepCommand), typeof(TernarySepGlyph));
            RegisterCommandType(typeof(LittleBaltieCommand), typeof(LittleBaltieGlyph));
            RegisterCommandType(typeof(SetCharacterCommand), typeof(SetCharacterGlyph));
            RegisterCommandType(typeof(BaltieDeclarationCommand), typeof(BaltieDeclarationGlyph));
            RegisterCommandType(typeof(SafeTypeCastKeywordCommand), typeof(SafeTypeCastKeywordGlyph));
            RegisterCommandType(typeof(BaltieSetColorsCommand), typeof(BaltieSetColorsGlyph));
            RegisterCommandType(typeof(TypeIsSubclassOfKeywordCommand), typeof(TypeIsSubclassOfKeywordGlyph));
            RegisterCommandType(typeof(AnimationDefinitionCommand), typeof(AnimationDefinitionGlyph));
            RegisterCommandType(typeof(AnimationStartPositionCommand), typeof(AnimationStartPositionGlyph));
            RegisterCommandType(typeof(AnimationEndPositionCommand), typeof(AnimationEndPositionGlyph));
            RegisterCommandType(typeof(AnimationStartColorCommand), typeof(AnimationStartColorGlyph));
            RegisterCommandType(typeof(AnimationEndColorCommand), typeof(AnimationEndColorGlyph));
            RegisterCommandType(typeof(AnimationLoopTypeCommand), typeof(AnimationLoopTypeGlyph));
            RegisterCommandType(typeof(AnimationLoopCountCommand), typeof(AnimationLoopCountGlyph));
            RegisterCommandType(typeof(AnimationPhaseLoopTypeCommand), typeof(AnimationPhaseLoopTypeGlyph));
            RegisterCommandType(typeof(AnimationPhaseLoopCountCommand), typeof(AnimationPhaseLoopCountGlyph));
            RegisterCommandType(typeof(AnimationLoopTimeCommand), typeof(AnimationLoopTimeGlyph));
            RegisterCommandType(typeof(AnimationGoCommand), typeof(AnimationGoGlyph));
            RegisterCommandType(typeof(AnimationJoinCommand), typeof(AnimationJoinGlyph));
            RegisterCommandType(typeof(AnimationStopCommand), typeof(AnimationStopGlyph));
            RegisterCommandType(typeof(AnimationPhaseCommand), typeof(AnimationPhaseGlyph));
            RegisterCommandType(typeof(AnimationVisibilityCommand), typeof(AnimationVisibilityGlyph));
            RegisterCommandType(typeof(AnimationRewindCommand), typeof(AnimationRewindGlyph));
            RegisterCommandType(typeof(CountedCycleFinalValueCommand), typeof(CountedCycleFinalValueGlyph));
            RegisterCommandType(typeof(AudioPlayCommand), typeof(AudioPlayGlyph));
            RegisterCommandType(typeof(AudioDurationCommand), typeof(AudioDurationGlyph));
            RegisterCommandType(typeof(AudioCurrentPositionCommand), typeof(AudioCurrentPositionGlyph));
            RegisterCommandType(typeof(AudioBalanceCommand), typeof(AudioBalanceGlyph));
            RegisterCommandType(typeof(AudioVolumeCommand), typeof(AudioVolumeGlyph));
            RegisterCommandType(typeof(AudioStopCommand), typeof(AudioStopGlyph));
            RegisterCommandType(typeof(AudioPauseCommand), typeof(AudioPauseGlyph));
            RegisterCommandType(typeof(DrawTextFormatCommand), typeof(DrawTextFormatGlyph));
            RegisterCommandType(typeof(VideoPlayCommand), typeof(VideoPlayGlyph));
            RegisterCommandType(typeof(VideoAddCommand), typeof(VideoAddGlyph));
            RegisterCommandType(typeof(VideoDurationCommand), typeof(VideoDurationGlyph));
            RegisterCommandType(typeof(VideoCurrentPositionCommand), typeof(VideoCurrentPositionGlyph));
            RegisterCommandType(typeof(VideoBalanceCommand), typeof(VideoBalanceGlyph));
            RegisterCommandType(typeof(VideoVolumeCommand), typeof(VideoVolumeGlyph));
            RegisterCommandType(typeof(VideoStopCommand), typeof(VideoStopGlyph));
            RegisterCommandType(typeof(VideoPauseCommand), typeof(VideoPauseGlyph));
            RegisterCommandType(typeof(ObjectCreateCommand), typeof(ObjectCreateGlyph));
            RegisterCommandType(typeof(ThisReferenceCommand), typeof(ThisReferenceGlyph));
            RegisterCommandType(typeof(PressTimerCommand), typeof(PressTimerGlyph));
            RegisterCommandType(typeof(StopResetAndStartTimerCommand), typeof(StopResetAndStartTimerGlyph));
            RegisterCommandType(typeof(StopAndResetTimerCommand), typeof(StopAndResetTimerGlyph));
            RegisterCommandType(typeof(AnimationTableCommand), typeof(AnimationTableGlyph));
            RegisterCommandType(typeof(VideoTableCommand), typeof(VideoTableGlyph));
            RegisterCommandType(typeof(AudioTableCommand), typeof(AudioTableGlyph));
            // The tag commands and tag glyphs are written with partial namespaces because their
            // Xml namespaces are not imported by the using directives. These names resolve
            // relative to the enclosing MELMEREN namespace.
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BodyClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BodyClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BodyOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BodyOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BoldClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BoldClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BoldOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BoldOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.CloseOpeningXmlTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.CloseOpeningXmlTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.FontClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.FontClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.FontOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.FontOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.HeadClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.HeadClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.HeadOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.HeadOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.HtmlClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.HtmlClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.HtmlOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.HtmlOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ItalicClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ItalicClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ItalicOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ItalicOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.PClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.PClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.POpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.POpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TableClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TableClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TableOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TableOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TdClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TdClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TdOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TdOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TitleClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TitleClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TitleOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TitleOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TrClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TrClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.TrOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.TrOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.UnderlineClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.UnderlineClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.UnderlineOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.UnderlineOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.AOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.AOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ImgOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ImgOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.CenterOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.CenterOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BlockquoteOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BlockquoteOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.OLOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.OLOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ULOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ULOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.LIOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.LIOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DDOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DDOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DTOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DTOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DLOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DLOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.PreOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.PreOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.StrongOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.StrongOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SubOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SubOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SupOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SupOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.CodeOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.CodeOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.EmOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.EmOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H1OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H1OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H2OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H2OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H3OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H3OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H4OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H4OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H5OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H5OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H6OpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H6OpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SubClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SubClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SupClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SupClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.AClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.AClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ImgClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ImgClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.CenterClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.CenterClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BlockquoteClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BlockquoteClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.OLClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.OLClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.ULClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.ULClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.LIClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.LIClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DDClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DDClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DTClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DTClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.DLClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.DLClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.PreClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.PreClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.StrongClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.StrongClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.CodeClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.CodeClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.EmClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.EmClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H1ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H1ClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H2ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H2ClosingTagGlyph));
            // A non-Xml pair listed among the tag pairs. Its position is harmless because entries
            // are independent keys in the table.
            RegisterCommandType(typeof(BaltieRecognizeCommandCommand), typeof(BaltieRecognizeCommandGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H4ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H4ClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H5ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H5ClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H3ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H3ClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.H6ClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.H6ClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BrTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BrTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.HrTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.HrTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BigClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BigClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SmallClosingTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SmallClosingTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.BigOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.BigOpeningTagGlyph));
            RegisterCommandType(typeof(Baltie4.IconCode.Xml.SmallOpeningTagCommand), typeof(Baltie4.Editor.Glyphs.Xml.SmallOpeningTagGlyph));
            RegisterCommandType(typeof(ReadInputCommand), typeof(ReadInputGlyph));
            RegisterCommandType(typeof(WaitForInputCommand), typeof(WaitForInputGlyph));
            // The last built-in entry. Adding a pair means appending a line like this one, with a
            // glyph type that declares a non-public constructor taking exactly this command type.
            RegisterCommandType(typeof(NumberCommand), typeof(NumberGlyph));
        }

        /// <summary>
        /// Returns a new glyph for the given command. The glyph is built by the compiled delegate
        /// stored at registration, which calls the glyph's constructor with this command as its
        /// argument. A new glyph is produced on every call; nothing is cached per command instance.
        /// </summary>
        public static Glyph CreateInstance(IconCommand command) {
            // A null command is rejected before GetType, which would otherwise throw a
            // NullReferenceException.
            if (null == command) {
                throw new ArgumentNullException("command");
            }

            // The key is the exact runtime type. A class derived from a registered command type
            // finds no entry, because Hashtable compares Type keys by equality and not by
            // inheritance. A missing key yields null, and the cast of null to CacheItem succeeds.
            CacheItem ci = (CacheItem)commandTypes[command.GetType()];

            // Reached for any command whose concrete type was never registered. The exception
            // carries the full type name so the missing registration can be identified.
            if (ci == null) {
                throw new ArgumentException("command", "Command type not registered : " + command.GetType().FullName);
            }

            // The delegate returns object, so the result is cast back to Glyph. Registration
            // checked that the glyph type derives from Glyph, so for an entry made through
            // RegisterCommandType this cast holds.
            return (Glyph)ci.Delegate(command);
        }

        /// <summary>
        /// Adds one command-to-glyph pair. All validation and the constructor lookup happen before
        /// the table is touched, and the Add comes last, so a call that throws at any step leaves
        /// the table as it was. A second registration of the same command type throws at the Add.
        /// </summary>
        public static void RegisterCommandType(Type commandType, Type glyphType) {
            // Both arguments are checked for null first, because the following checks call methods
            // on them.
            if (null == commandType) {
                throw new ArgumentNullException("commandType");
            }
            if (null == glyphType) {
                throw new ArgumentNullException("glyphType");
            }
            // IsSubclassOf is strict, so passing IconCommand itself fails here, and so does any
            // type that only implements an interface; only classes deriving from IconCommand are
            // accepted.
            if (false == commandType.IsSubclassOf(typeof(IconCommand))) {
                throw new ArgumentException("commandType", "Type '" + commandType.FullName + "'is not an icon command");
            }
            // The same strict test applies to glyphs: Glyph itself is refused, and only derived
            // classes pass.
            if (false == glyphType.IsSubclassOf(typeof(Glyph))) {
                throw new ArgumentException("glyphType", "Type '" + glyphType.FullName + "'is not a glyph");
            }

            // The item is filled in step by step and stored only once its delegate exists, so the
            // table never holds an entry without a callable delegate.
            CacheItem ci = new CacheItem();
            ci.GlyphType = glyphType;

            // Reuses the shared one-element array as the parameter list for the lookup below.
            // Because the array is static, each registration overwrites the previous command type
            // in it. For example, registering NumberCommand leaves the slot holding
            // typeof(NumberCommand) until the next registration.
            callingArgs[0] = commandType;
            // Searches only non-public instance constructors, because NonPublic is given without
            // Public. A glyph that offers only a public constructor taking the command therefore
            // fails the lookup. The parameter list taken from callingArgs asks for a constructor
            // with exactly one parameter matched against commandType.
            ConstructorInfo ctor = glyphType.GetConstructor(BindingFlags.Instance | BindingFlags.CreateInstance | BindingFlags.NonPublic, null, CallingConventions.Standard, callingArgs, null);
            // With no matching constructor, registration stops here and nothing is added, so
            // CreateInstance will later report this command type as not registered.
            if (null == ctor) {
                throw new ArgumentException("glyphType", "Cannot find a constructor on the type " + glyphType.FullName);
            }

            // Compiles the call to the constructor into a delegate once, at registration. After
            // that, each CreateInstance call is a table lookup plus a direct delegate call,
            // instead of a reflection invocation per glyph.
            ci.Delegate = CreateMethod(ctor, commandType);
            // Keyed by the command type that was validated above. Hashtable.Add throws
            // ArgumentException if the key is already present, so a pair cannot be silently
            // replaced.
            commandTypes.Add(commandType, ci);
        }

        /// <summary>
        /// Builds a delegate that takes an IconCommand, calls the target constructor with it and
        /// returns the new object. The generated body has no type check on the argument. It depends
        /// on CreateInstance passing only commands whose runtime type is the registered key, which
        /// is the type the constructor was looked up for.
        /// </summary>
        private static CreateInstanceDelegate CreateMethod(ConstructorInfo target, Type commandType) {
            // The method is unnamed and is given the glyph type as its owner. A dynamic method
            // associated with a type can reach that type's non-public members, which is what lets
            // it call the non-public constructor found above. Its one parameter is declared as
            // IconCommand to match CreateInstanceDelegate.
            DynamicMethod method = new DynamicMethod(String.Empty, typeof(object), new Type[] { typeof(IconCommand) }, target.DeclaringType);
            ILGenerator gen = method.GetILGenerator();
            // Declares local slot 0, typed as the glyph class, to hold the newly constructed
            // object before it is returned.
            gen.DeclareLocal(target.DeclaringType);
            // Pushes the single argument, the command, which becomes the constructor's only
            // argument.
            gen.Emit(OpCodes.Ldarg_0);
            // Newobj allocates the glyph, runs the constructor with the command from the stack,
            // and leaves the new reference on the stack.
            gen.Emit(OpCodes.Newobj, target);
            // Stores the new glyph in local 0, which empties the stack.
            gen.Emit(OpCodes.Stloc_0);

            // Reloads the glyph so that it is the single value on the stack, as Ret requires for a
            // method that returns object.
            gen.Emit(OpCodes.Ldloc_0);
            gen.Emit(OpCodes.Ret);

            // Binding to CreateInstanceDelegate completes the dynamic method. From then on it can
            // be called like an ordinary delegate and no further IL can be emitted into it.
            return (CreateInstanceDelegate)method.CreateDelegate(typeof(CreateInstanceDelegate));
        }

        /// <summary>
        /// The signature matches the dynamic method exactly: one IconCommand parameter and an
        /// object result. CreateMethod relies on this match when it binds the method to this
        /// delegate type.
        /// </summary>
        private delegate object CreateInstanceDelegate(IconCommand iconCommand);

        /// <summary>
        /// One table entry: the glyph type paired with a command type, and the compiled constructor
        /// call that produces it.
        /// </summary>
        private class CacheItem {
            /// <summary>
            /// Set at registration to the validated glyph type whose constructor the delegate
            /// calls.
            /// </summary>
            public Type GlyphType;
            /// <summary>
            /// Never null in a stored entry, because RegisterCommandType adds the item only after
            /// this is assigned.
            /// </summary>
            public CreateInstanceDelegate Delegate;
        }

        /// <summary>
        /// Static field initializers run before the static constructor body, so this null is in
        /// place only until the static constructor assigns the real table. Keys are concrete
        /// IconCommand-derived types; values are CacheItem instances.
        /// </summary>
        private static Hashtable commandTypes = null;
        /// <summary>
        /// Shared scratch array for constructor lookups. Its one slot holds the command type of the
        /// most recent registration.
        /// </summary>
        private static Type[] callingArgs = null;
    }
}
