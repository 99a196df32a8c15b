/*
 * Holds a fixed table of string keys as compile-time constants, so code can name each key through
 * a checked identifier instead of repeating a raw literal. Most names are "Key" followed by the
 * value with underscores, tildes and dots dropped. For example, "cmd_VarCall_Constant~Pi" becomes
 * KeycmdVarCallConstantPi, and a value such as "2DAnimation" still gives a legal identifier.
 * Values come in a few shapes: bare words, dotted paths, "cmd_" keys, "cmd_VarCall_Constant~" keys
 * with a suffix, and short upper-case "IDA" codes. There are no methods and no mutable state; each
 * const is implicitly static and is read as HelpIndex.Name.
 */
using System;
using MELMEREN.Windows.Forms;


namespace MELMEREN.HelpCompiler
{
    internal sealed partial class HelpIndex
    {
        /// <summary>
        /// A C# identifier cannot begin with a digit, so "2DAnimation" could not be a member name
        /// on its own. Putting "Key" in front makes Key2DAnimation legal, while the value keeps its
        /// leading digit unchanged.
        /// </summary>
        public const string Key2DAnimation = "2DAnimation";

        /// <summary>
        /// "2DTiles" is a prefix of "2DTilesEditor", declared further down. A StartsWith test would
        /// accept both, while == compares whole strings ordinally and tells them apart.
        /// </summary>
        public const string Key2DTiles = "2DTiles";

        /// <summary>
        /// An opaque code key. The name is only "Key" plus the value, so the identifier carries no
        /// more information than the string itself, and searching for either one finds the other.
        /// </summary>
        public const string KeyIDAP2GW = "IDAP2GW";

        /// <summary>
        /// "ModeConjure2D" and "ModeConjure3D", declared further down, differ in one character.
        /// Ordinal equality separates them, but a prefix test on "ModeConjure" would match both.
        /// </summary>
        public const string KeyModeConjure2D = "ModeConjure2D";

        /// <summary>
        /// "ModeProgram2D" is a prefix of "ModeProgram2DWithBaltie" a few lines below. Only
        /// comparison of the full string keeps the two keys distinct.
        /// </summary>
        public const string KeyModeProgram2D = "ModeProgram2D";

        /// <summary>
        /// This value and "ModeProgram2DWithBaltie" share most of their words but are separate
        /// strings. Because the names are built from the values, the difference between the two
        /// names mirrors the difference between the two values exactly.
        /// </summary>
        public const string Key2DProgrammingModeWithoutBaltie = "2DProgrammingModeWithoutBaltie";

        public const string KeyModeProgram2DWithBaltie = "ModeProgram2DWithBaltie";

        public const string Key2DProgrammingModeWithBaltie = "2DProgrammingModeWithBaltie";

        /// <summary>
        /// These fields are const rather than static readonly, so the compiler copies each literal
        /// into every place that reads it. An edited value here reaches only code that is compiled
        /// again afterwards.
        /// </summary>
        public const string KeyConstants2D = "Constants2D";

        /// <summary>
        /// Being const, this key can serve as a case label in a switch on a string or as an
        /// attribute argument; a static readonly field could do neither.
        /// </summary>
        public const string Key2DWorld = "2DWorld";

        /// <summary>
        /// The 3D counterpart of the conjure key above. Its value has the same length and differs
        /// only in the digit, so code that trims or slices these keys by position would treat both
        /// alike.
        /// </summary>
        public const string KeyModeConjure3D = "ModeConjure3D";

        /// <summary>
        /// The leading digit is why this name, like Key2DTiles, needs its "Key" prefix to compile.
        /// </summary>
        public const string Key3DModels = "3DModels";

        /// <summary>
        /// "ModeProgram3D" prefixes "ModeProgram3DWithBaltie" two lines below, just as the 2D pair
        /// does above.
        /// </summary>
        public const string KeyModeProgram3D = "ModeProgram3D";

        public const string Key3DProgrammingModeWithoutBaltie = "3DProgrammingModeWithoutBaltie";

        public const string KeyModeProgram3DWithBaltie = "ModeProgram3DWithBaltie";

        public const string Key3DProgrammingModeWithBaltie = "3DProgrammingModeWithBaltie";

        /// <summary>
        /// Another value beginning with a digit. Apart from the prefix, the name is a verbatim copy
        /// of the value.
        /// </summary>
        public const string Key3DSpace = "3DSpace";

        public const string KeyBaltiesWorld = "BaltiesWorld";

        /// <summary>
        /// "Constants3D" is itself a prefix of "Constants3D.Textures", "Constants3D.Fog" and
        /// "Constants3D.RenderingSprites", declared further down.
        /// </summary>
        public const string KeyConstants3D = "Constants3D";

        /// <summary>
        /// The first "cmd_" key. The underscore after cmd is dropped in the name while the
        /// lower-case cmd is kept, so "cmd_Abs" maps to KeycmdAbs.
        /// </summary>
        public const string KeycmdAbs = "cmd_Abs";

        /// <summary>
        /// The name drops only the single underscore, since "DirectoriesFakeUnion" is already a
        /// valid identifier part.
        /// </summary>
        public const string KeycmdDirectoriesFakeUnion = "cmd_DirectoriesFakeUnion";

        /// <summary>
        /// The bare word "Directories" and the "cmd_" value on the previous line are distinct
        /// strings, and neither is a prefix of the other. Each key must therefore be used by its
        /// own constant.
        /// </summary>
        public const string KeyDirectories = "Directories";

        /// <summary>
        /// Inside cmd_ keys, a dot after RENSANIA is part of the value and must be kept.
        /// </summary>
        public const string KeycmdRENSANIATextureAddressingX = "cmd_RENSANIA.TextureAddressingX";

        /// <summary>
        /// Same shape as the X addressing key just above, differing only in the final letter, so
        /// any match against it must read the whole string.
        /// </summary>
        public const string KeycmdRENSANIATextureAddressingY = "cmd_RENSANIA.TextureAddressingY";

        /// <summary>
        /// An opaque code key, placed between named keys. Its position among the declarations has
        /// no effect, because const fields carry no order at run time.
        /// </summary>
        public const string KeyIDAQRJW = "IDAQRJW";

        public const string KeyActivation = "Activation";

        public const string KeyIDAG3HW = "IDAG3HW";

        /// <summary>
        /// "cmd_RENSANIA.PanelCursor" is a prefix of "cmd_RENSANIA.PanelCursorVisible", declared
        /// further down. Prefix matching would merge the two keys, whereas equality keeps them
        /// apart.
        /// </summary>
        public const string KeycmdRENSANIAPanelCursor = "cmd_RENSANIA.PanelCursor";

        /// <summary>
        /// Only the underscore is removed here: "cmd_XScreenCurrentDisplayMode" becomes
        /// KeycmdXScreenCurrentDisplayMode.
        /// </summary>
        public const string KeycmdXScreenCurrentDisplayMode = "cmd_XScreenCurrentDisplayMode";

        public const string KeycmdXConsoleUtilityCursorPosition = "cmd_XConsoleUtilityCursorPosition";

        /// <summary>
        /// Audio and video keys mostly come in parallel pairs: current position, duration, volume,
        /// pause, play, stop, balance and table. In each pair the values differ only in the word
        /// after "cmd_".
        /// </summary>
        public const string KeycmdAudioCurrentPosition = "cmd_AudioCurrentPosition";

        public const string KeycmdVideoCurrentPosition = "cmd_VideoCurrentPosition";

        /// <summary>
        /// A bare key with no prefix. Its "cmd_" relative on the next line adds both a prefix and a
        /// suffix, so the two share no prefix relationship.
        /// </summary>
        public const string KeySpriteAnimations = "SpriteAnimations";

        public const string KeycmdSpriteAnimationsFakeUnion = "cmd_SpriteAnimationsFakeUnion";

        public const string KeyIDAM3JW = "IDAM3JW";

        /// <summary>
        /// A dot cannot appear in an identifier, so the name joins the two segments:
        /// "ME.AnimatedModels" becomes KeyMEAnimatedModels.
        /// </summary>
        public const string KeyMEAnimatedModels = "ME.AnimatedModels";

        /// <summary>
        /// A plain word value; the name is just "Key" followed by it.
        /// </summary>
        public const string KeyArithmeticOperators = "ArithmeticOperators";

        /// <summary>
        /// The first "cmd_VarCall_Constant~" key. Both underscores and the tilde are dropped, so
        /// "cmd_VarCall_Constant~FileAttributesArchive" becomes cmd + VarCall + Constant +
        /// FileAttributesArchive, giving KeycmdVarCallConstantFileAttributesArchive. Text before
        /// the tilde is identical across the whole group, so only the suffix distinguishes these
        /// keys.
        /// </summary>
        public const string KeycmdVarCallConstantFileAttributesArchive = "cmd_VarCall_Constant~FileAttributesArchive";

        public const string KeycmdVarCallConstantFileAttributesReadOnly = "cmd_VarCall_Constant~FileAttributesReadOnly";

        /// <summary>
        /// One of five file-attribute constant keys. The fifth, the Normal key, is declared at the
        /// very end; declaration order changes nothing for const fields.
        /// </summary>
        public const string KeycmdVarCallConstantFileAttributesHidden = "cmd_VarCall_Constant~FileAttributesHidden";

        public const string KeycmdVarCallConstantFileAttributesSystem = "cmd_VarCall_Constant~FileAttributesSystem";

        /// <summary>
        /// A "cmd_" key rather than a "cmd_VarCall_Constant~" one. A test for the constant prefix
        /// does not match it, even though it shares the words FileAttributes.
        /// </summary>
        public const string KeycmdFileInfoAttributes = "cmd_FileInfoAttributes";

        /// <summary>
        /// A bare key with no tilde or "cmd_" part. It is separate from the constant keys just
        /// above despite the shared words.
        /// </summary>
        public const string KeyConstantsFileAttributes = "ConstantsFileAttributes";

        public const string KeycmdAudioFakeUnion = "cmd_AudioFakeUnion";

        /// <summary>
        /// "Audio" is a bare key. "cmd_AudioFakeUnion" above contains it but does not begin with
        /// it.
        /// </summary>
        public const string KeyAudio = "Audio";

        public const string KeycmdSpritePivotsFakeUnion = "cmd_SpritePivotsFakeUnion";

        public const string KeySpritePivot = "SpritePivot";

        public const string KeyCodeCompletion = "CodeCompletion";

        /// <summary>
        /// An opaque code ending in "IC" rather than "W". The name still just copies the value
        /// after "Key".
        /// </summary>
        public const string KeyIDAVR3IC = "IDAVR3IC";

        /// <summary>
        /// A dotted value; the name removes the dot, so "ModeConjure.ChooseBaltieBtn" becomes
        /// KeyModeConjureChooseBaltieBtn.
        /// </summary>
        public const string KeyModeConjureChooseBaltieBtn = "ModeConjure.ChooseBaltieBtn";

        /// <summary>
        /// Two dots are removed here, so three segments run together in the name while the value
        /// keeps both separators.
        /// </summary>
        public const string KeyModeProgramToolsBalties = "ModeProgram.Tools.Balties";

        /// <summary>
        /// A leading digit again, which is why the "Key" prefix is needed for a legal identifier.
        /// </summary>
        public const string Key2DIMBaltieSurface = "2DIMBaltieSurface";

        /// <summary>
        /// The suffix after the tilde is a single run of letters, so the name is simply the prefix
        /// words followed by it.
        /// </summary>
        public const string KeycmdVarCallConstantBaltieSuperSpeed = "cmd_VarCall_Constant~BaltieSuperSpeed";

        public const string KeyModeConjureBaltiesSpeed = "ModeConjure.BaltiesSpeed";

        /// <summary>
        /// "cmd_Speed" sits apart from "ModeConjure.BaltiesSpeed" above; a search for Speed would
        /// return both, but only exact values identify a key.
        /// </summary>
        public const string KeycmdSpeed = "cmd_Speed";

        public const string KeycmdBaltieDirection = "cmd_BaltieDirection";

        /// <summary>
        /// A "cmd_" key without tilde or dot; the name differs from the value only by the lost
        /// underscore and the "Key" prefix.
        /// </summary>
        public const string KeycmdBaltieSprite = "cmd_BaltieSprite";

        public const string KeyIDA52KW = "IDA52KW";

        /// <summary>
        /// The end-color key; its start-color partner follows on the next line. The two values
        /// differ only in the word after "Animation".
        /// </summary>
        public const string KeycmdAnimationEndColor = "cmd_AnimationEndColor";

        public const string KeycmdAnimationStartColor = "cmd_AnimationStartColor";

        /// <summary>
        /// "cmd_Color" is a prefix of "cmd_ColorProperty", "cmd_ColorR", "cmd_ColorG", "cmd_ColorB"
        /// and "cmd_ColorA". Only whole-string equality keeps the plain color key distinct.
        /// </summary>
        public const string KeycmdColor = "cmd_Color";

        /// <summary>
        /// The material color keys (specular, ambient, diffuse, emissive) all keep the dot after
        /// RENSANIA in the value and lose it in the name.
        /// </summary>
        public const string KeycmdRENSANIAMaterialSpecularColor = "cmd_RENSANIA.MaterialSpecularColor";

        public const string KeycmdRENSANIAFogColor = "cmd_RENSANIA.FogColor";

        public const string KeycmdColorProperty = "cmd_ColorProperty";

        public const string KeycmdRENSANIAMaterialAmbientColor = "cmd_RENSANIA.MaterialAmbientColor";

        /// <summary>
        /// The console fore-color key; its back-color partner follows two lines below, with a
        /// RENSANIA back-color key between them.
        /// </summary>
        public const string KeycmdXConsoleUtilityForeColor = "cmd_XConsoleUtilityForeColor";

        public const string KeycmdRENSANIABackColor = "cmd_RENSANIA.BackColor";

        public const string KeycmdXConsoleUtilityBackColor = "cmd_XConsoleUtilityBackColor";

        /// <summary>
        /// The first "cmd_OpSymbol_" key. Both underscores vanish in the name, so
        /// "cmd_OpSymbol_OnesComplement" becomes KeycmdOpSymbolOnesComplement.
        /// </summary>
        public const string KeycmdOpSymbolOnesComplement = "cmd_OpSymbol_OnesComplement";

        /// <summary>
        /// A bare key placed among the bitwise operator keys. It shares no prefix with them, since
        /// those begin with "cmd_".
        /// </summary>
        public const string KeyBitOperations = "BitOperations";

        public const string KeycmdOpSymbolBitwiseAnd = "cmd_OpSymbol_BitwiseAnd";

        public const string KeycmdOpSymbolBitwiseOr = "cmd_OpSymbol_BitwiseOr";

        /// <summary>
        /// The left-shift key; the right-shift key follows on the next line. Their values share the
        /// "cmd_OpSymbol_" prefix and differ in the first word after it.
        /// </summary>
        public const string KeycmdOpSymbolLeftShift = "cmd_OpSymbol_LeftShift";

        public const string KeycmdOpSymbolRightShift = "cmd_OpSymbol_RightShift";

        public const string KeyIDAW3HW = "IDAW3HW";

        /// <summary>
        /// "cmd_Brace" is unrelated by prefix to the bare "Braces" key declared much further down;
        /// they are separate strings.
        /// </summary>
        public const string KeycmdBrace = "cmd_Brace";

        public const string KeyBlocks = "Blocks";

        /// <summary>
        /// The break key; the continue key follows further down. Both are plain "cmd_" values with
        /// a single underscore.
        /// </summary>
        public const string KeycmdBreak = "cmd_Break";

        public const string KeycmdXModelIsSpriteFromModel = "cmd_XModelIsSpriteFromModel";

        /// <summary>
        /// A bare key written in mixed case. Because == on strings is case-sensitive, "CsharpMode"
        /// would not equal it.
        /// </summary>
        public const string KeyCSharpMode = "CSharpMode";

        /// <summary>
        /// "cmd_SwitchCase" and the bare "SwitchCase" further down map to KeycmdSwitchCase and
        /// KeySwitchCase. Keeping "cmd" in the name is what stops the two member names from
        /// clashing.
        /// </summary>
        public const string KeycmdSwitchCase = "cmd_SwitchCase";

        public const string KeycmdCatch = "cmd_Catch";

        public const string KeycmdFloor = "cmd_Floor";

        public const string KeycmdXConsoleUtilityFullscreen = "cmd_XConsoleUtilityFullscreen";

        /// <summary>
        /// Several opaque codes sit together here. As with the others, each name is the value with
        /// "Key" in front and nothing more.
        /// </summary>
        public const string KeyIDAPAJW = "IDAPAJW";

        public const string KeyIDAK4IW = "IDAK4IW";

        public const string KeyIDAZZIW = "IDAZZIW";

        public const string KeycmdContinue = "cmd_Continue";

        /// <summary>
        /// The recede key; its button form "ModeConjure.RecedeBtn" follows on the next line. The
        /// two are distinct strings linked only by the shared word.
        /// </summary>
        public const string KeycmdRecede = "cmd_Recede";

        public const string KeyModeConjureRecedeBtn = "ModeConjure.RecedeBtn";

        public const string KeycmdRENSANIAMaterialCullMode = "cmd_RENSANIA.MaterialCullMode";

        /// <summary>
        /// "cmd_Do" is a prefix of "cmd_Down", declared further down, so a StartsWith test on this
        /// value would also match that key.
        /// </summary>
        public const string KeycmdDo = "cmd_Do";

        /// <summary>
        /// "cmd_For" is a prefix of "cmd_Foreach" on the next line. Equality tells them apart;
        /// prefix matching would not.
        /// </summary>
        public const string KeycmdFor = "cmd_For";

        public const string KeycmdForeach = "cmd_Foreach";

        public const string KeycmdWhile = "cmd_While";

        /// <summary>
        /// "cmd_Comma" and "cmd_Comment", declared further down, share "cmd_Comm" but neither is a
        /// prefix of the other.
        /// </summary>
        public const string KeycmdComma = "cmd_Comma";

        public const string KeyIDAE1KW = "IDAE1KW";

        /// <summary>
        /// "SelectTileBtn" and "SelectModelBtn" are bare. "ModeConjure.SelectModelBtn", declared
        /// further down, is a different string whose name, KeyModeConjureSelectModelBtn, stays
        /// distinct because the "ModeConjure" segment survives.
        /// </summary>
        public const string KeySelectTileBtn = "SelectTileBtn";

        public const string KeySelectModelBtn = "SelectModelBtn";

        /// <summary>
        /// A dotted value with a long second segment. After the dot is removed, the name is the two
        /// segments joined.
        /// </summary>
        public const string KeyControlBaltieViaKeysConjuringModelsAndTiles = "ControlBaltieViaKeys.ConjuringModelsAndTiles";

        public const string KeyIDAA5FW = "IDAA5FW";

        /// <summary>
        /// The without-cloudlet key; the with-cloudlet key follows on the next line. They share
        /// "cmd_With" and split at the next character.
        /// </summary>
        public const string KeycmdWithoutCloudlet = "cmd_WithoutCloudlet";

        public const string KeycmdWithCloudlet = "cmd_WithCloudlet";

        public const string KeycmdConjure = "cmd_Conjure";

        /// <summary>
        /// Two segments joined once the dot is removed, as with the other "ModeConjure." keys.
        /// </summary>
        public const string KeyModeConjureConjureLastBtn = "ModeConjure.ConjureLastBtn";

        public const string KeycmdXSpriteAnimationTime = "cmd_XSpriteAnimationTime";

        public const string KeycmdAnimationLoopTime = "cmd_AnimationLoopTime";

        /// <summary>
        /// "Timers" is bare. Its "cmd_" relative on the next line also begins with "cmd_Timer", the
        /// value of the "cmd_Timer" key further down.
        /// </summary>
        public const string KeyTimers = "Timers";

        public const string KeycmdTimersFakeUnion = "cmd_TimersFakeUnion";

        public const string KeycmdStringSubstring = "cmd_StringSubstring";

        public const string KeyModeConjureWaitBtn = "ModeConjure.WaitBtn";

        /// <summary>
        /// "cmd_Wait" is a prefix of "cmd_WaitForText" on the next line.
        /// </summary>
        public const string KeycmdWait = "cmd_Wait";

        public const string KeycmdWaitForText = "cmd_WaitForText";

        public const string KeycmdColorR = "cmd_ColorR";

        /// <summary>
        /// "cmd_Number" is a prefix of every "cmd_Number_" key, such as "cmd_Number_Four",
        /// "cmd_Number_Nine" and "cmd_Number_Dot". A prefix test on it matches all of them as well
        /// as this key.
        /// </summary>
        public const string KeycmdNumber = "cmd_Number";

        public const string KeycmdXSpriteAnimation = "cmd_XSpriteAnimation";

        /// <summary>
        /// The suffix after the tilde is two letters, so the full name ends in Pi after the joined
        /// prefix words.
        /// </summary>
        public const string KeycmdVarCallConstantPi = "cmd_VarCall_Constant~Pi";

        public const string KeyIDA0APW = "IDA0APW";

        /// <summary>
        /// "cmd_Read" is a prefix of "cmd_ReadLine", and "cmd_ConsoleRead" likewise prefixes
        /// "cmd_ConsoleReadLine". Each pair is separated only by full comparison.
        /// </summary>
        public const string KeycmdRead = "cmd_Read";

        public const string KeycmdConsoleRead = "cmd_ConsoleRead";

        /// <summary>
        /// The wait-for-input key; the read-input key on the next line shares the "cmd_RENSANIA."
        /// prefix and differs after it.
        /// </summary>
        public const string KeycmdRENSANIAWaitForInput = "cmd_RENSANIA.WaitForInput";

        public const string KeycmdRENSANIAReadInput = "cmd_RENSANIA.ReadInput";

        public const string KeycmdConsoleReadLine = "cmd_ConsoleReadLine";

        public const string KeycmdReadLine = "cmd_ReadLine";

        public const string KeycmdRENSANIARead3D = "cmd_RENSANIA.Read3D";

        /// <summary>
        /// The underscore between Number and Four is kept in the value but dropped in the name,
        /// giving KeycmdNumberFour.
        /// </summary>
        public const string KeycmdNumberFour = "cmd_Number_Four";

        public const string KeyAnotherCommmands = "AnotherCommmands";

        public const string KeyIDANEPW = "IDANEPW";

        public const string KeyIDARIRW = "IDARIRW";

        /// <summary>
        /// A plain "cmd_" key; only its underscore is lost in the name.
        /// </summary>
        public const string KeycmdDateTime = "cmd_DateTime";

        public const string KeycmdSwitchDefault = "cmd_SwitchDefault";

        public const string KeycmdAnimationDefinition = "cmd_AnimationDefinition";

        /// <summary>
        /// The method-header key. "cmd_MethodCall", declared further down, shares "cmd_Method" and
        /// diverges after it.
        /// </summary>
        public const string KeycmdMethodHeader = "cmd_MethodHeader";

        public const string KeycmdOpSymbolDivision = "cmd_OpSymbol_Division";

        public const string KeycmdArrayLength = "cmd_ArrayLength";

        /// <summary>
        /// A digit can follow the first character of an identifier, so "cmd_Log10" maps to
        /// KeycmdLog10 with no change beyond the lost underscore.
        /// </summary>
        public const string KeycmdLog10 = "cmd_Log10";

        public const string KeycmdNumberNine = "cmd_Number_Nine";

        public const string KeyIDAX1RW = "IDAX1RW";

        /// <summary>
        /// The diffuse member of the material color keys, declared here apart from the others;
        /// grouping has no effect on const fields.
        /// </summary>
        public const string KeycmdRENSANIAMaterialDiffuseColor = "cmd_RENSANIA.MaterialDiffuseColor";

        /// <summary>
        /// The audio duration key; the video duration key follows on the next line.
        /// </summary>
        public const string KeycmdAudioDuration = "cmd_AudioDuration";

        public const string KeycmdVideoDuration = "cmd_VideoDuration";

        public const string KeyIDAASGW = "IDAASGW";

        public const string KeycmdVarCallConstantTemporaryFolder = "cmd_VarCall_Constant~TemporaryFolder";

        /// <summary>
        /// A bare key whose name is simply "Key" plus the value.
        /// </summary>
        public const string KeyDocumentationObjectBrowser = "DocumentationObjectBrowser";

        public const string KeyModeConjureDownBtn = "ModeConjure.DownBtn";

        /// <summary>
        /// The value that "cmd_Do" prefixes. Code matching these keys by prefix would need to check
        /// the longer key first.
        /// </summary>
        public const string KeycmdDown = "cmd_Down";

        public const string KeyIDA1J3IC = "IDA1J3IC";

        /// <summary>
        /// The trailing digit is allowed in the identifier. "KeyboardXButton1" is declared much
        /// further down, so the two button keys are not adjacent.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardXButton2 = "cmd_VarCall_Constant~KeyboardXButton2";

        public const string KeycmdNumberTwo = "cmd_Number_Two";

        public const string KeyIDA53KW = "IDA53KW";

        /// <summary>
        /// "ModeConjure.ModelEditorBtn" is a prefix of "ModeConjure.ModelEditorBtn2", declared
        /// further down; equality separates them.
        /// </summary>
        public const string KeyModeConjureModelEditorBtn = "ModeConjure.ModelEditorBtn";

        /// <summary>
        /// A leading digit again, so the "Key" prefix is what makes this name legal.
        /// </summary>
        public const string Key2DTilesEditor = "2DTilesEditor";

        public const string KeycmdElse = "cmd_Else";

        public const string KeycmdRENSANIAMaterialEmissiveColor = "cmd_RENSANIA.MaterialEmissiveColor";

        public const string KeycmdVarCallConstantEuler = "cmd_VarCall_Constant~Euler";

        /// <summary>
        /// The directory-exists key; the file-exists key on the next line shares the word Exists
        /// but not the prefix after "cmd_".
        /// </summary>
        public const string KeycmdDirectoryExists = "cmd_DirectoryExists";

        public const string KeycmdFileExists = "cmd_FileExists";

        /// <summary>
        /// One underscore separates OpSymbol and ExclusiveOr in the value; the name drops it, as it
        /// does for all "cmd_OpSymbol_" keys.
        /// </summary>
        public const string KeycmdOpSymbolExclusiveOr = "cmd_OpSymbol_ExclusiveOr";

        public const string KeycmdNumberMantissa = "cmd_Number_Mantissa";

        /// <summary>
        /// A bare key; the name is "Key" followed by the value.
        /// </summary>
        public const string KeyProgramExport = "ProgramExport";

        public const string KeycmdAnimationPhase = "cmd_AnimationPhase";

        public const string KeyIDA1ZRW = "IDA1ZRW";

        public const string KeycmdFinally = "cmd_Finally";

        public const string KeyIDAVIHW = "IDAVIHW";

        public const string KeyIDAVNEW = "IDAVNEW";

        /// <summary>
        /// The area and texture variants on this line and the next share the long prefix
        /// "cmd_RENSANIA.CreateGraphicsFrom" and differ only at the end.
        /// </summary>
        public const string KeycmdRENSANIACreateGraphicsFromBaltieArea = "cmd_RENSANIA.CreateGraphicsFromBaltieArea";

        public const string KeycmdRENSANIACreateGraphicsFromTexture = "cmd_RENSANIA.CreateGraphicsFromTexture";

        public const string KeyHardware = "Hardware";

        /// <summary>
        /// The volume key for audio; the video volume key follows on the next line.
        /// </summary>
        public const string KeycmdAudioVolume = "cmd_AudioVolume";

        public const string KeycmdVideoVolume = "cmd_VideoVolume";

        public const string KeyMainMenu = "MainMenu";

        /// <summary>
        /// "OB.Searching" and "OB.Navigation", declared further down, share the "OB." segment.
        /// Their names KeyOBSearching and KeyOBNavigation keep that segment with the dot removed.
        /// </summary>
        public const string KeyOBSearching = "OB.Searching";

        public const string KeySearchingInExamples = "SearchingInExamples";

        public const string KeycmdSquareBracket = "cmd_SquareBracket";

        /// <summary>
        /// One of the RENSANIA fog keys. The color, density, start, end and mode keys all carry the
        /// dot in the value.
        /// </summary>
        public const string KeycmdRENSANIAFogDensity = "cmd_RENSANIA.FogDensity";

        /// <summary>
        /// "cmd_Cos", declared further down, is a prefix of "cmd_Cosh". Likewise "cmd_Sin" prefixes
        /// "cmd_Sinh" and "cmd_Tan" prefixes "cmd_Tanh", so each hyperbolic key is told apart only
        /// by full comparison.
        /// </summary>
        public const string KeycmdCosh = "cmd_Cosh";

        public const string KeycmdSinh = "cmd_Sinh";

        public const string KeycmdTanh = "cmd_Tanh";

        public const string KeyIconForInlineCSharpCode = "IconForInlineCSharpCode";

        public const string KeyIDAX0GW = "IDAX0GW";

        public const string KeyIDABBHW = "IDABBHW";

        public const string KeyIDADZGW = "IDADZGW";

        /// <summary>
        /// The "Baltie" panel light suffix. It is distinct from the "RENSANIAPanel…" constant
        /// suffixes, although all sit behind the same tilde prefix.
        /// </summary>
        public const string KeycmdVarCallConstantBaltiePanelDirectionalLight = "cmd_VarCall_Constant~BaltiePanelDirectionalLight";

        public const string KeyImportModels = "ImportModels";

        /// <summary>
        /// "…RENSANIAPanelWorld", on the next line, is a prefix of this "…RENSANIAPanelWorld2D"
        /// value, and "…~RENSANIAPanel", further down, prefixes both.
        /// </summary>
        public const string KeycmdVarCallConstantRENSANIAPanelWorld2D = "cmd_VarCall_Constant~RENSANIAPanelWorld2D";

        public const string KeycmdVarCallConstantRENSANIAPanelWorld = "cmd_VarCall_Constant~RENSANIAPanelWorld";

        public const string KeyIDAQMEW = "IDAQMEW";

        public const string KeyInteractiveMode = "InteractiveMode";

        /// <summary>
        /// A short "cmd_" key; its name only loses the underscore.
        /// </summary>
        public const string KeycmdInv = "cmd_Inv";

        public const string KeyIDAGXKW = "IDAGXKW";

        public const string KeyIDAYXKW = "IDAYXKW";

        public const string KeyIDAARIW = "IDAARIW";

        public const string KeyIDA01IW = "IDA01IW";

        public const string KeyWorkingWithHelp = "WorkingWithHelp";

        /// <summary>
        /// The value has two dots, so the name runs three segments together.
        /// </summary>
        public const string KeyModeProgramCodePreviewSynchronization = "ModeProgram.CodePreview.Synchronization";

        public const string KeyIDAGYKW = "IDAGYKW";

        public const string KeyIDAC1IW = "IDAC1IW";

        public const string KeyIDA0BSW = "IDA0BSW";

        public const string KeyIDALMEW = "IDALMEW";

        /// <summary>
        /// The key-pressed key keeps the dot after RENSANIA; only the name removes it.
        /// </summary>
        public const string KeycmdRENSANIAIsKeyPressed = "cmd_RENSANIA.IsKeyPressed";

        /// <summary>
        /// "cmd_OpSymbol_LessThan" is a prefix of "cmd_OpSymbol_LessThanOrEqual", declared further
        /// down. The same holds for GreaterThan and GreaterThanOrEqual.
        /// </summary>
        public const string KeycmdOpSymbolLessThan = "cmd_OpSymbol_LessThan";

        public const string KeycmdModelInFrontOf = "cmd_ModelInFrontOf";

        public const string KeycmdOpSymbolEquality = "cmd_OpSymbol_Equality";

        public const string KeycmdOpSymbolGreaterThan = "cmd_OpSymbol_GreaterThan";

        public const string KeycmdNumberOne = "cmd_Number_One";

        /// <summary>
        /// The pen key. Brush keys appear separately: solid on the next line, linear gradient and
        /// texture further down.
        /// </summary>
        public const string KeycmdPen = "cmd_Pen";

        public const string KeycmdSolidBrush = "cmd_SolidBrush";

        public const string KeyIDAD2JW = "IDAD2JW";

        public const string KeycmdXSpriteAnimationNames = "cmd_XSpriteAnimationNames";

        public const string KeyIDAH3IW = "IDAH3IW";

        /// <summary>
        /// "…RENSANIAPanelViewportCamera", on the next line, is a prefix of this "…Camera2D" value.
        /// </summary>
        public const string KeycmdVarCallConstantRENSANIAPanelViewportCamera2D = "cmd_VarCall_Constant~RENSANIAPanelViewportCamera2D";

        public const string KeycmdVarCallConstantRENSANIAPanelViewportCamera = "cmd_VarCall_Constant~RENSANIAPanelViewportCamera";

        public const string KeyIDACP3IC = "IDACP3IC";

        /// <summary>
        /// The Oem suffixes keep their mixed casing, as in "Oemplus", "Oemcomma" and "Oemtilde"
        /// next to "OemPeriod". String == is case-sensitive, so "…KeyboardOemPlus" would not equal
        /// the value on the next line. The identifiers copy the same casing.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardOemQuotes = "cmd_VarCall_Constant~KeyboardOemQuotes";

        /// <summary>
        /// The lower-case "plus" is part of the value; the name
        /// KeycmdVarCallConstantKeyboardOemplus repeats it letter for letter.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardOemplus = "cmd_VarCall_Constant~KeyboardOemplus";

        public const string KeycmdVarCallConstantKeyboardOemcomma = "cmd_VarCall_Constant~KeyboardOemcomma";

        public const string KeycmdVarCallConstantKeyboardOemPeriod = "cmd_VarCall_Constant~KeyboardOemPeriod";

        public const string KeycmdVarCallConstantKeyboardOemMinus = "cmd_VarCall_Constant~KeyboardOemMinus";

        public const string KeycmdVarCallConstantKeyboardOemSemicolon = "cmd_VarCall_Constant~KeyboardOemSemicolon";

        public const string KeycmdVarCallConstantKeyboardOemOpenBrackets = "cmd_VarCall_Constant~KeyboardOemOpenBrackets";

        public const string KeycmdVarCallConstantKeyboardOemPipe = "cmd_VarCall_Constant~KeyboardOemPipe";

        public const string KeycmdVarCallConstantKeyboardOemBackslash = "cmd_VarCall_Constant~KeyboardOemBackslash";

        public const string KeycmdVarCallConstantKeyboardOemtilde = "cmd_VarCall_Constant~KeyboardOemtilde";

        public const string KeycmdVarCallConstantKeyboardOemQuestion = "cmd_VarCall_Constant~KeyboardOemQuestion";

        /// <summary>
        /// The four arrow keys follow in up, right, down, left order. Their values differ only in
        /// the final word.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardUp = "cmd_VarCall_Constant~KeyboardUp";

        public const string KeycmdVarCallConstantKeyboardRight = "cmd_VarCall_Constant~KeyboardRight";

        public const string KeycmdVarCallConstantKeyboardDown = "cmd_VarCall_Constant~KeyboardDown";

        public const string KeycmdVarCallConstantKeyboardLeft = "cmd_VarCall_Constant~KeyboardLeft";

        /// <summary>
        /// "…KeyboardO" is a prefix of every Oem value above. A prefix test on this key would also
        /// match those.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardO = "cmd_VarCall_Constant~KeyboardO";

        /// <summary>
        /// The digit keys are declared D9 first and then D0 to D8. Declaration order does not
        /// matter for const fields, and the trailing digit keeps each name legal.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardD9 = "cmd_VarCall_Constant~KeyboardD9";

        public const string KeycmdVarCallConstantKeyboardD0 = "cmd_VarCall_Constant~KeyboardD0";

        public const string KeycmdVarCallConstantKeyboardD1 = "cmd_VarCall_Constant~KeyboardD1";

        public const string KeycmdVarCallConstantKeyboardD2 = "cmd_VarCall_Constant~KeyboardD2";

        public const string KeycmdVarCallConstantKeyboardD3 = "cmd_VarCall_Constant~KeyboardD3";

        public const string KeycmdVarCallConstantKeyboardD4 = "cmd_VarCall_Constant~KeyboardD4";

        public const string KeycmdVarCallConstantKeyboardD5 = "cmd_VarCall_Constant~KeyboardD5";

        public const string KeycmdVarCallConstantKeyboardD6 = "cmd_VarCall_Constant~KeyboardD6";

        public const string KeycmdVarCallConstantKeyboardD7 = "cmd_VarCall_Constant~KeyboardD7";

        public const string KeycmdVarCallConstantKeyboardD8 = "cmd_VarCall_Constant~KeyboardD8";

        /// <summary>
        /// "…KeyboardA" is a prefix of "…KeyboardAlt", "…KeyboardAltModifier" and "…KeyboardAdd".
        /// Only equality isolates the single-letter key.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardA = "cmd_VarCall_Constant~KeyboardA";

        public const string KeycmdVarCallConstantKeyboardAlt = "cmd_VarCall_Constant~KeyboardAlt";

        public const string KeycmdVarCallConstantKeyboardB = "cmd_VarCall_Constant~KeyboardB";

        /// <summary>
        /// The back key follows "…KeyboardB", which is its prefix.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardBack = "cmd_VarCall_Constant~KeyboardBack";

        public const string KeycmdVarCallConstantKeyboardC = "cmd_VarCall_Constant~KeyboardC";

        /// <summary>
        /// "…KeyboardC" prefixes CapsLock, Ctrl and ControlModifier. Ctrl and ControlModifier are
        /// separate spellings, and neither is a prefix of the other.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardCapsLock = "cmd_VarCall_Constant~KeyboardCapsLock";

        public const string KeycmdVarCallConstantKeyboardCtrl = "cmd_VarCall_Constant~KeyboardCtrl";

        /// <summary>
        /// "…KeyboardD" prefixes D0 to D9, Delete, Decimal, Down and Divide. This is the widest
        /// prefix overlap among the keyboard keys.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardD = "cmd_VarCall_Constant~KeyboardD";

        public const string KeycmdVarCallConstantKeyboardDelete = "cmd_VarCall_Constant~KeyboardDelete";

        public const string KeycmdVarCallConstantKeyboardDecimal = "cmd_VarCall_Constant~KeyboardDecimal";

        public const string KeycmdVarCallConstantKeyboardE = "cmd_VarCall_Constant~KeyboardE";

        /// <summary>
        /// "…KeyboardE" prefixes End, Enter and Escape; those three share no longer common prefix.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardEnd = "cmd_VarCall_Constant~KeyboardEnd";

        public const string KeycmdVarCallConstantKeyboardEnter = "cmd_VarCall_Constant~KeyboardEnter";

        public const string KeycmdVarCallConstantKeyboardEscape = "cmd_VarCall_Constant~KeyboardEscape";

        public const string KeycmdVarCallConstantKeyboardF = "cmd_VarCall_Constant~KeyboardF";

        /// <summary>
        /// "…KeyboardF1" is a prefix of F10, F11 and F12, which are declared right after it and
        /// before F2. The text order is alphabetical, not numeric, and has no run-time effect.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardF1 = "cmd_VarCall_Constant~KeyboardF1";

        public const string KeycmdVarCallConstantKeyboardF10 = "cmd_VarCall_Constant~KeyboardF10";

        public const string KeycmdVarCallConstantKeyboardF11 = "cmd_VarCall_Constant~KeyboardF11";

        public const string KeycmdVarCallConstantKeyboardF12 = "cmd_VarCall_Constant~KeyboardF12";

        public const string KeycmdVarCallConstantKeyboardF2 = "cmd_VarCall_Constant~KeyboardF2";

        public const string KeycmdVarCallConstantKeyboardF3 = "cmd_VarCall_Constant~KeyboardF3";

        public const string KeycmdVarCallConstantKeyboardF4 = "cmd_VarCall_Constant~KeyboardF4";

        public const string KeycmdVarCallConstantKeyboardF5 = "cmd_VarCall_Constant~KeyboardF5";

        public const string KeycmdVarCallConstantKeyboardF6 = "cmd_VarCall_Constant~KeyboardF6";

        public const string KeycmdVarCallConstantKeyboardF7 = "cmd_VarCall_Constant~KeyboardF7";

        public const string KeycmdVarCallConstantKeyboardF8 = "cmd_VarCall_Constant~KeyboardF8";

        public const string KeycmdVarCallConstantKeyboardF9 = "cmd_VarCall_Constant~KeyboardF9";

        public const string KeycmdVarCallConstantKeyboardG = "cmd_VarCall_Constant~KeyboardG";

        public const string KeycmdVarCallConstantKeyboardH = "cmd_VarCall_Constant~KeyboardH";

        /// <summary>
        /// The home key follows "…KeyboardH", its prefix, on the line above.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardHome = "cmd_VarCall_Constant~KeyboardHome";

        public const string KeycmdVarCallConstantKeyboardI = "cmd_VarCall_Constant~KeyboardI";

        public const string KeycmdVarCallConstantKeyboardInsert = "cmd_VarCall_Constant~KeyboardInsert";

        public const string KeycmdVarCallConstantKeyboardJ = "cmd_VarCall_Constant~KeyboardJ";

        public const string KeycmdVarCallConstantKeyboardK = "cmd_VarCall_Constant~KeyboardK";

        public const string KeycmdVarCallConstantKeyboardL = "cmd_VarCall_Constant~KeyboardL";

        public const string KeycmdVarCallConstantKeyboardM = "cmd_VarCall_Constant~KeyboardM";

        /// <summary>
        /// The space key is one of five values beginning with "…KeyboardS"; Shift, ShiftModifier,
        /// ScrollLock and Subtract are the others.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardSpace = "cmd_VarCall_Constant~KeyboardSpace";

        public const string KeycmdVarCallConstantKeyboardControlModifier = "cmd_VarCall_Constant~KeyboardControlModifier";

        /// <summary>
        /// "…KeyboardN" prefixes NumLock, the NumPad0 to NumPad9 keys and None.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardN = "cmd_VarCall_Constant~KeyboardN";

        public const string KeycmdVarCallConstantKeyboardNumLock = "cmd_VarCall_Constant~KeyboardNumLock";

        /// <summary>
        /// "…KeyboardP" prefixes PageDown, PageUp, Pause and PrintScreen. PageDown and PageUp share
        /// "…KeyboardPage" but neither contains the other.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardP = "cmd_VarCall_Constant~KeyboardP";

        public const string KeycmdVarCallConstantKeyboardPageDown = "cmd_VarCall_Constant~KeyboardPageDown";

        public const string KeycmdVarCallConstantKeyboardPageUp = "cmd_VarCall_Constant~KeyboardPageUp";

        public const string KeycmdVarCallConstantKeyboardPause = "cmd_VarCall_Constant~KeyboardPause";

        public const string KeycmdVarCallConstantKeyboardPrintScreen = "cmd_VarCall_Constant~KeyboardPrintScreen";

        public const string KeycmdVarCallConstantKeyboardQ = "cmd_VarCall_Constant~KeyboardQ";

        public const string KeycmdVarCallConstantKeyboardR = "cmd_VarCall_Constant~KeyboardR";

        public const string KeycmdVarCallConstantKeyboardS = "cmd_VarCall_Constant~KeyboardS";

        public const string KeycmdVarCallConstantKeyboardScrollLock = "cmd_VarCall_Constant~KeyboardScrollLock";

        /// <summary>
        /// "…KeyboardShift" is a prefix of "…KeyboardShiftModifier", declared further down.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardShift = "cmd_VarCall_Constant~KeyboardShift";

        public const string KeycmdVarCallConstantKeyboardT = "cmd_VarCall_Constant~KeyboardT";

        public const string KeycmdVarCallConstantKeyboardTab = "cmd_VarCall_Constant~KeyboardTab";

        public const string KeycmdVarCallConstantKeyboardU = "cmd_VarCall_Constant~KeyboardU";

        public const string KeycmdVarCallConstantKeyboardV = "cmd_VarCall_Constant~KeyboardV";

        public const string KeycmdVarCallConstantKeyboardW = "cmd_VarCall_Constant~KeyboardW";

        public const string KeycmdVarCallConstantKeyboardX = "cmd_VarCall_Constant~KeyboardX";

        public const string KeycmdVarCallConstantKeyboardY = "cmd_VarCall_Constant~KeyboardY";

        public const string KeycmdVarCallConstantKeyboardZ = "cmd_VarCall_Constant~KeyboardZ";

        /// <summary>
        /// The close-brackets key sits after Z, far from the open-brackets key, and keeps the Oem
        /// casing used by that key.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardOemCloseBrackets = "cmd_VarCall_Constant~KeyboardOemCloseBrackets";

        public const string KeyKeyboardShortcuts = "KeyboardShortcuts";

        public const string KeyIDADKNW = "IDADKNW";

        /// <summary>
        /// A bare "Constants…" key. "Constants" alone, declared further down, is its prefix.
        /// </summary>
        public const string KeyConstantsKeysAndMouseButtons = "ConstantsKeysAndMouseButtons";

        /// <summary>
        /// "Checked" and "cmd_Checked" map to KeyChecked and KeycmdChecked. The surviving "cmd"
        /// keeps the two names from colliding.
        /// </summary>
        public const string KeyChecked = "Checked";

        public const string KeycmdSafeTypeCast = "cmd_SafeTypeCast";

        public const string KeycmdChecked = "cmd_Checked";

        public const string KeycmdTypeIsSubclassOf = "cmd_TypeIsSubclassOf";

        public const string KeycmdLock = "cmd_Lock";

        public const string KeycmdThisReference = "cmd_ThisReference";

        /// <summary>
        /// "cmd_Unchecked" does not begin with "cmd_Checked", so the two never overlap under prefix
        /// matching.
        /// </summary>
        public const string KeycmdUnchecked = "cmd_Unchecked";

        public const string KeycmdUsing = "cmd_Using";

        public const string KeycmdClone = "cmd_Clone";

        public const string KeyIDAOUKW = "IDAOUKW";

        public const string KeyIDAWXJW = "IDAWXJW";

        /// <summary>
        /// "cmd_RENSANIA.LastKey" is a prefix of "cmd_RENSANIA.LastKeyChar", declared further down.
        /// </summary>
        public const string KeycmdRENSANIALastKey = "cmd_RENSANIA.LastKey";

        public const string KeycmdRENSANIASprites = "cmd_RENSANIA.Sprites";

        /// <summary>
        /// This value has no dot after RENSANIA, unlike most RENSANIA command keys. It must stay
        /// exactly as written to match its topic.
        /// </summary>
        public const string KeycmdRENSANIACollideWith = "cmd_RENSANIACollideWith";

        public const string KeyCommentsAndIndent = "CommentsAndIndent";

        public const string KeyIDARLHW = "IDARLHW";

        public const string KeycmdAnimationEndPosition = "cmd_AnimationEndPosition";

        public const string KeycmdRENSANIAFogEnd = "cmd_RENSANIA.FogEnd";

        public const string KeycmdRENSANIAEndUpdate = "cmd_RENSANIA.EndUpdate";

        /// <summary>
        /// The false and true constant keys differ only in the suffix word.
        /// </summary>
        public const string KeycmdVarCallConstantFalse = "cmd_VarCall_Constant~False";

        public const string KeycmdVarCallConstantTrue = "cmd_VarCall_Constant~True";

        /// <summary>
        /// The bare "cmd_VarCall_Constant", with no tilde or suffix, is the common prefix of every
        /// "cmd_VarCall_Constant~" value. A StartsWith test with it matches all of those keys and
        /// this one.
        /// </summary>
        public const string KeycmdVarCallConstant = "cmd_VarCall_Constant";

        /// <summary>
        /// "Constants" is a prefix of all the "Constants…" keys, such as "Constants2D",
        /// "ConstantsMath" and "ConstantsCursors".
        /// </summary>
        public const string KeyConstants = "Constants";

        public const string KeyIDAAGNW = "IDAAGNW";

        public const string KeyIDAF3MW = "IDAF3MW";

        public const string KeyIDAGPMW = "IDAGPMW";

        public const string KeyIDAZNMW = "IDAZNMW";

        /// <summary>
        /// Removing the dot from "Constants2D.Animations" gives KeyConstants2DAnimations, which
        /// differs from KeyConstants2D only by the suffix.
        /// </summary>
        public const string KeyConstants2DAnimations = "Constants2D.Animations";

        public const string KeyIDAMRMW = "IDAMRMW";

        public const string KeyIDA3LMW = "IDA3LMW";

        public const string KeyContacts = "Contacts";

        /// <summary>
        /// The first of a run of "cmd_RENSANIA.Add…" keys (line, rectangle, sphere and so on). They
        /// share a prefix and are told apart only by the shape word.
        /// </summary>
        public const string KeycmdRENSANIAAddLine = "cmd_RENSANIA.AddLine";

        public const string KeycmdRENSANIAAddRectangle = "cmd_RENSANIA.AddRectangle";

        public const string KeycmdRENSANIAAddSphere = "cmd_RENSANIA.AddSphere";

        public const string KeycmdRENSANIAAddBox = "cmd_RENSANIA.AddBox";

        public const string KeycmdRENSANIAAddHemisphere = "cmd_RENSANIA.AddHemisphere";

        public const string KeycmdRENSANIAAddPolygon = "cmd_RENSANIA.AddPolygon";

        public const string KeycmdRENSANIAAddTorus = "cmd_RENSANIA.AddTorus";

        public const string KeycmdRENSANIAAddCircular = "cmd_RENSANIA.AddCircular";

        public const string KeycmdRENSANIAAddText = "cmd_RENSANIA.AddText";

        public const string KeycmdRENSANIAAddTriangle = "cmd_RENSANIA.AddTriangle";

        public const string KeycmdRENSANIAAddCylinder = "cmd_RENSANIA.AddCylinder";

        public const string KeyIDANWLW = "IDANWLW";

        public const string KeyIDAGYGW = "IDAGYGW";

        public const string KeyConsoleProgrammingMode = "ConsoleProgrammingMode";

        public const string KeyIDASQKW = "IDASQKW";

        /// <summary>
        /// "CommandCopy" and "CopyCommands" use the same words in different order. Each is its own
        /// string and its own constant.
        /// </summary>
        public const string KeyCommandCopy = "CommandCopy";

        public const string KeyCopyCommands = "CopyCommands";

        public const string KeyIDA5TGW = "IDA5TGW";

        public const string KeyIDALSJW = "IDALSJW";

        /// <summary>
        /// The file-copy key; file-move and file-delete keys further down follow the same
        /// "cmd_File…" pattern.
        /// </summary>
        public const string KeycmdFileCopy = "cmd_FileCopy";

        public const string KeycmdCos = "cmd_Cos";

        /// <summary>
        /// Another bare "Constants…" key. Its name simply prefixes "Key" to the value.
        /// </summary>
        public const string KeyConstantsDrawing = "ConstantsDrawing";

        public const string KeyIDANHQW = "IDANHQW";

        public const string KeyIDAT3GW = "IDAT3GW";

        public const string KeyIDAHRPW = "IDAHRPW";

        /// <summary>
        /// Drawing keys come in two families: "cmd_Graphics…" and "cmd_RENSANIA.Draw…". Several
        /// actions such as line, rectangle, ellipse and image appear in both, and only the part
        /// before the action word differs.
        /// </summary>
        public const string KeycmdAdvancedBitmapsFakeUnion = "cmd_AdvancedBitmapsFakeUnion";

        public const string KeyImagesAndGraphics = "ImagesAndGraphics";

        public const string KeyDrawingToArea = "DrawingToArea";

        public const string KeycmdGraphicsDrawBezier = "cmd_GraphicsDrawBezier";

        /// <summary>
        /// The RENSANIA pixel key has no "cmd_Graphics…" counterpart among these constants.
        /// </summary>
        public const string KeycmdRENSANIADrawPixel = "cmd_RENSANIA.DrawPixel";

        public const string KeycmdGraphicsDrawLine = "cmd_GraphicsDrawLine";

        public const string KeycmdGraphicsDrawRectangle = "cmd_GraphicsDrawRectangle";

        public const string KeycmdRENSANIADrawEllipse = "cmd_RENSANIA.DrawEllipse";

        public const string KeycmdGraphicsDrawEllipse = "cmd_GraphicsDrawEllipse";

        public const string KeycmdGraphicsDrawCurve = "cmd_GraphicsDrawCurve";

        public const string KeycmdRENSANIADrawRectangle = "cmd_RENSANIA.DrawRectangle";

        public const string KeycmdGraphicsDrawArc = "cmd_GraphicsDrawArc";

        public const string KeycmdRENSANIADrawImage = "cmd_RENSANIA.DrawImage";

        /// <summary>
        /// The any-tile key; "cmd_RENSANIA.AnyModel", declared further down, shares the "Any" stem.
        /// </summary>
        public const string KeycmdRENSANIAAnyTile = "cmd_RENSANIA.AnyTile";

        public const string KeycmdRENSANIADrawLine = "cmd_RENSANIA.DrawLine";

        public const string KeycmdGraphicsDrawString = "cmd_GraphicsDrawString";

        public const string KeycmdGraphicsFillEllipse = "cmd_GraphicsFillEllipse";

        /// <summary>
        /// The fill keys for ellipse, pie and rectangle share "cmd_GraphicsFill".
        /// "cmd_GraphicsDrawPie" on a later line pairs with the pie fill key.
        /// </summary>
        public const string KeycmdGraphicsFillPie = "cmd_GraphicsFillPie";

        public const string KeycmdGraphicsFillRectangle = "cmd_GraphicsFillRectangle";

        public const string KeycmdGraphicsDrawPie = "cmd_GraphicsDrawPie";

        public const string KeycmdGraphicsDrawImage = "cmd_GraphicsDrawImage";

        public const string KeyStepping = "Stepping";

        /// <summary>
        /// "cmd_Round", declared further down, is a prefix of this "cmd_RoundBracket" value.
        /// </summary>
        public const string KeycmdRoundBracket = "cmd_RoundBracket";

        /// <summary>
        /// The first of the cursor constant keys. Each suffix begins with "Cursors" followed by the
        /// cursor word.
        /// </summary>
        public const string KeycmdVarCallConstantCursorsWaitCursor = "cmd_VarCall_Constant~CursorsWaitCursor";

        public const string KeycmdVarCallConstantCursorsHSplit = "cmd_VarCall_Constant~CursorsHSplit";

        public const string KeycmdVarCallConstantCursorsDefault = "cmd_VarCall_Constant~CursorsDefault";

        public const string KeycmdVarCallConstantCursorsCross = "cmd_VarCall_Constant~CursorsCross";

        public const string KeycmdVarCallConstantCursorsUpArrow = "cmd_VarCall_Constant~CursorsUpArrow";

        public const string KeycmdVarCallConstantCursorsHelp = "cmd_VarCall_Constant~CursorsHelp";

        /// <summary>
        /// "…CursorsNo" is a prefix of "…CursorsNoMoveHoriz", "…CursorsNoMove2D" and
        /// "…CursorsNoMoveVert" below it.
        /// </summary>
        public const string KeycmdVarCallConstantCursorsNo = "cmd_VarCall_Constant~CursorsNo";

        public const string KeycmdVarCallConstantCursorsPanSW = "cmd_VarCall_Constant~CursorsPanSW";

        public const string KeycmdVarCallConstantCursorsPanSE = "cmd_VarCall_Constant~CursorsPanSE";

        public const string KeycmdVarCallConstantCursorsPanNW = "cmd_VarCall_Constant~CursorsPanNW";

        public const string KeycmdVarCallConstantCursorsPanNE = "cmd_VarCall_Constant~CursorsPanNE";

        public const string KeycmdVarCallConstantCursorsPanWest = "cmd_VarCall_Constant~CursorsPanWest";

        public const string KeycmdVarCallConstantCursorsPanEast = "cmd_VarCall_Constant~CursorsPanEast";

        public const string KeycmdVarCallConstantCursorsNoMoveHoriz = "cmd_VarCall_Constant~CursorsNoMoveHoriz";

        /// <summary>
        /// The digit inside the suffix is allowed because it is not the first character of the
        /// identifier.
        /// </summary>
        public const string KeycmdVarCallConstantCursorsNoMove2D = "cmd_VarCall_Constant~CursorsNoMove2D";

        public const string KeycmdVarCallConstantCursorsNoMoveVert = "cmd_VarCall_Constant~CursorsNoMoveVert";

        public const string KeycmdVarCallConstantCursorsPanSouth = "cmd_VarCall_Constant~CursorsPanSouth";

        public const string KeycmdVarCallConstantCursorsPanNorth = "cmd_VarCall_Constant~CursorsPanNorth";

        public const string KeycmdVarCallConstantCursorsHand = "cmd_VarCall_Constant~CursorsHand";

        public const string KeycmdVarCallConstantCursorsAppStarting = "cmd_VarCall_Constant~CursorsAppStarting";

        public const string KeycmdVarCallConstantCursorsArrow = "cmd_VarCall_Constant~CursorsArrow";

        public const string KeycmdVarCallConstantCursorsIBeam = "cmd_VarCall_Constant~CursorsIBeam";

        public const string KeycmdVarCallConstantCursorsVSplit = "cmd_VarCall_Constant~CursorsVSplit";

        public const string KeycmdVarCallConstantCursorsSizeAll = "cmd_VarCall_Constant~CursorsSizeAll";

        public const string KeycmdVarCallConstantCursorsSizeNS = "cmd_VarCall_Constant~CursorsSizeNS";

        public const string KeycmdVarCallConstantCursorsSizeNESW = "cmd_VarCall_Constant~CursorsSizeNESW";

        public const string KeycmdVarCallConstantCursorsSizeNWSE = "cmd_VarCall_Constant~CursorsSizeNWSE";

        public const string KeycmdVarCallConstantCursorsSizeWE = "cmd_VarCall_Constant~CursorsSizeWE";

        /// <summary>
        /// The bare cursor key; it shares no prefix with the "cmd_VarCall_Constant~Cursors…" values
        /// above.
        /// </summary>
        public const string KeyConstantsCursors = "ConstantsCursors";

        public const string KeyProgramDebugging = "ProgramDebugging";

        public const string KeyIDAAKKW = "IDAAKKW";

        /// <summary>
        /// "…KeyboardL" is a prefix of this left-button key and of "…KeyboardLeft".
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardLButton = "cmd_VarCall_Constant~KeyboardLButton";

        public const string KeyLicenseAgreement = "LicenseAgreement";

        public const string KeycmdLiteral = "cmd_Literal";

        public const string KeyLiteralsAndNumbers = "LiteralsAndNumbers";

        /// <summary>
        /// Logical not uses the "cmd_OpSymbol_" prefix, while logical and and or, a few lines
        /// below, use "cmd_OpLogical_". A test for one prefix misses the others.
        /// </summary>
        public const string KeycmdOpSymbolLogicalNot = "cmd_OpSymbol_LogicalNot";

        public const string KeyLogicOperators = "LogicOperators";

        public const string KeycmdOpLogicalLogicalAnd = "cmd_OpLogical_LogicalAnd";

        public const string KeycmdOpLogicalLogicalOr = "cmd_OpLogical_LogicalOr";

        /// <summary>
        /// The lower-case conversion key; "cmd_StringToUpper" is declared much further down.
        /// </summary>
        public const string KeycmdStringToLower = "cmd_StringToLower";

        public const string KeyConstantsMath = "ConstantsMath";

        public const string KeyMathematics = "Mathematics";

        public const string KeycmdMathFakeUnion = "cmd_MathFakeUnion";

        public const string KeyIDAVHHW = "IDAVHHW";

        public const string KeycmdSpriteMaterialsFakeUnion = "cmd_SpriteMaterialsFakeUnion";

        public const string KeySpriteMaterials = "SpriteMaterials";

        /// <summary>
        /// The max key; "cmd_Min" follows further down. Each is a three-letter word after "cmd_".
        /// </summary>
        public const string KeycmdMax = "cmd_Max";

        /// <summary>
        /// The key that extends "cmd_OpSymbol_LessThan".
        /// </summary>
        public const string KeycmdOpSymbolLessThanOrEqual = "cmd_OpSymbol_LessThanOrEqual";

        public const string KeyIDAAKQW = "IDAAKQW";

        public const string KeyIDA1HHW = "IDA1HHW";

        public const string KeyMethodsFormBtn = "MethodsFormBtn";

        public const string KeyIDAFMHW = "IDAFMHW";

        public const string KeyModeProgramHelpers = "ModeProgram.Helpers";

        public const string KeyIDA2PHW = "IDA2PHW";

        /// <summary>
        /// The whitespace suffix is one word, so the name ends in Whitespace after the joined
        /// prefix words.
        /// </summary>
        public const string KeycmdVarCallConstantWhitespace = "cmd_VarCall_Constant~Whitespace";

        public const string KeycmdIndent = "cmd_Indent";

        public const string KeycmdMin = "cmd_Min";

        public const string KeyIDA4I3IC = "IDA4I3IC";

        public const string KeycmdOpSymbolSubtraction = "cmd_OpSymbol_Subtraction";

        public const string KeyIDAU0RW = "IDAU0RW";

        public const string KeyModeConjurePopupMenu = "ModeConjure.PopupMenu";

        public const string KeyIDAJKKW = "IDAJKKW";

        public const string KeyPopupMenuWritingCSharpCode = "PopupMenuWritingCSharpCode";

        public const string KeyIDAUCJW = "IDAUCJW";

        public const string KeyPopupMenuIconModes = "PopupMenuIconModes";

        public const string KeycmdFogFakeUnion = "cmd_FogFakeUnion";

        public const string KeyFog = "Fog";

        public const string KeycmdPow = "cmd_Pow";

        /// <summary>
        /// "cmd_PanelFullScreen", declared further down, is a prefix of this
        /// "cmd_PanelFullScreenMode" value.
        /// </summary>
        public const string KeycmdPanelFullScreenMode = "cmd_PanelFullScreenMode";

        /// <summary>
        /// The trailing "2" distinguishes this value from "ModeConjure.ModelEditorBtn", which is
        /// its prefix.
        /// </summary>
        public const string KeyModeConjureModelEditorBtn2 = "ModeConjure.ModelEditorBtn2";

        public const string KeyIDAHKRW = "IDAHKRW";

        public const string KeyIDABN3IC = "IDABN3IC";

        /// <summary>
        /// This key extends "…KeyboardShift", which is its prefix.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardShiftModifier = "cmd_VarCall_Constant~KeyboardShiftModifier";

        public const string KeycmdColorB = "cmd_ColorB";

        /// <summary>
        /// The modulus key; its name drops the two underscores of "cmd_OpSymbol_Modulus".
        /// </summary>
        public const string KeycmdOpSymbolModulus = "cmd_OpSymbol_Modulus";

        public const string KeyIDAUDJW = "IDAUDJW";

        public const string KeyIDA2QEW = "IDA2QEW";

        public const string KeyIDAPJJW = "IDAPJJW";

        public const string KeyIDAKTJW = "IDAKTJW";

        public const string KeyIDAEPEW = "IDAEPEW";

        public const string KeyPossibilities = "Possibilities";

        public const string KeyIDARYRW = "IDARYRW";

        public const string KeyIDAXOPW = "IDAXOPW";

        /// <summary>
        /// "OpenProgram" and "OpenScene" share "Open" and differ after it.
        /// </summary>
        public const string KeyOpenProgram = "OpenProgram";

        public const string KeyOpenScene = "OpenScene";

        /// <summary>
        /// The load-scene key; "ModeConjure.OpenSceneBtn" on the next line is a different string
        /// with a different stem.
        /// </summary>
        public const string KeycmdLoadScene = "cmd_LoadScene";

        public const string KeyModeConjureOpenSceneBtn = "ModeConjure.OpenSceneBtn";

        public const string KeycmdXSpriteParent = "cmd_XSpriteParent";

        /// <summary>
        /// "ModeProgram.CodePreview", declared further down, is a prefix of this value and of
        /// "ModeProgram.CodePreview.Synchronization".
        /// </summary>
        public const string KeyModeProgramCodePreviewPreview = "ModeProgram.CodePreview.Preview";

        public const string KeyPrintPreview = "PrintPreview";

        public const string KeycmdRandom = "cmd_Random";

        /// <summary>
        /// The up key; its button form follows on the next line.
        /// </summary>
        public const string KeycmdUp = "cmd_Up";

        public const string KeyModeConjureUpBtn = "ModeConjure.UpBtn";

        public const string KeycmdStringReplace = "cmd_StringReplace";

        public const string KeycmdXSpriteFindSprite = "cmd_XSpriteFindSprite";

        public const string KeyIDAXY3IC = "IDAXY3IC";

        public const string KeycmdOpSymbolMultiply = "cmd_OpSymbol_Multiply";

        /// <summary>
        /// The set-colors key; "ModeConjure.SetBaltiesColor" on the next line is unrelated by
        /// prefix.
        /// </summary>
        public const string KeycmdSetColors = "cmd_SetColors";

        public const string KeyModeConjureSetBaltiesColor = "ModeConjure.SetBaltiesColor";

        public const string KeycmdBitmapSetPixel = "cmd_BitmapSetPixel";

        public const string KeycmdSetCameraPosition = "cmd_SetCameraPosition";

        public const string KeyModeConjureCameraBtn = "ModeConjure.CameraBtn";

        public const string KeycmdBitmapMakeTransparent = "cmd_BitmapMakeTransparent";

        public const string KeyIDA2GRW = "IDA2GRW";

        /// <summary>
        /// The start of a group of bare settings keys, such as icon editor, interface, template and
        /// text editor settings.
        /// </summary>
        public const string KeyProjectApplicationSettings = "ProjectApplicationSettings";

        public const string KeyIconEditorSettings = "IconEditorSettings";

        public const string KeyIDAINJW = "IDAINJW";

        public const string KeySet3DWorldBackground = "Set3DWorldBackground";

        public const string KeyInterfaceSettings = "InterfaceSettings";

        public const string KeyIDA2LJW = "IDA2LJW";

        public const string KeyIDAH2RW = "IDAH2RW";

        public const string KeyCameraViewportMidpoint = "CameraViewportMidpoint";

        public const string KeyTemplateSettings = "TemplateSettings";

        public const string KeyTextEditorSettings = "TextEditorSettings";

        public const string KeySettingsProjectProperties = "SettingsProjectProperties";

        public const string KeyIDAFWRW = "IDAFWRW";

        /// <summary>
        /// The terrain-height key; the increase and decrease keys appear elsewhere under the same
        /// "cmd_RENSANIA.Terrain" prefix.
        /// </summary>
        public const string KeycmdRENSANIATerrainHeight = "cmd_RENSANIA.TerrainHeight";

        public const string KeyTools = "Tools";

        public const string KeyIDAS4KW = "IDAS4KW";

        /// <summary>
        /// "Possibilities" is a prefix of "Possibilities.Tools" and "Possibilities.Modes".
        /// </summary>
        public const string KeyPossibilitiesTools = "Possibilities.Tools";

        public const string KeyOBNavigation = "OB.Navigation";

        /// <summary>
        /// "cmd_PathGetFileName" is a prefix of "cmd_PathGetFileNameWithoutExtension" on the next
        /// line.
        /// </summary>
        public const string KeycmdPathGetFileName = "cmd_PathGetFileName";

        public const string KeycmdPathGetFileNameWithoutExtension = "cmd_PathGetFileNameWithoutExtension";

        public const string KeycmdVarCallConstantKeyboardMouseButtonsAny = "cmd_VarCall_Constant~KeyboardMouseButtonsAny";

        public const string KeycmdRENSANIAAnyModel = "cmd_RENSANIA.AnyModel";

        public const string KeycmdCeiling = "cmd_Ceiling";

        /// <summary>
        /// The min and max constant keys for int, real, double and char follow. Each pair differs
        /// only in the first three letters of the suffix.
        /// </summary>
        public const string KeycmdVarCallConstantMinInt = "cmd_VarCall_Constant~MinInt";

        public const string KeycmdVarCallConstantMinReal = "cmd_VarCall_Constant~MinReal";

        public const string KeycmdVarCallConstantMinDouble = "cmd_VarCall_Constant~MinDouble";

        public const string KeycmdVarCallConstantMinChar = "cmd_VarCall_Constant~MinChar";

        public const string KeycmdVarCallConstantMaxInt = "cmd_VarCall_Constant~MaxInt";

        public const string KeycmdVarCallConstantMaxReal = "cmd_VarCall_Constant~MaxReal";

        public const string KeycmdVarCallConstantMaxDouble = "cmd_VarCall_Constant~MaxDouble";

        public const string KeycmdVarCallConstantMaxChar = "cmd_VarCall_Constant~MaxChar";

        /// <summary>
        /// A "cmd_Number_" key, not a constant key. The infinite-timeout key two lines below sits
        /// under the tilde prefix instead.
        /// </summary>
        public const string KeycmdNumberInfinity = "cmd_Number_Infinity";

        public const string KeycmdVarCallConstantTimeoutInfinite = "cmd_VarCall_Constant~TimeoutInfinite";

        /// <summary>
        /// "…~DoubleNaN" and "…~NaN" are two separate keys. "NaN" is not a prefix of "DoubleNaN",
        /// so neither matches the other by prefix.
        /// </summary>
        public const string KeycmdVarCallConstantDoubleNaN = "cmd_VarCall_Constant~DoubleNaN";

        public const string KeycmdVarCallConstantNaN = "cmd_VarCall_Constant~NaN";

        /// <summary>
        /// The inequality key. The equality key appears earlier under the same prefix.
        /// </summary>
        public const string KeycmdOpSymbolInequality = "cmd_OpSymbol_Inequality";

        public const string KeycmdHide = "cmd_Hide";

        public const string KeyModeConjureHideBtn = "ModeConjure.HideBtn";

        public const string KeyIDAQHHW = "IDAQHHW";

        /// <summary>
        /// The new-line constant key; "cmd_EOL" on the next line is a separate "cmd_" key.
        /// </summary>
        public const string KeycmdVarCallConstantNewLine = "cmd_VarCall_Constant~NewLine";

        public const string KeycmdEOL = "cmd_EOL";

        public const string KeycmdNumberZero = "cmd_Number_Zero";

        /// <summary>
        /// The suffix "Null" is ordinary text. The constant holds a non-null string, as every
        /// constant here does.
        /// </summary>
        public const string KeycmdVarCallConstantNull = "cmd_VarCall_Constant~Null";

        public const string KeycmdVarCallConstantKeyboardSubtract = "cmd_VarCall_Constant~KeyboardSubtract";

        public const string KeycmdVarCallConstantKeyboardMultiply = "cmd_VarCall_Constant~KeyboardMultiply";

        public const string KeycmdVarCallConstantKeyboardDivide = "cmd_VarCall_Constant~KeyboardDivide";

        public const string KeycmdVarCallConstantKeyboardAdd = "cmd_VarCall_Constant~KeyboardAdd";

        /// <summary>
        /// The NumPad keys run 0 to 9. Since there is no NumPad10 or higher, none of these values
        /// is a prefix of another.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardNumPad0 = "cmd_VarCall_Constant~KeyboardNumPad0";

        public const string KeycmdVarCallConstantKeyboardNumPad1 = "cmd_VarCall_Constant~KeyboardNumPad1";

        public const string KeycmdVarCallConstantKeyboardNumPad2 = "cmd_VarCall_Constant~KeyboardNumPad2";

        public const string KeycmdVarCallConstantKeyboardNumPad3 = "cmd_VarCall_Constant~KeyboardNumPad3";

        public const string KeycmdVarCallConstantKeyboardNumPad4 = "cmd_VarCall_Constant~KeyboardNumPad4";

        public const string KeycmdVarCallConstantKeyboardNumPad5 = "cmd_VarCall_Constant~KeyboardNumPad5";

        public const string KeycmdVarCallConstantKeyboardNumPad6 = "cmd_VarCall_Constant~KeyboardNumPad6";

        public const string KeycmdVarCallConstantKeyboardNumPad7 = "cmd_VarCall_Constant~KeyboardNumPad7";

        public const string KeycmdVarCallConstantKeyboardNumPad8 = "cmd_VarCall_Constant~KeyboardNumPad8";

        public const string KeycmdVarCallConstantKeyboardNumPad9 = "cmd_VarCall_Constant~KeyboardNumPad9";

        public const string KeyIntroduction = "Introduction";

        public const string KeyConstantsCommon = "ConstantsCommon";

        /// <summary>
        /// The little-Baltie key; the name only drops the underscore.
        /// </summary>
        public const string KeycmdLittleBaltie = "cmd_LittleBaltie";

        public const string KeycmdSetCharacter = "cmd_SetCharacter";

        /// <summary>
        /// "cmd_RENSANIA.TextArea2D" is a prefix of "cmd_RENSANIA.TextArea2DClear", declared
        /// further down.
        /// </summary>
        public const string KeycmdRENSANIATextArea2D = "cmd_RENSANIA.TextArea2D";

        public const string KeycmdXModelSpriteContainsModel = "cmd_XModelSpriteContainsModel";

        public const string KeyEventsAttendance = "EventsAttendance";

        public const string KeyIDAIQ3IC = "IDAIQ3IC";

        public const string KeyIDAV5FW = "IDAV5FW";

        /// <summary>
        /// The suffix is a single run of letters, so the name simply appends it.
        /// </summary>
        public const string KeycmdVarCallConstantDirectorySeparatorChar = "cmd_VarCall_Constant~DirectorySeparatorChar";

        public const string KeyIDABDSW = "IDABDSW";

        public const string KeycmdSqrt = "cmd_Sqrt";

        /// <summary>
        /// The array-remove key; the string-remove key a few lines below shares "Remove" but not
        /// the stem after "cmd_".
        /// </summary>
        public const string KeycmdArrayRemove = "cmd_ArrayRemove";

        public const string KeycmdUnconjureCube = "cmd_UnconjureCube";

        public const string KeycmdRENSANIATextArea2DClear = "cmd_RENSANIA.TextArea2DClear";

        public const string KeycmdStringRemove = "cmd_StringRemove";

        public const string KeyIDA5QKW = "IDA5QKW";

        /// <summary>
        /// "RemoveCommands" and "CommandRemove" mirror the copy pair above: the same words in a
        /// different order, as separate keys.
        /// </summary>
        public const string KeyRemoveCommands = "RemoveCommands";

        public const string KeyCommandRemove = "CommandRemove";

        public const string KeyIDAYSKW = "IDAYSKW";

        public const string KeyIDAJT3IC = "IDAJT3IC";

        /// <summary>
        /// The conjure-mode undo key; bare "UndoBtn" and "ME.UndoBtn" appear further down as
        /// distinct strings.
        /// </summary>
        public const string KeyModeConjureUndoBtn = "ModeConjure.UndoBtn";

        public const string KeyIDAUL3IC = "IDAUL3IC";

        public const string KeyIDAYYIW = "IDAYYIW";

        public const string KeyIDABCJW = "IDABCJW";

        public const string KeyIDAV0IW = "IDAV0IW";

        public const string KeyIDAE0IW = "IDAE0IW";

        public const string KeyIDA4OJW = "IDA4OJW";

        /// <summary>
        /// The threads, output and stack-call window keys are bare values. Their names copy the
        /// value after "Key".
        /// </summary>
        public const string KeyThreadsWindow = "ThreadsWindow";

        public const string KeyIDA3YRW = "IDA3YRW";

        public const string KeyOutputWindow = "OutputWindow";

        public const string KeyStackCallWindow = "StackCallWindow";

        public const string KeyIDAKCFW = "IDAKCFW";

        /// <summary>
        /// The border-tile key; the empty-tile key appears further down under the same prefix.
        /// </summary>
        public const string KeycmdVarCallConstantBorderTile = "cmd_VarCall_Constant~BorderTile";

        public const string KeyIDANL3IC = "IDANL3IC";

        /// <summary>
        /// The texture-layer operation keys share "…~XTextureLayerOperation" and differ only in the
        /// final word.
        /// </summary>
        public const string KeycmdVarCallConstantXTextureLayerOperationDefault = "cmd_VarCall_Constant~XTextureLayerOperationDefault";

        public const string KeycmdVarCallConstantXTextureLayerOperationColorModulate = "cmd_VarCall_Constant~XTextureLayerOperationColorModulate";

        public const string KeycmdVarCallConstantXTextureLayerOperationColorReplace = "cmd_VarCall_Constant~XTextureLayerOperationColorReplace";

        public const string KeycmdVarCallConstantXTextureLayerOperationColorAlphaBlending = "cmd_VarCall_Constant~XTextureLayerOperationColorAlphaBlending";

        public const string KeycmdVarCallConstantXTextureLayerOperationColorAdd = "cmd_VarCall_Constant~XTextureLayerOperationColorAdd";

        public const string KeycmdRENSANIATextureOperation = "cmd_RENSANIA.TextureOperation";

        /// <summary>
        /// The value "Equals" is stored in a constant named KeyEquals. That name does not hide or
        /// clash with object.Equals, because the two names differ.
        /// </summary>
        public const string KeyEquals = "Equals";

        /// <summary>
        /// The first mouse-event key. Leave, wheel, move, up, down and enter variants appear across
        /// the file, all ending in "Event".
        /// </summary>
        public const string KeycmdVarCallConstantMouseLeaveEvent = "cmd_VarCall_Constant~MouseLeaveEvent";

        /// <summary>
        /// The digit and the "D" follow "Dgr", so the name keeps "Dgr3D" intact.
        /// </summary>
        public const string KeycmdSetOrientationDgr3D = "cmd_SetOrientationDgr3D";

        public const string KeycmdStringTrim = "cmd_StringTrim";

        public const string KeycmdXSpriteAutoRotationAxis = "cmd_XSpriteAutoRotationAxis";

        public const string KeycmdNumberEight = "cmd_Number_Eight";

        public const string KeycmdRENSANIAMaterialSpecularSharpness = "cmd_RENSANIA.MaterialSpecularSharpness";

        public const string KeycmdRENSANIAMaterialLighting = "cmd_RENSANIA.MaterialLighting";

        public const string KeyProjectsOpen = "Projects.Open";

        /// <summary>
        /// "cmd_FileOpen" is a prefix of "cmd_FileOpenText", two lines below.
        /// </summary>
        public const string KeycmdFileOpen = "cmd_FileOpen";

        public const string KeycmdLoadImage = "cmd_LoadImage";

        public const string KeycmdFileOpenText = "cmd_FileOpenText";

        public const string KeycmdVarCallConstantMouseWheelEvent = "cmd_VarCall_Constant~MouseWheelEvent";

        public const string KeycmdOut = "cmd_Out";

        /// <summary>
        /// The 2D and 3D control keys differ only in the digit.
        /// </summary>
        public const string KeyControlBaltie2D = "ControlBaltie2D";

        public const string KeyControlBaltie3D = "ControlBaltie3D";

        public const string KeyConstantsBaltie = "ConstantsBaltie";

        /// <summary>
        /// "ControlBaltieViaKeys" is a prefix of "ControlBaltieViaKeys.ControlingBaltiesMovement"
        /// and "ControlBaltieViaKeys.ConjuringModelsAndTiles". The names, with dots removed, stay
        /// distinct because the full text survives.
        /// </summary>
        public const string KeyControlBaltieViaKeys = "ControlBaltieViaKeys";

        public const string KeyIDAM4GW = "IDAM4GW";

        public const string KeyIDA0FHW = "IDA0FHW";

        public const string KeyControlBaltieViaKeysControlingBaltiesMovement = "ControlBaltieViaKeys.ControlingBaltiesMovement";

        public const string KeyIDAKRIW = "IDAKRIW";

        /// <summary>
        /// "ModeProgram.Blocks" is a prefix of "ModeProgram.BlocksAndCycles", declared further
        /// down.
        /// </summary>
        public const string KeyModeProgramBlocks = "ModeProgram.Blocks";

        public const string KeyIDA25GW = "IDA25GW";

        /// <summary>
        /// "ModeProgram.Tools" is a prefix of "ModeProgram.Tools.Balties", declared earlier.
        /// </summary>
        public const string KeyModeProgramTools = "ModeProgram.Tools";

        public const string KeyIDAOLKW = "IDAOLKW";

        public const string KeyIDAC5JW = "IDAC5JW";

        public const string KeyIDAI12IC = "IDAI12IC";

        public const string KeyIDAKSLW = "IDAKSLW";

        public const string KeyIDA3YHW = "IDA3YHW";

        public const string KeyIDAP0HW = "IDAP0HW";

        public const string KeyIDAUVPW = "IDAUVPW";

        public const string KeycmdNumberFive = "cmd_Number_Five";

        public const string KeycmdRENSANIABeep = "cmd_RENSANIA.Beep";

        public const string KeycmdFont = "cmd_Font";

        /// <summary>
        /// The italic font-style key; the underline, strikeout and bold keys are spread through the
        /// file under the same prefix.
        /// </summary>
        public const string KeycmdVarCallConstantFontStyleItalic = "cmd_VarCall_Constant~FontStyleItalic";

        public const string KeycmdWrite = "cmd_Write";

        /// <summary>
        /// "cmd_ConsoleWrite" is a prefix of "cmd_ConsoleWriteLine" on the next line.
        /// </summary>
        public const string KeycmdConsoleWrite = "cmd_ConsoleWrite";

        public const string KeycmdConsoleWriteLine = "cmd_ConsoleWriteLine";

        public const string KeycmdRENSANIAWrite3D = "cmd_RENSANIA.Write3D";

        public const string KeyModeConjureWriteBtn = "ModeConjure.WriteBtn";

        public const string KeyIDADIHW = "IDADIHW";

        public const string KeycmdOpSymbolAddition = "cmd_OpSymbol_Addition";

        public const string KeyIDA52GW = "IDA52GW";

        public const string KeyIDA4CHW = "IDA4CHW";

        /// <summary>
        /// Count-related keys cluster here: cube count, final value, loop counts, field count and
        /// array count. Each has its own stem.
        /// </summary>
        public const string KeycmdVarCallConstantCubeCount = "cmd_VarCall_Constant~CubeCount";

        public const string KeycmdCountedFinalValue = "cmd_CountedFinalValue";

        public const string KeycmdAnimationLoopCount = "cmd_AnimationLoopCount";

        /// <summary>
        /// "cmd_AnimationPhaseLoopCount" shares "cmd_AnimationPhase" with the phase key declared
        /// earlier, which is its prefix.
        /// </summary>
        public const string KeycmdAnimationPhaseLoopCount = "cmd_AnimationPhaseLoopCount";

        public const string KeycmdVarCallConstantControlFieldCount = "cmd_VarCall_Constant~ControlFieldCount";

        public const string KeycmdArrayCount = "cmd_ArrayCount";

        public const string KeycmdVarCallConstantXSpaceCurrentFrameRate = "cmd_VarCall_Constant~XSpaceCurrentFrameRate";

        public const string KeyIDAX1HW = "IDAX1HW";

        /// <summary>
        /// The counted-cycle key. "cmd_CountedFinalValue" above and "cmd_CountedCounter" further
        /// down share the "cmd_Counted" stem.
        /// </summary>
        public const string KeycmdCountedCycle = "cmd_CountedCycle";

        public const string KeycmdRENSANIAWaitForNextFrame = "cmd_RENSANIA.WaitForNextFrame";

        public const string KeycmdAnimationJoin = "cmd_AnimationJoin";

        public const string KeycmdDirectoryGetDirectories = "cmd_DirectoryGetDirectories";

        public const string KeycmdDivRem = "cmd_DivRem";

        public const string KeyConditional = "Conditional";

        /// <summary>
        /// "cmd_If" is a plain key; "IfElse" on the next line is bare and does not start with
        /// "cmd_".
        /// </summary>
        public const string KeycmdIf = "cmd_If";

        public const string KeyIfElse = "IfElse";

        public const string KeySwitchCase = "SwitchCase";

        /// <summary>
        /// "cmd_Switch" is a prefix of "cmd_SwitchCase" and "cmd_SwitchDefault".
        /// </summary>
        public const string KeycmdSwitch = "cmd_Switch";

        public const string KeycmdXScreenSupportedDisplayModes = "cmd_XScreenSupportedDisplayModes";

        public const string KeycmdVarCallConstantFontStyleUnderline = "cmd_VarCall_Constant~FontStyleUnderline";

        /// <summary>
        /// "…RENSANIAPanelViewport", on the next line, is a prefix of this "…2D" value and of the
        /// camera viewport keys.
        /// </summary>
        public const string KeycmdVarCallConstantRENSANIAPanelViewport2D = "cmd_VarCall_Constant~RENSANIAPanelViewport2D";

        public const string KeycmdVarCallConstantRENSANIAPanelViewport = "cmd_VarCall_Constant~RENSANIAPanelViewport";

        public const string KeycmdVarCallConstantMouseMoveEvent = "cmd_VarCall_Constant~MouseMoveEvent";

        public const string KeyIDAVUKW = "IDAVUKW";

        public const string KeycmdAdvancedKeywordsFakeUnion = "cmd_AdvancedKeywordsFakeUnion";

        public const string KeyAdvancedKeywords = "AdvancedKeywords";

        public const string KeyIDAVNJW = "IDAVNJW";

        /// <summary>
        /// The value "Advanced3D" has its digit in the middle, so no prefix is needed for legality
        /// beyond the usual "Key".
        /// </summary>
        public const string KeyAdvanced3D = "Advanced3D";

        public const string KeycmdAdvanced3DFakeUnion = "cmd_Advanced3DFakeUnion";

        public const string KeyCycles = "Cycles";

        public const string KeyAdvancedOptions = "AdvancedOptions";

        public const string KeyAdvancedCommands = "AdvancedCommands";

        public const string KeyArraysAndCollections = "ArraysAndCollections";

        public const string KeycmdRENSANIAPlaceTile = "cmd_RENSANIA.PlaceTile";

        public const string KeyIDALHHW = "IDALHHW";

        /// <summary>
        /// "Help" is a prefix of "HelpSymbols" two lines below.
        /// </summary>
        public const string KeyHelp = "Help";

        public const string KeyHelpSymbols = "HelpSymbols";

        public const string KeyIDARKHW = "IDARKHW";

        public const string KeyIconProgrammingModes = "IconProgrammingModes";

        public const string KeyInteractiveModesWindow = "InteractiveModes.Window";

        public const string KeyModeConjureCommnads = "ModeConjure.Commnads";

        public const string KeycmdXConsoleUtilityConsoleTitle = "cmd_XConsoleUtilityConsoleTitle";

        public const string KeyModeConjureGoBtn = "ModeConjure.GoBtn";

        /// <summary>
        /// The go key; "ModeConjure.GoBtn" on the line above is its button form.
        /// </summary>
        public const string KeycmdGo = "cmd_Go";

        /// <summary>
        /// The last-key constant keys share their tail words with "cmd_RENSANIA.LastKeyChar",
        /// declared further down, but the prefixes differ, so the values never compare equal.
        /// </summary>
        public const string KeycmdVarCallConstantLastKeyChar = "cmd_VarCall_Constant~LastKeyChar";

        public const string KeycmdVarCallConstantLastKeyUp = "cmd_VarCall_Constant~LastKeyUp";

        public const string KeycmdVarCallConstantLastKeyDown = "cmd_VarCall_Constant~LastKeyDown";

        /// <summary>
        /// The texture offset X and Y keys differ only in the last letter.
        /// </summary>
        public const string KeycmdRENSANIATextureOffsetX = "cmd_RENSANIA.TextureOffsetX";

        public const string KeycmdRENSANIATextureOffsetY = "cmd_RENSANIA.TextureOffsetY";

        public const string KeycmdSendText = "cmd_SendText";

        public const string KeyUsingNamespaces = "UsingNamespaces";

        public const string KeyIDAGPHW = "IDAGPHW";

        public const string KeyIDAUAJW = "IDAUAJW";

        public const string KeyIDAT4IW = "IDAT4IW";

        public const string KeycmdAltEnterFullScreen = "cmd_AltEnterFullScreen";

        public const string KeycmdXSpriteAutoRotationPaused = "cmd_XSpriteAutoRotationPaused";

        public const string KeyIDAQDHW = "IDAQDHW";

        public const string KeyModeConjureSkyBoxBtn = "ModeConjure.SkyBoxBtn";

        /// <summary>
        /// The audio and video pause keys are the first of several pause-related values, including
        /// "IMPausePlayback" and "cmd_RENSANIA.BeginPause".
        /// </summary>
        public const string KeycmdAudioPause = "cmd_AudioPause";

        public const string KeycmdVideoPause = "cmd_VideoPause";

        public const string KeyIMPausePlayback = "IMPausePlayback";

        public const string KeyBreakAllBtn = "BreakAllBtn";

        /// <summary>
        /// The begin-pause key; the end-pause key appears further down with the same
        /// "cmd_RENSANIA." prefix.
        /// </summary>
        public const string KeycmdRENSANIABeginPause = "cmd_RENSANIA.BeginPause";

        public const string KeycmdPositionPoint = "cmd_PositionPoint";

        /// <summary>
        /// "cmd_PositionVector3" and "cmd_WorldPositionVector3", declared further down, share the
        /// tail but not the start.
        /// </summary>
        public const string KeycmdPositionVector3 = "cmd_PositionVector3";

        public const string KeyModeConjureSetCameraBtn = "ModeConjure.SetCameraBtn";

        public const string KeycmdMousePosition = "cmd_MousePosition";

        public const string KeycmdArrayIndexOfObject = "cmd_ArrayIndexOfObject";

        /// <summary>
        /// "cmd_ArrayIndexOf" is a prefix of "cmd_ArrayIndexOfObject" on the line above.
        /// </summary>
        public const string KeycmdArrayIndexOf = "cmd_ArrayIndexOf";

        public const string KeyIDAFQOW = "IDAFQOW";

        public const string KeyIDANUGW = "IDANUGW";

        public const string KeyIDAZ2JW = "IDAZ2JW";

        public const string KeyIDAX5JW = "IDAX5JW";

        public const string KeyIDACMKW = "IDACMKW";

        public const string KeyIDAKKMW = "IDAKKMW";

        public const string KeycmdVarCallConstantKeyboardRButton = "cmd_VarCall_Constant~KeyboardRButton";

        /// <summary>
        /// "…~EmptyTile" and "…~StringEmpty" both contain Empty, at opposite ends of the suffix.
        /// </summary>
        public const string KeycmdVarCallConstantEmptyTile = "cmd_VarCall_Constant~EmptyTile";

        public const string KeycmdVarCallConstantStringEmpty = "cmd_VarCall_Constant~StringEmpty";

        /// <summary>
        /// The "cmd_RENSANIA.Primitives" key and the bare "Primitives" key, declared further down,
        /// are distinct strings.
        /// </summary>
        public const string KeycmdRENSANIAPrimitives = "cmd_RENSANIA.Primitives";

        public const string KeyIDAQ2IW = "IDAQ2IW";

        public const string KeyIDA4MEW = "IDA4MEW";

        public const string KeyModeConsole = "ModeConsole";

        /// <summary>
        /// A bare key; its name copies the value after "Key".
        /// </summary>
        public const string KeyProgrammingModes = "ProgrammingModes";

        public const string KeyModeProgramEdit = "ModeProgram.Edit";

        public const string KeyProgramConstructions = "ProgramConstructions";

        public const string KeyProgramStructuresIcons = "ProgramStructuresIcons";

        public const string KeyIDAUVKW = "IDAUVKW";

        public const string KeyIDARZRW = "IDARZRW";

        public const string KeyIDAJ0JW = "IDAJ0JW";

        public const string KeyProjectsProjectProgramme = "Projects.ProjectProgramme";

        public const string KeyVariables = "Variables";

        /// <summary>
        /// "cmd_VarCall_Variable" shares "cmd_VarCall_" with the constant keys but has no
        /// "Constant~", so a prefix test for "cmd_VarCall_Constant" does not match it.
        /// </summary>
        public const string KeycmdVarCallVariable = "cmd_VarCall_Variable";

        public const string KeyIDAHYRW = "IDAHYRW";

        /// <summary>
        /// The environment constant keys for user domain, machine name, command line and user name
        /// differ only after "…~Environment".
        /// </summary>
        public const string KeycmdVarCallConstantEnvironmentUserDomainName = "cmd_VarCall_Constant~EnvironmentUserDomainName";

        public const string KeycmdVarCallConstantEnvironmentMachineName = "cmd_VarCall_Constant~EnvironmentMachineName";

        public const string KeycmdVarCallConstantEnvironmentCommandLine = "cmd_VarCall_Constant~EnvironmentCommandLine";

        public const string KeycmdVarCallConstantEnvironmentUserName = "cmd_VarCall_Constant~EnvironmentUserName";

        public const string KeycmdVarCallConstantKeyboardMButton = "cmd_VarCall_Constant~KeyboardMButton";

        /// <summary>
        /// The manifest-resource stream key. The "cmd_SGPXUtility…" resource-names key further down
        /// is a separate stem.
        /// </summary>
        public const string KeycmdAssemblyGetManifestStreamResource = "cmd_AssemblyGetManifestStreamResource";

        public const string KeycmdColorA = "cmd_ColorA";

        /// <summary>
        /// The material alpha key; "cmd_ColorA" on the line above is unrelated by prefix.
        /// </summary>
        public const string KeycmdRENSANIAMaterialAlpha = "cmd_RENSANIA.MaterialAlpha";

        public const string KeycmdVarCallConstantKeyboardXButton1 = "cmd_VarCall_Constant~KeyboardXButton1";

        public const string KeycmdRENSANIALastEvent = "cmd_RENSANIA.LastEvent";

        public const string KeyPredefinedConstants = "PredefinedConstants";

        public const string KeyConstantsBtn = "ConstantsBtn";

        public const string KeycmdXRayIntersect = "cmd_XRayIntersect";

        public const string KeyIDAFJHW = "IDAFJHW";

        public const string KeyIDALLHW = "IDALLHW";

        /// <summary>
        /// The audio play key, with video play and play-sound keys following; the three share no
        /// common prefix beyond "cmd_".
        /// </summary>
        public const string KeycmdAudioPlay = "cmd_AudioPlay";

        public const string KeycmdVideoPlay = "cmd_VideoPlay";

        public const string KeycmdPlaySound = "cmd_PlaySound";

        public const string KeyModeConjurePlaySoundBtn = "ModeConjure.PlaySoundBtn";

        /// <summary>
        /// "ModeConjure.Run" on the next line is a prefix of this "ModeConjure.RunBtn" value.
        /// </summary>
        public const string KeyModeConjureRunBtn = "ModeConjure.RunBtn";

        public const string KeyModeConjureRun = "ModeConjure.Run";

        public const string KeyIDADXGW = "IDADXGW";

        public const string KeyTransferingPrograms = "TransferingPrograms";

        public const string KeyIDAVBIW = "IDAVBIW";

        public const string KeyIDAFWIW = "IDAFWIW";

        public const string KeyBreakProgramViaBreakpoints = "BreakProgramViaBreakpoints";

        public const string KeyCommandMove = "CommandMove";

        /// <summary>
        /// The file-move key; the bare "CommandMove" on the line above is a different string.
        /// </summary>
        public const string KeycmdFileMove = "cmd_FileMove";

        public const string KeyIDAXTGW = "IDAXTGW";

        public const string KeyIDAZBPW = "IDAZBPW";

        public const string KeycmdVarCallConstantFontStyleStrikeout = "cmd_VarCall_Constant~FontStyleStrikeout";

        public const string KeyIDANZHW = "IDANZHW";

        /// <summary>
        /// The rewind key joins the "cmd_Animation…" group spread through the file.
        /// </summary>
        public const string KeycmdAnimationRewind = "cmd_AnimationRewind";

        public const string KeyIDAJVLW = "IDAJVLW";

        /// <summary>
        /// The type-cast key; the int, double and single conversion keys follow under "cmd_To…".
        /// </summary>
        public const string KeycmdTypeCast = "cmd_TypeCast";

        public const string KeyTypes = "Types";

        public const string KeycmdToInt32 = "cmd_ToInt32";

        public const string KeycmdToDouble = "cmd_ToDouble";

        public const string KeycmdToSingle = "cmd_ToSingle";

        public const string KeyIDA2URW = "IDA2URW";

        public const string KeyIDAUKQW = "IDAUKQW";

        /// <summary>
        /// Like the collide key, this conversion key and the next one have no dot after RENSANIA.
        /// </summary>
        public const string KeycmdRENSANIAConvert2DTo3D = "cmd_RENSANIAConvert2DTo3D";

        public const string KeycmdRENSANIAConvert3DTo2D = "cmd_RENSANIAConvert3DTo2D";

        /// <summary>
        /// The "cmd_Convert…" keys start here. "cmd_ConvertToInt32" and "cmd_ToInt32" both exist as
        /// different strings.
        /// </summary>
        public const string KeycmdConvertKeyToChar = "cmd_ConvertKeyToChar";

        public const string KeycmdConvertToBoolean = "cmd_ConvertToBoolean";

        public const string KeycmdConvertToInt32 = "cmd_ConvertToInt32";

        public const string KeycmdConvertToDateTime = "cmd_ConvertToDateTime";

        public const string KeycmdConvertToDouble = "cmd_ConvertToDouble";

        public const string KeycmdConvertToSingle = "cmd_ConvertToSingle";

        public const string KeycmdConvertToString = "cmd_ConvertToString";

        public const string KeycmdConvertCharToKey = "cmd_ConvertCharToKey";

        /// <summary>
        /// The only "cmd_ToBaltieArea" key among these constants; its name copies the value after
        /// dropping the underscore.
        /// </summary>
        public const string KeycmdToBaltieAreaY = "cmd_ToBaltieAreaY";

        public const string KeycmdBitmapHorizontalFlip = "cmd_BitmapHorizontalFlip";

        public const string KeycmdBitmapVerticalFlip = "cmd_BitmapVerticalFlip";

        public const string KeyCameraZoom = "CameraZoom";

        public const string KeyIDAGQJW = "IDAGQJW";

        public const string KeyIDAUOJW = "IDAUOJW";

        /// <summary>
        /// The array-add key. The light-add keys on the next lines share "Add" only after their own
        /// stems.
        /// </summary>
        public const string KeycmdArrayAdd = "cmd_ArrayAdd";

        /// <summary>
        /// "cmd_RENSANIA.Lights", declared further down, is a prefix of the point, spot and
        /// directional light-add keys.
        /// </summary>
        public const string KeycmdRENSANIALightsAddPointLight = "cmd_RENSANIA.LightsAddPointLight";

        public const string KeycmdRENSANIALightsAddSpotLight = "cmd_RENSANIA.LightsAddSpotLight";

        public const string KeycmdRENSANIALightsAddDirectionalLight = "cmd_RENSANIA.LightsAddDirectionalLight";

        /// <summary>
        /// The "2D…" and "3D…" command keys both begin with a digit, so they rely on the "Key"
        /// prefix for legal names.
        /// </summary>
        public const string Key2DIMCommands = "2DIMCommands";

        public const string Key3DIMCommands = "3DIMCommands";

        public const string KeyModeConjureEdit = "ModeConjure.Edit";

        /// <summary>
        /// The 2D-only and 3D-only keys differ in one character; the console key after them has its
        /// own stem.
        /// </summary>
        public const string KeyCommandsOnlyFor2DModes = "CommandsOnlyFor2DModes";

        public const string KeyCommandsOnlyFor3DModes = "CommandsOnlyFor3DModes";

        public const string KeyCommandsForConsole = "CommandsForConsole";

        public const string KeyIDASFQW = "IDASFQW";

        public const string KeycmdGraphicModesFakeUnion = "cmd_GraphicModesFakeUnion";

        public const string KeyGraphicModes = "GraphicModes";

        public const string KeyIDAYTRW = "IDAYTRW";

        public const string KeyProjectExplorer = "ProjectExplorer";

        public const string KeyIDARCSW = "IDARCSW";

        /// <summary>
        /// Short "cmd_" keys: code, ln and equals. Only the underscore is lost in each name.
        /// </summary>
        public const string KeycmdCode = "cmd_Code";

        public const string KeycmdLn = "cmd_Ln";

        public const string KeycmdEquals = "cmd_Equals";

        public const string KeyProgramModification = "ProgramModification";

        public const string KeyWritingCSharpCode = "WritingCSharpCode";

        public const string KeycmdVarCallConstantMouseUpEvent = "cmd_VarCall_Constant~MouseUpEvent";

        /// <summary>
        /// The radian constant key; the degree key appears further down under the same prefix.
        /// </summary>
        public const string KeycmdVarCallConstantRad = "cmd_VarCall_Constant~Rad";

        public const string KeycmdInOut = "cmd_InOut";

        public const string KeyReferenceLinksLibraries = "ReferenceLinksLibraries";

        public const string KeyReferentialManualOfIconCommands = "ReferentialManualOfIconCommands";

        public const string KeyReferentialManualModes = "ReferentialManualModes";

        public const string KeyRelationsOperators = "RelationsOperators";

        /// <summary>
        /// The render-detail key keeps the dot after RENSANIA in its value.
        /// </summary>
        public const string KeycmdRENSANIARenderDetail = "cmd_RENSANIA.RenderDetail";

        public const string KeyIDAISKW = "IDAISKW";

        public const string KeycmdReturn = "cmd_Return";

        /// <summary>
        /// "Mode" is a prefix of many values, such as "ModeConjure.Edit", "ModeProgram.Edit" and
        /// "ModeConsole". A prefix test on it would match them all.
        /// </summary>
        public const string KeyMode = "Mode";

        public const string KeyPossibilitiesModes = "Possibilities.Modes";

        public const string KeycmdRENSANIATextureRotationDgr = "cmd_RENSANIA.TextureRotationDgr";

        public const string KeyIDAXCHW = "IDAXCHW";

        public const string KeyInteractiveModesModes = "InteractiveModes.Modes";

        /// <summary>
        /// "IMs" does not prefix "IMPausePlayback" or "IMStopPlayback", because the third character
        /// differs.
        /// </summary>
        public const string KeyIMs = "IMs";

        public const string KeycmdStringSplit = "cmd_StringSplit";

        public const string KeyIDAW0KW = "IDAW0KW";

        public const string KeyIDAJDHW = "IDAJDHW";

        /// <summary>
        /// A bare camera key; other camera keys such as zoom, view angle and viewport midpoint are
        /// bare as well.
        /// </summary>
        public const string KeyCameraManualSetPosition = "CameraManualSetPosition";

        public const string KeycmdXSpriteAnimationSpeed = "cmd_XSpriteAnimationSpeed";

        public const string KeycmdXSpriteAutoRotationSpeedDgr = "cmd_XSpriteAutoRotationSpeedDgr";

        /// <summary>
        /// The sprite-velocity key keeps the RENSANIA dot, unlike the "cmd_XSprite…" keys around
        /// it.
        /// </summary>
        public const string KeycmdRENSANIASpriteVelocity = "cmd_RENSANIA.SpriteVelocity";

        /// <summary>
        /// "cmd_LineComment" and "cmd_Comment", declared further down, share the tail "Comment" but
        /// not the start.
        /// </summary>
        public const string KeycmdLineComment = "cmd_LineComment";

        public const string KeycmdSay = "cmd_Say";

        public const string KeyModeConjureSay = "ModeConjure.Say";

        /// <summary>
        /// "Strings" and "cmd_StringsFakeUnion" relate as the other bare and "cmd_" pairs do.
        /// </summary>
        public const string KeyStrings = "Strings";

        public const string KeycmdStringsFakeUnion = "cmd_StringsFakeUnion";

        /// <summary>
        /// "ConstantsCommon" is a prefix of this "ConstantsCommon.String" value.
        /// </summary>
        public const string KeyConstantsCommonString = "ConstantsCommon.String";

        public const string KeycmdStringEndsWith = "cmd_StringEndsWith";

        public const string KeycmdStringStartsWith = "cmd_StringStartsWith";

        public const string KeyHidingAndShowingBlocks = "HidingAndShowingBlocks";

        public const string KeyIDAL3GW = "IDAL3GW";

        public const string KeyScenesBackground = "ScenesBackground";

        public const string KeycmdNumberSeven = "cmd_Number_Seven";

        /// <summary>
        /// "CodeCompletion" is a prefix of "CodeCompletion.MemberList" and
        /// "CodeCompletion.ParamList".
        /// </summary>
        public const string KeyCodeCompletionMemberList = "CodeCompletion.MemberList";

        public const string KeycmdVarCallConstantEnvironmentGetLogicalDrives = "cmd_VarCall_Constant~EnvironmentGetLogicalDrives";

        public const string KeyCodeCompletionParamList = "CodeCompletion.ParamList";

        /// <summary>
        /// Here the name does follow the value exactly, with only the underscore removed. The four
        /// "SGPRTL" names further down do not.
        /// </summary>
        public const string KeycmdSGPXUtilityXAssemblyUtilityGetManifestResourceNames = "cmd_SGPXUtilityXAssemblyUtilityGetManifestResourceNames";

        public const string KeyModelEditorBtn = "ModelEditorBtn";

        public const string KeyMELMERENWeb = "MELMERENWeb";

        public const string KeycmdSin = "cmd_Sin";

        public const string KeyIDAR2JW = "IDAR2JW";

        public const string KeyWatchLocalVariablesInstance = "WatchLocalVariablesInstance";

        public const string KeyIDAI1LW = "IDAI1LW";

        public const string KeycmdVarCallConstantFolderOfRunningProgram = "cmd_VarCall_Constant~FolderOfRunningProgram";

        public const string KeyIDAFUGW = "IDAFUGW";

        /// <summary>
        /// The delete-scene button key; the directory-delete and file-delete keys below share
        /// Delete at a different position.
        /// </summary>
        public const string KeyModeConjureDeleteSceneBtn = "ModeConjure.DeleteSceneBtn";

        public const string KeycmdRENSANIAClearInputQueue = "cmd_RENSANIA.ClearInputQueue";

        public const string KeycmdDirectoryDelete = "cmd_DirectoryDelete";

        public const string KeycmdXConsoleUtilityClear = "cmd_XConsoleUtilityClear";

        public const string KeycmdClearSpace = "cmd_ClearSpace";

        public const string KeycmdFileDelete = "cmd_FileDelete";

        /// <summary>
        /// "cmd_Direction" is unrelated by prefix to the "…~BaltieDirection…" constants that
        /// follow.
        /// </summary>
        public const string KeycmdDirection = "cmd_Direction";

        /// <summary>
        /// The four compass keys share "…~BaltieDirection" and differ only in the final word.
        /// </summary>
        public const string KeycmdVarCallConstantBaltieDirectionSouth = "cmd_VarCall_Constant~BaltieDirectionSouth";

        public const string KeycmdVarCallConstantBaltieDirectionNorth = "cmd_VarCall_Constant~BaltieDirectionNorth";

        public const string KeycmdVarCallConstantBaltieDirectionEast = "cmd_VarCall_Constant~BaltieDirectionEast";

        public const string KeycmdVarCallConstantBaltieDirectionWest = "cmd_VarCall_Constant~BaltieDirectionWest";

        /// <summary>
        /// The decrement key; the increment key is declared near the end. Terrain decrease and
        /// increase keys mirror them.
        /// </summary>
        public const string KeycmdOpSymbolDecrement = "cmd_OpSymbol_Decrement";

        public const string KeycmdRENSANIATerrainDecreaseAt = "cmd_RENSANIA.TerrainDecreaseAt";

        /// <summary>
        /// "File" is a prefix of "Files" and of "FileAttributes…" suffixes in other keys. Prefix
        /// matching on "File" would catch all of them.
        /// </summary>
        public const string KeyFile = "File";

        public const string KeycmdFilesFakeUnion = "cmd_FilesFakeUnion";

        public const string KeyFiles = "Files";

        public const string KeycmdDirectoryGetFiles = "cmd_DirectoryGetFiles";

        public const string KeyIDATNPW = "IDATNPW";

        /// <summary>
        /// The coordinate keys vary by axis and by unit (points or fields). Z appears only in the
        /// points form.
        /// </summary>
        public const string KeycmdGetCoordinateXInPoints = "cmd_GetCoordinateXInPoints";

        public const string KeycmdConvertToCoordinateXInFields = "cmd_ConvertToCoordinateXInFields";

        public const string KeycmdGetCoordinateXInFields = "cmd_GetCoordinateXInFields";

        public const string KeycmdConvertToCoordinateYInFields = "cmd_ConvertToCoordinateYInFields";

        public const string KeycmdGetCoordinateYInPoints = "cmd_GetCoordinateYInPoints";

        public const string KeycmdGetCoordinateYInFields = "cmd_GetCoordinateYInFields";

        public const string KeycmdGetCoordinateZInPoints = "cmd_GetCoordinateZInPoints";

        public const string KeyIDA43GW = "IDA43GW";

        public const string KeycmdPathCombine = "cmd_PathCombine";

        public const string KeycmdStringJoin = "cmd_StringJoin";

        public const string KeyStartingAndDebuggingProgram = "StartingAndDebuggingProgram";

        public const string KeyIDACWGW = "IDACWGW";

        public const string KeycmdAnimationGo = "cmd_AnimationGo";

        public const string KeycmdThreadInit = "cmd_ThreadInit";

        public const string KeycmdProcessStart = "cmd_ProcessStart";

        /// <summary>
        /// "Run" is a prefix of "RunBtn" on the next line.
        /// </summary>
        public const string KeyRun = "Run";

        public const string KeyRunBtn = "RunBtn";

        /// <summary>
        /// The end-pause key, partner of the begin-pause key declared earlier.
        /// </summary>
        public const string KeycmdRENSANIAEndPause = "cmd_RENSANIA.EndPause";

        public const string KeyIDANU3IC = "IDANU3IC";

        public const string KeyIDAQIIW = "IDAQIIW";

        public const string KeyModeProgramRunBtn = "ModeProgram.RunBtn";

        public const string KeyModeConjurePlayToPosition = "ModeConjure.PlayToPosition";

        public const string KeyIDANHJW = "IDANHJW";

        public const string KeyModeProgramStatistics = "ModeProgram.Statistics";

        /// <summary>
        /// Another "cmd_Counted…" key, completing the trio.
        /// </summary>
        public const string KeycmdCountedCounter = "cmd_CountedCounter";

        public const string KeyIDACBKW = "IDACBKW";

        /// <summary>
        /// The press-timer key; "cmd_Timer" a few lines below is a prefix of "cmd_TimersFakeUnion".
        /// </summary>
        public const string KeycmdPressTimer = "cmd_PressTimer";

        public const string KeycmdVarCallConstantKeyboardAltModifier = "cmd_VarCall_Constant~KeyboardAltModifier";

        public const string KeycmdVarCallConstantMouseDownEvent = "cmd_VarCall_Constant~MouseDownEvent";

        public const string KeycmdTimer = "cmd_Timer";

        public const string KeycmdSetGetPivotLocalPosition = "cmd_SetGetPivotLocalPosition";

        /// <summary>
        /// A "cmd_" key whose name copies the value's spelling as it stands.
        /// </summary>
        public const string KeycmdSemicomma = "cmd_Semicomma";

        /// <summary>
        /// The degree constant key, paired with the radian key above.
        /// </summary>
        public const string KeycmdVarCallConstantDeg = "cmd_VarCall_Constant~Deg";

        public const string KeycmdLightsFakeUnion = "cmd_LightsFakeUnion";

        public const string KeyLights = "Lights";

        /// <summary>
        /// "cmd_RENSANIA.Lights" is a prefix of the "cmd_RENSANIA.LightsAdd…" keys.
        /// </summary>
        public const string KeycmdRENSANIALights = "cmd_RENSANIA.Lights";

        public const string KeycmdWorldPositionVector3 = "cmd_WorldPositionVector3";

        public const string KeyIDAHJIW = "IDAHJIW";

        public const string KeycmdNumberSix = "cmd_Number_Six";

        public const string KeycmdWidth = "cmd_Width";

        /// <summary>
        /// "…~ControlClientWidth" is a prefix of "…~ControlClientWidthInFields" on the next line;
        /// the height pair further down behaves the same.
        /// </summary>
        public const string KeycmdVarCallConstantControlClientWidth = "cmd_VarCall_Constant~ControlClientWidth";

        public const string KeycmdVarCallConstantControlClientWidthInFields = "cmd_VarCall_Constant~ControlClientWidthInFields";

        public const string KeycmdVarCallConstantFieldWidth = "cmd_VarCall_Constant~FieldWidth";

        public const string KeycmdLinearGradientBrush = "cmd_LinearGradientBrush";

        /// <summary>
        /// The animation, audio and video table keys differ only in the first word after "cmd_".
        /// </summary>
        public const string KeycmdAnimationTable = "cmd_AnimationTable";

        public const string KeycmdAudioTable = "cmd_AudioTable";

        public const string KeycmdVideoTable = "cmd_VideoTable";

        /// <summary>
        /// "cmd_Tan" is a prefix of "cmd_Tanh".
        /// </summary>
        public const string KeycmdTan = "cmd_Tan";

        public const string KeycmdNumberDot = "cmd_Number_Dot";

        public const string KeycmdTerrainFakeUnion = "cmd_TerrainFakeUnion";

        public const string KeyTerrain = "Terrain";

        /// <summary>
        /// "cmd_TernaryCond" and the bare "TernaryCond" map to KeycmdTernaryCond and
        /// KeyTernaryCond, which stay distinct thanks to the "cmd" part.
        /// </summary>
        public const string KeycmdTernaryCond = "cmd_TernaryCond";

        public const string KeyTernaryCond = "TernaryCond";

        public const string KeycmdSetTextProperty = "cmd_SetTextProperty";

        public const string KeycmdComment = "cmd_Comment";

        public const string KeyIDA4Y3IC = "IDA4Y3IC";

        public const string KeyModeProgramTextField = "ModeProgram.TextField";

        public const string KeyIDAIIHW = "IDAIIHW";

        /// <summary>
        /// The texture-texture key keeps the RENSANIA dot. The bare "Textures" key two lines below
        /// is a separate string.
        /// </summary>
        public const string KeycmdRENSANIATextureTexture = "cmd_RENSANIA.TextureTexture";

        public const string KeycmdTextureBrush = "cmd_TextureBrush";

        public const string KeyTextures = "Textures";

        public const string KeycmdTexturesFakeUnion = "cmd_TexturesFakeUnion";

        /// <summary>
        /// The dot is removed, giving KeyConstants3DTextures. "Constants3D" is its prefix.
        /// </summary>
        public const string KeyConstants3DTextures = "Constants3D.Textures";

        public const string KeycmdRENSANIAMaterialLayers = "cmd_RENSANIA.MaterialLayers";

        public const string KeycmdThrow = "cmd_Throw";

        public const string KeyProgramPrinting = "ProgramPrinting";

        public const string KeyProjectsPrintExport = "Projects.PrintExport";

        /// <summary>
        /// "ProgramPrinting" is a prefix of "ProgramPrinting.ProgramPrinting"; the repeated word
        /// shows up twice in the name too.
        /// </summary>
        public const string KeyProgramPrintingProgramPrinting = "ProgramPrinting.ProgramPrinting";

        public const string KeyIDA312IC = "IDA312IC";

        public const string KeycmdFormText = "cmd_FormText";

        public const string KeyIDAD2NW = "IDAD2NW";

        public const string KeycmdTry = "cmd_Try";

        public const string KeycmdNumberThree = "cmd_Number_Three";

        public const string KeycmdVarCallConstantFontStyleBold = "cmd_VarCall_Constant~FontStyleBold";

        public const string KeyMELMERENModelEditor = "MELMERENModelEditor";

        public const string KeycmdAnimationLoopType = "cmd_AnimationLoopType";

        /// <summary>
        /// The fog-mode key; the fog-mode constant keys follow with suffixes Exp, Exp2, Linear and
        /// None.
        /// </summary>
        public const string KeycmdRENSANIAFogMode = "cmd_RENSANIA.FogMode";

        /// <summary>
        /// "…~FogModeExp" is a prefix of "…~FogModeExp2" on the next line.
        /// </summary>
        public const string KeycmdVarCallConstantFogModeExp = "cmd_VarCall_Constant~FogModeExp";

        public const string KeycmdVarCallConstantFogModeExp2 = "cmd_VarCall_Constant~FogModeExp2";

        public const string KeycmdVarCallConstantFogModeLinear = "cmd_VarCall_Constant~FogModeLinear";

        public const string KeycmdVarCallConstantFogModeNone = "cmd_VarCall_Constant~FogModeNone";

        public const string KeycmdAnimationPhaseLoopType = "cmd_AnimationPhaseLoopType";

        /// <summary>
        /// Removing the dot gives KeyConstants3DFog, which differs from KeyConstants3D by the
        /// suffix only.
        /// </summary>
        public const string KeyConstants3DFog = "Constants3D.Fog";

        public const string KeyConstantsEvents = "ConstantsEvents";

        public const string KeycmdXSpriteAutoRotationAngleDgr = "cmd_XSpriteAutoRotationAngleDgr";

        public const string KeyMESavePolicy = "ME.SavePolicy";

        public const string KeycmdApplicationExit = "cmd_ApplicationExit";

        /// <summary>
        /// "cmd_Save" is a prefix of "cmd_SaveScene". "SaveScene" and "ModeConjure.SaveSceneBtn"
        /// are further distinct forms.
        /// </summary>
        public const string KeycmdSave = "cmd_Save";

        public const string KeyModeConjureSaveSceneBtn = "ModeConjure.SaveSceneBtn";

        public const string KeycmdSaveScene = "cmd_SaveScene";

        public const string KeySaveProgram = "SaveProgram";

        public const string KeyProjectsSave = "Projects.Save";

        public const string KeySaveScene = "SaveScene";

        public const string KeyIDAE4KW = "IDAE4KW";

        /// <summary>
        /// The save-tiles key; "cmd_RENSANIA.GetTilesBitmap", declared further down, shares the
        /// "TilesBitmap" tail.
        /// </summary>
        public const string KeycmdRENSANIASaveTilesBitmap = "cmd_RENSANIA.SaveTilesBitmap";

        public const string KeyIDAFJMW = "IDAFJMW";

        /// <summary>
        /// An "ME." dotted key; others in the group include the group-model, edit-group-model,
        /// undo, redo and explanation keys.
        /// </summary>
        public const string KeyMESimpleModel = "ME.SimpleModel";

        public const string KeyIDALRGW = "IDALRGW";

        public const string KeyIDASRKW = "IDASRKW";

        public const string KeyIDAHRKW = "IDAHRKW";

        public const string KeyIDAPTLW = "IDAPTLW";

        public const string KeyMEEditGroupModel = "ME.EditGroupModel";

        public const string KeyIDA3RKW = "IDA3RKW";

        public const string KeyPageProperties = "PageProperties";

        public const string KeyEditingEnteredCommands = "EditingEnteredCommands";

        public const string KeyEdit = "Edit";

        /// <summary>
        /// A short value beginning with a digit, so the "Key" prefix keeps the name legal.
        /// </summary>
        public const string Key2DTE = "2DTE";

        public const string KeyIDA52JW = "IDA52JW";

        public const string KeyIDAOSKW = "IDAOSKW";

        public const string KeyWelcomeScreen = "WelcomeScreen";

        public const string KeyIDAVKIW = "IDAVKIW";

        public const string KeySupport = "Support";

        public const string KeyIDAV3JW = "IDAV3JW";

        public const string KeyUserInterface = "UserInterface";

        /// <summary>
        /// The cube-size keys differ only in the final axis letter.
        /// </summary>
        public const string KeycmdVarCallConstantCubeSizeX = "cmd_VarCall_Constant~CubeSizeX";

        public const string KeycmdVarCallConstantCubeSizeY = "cmd_VarCall_Constant~CubeSizeY";

        public const string KeycmdVarCallConstantCubeSizeZ = "cmd_VarCall_Constant~CubeSizeZ";

        public const string KeycmdFileInfoLength = "cmd_FileInfoLength";

        public const string KeycmdStringToUpper = "cmd_StringToUpper";

        public const string KeyIDAGHHW = "IDAGHHW";

        public const string KeyProductVersion = "ProductVersion";

        /// <summary>
        /// The key that extends "cmd_OpSymbol_GreaterThan".
        /// </summary>
        public const string KeycmdOpSymbolGreaterThanOrEqual = "cmd_OpSymbol_GreaterThanOrEqual";

        public const string KeyVideo = "Video";

        public const string KeycmdVideoFakeUnion = "cmd_VideoFakeUnion";

        public const string KeycmdAnimationVisibility = "cmd_AnimationVisibility";

        /// <summary>
        /// The console cursor visible key; the RENSANIA panel cursor visible key on the next line
        /// has a different stem.
        /// </summary>
        public const string KeycmdXConsoleUtilityCursorVisible = "cmd_XConsoleUtilityCursorVisible";

        public const string KeycmdRENSANIAPanelCursorVisible = "cmd_RENSANIA.PanelCursorVisible";

        public const string KeycmdVisible = "cmd_Visible";

        public const string KeyModeConjureShowBtn = "ModeConjure.ShowBtn";

        /// <summary>
        /// The show key; "ModeConjure.ShowBtn" on the line above is its button form.
        /// </summary>
        public const string KeycmdShow = "cmd_Show";

        public const string KeyInsertMoveCommands = "InsertMoveCommands";

        public const string KeyIDAKJMW = "IDAKJMW";

        public const string KeyIDAUWJW = "IDAUWJW";

        public const string KeyPrimitives = "Primitives";

        public const string KeyIDAUTLW = "IDAUTLW";

        public const string KeyCommandInsert = "CommandInsert";

        public const string KeyCreatingConstants = "CreatingConstants";

        /// <summary>
        /// The turn-left key; the turn-right key and its button form follow a few lines below.
        /// </summary>
        public const string KeycmdTurnLeft = "cmd_TurnLeft";

        public const string KeyModeConjureTurnLeftBtn = "ModeConjure.TurnLeftBtn";

        public const string KeyIDA00JW = "IDA00JW";

        public const string KeyIDAFOHW = "IDAFOHW";

        public const string KeycmdMethodCall = "cmd_MethodCall";

        public const string KeyIDATSIW = "IDATSIW";

        public const string KeycmdTurnRight = "cmd_TurnRight";

        public const string KeyModeConjureTurnRightBtn = "ModeConjure.TurnRightBtn";

        /// <summary>
        /// "RedoBtn", "ME.RedoBtn" and "ModeConjure.RedoBtn" are three distinct strings. Their
        /// names stay distinct because the leading segments survive the dot removal.
        /// </summary>
        public const string KeyRedoBtn = "RedoBtn";

        public const string KeyMERedoBtn = "ME.RedoBtn";

        public const string KeyModeConjureRedoBtn = "ModeConjure.RedoBtn";

        public const string KeycmdRENSANIAGetTilesBitmap = "cmd_RENSANIA.GetTilesBitmap";

        public const string KeycmdVarCallConstantMouseEnterEvent = "cmd_VarCall_Constant~MouseEnterEvent";

        public const string KeyInputAndOutput = "InputAndOutput";

        public const string KeyChoosing2DTiles = "Choosing2DTiles";

        public const string KeyIDAN4KW = "IDAN4KW";

        public const string KeyIDAF3KW = "IDAF3KW";

        public const string KeyBaltiesBtn = "BaltiesBtn";

        /// <summary>
        /// The choose-color, choose-font and choose-file keys share "Choose…" only after different
        /// stems.
        /// </summary>
        public const string KeycmdXColorUtilityChooseColor = "cmd_XColorUtilityChooseColor";

        public const string KeyIDA2SGW = "IDA2SGW";

        public const string KeyChoosingModels = "ChoosingModels";

        public const string KeyIDAB0JW = "IDAB0JW";

        public const string KeycmdXFontUtilityChooseFont = "cmd_XFontUtilityChooseFont";

        public const string KeyIDALEHW = "IDALEHW";

        public const string KeyChooseCommandBtn = "ChooseCommandBtn";

        public const string KeycmdXUtilityChooseFile = "cmd_XUtilityChooseFile";

        public const string KeyIDA01KW = "IDA01KW";

        public const string KeyIDA3WPW = "IDA3WPW";

        public const string KeyConjureAndUnconjureModelsTiles = "ConjureAndUnconjureModelsTiles";

        /// <summary>
        /// A different string from the bare "SelectModelBtn" declared earlier.
        /// </summary>
        public const string KeyModeConjureSelectModelBtn = "ModeConjure.SelectModelBtn";

        public const string KeyModeConjureUnconjureBtn = "ModeConjure.UnconjureBtn";

        public const string KeyRemoveAllCommands = "RemoveAllCommands";

        public const string KeycmdArrayClear = "cmd_ArrayClear";

        public const string KeycmdDebugWrite = "cmd_DebugWrite";

        public const string KeycmdRENSANIAFloodFill = "cmd_RENSANIA.FloodFill";

        public const string KeyMEExplanation = "ME.Explanation";

        public const string KeycmdHeight = "cmd_Height";

        /// <summary>
        /// "…~ControlClientHeight" is a prefix of "…~ControlClientHeightInFields" on the next line.
        /// </summary>
        public const string KeycmdVarCallConstantControlClientHeight = "cmd_VarCall_Constant~ControlClientHeight";

        public const string KeycmdVarCallConstantControlClientHeightInFields = "cmd_VarCall_Constant~ControlClientHeightInFields";

        public const string KeycmdVarCallConstantFieldHeight = "cmd_VarCall_Constant~FieldHeight";

        public const string KeycmdXPrintUtilityPrintImage = "cmd_XPrintUtilityPrintImage";

        public const string KeySprites = "Sprites";

        public const string KeyCreatingAndInsertingVariables = "CreatingAndInsertingVariables";

        public const string KeyIDANNHW = "IDANNHW";

        public const string KeyProjsProgsLibs = "ProjsProgsLibs";

        public const string KeyMEGroupModel = "ME.GroupModel";

        /// <summary>
        /// A dotted value whose name joins "Programming" and "Threads".
        /// </summary>
        public const string KeyProgrammingThreads = "Programming.Threads";

        public const string KeyIDAJ5OW = "IDAJ5OW";

        public const string KeyModeProgramProjects = "ModeProgram.Projects";

        public const string KeycmdDirectoryCreate = "cmd_DirectoryCreate";

        /// <summary>
        /// "cmd_FileCreate" is a prefix of "cmd_FileCreateText", declared further down.
        /// </summary>
        public const string KeycmdFileCreate = "cmd_FileCreate";

        /// <summary>
        /// This name is not formed from its value: the identifier contains SGPRTL where the value
        /// has "RENSANIA.". Only the string is stored, so renaming the identifier would leave the
        /// value as it is.
        /// </summary>
        public const string KeycmdSGPRTLXSpaceUtilityCreateBitmap = "cmd_RENSANIA.XSpaceUtilityCreateBitmap";

        public const string KeycmdCreateGraphicsFromImage = "cmd_CreateGraphicsFromImage";

        /// <summary>
        /// Like the create-bitmap key, the identifier uses SGPRTL while the value uses "RENSANIA.".
        /// A name rebuilt from the value would not match this member.
        /// </summary>
        public const string KeycmdSGPRTLXTerrainCreateRandomTerrain = "cmd_RENSANIA.XTerrainCreateRandomTerrain";

        public const string KeycmdVideoAdd = "cmd_VideoAdd";

        public const string KeycmdObjectCreate = "cmd_ObjectCreate";

        public const string KeycmdXModelCreateSprite = "cmd_XModelCreateSprite";

        /// <summary>
        /// Another key where the SGPRTL name and the "RENSANIA." value diverge. The random-terrain
        /// key shares the "XTerrainCreate" stem.
        /// </summary>
        public const string KeycmdSGPRTLXTerrainCreateTerrain = "cmd_RENSANIA.XTerrainCreateTerrain";

        public const string KeycmdFileCreateText = "cmd_FileCreateText";

        /// <summary>
        /// The last of the four keys whose identifier uses SGPRTL in place of the value's
        /// "RENSANIA.".
        /// </summary>
        public const string KeycmdSGPRTLXSpaceCreateTexture = "cmd_RENSANIA.XSpaceCreateTexture";

        public const string KeyIDAMYIW = "IDAMYIW";

        public const string KeyIDAUIMW = "IDAUIMW";

        public const string KeyNewProgram = "NewProgram";

        public const string KeyProjectsNew = "Projects.New";

        public const string KeyIDACTLW = "IDACTLW";

        public const string KeyIDAHGRW = "IDAHGRW";

        public const string KeyIDA4EHW = "IDA4EHW";

        public const string KeyIDA0S3IC = "IDA0S3IC";

        public const string KeyModeConjureProgramLoadSave = "ModeConjure.ProgramLoadSave";

        public const string KeycmdBaltieDecl = "cmd_BaltieDecl";

        /// <summary>
        /// The audio balance key; the video balance key follows on the next line.
        /// </summary>
        public const string KeycmdAudioBalance = "cmd_AudioBalance";

        public const string KeycmdVideoBalance = "cmd_VideoBalance";

        public const string KeyIDAHLJW = "IDAHLJW";

        public const string KeyIDAIBKW = "IDAIBKW";

        public const string KeyIDABNKW = "IDABNKW";

        public const string KeycmdDistance2D = "cmd_Distance2D";

        /// <summary>
        /// The far-plane key; the near-plane key appears two lines below with the same
        /// "cmd_RENSANIA.Camera" prefix.
        /// </summary>
        public const string KeycmdRENSANIACameraZFarPlane = "cmd_RENSANIA.CameraZFarPlane";

        public const string KeycmdAnimationStartPosition = "cmd_AnimationStartPosition";

        public const string KeycmdRENSANIAFogStart = "cmd_RENSANIA.FogStart";

        public const string KeycmdRENSANIACameraZNearPlane = "cmd_RENSANIA.CameraZNearPlane";

        /// <summary>
        /// The begin-update key, paired with the end-update key declared earlier.
        /// </summary>
        public const string KeycmdRENSANIABeginUpdate = "cmd_RENSANIA.BeginUpdate";

        public const string KeyIDAYCSW = "IDAYCSW";

        public const string KeyModeProgramNumericValues = "ModeProgram.NumericValues";

        public const string KeyModeConjureGivingCommnads = "ModeConjure.GivingCommnads";

        public const string KeyModeProgramBlocksAndCycles = "ModeProgram.BlocksAndCycles";

        public const string KeyBasicIconCommands = "BasicIconCommands";

        public const string KeyProgramMainStructure = "ProgramMainStructure";

        public const string KeyIDA0UGW = "IDA0UGW";

        public const string KeyIDABM3IC = "IDABM3IC";

        public const string KeycmdXImageUtilityChangeColors = "cmd_XImageUtilityChangeColors";

        /// <summary>
        /// "cmd_Round" is a prefix of "cmd_RoundBracket".
        /// </summary>
        public const string KeycmdRound = "cmd_Round";

        public const string KeycmdSkyBox = "cmd_SkyBox";

        public const string KeycmdXSpriteAutoAnimation = "cmd_XSpriteAutoAnimation";

        /// <summary>
        /// "cmd_PanelFullScreen" is a prefix of "cmd_PanelFullScreenMode".
        /// </summary>
        public const string KeycmdPanelFullScreen = "cmd_PanelFullScreen";

        public const string KeycmdDefaultMouseControllerEnabled = "cmd_DefaultMouseControllerEnabled";

        public const string KeycmdRENSANIAInputEnabled = "cmd_RENSANIA.InputEnabled";

        public const string KeycmdDrawTextFormat = "cmd_DrawTextFormat";

        public const string KeyFeedback = "Feedback";

        /// <summary>
        /// "cmd_StopAndResetTimer" and "cmd_StopResetAndStartTimer" share "cmd_Stop" and differ
        /// right after it.
        /// </summary>
        public const string KeycmdStopAndResetTimer = "cmd_StopAndResetTimer";

        public const string KeycmdAnimationStop = "cmd_AnimationStop";

        public const string KeycmdAudioStop = "cmd_AudioStop";

        public const string KeycmdVideoStop = "cmd_VideoStop";

        public const string KeycmdStopResetAndStartTimer = "cmd_StopResetAndStartTimer";

        public const string KeyModeProgramStopBtn = "ModeProgram.StopBtn";

        public const string KeyIMStopPlayback = "IMStopPlayback";

        public const string KeyStopDebuggingBtn = "StopDebuggingBtn";

        public const string KeyIDA2RLW = "IDA2RLW";

        public const string KeyBraces = "Braces";

        public const string KeycmdClose = "cmd_Close";

        public const string KeycmdColorG = "cmd_ColorG";

        public const string KeyIDAHIQW = "IDAHIQW";

        public const string KeyIDAYCPW = "IDAYCPW";

        /// <summary>
        /// The "Shortcuts." keys differ only in the segment after the dot. Each name joins
        /// "Shortcuts" with that segment.
        /// </summary>
        public const string KeyShortcutsCsharpCodeWriting = "Shortcuts.CsharpCodeWriting";

        public const string KeyShortcutsIconEditing = "Shortcuts.IconEditing";

        public const string KeyShortcutsEdit = "Shortcuts.Edit";

        public const string KeyShortcutsRun = "Shortcuts.Run";

        public const string KeyShortcutsHelp = "Shortcuts.Help";

        public const string KeyShortcutsFile = "Shortcuts.File";

        public const string KeyShortcutsView = "Shortcuts.View";

        public const string KeyShortcutsTools = "Shortcuts.Tools";

        public const string KeycmdXImageUtilityRemapColor = "cmd_XImageUtilityRemapColor";

        public const string KeycmdXImageUtilityResizeImage = "cmd_XImageUtilityResizeImage";

        /// <summary>
        /// The set-scale key among the "cmd_XSprite…" group.
        /// </summary>
        public const string KeycmdXSpriteSetScale = "cmd_XSpriteSetScale";

        public const string KeyIDA44GW = "IDA44GW";

        public const string KeyChangingBaltie = "ChangingBaltie";

        public const string KeyIDAIGHW = "IDAIGHW";

        public const string KeyIDAPJKW = "IDAPJKW";

        /// <summary>
        /// The texture scale X and Y keys differ only in the last letter.
        /// </summary>
        public const string KeycmdRENSANIATextureScaleX = "cmd_RENSANIA.TextureScaleX";

        public const string KeycmdRENSANIATextureScaleY = "cmd_RENSANIA.TextureScaleY";

        public const string KeyModeConjureCamera = "ModeConjure.Camera";

        public const string KeyChangeCameraPosition = "ChangeCameraPosition";

        public const string KeyIDAVCFW = "IDAVCFW";

        public const string KeycmdRENSANIADrawArea = "cmd_RENSANIA.DrawArea";

        public const string KeyChangingCursor = "ChangingCursor";

        /// <summary>
        /// The 3D and 2D measure-string keys differ only in the digit.
        /// </summary>
        public const string KeycmdRENSANIAMeasureString3D = "cmd_RENSANIA.MeasureString3D";

        public const string KeycmdRENSANIAMeasureString2D = "cmd_RENSANIA.MeasureString2D";

        public const string KeycmdRENSANIALastKeyChar = "cmd_RENSANIA.LastKeyChar";

        public const string KeycmdSign = "cmd_Sign";

        public const string KeyIDAZDHW = "IDAZDHW";

        /// <summary>
        /// "ModeProgram.CodePreview" is a prefix of "ModeProgram.CodePreview.Preview" and
        /// "ModeProgram.CodePreview.Synchronization".
        /// </summary>
        public const string KeyModeProgramCodePreview = "ModeProgram.CodePreview";

        public const string KeyIDAC22IC = "IDAC22IC";

        public const string KeyView = "View";

        public const string KeyCSharpPanelBtn = "CSharpPanelBtn";

        /// <summary>
        /// "…~RENSANIAPanel" is a prefix of all the "…~RENSANIAPanelWorld…" and
        /// "…~RENSANIAPanelViewport…" values.
        /// </summary>
        public const string KeycmdVarCallConstantRENSANIAPanel = "cmd_VarCall_Constant~RENSANIAPanel";

        public const string KeycmdXConsoleUtilityMouseInput = "cmd_XConsoleUtilityMouseInput";

        public const string KeycmdXConsoleUtilityEchoInput = "cmd_XConsoleUtilityEchoInput";

        public const string KeyCameraViewangle = "CameraViewangle";

        public const string KeyUndoBtn = "UndoBtn";

        public const string KeyMEUndoBtn = "ME.UndoBtn";

        public const string KeyIDAY12IC = "IDAY12IC";

        /// <summary>
        /// The texture-address constant keys differ only in the final word: clamp, wrap, mirror or
        /// border.
        /// </summary>
        public const string KeycmdVarCallConstantTextureAddressClamp = "cmd_VarCall_Constant~TextureAddressClamp";

        public const string KeycmdVarCallConstantTextureAddressWrap = "cmd_VarCall_Constant~TextureAddressWrap";

        public const string KeycmdVarCallConstantTextureAddressMirror = "cmd_VarCall_Constant~TextureAddressMirror";

        public const string KeycmdVarCallConstantTextureAddressBorder = "cmd_VarCall_Constant~TextureAddressBorder";

        /// <summary>
        /// The animation-loop constant keys share "…~XAnimationLoop" and end in PingPong, Backward,
        /// Forward or None.
        /// </summary>
        public const string KeycmdVarCallConstantXAnimationLoopPingPong = "cmd_VarCall_Constant~XAnimationLoopPingPong";

        public const string KeycmdVarCallConstantXAnimationLoopBackward = "cmd_VarCall_Constant~XAnimationLoopBackward";

        public const string KeycmdVarCallConstantXAnimationLoopForward = "cmd_VarCall_Constant~XAnimationLoopForward";

        public const string KeycmdVarCallConstantXAnimationLoopNone = "cmd_VarCall_Constant~XAnimationLoopNone";

        /// <summary>
        /// The two shade-mode constant keys differ only in their final word.
        /// </summary>
        public const string KeycmdVarCallConstantShadeModeFlat = "cmd_VarCall_Constant~ShadeModeFlat";

        public const string KeycmdVarCallConstantShadeModeGouraud = "cmd_VarCall_Constant~ShadeModeGouraud";

        public const string KeycmdRENSANIAMaterialShadeMode = "cmd_RENSANIA.MaterialShadeMode";

        /// <summary>
        /// The smoothing-mode constant keys end in AntiAlias, Default or None.
        /// </summary>
        public const string KeycmdVarCallConstantSmoothingModeAntiAlias = "cmd_VarCall_Constant~SmoothingModeAntiAlias";

        public const string KeycmdVarCallConstantSmoothingModeDefault = "cmd_VarCall_Constant~SmoothingModeDefault";

        public const string KeycmdVarCallConstantSmoothingModeNone = "cmd_VarCall_Constant~SmoothingModeNone";

        public const string KeycmdGraphicsSmoothingMode = "cmd_GraphicsSmoothingMode";

        /// <summary>
        /// The fill-mode constant keys end in WireFrame, Point or Solid.
        /// </summary>
        public const string KeycmdVarCallConstantFillModeWireFrame = "cmd_VarCall_Constant~FillModeWireFrame";

        public const string KeycmdVarCallConstantFillModePoint = "cmd_VarCall_Constant~FillModePoint";

        public const string KeycmdVarCallConstantFillModeSolid = "cmd_VarCall_Constant~FillModeSolid";

        /// <summary>
        /// Cull-mode constant keys. The clockwise value reads "…XMaterialCullClockwise", without
        /// "Mode", unlike its three siblings. Its name follows that value, so matching must use it
        /// exactly as written.
        /// </summary>
        public const string KeycmdVarCallConstantXMaterialCullModeUnspecified = "cmd_VarCall_Constant~XMaterialCullModeUnspecified";

        public const string KeycmdVarCallConstantXMaterialCullModeCounterClockwise = "cmd_VarCall_Constant~XMaterialCullModeCounterClockwise";

        public const string KeycmdVarCallConstantXMaterialCullClockwise = "cmd_VarCall_Constant~XMaterialCullClockwise";

        public const string KeycmdVarCallConstantXMaterialCullModeNone = "cmd_VarCall_Constant~XMaterialCullModeNone";

        public const string KeyConstants3DRenderingSprites = "Constants3D.RenderingSprites";

        public const string KeyIDANTGW = "IDANTGW";

        public const string KeyHighlightSyntax = "HighlightSyntax";

        /// <summary>
        /// The increment key; the terrain-increase key on the next line shares the "Increase" idea
        /// but not the prefix.
        /// </summary>
        public const string KeycmdOpSymbolIncrement = "cmd_OpSymbol_Increment";

        public const string KeycmdRENSANIATerrainIncreaseAt = "cmd_RENSANIA.TerrainIncreaseAt";

        /// <summary>
        /// "…~KeyboardNone" and "…~KeyboardMouseButtonsNone" both end in None. "…KeyboardN" and
        /// "…KeyboardM" are their respective prefixes.
        /// </summary>
        public const string KeycmdVarCallConstantKeyboardNone = "cmd_VarCall_Constant~KeyboardNone";

        public const string KeycmdVarCallConstantKeyboardMouseButtonsNone = "cmd_VarCall_Constant~KeyboardMouseButtonsNone";

        /// <summary>
        /// The normal file-attribute key, declared last and far from the other four file-attribute
        /// keys near the top. Declaration order has no effect on const values.
        /// </summary>
        public const string KeycmdVarCallConstantFileAttributesNormal = "cmd_VarCall_Constant~FileAttributesNormal";
    }
}
