/*
 * Brace variant of ParenthesisCommand that only supplies the "Brace" type tag; built without
 * arguments, one instance spans both start and end.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class BraceCommand : ParenthesisCommand
  {
    /// <summary>
    /// Returned as ParenthesisType, telling brace icons apart from other parenthesis kinds.
    /// </summary>
    public const string BraceType = "Brace";

    #region Construction
    protected BraceCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override string ParenthesisType
    {
      get
      {
        return BraceCommand.BraceType;
      }
    }

    public BraceCommand(string value)
      : base(value)
    {
    }

    /// <summary>
    /// StartEnd is the default here, because the string constructor can only produce Start or End.
    /// </summary>
    public BraceCommand()
      : this(MELMEREN.Baltie4.IconCode.IconDirection.StartEnd)
    {
    }

    public BraceCommand(IconDirection value)
      : base(value)
    {
    }
    #endregion
  }
}
