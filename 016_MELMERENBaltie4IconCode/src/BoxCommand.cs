/*
 * Macro icon available only in "3D" templates, whose context help points at the XAxisAlignedBox
 * member in the XSpace namespace.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class BoxCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // Only an exact, case-sensitive "3D" Category qualifies.
      return template.Category == "3D";
    }

    protected BoxCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public BoxCommand()
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("MELMEREN.XSpace.XAxisAlignedBox") };
      }
    }
  }
}
