/*
 * Macro icon for an inverse function that is offered in every template and adds no help or data of
 * its own.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class InverseFunctionCommand : MacroCommand
  {
    #region Construction
    protected InverseFunctionCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public InverseFunctionCommand()
    {
    }
    #endregion

    /// <summary>
    /// No category check is made: any non-null template is accepted, and null throws
    /// ArgumentNullException.
    /// </summary>
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return true;
    }
  }
}
