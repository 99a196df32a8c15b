/*
 * Macro icon available in every template, whose context help points at the IsPointInRectangle
 * method of XMath in the XUtility namespace.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class IsPointInRectangleCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // The template is not inspected, so even a null argument yields true.
      return true;
    }

    protected IsPointInRectangleCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XMath.IsPointInRectangle") };
      }
    }

    public IsPointInRectangleCommand()
    {
    }
  }
}
