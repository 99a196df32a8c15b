/*
 * Implements the 2D character, the only concrete character shown here. Its readable names are
 * localized strings that include the character's index whenever it belongs to a collection. It
 * exposes fixed type literals for the character's code type and sprite type. It also produces the
 * initialisation statement used in generated code: the character at index 0 is bound to the
 * existing this.Baltie, and every other character constructs a new Baltie2D in its body colour and
 * adds it to BaltieArea.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using MELMEREN.Localization;
using MELMEREN.SourceCode.UserData;
using DataObject = MELMEREN.SourceCode.UserData.DataObject;
using MELMEREN.CSharpParser;
using MELMEREN.CodeCompletion;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class Baltie2DCharacter : AbstractCharacter
	{
		protected Baltie2DCharacter(XmlLoaderInfo info) : base(info) { }

		#region Constructors

		public Baltie2DCharacter(DataObject entity, string name, string readablename) : base(entity, name, readablename) { }

		#endregion

		#region Fields and static fields
		/// <summary>
		/// One shared instance, created in the static constructor with empty names and no
		/// collection; ForceSelectCharacter returns it for every Baltie2DCharacter.
		/// </summary>
		private static AbstractCharacter forceSelectBaltie2DCharacter;
		/// <summary>
		/// Names the type MELMEREN.Baltie2D.Baltie2D, the same text that GetTypeName returns for
		/// code generation.
		/// </summary>
		public static readonly ITypeLiteral BaltieCodeType = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("Baltie2D"), new QualName(new SimpleName("Baltie2D")))));
		private static readonly ITypeLiteral SpriteTypeExpression = new DefaultTypeLiteralName(new GeneralName(new SimpleName("MELMEREN"), new QualName(new SimpleName("XSpace"), new QualName(new SimpleName("XSprite2D")))));
		#endregion Fields and static fields

		#region Properties
		public override AbstractCharacter ForceSelectCharacter {
			get { return forceSelectBaltie2DCharacter; }
		}
		
		public static AbstractCharacter ForceSelectBaltie2DCharacter {
			get { return forceSelectBaltie2DCharacter; }
		}

		public override ITypeLiteral CharacterCodeType {
			get { return BaltieCodeType; }
		}

		/// <summary>
		/// Creates a new expression object on every read instead of caching one.
		/// </summary>
		public override ImmediateTypeExpression SpriteType {
			get { return new ImmediateTypeExpression(SpriteTypeExpression, false); }
		}

		/// <summary>
		/// A character with no index, or one whose name is hidden from tooltips, gets the plain
		/// "From" text; otherwise the template text receives the index, for example "2". The To and
		/// plain variants below follow the same pattern with their own keys.
		/// </summary>
		protected override string AutoFormatReadableNameFrom() {
			if (Index == -1 || !ShowCharacterNameInToolTip) {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter.From");
			}
			else {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter.FromTemplateName", Index.ToString(CultureInfo.InvariantCulture));
			}
		}

		protected override string AutoFormatReadableNameTo() {
			if (Index == -1 || !ShowCharacterNameInToolTip) {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter.To");
			}
			else {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter.ToTemplateName", Index.ToString(CultureInfo.InvariantCulture));
			}
		}
		
		protected override string AutoFormatReadableName() {
			if (Index == -1 || !ShowCharacterNameInToolTip) {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter");
			}
			else {
				return LocalizationManager.GetString("MELMEREN.Baltie4.IconCode.Baltie2DCharacter.TemplateName", Index.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Keeps the base behaviour, which is always true, so the fallback branches in the
		/// formatters only apply when Index is -1.
		/// </summary>
		public override bool ShowCharacterNameInToolTip {
			get {
				return base.ShowCharacterNameInToolTip;
			}
		}

		static Baltie2DCharacter() {
			forceSelectBaltie2DCharacter = new Baltie2DCharacter(null, string.Empty, string.Empty);
		}

		#endregion Properties
		public override string GetTypeName() {
			return "MELMEREN.Baltie2D.Baltie2D";
		}

		/// <summary>
		/// With Index 0 and Name "b0", the result is "this.b0 = this.Baltie;". With Index 1 and
		/// Name "b1", the result is "this.b1 = new
		/// MELMEREN.Baltie2D.Baltie2D(&lt;colour&gt;);\nthis.BaltieArea.Add(this.b1);", where the
		/// colour text comes from IconCodeParser.FormatColor(ColorBody). An unattached character
		/// (-1) also takes the second branch.
		/// </summary>
		public override string GenerateInitializeCode() {
			if (Index == 0) {
				return String.Format(CultureInfo.InvariantCulture, "{0} = this.Baltie;", GenerateVariableName(true));
			}
			else {
				return String.Format(
					CultureInfo.InvariantCulture,
					"this.{0} = new " + GetTypeName() + "({1});\nthis.BaltieArea.Add(this.{0});",
					Name.Value,
					IconCodeParser.FormatColor(ColorBody));
			}
		}

		/// <summary>
		/// With Name "b1", the local form is "this.b1" and the other form is plain "b1".
		/// </summary>
		public override string GenerateVariableName(bool localContext) {
			if (localContext) {
				return "this." + Name.Value;
			}
			else {
				return Name.Value;
			}
		}

		public override string GenerateInitializeExpression() {
			return string.Empty;
		}
	}
}
