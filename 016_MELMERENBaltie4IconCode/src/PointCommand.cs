/*
 * Macro icon for a point, available in every template, whose context help points at
 * System.Drawing.Point.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class PointCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // The template argument is ignored, so every template, null included, is accepted.
      return true;
    }

    protected PointCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public PointCommand()
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("System.Drawing.Point") };
      }
    }
  }
}
