/*
 * Macro icon for a three-component vector, offered only in "3D", with context help pointing at
 * Microsoft.DirectX.Vector3.
 */
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class Vector3Command : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      // Decided from this command's CurrentTemplateCategory; the template argument is not read,
      // and only an exact "3D" passes.
      return this.CurrentTemplateCategory == "3D";
    }

    protected Vector3Command(XmlLoaderInfo info)
      : base(info)
    {
    }

    public Vector3Command()
    {
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { new HelpResolverStrategyStaticMethod("Microsoft.DirectX.Vector3") };
      }
    }
  }
}
