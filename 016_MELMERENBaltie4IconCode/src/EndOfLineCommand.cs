/*
 * Whitespace icon that ends a line and carries one flag, IsComment, which is stored as the XML
 * attribute "Comment" with default false. It fits every template.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  [XMLAttribute("isComment", "Comment", Default = false)]
  public class EndOfLineCommand : WhitespaceCommand
  {
    public BooleanValue IsComment
    {
      get
      {
        return this.isComment;
      }
    }

    /// <summary>
    /// Created with this command as its owner by the public constructors.
    /// </summary>
    private BooleanValue isComment;

    #region Methods
    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      // Any non-null template qualifies.
      return true;
    }
    #endregion

    #region Construction
    protected EndOfLineCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public EndOfLineCommand()
      : this(false)
    {
    }

    public EndOfLineCommand(bool isComment)
    {
      this.isComment = new BooleanValue(this, isComment);
    }
    #endregion

    public override IconCommand Clone()
    {
      EndOfLineCommand c = (EndOfLineCommand)base.Clone();
      // Only the Value is copied, so the clone keeps the BooleanValue instance it received from
      // base.Clone.
      c.isComment.Value = this.isComment.Value;
      return c;
    }
  }
}
