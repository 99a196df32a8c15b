/*
 * Macro icon limited to "3D" templates, whose context help points at IsVectorInBox on the
 * XAxisAlignedBox type in the XSpace namespace.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class IsVectorInBoxCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // Only an exact, case-sensitive "3D" Category qualifies.
      return template.Category == "3D";
    }

    protected IsVectorInBoxCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("MELMEREN.XSpace.XAxisAlignedBox.IsVectorInBox") };
      }
    }

    public IsVectorInBoxCommand()
    {
    }
  }
}
