/*
 * Scene icon that loads a scene in "2D" or "3D" templates. Like LoadBankCommand, it carries a text
 * value and an extended flag. Its context help names LoadScene on BaltieSpace or on BaltieArea,
 * depending on the current template category.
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
  public class LoadSceneCommand : SceneCommand
  {
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return template.Category == "2D" || template.Category == "3D";
    }

    #region Methods
    public override IconCommand Clone()
    {
      LoadSceneCommand c = (LoadSceneCommand)base.Clone();
      // Only Values are assigned; the clone keeps the StringValue and BooleanValue objects it
      // received from base.Clone.
      c.text.Value = this.text.Value;
      c.isExtended.Value = this.isExtended.Value;
      return c;
    }
    #endregion

    #region Construction
    protected LoadSceneCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public LoadSceneCommand()
      : this(string.Empty)
    {
    }

    public LoadSceneCommand(string text)
    {
      this.text = new StringValue(this, text);
      // A new scene icon starts with the given text, which is empty for the parameterless
      // constructor, and with the extended flag off.
      this.isExtended = new BooleanValue(this, false);
    }
    #endregion

    public override HelpResolverStrategy[] DynamicHelp
    {
      get
      {
        // Decided from CurrentTemplateCategory: "3D" selects BaltieSpace.LoadScene, while "2D" or
        // any other value selects BaltieArea.LoadScene.
        if(this.CurrentTemplateCategory == "3D")
          return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticMethod("this.BaltieSpace.LoadScene")
          };
        else
          return new HelpResolverStrategy[]
          { 
            new HelpResolverStrategyStaticMethod("this.BaltieArea.LoadScene")
          };
      }
    }
  }
}
