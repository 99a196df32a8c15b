using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.SourceCode;
using MELMEREN.TextDocument;

namespace MELMEREN.Windows.Forms.Editor
{
    /// <summary>
    /// A gutter bar that shows a box beside the first line of each block the folding strategy of
    /// the editor can fold, with "+" on folded blocks and "-" on open ones; a click on the box
    /// folds or unfolds the block.
    /// </summary>
    public class FoldingGutterBar : GutterBar
    {
        #region State
        /// <summary>
        /// The default width of the bar.
        /// </summary>
        private const int DefaultWidth = 12;

        /// <summary>
        /// The size of the box.
        /// </summary>
        private const int BoxSize = 8;

        /// <summary>
        /// The blocks last published by the outliner of the folding strategy.
        /// </summary>
        private IFoldingOutline outline;

        /// <summary>
        /// The strategy and document whose outliner this bar listens to.
        /// </summary>
        private IFoldingStrategy listenedStrategy;
        private Document listenedDocument;

        private readonly FoldingOutlineEventHandler outliner_Handler;
        private readonly EventHandler controller_Changed_Handler;
        #endregion // State

        #region ctor
        /// <summary>
        /// Initializes the bar.
        /// </summary>
        /// <param name="paintEdgeLine">Whether the bar paints its edge line.</param>
        public FoldingGutterBar(bool paintEdgeLine) : base(DefaultWidth, paintEdgeLine)
        {
            this.outliner_Handler = this.outliner_OutlineChanged;
            this.controller_Changed_Handler = this.controller_Changed;
        } // .ctor
        #endregion // ctor

        #region Overrides
        /// <summary>
        /// Follows the document and the folding strategy of the new editor.
        /// </summary>
        protected override void OnTextEditorChanged(GutterBarTextEditorChangeEventArgs e)
        {
            base.OnTextEditorChanged(e);
            if (e.OldTextEditor != null)
            {
                DocumentController controller = e.OldTextEditor.Controller;
                controller.DocumentChanged -= this.controller_Changed_Handler;
                controller.FoldingStrategyChanged -= this.controller_Changed_Handler;
            }
            if (e.NewTextEditor != null)
            {
                DocumentController controller = e.NewTextEditor.Controller;
                controller.DocumentChanged += this.controller_Changed_Handler;
                controller.FoldingStrategyChanged += this.controller_Changed_Handler;
            }
            Listen();
        } // OnTextEditorChanged

        /// <summary>
        /// Draws the boxes of the blocks whose first line is shown.
        /// </summary>
        public override void PaintGutter(Graphics graphics, Rectangle destRectangle, Rectangle clipRectangle, int topLine, float lineHeight)
        {
            TextEditor editor = this.TextEditor;
            Document document = editor != null ? editor.Document : null;
            if (document == null)
                return;

            FoldingMotion[] blocks = Blocks;
            HashSet<FoldingMotion> folded = FoldedBlocks(document);
            int lastLine = -1;
            foreach (FoldingMotion block in blocks)
            {
                int line = block.Start.Line;
                int row;
                // Of the blocks starting on one line only the outermost (sorted first) gets a box.
                if (line == lastLine || !TextPointGutterBar.GetShownRow(document, line, out row))
                    continue;
                lastLine = line;
                float top = destRectangle.Y + (row - topLine) * lineHeight;
                if (top + lineHeight < destRectangle.Top || top > destRectangle.Bottom)
                    continue;

                int x = destRectangle.X + (this.Width - 1 - BoxSize) / 2;
                int y = (int)(top + (lineHeight - BoxSize) / 2);
                graphics.FillRectangle(SystemBrushes.Window, x, y, BoxSize, BoxSize);
                graphics.DrawRectangle(SystemPens.ControlDark, x, y, BoxSize, BoxSize);
                int middle = BoxSize / 2;
                graphics.DrawLine(SystemPens.ControlText, x + 2, y + middle, x + BoxSize - 2, y + middle);
                if (folded.Contains(block))
                    graphics.DrawLine(SystemPens.ControlText, x + middle, y + 2, x + middle, y + BoxSize - 2);
            }
        } // PaintGutter

        /// <summary>
        /// Folds or unfolds the block starting on the clicked line.
        /// </summary>
        protected override void OnMouseClick(GutterBarMouseEventArgs e)
        {
            base.OnMouseClick(e);
            TextEditor editor = this.TextEditor;
            if (editor == null || e.Button != MouseButtons.Left || e.LineIndex < 0)
                return;
            DocumentController controller = editor.Controller;
            IFoldingStrategy strategy = controller.FoldingStrategy;
            if (strategy == null || controller.Document == null)
                return;

            TextCoordinates at = new TextCoordinates(e.LineIndex, 0);
            TextCoordinates start, end;
            IUndoRedoBufferController undoRedoBuffer = controller.UndoRedoBuffer as IUndoRedoBufferController;
            switch (strategy.GetFoldingMotion(controller, at, out start, out end))
            {
                case FoldingMotionResult.Folded:
                    strategy.Fold(controller, undoRedoBuffer, at, FoldingMode.SingleLevel);
                    break;
                case FoldingMotionResult.Unfolded:
                    strategy.Unfold(controller, undoRedoBuffer, at, FoldingMode.SingleLevel);
                    break;
            }
            editor.Invalidate();
        } // OnMouseClick
        #endregion // Overrides

        #region Helpers
        /// <summary>
        /// Gets the blocks of the last outline, sorted by their start, enclosing blocks first.
        /// </summary>
        private FoldingMotion[] Blocks
        {
            get
            {
                lock (this.outliner_Handler)
                {
                    IFoldingOutline current = this.outline;
                    FoldingMotion[] blocks = new FoldingMotion[current != null ? current.Count : 0];
                    for (int i = 0; i < blocks.Length; i++)
                        blocks[i] = current[i];
                    return blocks;
                }
            }
        } // Blocks

        /// <summary>
        /// Returns the start and end of every fold of the document.
        /// </summary>
        private static HashSet<FoldingMotion> FoldedBlocks(Document document)
        {
            HashSet<FoldingMotion> folded = new HashSet<FoldingMotion>();
            IMarkerSet folds = document.FoldingManager.Folds;
            using (folds.SyncLock.AcquireReader())
            {
                for (int i = 0; i < folds.Count; i++)
                    folded.Add(new FoldingMotion(folds[i].Start, folds[i].End));
            }
            return folded;
        } // FoldedBlocks

        /// <summary>
        /// Moves the outliner listener to the current document and folding strategy of the editor.
        /// </summary>
        private void Listen()
        {
            if (this.listenedStrategy != null)
                this.listenedStrategy.RemoveOutlinerListener(this.listenedDocument, this.outliner_Handler);
            lock (this.outliner_Handler)
                this.outline = null;

            TextEditor editor = this.TextEditor;
            this.listenedStrategy = editor != null ? editor.Controller.FoldingStrategy : null;
            this.listenedDocument = editor != null ? editor.Controller.Document : null;
            if (this.listenedStrategy == null || this.listenedDocument == null)
                this.listenedStrategy = null;
            else
                this.listenedStrategy.AddOutlinerListener(this.listenedDocument, this.outliner_Handler);
            Invalidate();
        } // Listen
        #endregion // Helpers

        #region Event handlers
        /// <summary>
        /// Takes a new outline; the outliner publishes it from its worker thread.
        /// </summary>
        private void outliner_OutlineChanged(object sender, FoldingOutlineEventArgs e)
        {
            lock (this.outliner_Handler)
                this.outline = e.Outline;
            Invalidate();
        } // outliner_OutlineChanged

        private void controller_Changed(object sender, EventArgs e)
        {
            Listen();
        } // controller_Changed
        #endregion // Event handlers
    } // FoldingGutterBar
} // namespace MELMEREN.Windows.Forms.Editor
