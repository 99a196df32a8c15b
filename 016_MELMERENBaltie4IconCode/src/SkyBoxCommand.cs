/*
 * Macro icon that sets up a sky box in "3D" templates. It holds a built-in type number, six
 * per-side image file names, six per-side colours and an extended flag, each as a value object
 * owned by the command. The XMLAttribute list maps every field to its stored name and default. A
 * static table lists the built-in sky boxes as pairs of type and resource name. Cloning copies
 * every value; matching compares the built-in type, or all file names and colours when both sides
 * have type -1.
 */
using System;
using System.Drawing;
using MELMEREN.CodeCompletion;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
  using XmlLoaderInfo = MELMEREN.SourceCode.UserData.XmlLoaderInfo;

  [Serializable]
  [XMLAttribute("sideLeftFile", "SideLeftFile", Default = "")]
  [XMLAttribute("sideTopFile", "SideTopFile", Default = "")]
  [XMLAttribute("sideLeftColor", "SideLeftColor", Default = 0)]
  [XMLAttribute("sideTopColor", "SideTopColor", Default = 0)]
  [XMLAttribute("sideBottomColor", "SideBottomColor", Default = 0)]
  [XMLAttribute("sideFrontColor", "SideFrontColor", Default = 0)]
  [XMLAttribute("sideBackColor", "SideBackColor", Default = 0)]
  [XMLAttribute("isExtended", "Extended", Default = false)]
  [XMLAttribute("sideBottomFile", "SideBottomFile", Default = "")]
  [XMLAttribute("sideFrontFile", "SideFrontFile", Default = "")]
  [XMLAttribute("sideBackFile", "SideBackFile", Default = "")]
  [XMLAttribute("sideRightColor", "SideRightColor", Default = 0)]
  [XMLAttribute("buildinType", "Type")]
  [XMLAttribute("sideRightFile", "SideRightFile", Default = "")]
  public class SkyBoxCommand : MacroCommand, IExtendableCommand
  {
    #region Builtins
    /// <summary>
    /// Immutable pair of a type name and a resource name describing one built-in sky box.
    /// </summary>
    private struct SkyBoxInfo
    {
      public readonly string Type;
      public readonly string ResourcePattern;

      public SkyBoxInfo(string type, string resourcePattern)
      {
        this.Type = type;
        this.ResourcePattern = resourcePattern;
      }
    }

    /// <summary>
    /// All three entries share one type name and differ only in their resource name; their order
    /// gives the indexes that GetBuiltinSkyBoxInfo accepts.
    /// </summary>
    static SkyBoxInfo[] builtins = new SkyBoxInfo[]
      { 
        new SkyBoxInfo("MELMEREN.XSpace.XSkyBox", "RENSANIA.Images.SkyBox.jpg"),
        new SkyBoxInfo("MELMEREN.XSpace.XSkyBox", "RENSANIA.Images.SkyBox2.jpg"),
        new SkyBoxInfo("MELMEREN.XSpace.XSkyBox", "RENSANIA.Images.SkyBox3.jpg")
      };

    public override bool IsCommandSupported(Template template)
    {
      if(template == null)
        throw new ArgumentNullException("template");

      // Only an exact "3D" Category qualifies; null throws above.
      return template.Category == "3D";
    }

    public static int BuiltinSkyBoxCount
    {
      get
      {
        // Read from the table, so adding an entry changes the count; it is 3 now.
        return builtins.Length;
      }
    }

    public static void GetBuiltinSkyBoxInfo(int index, out string type, out string pattern)
    {
      // Valid indexes run from 0 to Length - 1. Index 0 returns the first table entry, while -1 or
      // 3 set both outputs to null instead of throwing.
      if(index >= 0 && index < builtins.Length)
      {
        SkyBoxInfo bsi = builtins[index];
        type = bsi.Type;
        pattern = bsi.ResourcePattern;
      }
      else
        type = pattern = null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// The six file names, one per side, start empty and are compared in Matchs only when both
    /// commands have type -1.
    /// </summary>
    private StringValue sideRightFile;
    public StringValue SideRightFile
    {
      get
      {
        return this.sideRightFile;
      }
    }

    private StringValue sideLeftFile;
    public StringValue SideLeftFile
    {
      get
      {
        return this.sideLeftFile;
      }
    }

    private StringValue sideTopFile;
    public StringValue SideTopFile
    {
      get
      {
        return this.sideTopFile;
      }
    }

    private StringValue sideBottomFile;
    public StringValue SideBottomFile
    {
      get
      {
        return this.sideBottomFile;
      }
    }

    private StringValue sideFrontFile;
    public StringValue SideFrontFile
    {
      get
      {
        return this.sideFrontFile;
      }
    }

    private StringValue sideBackFile;
    public StringValue SideBackFile
    {
      get
      {
        return this.sideBackFile;
      }
    }

    /// <summary>
    /// The six side colours start as Color.Black and, like the file names, are compared only in the
    /// type -1 case.
    /// </summary>
    private ColorValue sideRightColor;
    public ColorValue SideRightColor
    {
      get
      {
        return this.sideRightColor;
      }
    }

    private ColorValue sideLeftColor;
    public ColorValue SideLeftColor
    {
      get
      {
        return this.sideLeftColor;
      }
    }

    private ColorValue sideTopColor;
    public ColorValue SideTopColor
    {
      get
      {
        return this.sideTopColor;
      }
    }

    private ColorValue sideBottomColor;
    public ColorValue SideBottomColor
    {
      get
      {
        return this.sideBottomColor;
      }
    }

    private ColorValue sideFrontColor;
    public ColorValue SideFrontColor
    {
      get
      {
        return this.sideFrontColor;
      }
    }

    private ColorValue sideBackColor;
    public ColorValue SideBackColor
    {
      get
      {
        return this.sideBackColor;
      }
    }

    /// <summary>
    /// Stored under the XML name "Type" with no declared default; the public constructor sets it to
    /// 1.
    /// </summary>
    protected Int32Value buildinType;
    public Int32Value BuildinType
    {
      get
      {
        return this.buildinType;
      }
    }

    /// <summary>
    /// Exposed through IsExtended and copied by Clone, but Matchs never consults it.
    /// </summary>
    protected BooleanValue isExtended;
    #endregion

    #region Construction
    /// <summary>
    /// Unlike the public constructor, this one creates none of the value objects itself.
    /// </summary>
    protected SkyBoxCommand(XmlLoaderInfo info)
      : base(info)
    {
    }

    public SkyBoxCommand()
    {
      // Defaults are type 1, extended off, every side file "" and every side colour black.
      this.buildinType = new Int32Value(this, 1);

      this.isExtended = new BooleanValue(this, false);

      this.sideRightFile = new StringValue(this, "");
      this.sideLeftFile = new StringValue(this, "");
      this.sideTopFile = new StringValue(this, "");
      this.sideBottomFile = new StringValue(this, "");
      this.sideFrontFile = new StringValue(this, "");
      this.sideBackFile = new StringValue(this, "");

      this.sideRightColor = new ColorValue(this, Color.Black);
      this.sideLeftColor = new ColorValue(this, Color.Black);
      this.sideTopColor = new ColorValue(this, Color.Black);
      this.sideBottomColor = new ColorValue(this, Color.Black);
      this.sideFrontColor = new ColorValue(this, Color.Black);
      this.sideBackColor = new ColorValue(this, Color.Black);
    }
    #endregion

    #region Methods
    public override IconCommand Clone()
    {
      // All fourteen values are copied through Value: the type, six files, six colours and the
      // extended flag. A new field needs a line here as well as in the constructor.
      SkyBoxCommand c = (SkyBoxCommand)base.Clone();

      c.buildinType.Value = this.buildinType.Value;

      c.sideRightFile.Value = this.sideRightFile.Value;
      c.sideLeftFile.Value = this.sideLeftFile.Value;
      c.sideTopFile.Value = this.sideTopFile.Value;
      c.sideBottomFile.Value = this.sideBottomFile.Value;
      c.sideFrontFile.Value = this.sideFrontFile.Value;
      c.sideBackFile.Value = this.sideBackFile.Value;

      c.sideRightColor.Value = this.sideRightColor.Value;
      c.sideLeftColor.Value = this.sideLeftColor.Value;
      c.sideTopColor.Value = this.sideTopColor.Value;
      c.sideBottomColor.Value = this.sideBottomColor.Value;
      c.sideFrontColor.Value = this.sideFrontColor.Value;
      c.sideBackColor.Value = this.sideBackColor.Value;
      c.isExtended.Value = this.isExtended.Value;

      return c;
    }

    public BooleanValue IsExtended
    {
      get
      {
        return this.isExtended;
      }
    }

    public override bool Matchs(IconCommand iconCommand, IconCommandMatchSettings settings)
    {
      if(!base.Matchs(iconCommand, settings))
        return false;

      // With MatchIconTypeOnly set, any two sky boxes that pass base.Matchs match.
      if(settings.MatchIconTypeOnly)
        return true;

      // Type -1 on both sides switches to a side-by-side comparison. If only one side is -1, the
      // final type comparison fails because the numbers differ.
      if(this.buildinType.Value == -1
        && ((SkyBoxCommand)iconCommand).buildinType.Value == -1)
      {
        // File names compare case-insensitively unless MatchCase is set, so "Sky.JPG" matches
        // "sky.jpg" by default. Colours use Color equality, under which Color.Black and
        // Color.FromArgb(0, 0, 0) are not equal although both are black.
        return
          String.Compare(this.sideRightFile.Value, ((SkyBoxCommand)iconCommand).sideRightFile.Value, !settings.MatchCase) == 0
          && String.Compare(this.sideLeftFile.Value, ((SkyBoxCommand)iconCommand).sideLeftFile.Value, !settings.MatchCase) == 0
          && String.Compare(this.sideTopFile.Value, ((SkyBoxCommand)iconCommand).sideTopFile.Value, !settings.MatchCase) == 0
          && String.Compare(this.sideBottomFile.Value, ((SkyBoxCommand)iconCommand).sideBottomFile.Value, !settings.MatchCase) == 0
          && String.Compare(this.sideFrontFile.Value, ((SkyBoxCommand)iconCommand).sideFrontFile.Value, !settings.MatchCase) == 0
          && String.Compare(this.sideBackFile.Value, ((SkyBoxCommand)iconCommand).sideBackFile.Value, !settings.MatchCase) == 0
          && this.sideRightColor.Value == ((SkyBoxCommand)iconCommand).sideRightColor.Value
          && this.sideLeftColor.Value == ((SkyBoxCommand)iconCommand).sideLeftColor.Value
          && this.sideTopColor.Value == ((SkyBoxCommand)iconCommand).sideTopColor.Value
          && this.sideBottomColor.Value == ((SkyBoxCommand)iconCommand).sideBottomColor.Value
          && this.sideFrontColor.Value == ((SkyBoxCommand)iconCommand).sideFrontColor.Value
          && this.sideBackColor.Value == ((SkyBoxCommand)iconCommand).sideBackColor.Value;
      }

      // For any other types only the numbers count, so two type-1 sky boxes match even with
      // different side files and colours.
      return this.buildinType.Value == ((SkyBoxCommand)iconCommand).buildinType.Value;
    }
    #endregion
  }
}
