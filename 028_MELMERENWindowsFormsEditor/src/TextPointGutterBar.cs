using System;
using System.Collections.Generic;
using System.Drawing;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A gutter bar showing a mark beside the line of each of its text points (breakpoints,
    /// execution point and the like). The marks are drawn by the handlers of <see cref="Paint"/>.
    /// </summary>
    public class TextPointGutterBar : GutterBar
    {
        #region State
        /// <summary>
        /// The text points with their z-order, ordered by ascending z-order: the last one is
        /// painted on top.
        /// </summary>
        private readonly List<KeyValuePair<ITextPoint, int>> textPoints = new List<KeyValuePair<ITextPoint, int>>();

        private readonly TextPointCoordinatesEventHandler textPoint_CoordinatesChanged_Handler;
        private readonly TextPointChangeEventHandler textPoint_InformationChanged_Handler;
        #endregion // State

        #region ctor
        /// <summary>
        /// Initializes an empty bar of the given <paramref name="width"/>.
        /// </summary>
        /// <param name="width">Gutter bar width.</param>
        /// <param name="paintEdgeLine">Whether the bar paints its edge line.</param>
        public TextPointGutterBar(int width, bool paintEdgeLine) : base(width, paintEdgeLine)
        {
            this.textPoint_CoordinatesChanged_Handler = this.textPoint_CoordinatesChanged;
            this.textPoint_InformationChanged_Handler = this.textPoint_InformationChanged;
        } // .ctor
        #endregion // ctor

        #region Methods
        /// <summary>
        /// Adds a text point; points of a higher <paramref name="zOrder"/> are painted over the
        /// lower ones on the same line.
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="textPoint"/> is a null reference.</exception>
        public void Add(ITextPoint textPoint, int zOrder)
        {
            if (textPoint == null)
                throw new ArgumentNullException("textPoint");
            int index = 0;
            while (index < textPoints.Count && textPoints[index].Value <= zOrder)
                index++;
            textPoints.Insert(index, new KeyValuePair<ITextPoint, int>(textPoint, zOrder));
            textPoint.CoordinatesChanged += this.textPoint_CoordinatesChanged_Handler;
            textPoint.InformationChanged += this.textPoint_InformationChanged_Handler;
            FireAdded(new TextPointGutterBarChangeEventArgs(textPoint));
            Invalidate();
        } // Add

        /// <summary>
        /// Removes a text point added by <see cref="Add"/>; does nothing for other points.
        /// </summary>
        public void Remove(ITextPoint textPoint)
        {
            int index = textPoints.FindIndex(entry => entry.Key == textPoint);
            if (index >= 0)
                RemoveAt(index);
        } // Remove

        /// <summary>
        /// Removes all text points.
        /// </summary>
        public void Clear()
        {
            while (textPoints.Count > 0)
                RemoveAt(textPoints.Count - 1);
        } // Clear

        private void RemoveAt(int index)
        {
            ITextPoint textPoint = textPoints[index].Key;
            textPoints.RemoveAt(index);
            textPoint.CoordinatesChanged -= this.textPoint_CoordinatesChanged_Handler;
            textPoint.InformationChanged -= this.textPoint_InformationChanged_Handler;
            FireRemoved(new TextPointGutterBarChangeEventArgs(textPoint));
            Invalidate();
        } // RemoveAt

        /// <summary>
        /// Raises <see cref="Paint"/> for each text point whose line is shown within
        /// <paramref name="destRectangle"/>.
        /// </summary>
        public override void PaintGutter(Graphics graphics, Rectangle destRectangle, Rectangle clipRectangle, int topLine, float lineHeight)
        {
            TextEditor editor = this.TextEditor;
            Document document = editor != null ? editor.Document : null;
            if (document == null || Paint == null)
                return;

            foreach (KeyValuePair<ITextPoint, int> entry in textPoints.ToArray())
            {
                int row;
                if (!GetShownRow(document, entry.Key.Coordinates.Line, out row))
                    continue;
                Rectangle bounds = new Rectangle(destRectangle.X, destRectangle.Y + (int)((row - topLine) * lineHeight),
                    this.Width, (int)Math.Ceiling(lineHeight));
                if (bounds.IntersectsWith(clipRectangle) && bounds.IntersectsWith(destRectangle))
                    FirePaint(new TextPointGutterBarPaintEventArgs(graphics, bounds, entry.Key));
            }
        } // PaintGutter

        /// <summary>
        /// Returns the display row of the text line <paramref name="line"/>; false when the line is
        /// hidden in a fold or lies past the document end.
        /// </summary>
        internal static bool GetShownRow(Document document, int line, out int row)
        {
            row = 0;
            if (line < 0 || line >= document.Text.Lines.Count)
                return false;
            IDocumentCoordinatesTranslator translator = document.CoordinatesTranslator;
            row = translator.ToFolded(new TextCoordinates(line, 0), false).FoldedCoordinates.Line;
            return translator.ToText(new TextCoordinates(row, 0)).TextCoordinates.Line == line;
        } // GetShownRow
        #endregion // Methods

        #region Events
        /// <summary>
        /// Occurs for each shown text point when the bar is painted.
        /// </summary>
        public event TextPointGutterBarPaintEventHandler Paint;

        /// <summary>
        /// Occurs after a text point was added.
        /// </summary>
        public event TextPointGutterBarChangeEventHandler Added;

        /// <summary>
        /// Occurs after a text point was removed.
        /// </summary>
        public event TextPointGutterBarChangeEventHandler Removed;

        private void FirePaint(TextPointGutterBarPaintEventArgs e)
        {
            var handler = this.Paint;
            if (handler != null)
                handler(this, e);
        } // FirePaint

        private void FireAdded(TextPointGutterBarChangeEventArgs e)
        {
            var handler = this.Added;
            if (handler != null)
                handler(this, e);
        } // FireAdded

        private void FireRemoved(TextPointGutterBarChangeEventArgs e)
        {
            var handler = this.Removed;
            if (handler != null)
                handler(this, e);
        } // FireRemoved
        #endregion // Events

        #region Event handlers
        private void textPoint_CoordinatesChanged(object sender, TextPointCoordinatesEventArgs e)
        {
            // Invalidate marshals onto the editor's thread.
            Invalidate();
        } // textPoint_CoordinatesChanged

        private void textPoint_InformationChanged(object sender, TextPointChangeEventArgs e)
        {
            Invalidate();
        } // textPoint_InformationChanged
        #endregion // Event handlers
    } // TextPointGutterBar
} // namespace MELMEREN.Windows.Forms.Editor
