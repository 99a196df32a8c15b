/*
 * Base for characters whose code type, forced selection and type name come from subclasses. This
 * layer fixes the shared behaviour: all colours are transparent, the tooltip shows the character
 * name, no initializer code or expression is generated, and the stored name is used unchanged as
 * the variable name.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using System.ComponentModel;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo;

  public abstract class AbstractVicariousCharacter : AbstractCharacter
  {
    public abstract override ITypeLiteral CharacterCodeType
    {
      get;
    }

    public abstract override AbstractCharacter ForceSelectCharacter
    {
      get;
    }

    public abstract override string GetTypeName();

    #region Construction
    protected AbstractVicariousCharacter(XmlLoaderInfo info)
      : base(info)
    {
    }

    public AbstractVicariousCharacter(DataObject entity, string name, string readablename)
      : base(entity, name, readablename)
    {
    }
    #endregion

    public override bool RenderIndex
    {
      get
      {
        // The index is rendered only when Index holds anything other than -1.
        return this.Index != -1;
      }
    }

    public override bool ShowCharacterNameInToolTip
    {
      get
      {
        return true;
      }
    }

    #region IHasInitializerExpression Members
    public override string GenerateInitializeCode()
    {
      return string.Empty;
    }
    #endregion

    protected override void SetUpColors()
    {
      // All four colour slots are transparent, so this character is painted in none of its own
      // colours.
      this.ColorBody = Color.Transparent;

      this.ColorDark = Color.Transparent;

      this.ColorLight = Color.Transparent;

      this.ColorStars = Color.Transparent;
    }

    public override string GenerateVariableName(bool localContext)
    {
      // The localContext flag is ignored, so both contexts get Name.Value unchanged.
      return this.Name.Value;
    }

    public override string GenerateInitializeExpression()
    {
      return string.Empty;
    }
  }
}
