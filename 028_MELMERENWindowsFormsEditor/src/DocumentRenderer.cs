using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.Windows.Forms.Editor
{
	/// <summary>
	/// Renders document to the device context objects.
	/// </summary>
	public partial class DocumentRenderer
	{
		private const string DefaultFoldText = " ";

		private IDocumentRendererPainter painter;

		private TextColorConfiguration defaultColorConfiguration;
		private int tabStop = Document.DefaultTabStop;
		private Color lineHighlightColor = Color.Transparent;

		private readonly EffectMarkerTracker visualEffectsTracker;
		private IMarkerTracker activeVisualEffects;
		private DocumentRenderFeatures features;

		/// <summary>
		/// Initializes a renderer to use given painter.
		/// </summary>
		/// <param name="painter">An instance of the <see cref="IDocumentRendererPainter"/> interface.</param>
		public DocumentRenderer(IDocumentRendererPainter painter) : this(painter, TextColorConfiguration.Default)
		{
		}

		/// <summary>
		/// Initializes a renderer to use given painter and colors.
		/// </summary>
		/// <param name="painter">An instance of the <see cref="IDocumentRendererPainter"/> interface.</param>
		/// <param name="defaultColorConfiguration">Default colors.</param>
		public DocumentRenderer(IDocumentRendererPainter painter, TextColorConfiguration defaultColorConfiguration)
		{
			if (painter == null)
				throw new ArgumentNullException("painter");
			if (defaultColorConfiguration == null)
				throw new ArgumentNullException("defaultColorConfiguration");

			this.painter = painter;
			this.defaultColorConfiguration = defaultColorConfiguration;

			// One tracker is reused by every render, with Initialize and Release paired per call.
			this.visualEffectsTracker = new EffectMarkerTracker();
		}

		/// <summary>
		/// Gets or sets the tab stop (a tab is equal to this count of spaces).
		/// </summary>
		/// <value>
		/// Count of characters used to emulate a tab, as integer.
		/// </value>
		public int TabStop
		{
			get { return tabStop; }
			set
			{
				tabStop = value;
				// Pushed at once only while a painter is acquired. Otherwise every entry point
				// applies it after Acquire.
				if (painter.Acquired)
					UpdatePainterTabStop();
			}
		}

		/// <summary>
		/// Gets or sets the default text display colors that are used when no
		/// specific colors apply (no colorful highlighting and such).
		/// </summary>
		/// <exception cref="System.ArgumentNullException">
		/// value is null.
		/// </exception>
		public TextColorConfiguration DefaultColorConfiguration
		{
			get { return defaultColorConfiguration; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				
				defaultColorConfiguration = value;
			}
		}

		/// <summary>
		/// Gets or sets a color that paints background of a line specified in
		/// the particular call of <see cref="RenderDocument(Graphics,Document,IHighlightingDecorator,int,float,PointF,PointF,Rectangle,DocumentRenderFeatures,float,ref float)"/>. To disable line highlighting (default behavior)
		/// set this property to <see cref="Color.Transparent"/>.
		/// </summary>
		public Color LineHighlightColor
		{
			get { return lineHighlightColor; }
			set
			{
				lineHighlightColor = value;
			}
		}

		#region RenderDocument methods collection

		/// <summary>
		/// Renders the document to specified graphics.
		/// </summary>
		/// <param name="canvasOrigin">
		/// Specifies the origin of the canvas, relative to the origin of the
		/// given graphics device context. DC units are measured in pixes.
		/// </param>
		public void RenderDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			PointF basePoint, PointF canvasOrigin, Rectangle clipRectangle,
			DocumentRenderFeatures features,
			ref float maxLineWidth) 
		{
			// -1 disables the line highlight.
			RenderDocument(graphics, document, highlightingDecorator,
				-1, 0f,
				basePoint, canvasOrigin, clipRectangle,
				features, ref maxLineWidth);
		}

		/// <summary>
		/// Renders the document to specified graphics.
		/// </summary>
		/// <param name="highlightLine">
		/// Line index (starting with 0) to be highlighted. You can use a
		/// value less than 0 to disable highlighting.
		/// </param>
		/// <param name="canvasOrigin">
		/// Specifies the origin of the canvas, relative to the origin of the
		/// given graphics device context. DC units are measured in pixes.
		/// </param>
		/// <param name="displayWidth">
		/// Filling width of each display line (line containing a highlighting).
		/// </param>
		public void RenderDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			int highlightLine, float displayWidth,
			PointF basePoint, PointF canvasOrigin, Rectangle clipRectangle,
			DocumentRenderFeatures features,
			ref float maxLineWidth) 
		{
			// A wrap width of -1 disables wrapping.
			RenderDocument(graphics, document, highlightingDecorator,
				highlightLine, displayWidth,
				basePoint, canvasOrigin, clipRectangle,
				features, -1f, ref maxLineWidth);
		}

		/// <summary>
		/// Renders the document to specified graphics.
		/// </summary>
		/// <param name="highlightLine">
		/// Line index (starting with 0) to be highlighted. You can use a
		/// value less than 0 to disable highlighting.
		/// </param>
		/// <param name="canvasOrigin">
		/// Specifies the origin of the canvas, relative to the origin of the
		/// given graphics device context. DC units are measured in pixes.
		/// </param>
		/// <param name="displayWidth">
		/// Filling width of each display line (line containing a highlighting).
		/// </param>
		/// <param name="wrapWidth">
		/// Max length of a displaying line. The text is wrapped, if necessary.
		/// Parameter value that is less than 0 disable wrapping.
		/// </param>
		public void RenderDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			int highlightLine, float displayWidth,
			PointF basePoint, PointF canvasOrigin, Rectangle clipRectangle,
			DocumentRenderFeatures features, float wrapWidth,
			ref float maxLineWidth)
	 	{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (document == null)
				throw new ArgumentNullException("document");
			// The decorator is required only when highlighting is requested.
			if ((features & DocumentRenderFeatures.Highlighting) != 0 &&
				highlightingDecorator == null)
			{
				throw new ArgumentNullException("highlightingDecorator",
					"A highlighting decorator is required due to given rendering features.");
			}

			// Must come before any use of LineHeight or SpaceWidth. The painter is released in the
			// finally below.
			painter.Acquire(graphics);
			try
			{
				this.highlightingDecorator = highlightingDecorator;

				// Scan in document
				Rectangle clipRectRelative = clipRectangle;
				clipRectRelative.Offset(-(int)canvasOrigin.X, -(int)canvasOrigin.Y);
				painter.SetClipRectangle(clipRectangle);
				UpdatePainterTabStop();
				painter.SetCoordinateOrigin(basePoint.X, basePoint.Y);
				painter.SetCanvasOrigin(canvasOrigin.X, canvasOrigin.Y);

				// Both reader locks are held for the whole scan so lines and highlighted words
				// stay in step. A null decorator gives a null using resource, which C# allows.
				using (document.SyncLock.AcquireReader())
				using (highlightingDecorator?.SyncLock.AcquireReader())
				{
					ITextLineCollection lines = document.Text.Lines;
					float lineHeight = painter.LineHeight;

					// Negating Y makes the Offset below subtract the base point on both axes,
					// which moves the clip into document space. basePoint is a by-value copy, so
					// the caller does not see the change.
					basePoint.Y = -basePoint.Y;
					clipRectangle.Offset(-(int)basePoint.X, (int)basePoint.Y);
					// Grows the clip by one pixel on each side so rows cut by the int truncation
					// above are still drawn.
					clipRectangle.Inflate(1, 1);
					TextCoordinates rangeStart = new TextCoordinates(
						(clipRectangle.Top > 0 && wrapWidth < 0) ?
							(int)(clipRectangle.Top / lineHeight) : 0,
						0);
					// One extra line covers a partly visible bottom row: a clip bottom of 100 with
					// 16-pixel lines gives 6 + 1 = 7. The value can pass the document end and is
					// clamped further down.
					TextCoordinates rangeEnd = new TextCoordinates(
						(clipRectangle.Bottom > 0) ? (int)(clipRectangle.Bottom / lineHeight) + 1 : 0,
						0);

					this.features = features;
					TextCoordinates displayRangeStart = rangeStart;
					if ((features & DocumentRenderFeatures.Foldings) != 0)
					{
						// The clip yields display rows. With folding they are translated to text
						// lines, and rangeEnd is patched with the same shift.
						rangeStart = document.CoordinatesTranslator.ToText(rangeStart).TextCoordinates;
						rangeEnd = TextCoordinates.Patch(rangeEnd,
							TextCoordinates.Zero, displayRangeStart, rangeStart);
					}

					if ((features & DocumentRenderFeatures.VisualEffects) != 0) {
						visualEffectsTracker.Initialize(document.Effects, rangeStart);
						activeVisualEffects = visualEffectsTracker;
					}
					else {
						activeVisualEffects = NullMarkerTracker.Instance;
					}
					try {
						highlightLine -= displayRangeStart.Line;
						OutCharsSettings(wrapWidth >= 0, wrapWidth, 0, displayWidth);
						// Y uses the display row rather than the text line, since folded lines
						// take no rows. The wave colour starts from the topmost wave effect active
						// at rangeStart.
						OutCharsInit(0, displayRangeStart.Line * lineHeight,
							(IMarkerEffectWaveLine)activeVisualEffects.GetTopmostZOrder(
								typeof(IMarkerEffectWaveLine)));

						// Queued before any text so the band lies under the first row's
						// characters.
						EnqueueLineHighlight(ref highlightLine);

						if ((features & DocumentRenderFeatures.Foldings) != 0)
						{
							IMarkerSet folds = document.FoldingManager.Folds;
							MarkerSetScanner s = new MarkerSetScanner(folds,
								folds.StartIndex.FindNearest(rangeStart, true),
								folds.EndIndex.FindNearest(rangeStart, true));

							// Handle markers that joins more lines (no header at the beginning)
							#region Catch open markers

							while (s.OpenMarkers > 0)
								s.MoveForward();

							#endregion
							AbstractMarker marker;
							// Stops at the first fold starting at or after rangeEnd, or past the
							// last line.
							while ((marker = s.MoveForward()) != null &&
								marker.Start < rangeEnd && marker.Start.Line <= lines.Count)
							{
								EnqueueBlock(lines, ref highlightLine, rangeStart, marker.Start,
									ref maxLineWidth);

								// Text resumes where the fold ends.
								rangeStart = marker.End;
								#region Catch open markers
								// Markers opened inside this fold are stepped over here so they
								// are not rendered as folds of their own.
								while (s.OpenMarkers > 0)
								{
									bool isOpening;
									while (s.MoveForward(out isOpening) != null && isOpening) {}
									TextCoordinates markerEnd = marker.End;
									if (markerEnd > rangeStart)
										rangeStart = markerEnd;
								}
								#endregion
								// Queued after the catch-up so the caption is followed by the text
								// from the final rangeStart.
								EnqueueFold(marker, rangeStart);

								// The fold's lines collapse into one row, so rangeEnd is pushed
								// down by the hidden lines and the clip stays filled.
								rangeEnd = TextCoordinates.Patch(rangeEnd,
									marker.Start, marker.Start, rangeStart);
							}

						}

						// Clamped because the bottom computed from the clip can lie past the
						// document end.
						rangeEnd = document.ValidateCoordinates(rangeEnd);
						if (rangeStart < rangeEnd)
							EnqueueBlock(lines, ref highlightLine, rangeStart, rangeEnd, ref maxLineWidth);
						// Emitted even when no block remains, so effects beyond the last line's
						// text are painted and maxLineWidth includes that line.
						EnqueueEOL(rangeEnd.Line, rangeEnd.Character, ref maxLineWidth);
						// Draws the wave line still pending for the last row.
						OutCharsFlush();
					}
					finally {
						// Releases only what Initialize claimed. Initialize throws while the
						// tracker is still occupied, so every render must pair the two calls.
						activeVisualEffects = null;
						if ((features & DocumentRenderFeatures.VisualEffects) != 0)
							visualEffectsTracker.Release();
					}
				}
			}
			finally
			{
				// Cleared so the decorator is not held between calls.
				this.highlightingDecorator = null;
				painter.Release(graphics);
			}
		}

		/// <summary>
		/// Splits the range into the tail of the first line, whole middle lines and the head of the
		/// last line. Each new row gets its highlight check before its text.
		/// </summary>
		private void EnqueueBlock(ITextLineCollection lines, ref int highlightLine,
			TextCoordinates start, TextCoordinates end, ref float maxEndingX)
		{
			if (start.Line == end.Line)
			{
				EnqueueLineFragment(lines[start.Line], start.Line, start.Character, end.Character);
				if (outCharsX > maxEndingX)
					maxEndingX = outCharsX;
			}
			else
			{
				EnqueueLineEnd(lines[start.Line], start.Line, start.Character, ref maxEndingX);
				while ((++start.Line) < end.Line)
				{
					EnqueueLineHighlight(ref highlightLine);
					EnqueueLineEnd(lines[start.Line], start.Line, 0, ref maxEndingX);
				}
				EnqueueLineHighlight(ref highlightLine);
				EnqueueLineFragment(lines[end.Line], end.Line, 0, end.Character);
			}
		}

		private void EnqueueLineHighlight(ref int highlightLine)
		{
			#region Post decrement & test
			// Post-decrement means every call consumes one row, and the band is painted only on
			// the call that sees 0. After that the value is -1 and stays inert.
			if (highlightLine >= 0 && highlightLine-- == 0)
				OutCharsBackgroud(lineHighlightColor);
			#endregion
		}

		/// <summary>
		/// Renders the rest of the line and its end-of-line cell, then flushes the wave line and
		/// starts the next row at X 0 with the current wave colour kept.
		/// </summary>
		private void EnqueueLineEnd(ITextLine line, int lineIndex, int charIndex, ref float maxEndingX)
		{
			int charUpToIndex = line.Length;
			EnqueueLineFragment(line, lineIndex, charIndex, charUpToIndex);
			EnqueueEOL(lineIndex, charUpToIndex, ref maxEndingX);

			// Next iteration (new line)
			OutCharsFlush();
			OutCharsInit(0, outCharsY + painter.LineHeight);
		}

		/// <summary>
		/// Passing Int32.MaxValue with padding off consumes every effect boundary past the text on
		/// this line without filling to any width. maxEndingX is taken before the single EOL cell,
		/// so that cell does not count toward the line width.
		/// </summary>
		private void EnqueueEOL(int lineIndex, int lineLength, ref float maxEndingX)
		{
			TextColorConfiguration backgroundColor = _EnqueueBeyondLine(lineIndex, lineLength,
				Int32.MaxValue, false);
			if (outCharsX > maxEndingX)
				maxEndingX = outCharsX;
			OutCharsEnqueue(1, backgroundColor);			
		}

		private void EnqueueBeyondLine(int lineIndex, int lineLength, int extraLineLength)
		{
			_EnqueueBeyondLine(lineIndex, lineLength, extraLineLength, true);
		}

		/// <summary>
		/// Walks the effect boundaries that lie past the line's text, filling the gap before each
		/// boundary with spaces in the colour override active up to it. For example, a 10-character
		/// line with an effect ending at 14 gets 4 space cells in that effect's colours. Without an
		/// override the cells are transparent.
		/// </summary>
		private TextColorConfiguration _EnqueueBeyondLine(int lineIndex, int lineLength, int extraLineLength, bool extraEnabled)
		{
			IMarkerEffectColorOverride colorOverride = (IMarkerEffectColorOverride)
				activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectColorOverride));
			while (!activeVisualEffects.Empty)
			{
				TextCoordinates nextCoords = activeVisualEffects.Coordinates;
				// A boundary on a later line, or past the requested width, belongs to later
				// output.
				if (nextCoords.Line > lineIndex || nextCoords.Character > extraLineLength)
					break;

				// Output after processing effect end
				OutCharsEnqueue(nextCoords.Character - lineLength, colorOverride?.Configuration ?? TextColorConfiguration.Transparent);
				lineLength = nextCoords.Character;

				activeVisualEffects.Next();
				OutCharsChangeWaveColor((IMarkerEffectWaveLine)
					activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectWaveLine)));
				colorOverride = (IMarkerEffectColorOverride)
					activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectColorOverride));
			}

			TextColorConfiguration endingOuter = colorOverride?.Configuration ?? TextColorConfiguration.Transparent;
			if (extraEnabled && lineLength < extraLineLength)
				OutCharsEnqueue(extraLineLength - lineLength, endingOuter);

			return endingOuter;
		}

		/// <summary>
		/// Output starts at the first highlighted word ending after charIndex and continues word by
		/// word, each word from its own start. If no word ends after charIndex, nothing is queued.
		/// </summary>
		private void EnqueueLineFragment(ITextLine line, int lineIndex, int charIndex, int charUpToIndex)
		{
			if ((features & DocumentRenderFeatures.Highlighting) != 0)
			{
				IHighlightedWordCollection words = highlightingDecorator.Lines[lineIndex];
				int lineWordCount = words.Count;
				for (int i = 0; i < lineWordCount; ++i)
				{
					IHighlightedWord word = words[i];
					int wordIndex = word.Index;
					int wordUpToIndex = wordIndex + word.Length;

					IDocumentTextRenderer textRenderer = word.CustomRenderer;
					if (textRenderer == null)
						textRenderer = DefaultDocumentTextRenderer.Instance;

					if (charIndex < wordUpToIndex)
					{
						if (wordUpToIndex < charUpToIndex)
						{
							EnqueueText(line, lineIndex, charIndex, wordUpToIndex,
								textRenderer, word.Configuration);
							while ((++i) < lineWordCount)
							{
								word = words[i];
								wordIndex = word.Index;
								wordUpToIndex = wordIndex + word.Length;

								textRenderer = word.CustomRenderer;
								if (textRenderer == null)
									textRenderer = DefaultDocumentTextRenderer.Instance;

								if (charUpToIndex <= wordUpToIndex)
								{
									EnqueueText(line, lineIndex, wordIndex, charUpToIndex,
										textRenderer, word.Configuration);
									return;
								}
								else
									EnqueueText(line, lineIndex, wordIndex, wordUpToIndex,
										textRenderer, word.Configuration);
							}
							// The requested range runs past the last word, so the rest is virtual
							// space padded from the line end.
							EnqueueBeyondLine(lineIndex, line.Length, charUpToIndex);
							return;
						}
						else
						{
							// The whole range lies in one word and takes that word's colours.
							EnqueueText(line, lineIndex, charIndex, charUpToIndex, textRenderer, word.Configuration);
							return;
						}
					}
				}
			}
			else
				EnqueueText(line, lineIndex, charIndex, charUpToIndex,
					DefaultDocumentTextRenderer.Instance, null);
		}


		/// <summary>
		/// Used for fold captions whose marker supplies no colours of its own.
		/// </summary>
		private static readonly TextColorConfiguration FoldColorConfiguration =
			new TextColorConfiguration(Color.Gray, Color.White);

		/// <summary>
		/// The caption takes the colours active at the fold start, with the caption's own colours
		/// or gray on white as the base.
		/// </summary>
		private void EnqueueFold(AbstractMarker fold, TextCoordinates foldedUpTo)
		{
			IMarkerEffectColorOverride colorOverride = (IMarkerEffectColorOverride)
				activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectColorOverride), foldedUpTo);
			IMarkerEffectWaveLine waveLine = (IMarkerEffectWaveLine)
				activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectWaveLine), foldedUpTo);

			FoldMarker fm = (FoldMarker)fold;
			string fc = fm.GetCaption(" ");
			PainterTextConfiguration textConf = GetColorConfiguration(
				fm.GetColorConfiguration(FoldColorConfiguration));

			// Jumps the tracker to the fold end so effects inside the hidden text are skipped. The
			// wave colour for the text after the fold is read only after this jump.
			activeVisualEffects.Next(foldedUpTo);
			OutCharsFold(fc, textConf, (IMarkerEffectWaveLine)
				activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectWaveLine)));
		}

		/// <summary>
		/// The run is split at every effect boundary on this line up to charUpToIndex, so each
		/// piece is drawn with the effects active over it. A null colour configuration falls back
		/// to the default.
		/// </summary>
		private void EnqueueText(ITextLine line, int lineIndex, int charIndex, int charUpToIndex,
			IDocumentTextRenderer textRenderer, TextColorConfiguration colorConf)
		{
			if (colorConf == null)
				colorConf = defaultColorConfiguration;

			while (!activeVisualEffects.Empty)
			{
				TextCoordinates nextCoords = activeVisualEffects.Coordinates;
				if (nextCoords.Line > lineIndex || nextCoords.Character > charUpToIndex)
					break;

				// Output... here.. when char at position of an effect
				OutCharsEnqueue(line, charIndex, nextCoords.Character - charIndex, textRenderer,
					GetColorConfiguration(colorConf));
				charIndex = nextCoords.Character;

				activeVisualEffects.Next();
				OutCharsChangeWaveColor((IMarkerEffectWaveLine)
					activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectWaveLine)));
			}
			OutCharsEnqueue(line, charIndex, charUpToIndex - charIndex, textRenderer,
				GetColorConfiguration(colorConf));
		}

		/// <summary>
		/// An override replaces only the channels it does not leave Transparent. An override with
		/// transparent text and a red background keeps the syntax text colour on red.
		/// </summary>
		private PainterTextConfiguration GetColorConfiguration(TextColorConfiguration colorConf)
		{
			IMarkerEffectColorOverride colorOverride = (IMarkerEffectColorOverride)
				activeVisualEffects.GetTopmostZOrder(typeof(IMarkerEffectColorOverride));
 			if (colorOverride != null)
			{
				TextColorConfiguration newColorConf = colorOverride.Configuration;

				return new PainterTextConfiguration(
					newColorConf.TextColor != Color.Transparent ? newColorConf.TextColor : colorConf.TextColor,
					newColorConf.BackgroundColor != Color.Transparent ? newColorConf.BackgroundColor : colorConf.BackgroundColor);
			}

			return new PainterTextConfiguration(colorConf.TextColor, colorConf.BackgroundColor);
		}

		#region Output helpers

		#region Wrapping output

		private bool outWrapping;
		private float outWrapX;
		private float outWrapBaseX;
		
		private void OutCharsSettings(bool wrapping, float wrapX, float wrapBaseX, float displayWidth)
		{
			outWrapping = wrapping;
			outWrapX = wrapX;
			outWrapBaseX = wrapBaseX;
			outDisplayWidth = displayWidth;
		}

		#endregion

		#region Chars output

		private float outDisplayWidth;
		private float outCharsX;
		private float outCharsY;
		private Color outBackgroundColor;

		/// <summary>
		/// This overload also resets the wave colour. The two-argument one keeps it, so a wave
		/// effect spanning a line break continues on the next row.
		/// </summary>
		private void OutCharsInit(float baseX, float baseY, IMarkerEffectWaveLine waveLineEffect)
		{
			OutWaveLineInit(waveLineEffect != null ? waveLineEffect.WaveColor : Color.Transparent, baseX, baseY);

			outCharsX = baseX;
			outCharsY = baseY;
			outBackgroundColor = Color.Transparent;
		}

		private void OutCharsInit(float baseX, float baseY)
		{
			OutWaveLineInit(baseX, baseY);

			outCharsX = baseX;
			outCharsY = baseY;
			outBackgroundColor = Color.Transparent;
		}

		/// <summary>
		/// Paints the band over the full display width at the current position, so it must come
		/// before the row's text.
		/// </summary>
		private void OutCharsBackgroud(Color backgroundColor)
		{
			outBackgroundColor = backgroundColor;
			if (backgroundColor != Color.Transparent)
				painter.DrawBackground(outCharsX, outCharsY, outDisplayWidth, painter.LineHeight, backgroundColor);
		}

		private void OutCharsChangeWaveColor(IMarkerEffectWaveLine waveLineEffect)
		{
			OutWaveLineChangeColor(waveLineEffect != null ? waveLineEffect.WaveColor : Color.Transparent);
		}

		/// <summary>
		/// Cells are in space-width units: 3 cells at 7 pixels advance X by 21.
		/// </summary>
		private void OutCharsEnqueue(int spaceCount, TextColorConfiguration colorConf)
		{
			float outputWidth = spaceCount * painter.SpaceWidth;
			painter.DrawBackground(outCharsX, outCharsY, outputWidth, painter.LineHeight, colorConf.BackgroundColor);
			outCharsX += outputWidth;

			OutWaveLineEnqueue(outputWidth);
		}

		/// <summary>
		/// Draws count characters of the line from charIndex with the text renderer. With wrapping
		/// on, the text is cut where it passes the wrap width, as in AddTextToPoint, and each cut
		/// continues on a new row at the wrap base; a row keeps at least one character.
		/// </summary>
		private void OutCharsEnqueue(ITextLine line, int charIndex, int count,
			IDocumentTextRenderer textRenderer, PainterTextConfiguration textConf)
		{
			if (count <= 0)
				return;

			string text = line.Substring(charIndex, count);
			float outputWidth = textRenderer.MeasureTextWidth(painter, outCharsX, outCharsY, text, textConf);
			if (outWrapping)
			{
				bool rowStart = outCharsX <= outWrapBaseX;
				while (outCharsX + outputWidth > outWrapX)
				{
					float fittedWidth;
					int cch = textRenderer.ComputeCharacterAt(painter, outCharsX, outCharsY, text, textConf,
						outWrapX - outCharsX, false, out fittedWidth);
					if (cch <= 0 && rowStart)
						cch = 1;
					if (cch >= text.Length)
						break;
					if (cch > 0)
					{
						string rowText = text.Substring(0, cch);
						float rowWidth = textRenderer.MeasureTextWidth(painter, outCharsX, outCharsY, rowText, textConf);
						textRenderer.DrawText(painter, outCharsX, outCharsY, rowWidth, painter.LineHeight, rowText, textConf);
						outCharsX += rowWidth;
						OutWaveLineEnqueue(rowWidth);
						text = text.Substring(cch);
					}

					// The next row keeps the line highlight band and the wave colour.
					Color background = outBackgroundColor;
					OutCharsFlush();
					OutCharsInit(outWrapBaseX, outCharsY + painter.LineHeight);
					OutCharsBackgroud(background);
					rowStart = true;
					outputWidth = textRenderer.MeasureTextWidth(painter, outCharsX, outCharsY, text, textConf);
				}
			}

			textRenderer.DrawText(painter, outCharsX, outCharsY, outputWidth, painter.LineHeight, text, textConf);
			outCharsX += outputWidth;

			OutWaveLineEnqueue(outputWidth);
		}

		/// <summary>
		/// Caption width is counted in space widths: three characters at 7 pixels take 21. The
		/// frame starts one pixel in. The wave line is flushed and restarted after the caption so
		/// the following text uses the effect active there.
		/// </summary>
		private void OutCharsFold(string caption, PainterTextConfiguration textConf, IMarkerEffectWaveLine waveEffect)
		{
			float outputWidth = caption.Length * painter.SpaceWidth;
			painter.DrawFrame(outCharsX + 1, outCharsY, outputWidth - 1, painter.LineHeight, textConf.TextColor, textConf.BackgroundColor);

			painter.DrawText(outCharsX, outCharsY, caption, textConf);

			OutWaveLineEnqueue(outputWidth);
			OutCharsFlush();
			OutCharsInit(outCharsX + outputWidth, outCharsY, waveEffect);
		}

		private void OutCharsFlush()
		{
			OutWaveLineFlush();
		}

		#endregion

		#region Wave line output

		private float outWaveLineX;
		private float outWaveLineY;
		private float outWaveLineWidth;
		private Color outWaveLineColor;

		private void OutWaveLineInit(float waveLineX, float waveLineY)
		{
			outWaveLineX = waveLineX;
			outWaveLineY = waveLineY;
			outWaveLineWidth = 0; 
		}

		private void OutWaveLineInit(Color waveLineColor, float waveLineX, float waveLineY)
		{
			OutWaveLineInit(waveLineX, waveLineY);
			OutWaveLineChangeColor(waveLineColor);
		}

		/// <summary>
		/// The pending segment is drawn in the old colour before the switch, so each colour covers
		/// only its own span.
		/// </summary>
		private void OutWaveLineChangeColor(Color color)
		{
			if (outWaveLineColor != color)
			{
				OutWaveLineFlush();
				outWaveLineColor = color;
			}
		}

		private void OutWaveLineEnqueue(float width)
		{
			outWaveLineWidth += width;
		}

		/// <summary>
		/// A transparent segment still advances X, so the next coloured segment starts in the right
		/// place. A zero width moves nothing.
		/// </summary>
		private void OutWaveLineFlush()
		{
			if (outWaveLineWidth != 0)
			{
				if (outWaveLineColor != Color.Transparent)
					painter.DrawWaveLine(outWaveLineX, outWaveLineY, outWaveLineWidth, outWaveLineColor);
				outWaveLineX += outWaveLineWidth;
				outWaveLineWidth = 0;
			}
		}
		#endregion

		#endregion // end of Output helpers region

		#endregion

		/// <summary>
		/// Computes the size of the given document.
		/// </summary>
		/// <param name="graphics">
		/// Graphics that provide a device context used to compute sizes.
		/// </param>
		/// <param name="features">
		/// Specifies the document features that are rendered - used to compute
		/// width/height of some portions of the document.
		/// </param>
		/// <returns>
		/// The document size in device units.
		/// </returns>
		public SizeF MeasureDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			PointF stopPt;
			// Measures to the document end, with the stop point also feeding the size.
			return MeasureDocument(graphics, document, highlightingDecorator, features,
				document.EndCoordinates, out stopPt, false);
		}

		#region MeasureDocument methods collection

		private SizeF MeasureDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features,
			TextCoordinates textCoords, out PointF stopPt, bool ignoreDocSize)
		{
			return MeasureDocument(graphics, document, highlightingDecorator, features,
				-1, textCoords, out stopPt, ignoreDocSize);
		}

		/// <summary>
		/// With ignoreDocSize true, the stop point at textCoords is the result and width tracking
		/// is skipped. A wrapWidth below 0 disables wrapping.
		/// </summary>
		private SizeF MeasureDocument(Graphics graphics,
			Document document, IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features, float wrapWidth,
			TextCoordinates textCoords, out PointF stopPt, bool ignoreDocSize)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (document == null)
				throw new ArgumentNullException("document");
			if ((features & DocumentRenderFeatures.Highlighting) != 0 &&
				highlightingDecorator == null)
			{
				throw new ArgumentNullException("highlightingDecorator",
					"A highlighting decorator is required due to given rendering features.");
			}

			painter.Acquire(graphics);
			try
			{
				this.highlightingDecorator = highlightingDecorator;
				UpdatePainterTabStop();

				using (document.SyncLock.AcquireReader())
				using (highlightingDecorator?.SyncLock.AcquireReader())
				{
					ITextLineCollection lines = document.Text.Lines;

					this.features = features;
					// Height starts at one line, so adding stopPt.Y gives the full height: a stop
					// at Y 48 with 16-pixel lines yields 64.
					SizeF docSize = new SizeF(0, painter.LineHeight);
					stopPt = new PointF(0, 0);
					if ((features & DocumentRenderFeatures.Foldings) != 0)
					{
						TextCoordinates coordsScan = TextCoordinates.Zero;
						// Folds are scanned from the document start because every fold before
						// textCoords moves the point.
						MarkerSetScanner s = new MarkerSetScanner(document.FoldingManager.Folds, 0, 0);
						AbstractMarker marker;
						TextCoordinates coords;
						while ((marker = s.MoveForward()) != null &&
							textCoords > (coords = marker.Start))
						{
							AddBlockToPoint(lines, coordsScan, coords, wrapWidth, ref docSize, ref stopPt, ignoreDocSize);

							coordsScan = marker.End;
							#region Catch open markers
							while (s.OpenMarkers > 0)
							{
								bool isOpening;
								while (s.MoveForward(out isOpening) != null && isOpening) {}
								TextCoordinates markerEnd = marker.End;
								if (markerEnd > coordsScan)
									coordsScan = markerEnd;
							}
							#endregion
							AddFoldToPoint(marker, ref docSize, ref stopPt);
						}

						// If textCoords lies inside the last fold, coordsScan is already past it
						// and the point stays right after the fold caption.
						if (coordsScan <= textCoords)
						{
							AddBlockToPoint(lines, coordsScan, textCoords,
								wrapWidth, ref docSize, ref stopPt, ignoreDocSize);
						}
					}
					else
						AddBlockToPoint(lines, TextCoordinates.Zero, textCoords,
							wrapWidth, ref docSize, ref stopPt, ignoreDocSize);

					// Full lines update the width in AddBlockToPoint, and this covers the last,
					// partial line.
					if (!ignoreDocSize && docSize.Width < stopPt.X)
						docSize.Width = stopPt.X;
					docSize.Height += stopPt.Y;

					return docSize;
				}
			}
			finally
			{
				this.highlightingDecorator = null;
				painter.Release(graphics);
			}
		}

		private void AddBlockToPoint(ITextLineCollection lines,
			TextCoordinates start, TextCoordinates end,
			float wrapX, ref SizeF docSize, ref PointF scanPt, bool ignoreDocSize)
		{
			if (start.Line == end.Line)
				AddLineToPoint(lines, start.Line, start.Character, end.Character,
					wrapX, ref scanPt);
			else
			{
				if (ignoreDocSize && wrapX < 0)
				{
					// Simple case
					scanPt = new PointF(0.0f, scanPt.Y + (end.Line - start.Line) * painter.LineHeight);
				}
				else
				{
					float lineHeight = painter.LineHeight;

					AddLineToPoint(lines, start.Line, start.Character, wrapX, ref scanPt);
					if (docSize.Width < scanPt.X)
						docSize.Width = scanPt.X;
					scanPt = new PointF(0, scanPt.Y + lineHeight);

					while ((++start.Line) < end.Line)
					{
						AddLineToPoint(lines, start.Line, 0, wrapX, ref scanPt);
						if (docSize.Width < scanPt.X)
							docSize.Width = scanPt.X;
						scanPt = new PointF(0, scanPt.Y + lineHeight);
					}
				}
				AddLineToPoint(lines, end.Line, 0, end.Character, wrapX, ref scanPt);
			}
		}

		/// <summary>
		/// The caption occupies its length in space widths and does not wrap.
		/// </summary>
		private void AddFoldToPoint(AbstractMarker fold, ref SizeF docSize, ref PointF scanPt)
		{
			
			FoldMarker fm = (FoldMarker)fold;
			string fc = fm.GetCaption(" ");
			float outputWidth = fc.Length * painter.SpaceWidth;
				
			scanPt.X += outputWidth;
		}

		/// <summary>
		/// Lines past the collection add nothing here.
		/// </summary>
		private void AddLineToPoint(ITextLineCollection lines, int lineIndex, int charIndex, float wrapX, ref PointF scanPt)
		{
			if (lineIndex < lines.Count)
			{
				ITextLine line = lines[lineIndex];
				AddLineToPointImpl(line, lineIndex, charIndex, line.Length, wrapX, ref scanPt);
			}
		}

		/// <summary>
		/// A line past the collection is measured as virtual space.
		/// </summary>
		private void AddLineToPoint(ITextLineCollection lines, int lineIndex, int charIndex, int charUpToIndex, float wrapX, ref PointF scanPt)
		{
			if (lineIndex < lines.Count)
				AddLineToPointImpl(lines[lineIndex], lineIndex, charIndex, charUpToIndex, wrapX, ref scanPt);
			else
				AddBeyondLineToPoint(charIndex, charUpToIndex, wrapX, ref scanPt);
		}

		private void AddLineToPointImpl(ITextLine line, int lineIndex, int charIndex, int charUpToIndex, float wrapX, ref PointF scanPt)
		{
			if ((features & DocumentRenderFeatures.Highlighting) != 0)
			{
				IHighlightedWordCollection words = highlightingDecorator.Lines[lineIndex];
				int lineWordCount = words.Count;
				// A line without highlighted words is measured as spaces, that is, the character
				// count times SpaceWidth.
				if (lineWordCount == 0)
				{
					AddBeyondLineToPoint(charIndex, charUpToIndex, wrapX, ref scanPt);
					return;
				}

				for (int i = 0; i < lineWordCount; ++i)
				{
					IHighlightedWord word = words[i];
					int wordIndex = word.Index;
					int wordUpToIndex = wordIndex + word.Length;

					IDocumentTextRenderer textRenderer = word.CustomRenderer;
					if (textRenderer == null)
						textRenderer = DefaultDocumentTextRenderer.Instance;

					if (charIndex < wordUpToIndex)
					{
						if (wordUpToIndex < charUpToIndex)
						{
							AddTextToPoint(line, charIndex, wordUpToIndex,
								textRenderer, wrapX, ref scanPt);
							while ((++i) < lineWordCount)
							{
								word = words[i];
								wordIndex = word.Index;
								wordUpToIndex = wordIndex + word.Length;

								textRenderer = word.CustomRenderer;
								if (textRenderer == null)
									textRenderer = DefaultDocumentTextRenderer.Instance;

								if (charUpToIndex <= wordUpToIndex)
								{
									AddTextToPoint(line, wordIndex, charUpToIndex, textRenderer, wrapX, ref scanPt);
									return;
								}
								else
									AddTextToPoint(line, wordIndex, wordUpToIndex, textRenderer, wrapX, ref scanPt);
							}
							AddBeyondLineToPoint(line.Length, charUpToIndex, wrapX, ref scanPt);
						}
						else
							AddTextToPoint(line, charIndex, charUpToIndex, textRenderer, wrapX, ref scanPt);

						return;
					}
				}
			}
			else
			{
				int lineLength = line.Length;
				if (lineLength < charUpToIndex)
				{
					AddTextToPoint(line, charIndex, lineLength, DefaultDocumentTextRenderer.Instance, wrapX, ref scanPt);
					AddBeyondLineToPoint(lineLength, charUpToIndex, wrapX, ref scanPt);
				}
				else
					AddTextToPoint(line, charIndex, charUpToIndex, DefaultDocumentTextRenderer.Instance, wrapX, ref scanPt);
			}
		}

		/// <summary>
		/// When the text passes wrapX, it is cut into rows that each fit from their start. Each cut
		/// moves to a new row at X 0, and the final piece's width is added at the end.
		/// </summary>
		private void AddTextToPoint(ITextLine line, int charIndex, int charUpToIndex,
			IDocumentTextRenderer textRenderer, float wrapX, ref PointF scanPt)
		{
			string text = line.Substring(charIndex, charUpToIndex - charIndex);
			float size = textRenderer.MeasureTextWidth(painter,
				scanPt.X, scanPt.Y, text, PainterTextConfiguration.BlackOnWhite);
			if (wrapX >= 0 && scanPt.X + size > wrapX)
			{
				float fittedWidth;
				float lineHeight = painter.LineHeight;
				int cch = textRenderer.ComputeCharacterAt(painter,
					scanPt.X, scanPt.Y, text, PainterTextConfiguration.BlackOnWhite,
					wrapX - scanPt.X, false, out fittedWidth);
				while (charIndex + cch < charUpToIndex)
				{
					text = line.Substring(charIndex, cch);
					size = textRenderer.MeasureTextWidth(painter,
						scanPt.X, scanPt.Y, text, PainterTextConfiguration.BlackOnWhite);
					scanPt = new PointF(0, scanPt.Y + lineHeight);

					charIndex += cch;
					text = line.Substring(charIndex, charUpToIndex - charIndex);
					size = textRenderer.MeasureTextWidth(painter,
						scanPt.X, scanPt.Y, text, PainterTextConfiguration.BlackOnWhite);
					if (scanPt.X + size <= wrapX) // is whole string fit to the line ?
						break;

					cch = textRenderer.ComputeCharacterAt(painter,
						scanPt.X, scanPt.Y, text, PainterTextConfiguration.BlackOnWhite,
						wrapX - scanPt.X, false, out fittedWidth);
					// Keeps at least one character per row, so a character wider than the wrap
					// width still advances.
					if (cch <= 0)
						cch = 1; // fix to avoid endless loop
				}
			}
			scanPt.X += size;
		}

		/// <summary>
		/// wrapX is not applied, so space past the text never wraps.
		/// </summary>
		private void AddBeyondLineToPoint(int charIndex, int charUpToIndex, float wrapX, ref PointF scanPt)
		{
			if (charIndex < charUpToIndex)
				scanPt.X += (charUpToIndex - charIndex) * painter.SpaceWidth;
		}



		#endregion // end of MeasureDocument methods collection

		#region CoordinatesToPoint & PointToCoordinates

		/// <summary>
		/// Computes an exact position of the document coordinates.
		/// </summary>
		/// <param name="graphics">
		/// A device context used to compute the position.
		/// </param>
		/// <param name="document">
		/// Document containing the specified position.
		/// </param>
		/// <param name="features">
		/// Specifies a set of rendering features that are computed.
		/// </param>
		/// <param name="textCoords">
		/// Coordinates to translate to a point.
		/// </param>
		/// <returns>
		/// Position of given coordinates in device units.
		/// </returns>
		/// <remarks>
		/// By definition, the point (0, 0) is the upper-left corner of the
		/// first displaynig character in the document.
		/// </remarks>
		public PointF CoordinatesToPoint(Graphics graphics, Document document,
			IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features,
			TextCoordinates textCoords)
		{
			return CoordinatesToPoint(graphics, document,
				highlightingDecorator, features, -1, textCoords);
		}

		/// <summary>
		/// Computes an exact position of the document coordinates.
		/// </summary>
		/// <param name="graphics">
		/// A device context used to compute the position.
		/// </param>
		/// <param name="document">
		/// Document containing the specified position.
		/// </param>
		/// <param name="features">
		/// Specifies a set of rendering features that are computed.
		/// </param>
		/// <param name="wrapWidth">
		/// Max length of a displaying line. The text is wrapped, if necessary.
		/// </param>
		/// <param name="textCoords">
		/// Coordinates to translate to a point.
		/// </param>
		/// <returns>
		/// Position of given coordinates in device units.
		/// </returns>
		/// <remarks>
		/// By definition, the point (0, 0) is the upper-left corner of the
		/// first displaynig character in the document.
		/// </remarks>
		public PointF CoordinatesToPoint(Graphics graphics, Document document,
			IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features,
			float wrapWidth, TextCoordinates textCoords)
		{
			PointF pt;
			// ignoreDocSize makes the stop point the only result.
			MeasureDocument(graphics, document, highlightingDecorator, features, wrapWidth,
				textCoords, out pt, true);
			return pt;
		}

		/// <summary>
		/// Translates the point to coordinates inside the document.
		/// </summary>
		/// <param name="graphics">
		/// Graphics object used to compute a position of the text coordinates.
		/// </param>
		/// <param name="document">
		/// Document to be scanned for a translation of the point to its
		/// coordinates.
		/// </param>
		/// <param name="highlightingDecorator">
		/// Highlighter that highlights the given document. When this parameters
		/// is a null reference (Nothing in Visual Basic) and rendering features
		/// contains the <see cref="DocumentRenderFeatures.Highlighting" /> value,
		/// an <see cref="ArgumentNullException"/> is thrown.
		/// </param>
		/// <param name="features">
		/// A set of rendering features that affects coordinates translation
		/// (e.g. the highlighting feature or the foldings feature).
		/// </param>
		/// <param name="pt">
		/// Point to be translated.
		/// </param>
		/// <param name="snapToMiddle">
		/// True to snap to middle of characters rather than to the beginning
		/// of characters, false to compute upper-left index. Note that snapping
		/// is disabled at the end of the lines (the EOL can not be chosen as a
		/// coordinates).
		/// </param>
		/// <returns>
		/// A text coordinates that reference given point.
		/// </returns>
		public TextCoordinates PointToCoordinates(Graphics graphics, Document document,
			IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features,
			PointF pt, bool snapToMiddle)
		{
			// A wrap width of -1 disables wrapping.
			return PointToCoordinates(graphics, document, highlightingDecorator,
				features, -1, pt, snapToMiddle);
		}

		/// <summary>
		/// Translates the point to coordinates inside the document.
		/// </summary>
		/// <param name="graphics">
		/// Graphics object used to compute a position of the text coordinates.
		/// </param>
		/// <param name="document">
		/// Document to be scanned for a translation of the point to its
		/// coordinates.
		/// </param>
		/// <param name="highlightingDecorator">
		/// Highlighter that highlights the given document. When this parameters
		/// is a null reference (Nothing in Visual Basic) and rendering features
		/// contains the <see cref="DocumentRenderFeatures.Highlighting" /> value,
		/// an <see cref="ArgumentNullException"/> is thrown.
		/// </param>
		/// <param name="features">
		/// A set of rendering features that affects coordinates translation
		/// (e.g. the highlighting feature or the foldings feature).
		/// </param>
		/// <param name="wrapWidth">
		/// Wrapping width of text.
		/// </param>
		/// <param name="pt">
		/// Point to be translated.
		/// </param>
		/// <param name="snapToMiddle">
		/// True to snap to middle of characters rather than to the beginning
		/// of characters, false to compute upper-left index. Note that snapping
		/// is disabled at the end of the lines (the EOL can not be chosen as a
		/// coordinates).
		/// </param>
		/// <returns>
		/// A text coordinates that reference given point.
		/// </returns>
		public TextCoordinates PointToCoordinates(Graphics graphics, Document document,
			IHighlightingDecorator highlightingDecorator,
			DocumentRenderFeatures features,
			float wrapWidth, PointF pt, bool snapToMiddle)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics");
			if (document == null)
				throw new ArgumentNullException("document");
			if ((features & DocumentRenderFeatures.Highlighting) != 0 &&
				highlightingDecorator == null)
			{
				throw new ArgumentNullException("highlightingDecorator",
					"A highlighting decorator is required due to given rendering features.");
			}

			// A point left of the text maps to column 0.
			if (pt.X < 0.0f) pt.X = 0.0f;

			painter.Acquire(graphics);
			try
			{
				this.highlightingDecorator = highlightingDecorator;
				UpdatePainterTabStop();

				// Above the document no scan is done. Y -5 with 16-pixel lines gives line -1, and
				// Y -20 gives line -2. The column is X divided by SpaceWidth.
				if (pt.Y < 0.0f)
				{
					return new TextCoordinates((int)(pt.Y / painter.LineHeight) - 1, (int)(pt.X / painter.SpaceWidth));
				}

				using (document.SyncLock.AcquireReader())
				using (highlightingDecorator?.SyncLock.AcquireReader())
				{
					ITextLineCollection lines = document.Text.Lines;

					TextCoordinates mark = document.EndCoordinates;
					this.features = features;
					TextCoordinates coordsScan = TextCoordinates.Zero;

					// Line counts the rows left to the target row and drops by one per row
					// consumed. X is the position reached on the current row.
					LineX lScan = new LineX((int)(pt.Y / painter.LineHeight), 0.0f);

					if ((features & DocumentRenderFeatures.Foldings) != 0)
					{
						MarkerSetScanner s = new MarkerSetScanner(document.FoldingManager.Folds, 0, 0);
						AbstractMarker marker;
						while ((marker = s.MoveForward()) != null)
						{
							// noExceed stops virtual space from being added past a line that a
							// fold caption follows on the same row.
							if (AddBlockToCoordinates(lines, coordsScan, marker.Start, true, ref lScan,
								pt.X, wrapWidth, snapToMiddle, ref coordsScan))
							{
								return coordsScan;
							}

							TextCoordinates coords = marker.End;
							#region Catch open markers
							while (s.OpenMarkers > 0)
							{
								bool isOpening;
								while (s.MoveForward(out isOpening) != null && isOpening) {}
								TextCoordinates markerEnd = marker.End;
								if (markerEnd > coords)
									coords = markerEnd;
							}
							#endregion
							if (AddFoldToCoordinates(marker, ref lScan, pt.X, coords, snapToMiddle, ref coordsScan))
							{
								return coordsScan;
							}
						}
						if (!AddBlockToCoordinates(lines, coordsScan, mark, false, ref lScan,
							pt.X, wrapWidth, snapToMiddle, ref coordsScan))
						{
							coordsScan.Line += lScan.Line;
						}
					}
					else if (!AddBlockToCoordinates(lines, document.StartCoordinates, mark, false, ref lScan,
						pt.X, wrapWidth, snapToMiddle, ref coordsScan))
					{
						coordsScan.Line += lScan.Line;
					}
					return coordsScan;
				}
			}
			finally
			{
				this.highlightingDecorator = null;
				painter.Release(graphics);
			}
		}

		private struct LineX
		{
			public int Line;
			public float X;

			public LineX(int line, float x)
			{
				Line = line;
				X = x;
			}
		}

		/// <summary>
		/// Returns true when result holds the target. With wrapping, each line is walked row by
		/// row. Without it, the target line is reached by arithmetic.
		/// </summary>
		private bool AddBlockToCoordinates(ITextLineCollection lines,
			TextCoordinates start, TextCoordinates end, bool noExceed, ref LineX scan,
			float stopX, float wrapX, bool snapToMiddle, ref TextCoordinates result)
		{
			if (start.Line == end.Line)
			{
				return AddLineToCoordinates(lines[start.Line], start.Line,
					start.Character, end.Character, noExceed, ref scan,
					stopX, wrapX, snapToMiddle, ref result);
			}
			else
			{
				if (wrapX >= 0.0f)
				{
					ITextLine line = lines[start.Line];
					if (AddLineToCoordinates(line, start.Line,
						start.Character, line.Length, false, ref scan,
						stopX, wrapX, snapToMiddle, ref result))
					{
						return true;
					}
					// A finished line moves result to the next line's start and uses up one row.
					result = new TextCoordinates(result.Line + 1, 0);
					scan = new LineX(scan.Line - 1, 0.0f);

					while ((++start.Line) < end.Line)
					{
						line = lines[start.Line];

						if (AddLineToCoordinates(line, start.Line, 0, line.Length,
							false, ref scan, stopX, wrapX, snapToMiddle, ref result))
						{
							return true;
						}
						result = new TextCoordinates(result.Line + 1, 0);
						scan = new LineX(scan.Line - 1, 0.0f);
					}

					return AddLineToCoordinates(lines[end.Line], end.Line,
						0, end.Character, noExceed, ref scan,
						stopX, wrapX, snapToMiddle, ref result);
				}
				else
				{
					if (scan.Line > 0)
					{
						int index = start.Line + scan.Line;
						if (index < end.Line)
						{
							result = new TextCoordinates(result.Line + scan.Line, 0);
							scan = new LineX(0, 0.0f);
							ITextLine l = lines[index];
							return AddLineToCoordinates(l, index, 0, l.Length, false,
								ref scan, stopX, wrapX, snapToMiddle, ref result);
						}
						// The target lies at or past the block's last line, and the rows left past
						// it stay in scan.Line.
						result = new TextCoordinates(result.Line + end.Line - start.Line, 0);
						scan = new LineX(index - end.Line, 0.0f);
						ITextLine el = lines[end.Line];
						return AddLineToCoordinates(el, end.Line, 0, end.Character, noExceed,
							ref scan, stopX, wrapX, snapToMiddle, ref result);
					}
					else
					{
						// The target row is the block's first line, resolved from start.Character.
						ITextLine l = lines[start.Line];
						return AddLineToCoordinates(l, start.Line,
							start.Character, l.Length, noExceed, ref scan,
							stopX, wrapX, snapToMiddle, ref result);
					}
				}
			}
		}

		/// <summary>
		/// Returns true once result is final on the target row. If the range ended within the text
		/// without a match, the distance left to stopX is counted in space widths.
		/// </summary>
		private bool AddLineToCoordinates(ITextLine line, int lineIndex, int charIndex, int charUpToIndex,
			bool noExceed, ref LineX scan, float stopX, float wrapX, bool snapToMiddle, ref TextCoordinates result)
		{
			if ((features & DocumentRenderFeatures.Highlighting) != 0)
			{
				IHighlightedWordCollection words = highlightingDecorator.Lines[lineIndex];
				int lineWordCount = words.Count;
				for (int i = 0; i < lineWordCount; ++i)
				{
					IHighlightedWord word = words[i];
					int wordIndex = word.Index;
					int wordUpToIndex = wordIndex + word.Length;

					IDocumentTextRenderer textRenderer = word.CustomRenderer;
					if (textRenderer == null)
						textRenderer = DefaultDocumentTextRenderer.Instance;

					if (charIndex < wordUpToIndex)
					{
						if (wordUpToIndex < charUpToIndex)
						{
							if (AddTextToCoordinates(line, charIndex, wordUpToIndex,
								textRenderer, ref scan, stopX, wrapX, snapToMiddle, ref result))
							{
								return true;
							}
							while ((++i) < lineWordCount)
							{
								word = words[i];
								wordIndex = word.Index;
								wordUpToIndex = wordIndex + word.Length;

								textRenderer = word.CustomRenderer;
								if (textRenderer == null)
									textRenderer = DefaultDocumentTextRenderer.Instance;

								if (charUpToIndex <= wordUpToIndex)
								{
									if (AddTextToCoordinates(line, wordIndex, charUpToIndex, textRenderer, ref scan, stopX, wrapX, snapToMiddle, ref result))
										return true;
									break;
								}
								else
								{
									if (AddTextToCoordinates(line, wordIndex, wordUpToIndex, textRenderer, ref scan, stopX, wrapX, snapToMiddle, ref result))
										return true;
								}
							}
						}
						else
						{
							if (AddTextToCoordinates(line, charIndex, charUpToIndex, textRenderer, ref scan, stopX, wrapX, snapToMiddle, ref result))
								return true;
						}
						break;
					}
				}
			}
			else
			{
				if (AddTextToCoordinates(line, charIndex, charUpToIndex,
					DefaultDocumentTextRenderer.Instance, ref scan, stopX, wrapX, snapToMiddle, ref result))
				{
					return true;
				}
			}

			if (line.Length >= charUpToIndex)
			{
				// A fold caption follows on this row, so the caller decides instead of adding
				// virtual space.
				if (noExceed)
					return false;

				float spaceWidth = painter.SpaceWidth;
				float absX = stopX - scan.X;
				// For example, stopX 104, scan.X 79 and 7-pixel spaces give 3 characters. With
				// snapToMiddle the value becomes 3.57 + 0.5 and truncates to 4.
				float fN = absX / spaceWidth;
				if (snapToMiddle)
					fN += 0.5f;
				int n = (int)fN;
				scan.X += n * spaceWidth;
				result.Character += n;
			}

			return scan.Line == 0;
		}

		/// <summary>
		/// With wrapping, rows above the target are consumed whole. On the target row, a point past
		/// the wrap cut resolves to the cut itself.
		/// </summary>
		private bool AddTextToCoordinates(ITextLine line, int charIndex, int charUpToIndex,
			IDocumentTextRenderer textRenderer,
			ref LineX scan, float stopX, float wrapX, bool snapToMiddle, ref TextCoordinates result)
		{
			string text = line.Substring(charIndex, charUpToIndex - charIndex);

			float fittedWidth;
			int cch;
			if (wrapX >= 0.0f)
			{
				cch = textRenderer.ComputeCharacterAt(painter,
					scan.X, 0.0f, text, PainterTextConfiguration.BlackOnWhite,
					wrapX - scan.X, false,
					out fittedWidth);
				while (charIndex + cch < charUpToIndex)
				{
					if (scan.Line == 0)
					{
						// The point lies within this row, so it is resolved against the remaining
						// text below.
						if (stopX < scan.X + fittedWidth)
							break;

						result.Character += cch;
						return true;
					}
					else
					{
						scan = new LineX(scan.Line - 1, 0.0f);
						result.Character += cch;
						charIndex += cch;
						text = line.Substring(charIndex, charUpToIndex - charIndex);

						cch = textRenderer.ComputeCharacterAt(painter,
							scan.X, 0.0f, text, PainterTextConfiguration.BlackOnWhite, 
							wrapX - scan.X, false,
							out fittedWidth);
						if (cch <= 0)
							cch = 1;  // fix to avoid endless loop
					}
				}
			}
			cch = textRenderer.ComputeCharacterAt(painter,
				scan.X, 0.0f, text, PainterTextConfiguration.BlackOnWhite, 
				stopX - scan.X, snapToMiddle,
				out fittedWidth);

			scan.X += fittedWidth;
			result.Character += cch;

			// True only when the point landed before the end of this text on the target row.
			// Otherwise the next word or the virtual space continues the search.
			return scan.Line == 0 && cch < text.Length;
		}

		private bool AddFoldToCoordinates(AbstractMarker fold, ref LineX scan,
			float stopX, TextCoordinates foldedEnd, bool snapToMiddle, ref TextCoordinates result)
		{
			
			// The caption is one unit. A point on it returns the position before the fold, and a
			// point past it gets the fold end.
			FoldMarker fm = (FoldMarker)fold;
			string fc = fm.GetCaption(" ");
			float outputWidth = fc.Length * painter.SpaceWidth;

			if (scan.Line == 0 && stopX < scan.X + outputWidth)
				return true;

			result = foldedEnd;
			scan.X += outputWidth;

			return false;
		}

		private IHighlightingDecorator highlightingDecorator;

		private void UpdatePainterTabStop()
		{
			// Tab width in device units: a tab stop of 4 with 7-pixel spaces gives 28.
			painter.TabStopFactor = tabStop * painter.SpaceWidth;
		}

		#endregion

		private sealed class DefaultDocumentTextRenderer : IDocumentTextRenderer
		{
			private DefaultDocumentTextRenderer() { }

			public float MeasureTextWidth(IDocumentRendererPainter painter,
				float left, float top, string text, PainterTextConfiguration textConf)
			{
				return painter.MeasureTextWidth(left, top, text, textConf);
			}

			public int ComputeCharacterAt(IDocumentRendererPainter painter,
				float left, float top, string text, PainterTextConfiguration textConf,
				float atWidth, bool snapToMiddle, out float fittedWidth)
			{
				return painter.ComputeCharacterAt(left, top, text, textConf, atWidth,
					snapToMiddle, out fittedWidth);
			}

			public void DrawText(IDocumentRendererPainter painter,
				float left, float top, float width, float height,
				string text, PainterTextConfiguration textConf)
			{
				// The background goes first so the text is drawn over it.
				painter.DrawBackground(left, top, width, height, textConf.BackgroundColor);
				painter.DrawText(left, top, text, textConf);
			}

			public static readonly DefaultDocumentTextRenderer Instance =
				new DefaultDocumentTextRenderer();
		}

		#region EffectMarkerTracker

		private interface IMarkerTracker
		{
			bool Empty { get; }
			TextCoordinates Coordinates { get; }
			AbstractMarker GetTopmostZOrder(Type markerType);
			AbstractMarker GetTopmostZOrder(Type markerType, TextCoordinates spanningUpTo);
			void Next();
			void Next(TextCoordinates fromCoords);
		}

		/// <summary>
		/// Empty is always true, so effect loops never run. No lookup finds a marker, so the
		/// default colours apply.
		/// </summary>
		private class NullMarkerTracker : IMarkerTracker
		{
			private NullMarkerTracker() {}
			public bool Empty { get { return true; } }
			public TextCoordinates Coordinates { get { return TextCoordinates.Zero; } }
			public AbstractMarker GetTopmostZOrder(Type markerType) { return null; }
			public AbstractMarker GetTopmostZOrder(Type markerType, TextCoordinates spanningUpTo) { return null; }
			public void Next() {}
			public void Next(TextCoordinates fromCoords) {}
			public static readonly NullMarkerTracker Instance = new NullMarkerTracker();
		}

		private class MarkerTracker : IMarkerTracker, IComparer<AbstractMarker>
		{
			/// <summary>Marker comparer.</summary>
			/// <param name="markerA">A first marker to be compared.</param>
			/// <param name="markerB">A second marker to be compared.</param>
			/// <returns>
			/// The value less than zero when the markerA is less than markerB, the value zero
			/// when both markers are equal or the value greater than zero when
			/// markerA is greater then markerB.
			/// </returns>
			private static int Compare(AbstractMarker markerA, AbstractMarker markerB)
			{
				return markerA.ZOrder - markerB.ZOrder;
			}

			/// <summary>
			/// The arguments are swapped so that lists sort by descending ZOrder and index 0 holds
			/// the topmost marker. Nulls sort first.
			/// </summary>
			int IComparer<AbstractMarker>.Compare(AbstractMarker objA, AbstractMarker objB)
			{
				if (objA == null)
				{
					if (objB == null)
						return 0;
					else
						return -1;
				}
				if (objB == null)
					return 1;

				return MarkerTracker.Compare(objB, objA);
			}

			// Active markers
			private Hashtable activeMarkers = new Hashtable();
			private MarkerSetScanner setScanner = new MarkerSetScanner();
			private AbstractMarker lookaheadMarker = null;
			private bool lookaheadMarkerOpens = false;
			private TextCoordinates lookaheadCoordinates = TextCoordinates.Zero;

			public MarkerTracker() {}

			public void Initialize(IMarkerSet markerSet, TextCoordinates fromCoords)
			{
				if (markerSet == null)
					throw new ArgumentNullException("markerSet");
				// A tracker serves one scan at a time, and Release must run before it is
				// initialized again.
				if (setScanner.MarkerSet != null)
					throw new InvalidOperationException("Marker tracker is occupied, Release method must be called first.");

				setScanner = new MarkerSetScanner(markerSet,
					markerSet.StartIndex.FindNearest(fromCoords, false),
					markerSet.EndIndex.FindNearest(fromCoords, false));

				InitState(fromCoords);
			}

			public void Release()
			{
				activeMarkers.Clear();

				setScanner = new MarkerSetScanner();
			}

			public bool Empty { get { return lookaheadMarker == null; } }
			public TextCoordinates Coordinates { get { return lookaheadCoordinates; } }

			public AbstractMarker GetTopmostZOrder(Type markerType)
			{
				List<AbstractMarker> marker = (List<AbstractMarker>)activeMarkers[markerType];
				if (marker != null && marker.Count > 0)
					return marker[0];
				return null;
			}

			/// <summary>
			/// Returns the highest active marker whose End is at or after spanningUpTo, that is,
			/// the first one covering the whole span.
			/// </summary>
			public AbstractMarker GetTopmostZOrder(Type markerType, TextCoordinates spanningUpTo)
			{
				List<AbstractMarker> marker = (List<AbstractMarker>)activeMarkers[markerType];
				if (marker != null)
				{
					for (int i = 0, n = marker.Count; i < n; ++i)
					{
						AbstractMarker am = marker[i];
						if (spanningUpTo <= am.End)
							return am;
					}
				}
				return null;
			}

			#region Lookahead processing

			/// <summary>
			/// Applies the boundary read ahead (an opening adds its marker, a closing removes it)
			/// and then reads the next one, so Coordinates always names the next change.
			/// </summary>
			public void Next()
			{
				if (lookaheadMarker != null)
				{
					if (lookaheadMarkerOpens)
						AddActiveMarker(lookaheadMarker, true);
					else
						RemoveActiveMarker(lookaheadMarker);

					LoadLookahead();
				}
			}

			/// <summary>
			/// Jumps to fromCoords by emptying the active lists and rebuilding them from the
			/// markers open there. When no boundary remains, the active set is left as it is.
			/// </summary>
			public void Next(TextCoordinates fromCoords)
			{
				if (lookaheadMarker != null)
				{
					#region Clear active markers list

					// Clear markers collected so if far
					int startIndex = setScanner.MarkerSet.StartIndex.FindNearest(fromCoords, false);
					int endIndex = setScanner.MarkerSet.EndIndex.FindNearest(fromCoords, false);

					foreach (List<AbstractMarker> orderSet in activeMarkers.Values)
						orderSet.Clear();

					#endregion

					setScanner = new MarkerSetScanner(setScanner.MarkerSet, startIndex, endIndex);

					InitState(fromCoords);
				}
			}

			#endregion

			/// <summary>
			/// Each marker is filed under every filter type it is assignable to, so lookups must
			/// use one of these types. A marker implementing several of them sits in several lists.
			/// </summary>
			protected virtual Type[] MarkerTypeFilter { get { return AllTypes; } }

			private static readonly Type[] AllTypes = new Type[] { typeof(AbstractMarker) };

			/// <summary>
			/// The scanner reports how many markers are open at its start. Walking the start index
			/// backward finds them as the markers whose End lies after fromCoords.
			/// </summary>
			private void InitState(TextCoordinates fromCoords)
			{
				// Catch open markers (those whose End is after fromCoords)
				int requiredOpenMarkers = setScanner.OpenMarkers;
				for (int index = setScanner.StartIndex - 1; requiredOpenMarkers > 0 && index >= 0; index--)
				{
					AbstractMarker marker = setScanner.MarkerSet.StartIndex[index];
					if (fromCoords < marker.End)
					{
						AddActiveMarker(marker, false);
						requiredOpenMarkers--;
					}
				}
				LoadLookahead();
			}

			private void LoadLookahead()
			{
				lookaheadMarker = setScanner.MoveForward(out lookaheadMarkerOpens);
				if (lookaheadMarker != null)
				{
					lookaheadCoordinates = lookaheadMarkerOpens ? lookaheadMarker.Start : lookaheadMarker.End;
				}
			}

			private bool AddActiveMarker(AbstractMarker marker, bool afterSameZOrder)
			{
				bool handledAtLeastOnce = false;

				Type thisType = marker.GetType();
				Type[] typeSet = MarkerTypeFilter;
				foreach (Type type in typeSet)
				{
					if (type.IsAssignableFrom(thisType))
					{
						List<AbstractMarker> orderSet = (List<AbstractMarker>)activeMarkers[type];
						if (orderSet == null)
							activeMarkers.Add(type, orderSet = new List<AbstractMarker>());

						int index = orderSet.BinarySearch(marker, this);
						if (index < 0)
							index = ~index;
						else
						{
							// A marker opened later goes behind those of equal ZOrder, so the
							// earlier one stays on top.
							if (afterSameZOrder)
							{
								++index;
								for (int count = orderSet.Count; index < count && Compare(orderSet[index], marker) == 0; ++index) ;
							}
							else
							{
								if (index > 0)
								{
									for (; index > 0 && Compare(orderSet[index - 1], marker) == 0; --index) ;
								}
							}
						}

						orderSet.Insert(index, marker);
						handledAtLeastOnce = true;
					}
				}
                
				return handledAtLeastOnce;
			}

			private bool RemoveActiveMarker(AbstractMarker marker)
			{
				bool handledAtLeastOnce = false;

				Type thisType = marker.GetType();
				Type[] typeSet = MarkerTypeFilter;
				foreach (Type type in typeSet)
				{
					if (type.IsAssignableFrom(thisType))
					{
						List<AbstractMarker> orderSet = (List<AbstractMarker>)activeMarkers[type];
						if (orderSet != null)
							orderSet.Remove(marker);
						handledAtLeastOnce = true;
					}
				}
                
				return handledAtLeastOnce;
			}
		}

		private class EffectMarkerTracker : MarkerTracker
		{
			private static readonly Type[] VisualEffectTypes = new Type[] {
				typeof(IMarkerEffectWaveLine),
				typeof(IMarkerEffectColorOverride) };

			protected override Type[] MarkerTypeFilter { get { return VisualEffectTypes; } }

			public EffectMarkerTracker() {}
		}

		#endregion
	}
}
