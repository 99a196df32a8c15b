/*
 * Macro icon offered only in templates whose Category is "2D", with context help that points at
 * the ClearBackground method of BaltieArea.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  public class Baltie2DAreaClearBackgroundCommand : MacroCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      // The string comparison is ordinal and case-sensitive, so "2d" is not accepted.
      return template.Category == "2D";
    }

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        // A new one-element array is built on each read.
        return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticMethod("this.BaltieArea.ClearBackground")
          };
      }
    }

    protected Baltie2DAreaClearBackgroundCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public Baltie2DAreaClearBackgroundCommand()
    {
    }
  }
}
