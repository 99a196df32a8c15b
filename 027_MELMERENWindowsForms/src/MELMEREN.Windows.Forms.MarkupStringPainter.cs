using System;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;

using MELMEREN.Win32;

namespace MELMEREN.Windows.Forms
{
  /// <summary>
  /// This class can parse and draw strings with an embedded markup information,
  /// and return the size they occupy.
  /// </summary>
  public class MarkupStringPainter : MarkupStringPainterBase
  {
    #region Static fields

    /// <summary>
    /// Shared by all instances and used only through the invariant-culture conversion methods.
    /// </summary>
    private static ColorConverter ColorConverter = new ColorConverter();
    private static EnumConverter FontStyleConverter = new EnumConverter(
      typeof(FontStyle));

    #endregion

    #region Fields

    private FontManager fontCache;

    #endregion

    #region Methods

    #region static

    /// <summary>
    /// Formats font arguments so that they can be passed to rendering methods.
    /// </summary>
    /// <param name="font">Font to extract arguments from.</param>
    /// <returns>Argument format of font.</returns>
    public static string FormatFontArguments(Font font)
    {
      if (font == null)
        throw new ArgumentNullException("font");

      return FormatFontArguments(
        font.FontFamily.Name, font.Size, font.Style);
    }

    /// <summary>
    /// Formats font arguments so that they can be passed to rendering methods.
    /// </summary>
    /// <param name="fontFamily">Font to get name from.</param>
    /// <param name="emSize">Size of the font.</param>
    /// <param name="style">Style of the font.</param>
    /// <returns>Argument format of font parameters.</returns>
    public static string FormatFontArguments(System.Drawing.FontFamily fontFamily,
      float emSize, System.Drawing.FontStyle style)
    {
      if (fontFamily == null)
        throw new ArgumentNullException("fontFamily");

      return FormatFontArguments(fontFamily.Name, emSize, style);
    }

    /// <summary>
    /// Formats font arguments so that they can be passed to rendering methods.
    /// </summary>
    /// <param name="fontName">Font to get name from.</param>
    /// <param name="emSize">Size of the font.</param>
    /// <param name="style">Style of the font.</param>
    /// <returns>Argument format of font parameters.</returns>
    public static string FormatFontArguments(string fontName,
      float emSize, System.Drawing.FontStyle style)
    {
      if (fontName == null)
        throw new ArgumentNullException("fontName");

      // Produces the "name,size,style" form that the "font" marker reads back; for example
      // "Arial,8.25,Bold". The invariant culture keeps the decimal point a period so float.Parse
      // can read it.
      return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}",
        fontName, emSize,
        MarkupStringPainter.FontStyleConverter.ConvertToInvariantString(style));
    }

    #endregion

    /// <summary>
    /// Clears the internal font cache. This method can be used to clear the
    /// cache when font lifetimes change. You should normally never need to
    /// call this method since MarkupStringPainter performs cache managament
    /// internally.
    /// </summary>
    public void ClearFontCache()
    {
      if (this.fontCache != null)
        this.fontCache.Clear();
    }

    /// <summary>
    /// Disposes this instance releasing all resources it uses.
    /// </summary>
    public void Dispose()
    {
      if (this.fontCache != null)
      {
        this.fontCache.Dispose();
        this.fontCache = null;
      }
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Handles markup tags.
    /// </summary>
    protected override void OnMark(Instance instance,
      string mark, string args)
    {
      // A malformed color, style, font or push argument is ignored and leaves the current state as
      // it was.
      switch (mark)
      {
        #region color

        case "color":
          try
          {
            ((PainterInstance)instance).Color =
              (Color)MarkupStringPainter.ColorConverter.ConvertFromInvariantString(args);
          }
          catch
          {
          }

          break;

        #endregion
        #region style

        case "style":
          FontStyle style;
          try
          {
            style = (FontStyle)MarkupStringPainter.FontStyleConverter.ConvertFromInvariantString(args);
          }
          catch
          {
            // Leaves the switch without changing the font.
            break;
          }

          PainterInstance styleInstance = (PainterInstance)instance;
          styleInstance.Font = this.OnFontRequest(styleInstance.Font, style);

          break;

        #endregion
        #region font

        case "font":
          PainterInstance fontInstance = (PainterInstance)instance;
          Font font = fontInstance.Font;

          FontFamily fontFamily = font.FontFamily;

          float emSize = font.Size;
          System.Drawing.FontStyle fontStyle = font.Style;

          try
          {
            // Empty or missing fields keep the current value; for example ",12" changes only the
            // size.
            string[] s = args.Split(',');

            if (s.Length > 0)
            {
              string field = s[0].Trim();
              if (field.Length > 0)
                fontFamily = new FontFamily(field);

              if (s.Length > 1)
              {
                field = s[1].Trim();
                if (field.Length > 0)
                  emSize = float.Parse(field, CultureInfo.InvariantCulture);

                if (s.Length > 2)
                {
                  field = string.Join(",", s, 2, s.Length - 2).Trim();
                  if (field.Length > 0)
                    fontStyle = (FontStyle)FontStyleConverter.ConvertFromInvariantString(field);
                }
              }
            }
          }
          catch
          {
            // Any parse failure, including an unknown font family, leaves the font unchanged.
            return;
          }

          fontInstance.Font = this.OnFontRequest(fontInstance.Font, fontFamily,
            emSize, fontStyle);

          break;

        #endregion
        #region push

        case "push":
          // handle push
          bool pushColor;
          bool pushFont;

          try
          {
            args = args.Trim();
            // An empty argument pushes both colour and font; otherwise only the listed names are
            // pushed and unknown names are ignored.
            pushColor = pushFont = (args.Length == 0);

            if (!pushColor)
            {
              string[] pushArgs = args.Split(',');

              int i = 0;
              for (int l = pushArgs.Length; i < l; i++)
              {
                switch (pushArgs[i].Trim())
                {
                  case "color":
                    pushColor = true;
                    break;
                  case "font":
                    pushFont = true;
                    break;
                }
              }
            }
          }
          catch
          {
            return;
          }

          PainterInstance pushInstance = (PainterInstance)instance;
          pushInstance.Push(pushColor, pushFont);

          break;

        #endregion
        #region pop

        case "pop":
          // handle pop
          PainterInstance popInstance = (PainterInstance)instance;
          // Pop throws InvalidOperationException when there is no matching push, and that
          // exception is not caught here.
          popInstance.Pop();
          break;

        #endregion

        default:
          // Marks not handled here, such as nl, space, rectangle and image, go to the base
          // painter.
          base.OnMark(instance, mark, args);
          return;
      }
    }

    #endregion

    #region Private methods

    private Font OnFontRequest(Font currentFont, FontStyle style)
    {
      // Returns the same Font object when nothing changes, so no cached font is created.
      if (currentFont.Style == style)
        return currentFont;

      // The cache is created lazily and created again after Dispose sets it to null.
      if (this.fontCache == null)
        this.fontCache = new FontManager();

      return this.fontCache[currentFont, style];
    }

    private Font OnFontRequest(Font currentFont,
      FontFamily face, float emSize, FontStyle style)
    {
      // Float equality is exact, so any differing size goes to the cache.
      if (currentFont.Size == emSize &&
        currentFont.Style == style &&
        currentFont.FontFamily.Equals(face))
      {
        return currentFont;
      }

      if (this.fontCache == null)
        this.fontCache = new FontManager();

      return this.fontCache[face, emSize, style];
    }

    #endregion
  }
}
