/*
 * Scene icon that loads a bank, offered only in "2D" templates. It carries a text value and an
 * extended flag; both are copied on cloning, and the public constructors start them as the given
 * text (empty by default) and false. Its context help points at BaltieArea.LoadBank.
 */
using System;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo;

  [Serializable]
  public class LoadBankCommand : SceneCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return template.Category == "2D";
    }

    #region Methods
    public override IconCommand Clone()
    {
      LoadBankCommand c = (LoadBankCommand)base.Clone();
      // Both values are assigned through Value into the clone's own instances, which base.Clone
      // must already supply.
      c.text.Value = this.text.Value;
      c.isExtended.Value = this.isExtended.Value;
      return c;
    }
    #endregion

    #region Construction
    protected LoadBankCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public LoadBankCommand()
      : this(string.Empty)
    {
    }

    public LoadBankCommand(string text)
    {
      this.text = new StringValue(this, text);
      // The extended flag starts false whatever text is given.
      this.isExtended = new BooleanValue(this, false);
    }
    #endregion

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticMethod("this.BaltieArea.LoadBank")
          };
      }
    }
  }
}
