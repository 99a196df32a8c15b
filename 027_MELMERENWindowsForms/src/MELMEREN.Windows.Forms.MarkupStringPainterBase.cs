/*
 * Lays out and draws markup text through the wrapper. Paint and Measure build a PainterInstance
 * holding the Graphics, the current font and the current color, then run Parse. Parse's callbacks
 * for words, whitespace, line separators and marks measure each piece in the current font and
 * Append it to that instance. In paint mode each piece carries a small painter object that
 * captures the font and color in effect when it was appended, and it draws itself when its line is
 * flushed. In measure mode a null item with the same size is appended instead, so both modes wrap
 * alike and return the same ResultSize. Push and Pop keep a per-call stack of saved colors and
 * fonts.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections;

using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
  /// <summary>
  /// Base class for markup string drawing and measuring
  /// classes.
  /// </summary>
  /// <seealso cref="MarkupStringParser"/>
  /// <seealso cref="MarkupStringWrapper"/>
  public abstract class MarkupStringPainterBase : MarkupStringWrapper
  {
    #region Fields

    /// <summary>
    /// Set by each Paint or Measure call before parsing and read by the image mark. It keeps the
    /// last call's image afterwards.
    /// </summary>
    private Image image;

    #endregion

    #region Inner types

    #region Class  PainterInstance

    /// <summary>
    /// Parser instance. Stores information about current parsing/painting status.
    /// </summary>
    protected class PainterInstance : WrapperInstance, IDisposable
    {
      #region Fields

      /// <summary>
      /// Used both for measuring every piece and, in paint mode, for drawing.
      /// </summary>
      public readonly Graphics Graphics;
      /// <summary>
      /// When true, callbacks append null items, so nothing is drawn, while sizes, wrapping and
      /// ResultSize are computed exactly as when painting.
      /// </summary>
      public readonly bool MeasureOnly;
      /// <summary>
      /// When true, whitespace is dropped while the current line has no buffered items. That is the
      /// case at the start of the text and right after each line separator or nl mark.
      /// </summary>
      public readonly bool IgnoreLeadingWhitespaces;

      private Font font;
      private Color color;
      /// <summary>
      /// Created on the first Push.
      /// </summary>
      private Stack attributeStack;
      private Image image;

      #endregion

      #region Inner types

      #region Class AttributeStackItem

      /// <summary>
      /// Saved state for one push. The color is restored only when ColorPresent is set, and the
      /// font only when Font is non-null, so pushing one attribute leaves the other as it stands at
      /// pop time.
      /// </summary>
      private class AttributeStackItem
      {
        public readonly bool ColorPresent;
        public readonly Color Color;

        public readonly Font Font;

        public AttributeStackItem(bool colorPresent, Color color,
          Font font)
        {
          this.ColorPresent = colorPresent;
          this.Color = color;

          this.Font = font;
        }
      }

      #endregion

      #endregion

      #region Init

      public PainterInstance(string text, Graphics graphics, Font font,
        Color color, Point point, Size maxSize, bool measureOnly,
        StringAlignment alignment)
        : this(text, graphics, font, color, point, maxSize, measureOnly, alignment, false)
      {
      }

      /// <summary>
      /// Rejects a null graphics or font, so Font is never null for the measure calls that read it.
      /// </summary>
      public PainterInstance(string text, Graphics graphics, Font font,
        Color color, Point point, Size maxSize, bool measureOnly,
        StringAlignment alignment, bool ignoreLeadingWhitespaces)
        : base(text, point, maxSize, alignment)
      {
        if (graphics == null)
          throw new ArgumentNullException("graphics");

        if (font == null)
          throw new ArgumentNullException("font");

        this.Graphics = graphics;
        this.font = font;
        this.color = color;
        this.MeasureOnly = measureOnly;
        this.IgnoreLeadingWhitespaces = ignoreLeadingWhitespaces;
        this.image = image;
      }

      #endregion

      #region Methods

      #region IDisposable Members

      public void Dispose()
      {
      }

      #endregion

      #endregion

      #region Properties

      public Font Font
      {
        get
        {
          return this.font;
        }
        set
        {
          // Keeps the non-null rule for marks that replace the font mid-text.
          if (value == null)
            throw new ArgumentNullException("value");

          this.font = value;
        }
      }

      public Color Color
      {
        get
        {
          return this.color;
        }
        set
        {
          this.color = value;
        }
      }

      /// <summary>
      /// Always records the current color but flags whether it is to be restored. The font is
      /// stored only when pushFont is set, and null means the font is left alone on pop.
      /// </summary>
      public void Push(bool pushColor, bool pushFont)
      {
        if (this.attributeStack == null)
          this.attributeStack = new Stack();

        this.attributeStack.Push(new AttributeStackItem(pushColor,
          this.color, pushFont ? font : null));
      }

      public void Pop()
      {
        // A pop with no matching push throws, and the exception leaves Paint or Measure; their
        // finally blocks still unlock.
        if (this.attributeStack == null || this.attributeStack.Count == 0)
          throw new InvalidOperationException();

        AttributeStackItem item = (AttributeStackItem)this.attributeStack.Pop();

        if (item.ColorPresent)
          this.color = item.Color;

        if (item.Font != null)
          this.font = item.Font;
      }

      #endregion
    }

    #endregion

    #region Class  FilledRectanglePainter

    /// <summary>
    /// Fills a fixed-size rectangle whose bottom edge sits on the bottom of the line's bounds. A
    /// shape shorter than the line therefore hangs from the line's bottom rather than its top.
    /// </summary>
    private class FilledRectanglePainter : IWrapperItem
    {
      #region Fields

      private readonly Size size;
      private readonly Color color;

      #endregion

      #region Init

      public FilledRectanglePainter(Size size, Color color)
      {
        this.size = size;
        this.color = color;
      }

      #endregion

      #region Methods

      #region IWrapperItem Members

      public void Output(WrapperInstance instance, Rectangle bounds)
      {
        PainterInstance current = (PainterInstance)instance;

        if (!current.MeasureOnly)
        {
          using (Brush brush = new SolidBrush(this.color))
          {
            // Unlock is repeated until it reports true, and Lock is afterwards called once for
            // each false result counted here. This brackets the GDI+ FillRectangle call.
            int count = 0;

            while (!Utilities.UnlockGraphicsForGDIRendering())
              count++;

            current.Graphics.FillRectangle(brush, bounds.X,
              bounds.Bottom - this.size.Height,
              this.size.Width, this.size.Height);

            while (count-- > 0)
              Utilities.LockGraphicsForGDIRendering(current.Graphics);
          }
        }
      }

      #endregion

      #endregion
    }

    #endregion

    #region Class  RectanglePainter

    /// <summary>
    /// Outline counterpart of FilledRectanglePainter. It uses a Pen in the color that was current
    /// when the mark was read and is placed the same way.
    /// </summary>
    private class RectanglePainter : IWrapperItem
    {
      #region Fields

      private readonly Size size;
      private readonly Color color;

      #endregion

      #region Init

      public RectanglePainter(Size size, Color color)
      {
        this.size = size;
        this.color = color;
      }

      #endregion

      #region Methods

      #region IWrapperItem Members

      public void Output(WrapperInstance instance, Rectangle bounds)
      {
        PainterInstance current = (PainterInstance)instance;

        if (!current.MeasureOnly)
        {
          using (Pen pen = new Pen(this.color))
          {
            int count = 0;

            while (!Utilities.UnlockGraphicsForGDIRendering())
              count++;

            current.Graphics.DrawRectangle(pen, bounds.X,
              bounds.Bottom - this.size.Height, this.size.Width,
              this.size.Height);

            while (count-- > 0)
              Utilities.LockGraphicsForGDIRendering(current.Graphics);
          }
        }
      }

      #endregion

      #endregion
    }

    #endregion

    #region Class  TextWordPainter

    /// <summary>
    /// Holds one word or whitespace run with the font and color in effect when it was parsed, so
    /// later color or font marks do not change it. With render false it takes up width without
    /// drawing, which is how whitespace is laid out.
    /// </summary>
    private class TextWordPainter : IWrapperItem
    {
      #region Fields

      /// <summary>
      /// int.MaxValue in both dimensions, so measuring a single line is never constrained.
      /// </summary>
      private static readonly Size MaxSize =
        new System.Drawing.Size(0x7fffffff, 0x7fffffff);

      private readonly string word;
      private readonly Font font;
      private readonly bool render;
      private readonly Color color;

      #endregion

      #region Init

      public TextWordPainter(string word, Font font, Color color,
        bool render)
      {
        this.word = word;
        this.font = font;
        this.color = color;
        this.render = render;
      }

      #endregion

      #region Methods

      /// <summary>
      /// Measures the text as a single line in the instance's current font. DT_NOPREFIX keeps
      /// ampersands from being treated as mnemonic prefixes.
      /// </summary>
      public static Size Measure(PainterInstance instance, Point point,
        string word)
      {
        return Utilities.GDIMeasureText(instance.Graphics,
          instance.Font, word, MaxSize,
          Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_NOCLIP |
          Utilities.DrawTextFlags.DT_NOPREFIX);
      }

      #endregion

      #region IWrapperItem Members

      public void Output(WrapperInstance instance, Rectangle bounds)
      {
        if (this.render && !((PainterInstance)instance).MeasureOnly)
        {
          // DT_VCENTER centers the text vertically in bounds, whose height is the line's tallest
          // item. Words in mixed font sizes therefore share a vertical center.
          Utilities.GDIDrawText(
            ((PainterInstance)instance).Graphics,
            this.font, this.word, bounds, this.color,
            Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_NOCLIP |
            Utilities.DrawTextFlags.DT_NOPREFIX |
            Utilities.DrawTextFlags.DT_VCENTER);
        }
      }

      #endregion
    }

    #endregion

    #region Class  ImagePainter

    /// <summary>
    /// Draws the image unscaled with its top-left corner at the item's bounds.
    /// </summary>
    private class ImagePainter : IWrapperItem
    {
      #region Fields

      private static readonly Size MaxSize =
        new System.Drawing.Size(0x7fffffff, 0x7fffffff);

      private readonly Image image;
      private bool render;

      #endregion

      #region Init

      public ImagePainter(Image image, bool render)
      {
        this.image = image;
        this.render = render;
      }

      #endregion

      #region Methods

      public static Size Measure(PainterInstance instance, Image image)
      {
        // A null image gives Size.Empty, so an image mark with no image takes no space.
        if (image == null)
          return Size.Empty;

        return image.Size;
      }

      #endregion

      #region IWrapperItem Members

      public void Output(WrapperInstance instance, Rectangle bounds)
      {
        if (this.render && this.image != null &&
          !((PainterInstance)instance).MeasureOnly)
        {
          while (!Utilities.UnlockGraphicsForGDIRendering());

          ((PainterInstance)instance).Graphics.DrawImageUnscaled(this.image, bounds);

          Utilities.LockGraphicsForGDIRendering(((PainterInstance)instance).Graphics);
        }
      }

      #endregion
    }

    #endregion

    #region Class  NewLinePainter

    /// <summary>
    /// Draws nothing. It is appended at each line break so the break contributes a measured height
    /// to its line.
    /// </summary>
    private class NewLinePainter : IWrapperItem
    {
      #region Fields

      private static readonly Size MaxSize =
        new System.Drawing.Size(0x7fffffff, 0x7fffffff);

      private readonly string lineSeparator;
      private readonly Font font;
      private readonly Color color;

      #endregion

      #region Init

      public NewLinePainter(string lineSeparator, Font font, Color color)
      {
        this.lineSeparator = lineSeparator;
        this.font = font;
        this.color = color;
      }

      #endregion

      #region Methods

      public static Size Measure(PainterInstance instance, Point point,
        string lineSeparator)
      {
        // Measures empty text in the current font; Append then raises the line height to at least
        // the height returned.
        return Utilities.GDIMeasureText(instance.Graphics,
          instance.Font, String.Empty, MaxSize,
          Utilities.DrawTextFlags.DT_SINGLELINE |
          Utilities.DrawTextFlags.DT_NOCLIP | Utilities.DrawTextFlags.DT_NOPREFIX);
      }

      #endregion

      #region IWrapperItem Members

      public void Output(WrapperInstance instance, Rectangle bounds)
      {
      }

      #endregion
    }

    #endregion

    #endregion

    #region Methods

    #region static

    /// <summary>
    /// Doubles every backslash. The parser skips an empty mark and turns a doubled backslash in a
    /// word back into one, so "a\b" becomes "a\\b" and is drawn as "a\b".
    /// </summary>
    public static string EscapeString(string text)
    {
      if (text == null)
        throw new ArgumentNullException("text");

      return text.Replace(@"\", @"\\");
    }

    #endregion

    #region Public methods

    #region Paint

    public Size Paint(Graphics graphics,
      string text, Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment)
    {
      return this.Paint(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, false, null);
    }

    public Size Paint(Graphics graphics,
      string text, Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, bool ignoreLeadingWhitespaces)
    {
      return this.Paint(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, ignoreLeadingWhitespaces, null);
    }

    public Size Paint(Graphics graphics,
      string text, Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, Image image)
    {
      return this.Paint(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, false, image);
    }

    /// <summary>
    /// Tabs become single spaces before parsing, so a tab gets one space's width. ResultSize comes
    /// back as the widest line's width and the sum of all line spacings.
    /// </summary>
    public Size Paint(Graphics graphics,
      string text, Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, bool ignoreLeadingWhitespaces, Image image)
    {
      if (text == null)
        throw new ArgumentNullException("text");

      try
      {
        // Lock is taken before any measuring. The finally block calls Unlock even when a malformed
        // mark throws during parsing.
        Utilities.LockGraphicsForGDIRendering(graphics);

        text = text.Replace('\t', ' ');

        this.image = image;

        using (PainterInstance instance = new PainterInstance(
          text, graphics, initialFont, initialColor,
          point, maxSize, false, alignment, ignoreLeadingWhitespaces))
        {
          // This is the wrapper's Parse, which flushes the last line after the parser finishes, so
          // that line's height is counted.
          this.Parse(instance);

          return instance.ResultSize;
        }
      }
      finally
      {
        Utilities.UnlockGraphicsForGDIRendering();
      }
    }

    #endregion

    #region Measure

    public Size Measure(Graphics graphics, string text,
      Font initialFont, Color initialColor, Point point, Size maxSize,
      StringAlignment alignment)
    {
      return this.Measure(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, false, null);
    }

    public Size Measure(Graphics graphics, string text,
      Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, bool ignoreLeadingWhitespaces)
    {
      return this.Measure(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, ignoreLeadingWhitespaces, null);
    }

    public Size Measure(Graphics graphics, string text,
      Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, Image image)
    {
      return this.Measure(graphics, text, initialFont, initialColor,
        point, maxSize, alignment, false, image);
    }

    /// <summary>
    /// Same flow as Paint but with measureOnly true. The same sizes and wraps are computed, only
    /// null items are appended, and nothing is drawn.
    /// </summary>
    public Size Measure(Graphics graphics, string text,
      Font initialFont, Color initialColor,
      Point point, Size maxSize, StringAlignment alignment, bool ignoreLeadingWhitespaces, Image image)
    {
      if (text == null)
        throw new ArgumentNullException("text");

      try
      {
        Utilities.LockGraphicsForGDIRendering(graphics);

        this.image = image;

        text = text.Replace('\t', ' ');

        using (PainterInstance instance = new PainterInstance(text, graphics,
          initialFont, initialColor, point, maxSize, true, alignment, ignoreLeadingWhitespaces))
        {
          this.Parse(instance);

          return instance.ResultSize;
        }
      }
      finally
      {
        Utilities.UnlockGraphicsForGDIRendering();
      }
    }

    #endregion

    #endregion

    #region Protected methods

    /// <summary>
    /// Handles layout marks; names not listed here are ignored. MarkupStringPainter handles color,
    /// style, font, push and pop itself and passes any other mark here.
    /// </summary>
    protected override void OnMark(Instance instance, string mark, string args)
    {
      switch (mark)
      {
        #region nl

        case "nl":
          // handle new line
          float relativeLineSpacing = 1f;
          // The argument scales the line height: with a 16-pixel line, nl:1.5 gives Math.Round(24)
          // = 24. An unparsable argument makes TryParse write 0, so the next line starts at the
          // same Y.
          if (args != null && args.Length != 0)
            float.TryParse(args, NumberStyles.Float, CultureInfo.InvariantCulture,
              out relativeLineSpacing);

          this.EnqueueNewLine(instance, mark, relativeLineSpacing);
          break;

        #endregion
        #region space

        // The argument is a pixel width parsed as an integer; an empty or non-numeric argument
        // throws FormatException. The null item adds width only, and since it is not whitespace it
        // can cause a wrap.
        case "space":
          ((PainterInstance)instance).Append(null,
            new Size(Convert.ToInt32(args, CultureInfo.InvariantCulture), 0),
            false);
          break;

        #endregion
        #region rectangle

        case "rectangle":
          // Arguments are width,height in pixels, and fewer than two parts throws
          // IndexOutOfRangeException.
          string[] sparams = args.Split(',');
          Size size = new Size(Convert.ToInt32(sparams[0], CultureInfo.InvariantCulture),
            Convert.ToInt32(sparams[1], CultureInfo.InvariantCulture));

          PainterInstance current = ((PainterInstance)instance);
          // The size is appended even in measure mode, so both modes wrap alike. The outline takes
          // the color current at this mark.
          current.Append(current.MeasureOnly ? null :
            new RectanglePainter(size, current.Color), size, false);
          break;

        #endregion
        #region filledrectangle

        case "filledrectangle":
          sparams = args.Split(',');
          size = new Size(Convert.ToInt32(sparams[0], CultureInfo.InvariantCulture),
            Convert.ToInt32(sparams[1], CultureInfo.InvariantCulture));

          current = ((PainterInstance)instance);
          current.Append(current.MeasureOnly ? null :
            new FilledRectanglePainter(size, current.Color), size, false);
          break;

        #endregion
        #region image

        // Uses the image passed to the current Paint or Measure call, and its size is appended
        // even when measuring.
        case "image":
          current = ((PainterInstance)instance);
          current.Append(current.MeasureOnly ? null :
            new ImagePainter(this.image, true),
            MarkupStringPainterBase.ImagePainter.Measure(current, this.image), false);
          break;

        #endregion
      }
    }

    /// <summary>
    /// Each word is measured in the font current when it is parsed and wraps as a whole: Append
    /// starts a new line first if the word would exceed the maximum width.
    /// </summary>
    protected override void OnWord(Instance instance, string word)
    {
      PainterInstance current = ((PainterInstance)instance);

      current.Append(
        current.MeasureOnly
          ? null
          : new TextWordPainter(word, current.Font, current.Color, true),
        TextWordPainter.Measure(current, current.Position, word),
        false
      );
    }
    protected override void OnWhitespace(Instance instance, string whitespace)
    {
      PainterInstance current = ((PainterInstance)instance);

      // Whitespace is skipped only when IgnoreLeadingWhitespaces is set and the line has no
      // buffered items yet.
      if (!current.IgnoreLeadingWhitespaces || !current.IsEmpty)
      {
        // Appended with whitespace true, so a run of spaces never triggers a wrap and can push the
        // line's width past MaxSize.Width.
        current.Append(
          current.MeasureOnly
            ? null
            : new TextWordPainter(whitespace, current.Font, current.Color, false),
          TextWordPainter.Measure(current, current.Position, whitespace),
          true
        );
      }        
    }

    /// <summary>
    /// A CR, LF or CR/LF pair in the text acts like an nl mark with spacing 1.
    /// </summary>
    protected override void OnLineSeparator(Instance instance,
      string lineSeparator)
    {
      this.EnqueueNewLine(instance, lineSeparator, 1f);
    }

    #endregion

    #region Private methods

    private void EnqueueNewLine(Instance instance, string lineSeparator, float relativeLineSpacing)
    {
      PainterInstance current = (PainterInstance)instance;

      // Appended as whitespace so it can never itself cause a wrap. NewLine then flushes the line,
      // drawing every buffered item, and moves down.
      current.Append(current.MeasureOnly ? null :
        new NewLinePainter(lineSeparator, current.Font, current.Color),
        NewLinePainter.Measure(current, current.Position, lineSeparator), true);

      ((PainterInstance)instance).NewLine(relativeLineSpacing);
    }

    #endregion

    #endregion
  }
}
