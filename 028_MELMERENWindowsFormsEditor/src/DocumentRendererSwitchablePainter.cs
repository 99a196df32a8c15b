/*
 * Wraps a document renderer painter so that the renderer can swap it for another while painting is
 * underway. Every drawing, measuring and setting call is forwarded to the current painter. A
 * replacement set through Painter takes over at once if the current painter isn't acquired.
 * Otherwise it is held as pending and installed after Release, so an Acquire and its Release go to
 * the same painter. The current painter's FontChanged is re-raised as this wrapper's own, and the
 * handler moves to the new painter on each swap.
 */
using System;
using System.Drawing;
using MELMEREN.TextDocument.Editor;

namespace MELMEREN.Windows.Forms.Editor
{
    public sealed class DocumentRendererSwitchablePainter:
        IDocumentRendererPainter
    {
        /// <summary>
        /// Kept as one delegate instance so that SetNewPainter can remove this exact handler from
        /// the old painter and add it to the new one.
        /// </summary>
        private EventHandler painter_FontChanged_Handler;
        private IDocumentRendererPainter painter;
        /// <summary>
        /// Replacement waiting for the current painter to be released; null when no switch is
        /// pending.
        /// </summary>
        private IDocumentRendererPainter newPainter;

        public
        DocumentRendererSwitchablePainter(IDocumentRendererPainter painter)
        {
            if ( painter == null )
                throw new ArgumentNullException("painter");

            painter_FontChanged_Handler = new EventHandler(painter_FontChanged);
            this.painter = painter;
            this.painter.FontChanged += painter_FontChanged_Handler;
        }

        /// <summary>
        /// Returns the pending replacement if there is one, so a caller sees the painter it last
        /// set even before the switch takes effect. Setting the painter already in use does
        /// nothing.
        /// </summary>
        public IDocumentRendererPainter Painter
        {
            get
            {
                if ( newPainter != null )
                    return newPainter;
                else
                    return painter;
            }
            set
            {
                if ( value == null )
                    throw new ArgumentNullException("value");

                if ( value != painter )
                    SetNewPainter( value );
            }
        }

        /// <summary>
        /// Read from the active painter, not from a pending one.
        /// </summary>
        public DocumentRendererPainterProperties Properties
        {
            get
            {
                return painter.Properties;
            }
        }

        public void Acquire(Graphics graphics)
        {
            painter.Acquire(graphics);
        }

        /// <summary>
        /// Releases first and then installs a pending replacement. SetNewPainter checks Acquired
        /// again, so the replacement stays pending if the painter still reports itself acquired.
        /// </summary>
        public void Release(Graphics graphics)
        {
            painter.Release(graphics);
            if ( newPainter != null )
                SetNewPainter(newPainter);
        }

        public bool Acquired
        {
            get
            {
                return painter.Acquired;
            }
        }

        public void SetCanvasOrigin(float canvasOriginX, float canvasOriginY)
        {
            painter.SetCanvasOrigin(canvasOriginX, canvasOriginY);
        }

        public void SetCoordinateOrigin(float originX, float originY)
        {
            painter.SetCoordinateOrigin(originX, originY);
        }

        public void SetClipRectangle(Rectangle clipRectangle)
        {
            painter.SetClipRectangle(clipRectangle);
        }

        public void SetClipRectangle()
        {
            painter.SetClipRectangle();
        }

        public float TabStopFactor
        {
            get
            {
                return painter.TabStopFactor;
            }
            set
            {
                painter.TabStopFactor = value;
            }
        }

        public float ExtraLineSpacing
        {
            get
            {
                return painter.ExtraLineSpacing;
            }
            set
            {
                painter.ExtraLineSpacing = value;
            }
        }

        /// <summary>
        /// A font change on the active painter comes back through painter_FontChanged as this
        /// wrapper's FontChanged.
        /// </summary>
        public Font Font
        {
            get
            {
                return painter.Font;
            }
            set
            {
                painter.Font = value;
            }
        }

        public float LineHeight
        {
            get
            {
                return painter.LineHeight;
            }
        }

        public float SpaceWidth
        {
            get
            {
                return painter.SpaceWidth;
            }
        }

        public float EmWidth
        {
            get
            {
                return painter.EmWidth;
            }
        }

        public void DrawBackground(float left, float top, float right, float bottom, Color color)
        {
            painter.DrawBackground(left, top, right, bottom, color);
        }

        public void DrawFrame(float left, float top, float width, float height, Color frameColor, Color backColor)
        {
            painter.DrawFrame(left, top, width, height, frameColor, backColor);
        }

        public float MeasureTextWidth(float left, float top, string text, PainterTextConfiguration textConf)
        {
            return painter.MeasureTextWidth(left, top, text, textConf);
        }

        public int ComputeCharacterAt(float left, float top, string text, PainterTextConfiguration textConf, float atWidth, bool snapToMiddle, out float fittedWidth)
        {
            return painter.ComputeCharacterAt(left, top, text, textConf, atWidth, snapToMiddle, out fittedWidth);
        }

        public void DrawText(float left, float top, string text, PainterTextConfiguration textConf)
        {
            painter.DrawText(left, top, text, textConf);
        }

        public void DrawWaveLine(float left, float lineTop, float width, Color color)
        {
            painter.DrawWaveLine(left, lineTop, width, color);
        }

        public void DrawImage(float left, float top, float width, float height, Image image, Color tintColor)
        {
            painter.DrawImage(left, top, width, height, image, tintColor);
        }

        public event EventHandler FontChanged;

        /// <summary>
        /// Disposes the active painter and also the pending one when a switch is still waiting.
        /// </summary>
        public void Dispose()
        {
            painter.Dispose();
            if ( newPainter != null )
                newPainter.Dispose();
        }

        /// <summary>
        /// While the current painter is acquired, the switch is only recorded and Release completes
        /// it. Otherwise the FontChanged handler is moved from the old painter to the new one, so
        /// that events from the old painter stop reaching subscribers. The pending slot is then
        /// cleared.
        /// </summary>
        private void SetNewPainter(IDocumentRendererPainter value)
        {
            if ( painter.Acquired )
            {
                this.newPainter = value;
            }
            else
            {
                painter.FontChanged -= painter_FontChanged_Handler;
                this.painter = value;
                this.painter.FontChanged += painter_FontChanged_Handler;
                this.newPainter = null;
            }
        }

        /// <summary>
        /// Re-raises the event with this wrapper as sender, so subscribers never see the inner
        /// painter. Copying the delegate first makes the null check and the call use the same
        /// invocation list.
        /// </summary>
        private void painter_FontChanged(object sender, EventArgs e)
        {
            EventHandler handler = FontChanged;
            if ( handler != null )
                handler(this, EventArgs.Empty);
        }
    }
}
