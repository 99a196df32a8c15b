/*
 * Icon bound to a character, whose tooltip shows the bound character's readable name.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class LittleBaltieCommand : CharacterCommand
  {
    #region Construction
    protected LittleBaltieCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override string ToolTipName
    {
      get
      {
        // With no character bound, the tooltip name is an empty string rather than null.
        if(this.Character != null)
          return this.Character.ReadableNameValue;

        return string.Empty;
      }
    }

    public LittleBaltieCommand()
    {
    }
    #endregion
  }
}
