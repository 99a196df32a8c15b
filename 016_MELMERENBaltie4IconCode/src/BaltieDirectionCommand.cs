/*
 * Icon bound to a character, whose context help names the Direction property of that character's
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
  public class BaltieDirectionCommand : CharacterCommand
  {
    #region Construction
    protected BaltieDirectionCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        // Without a character there is no variable name to build on, so null is returned instead
        // of an array.
        if(this.Character == null)
          return null;

        // For a variable named "baltie" the property path becomes "baltie.Direction".
        return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticProperty(
              this.Character.GenerateVariableName() + ".Direction")
          };
      }
    }
    #endregion

    public BaltieDirectionCommand()
    {
    }
  }
}
