/*
 * Icon for the else keyword, offered only in templates that are a programming category.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class ElseKeywordCommand : IconCommand
  {
    #region Construction
    protected ElseKeywordCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public ElseKeywordCommand()
    {
    }
    #endregion

    /// <summary>
    /// A null template throws ArgumentNullException; otherwise the template's IsProgrammingCategory
    /// flag alone decides.
    /// </summary>
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return template.IsProgrammingCategory;
    }
  }
}
