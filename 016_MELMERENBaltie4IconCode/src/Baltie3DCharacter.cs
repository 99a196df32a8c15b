/*
 * Character type for the 3D Baltie figure. It supplies the code type and sprite type used by code
 * completion. It builds localized readable names that include the character's index unless the
 * index is -1 or the name is hidden from tooltips. It also generates the statements that bind or
 * create the character in source code. One static placeholder instance, with a null entity and
 * empty names, is returned as ForceSelectCharacter.
 */
using System;
using System.Text;
using MELMEREN.SourceCode.UserData;
using System.Globalization;
using System.Drawing;
using MELMEREN.CodeCompletion;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class Baltie3DCharacter : AbstractCharacter
	{
		/// <summary>
		/// Built once from nested name parts, and the same instance is returned by every
		/// CharacterCodeType read.
		/// </summary>
		private static readonly ITypeLiteral BaltieCodeType =
			new DefaultTypeLiteralName(
				new GeneralName(new SimpleName("MELMEREN"),
					new QualName(new SimpleName("Baltie"), new QualName(new SimpleName("Baltie")))));
		private static readonly ITypeLiteral SpriteTypeExpression =
			new DefaultTypeLiteralName(
				new GeneralName(new SimpleName("MELMEREN"),
					new QualName(new SimpleName("XSpace"), new QualName(new SimpleName("XAnimationMeshSprite")))));

		static Baltie3DCharacter()
		{
			// Created once when the type loads, with a null entity and empty name and readable
			// name.
			forceSelectBaltie3DCharacter = new Baltie3DCharacter(null, string.Empty, string.Empty);
		}

		private static AbstractCharacter forceSelectBaltie3DCharacter;

		public override ITypeLiteral CharacterCodeType
		{
			get { return BaltieCodeType; }
		}

		public override AbstractCharacter ForceSelectCharacter
		{
			get { return forceSelectBaltie3DCharacter; }
		}

		public override MELMEREN.CodeCompletion.ImmediateTypeExpression SpriteType
		{
			get
			{
				// A new wrapper around the shared SpriteTypeExpression is made on each read, with
				// false as the second argument.
				return new ImmediateTypeExpression(SpriteTypeExpression, false);
			}
		}

		public static AbstractCharacter ForceSelectBaltie3DCharacter
		{
			get { return forceSelectBaltie3DCharacter; }
		}

		protected override string AutoFormatReadableNameFrom()
		{
			// An index of -1 or a hidden name falls back to the plain string. Otherwise the index
			// is formatted with the invariant culture, so index 2 is passed as "2". The two
			// methods below follow the same rule.
			if (this.Index == -1 || !ShowCharacterNameInToolTip)
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter.From");
			else
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter.FromTemplateName",
					this.Index.ToString(CultureInfo.InvariantCulture));
		}

		protected override string AutoFormatReadableNameTo()
		{
			if (this.Index == -1 || !ShowCharacterNameInToolTip)
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter.To");
			else
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter.ToTemplateName",
					this.Index.ToString(CultureInfo.InvariantCulture));
		}

		protected override string AutoFormatReadableName()
		{
			if (this.Index == -1 || !ShowCharacterNameInToolTip)
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter");
			else
				return LocalizationManager.GetString(
					"MELMEREN.Baltie4.IconCode.Baltie3DCharacter.TemplateName",
					this.Index.ToString(CultureInfo.InvariantCulture));
		}

		protected Baltie3DCharacter(XmlLoaderInfo info) : base(info)
		{
		}

		public Baltie3DCharacter(DataObject entity, string name,
			string readablename) : base(entity, name, readablename)
		{ }
		
		public override bool ShowCharacterNameInToolTip
		{
			get
			{
				return base.ShowCharacterNameInToolTip;
			}
		}
		
		public override string GetTypeName()
		{
			return "Baltie";
		}

		public override string GenerateInitializeCode()
		{
			// Index 0 reuses the existing Baltie property instead of creating a new figure. For a
			// character named b0 this yields "this.b0 = this.Baltie;".
			if (Index == 0)
				return string.Format(CultureInfo.InvariantCulture,
					"{0} = this.Baltie;",
					GenerateVariableName(true));
			
			Color c = ColorBody;
			// Known colors are emitted by name, as in Color.Red. Any other color loses its alpha
			// and becomes Color.FromArgb(r,g,b); R=10, G=20, B=30 gives Color.FromArgb(10,20,30).
			string bodyc =
				c.IsKnownColor ?
					string.Format(CultureInfo.InvariantCulture, "Color.{0}", c.Name) :
					string.Format(CultureInfo.InvariantCulture, "Color.FromArgb({0},{1},{2})",
						c.R, c.G, c.B);

			// For a character named b1 with a red body, this gives "this.b1 = new
			// Baltie(Color.Red);", a \n, then "this.BaltieSpace.Add(this.b1);".
			return string.Format(CultureInfo.InvariantCulture,
					"this.{0} = new Baltie({1});\n" +
					"this.BaltieSpace.Add(this.{0});",
				this.Name.Value, bodyc);
		}

		#region IIDECodeCommandCharacter Members

		public override string GenerateVariableName(bool localContext)
		{
			// In local context "this." is prefixed, so b1 becomes "this.b1"; otherwise the bare
			// name is returned.
			return localContext ? "this." + this.Name.Value : this.Name.Value;
		}

		public override string GenerateInitializeExpression()
		{
			// Always empty for this character type.
			return string.Empty;
		}

		#endregion
	}
}
