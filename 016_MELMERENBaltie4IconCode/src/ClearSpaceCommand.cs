/*
 * Macro icon that clears the scene, offered in "2D" and "3D" templates. Its context help switches
 * between the Clear methods of BaltieSpace and BaltieArea, depending on the current template
 * category.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class ClearSpaceCommand : MacroCommand
  {
    protected ClearSpaceCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return template.Category == "2D" || template.Category == "3D";
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        // This reads CurrentTemplateCategory, not a passed template. Every category other than
        // "3D", "2D" included, takes the BaltieArea branch.
        if(this.CurrentTemplateCategory == "3D")
          return new HelpResolverStrategy[]
            {
              new HelpResolverStrategyStaticMethod("this.BaltieSpace.Clear")
            };
        else
          return new HelpResolverStrategy[]
            {
              new HelpResolverStrategyStaticMethod("this.BaltieArea.Clear")
            };
      }
    }

    public ClearSpaceCommand()
    {
    }
  }
}
