namespace MELMEREN.Windows.Forms.Editor {
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.ComponentModel;
    using MELMEREN.TextDocument.Editor;

    /// <summary>
    /// A document painter based on GDI+.
    /// </summary>
    public class GDIPlusDocumentRendererPainter: DisposableObject, IDocumentRendererPainter {
        private static readonly StringFormat StringFmt;

        private Graphics graphics;
        private int acquireCount;
        private float tabStopFactor;
        private float extraLineSpacing;
        private Font font;
        private float lineHeight, spaceWidth, emWidth;
        private float canvasOriginX, canvasOriginY, originX, originY;
        private bool clipRectangleSet;
        private Rectangle clipRectangle;
        private GraphicsContainer graphicsState;

        static GDIPlusDocumentRendererPainter() {
            StringFmt = new StringFormat(StringFormat.GenericTypographic);
            // These flags give single-line measuring that counts trailing spaces and does not
            // wrap. Measuring and hit-testing rely on them.
            StringFmt.FormatFlags |= StringFormatFlags.FitBlackBox |  StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap | StringFormatFlags.LineLimit;
            StringFmt.Trimming = StringTrimming.Character;
        }

        /// <summary>
        /// The value is read only in Acquire, so a change takes effect at the next first
        /// acquisition.
        /// </summary>
        private bool fixTextRenderingHint = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="GDIPlusDocumentRendererPainter"/> class.
        /// </summary>
        /// <param name="font">The font.</param>
        public GDIPlusDocumentRendererPainter(Font font) {
            if(font == null) {
                throw new ArgumentNullException("font");
            }

            this.font = font;
        }
        /// <summary>
        /// Releases the unmanaged resources used by the AbstractDisposable and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing) {
            try {
                // Disposing while acquired throws, but the finally block still runs base disposal.
                if(disposing && Acquired) {
                     throw new InvalidOperationException();
                }

                ReleaseResources();
                acquireCount = 0;
            }
            finally {
                base.Dispose(disposing);
            }
        }
        /// <summary>
        /// Gets option flags used by renderer.
        /// </summary>
        /// <value><see cref="DocumentRendererPainterProperties"></see></value>
        public DocumentRendererPainterProperties Properties {
            get {
                return DocumentRendererPainterProperties.GdiPlus;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether Text rendering hint will be fixed if it is incorrectly specified.
        /// </summary>
        /// <value>Default: <b>true</b>.</value>
        [DefaultValue(true)]
        public bool FixTextRenderingHint {
            get {
                return fixTextRenderingHint;
            }
            
            set {
                fixTextRenderingHint = value;
            }
        }
        /// <summary>
        /// Prepares the painter for use.
        /// </summary>
        /// <param name="graphics">The graphics device.</param>
        /// <exception cref="T:ArgumentNullException"><paramref name="graphics"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="T:InvalidOperationException">The painter was already associated with a different device.
        /// </exception>
        public void Acquire(Graphics graphics) {
            if(graphics == null) {
                throw new ArgumentNullException("graphics");
            }

            // The graphics field and acquireCount must agree: null with zero, and set with a
            // positive count. While acquired, only the same Graphics may acquire again, because
            // nested Acquire calls share a single container.
            if(((this.graphics == null) != (acquireCount == 0)) || ((acquireCount > 0) && (this.graphics != graphics))) {
                throw new InvalidOperationException();
            }

            if(acquireCount == 0) {

                try {
                    this.graphics = graphics;

                    // The container keeps the caller's transform, clip and rendering hint. The
                    // changes below are undone by EndContainer in ReleaseResources.
                    graphicsState = this.graphics.BeginContainer();

                    // Set state
                    CalcMetrics();

                    if(fixTextRenderingHint) {
                        // The check measures "i" against the "M" width. When they differ, as with
                        // proportional fonts, the output is taken to need antialiased text. This
                        // runs after CalcMetrics because emWidth must already be set.
                        if(this.graphics.MeasureString("i", font, int.MaxValue, StringFmt).Width != emWidth) {
                            this.graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                        }
                    }

                    SetClipRectangle();
                    // Resetting both origins applies an identity-offset transform, so state from
                    // an earlier acquisition does not carry over.
                    SetCanvasOrigin(0, 0);
                    SetCoordinateOrigin(0, 0);
                }
                catch {
                    ReleaseResources();
                    throw;
                }
            }

            acquireCount++;
        }
        /// <summary>
        /// Terminates use of the painter and releases any associated resources.
        /// </summary>
        /// <param name="graphics">The graphics device.</param>
        /// <exception cref="T:ArgumentNullException"><paramref name="graphics"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired or the painter was acquired but associated with a different device.
        /// </exception>
        public void Release(Graphics graphics) {
            if(graphics == null) {
                throw new ArgumentNullException("graphics");
            }

            if((acquireCount <= 0) || (this.graphics != graphics)) {
                throw new InvalidOperationException();
            }

            // Resources are freed only when the outermost Release balances the first Acquire.
            if(--acquireCount == 0) {
                ReleaseResources();
            }
        }
        /// <summary>
        /// Gets a <see cref="T:bool"/> value indicating whether the painter is acquired.
        /// </summary>
        /// <value>Default: <b>false</b>.</value>
        public bool Acquired {
            get {
                return graphics != null;
            }
        }
        /// <summary>
        /// Sets canvas origin, that is an offset added to all coordinates used when drawing until <see cref="SetCanvasOrigin"/> is used to set another canvas origin. Coordinate origin is not affected.
        /// </summary>
        /// <param name="canvasOriginX">X coordinate of the origin.</param>
        /// <param name="canvasOriginY">Y coordinate of the origin.</param>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public void SetCanvasOrigin(float canvasOriginX, float canvasOriginY) {
            if(graphics == null) {
                throw new InvalidOperationException();
            }

            this.canvasOriginX = canvasOriginX;
            this.canvasOriginY = canvasOriginY;

            UpdateTransform();

            // The stored clip is applied again because the clip offset depends on the origin.
            if(clipRectangleSet) {
                SetClipRectangle(clipRectangle);
            }
        }
        /// <summary>
        /// Sets coordinate origin, that is an offset added to all logical coordinates throughout the document until the origin is reset. Canvas origin is not affected.
        /// </summary>
        /// <param name="originX">The X coordinate of the origin.</param>
        /// <param name="originY">The Y coordinate of the origin.</param>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public void SetCoordinateOrigin(float originX, float originY) {
            if(graphics == null) {
                throw new InvalidOperationException();
            }

            this.originX = originX;
            this.originY = originY;

            UpdateTransform();
        }
        public void SetClipRectangle(Rectangle clipRectangle) {
            if(graphics == null) {
                throw new InvalidOperationException();
            }

            this.clipRectangle = clipRectangle;
            // This uses the parameter copy. The stored clipRectangle is kept unshifted so it can
            // be applied again later. The origin is truncated to whole pixels.
            clipRectangle.Offset(-(int)originX, -(int)originY);
            graphics.SetClip(clipRectangle);
            clipRectangleSet = true;
        }
        public void SetClipRectangle() {
            if(graphics == null) {
                throw new InvalidOperationException();
            }

            graphics.ResetClip();
            clipRectangleSet = false;
        }
        /// <summary>
        /// Gets or sets the gap between tab stops as EmWidth factor. Value of <b>0</b> makes the text unaffected by horizontal origin position.
        /// </summary>
        /// <value>Default: <b>0</b>.</value>
        /// <exception cref="T:ArgumentOutOfRangeException"><paramref name="value"/> was negative.
        /// </exception>
        public float TabStopFactor {
            get {
                return tabStopFactor;
            }

            set {
                if(value < 0) {
                    throw new ArgumentOutOfRangeException("value");
                }

                tabStopFactor = value;
            }
        }
        /// <summary>
        /// Gets or sets the extra of line spacing, as if it were incorporated into <b>LineHeight</b> property. Can't be negative.
        /// </summary>
        /// <value>Default: <b>0</b>.</value>
        /// <exception cref="T:ArgumentOutOfRangeException"><paramref name="value"/> was negative.
        /// </exception>
        public float ExtraLineSpacing {
            get {
                return extraLineSpacing;
            }

            set {
                if(value < 0) {
                    throw new ArgumentOutOfRangeException("value");
                }

                extraLineSpacing = value;
            }
        }
        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <value>The <see cref="T:Font"></see>.</value>
        /// <exception cref="T:ArgumentNullException">Thrown on setting to <b>null</b>.
        /// </exception>
        public Font Font {
            get {
                return font;
            }

            set {
                if(value == null) {
                    throw new ArgumentNullException("value");
                }

                // Metrics are computed only in Acquire, so a new font set while acquired is not
                // reflected in LineHeight, SpaceWidth or EmWidth until the next first acquisition.
                font = value;
                FireFontChanged();
            }
        }
        /// <summary>
        /// Gets line height, as computed for the <see cref="T:Font"></see> in the device in which the painter is acquired.
        /// </summary>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public float LineHeight {
            get {
                if(graphics == null) {
                    throw new InvalidOperationException();
                }

                return lineHeight;
            }
        }
        /// <summary>
        /// Gets space width, as computed for the <see cref="T:Font"></see> in the device in which the painter is acquired.
        /// </summary>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public float SpaceWidth {
            get {
                if(graphics == null) {
                    throw new InvalidOperationException();
                }

                return spaceWidth;
            }
        }
        /// <summary>
        /// Gets 'M' width, as computed for the <see cref="T:Font"></see> in the device in which the painter is acquired.
        /// </summary>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public float EmWidth {
            get {
                if(graphics == null) {
                    throw new InvalidOperationException();
                }

                return emWidth;
            }
        }
        /// <summary>
        /// Draws the background.
        /// </summary>
        /// <param name="left">The left coordinate.</param>
        /// <param name="top">The top coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="color">The color.</param>
        public void DrawBackground(float left, float top, float width, float height, Color color) {
            if(color != Color.Transparent) {
                using(SolidBrush backBrush = new SolidBrush(color)) {
                    graphics.FillRectangle(backBrush, left, top, width, height);
                }
            }
        }
        /// <summary>
        /// Draws the frame.
        /// </summary>
        /// <param name="left">The left coordinate.</param>
        /// <param name="top">The top coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="frameColor">Color of the frame.</param>
        /// <param name="backColor">Color of the back.</param>
        public void DrawFrame(float left, float top, float width, float height, Color frameColor, Color backColor) {
            if(frameColor != Color.Transparent) {
                // When a frame is drawn, the fill and the outline both use width - 1 and height -
                // 1. The one-pixel pen then ends inside the given area.
                DrawBackground(left, top, width - 1, height - 1, backColor);
                using(Pen framePen = new Pen(frameColor)) {
                    graphics.DrawRectangle(framePen, left, top, width - 1, height - 1);
                }
            }
            else {
                DrawBackground(left, top, width, height, backColor);
            }
        }
        /// <summary>
        /// Measures the width of the specified text when drawn using this <see cref="IDocumentRendererPainter"/>.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="text">The text.</param>
        /// <param name="textConf">The text configuration.</param>
        /// <returns>The text width.
        /// </returns>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public float MeasureTextWidth(float left, float top, string text, PainterTextConfiguration textConf) {
            int charactersFitted;
            return MeasureString(text, font, left, top, float.MaxValue, out charactersFitted);
        }
        /// <summary>
        /// Returns the index of the character whose left-hand boundary is at or immediately preceding the specified width at which drawing should start.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="text">The text.</param>
        /// <param name="textConf">The text configuration.</param>
        /// <param name="atWidth">At width.</param>
        /// <param name="snapToMiddle">if set to <c>true</c> [snap to middle].</param>
        /// <param name="fittedWidth">Width of the fitted.</param>
        /// <returns>Index.</returns>
        public int ComputeCharacterAt(float left, float top, string text, PainterTextConfiguration textConf, float atWidth, bool snapToMiddle, out float fittedWidth) {
            if(text == null) {
                throw new ArgumentNullException("text");
            }

            fittedWidth = 0;
            int index = 0;
            int scanIndex = 0;
            // Text is measured in runs of only spaces or only non-spaces. This lets the
            // trailing-space trimming in _MeasureString work on each run. The loop stops once the
            // remaining width reaches zero or the text runs out.
            while(atWidth > 0 && scanIndex < text.Length) {
                int scanLength = scanIndex;
                if(text[scanLength++] == ' ') {
                    while(scanLength < text.Length && text[scanLength] == ' ') {
                        scanLength++;
                    }
                }
                else {
                    while(scanLength < text.Length && text[scanLength] != ' ') {
                        scanLength++;
                    }
                }
                // scanLength changes here from an end position into a run length.
                scanLength -= scanIndex;

                int charactersFitted;
                string measuredText = text.Substring(scanIndex, scanLength);
                // charactersFitted may be smaller than the run when the width runs out, and the
                // loop then ends.
                float measuredWidth = MeasureString(measuredText, font, left, top, atWidth, out charactersFitted);

                index += charactersFitted;
                fittedWidth += measuredWidth;
                atWidth -= measuredWidth;

                scanIndex += scanLength;
                if(charactersFitted < scanLength) {
                    break;
                }
            }

            // When snapping, the next character counts as hit if at least half of its width lies
            // within the remaining space. With a 10-unit character and 5 units left, the index
            // advances.
            if(snapToMiddle && index < text.Length) {
                int charactersFitted;
                float nextCharWidth = MeasureString(text.Substring(index, 1), font, left, top, int.MaxValue, out charactersFitted);
                if(atWidth >= nextCharWidth / 2) {
                    index++;
                    fittedWidth += nextCharWidth;
                }
            }

            return index;
        }
        /// <summary>
        /// Draws text. Trailing spaces are ignored.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="text">The text.</param>
        /// <param name="textConf">The text configuration.</param>
        /// <exception cref="T:ArgumentNullException"><paramref name="text"/> is <b>null</b>.
        /// </exception>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public void DrawText(float left, float top, string text, PainterTextConfiguration textConf) {
            Color color = textConf.TextColor;
            if(color != Color.Transparent) {
                using(SolidBrush brush = new SolidBrush(color)) {
                    DrawString(text, font, brush, left, top);
                }
            }
        }
        /// <summary>
        /// Draws a wave line from <paramref name="lineTop"/>, assuming end of text lies at the bottom of text line.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="lineTop">The line top.</param>
        /// <param name="width">The width.</param>
        /// <param name="color">The color.</param>
        /// <exception cref="T:InvalidOperationException">The painter was not acquired.
        /// </exception>
        public void DrawWaveLine(float left, float lineTop, float width, Color color) {
            if(width > 0 && color != Color.Transparent) {
                // The line sits one unit above the bottom of the line box, which is lineHeight
                // tall and includes ExtraLineSpacing.
                float waveBottom = lineTop + lineHeight - 1;

                using(Pen wavePen = new Pen(color, 2)) {
                    graphics.DrawLine(wavePen, left, waveBottom, left + width - 1, waveBottom);
                }
            }
        }
        /// <summary>
        /// Draws an image over a specified area.
        /// </summary>
        /// <param name="left">The left coordinate.</param>
        /// <param name="top">The top coordinate.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="image">The image.</param>
        /// <param name="tintColor">Color of the tint.</param>
        public void DrawImage(float left, float top, float width, float height, Image image, Color tintColor) {
            DrawImageTinted(graphics, left, top, width, height, image, tintColor);
        }

        internal static void DrawImageTinted(Graphics graphics, float left, float top, float width, float height, Image image, Color tintColor) {
            if(tintColor == Color.Transparent) {
                graphics.DrawImage(image, left, top, width, height);
            }
            else {
                // The matrix turns the image into grayscale using luminance weights 0.299, 0.587
                // and 0.114. That gray is scaled by (1 - alpha) and the tint color, and then alpha
                // / 2 of the tint is added. A fully opaque tint gives a flat half-strength tint
                // color, and image alpha is kept.
                float alpha = tintColor.A / 255.0f;
                float red = tintColor.R / 255.0f;
                float green = tintColor.G / 255.0f;
                float blue = tintColor.B / 255.0f;
                float junk = 1 - alpha;
                float tintAmount = alpha / 2;
                System.Drawing.Imaging.ColorMatrix colorMatrix = new System.Drawing.Imaging.ColorMatrix(new float[][] {
                    new float[] { 0.299f * junk * red, 0.299f * junk * green, 0.299f * junk * blue, 0, 0 },
                    new float[] { 0.587f * junk * red, 0.587f * junk * green, 0.587f * junk * blue, 0, 0 },
                    new float[] { 0.114f * junk * red, 0.114f * junk * green, 0.114f * junk * blue, 0, 0 },
                    new float[] { 0, 0, 0, 1, 0 },
                    new float[] { tintAmount * red, tintAmount * green, tintAmount * blue, 0, 1 }
                });

                using(ImageAttributes imageAttrs = new ImageAttributes()) {
                    imageAttrs.SetColorMatrix(colorMatrix);
                    // The destination is truncated to whole pixels here, unlike the untinted path,
                    // which takes float coordinates.
                    graphics.DrawImage(image, new Rectangle((int)left, (int)top, (int)width, (int)height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttrs);
                }
            }
        }
        /// <summary>
        /// Occurs when font changes.
        /// </summary>
        public event EventHandler FontChanged;

        private void ReleaseResources() {
            // EndContainer restores the caller's Graphics state. It is skipped if Acquire failed
            // before the container was created.
            if(graphics != null && graphicsState != null) {
                graphics.EndContainer(graphicsState);
            }

            graphics = null;
            graphicsState = null;
        }

        private void UpdateTransform() {
            graphics.ResetTransform();
            graphics.TranslateTransform(canvasOriginX + originX, canvasOriginY + originY);
        }

        private void DrawString(string text, Font font, Brush brush, float left, float top) {
            int index = 0;

            float tabStopWidth = tabStopFactor;
            if(tabStopWidth > 0) {
                for(int tabIndex, tabEndIndex; (tabIndex = text.IndexOf('\t', index)) >= 0; index = tabEndIndex) {
                    _DrawString(text, index, tabIndex - index, font, brush, left, top);

                    tabEndIndex = tabIndex + 1;
                    for( ; ; ) {
                        // Trailing tabs draw nothing, so the method returns without drawing an
                        // empty tail.
                        if(tabEndIndex >= text.Length) {
                            return;
                        }

                        if(text[tabEndIndex] != '\t') {
                            break;
                        }

                        tabEndIndex++;
                    }

                    int charactersFitted;
                    left += _MeasureString(text, index, tabIndex - index, font, left, top, float.MaxValue, out charactersFitted);
                    // The painter moves to a tab stop boundary: floor(left / tabStopWidth) plus
                    // one stop per consecutive tab. With tabStopWidth 8, left 13 and two tabs,
                    // left becomes 8 * (1 + 2) = 24.
                    left = tabStopWidth * ((int)(left / tabStopWidth) + tabEndIndex - tabIndex);
                }
            }

            _DrawString(text, index, text.Length - index, font, brush, left, top);
        }

        private void _DrawString(string text, int index, int length, Font font, Brush brush, float left, float top) 
        {
            if(length > 0) {
                graphics.DrawString(length == text.Length ? text : text.Substring(index, length), font, brush, left, top, StringFmt);
            }
        }

        private float MeasureString(string text, Font font, float left, float top, float maxWidth, out int charactersFitted) 
        {
            int index = 0;
            int subItemCharactersFitted;
            float textWidth = 0;

            float tabStopWidth = tabStopFactor;
            charactersFitted = 0;
            if(tabStopWidth > 0) {
                for(int tabIndex, tabEndIndex; (tabIndex = text.IndexOf('\t', index)) >= 0; index = tabEndIndex) {
                    float textWidthDelta = _MeasureString(text, index, tabIndex - index, font, left, top, maxWidth, out subItemCharactersFitted);
                    textWidth += textWidthDelta;
                    maxWidth -= textWidthDelta;
                    charactersFitted += subItemCharactersFitted;

                    left += textWidthDelta;

                    float oldLeft = left;
                    // The first tab advances to the next multiple of tabStopWidth, so a segment
                    // ending exactly on a stop still moves a full stop. With tabStopWidth 8 and
                    // left 16, left becomes 24, not 16.
                    left = tabStopWidth * ((int)(left / tabStopWidth) + 1);

                    float tabWidth = left - oldLeft;
                    maxWidth -= tabWidth;
                    if(maxWidth < 0) {
                        return textWidth;
                    }
                    textWidth += tabWidth;
                    charactersFitted++;

                    tabEndIndex = tabIndex + 1;
                    for(; ; ) {
                        // A string that ends in tabs returns here, so the final tail measurement
                        // below is skipped.
                        if(tabEndIndex >= text.Length) {
                            return textWidth;
                        }

                        if(text[tabEndIndex] != '\t') {
                            break;
                        }

                        // Each further consecutive tab costs a whole stop. Measuring stops before
                        // a tab that would not fit, so charactersFitted never counts a partially
                        // fitted tab.
                        maxWidth -= tabStopWidth;
                        if(maxWidth < 0) {
                            return textWidth;
                        }

                        left += tabStopWidth;
                        textWidth += tabStopWidth;
                        charactersFitted++;

                        tabEndIndex++;
                    }
                }
            }

            textWidth += _MeasureString(text, index, text.Length - index, font, left, top, maxWidth, out subItemCharactersFitted);
            charactersFitted += subItemCharactersFitted;
            return textWidth;
        }

        private float _MeasureString(string text, int index, int length, Font font, float left, float top, float maxWidth, out int charactersFitted) {
            if(length == 0) {
                charactersFitted = 0;
                return 0;
            }

            int linesFitted;
            // The whole string is passed as is when the segment covers all of it, which avoids a
            // Substring allocation. The height is limited to one line, and with LineLimit only
            // whole lines are fitted.
            // The box is two lines high: libgdiplus lays a line out taller than the rounded font
            // height and, with LineLimit, would fit nothing; NoWrap still keeps the text on one line.
            float width = graphics.MeasureString(length == text.Length ? text : text.Substring(index, length), font, new SizeF(maxWidth, 2 * lineHeight), StringFmt, out charactersFitted, out linesFitted).Width;
            // GDI+ reports at least one fitted character even when that character is wider than
            // the box. That case is treated as nothing fitting, so a caller never steps past a
            // glyph it cannot show.
            if(charactersFitted == 1 && width > maxWidth) {
                charactersFitted = 0;
                return 0;
            }

            // index now points just past the fitted characters, so text[index - 1] is the last
            // fitted character.
            index += charactersFitted;
            // Trailing spaces are counted by MeasureTrailingSpaces and can push the width past
            // maxWidth. Each such space is dropped using the cached spaceWidth until the width
            // fits or a non-space character is reached.
            while(charactersFitted > 0 && text[index - 1] == ' ' && width > maxWidth) {
                width -= spaceWidth;
                charactersFitted--;
            }

            return width;
        }

        private void CalcMetrics() {
            // The line height is rounded up to whole units so that lines stack on integer
            // positions. ExtraLineSpacing is read only here, at the first Acquire.
            lineHeight = (float)Math.Ceiling(font.GetHeight(graphics)) + extraLineSpacing;
            spaceWidth = graphics.MeasureString(" ", font, int.MaxValue, StringFmt).Width;
            emWidth = graphics.MeasureString("M", font, int.MaxValue, StringFmt).Width;
        }

        private void FireFontChanged() {
            EventHandler onFontChanged = FontChanged;
            if(onFontChanged != null) {
                onFontChanged(this, EventArgs.Empty);
            }
        }
    }
}
