/*
 * Macro icon for a rectangle, available in every template, whose context help points at Rectangle
 * on XMath in the XUtility namespace.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class RectangleCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // The template is not read, so any argument, including null, returns true.
      return true;
    }

    protected RectangleCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public RectangleCommand()
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("MELMEREN.XUtility.XMath.Rectangle") };
      }
    }
  }
}
