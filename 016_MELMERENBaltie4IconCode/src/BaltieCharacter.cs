/*
 * Defines two character kinds, one for the 3D Baltie and one for the 2D Baltie, plus a
 * square-bracket form of the parenthesis command. The two character classes differ only in the
 * code type, sprite type and localization keys they report. Each builds its code-type literal from
 * nested name parts when the class loads. Its static constructor then creates one shared instance
 * with a null entity and empty names, which both ForceSelectCharacter and the static accessor
 * return. Readable names come from the localization manager: a plain key when Index is -1, or a
 * template key filled with the index otherwise.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Parser;
using System;
using System.Text;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Localization;
using MELMEREN.XUtility;
using System.Globalization;

namespace MELMEREN.Baltie4.IconCode
{
    [Serializable]
    public class VicariousBaltie3DCharacter
        : AbstractVicariousCharacter
    {
        /// <summary>
        /// Names the code type MELMEREN.Baltie.Baltie built from its parts; it must agree with the
        /// string returned by GetTypeName.
        /// </summary>
        public static readonly ITypeLiteral Baltie3DCodeType
             = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("Baltie"), new QualName(new SimpleName("Baltie")))));

        /// <summary>
        /// Kept private; SpriteType wraps this literal in a new ImmediateTypeExpression on every
        /// read, so callers never share one expression object.
        /// </summary>
        private static readonly ITypeLiteral SpriteTypeExpression
             = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XSpace"), new QualName(new SimpleName("XAnimationMeshSprite")))));

        /// <summary>
        /// Assigned once by the static constructor and never reassigned, so every instance and the
        /// static accessor hand out the same object.
        /// </summary>
        private static AbstractCharacter forceSelectVicariousBaltie3DCharacter;


        public override MELMEREN.CodeCompletion.ITypeLiteral CharacterCodeType
        {
            get
            {
                return Baltie3DCodeType;
            }
        }

        /// <summary>
        /// Every instance returns the one shared object rather than itself, so a reference
        /// comparison against ForceSelectVicariousBaltie3DCharacter matches whichever instance it
        /// was read from.
        /// </summary>
        public override AbstractCharacter ForceSelectCharacter
        {
            get
            {
                return forceSelectVicariousBaltie3DCharacter;
            }
        }

        public override ImmediateTypeExpression SpriteType
        {
            get
            {
                return new ImmediateTypeExpression(SpriteTypeExpression, false);
            }
        }


        /// <summary>
        /// Index -1 selects the key without a placeholder. Any other value, for example 2, is
        /// formatted as "2" with the invariant culture and passed to the ToTemplateName key, so the
        /// number does not change with the user's culture settings.
        /// </summary>
        protected override string AutoFormatReadableNameTo()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter.To");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter.ToTemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Same choice as the To variant: Index -1 selects the From key, and any other index fills
        /// the FromTemplateName key.
        /// </summary>
        protected override string AutoFormatReadableNameFrom()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter.From");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter.FromTemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Base readable name. Index -1 uses the bare class key; an index such as 5 fills the
        /// TemplateName key with "5".
        /// </summary>
        protected override string AutoFormatReadableName()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie3DCharacter.TemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        public static AbstractCharacter ForceSelectVicariousBaltie3DCharacter
        {
            get
            {
                return forceSelectVicariousBaltie3DCharacter;
            }
        }

        /// <summary>
        /// Static field initializers run before this body, so Baltie3DCodeType is already set when
        /// the shared instance is built.
        /// </summary>
        static VicariousBaltie3DCharacter()
        {
            forceSelectVicariousBaltie3DCharacter = new VicariousBaltie3DCharacter(null, string.Empty, string.Empty);
        }

        protected VicariousBaltie3DCharacter(XmlLoaderInfo info)
            : base(info)
        { }

        public VicariousBaltie3DCharacter(DataObject entity, string name, string readablename)
            : base(entity, name, readablename)
        { }

        /// <summary>
        /// Must stay in step with the parts of Baltie3DCodeType; changing one without the other
        /// makes the string and the literal name different types.
        /// </summary>
        public override string GetTypeName()
        {
            return "MELMEREN.Baltie.Baltie";
        }
    }

    [Serializable]
    public class VicariousBaltie2DCharacter
        : AbstractVicariousCharacter
    {
        /// <summary>
        /// Names the code type MELMEREN.Baltie2D.Baltie2D built from its parts; it must agree with
        /// the string returned by GetTypeName.
        /// </summary>
        public static readonly ITypeLiteral Baltie2DCodeType
             = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("Baltie2D"), new QualName(new SimpleName("Baltie2D")))));

        /// <summary>
        /// Differs from the 3D sprite literal only in its last name part.
        /// </summary>
        private static readonly ITypeLiteral SpriteTypeExpression
             = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XSpace"), new QualName(new SimpleName("XSprite2D")))));

        /// <summary>
        /// Single shared instance for the 2D kind, created by the static constructor below.
        /// </summary>
        private static AbstractCharacter forceSelectVicariousBaltie2DCharacter;

        public override MELMEREN.CodeCompletion.ITypeLiteral CharacterCodeType
        {
            get
            {
                return Baltie2DCodeType;
            }
        }

        /// <summary>
        /// Returns the shared 2D instance for every instance, never the object itself.
        /// </summary>
        public override AbstractCharacter ForceSelectCharacter
        {
            get
            {
                return forceSelectVicariousBaltie2DCharacter;
            }
        }

        public override ImmediateTypeExpression SpriteType
        {
            get
            {
                return new ImmediateTypeExpression(SpriteTypeExpression, false);
            }
        }

        #region AutoFormat Names

        /// <summary>
        /// Mirrors the 3D logic under the 2D key prefix; -1 picks the plain To key, other indexes
        /// fill ToTemplateName.
        /// </summary>
        protected override string AutoFormatReadableNameTo()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter.To");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter.ToTemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Index -1 gives the plain From key; other values fill FromTemplateName with the
        /// invariant-culture number.
        /// </summary>
        protected override string AutoFormatReadableNameFrom()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter.From");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter.FromTemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Index -1 gives the bare class key; other values fill TemplateName.
        /// </summary>
        protected override string AutoFormatReadableName()
        {
            if (Index == -1)
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter");
            }
            else
            {
                return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.VicariousBaltie2DCharacter.TemplateName", Index.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        public static AbstractCharacter ForceSelectVicariousBaltie2DCharacter
        {
            get
            {
                return forceSelectVicariousBaltie2DCharacter;
            }
        }

        /// <summary>
        /// Runs after Baltie2DCodeType and the sprite literal are initialized, so the shared
        /// instance is built with both already set.
        /// </summary>
        static VicariousBaltie2DCharacter()
        {
            forceSelectVicariousBaltie2DCharacter = new VicariousBaltie2DCharacter(null, string.Empty, string.Empty);
        }

        protected VicariousBaltie2DCharacter(XmlLoaderInfo info)
            : base(info)
        { }

        public VicariousBaltie2DCharacter(DataObject entity, string name, string readablename)
            : base(entity, name, readablename)
        { }

        /// <summary>
        /// Must agree with the name parts of Baltie2DCodeType.
        /// </summary>
        public override string GetTypeName()
        {
            return "MELMEREN.Baltie2D.Baltie2D";
        }
    }

    [Serializable]
    public class SquareBracketCommand : ParenthesisCommand
    {
        #region paren type values

        /// <summary>
        /// The only value this subclass reports through ParenthesisType; code that tells bracket
        /// kinds apart compares against this string.
        /// </summary>
        public const string SquareBracketType = "SquareBracket";

        #endregion

        protected SquareBracketCommand(XmlLoaderInfo info)
            : base(info)
        { }

        public override string ParenthesisType
        {
            get
            {
                return SquareBracketType;
            }
        }

        /// <summary>
        /// The string value goes to the base constructor unchanged; no bracket-specific handling is
        /// done here.
        /// </summary>
        public SquareBracketCommand(string value)
            : base(value)
        { }

        /// <summary>
        /// A parameterless construction starts with the StartEnd direction by chaining to the
        /// IconDirection constructor.
        /// </summary>
        public SquareBracketCommand()
            : this(MELMEREN.Baltie4.IconCode.IconDirection.StartEnd)
        { }

        public SquareBracketCommand(IconDirection value)
            : base(value)
        { }

    }

}
