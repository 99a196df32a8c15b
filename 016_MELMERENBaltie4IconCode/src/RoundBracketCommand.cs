/*
 * Round-bracket variant of ParenthesisCommand that only supplies the "RoundBracket" type tag;
 * built without arguments, it is a StartEnd pair.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  public class RoundBracketCommand : ParenthesisCommand
  {
    /// <summary>
    /// The tag that ParenthesisType reports, separating round brackets from braces.
    /// </summary>
    public const string RoundBracketType = "RoundBracket";

    #region Construction
    protected RoundBracketCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public override string ParenthesisType
    {
      get
      {
        return RoundBracketCommand.RoundBracketType;
      }
    }

    /// <summary>
    /// Accepts only "start" or "end" in any letter case; any other text throws in the base
    /// constructor.
    /// </summary>
    public RoundBracketCommand(string value)
      : base(value)
    {
    }

    public RoundBracketCommand()
      : this(MELMEREN.Baltie4.IconCode.IconDirection.StartEnd)
    {
    }

    public RoundBracketCommand(IconDirection value)
      : base(value)
    {
    }
    #endregion
  }
}
