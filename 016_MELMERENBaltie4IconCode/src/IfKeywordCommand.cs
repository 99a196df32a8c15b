/*
 * Icon for the if keyword, offered only in templates that are a programming category.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class IfKeywordCommand : IconCommand
  {
    #region Construction
    protected IfKeywordCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public IfKeywordCommand()
    {
    }
    #endregion

    /// <summary>
    /// A null template throws ArgumentNullException; otherwise IsProgrammingCategory alone decides
    /// whether the icon is offered.
    /// </summary>
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return template.IsProgrammingCategory;
    }
  }
}
