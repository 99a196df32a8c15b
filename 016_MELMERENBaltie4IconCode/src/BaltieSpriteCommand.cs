/*
 * Icon bound to a character, whose context help names the Sprite property of that character's
 * generated variable; with no character bound it gives no help.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class BaltieSpriteCommand : CharacterCommand
  {
    #region Construction
    protected BaltieSpriteCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        // Without a bound character there is nothing to prefix, so no help array is produced.
        if(this.Character == null)
          return null;

        // For a variable named "baltie" the path becomes "baltie.Sprite".
        return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticProperty(
              this.Character.GenerateVariableName() + ".Sprite")
          };
      }
    }

    public BaltieSpriteCommand()
    {
    }
    #endregion
  }
}
