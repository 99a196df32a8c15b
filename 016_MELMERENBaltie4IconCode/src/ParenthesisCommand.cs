/*
 * Base for paired-bracket icons such as braces and round brackets. Each instance holds an
 * IconDirection value such as Start, End or StartEnd, stored as the XML attribute "Direction", and
 * subclasses only name their ParenthesisType. Matching and cloning extend the base behaviour with
 * the direction. A StartEnd icon also acts as a command provider that expands into a separate
 * Start clone and End clone.
 */
using System;
using System.Globalization;
using System.Collections;
using MELMEREN.CodeCompletion;
using MELMEREN.Parser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.Tools.Utility;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo; 

  [Serializable]
  [XMLAttribute("iconDirection", "Direction")]
  public abstract class ParenthesisCommand : IconCommand, IParenthesisCommand, ICommandsProvider
  {
    public abstract string ParenthesisType
    {
      get;
    }

    protected IconDirectionValue iconDirection;

    /// <summary>
    /// The explicit interface member returns the plain enum value, while the public property below
    /// returns the IconDirectionValue wrapper itself.
    /// </summary>
    IconDirection IParenthesisCommand.IconDirection
    {
      get
      {
        return this.iconDirection.Value;
      }
    }

    public IconDirectionValue IconDirection
    {
      get
      {
        return this.iconDirection;
      }
    }

    #region Construction
    protected ParenthesisCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public ParenthesisCommand(string value)
    {
      if(value == null)
        throw new ArgumentNullException("value");

      // The comparison is case-insensitive under the invariant culture, so "Start", "START" and
      // "start" all give Start. "StartEnd" or any other text throws NotSupportedException with
      // that text as its message.
      if(String.Compare(value, "start", true, CultureInfo.InvariantCulture) == 0)
        this.iconDirection = new IconDirectionValue(this, MELMEREN.Baltie4.IconCode.IconDirection.Start);

      else if(String.Compare(value, "end", true, CultureInfo.InvariantCulture) == 0)
        this.iconDirection = new IconDirectionValue(this, MELMEREN.Baltie4.IconCode.IconDirection.End);

      else
        throw new NotSupportedException(value.ToString(CultureInfo.InvariantCulture));
    }

    public ParenthesisCommand(IconDirection value)
    {
      this.iconDirection = new IconDirectionValue(this, value);
    }
    #endregion

    #region Methods
    public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
    {
      if(!base.Matchs(iconCommand, settings))
        return false;

      // When only icon types are compared, a parenthesis of either direction matches any icon that
      // passed base.Matchs.
      if(settings.MatchIconTypeOnly)
        return true;

      // Otherwise the directions must be equal, so a Start brace does not match an End brace. The
      // cast throws InvalidCastException if iconCommand is not a ParenthesisCommand.
      return this.iconDirection.Value == ((ParenthesisCommand)iconCommand).iconDirection.Value;
    }

    public override IconCommand Clone()
    {
      ParenthesisCommand c = (ParenthesisCommand)base.Clone();
      // The direction is assigned through Value onto the clone's own IconDirectionValue.
      c.iconDirection.Value = this.iconDirection.Value;
      return c;
    }

    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      return true;
    }
    #endregion

    #region ICommandsProvider
    bool ICommandsProvider.RealCommandItself
    {
      get
      {
        // Reports that this icon is not itself the real command; the real commands come from
        // Commands below.
        return false;
      }
    }

    private IconCommand[] c = null;
    IEnumerable ICommandsProvider.Commands
    {
      get
      {
        // The pair is built once and cached, so a later change of direction does not rebuild it.
        // For Start or End the field stays null and null is returned.
        if(this.c == null)
        {
          if(this.IconDirection.Value == MELMEREN.Baltie4.IconCode.IconDirection.StartEnd)
          {
            // Each half is a full clone whose direction is then overwritten, so a default
            // BraceCommand yields a Brace Start followed by a Brace End.
            ParenthesisCommand start = (ParenthesisCommand)this.Clone();
            start.IconDirection.Value = MELMEREN.Baltie4.IconCode.IconDirection.Start;
            ParenthesisCommand end = (ParenthesisCommand)this.Clone();
            end.IconDirection.Value = MELMEREN.Baltie4.IconCode.IconDirection.End;

            this.c = new IconCommand[]
              {
                start,
                end,
              };
          }
        }

        return this.c;
      }
    }
    #endregion
  }
}
