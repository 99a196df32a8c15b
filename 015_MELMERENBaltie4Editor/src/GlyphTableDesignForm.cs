/*
 * Builds the command layout of a template's table panel by moving glyphs between five grid
 * controls: the design table being edited, a table of available basic commands, a list of group
 * glyphs, a table of the chosen group's members, and a one-cell preview of the last clicked
 * command. Choosing a profile in the combo box loads one command placement from a Template.config
 * file into the design table. It then rebuilds the available commands and the group list, and
 * marks as commented each group already placed. A glyph dragged out of one grid raises DragOut,
 * and the form's handlers use the drop point to choose the receiving grid and whether the source
 * keeps its glyph. The layout can be written back as text to a chosen file or to the template
 * file, and a group's member layout to IconPrototypes.xml.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Windows.Forms;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Xml;
using System.ComponentModel;
using MELMEREN.XUtility;
using MELMEREN.IDE.Controls;

namespace MELMEREN.Baltie4.Editor
{
	[PersistFormKey("MELMEREN.Baltie4.Editor.GlyphTableDesignForm")]
	public class GlyphTableDesignForm : PersistForm
	{
		private Button btnOK;
		/// <summary>
		/// Host panels for the grids; the grid controls are created in the constructor, not in
		/// InitializeComponent, and each is added to one of these panels.
		/// </summary>
		private Panel pnlDesignTableInner;
		private Panel pnlGroupDesignTableInner;
        private Panel pnlListGroupsDesignTableInner;
        private Panel pnlCommandsDesignTableInner;
        private Panel pnlSelectedCommandDesignTableInner;

		/// <summary>
		/// Current template of the baltie application that user is editing.
		/// </summary>
		public string CurrentTemplate
		{
			set
			{
                // The comparison skips an assignment of the same value, because a rebuild clears
                // the combo box and may reselect a profile, which reloads the design table.
                if (currentTemplate!=value)
                {
                	currentTemplate = value;
                    // Before the window handle exists the rebuild is left to OnLoad, which calls
                    // UpdateComboBox once, so setting this before the form is shown costs nothing.
                    if (IsHandleCreated)
                    	UpdateComboBox();
                }
			}
			get
			{
				return currentTemplate;
			}
		}

		/// <summary>
		/// Current category of the baltie template application that user is editing.
		/// </summary>
		public string CurrentCategory
		{
			set
            {
				// Same rule as CurrentTemplate: only a changed value rebuilds the list. A null
				// category makes the list show placements of all templates.
				if (currentCategory!=value)
				{
					currentCategory = value;
					// Deferred to OnLoad when the handle does not exist yet.
					if (IsHandleCreated)
						UpdateComboBox();
				}
			}
			get
			{
				return currentCategory;
			}
		}

		/// <summary>
		/// Commands in a design table.
		/// </summary>
		public IconCommand[] Commands
		{
			// Read straight from the design grid, one entry per cell. Entries can be null, and
			// every loop in this form that reads it checks each one.
			get
			{
				return glyphTableControl.Commands;
			}
		}

        /// <summary>
        /// Minimal number of glyphs in a line.
        /// </summary>
        public int GlyphsPerLine
        {
            // The design grid's current column count, which nudNumberOfIcons_ValueChanged and
            // btnRefresh_Click change by re-laying out the cells.
            get
            {
                return glyphTableControl.GlyphsPerLine;
            }
        }
		
		/// <summary>
		/// The design table being edited; FormatContent serializes its Commands, and most of the
		/// other grids send glyphs here.
		/// </summary>
		private ExtendedGlyphTableControl glyphTableControl;
        /// <summary>
        /// Members of the group chosen in the group list, laid out row by row; it allows
        /// right-button drags that copy the filler command.
        /// </summary>
        private ExtendedGlyphTableControl groupTableControl;
        /// <summary>
        /// Group glyphs from the templates and the prototype file; a group used in the design table
        /// is drawn commented, and a drag out of it never removes the group.
        /// </summary>
        private ExtendedGlyphTableControl listGroupsTableControl;
        /// <summary>
        /// Basic commands not used in any group or in the design table; its column count follows
        /// its width.
        /// </summary>
        private ExtendedGlyphTableControl commandsTableControl;
        /// <summary>
        /// Shows only the last clicked command, which btnTooltip_Click opens for editing.
        /// </summary>
        private GlyphTableControl selectedCommandTableControl;
        
		private Button btnGenerateXML;
		private System.Windows.Forms.Label lblProfiles;
		private System.Windows.Forms.ComboBox cbProfiles;
        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
		private Panel panel4;
        private Panel pnlButtons;
        private Panel pnlProfNum;
		private MELMEREN.Windows.Forms.Splitter splitter1;

		/// <summary>
		/// currentCategory null matches every template in UpdateComboBox and UpdateListOfIcons;
		/// currentTemplate picks which profile is preselected.
		/// </summary>
		private String currentCategory, currentTemplate;

		/// <summary>
		/// Combo box item pairing a template with one of its command placements; the save and
		/// refresh buttons use the pair to find the file and the matching placement element.
		/// </summary>
		private class TemplateProxy
		{
			public readonly Template Template;

			public readonly Template.CommandPlacementValue Placement;

			public TemplateProxy(Template template, Template.CommandPlacementValue placement)
			{
				Template = template;
				Placement = placement;
			}


			public override String ToString()
			{
				// With no placement or an identifier that is empty or whitespace, only the
				// template name shows; a template named Console with placement Release shows as
				// "Console - Release".
				return (Placement == null) || (Placement.Identifier == null) || (Placement.Identifier.Trim().Length==0)?Template.Name:Template.Name+" - "+Placement.Identifier;
			}
		}

        private Label lblAvailableIcons;
        private Label lblUsedIcons;
        private Label lblSelectedGroup;
        private Label lblDesignTable;
        private Button btnLoad;
        private Button btnSave;
        private NumericUpDown nudNumberOfIcons;
		private System.Windows.Forms.Label lblNumberOfIcons;
        private NumericUpDown nudGroupRow;
		private System.Windows.Forms.Label lblGroupRow;
		private Button btnCancel;
        private Button btnTooltip;
        private Button btnRefresh;
        private Button btnSaveGroup;
        private Button btnNewCommand;
        private Button btnNewGroup;
        private Button btnSaveToTemplate;
		private System.ComponentModel.Container components;
        /// <summary>
        /// Set when a group with member commands is clicked in the group list, cleared by
        /// btnRefresh_Click; drops into the group table are accepted only while it is set.
        /// </summary>
        private bool isGroupChosen;
        /// <summary>
        /// The group glyph whose Selected flag is set in the group list, kept so the flag can be
        /// cleared when another group is clicked.
        /// </summary>
        private Glyph groupSelected;

        /// <summary>
        /// Appended to Application.StartupPath; the file or folder names added later complete the
        /// path.
        /// </summary>
        internal const string TemplatesPath = "\\..\\..\\..\\MELMEREN.Baltie4.IconCode\\Templates\\";
        /// <summary>
        /// Name of the command used as filler in group rows. It is counted as a cell when rows are
        /// measured but left out of the saved group text, and it is the only glyph a right-button
        /// drag may copy.
        /// </summary>
        internal const string DefaultEmptyGroupCommand = "Comment";

		/// <summary>
		/// Class that holds extended glyph table control functions.
		/// </summary>
		private class ExtendedGlyphTableControl : GlyphTableControl
		{
            /// <summary>
            /// Distance the pointer must move with a button held before a press turns into a drag,
            /// so a plain click does not start one.
            /// </summary>
            private const float MinimalDistance = 1.5f;
			/// <summary>
			/// Pointer position at the last MouseDown, compared against every later MouseMove.
			/// </summary>
			private int mouseDownX;
			private int mouseDownY;
            /// <summary>
            /// Passed to DragOut listeners when a glyph is dropped outside any cell; a listener
            /// sets ReturnToOriginalPosition to keep the glyph in the source grid.
            /// </summary>
            public class DragOutEventArgs : EventArgs
            {
                private Point mousePos;
                private bool returnToOriginalPos;
                private Glyph draggedGlyph;

                /// <summary>
                /// Mouse position at time when the DragOut event was fired.
                /// </summary>
                public Point MousePosition 
                {
                    get{return mousePos;} 
                }

                /// <summary>
                /// Return control to its original position. Default value is <code>false</code>.
                /// </summary>
                public bool ReturnToOriginalPosition
                {
                    get { return returnToOriginalPos; }
                    set{returnToOriginalPos=value;}
                }

                /// <summary>
                /// Glyph that was dragged out
                /// </summary>
                public Glyph DraggedGlyph
                {
                    get { return draggedGlyph; }
                }

                public DragOutEventArgs(Point mousePosition , Glyph glyph)
                {
                    mousePos = mousePosition; draggedGlyph=glyph;
                    // Listeners must opt in to returning the glyph; FireDragOut uses true only
                    // when nobody listens.
                    returnToOriginalPos = false;
                }
            }

            public delegate void DragOutHandler(object sender , DragOutEventArgs e);
            /// <summary>
            /// Combined listener delegate, invoked directly by FireDragOut.
            /// </summary>
            private DragOutHandler dragOutListeners;
            /// <summary>
            /// When true, a right-button drag starts a copy-only drag, and a filler command dragged
            /// that way is restored and also added again instead of moved.
            /// </summary>
            private bool canCopyComments;
            public bool CanCopyComments
            {
                get { return canCopyComments; }
                set { canCopyComments = value; }
            }

            /// <summary>
            /// When true, every drop ends by marking as Selected each glyph whose name matches the
            /// clicked one.
            /// </summary>
            private bool hasSelectedGlyph;
            public bool HasSelectedGlyph
            {
                get { return hasSelectedGlyph; }
                set { hasSelectedGlyph = value; }
            }

			/// <summary>
			/// Starts in Selection mode; MouseDown records where a press began and MouseMove turns
			/// it into a drag once the pointer has moved far enough.
			/// </summary>
			public ExtendedGlyphTableControl()
			{
				Mode = EditMode.Selection;
				MouseMove+= new MouseEventHandler(ExtendedGlyphTableControl_MouseMove);
                this.MouseDown+=new MouseEventHandler(ExtendedGlyphTableControl_MouseDown);
			}

            private void ExtendedGlyphTableControl_MouseDown(object sender, MouseEventArgs e)
            {
                mouseDownX = e.X;
                mouseDownY = e.Y;
                // The cell is taken at the press because by the time the move threshold is crossed
                // the pointer may already be over a neighbouring cell.
                cellDragged = GetCellInfo(e.X, e.Y);
                // Re-arms MouseMove; after a drop, moves are ignored until the next press.
                finishedDragDrop = false;
            }

            /// <summary>
            /// Resets to Selection with a hand cursor in case the base load changed the mode.
            /// </summary>
            protected override void OnLoad(EventArgs e)
            {
                base.OnLoad(e);
                Mode = EditMode.Selection;
                Cursor = Cursors.Hand;
            }

			private void ExtendedGlyphTableControl_MouseMove(object sender, MouseEventArgs e)
			{
                // Reorder means a drag is already running for this press, so StartDragDrop is not
                // called a second time.
                if (Mode == EditMode.Reorder) return;
                // finishedDragDrop is true from construction until the first press and again after
                // each drop, so moving with a button still held after a drop starts nothing.
                if (finishedDragDrop) return;
				if (e.Button == MouseButtons.Left || (CanCopyComments && (e.Button == MouseButtons.Right)))
				{
                    // The right button qualifies only when CanCopyComments is set.
                    if (XMath.Distance(mouseDownX, mouseDownY, e.X, e.Y) > MinimalDistance)
                    {
                        // Mode switches before StartDragDrop so the early return above blocks
                        // repeated starts while the drag runs.
                        Mode = EditMode.Reorder;
                        // A right-button drag asks for a copy-only drag.
                        StartDragDrop(e.Button == MouseButtons.Right);
                    }
				}
			}

            /// <summary>
            /// Grid cell coordinates, not pixels, of the source cell; used to put a glyph back
            /// where it came from.
            /// </summary>
            private int startDragMouseX;
            private int startDragMouseY;
            /// <summary>
            /// Cell under the pointer at the last MouseDown; may be null when the press was outside
            /// the cells.
            /// </summary>
            private CellInfo cellDragged;
            /// <summary>
            /// Synchronized add and remove keep concurrent subscriptions from losing a handler.
            /// </summary>
            public event DragOutHandler DragOut
            {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add { dragOutListeners += value; }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove { dragOutListeners -= value; }
            }

            /// <summary>
            /// When false, a dragged-out glyph is always put back in its source cell, even after a
            /// listener accepted it; the group list uses this so groups stay listed.
            /// </summary>
            private bool allowDelete = true;
            public bool AllowDeletingAfterDragOut
            {
                get { return allowDelete; }
                set { allowDelete = value; }
            }

            /// <summary>
            /// Called from DragDropFinishedFunc when a glyph is dropped outside every cell. A
            /// listener decides whether the glyph returns; if it does not, and deletion is allowed,
            /// the glyph's command is removed from this grid.
            /// </summary>
            protected virtual void FireDragOut(Glyph glyph)
            {
                // A null glyph is ignored, so nothing is restored or removed.
                if (glyph == null) return;

                // return to original position

                bool returnToOriginalPos = true;
                if (dragOutListeners != null)
                {
                    // Control.MousePosition is in screen coordinates; the form's handlers convert
                    // it with each grid's PointToClient.
                    DragOutEventArgs e = new DragOutEventArgs(Control.MousePosition , glyph);
                    dragOutListeners(this , e);
                    returnToOriginalPos = e.ReturnToOriginalPosition;
                }

                // Putting the glyph back at the start cell undoes the drag for this grid.
                if (returnToOriginalPos || !allowDelete)
                    this.SetGlyphAt(glyph, startDragMouseX, startDragMouseY);
                else
                {
                    // Removes the first entry equal to the glyph's command and rebuilds all cells
                    // from what remains.
                    System.Collections.Generic.List<IconCommand> list =
                        new System.Collections.Generic.List<IconCommand>(this.Commands);
                    list.Remove(glyph.IconCommand);
                    InitializeCells(list.ToArray());
                }

            }

			/// <summary>
			/// Hand cursor over a glyph in Selection mode or over a moveable cell in Reorder mode,
			/// default cursor elsewhere; any other mode throws.
			/// </summary>
			protected override void MouseMoveSetCursor()
			{
				switch(Mode)
				{
					case EditMode.Selection:
						if ((HighlightCell!=null) && (HighlightCell.Glyph!=null) )
							Cursor = Cursors.Hand;
						else
							Cursor = Cursors.Default;
						break;
					case EditMode.Reorder:
                        if ((HighlightCell != null) && (IsCellMoveable(HighlightCell)))
							Cursor = Cursors.Hand;
						else
							Cursor = Cursors.Default;
						break;
					default:
						throw new NotImplementedException(Mode.ToString());
				}
			}

            /// <summary>
            /// Starts true so MouseMove does nothing until the first press.
            /// </summary>
            private bool finishedDragDrop = true;

            /// <summary>
            /// Callback handed to DragDropEngine.DoDragDrop in StartDragDrop, run when a drag ends.
            /// It first puts the glyph back for drops into a list box and for refused right-button
            /// drags. Otherwise it moves, swaps or drops the glyph out of the grid. It then
            /// refreshes selection marks, cursor and mode.
            /// </summary>
            protected override void DragDropFinishedFunc(DragDropFinishedArgs e)
            {
                // the target of drag drop operation is a listbox (i.e. the drop has been processed)
                if (
                    // the drop has been processed and dropped to a listbox -> delete glyph
                    (e.Effects == SpecialDragDropEffects.MoveToListBox)
                    ||
                    // right button not allowed, unless a comment can be copied
                    (
                      !((canCopyComments) && (GlyphClicked != null) && (GlyphClicked.IconCommand.GetName() == DefaultEmptyGroupCommand)) && (e.Effects == SpecialDragDropEffects.RightButtonNotSupported)
                    )
                   )
                {
                    // Puts the dragged glyph back at the start cell, preferring the drag cell's
                    // glyph and falling back to the clicked glyph.
                    if ((DragCell != null) && (dragCell.Glyph != null)) SetGlyphAt(DragCell.Glyph, startDragMouseX, startDragMouseY);
                    else
                    {
                        if (GlyphClicked != null) SetGlyphAt(GlyphClicked, startDragMouseX, startDragMouseY);
                    }
                    // A right-button drag of the filler command with copying allowed also appends
                    // a glyph, the substitute glyph when one is set, so the source keeps its
                    // filler and a copy is added.
                    if (e.Effects == SpecialDragDropEffects.RightButtonNotSupported && GlyphClicked.IconCommand.GetName() == DefaultEmptyGroupCommand && canCopyComments)
                        if (MoveSubstitutionGlyph != null) AddGlyph(MoveSubstitutionGlyph);
                        else if (GlyphClicked != null) AddGlyph(GlyphClicked);

                    // Clearing the drag cells skips the move handling below.
                    DragCell = null;
                    DragCellTarget = null;
                }

                // A drag cell still set means the drop was not handled above.
                if (DragCell != null)
                {
                    // Rebuilds the exchange data from the drop so its copy-only flag can be
                    // checked.
                    GlyphExchange ge = GlyphExchange.FromDataObject(e.DataObject , engine.DataFormatName);

                    // A copy drop of copy-only data leaves the source glyph in its own cell.
                    if ((e.Effects == SpecialDragDropEffects.Copy) && 
                        (ge != null) && 
                        (ge.AllowOnlyCopy) )
                        {
                        if (dragCell != null)SetGlyphAt(dragCell.Glyph , dragCell.X , dragCell.Y);
                        }
                    else
                    {
                        // The pointer's horizontal offset inside its cell picks the action: the
                        // middle band from 10 to 30 pixels swaps with the target, while the edges
                        // insert by shifting cells.
                        bool changePosition = true;

                        // Converts the current screen position to this grid's client pixels.
                        Point clientPos = PointToClient(Control.MousePosition);
                        int x = clientPos.X;

                        // For example, with a 40-pixel grid, x = 95 gives an offset of 15, which
                        // falls in the middle band, so the drop is a swap.
                        if ((x % EditorGridWidth >= 10) && (x % EditorGridWidth <= 30))
                            changePosition = false;

                        // Insertion needs a left-button drag, a drop target and both cells inside
                        // the grid; otherwise control falls to the drag-out or swap branches.
                        if ((changePosition) && (e.Effects != SpecialDragDropEffects.RightButtonNotSupported) &&
                            (DragCellTarget != null) && IsValid(DragCellTarget.X, DragCellTarget.Y) && IsValid(DragCell.X, DragCell.Y)
                            )
                        {
                            int mouseX = DragCell.X;
                            int mouseY = DragCell.Y;

                            int targetX = DragCellTarget.X;
                            int targetY = DragCellTarget.Y;

                            int offsetX = mouseX;
                            int offsetY = mouseY;

                            // True when the source lies after the target in row-major order, so
                            // the glyph travels backward and the cells between shift forward.
                            bool moveLastToFirst = ( (mouseY > targetY) || ((mouseY == targetY) && (mouseX > targetX)) );

                            // if the item is dropped on the second half of a cell, set target to next cell
                            if ((moveLastToFirst) && (x % EditorGridWidth > 30))
                            {
                                // Dropping on the right part of a target while moving backward
                                // inserts after it. The target advances one cell and wraps to the
                                // next row; with 5 per line, target (4,1) becomes (0,2).
                                if ((mouseX != targetX) || (mouseY != targetY))
                                {
                                    targetX++;
                                    if (targetX == GlyphsPerLine)
                                    {
                                        targetX = 0;
                                        targetY++;
                                    }
                                }
                            }
                            
                            if ((!moveLastToFirst) && (x % EditorGridWidth < 10))
                            {
                                // Dropping on the left part while moving forward inserts before
                                // the target. The target moves back one cell and wraps to the
                                // previous row's last column; with 5 per line, (0,2) becomes
                                // (4,1).
                                if ((mouseX != targetX) || (mouseY != targetY))
                                {
                                    targetX--;
                                    if (targetX < 0)
                                    {
                                        targetX = GlyphsPerLine - 1;
                                        targetY--;
                                    }
                                }
                            }

                            // Converts cell coordinates to client pixels: AutoScrollPosition is
                            // zero or negative, so adding it accounts for scrolling, and the extra
                            // pixel lands inside the cell rather than on its border.
                            Glyph cellGlyph = GetGlyphAt(mouseX * EditorGridWidth + AutoScrollPosition.X + 1, mouseY * EditorGridHeight + AutoScrollPosition.Y + 1);
                            // An empty source cell moves nothing.
                            if (cellGlyph != null)
                            {
                                // Shifts each neighbour one cell toward the source, walking from
                                // the source toward the target, and then places the dragged glyph
                                // at the target. An empty cell is shifted like any other, so every
                                // cell in between is moved.
                                while ((mouseX != targetX) || (mouseY != targetY))
                                {
                                    // Example with 5 per line, source (1,0) and target (3,0),
                                    // moving forward: (2,0) moves to (1,0), (3,0) moves to (2,0),
                                    // and the dragged glyph lands at (3,0).
                                    if (moveLastToFirst)
                                    {
                                        offsetX--;
                                        if (offsetX < 0)
                                        {
                                            offsetX = GlyphsPerLine - 1;
                                            offsetY--;
                                        }
                                    }
                                    else
                                    {
                                        offsetX++;
                                        if (offsetX == GlyphsPerLine)
                                        {
                                            offsetX = 0;
                                            offsetY++;
                                        }
                                    }

                                    Glyph next = GetGlyphAt(offsetX * EditorGridWidth + AutoScrollPosition.X + 1, offsetY * EditorGridHeight + AutoScrollPosition.Y + 1);
                                    // Writes the neighbour into the cell just vacated, which then
                                    // becomes the next cell to fill.
                                    SetGlyphAt(next, mouseX, mouseY);
                                    mouseX = offsetX;
                                    mouseY = offsetY;
                                }
                                SetGlyphAt(cellGlyph, targetX, targetY);
                            }
                        }
                        else if (GlyphClicked != null && dragCellTarget==null)
                        {
                            // A drop with no target cell counts as a drag out of the grid;
                            // listeners decide where the glyph goes.
                            if ((DragCell != null) && (dragCell.Glyph != null)) FireDragOut(DragCell.Glyph);
                            else FireDragOut(GlyphClicked);
                        }
                        else
                        {
                            // Swap branch: tcc is the dragged glyph and ss is what goes into the
                            // source cell, either the target's glyph or a clone of the substitute
                            // glyph when one is set.
                            Glyph tcc = DragCell.Glyph;
                            Glyph ss = null;

                            if (MoveSubstitutionGlyph == null)
                            {
                                if (DragCellTarget != null)
                                    ss = DragCellTarget.Glyph;
                            }
                            else
                                ss = MoveSubstitutionGlyph.Clone();

                            // A right-button drag leaves the source cell as it was.
                            if ((e.Effects != SpecialDragDropEffects.RightButtonNotSupported) &&
                                IsValid(DragCell.X, DragCell.Y)
                               )
                                SetGlyphAt(ss, DragCell.X, DragCell.Y);

                            // clone the substitute glyph
                            if (DragCellTarget != null)
                            {
                                // An empty drag cell is filled from a clone of the substitute
                                // glyph, if there is one.
                                if (tcc == null)
                                {
                                    if (MoveSubstitutionGlyph != null) tcc = MoveSubstitutionGlyph.Clone();

                                    // A target outside the grid sends the glyph back to its source
                                    // cell.
                                    if (IsValid(DragCellTarget.X, DragCellTarget.Y)) SetGlyphAt(tcc, DragCellTarget.X, DragCellTarget.Y);
                                    else SetGlyphAt(tcc , DragCell.X , DragCell.Y);
                                }
                                else
                                {
                                    if (IsValid(DragCellTarget.X, DragCellTarget.Y)) SetGlyphAt(tcc, DragCellTarget.X, DragCellTarget.Y);
                                    else SetGlyphAt(tcc, DragCell.X, DragCell.Y);
                                }
                            }
                            else
                                SetGlyphAt(tcc, DragCell.X, DragCell.Y);

                        }
                    }
                   
                }

                // Cleared on every path so the next drag starts from a clean state.
                DragCell = null;
                DragCellTarget = null;

                if (HasSelectedGlyph && GlyphClicked != null)
                {
                    // Matching by name only, so every placed copy of the same command is marked.
                    IconCommandMatchSettings ss = new IconCommandMatchSettings(IconCommandMatchOptions.Name);
                    for (int i = 0; i < Commands.Length; i++)
                    {
                        // Walks the grid by pixel position in row-major order, 5 pixels into each
                        // cell. Commands has an entry for every cell, empty ones included, so an
                        // empty cell is just skipped. Every glyph whose name matches the clicked
                        // one gets marked as Selected.
                        Glyph cellGlyph = GetGlyphAt((i % GlyphsPerLine) * EditorGridWidth + 5, (i / GlyphsPerLine) * EditorGridHeight + 5);
                        if (cellGlyph != null)
                        {
                            if (cellGlyph.IconCommand.Matchs(GlyphClicked.IconCommand, ss))
                            {
                                // The flag is toggled only when it is clear, so the XOR always
                                // sets it and never clears an existing mark.
                                if ((cellGlyph.state & DrawGlyphState.Selected) == 0)cellGlyph.state ^= DrawGlyphState.Selected;
                            }
                        }
                    }
                }

                // Leaves a grabbing hand over a cell and a default cursor elsewhere.
                if (HighlightCell != null)
                    Cursor = BaltieCursors.HandHold;
                else
                    Cursor = Cursors.Default;

                // Back to Selection so MouseMove can start a drag on the next press.
                Mode = EditMode.Selection;
                finishedDragDrop = true;
            }

            /// <summary>
            /// Starts a drag from the cell under the press, or from the highlighted cell if that
            /// one cannot move. If neither can move, mode returns to Selection while
            /// finishedDragDrop stays false, so further moves during the same press try again.
            /// </summary>
            protected override void StartDragDrop(bool copyOnly)
            {
                // The source cell and target both start as the pressed cell, and its coordinates
                // are saved for putting the glyph back.
                if (cellDragged != null && IsCellMoveable(cellDragged))
                {
                    DragCell = cellDragged;
                    DragCellTarget = cellDragged;
                    startDragMouseX = cellDragged.X;
                    startDragMouseY = cellDragged.Y;

                    // Wraps the single glyph as drag data, carrying the copy-only flag.
                    GlyphExchange ge = new GlyphExchange(new Glyph[] { cellDragged.Glyph }, null, copyOnly, false, IconCodeFragmentFlags.None);

                    // A Copy drag happens only for a right-button drag in a grid that allows
                    // copying; every other drag is a Move.
                    if (copyOnly && canCopyComments)
                        DragDropEngine.DoDragDrop(ge.GetDataObject(engine.DataFormatName), DragDropEffects.Copy, DragDropFinishedFunc);
                    else
                        DragDropEngine.DoDragDrop(ge.GetDataObject(engine.DataFormatName), DragDropEffects.Move, DragDropFinishedFunc);
                }
                else if (HighlightCell != null && IsCellMoveable(HighlightCell))
                {
                    // Same setup as above, using the highlighted cell.
                    DragCell = HighlightCell;
                    DragCellTarget = HighlightCell;
                    startDragMouseX = HighlightCell.X;
                    startDragMouseY = HighlightCell.Y;

                    GlyphExchange ge = new GlyphExchange(new Glyph[] {HighlightCell.Glyph}, null , copyOnly, false, IconCodeFragmentFlags.None);

                    if (copyOnly && canCopyComments)
                        DragDropEngine.DoDragDrop(ge.GetDataObject(engine.DataFormatName), DragDropEffects.Copy, DragDropFinishedFunc);
                    else
                        DragDropEngine.DoDragDrop(ge.GetDataObject(engine.DataFormatName), DragDropEffects.Move, DragDropFinishedFunc);
                }
                else
                    Mode = EditMode.Selection;
            }
		}

        /// <summary>
        /// Creates a new instance of <see cref="GlyphTableDesignForm"/>. 
        /// </summary>
        public GlyphTableDesignForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Design table: drag handling is done by this class rather than automatically,
			// right-button drags are off, and a press shows the clicked command in the preview.
			glyphTableControl = new ExtendedGlyphTableControl();
			glyphTableControl.ReorderMode = false;
			glyphTableControl.Dock = DockStyle.Fill;
			glyphTableControl.AutoDragDrop = false;
			glyphTableControl.AutoSize = false;
			glyphTableControl.BitmapCaching = false;
			glyphTableControl.DragDropEngine.AllowRightMouseButtonDragDrop = false;
			glyphTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
			glyphTableControl.MouseDown+=new MouseEventHandler(glyphTableControl_MouseDown);
            glyphTableControl.DragOut += new ExtendedGlyphTableControl.DragOutHandler(glyphTableControl_DragOut);

            // Group table: right-button drags stay enabled and CanCopyComments is set, so the
            // filler command can be copied within the group.
            groupTableControl = new ExtendedGlyphTableControl();
            groupTableControl.ReorderMode = false;
            groupTableControl.Dock = DockStyle.Fill;
            groupTableControl.AutoDragDrop = false;
            groupTableControl.AutoSize = false;
            groupTableControl.BitmapCaching = false;
            groupTableControl.CanCopyComments = true;
            groupTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
            groupTableControl.MouseDown += new MouseEventHandler(groupTableControl_MouseDown);
            groupTableControl.DragOut += new ExtendedGlyphTableControl.DragOutHandler(groupTableControl_DragOut);

            // Commands table: re-lays out its columns whenever its size changes.
            commandsTableControl = new ExtendedGlyphTableControl();
            commandsTableControl.ReorderMode = false;
            commandsTableControl.Dock = DockStyle.Fill;
            commandsTableControl.AutoDragDrop = false;
            commandsTableControl.AutoSize = false;
            commandsTableControl.BitmapCaching = false;
            commandsTableControl.DragDropEngine.AllowRightMouseButtonDragDrop = false;
            commandsTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
            commandsTableControl.MouseDown += new MouseEventHandler(commandsTableControl_MouseDown);
            commandsTableControl.DragOut += new ExtendedGlyphTableControl.DragOutHandler(commandsTableControl_DragOut);
            commandsTableControl.SizeChanged+=new EventHandler(commandsTableControl_SizeChanged);

            // Group list: groups stay after a drag out, and a drop marks every group matching the
            // clicked one as Selected.
            listGroupsTableControl = new ExtendedGlyphTableControl();
            listGroupsTableControl.ReorderMode = false;
            listGroupsTableControl.Dock = DockStyle.Fill;
            listGroupsTableControl.AutoDragDrop = false;
            listGroupsTableControl.AutoSize = false;
            listGroupsTableControl.BitmapCaching = false;
            listGroupsTableControl.AllowDeletingAfterDragOut = false;
            listGroupsTableControl.HasSelectedGlyph = true;
            listGroupsTableControl.DragDropEngine.AllowRightMouseButtonDragDrop = false;
            listGroupsTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
            listGroupsTableControl.MouseDown += new MouseEventHandler(listGroupsTableControl_MouseDown);
            listGroupsTableControl.DragOut += new ExtendedGlyphTableControl.DragOutHandler(listGroupsTableControl_DragOut);


            // Preview: a plain grid that takes no drops and only receives commands from the
            // MouseDown handlers.
            selectedCommandTableControl = new GlyphTableControl();
            selectedCommandTableControl.ReorderMode = false;
            selectedCommandTableControl.Dock = DockStyle.Fill;
            selectedCommandTableControl.AutoDragDrop = false;
            selectedCommandTableControl.AutoSize = false;
            selectedCommandTableControl.BitmapCaching = false;
            selectedCommandTableControl.AllowDrop = false;
            selectedCommandTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;

			// Each grid fills its host panel.
			pnlDesignTableInner.Controls.Add(glyphTableControl);
            pnlGroupDesignTableInner.Controls.Add(groupTableControl);
            pnlCommandsDesignTableInner.Controls.Add(commandsTableControl);
            pnlListGroupsDesignTableInner.Controls.Add(listGroupsTableControl);
            pnlSelectedCommandDesignTableInner.Controls.Add(selectedCommandTableControl);

		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Fills the profile list now that the handle exists; a preselected profile loads the
            // design table at once.
            UpdateComboBox();
        }

		/// <summary>
		/// Adds one entry per command placement of every template that has a table panel placement
		/// and matches the current category. A null category matches all templates. The placement
		/// named "Release" of the current template is chosen, and only when nothing is selected
		/// yet. Items are cleared first, so each call rebuilds the list.
		/// </summary>
		private void UpdateComboBox()
		{
			// Clearing the items also resets the selection, so the "Release" placement can be
			// chosen again below.
			cbProfiles.Items.Clear();
			foreach(Template template in TemplateManager.Templates)
			{
				if ((template != null) &&
					(template.ProjectTemplate!=null) &&(template.ProjectTemplate.TablePanel!=null) &&
					(template.ProjectTemplate.TablePanel.CommandPlacement !=null)
					)
				{
					// A null category accepts every template.
					if ( (template.Category == currentCategory) || (currentCategory==null) )
					{
						foreach(Template.CommandPlacementValue value in template.ProjectTemplate.TablePanel.CommandPlacement)
						{
							int idx = cbProfiles.Items.Add(new TemplateProxy(template, value));
                            // Setting SelectedIndex raises cbProfiles_SelectedIndexChanged, which
                            // loads that placement during the rebuild; the -1 check means only the
                            // first matching entry is chosen.
                            if ((currentTemplate == template.Name) && (value.Identifier == "Release") && (cbProfiles.SelectedIndex == -1))
                                cbProfiles.SelectedIndex = idx;
						}
					}
				}
			}
		}

        /// <summary>
        /// Rebuilds the commands table and the group list from every placement of the matching
        /// templates. A name set is first filled with group members and with commands in the design
        /// table, and those are left out of the commands table. The set is then cleared and reused
        /// to keep each group only once. Groups from IconPrototypes.xml are added after the
        /// template groups.
        /// </summary>
        private void UpdateListOfIcons()
        {
            // Every command of every placement, groups included, with duplicates across
            // placements.
            ArrayList addedCommands = new ArrayList();
            foreach (Template template in TemplateManager.Templates)
            {
                if (template != null && template.ProjectTemplate != null && template.ProjectTemplate.TablePanel != null &&
                    template.ProjectTemplate.TablePanel.CommandPlacement != null)
                {
                    if ((template.Category == currentCategory) || (currentCategory == null))
                        foreach (Template.CommandPlacementValue value in template.ProjectTemplate.TablePanel.CommandPlacement)
                        {
                            addedCommands.AddRange(value.Commands);
                        }
                }
            }
            
            IconCommand basicCommand;
            
            // All duplicate checks compare by command name only.
            IconCommandMatchSettings ss = new IconCommandMatchSettings(IconCommandMatchOptions.Name);

            // Name set used for duplicate checks; it is cleared between the commands pass and the
            // groups pass.
            ArrayList addedBasicCommands = new ArrayList();
            FastArray<Glyph> a = new FastArray<Glyph>();
            foreach (IconCommand command in addedCommands)
            {
                if ((command != null) && (command is FakeUnionCommand))
                {
                    FakeUnionCommand fake = command as FakeUnionCommand;
                    string[] compositeCommands = fake.Type;
                    foreach (string comname in compositeCommands)
                    {
                        // Skips row breaks and empty names in a group's member list.
                        if (comname == "_NewLine" || comname.Length == 0) continue;
                        basicCommand = MELMEREN.Baltie4.IconCode.IconCode.FromName(comname, false);
                        bool allow = true;
                        foreach (IconCommand value in addedBasicCommands)
                        {
                            if (basicCommand.Matchs(value, ss) == true)
                            {
                                allow = false; break;
                            }
                        }
                        if (allow == true) addedBasicCommands.Add(basicCommand);
                    }
                }
            }

            // Commands already placed in the design table are added to the set, so they do not
            // show as available.
            if (glyphTableControl.Commands!=null)
                foreach (IconCommand command in glyphTableControl.Commands)
                {
                    if ((command != null) && !(command is FakeUnionCommand))
                    {
                        bool allow = true;
                        foreach (IconCommand value in addedBasicCommands)
                        {
                            if (command.Matchs(value, ss) == true)
                            {
                                allow = false; break;
                            }
                        }
                        if (allow == true) addedBasicCommands.Add(command);
                    }
                }

            // Example: placements listing A, B and a group of A and C put only B here, since A is
            // already a group member.
            foreach (IconCommand command in addedCommands)
            {
                if ((command != null) && !(command is FakeUnionCommand))
                {
                    bool allow = true;
                    foreach (IconCommand value in addedBasicCommands)
                    {
                        if (command.Matchs(value, ss) == true)
                        {
                            allow = false; break;
                        }
                    }
                    if (allow == true)
                    {
                        addedBasicCommands.Add(command);
                        Glyph glyph = GlyphFactory.CreateInstance(command);
                        glyph.DesignMode = true;
                        a.Add(glyph);
                    }
                }
            }

            // Column count is the table width divided by the cell width, using integer division.
            commandsTableControl.InitializeCells(a.ToArray(), commandsTableControl.Width / commandsTableControl.EditorGridWidth);

            // From here the set tracks group names only.
            addedBasicCommands.Clear();

            listGroupsTableControl.ClearCommands();
            FastArray<Glyph> b = new FastArray<Glyph>();
            // Adds each group once by name, in the order the placements list them.
            foreach (IconCommand command in addedCommands)
            {
                if ((command != null) && (command is FakeUnionCommand))
                {
                    bool allow = true;
                    foreach (IconCommand value in addedBasicCommands)
                    {
                        if (command.Matchs(value, ss) == true)
                        {
                            allow = false; break;
                        }
                    }
                    if (allow == true)
                    {
                        addedBasicCommands.Add(command);
                        Glyph glyph = GlyphFactory.CreateInstance(command);
                        glyph.DesignMode = true;
                        b.Add(glyph);
                    }
                }
            }

            // The prototype file is optional; when it is missing only template groups appear.
            string path = Application.StartupPath + TemplatesPath + "IconPrototypes.xml";  
            if (File.Exists(path))
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                document.XmlResolver = null;
                document.Load(path);
            
                // Each FakeUnion element names a group prototype in its PrototypeName attribute.
                XmlNodeList nodes = document.GetElementsByTagName("FakeUnion");
                foreach(XmlNode node in nodes)
                {
                    // Any exception for one node, such as a missing PrototypeName attribute, skips
                    // just that node.
                    try
                    {
                        // convert to basic commands, check if the current prototype exists already, generate glyph instance
                        IconCommand basicCommandSecond = new FakeUnionPrototypeCommand(IconPrototypeManager.GetFakeUnionPrototype(node.Attributes["PrototypeName"].Value));
                        bool allow = true;
                        foreach (IconCommand com in addedBasicCommands)
                        {
                            if (basicCommandSecond.Matchs(com, ss) == true)
                            {
                                allow = false; break;
                            }
                        }
                        if (allow == true)
                        {
                            Glyph glyph = GlyphFactory.CreateInstance(basicCommandSecond);
                            glyph.DesignMode = true;
                            b.Add(glyph);
                        }
                    
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // Same width-based column count as the commands table.
            listGroupsTableControl.InitializeCells(b.ToArray(), listGroupsTableControl.Width / listGroupsTableControl.EditorGridWidth);
        }

        protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);

			// Keys follow the control name and property; the form title uses the key "Text".
			Text = GetString("Text");
			lblProfiles.Text = GetString("lblProfiles.Text");
			btnGenerateXML.Text = GetString("btnGenerateXML.Text");
			lblAvailableIcons.Text = GetString("lblAvailableIcons.Text");
			lblUsedIcons.Text = GetString("lblUsedIcons.Text");
			lblSelectedGroup.Text = GetString("lblSelectedGroup.Text");
			lblDesignTable.Text = GetString("lblDesignTable.Text");
			lblNumberOfIcons.Text = GetString("lblNumberOfIcons.Text");
			lblGroupRow.Text = GetString("lblGroupRow.Text");
			btnTooltip.Text = GetString("btnTooltip.Text");
			btnRefresh.Text = GetString("btnRefresh.Text");
			btnSaveGroup.Text = GetString("btnSaveGroup.Text");
			btnNewGroup.Text = GetString("btnNewGroup.Text");
			btnNewCommand.Text = GetString("btnNewCommand.Text");
			btnSaveToTemplate.Text = GetString("btnSaveToTemplate.Text");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are disposed when called from Dispose; the base form then
			// releases its own resources.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.pnlProfNum = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnLoad = new System.Windows.Forms.Button();
            this.lblAvailableIcons = new System.Windows.Forms.Label();
            this.lblUsedIcons = new System.Windows.Forms.Label();
            this.lblSelectedGroup = new System.Windows.Forms.Label();
            this.lblDesignTable = new System.Windows.Forms.Label();
            this.pnlDesignTableInner = new System.Windows.Forms.Panel();
            this.pnlCommandsDesignTableInner = new System.Windows.Forms.Panel();
            this.pnlListGroupsDesignTableInner = new System.Windows.Forms.Panel();
            this.pnlSelectedCommandDesignTableInner = new System.Windows.Forms.Panel();
            this.btnGenerateXML = new System.Windows.Forms.Button();
            this.lblProfiles = new System.Windows.Forms.Label();
            this.cbProfiles = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.nudNumberOfIcons = new System.Windows.Forms.NumericUpDown();
            this.lblNumberOfIcons = new System.Windows.Forms.Label();
            this.nudGroupRow = new System.Windows.Forms.NumericUpDown();
            this.lblGroupRow = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnSaveToTemplate = new System.Windows.Forms.Button();
            this.splitter1 = new MELMEREN.Windows.Forms.Splitter();
            this.btnTooltip = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.pnlGroupDesignTableInner = new System.Windows.Forms.Panel();
            this.btnSaveGroup = new System.Windows.Forms.Button();
            this.btnNewCommand = new System.Windows.Forms.Button();
            this.btnNewGroup = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfIcons)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGroupRow)).BeginInit();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblUsedIcons
            // 
            this.lblUsedIcons.Location = new System.Drawing.Point(48, 432);
            this.lblUsedIcons.Name = "lblUsedIcons";
            this.lblUsedIcons.Size = new System.Drawing.Size(102, 16);
            this.lblUsedIcons.TabIndex = 3;
            this.lblUsedIcons.Text = "Used/Removed icons";
            // 
            // lblAvailableIcons
            // 
            this.lblAvailableIcons.Location = new System.Drawing.Point(48, 8);
            this.lblAvailableIcons.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblAvailableIcons.Name = "lblAvailableIcons";
            this.lblAvailableIcons.Size = new System.Drawing.Size(192, 24);
            this.lblAvailableIcons.TabIndex = 3;
            this.lblAvailableIcons.Text = "Available icons";
            // 
            // lblDesignTable
            // 
            this.lblDesignTable.Location = new System.Drawing.Point(8, 0);
            this.lblDesignTable.Name = "lblDesignTable";
            this.lblDesignTable.Size = new System.Drawing.Size(208, 24);
            this.lblDesignTable.TabIndex = 6;
            this.lblDesignTable.Text = "Design table";
            this.lblDesignTable.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlDesignTableInner
            // 
            this.pnlDesignTableInner.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
            this.pnlDesignTableInner.Location = new System.Drawing.Point(0, 24);
            this.pnlDesignTableInner.Name = "pnlDesignTableInner";
            this.pnlDesignTableInner.Size = new System.Drawing.Size(800, 300);
            this.pnlDesignTableInner.TabIndex = 7;
            // 
            // pnlGroupDesignTableInner
            // 
            this.pnlGroupDesignTableInner.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.pnlGroupDesignTableInner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlGroupDesignTableInner.AutoSize = true;
            this.pnlGroupDesignTableInner.Location = new System.Drawing.Point(340, 30);
            this.pnlGroupDesignTableInner.Name = "pnlGroupDesignTableInner";
            this.pnlGroupDesignTableInner.Size = new System.Drawing.Size(300, 180);
            this.pnlGroupDesignTableInner.TabIndex = 7;
            // 
            // pnlCommandsDesignTableInner
            // 
            this.pnlCommandsDesignTableInner.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.pnlCommandsDesignTableInner.AutoSize = true;
            this.pnlCommandsDesignTableInner.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCommandsDesignTableInner.Location = new System.Drawing.Point(5, 32);
            this.pnlCommandsDesignTableInner.Name = "pnlCommandsDesignTableInner";
            this.pnlCommandsDesignTableInner.Size = new System.Drawing.Size(200, 550);
            this.pnlCommandsDesignTableInner.TabIndex = 7;
            // 
            // pnlListGroupsDesignTableInner
            // 
            this.pnlListGroupsDesignTableInner.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.pnlListGroupsDesignTableInner.AutoSize = false;
            this.pnlListGroupsDesignTableInner.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlListGroupsDesignTableInner.Location = new System.Drawing.Point(5, 5);
            this.pnlListGroupsDesignTableInner.Name = "pnlListGroupsDesignTableInner";
            this.pnlListGroupsDesignTableInner.Size = new System.Drawing.Size(330, 240);
            this.pnlListGroupsDesignTableInner.TabIndex = 7;
            // 
            // pnlSelectedCommandDesignTableInner
            // 
            this.pnlSelectedCommandDesignTableInner.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.pnlSelectedCommandDesignTableInner.Location = new System.Drawing.Point(0, 5);
            this.pnlSelectedCommandDesignTableInner.Name = "pnlSelectedCommandDesignTableInner";
            this.pnlSelectedCommandDesignTableInner.Size = new System.Drawing.Size(43, 33);
            this.pnlSelectedCommandDesignTableInner.TabIndex = 7;
            // 
            // lblSelectedGroup
            // 
            this.lblSelectedGroup.Location = new System.Drawing.Point(345, 5);
            this.lblSelectedGroup.Name = "lblSelectedGroup";
            this.lblSelectedGroup.Size = new System.Drawing.Size(102, 24);
            this.lblSelectedGroup.TabIndex = 3;
            this.lblSelectedGroup.Text = "Group commands";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.pnlSelectedCommandDesignTableInner);
            this.pnlButtons.Controls.Add(this.btnLoad);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnSave);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Controls.Add(this.btnSaveGroup);
            this.pnlButtons.Controls.Add(this.btnNewGroup);
            this.pnlButtons.Controls.Add(this.btnSaveToTemplate);
            this.pnlButtons.Controls.Add(this.btnNewCommand);
            this.pnlButtons.Controls.Add(this.btnTooltip);
            this.pnlButtons.Controls.Add(this.btnRefresh);
            this.pnlButtons.Controls.Add(this.btnGenerateXML);
            this.pnlButtons.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this.pnlButtons.Location = new System.Drawing.Point(700, 5);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(210, 250);
            this.pnlButtons.TabIndex = 7;
            // 
            // pnlProfNum
            // 
            this.pnlProfNum.Controls.Add(this.nudGroupRow);
            this.pnlProfNum.Controls.Add(this.lblGroupRow);
            this.pnlProfNum.Controls.Add(this.lblNumberOfIcons);
            this.pnlProfNum.Controls.Add(this.lblProfiles);
            this.pnlProfNum.Controls.Add(this.nudNumberOfIcons);
            this.pnlProfNum.Controls.Add(this.cbProfiles);
            this.pnlProfNum.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pnlProfNum.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlProfNum.Location = new System.Drawing.Point(0, 220);
            this.pnlProfNum.Name = "pnlProfNum";
            this.pnlProfNum.Size = new System.Drawing.Size(500, 30);
            this.pnlProfNum.TabIndex = 7;
            // 
            // btnGenerateXML
            // 
            this.btnGenerateXML.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnGenerateXML.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnGenerateXML.Location = new System.Drawing.Point(70, 100);
            this.btnGenerateXML.Name = "btnGenerateXML";
            this.btnGenerateXML.Size = new System.Drawing.Size(130, 24);
            this.btnGenerateXML.TabIndex = 8;
            this.btnGenerateXML.Text = "Generate XML";
            this.btnGenerateXML.Click += new System.EventHandler(this.btnGenerateXML_Click);
            // 
            // btnTooltip
            // 
            this.btnTooltip.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnTooltip.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnTooltip.Location = new System.Drawing.Point(0, 130);
            this.btnTooltip.Name = "btnTooltip";
            this.btnTooltip.Size = new System.Drawing.Size(70, 24);
            this.btnTooltip.TabIndex = 8;
            this.btnTooltip.Text = "Edit command";
            this.btnTooltip.Click += new System.EventHandler(this.btnTooltip_Click);
            // 
            // btnNewCommand
            // 
            this.btnNewCommand.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnNewCommand.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNewCommand.Location = new System.Drawing.Point(0, 160);
            this.btnNewCommand.Name = "btnNewCommand";
            this.btnNewCommand.Size = new System.Drawing.Size(70, 24);
            this.btnNewCommand.TabIndex = 8;
            this.btnNewCommand.Text = "Edit command";
            this.btnNewCommand.Click += new System.EventHandler(this.btnNewCommand_Click);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnRefresh.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnRefresh.Location = new System.Drawing.Point(70, 70);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(130, 24);
            this.btnRefresh.TabIndex = 8;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnSaveToTemplate
            // 
            this.btnSaveToTemplate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnSaveToTemplate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSaveToTemplate.Location = new System.Drawing.Point(70, 40);
            this.btnSaveToTemplate.Name = "btnSaveToTemplate";
            this.btnSaveToTemplate.Size = new System.Drawing.Size(130, 24);
            this.btnSaveToTemplate.TabIndex = 8;
            this.btnSaveToTemplate.Text = "Save to template";
            this.btnSaveToTemplate.Click += new System.EventHandler(this.btnSaveToTemplate_Click);
            // 
            // btnSaveGroup
            // 
            this.btnSaveGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnSaveGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSaveGroup.Location = new System.Drawing.Point(0, 40);
            this.btnSaveGroup.Name = "btnSaveGroup";
            this.btnSaveGroup.Size = new System.Drawing.Size(70, 24);
            this.btnSaveGroup.TabIndex = 8;
            this.btnSaveGroup.Text = ">> from group";
            this.btnSaveGroup.Click += new System.EventHandler(this.btnSaveGroup_Click);
            // 
            // btnNewGroup
            // 
            this.btnNewGroup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnNewGroup.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnNewGroup.Location = new System.Drawing.Point(0, 100);
            this.btnNewGroup.Name = "btnNewGroup";
            this.btnNewGroup.Size = new System.Drawing.Size(70, 24);
            this.btnNewGroup.TabIndex = 8;
            this.btnNewGroup.Text = "New group";
            this.btnNewGroup.Click += new System.EventHandler(this.btnNewGroup_Click);
            // 
            // lblProfiles
            // 
            this.lblProfiles.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.lblProfiles.Location = new System.Drawing.Point(40, 0);
            this.lblProfiles.Name = "lblProfiles";
            this.lblProfiles.Size = new System.Drawing.Size(90, 24);
            this.lblProfiles.TabIndex = 9;
            this.lblProfiles.Text = "Predefined profiles";
            this.lblProfiles.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbProfiles
            // 
            this.cbProfiles.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.cbProfiles.Location = new System.Drawing.Point(135, 0);
            this.cbProfiles.Name = "cbProfiles";
            this.cbProfiles.Size = new System.Drawing.Size(200, 21);
            this.cbProfiles.TabIndex = 10;
            this.cbProfiles.Text = "comboBox1";
            this.cbProfiles.SelectedIndexChanged += new System.EventHandler(this.cbProfiles_SelectedIndexChanged);
            // 
            // nudNumberOfIcons
            // 
            this.nudNumberOfIcons.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.nudNumberOfIcons.Location = new System.Drawing.Point(470, 0);
            this.nudNumberOfIcons.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudNumberOfIcons.Minimum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudNumberOfIcons.Name = "nudNumberOfIcons";
            this.nudNumberOfIcons.Size = new System.Drawing.Size(47, 20);
            this.nudNumberOfIcons.TabIndex = 11;
            this.nudNumberOfIcons.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudNumberOfIcons.ValueChanged += new System.EventHandler(this.nudNumberOfIcons_ValueChanged);
            // 
            // lblNumberOfIcons
            // 
            this.lblNumberOfIcons.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.lblNumberOfIcons.Location = new System.Drawing.Point(346, 0);
            this.lblNumberOfIcons.Name = "lblNumberOfIcons";
            this.lblNumberOfIcons.Size = new System.Drawing.Size(120, 24);
            this.lblNumberOfIcons.TabIndex = 13;
            this.lblNumberOfIcons.Text = "Number of icons in row:";
            // 
            // nudGroupRow
            // 
            this.nudGroupRow.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.nudGroupRow.Location = new System.Drawing.Point(670, 0);
            this.nudGroupRow.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.nudGroupRow.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudGroupRow.Name = "nudGroupRow";
            this.nudGroupRow.Size = new System.Drawing.Size(47, 20);
            this.nudGroupRow.TabIndex = 11;
            this.nudGroupRow.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudGroupRow.ValueChanged += new System.EventHandler(this.nudGroupRow_ValueChanged);
            // 
            // lblGroupRow
            // 
            this.lblGroupRow.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.lblGroupRow.Location = new System.Drawing.Point(560, 0);
            this.lblGroupRow.Name = "lblGroupRow";
            this.lblGroupRow.Size = new System.Drawing.Size(110, 24);
            this.lblGroupRow.TabIndex = 13;
            this.lblGroupRow.Text = "Group: icons in row:";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(70, 160);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(65, 24);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "Use";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnLoad
            // 
            this.btnLoad.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnLoad.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnLoad.Location = new System.Drawing.Point(140, 130);
            this.btnLoad.Name = "btnLoad";
            this.btnLoad.Size = new System.Drawing.Size(65, 23);
            this.btnLoad.TabIndex = 1;
            this.btnLoad.Text = "Load";
            this.btnLoad.Click += new System.EventHandler(this.btnLoad_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(140, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(65, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click_1);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left);
            this.btnSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSave.Location = new System.Drawing.Point(70, 130);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(65, 23);
            this.btnSave.TabIndex = 1;
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.pnlButtons);
            this.panel4.Controls.Add(this.pnlGroupDesignTableInner);
            this.panel4.Controls.Add(this.pnlListGroupsDesignTableInner);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(803, 220);
            this.panel4.TabIndex = 11;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblDesignTable);
            this.panel1.Controls.Add(this.pnlDesignTableInner);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(803, 584);
            this.panel1.TabIndex = 11;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.pnlCommandsDesignTableInner);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(815, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 584);
            this.panel2.TabIndex = 12;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Controls.Add(this.pnlProfNum);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 324);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(803, 250);
            this.panel3.TabIndex = 11;
            // 
            // splitter1
            // 
            this.splitter1.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(804, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(5, 584);
            this.splitter1.TabIndex = 9;
            this.splitter1.TabStop = false;
            // 
            // GlyphTableDesignForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(1024, 587);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel2);
            this.Name = "GlyphTableDesignForm";
            this.ShowInTaskbar = false;
            this.Text = "GlyphTableDesignForm";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nudNumberOfIcons)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudGroupRow)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		/// <summary>
		/// Serializes the design table as text: one command per line, each followed by a comma
		/// except the last, and two extra blank lines before each row that starts with a non-empty
		/// cell. Empty cells are skipped but still count toward the column position. With 2 per
		/// line and cells a, b, c the text is "a," then "b," then two blank lines then "c".
		/// </summary>
		private string FormatContent()
		{
			StringBuilder sb = new StringBuilder();

			int i=0;

			foreach(IconCommand command in glyphTableControl.Commands)
			{
				if (command!=null)
				{
					// The separator is written before an entry rather than after it, so the text
					// never ends with a comma.
					if (sb.Length!=0) {sb.Append(",");sb.Append(Environment.NewLine);
						// i is the column of the current cell; zero marks the first cell of a row,
						// which gets the extra blank lines.
						if (i== 0)
						{
							sb.Append(Environment.NewLine);
							sb.Append(Environment.NewLine);
						}
					}
					
					// Writes the help keyword without its first four characters; a keyword shorter
					// than four characters makes Substring throw.
					String val = command.HelpKeyword.Substring(4);
					
					sb.Append(val);
				}
				i++;
				// Counts null cells too, so rows stay aligned with the grid.
				i%=glyphTableControl.GlyphsPerLine;
			}

			return sb.ToString();
		}

        /// <summary>
        /// Opens the edit dialog for the previewed command; it does nothing while the preview is
        /// empty. The dialog's second argument says whether the command is a group.
        /// </summary>
        private void btnTooltip_Click(object sender, EventArgs e)
        {
            if (selectedCommandTableControl.Commands == null || selectedCommandTableControl.Commands.Length==0) return;
            // A fresh glyph is built around the previewed command for the dialog to edit.
            Glyph glyph = GlyphFactory.CreateInstance(selectedCommandTableControl.Commands[0]);
            EditCommandForm form = new EditCommandForm(glyph, (selectedCommandTableControl.Commands[0] is FakeUnionCommand));
            form.ShowInTaskbar = false;
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // For a group, the member list from the dialog is stored in the command, then the
                // group-list click handler rebuilds the group table from the clicked group.
                if (glyph.IconCommand is FakeUnionCommand)
                {
                    FakeUnionCommand fake = glyph.IconCommand as FakeUnionCommand;
                    fake.SetTypes(form.GroupCommands);
                    // The event arguments can be null because that handler reads only the list's
                    // clicked glyph.
                    listGroupsTableControl_MouseDown(sender , null);
                }
                // Repaints every grid so the edit shows wherever that command is drawn.
                selectedCommandTableControl.Refresh();
                commandsTableControl.Refresh();
                glyphTableControl.Refresh();
                groupTableControl.Refresh();
            }
        }

        /// <summary>
        /// Creates a group from the prototype named in the dialog and appends it to the group list.
        /// </summary>
        private void btnNewGroup_Click(object sender, EventArgs e)
        {
            EditCommandForm form = new EditCommandForm(null, true);
            form.ShowInTaskbar = false;
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // The prototype is looked up by the name typed in the dialog.
                Glyph glyph = GlyphFactory.CreateInstance(new FakeUnionPrototypeCommand(IconPrototypeManager.GetFakeUnionPrototype(form.CommnandName)));
                listGroupsTableControl.AddGlyph(glyph);
            }
        }

        /// <summary>
        /// Creates a basic command from the prototype named in the dialog and appends it to the
        /// commands table.
        /// </summary>
        private void btnNewCommand_Click(object sender, EventArgs e)
        {
            EditCommandForm form = new EditCommandForm(null, false);
            form.ShowInTaskbar = false;
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                Glyph glyph = GlyphFactory.CreateInstance(new PrototypeCommand(IconPrototypeManager.GetIconPrototype(form.CommnandName)));
                commandsTableControl.AddGlyph(glyph);
            }
        }

        /// <summary>
        /// Writes the group table back into the clicked group's member list, names joined by "#"
        /// with "_NewLine#" after each full row except at the end; filler commands are kept. With 2
        /// per line, A B C D becomes "A#B#_NewLine#C#D".
        /// </summary>
        private void UpdateGroupTypes()
        {
            if (listGroupsTableControl.GlyphClicked != null)
            {
                FakeUnionCommand fake = listGroupsTableControl.GlyphClicked.IconCommand as FakeUnionCommand;
                if (fake != null)
                {
                    StringBuilder sb = new StringBuilder();
                    int newLineCounter=0;
                    // Row length is the group table's current column count.
                    int newLine = this.groupTableControl.GlyphsPerLine;
                    IconCommand[] commands = this.groupTableControl.Commands;

                    for (int i = 0; i < commands.Length; i++)
                    {
                        sb.Append(commands[i].GetName());
                        if (i < commands.Length - 1) 
                        {
                            sb.Append("#");
                            newLineCounter++;
                            // The counter only advances when a separator is written, so no row
                            // break follows the last name.
                            if (newLineCounter == newLine)
                            {
                                sb.Append("_NewLine#");
                                newLineCounter = 0;
                            }
                        }
                    }
                    // Only a group command is updated; a clicked basic command leaves everything
                    // unchanged.
                    fake.SetTypes(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Handles a glyph dropped outside the commands table. The design table is checked first
        /// and always accepts; the group table accepts only while a group is chosen; anywhere else
        /// the glyph returns.
        /// </summary>
        private void commandsTableControl_DragOut(object sender, GlyphTableDesignForm.ExtendedGlyphTableControl.DragOutEventArgs e)
        {
            // Bounds.Contains tests whether the drop point, converted to the grid's coordinates,
            // falls within the grid.
            if (glyphTableControl.Bounds.Contains(
                glyphTableControl.PointToClient(e.MousePosition)))
            {
                // can always move to a design table
                glyphTableControl.AddGlyph(e.DraggedGlyph);
            }
            else if (groupTableControl.Bounds.Contains(
                 groupTableControl.PointToClient(e.MousePosition))
                 && isGroupChosen)
            {
                // can move also to group panel if the group is chosen
                groupTableControl.AddGlyph(e.DraggedGlyph);
                // comment instead of remove
                if (e.DraggedGlyph.IconCommand.GetName() == DefaultEmptyGroupCommand)
                    e.ReturnToOriginalPosition = true;
            }
            else
                e.ReturnToOriginalPosition = true;

        }

        /// <summary>
        /// Handles a glyph dropped outside the group table. A filler dropped back on the group
        /// table is marked to return; then the design table and the commands table may take the
        /// glyph, and any other spot returns it.
        /// </summary>
        private void groupTableControl_DragOut(object sender, GlyphTableDesignForm.ExtendedGlyphTableControl.DragOutEventArgs e)
        {
            // comments can copy and comment command above
            if (e.DraggedGlyph.IconCommand.GetName() == DefaultEmptyGroupCommand)
            {
                // Only the filler command gets this check; other glyphs dropped here fall through
                // to the final else.
                if (groupTableControl.Bounds.Contains(
                     groupTableControl.PointToClient(e.MousePosition)))
                    e.ReturnToOriginalPosition = true;
            }

            // allow moving to design table
            if (glyphTableControl.Bounds.Contains(
                glyphTableControl.PointToClient(e.MousePosition))) 
                glyphTableControl.AddGlyph(e.DraggedGlyph);
            // allow moving glyphs to commands table
            else if (commandsTableControl.Bounds.Contains(
                 commandsTableControl.PointToClient(e.MousePosition))) 
                commandsTableControl.AddGlyph(e.DraggedGlyph);
            else
                e.ReturnToOriginalPosition = true;
        }

        /// <summary>
        /// Handles a glyph dropped outside the design table. A basic glyph can go into the chosen
        /// group or back to the commands table. A group glyph dropped on the group list is removed
        /// from the design table and its list entry is uncommented. Any other drop puts it back.
        /// </summary>
        private void glyphTableControl_DragOut(object sender, GlyphTableDesignForm.ExtendedGlyphTableControl.DragOutEventArgs e)
        {
            // allow comments and baltie commands to move over a group table
            if (// somewhere on group table
                (groupTableControl.Bounds.Contains(
                 groupTableControl.PointToClient(e.MousePosition)))
                 &&
                 // draggend glyph is not a union glyph
                 !(e.DraggedGlyph is FakeUnionGlyph)
                 &&
                 // and a group has been chosen
                 (isGroupChosen)
            )
            {
                // The filler command is copied, not moved, so the design table keeps it.
                groupTableControl.AddGlyph(e.DraggedGlyph);
                // comment instead of remove
                if (e.DraggedGlyph.IconCommand.GetName() == DefaultEmptyGroupCommand)
                    e.ReturnToOriginalPosition=true;
            }
            // baltie commands allow moving to a commands table
            else if (
                (commandsTableControl.Bounds.Contains(
                 commandsTableControl.PointToClient(e.MousePosition))
                 )
                 &&
                 !(e.DraggedGlyph is FakeUnionGlyph)
                )

                    commandsTableControl.AddGlyph(e.DraggedGlyph);

            // allow removing commands from the table, and comment corresponding baltie commands in
            // group commands panel
                else if (

                      (listGroupsTableControl.Bounds.Contains(
                       listGroupsTableControl.PointToClient(e.MousePosition))) 
                      &&

                      // if the dragged command is a fake union
                      (e.DraggedGlyph is FakeUnionGlyph)
                      ) 
                { 
                    // Walks the group list row by row as in CommentUsedIcons, looking for entries
                    // with the dragged group's name.
                    IconCommandMatchSettings ss = new IconCommandMatchSettings(IconCommandMatchOptions.Name);
                    int line = 0;
                    int index = -1;

                    // index starts at -1 so the first step lands on column 0; it wraps to the next
                    // line at GlyphsPerLine.
                    for (int j = 0; j < listGroupsTableControl.Commands.Length; j++)
                    {
                        index++;
                        
                        if (index == listGroupsTableControl.GlyphsPerLine)
                        {
                            index = 0;
                            line++;
                        }
                        
                        // Five pixels into each cell reaches the glyph without touching borders.
                        Glyph cellGlyph = listGroupsTableControl.GetGlyphAt((index) * listGroupsTableControl.EditorGridWidth + 5 , (line) * listGroupsTableControl.EditorGridHeight+ 5);
                        if (cellGlyph != null)
                        {
                            if (e.DraggedGlyph.IconCommand.Matchs(cellGlyph.IconCommand , ss))
                            {
                                bool allow = true;
                                foreach (IconCommand com in glyphTableControl.Commands)
                                {
                                    // Another design-table copy of the same group keeps the mark;
                                    // the reference check ignores the glyph being removed.
                                    if ((com != null) && com.Matchs(cellGlyph.IconCommand, ss) && com != e.DraggedGlyph.IconCommand)
                                    {
                                        allow = false;
                                        break;
                                    }
                                }
                                // Uncommented means the group can be placed again.
                                if (allow == true) cellGlyph.IsCommented=false;
                            }
                        }
                    }                   
                    // Repaints so the changed marks show.
                    listGroupsTableControl.Refresh();
                }
                else e.ReturnToOriginalPosition = true; 
                
        }
        /// <summary>
        /// Handles a group dragged out of the group list: over the design table a copy is placed
        /// and the list entry is marked commented. The list never loses the group, because
        /// AllowDeletingAfterDragOut is false for it.
        /// </summary>
        private void listGroupsTableControl_DragOut(object sender, GlyphTableDesignForm.ExtendedGlyphTableControl.DragOutEventArgs e)
        {
            if (glyphTableControl.Bounds.Contains(
                glyphTableControl.PointToClient(e.MousePosition)))
            {
                // can move to the design table only a copy of the glyph (comments then are removed)
                Glyph g = e.DraggedGlyph.Clone();
                // The copy goes in uncommented, while the original shows it as used.
                g.IsCommented = false;
                glyphTableControl.AddGlyph(g);
                // Marked commented so the list shows the group as placed.
                e.DraggedGlyph.IsCommented = true;
                listGroupsTableControl.Refresh();
            }
            else
                e.ReturnToOriginalPosition = true;
        }

		/// <summary>
		/// Shows FormatContent in an editable text box. Pressing Update parses the text back into
		/// the design table, then rebuilds the available lists and the used marks.
		/// </summary>
		private void btnGenerateXML_Click(object sender, System.EventArgs e)
		{
			String val = FormatContent();
			// The temporary dialog is disposed after it closes.
			using(Form form = new Form())
			{
				form.Text = "Generated XML";
				form.ShowInTaskbar = false;
				RichTextBox tb = new RichTextBox();
				tb.Text = val;
				tb.Font = MELMEREN.XUtility.XFontUtility.CreateFont("Courier New" , 10);
				tb.Dock = DockStyle.Fill;
				
				Panel pnlButtons = new Panel();
				pnlButtons.Dock = DockStyle.Bottom;
				pnlButtons.Height = 30;
				
				Button btnRefresh = new Button();
				btnRefresh.Text = "Update";
				btnRefresh.Dock = DockStyle.Right;
				// The button's DialogResult closes the modal dialog with OK; closing it any other
				// way skips the update.
				btnRefresh.DialogResult = DialogResult.OK;
				pnlButtons.Controls.Add(btnRefresh);

				form.Controls.Add(tb);
				form.Controls.Add(pnlButtons);
				
				form.Size = new System.Drawing.Size(600,400);
				
				if (form.ShowDialog() == DialogResult.OK)
				{
                    try
                    {
                        String value = tb.Text;
                        // A parse failure throws before the design table changes, so the table
                        // stays as it was and the error is shown.
                        IconCommand[] commands = Template.CommandPlacementValue.CommandsFromString(value);
                        glyphTableControl.InitializeCells(commands);
                        // Must follow InitializeCells, because it reads the design table to hide
                        // used commands; CommentUsedIcons then needs the rebuilt group list.
                        UpdateListOfIcons();
                        CommentUsedIcons();
                    }
                    catch(Exception er)
                    {
                        HandledExceptionForm.ShowHandledException(er);
                    }
				}
			}
		}

		/// <summary>
		/// Closes with OK so the caller can read Commands and GlyphsPerLine.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Any profile chosen, by the user or by UpdateComboBox, reloads the design table through
		/// btnRefresh_Click.
		/// </summary>
		private void cbProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TemplateProxy proxy = cbProfiles.SelectedItem as TemplateProxy;
			if (proxy != null)
			{
                btnRefresh_Click(sender, e);
			}
		}

        /// <summary>
        /// Marks as commented each group in the list that also appears in the design table, and
        /// clears the mark on the others. It uses the same row-major pixel walk as above, skipping
        /// empty cells.
        /// </summary>
        private void CommentUsedIcons()
        {
            IconCommandMatchSettings ss = new IconCommandMatchSettings(IconCommandMatchOptions.Name);

            // With no group list yet there is nothing to mark.
            if (listGroupsTableControl.Commands == null) return;

            int line = 0;
            int index = -1;

            for (int j = 0; j < listGroupsTableControl.Commands.Length ; j++)
            {
                index++;

                if (index == listGroupsTableControl.GlyphsPerLine)
                {
                    index = 0;
                    line++;
                }

                Glyph cellGlyph = listGroupsTableControl.GetGlyphAt((index) * listGroupsTableControl.EditorGridWidth + 5, (line) * listGroupsTableControl.EditorGridHeight + 5);
                if (cellGlyph != null)
                {
                    bool comment = false;
                    foreach (IconCommand com in glyphTableControl.Commands)
                    {
                        if ((com != null) && com.Matchs(cellGlyph.IconCommand, ss))
                        {
                            comment = true;
                            break;
                        }
                    }
                    // Both branches run, so a mark left from an earlier layout is cleared.
                    if (comment== true) cellGlyph.IsCommented = true;
                    else cellGlyph.IsCommented = false;
                }
            }
            
        }

        /// <summary>
        /// Copies the clicked group into the design table and marks the list entry as used; it does
        /// nothing when no group is clicked.
        /// </summary>
        private void AddSelectedGroupGlyphs()
        {
            if (listGroupsTableControl.GlyphClicked == null) return;
            
            // A clone is placed so the list keeps its own glyph.
            Glyph glyph = listGroupsTableControl.GlyphClicked.Clone();
            listGroupsTableControl.GlyphClicked.IsCommented = true;
            listGroupsTableControl.Refresh();

            // The copy leaves design mode and is uncommented, unlike the list original.
            glyph.DesignMode = false;
            glyph.IsCommented = false;

            glyphTableControl.AddGlyph(glyph);
        }

        /// <summary>
        /// Selects the clicked group, shows it in the preview and, for a group command, rebuilds
        /// the group table from its member list. Row width n is the longest run of names between
        /// "_NewLine" markers. Shorter rows are padded with filler commands up to n. Example: A,
        /// _NewLine, B, C gives n = 2 and cells A, filler, B, C.
        /// </summary>
        private void listGroupsTableControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (listGroupsTableControl.GlyphClicked != null)
            {
                // Clears the previous group's Selected flag only when it is set, since XOR would
                // otherwise set it.
                if (groupSelected != null && (groupSelected.State & DrawGlyphState.Selected) == DrawGlyphState.Selected)
                    groupSelected.State ^= DrawGlyphState.Selected;

                Glyph glyph = listGroupsTableControl.GlyphClicked;
                groupSelected = glyph;
                glyph.State |= DrawGlyphState.Selected;
                // Every clicked entry, group or not, is shown in the preview.
                selectedCommandTableControl.InitializeCells(new IconCommand[] { glyph.IconCommand });

                FakeUnionCommand fake = glyph.IconCommand as FakeUnionCommand;
                if (fake == null)
                {
                    // no group options
                }
                else
                {
                    string[] commands = fake.Type;
                    FastArray<IconCommand> list = new FastArray<IconCommand>();
                    int n = 0;
                    int m = 0;

                    // First pass: m counts names in the current row; n keeps the longest row, and
                    // empty entries are ignored.
                    for (int i = 0; i < commands.Length; i++)
                    {
                        if ((commands[i] == null) || (commands[i].Length == 0)) continue;

                        if (commands[i] != "_NewLine") { m++; }
                        else
                        {
                            if (m > n) n = m;
                            m = 0;
                        }
                    }

                    // The last row has no trailing marker, so it is measured here.
                    if (m > n) n = m;
                    // A group with no member names gets a 3-column table.
                    if (n == 0) n = 3;

                    m = 0;
                    for (int i = 0; i < commands.Length; i++)
                    {
                        if ((commands[i] == null) || (commands[i].Length == 0)) continue;

                        if (commands[i] != "_NewLine")
                        {
                            list.Add(MELMEREN.Baltie4.IconCode.IconCode.FromName(commands[i], false));
                            m++;
                        }
                        else
                        {
                            // Pads the row just ended; the last row is never padded because no
                            // marker follows it.
                            for (int j = m; j < n; j++) list.Add(MELMEREN.Baltie4.IconCode.IconCode.FromName(DefaultEmptyGroupCommand, false));
                            m = 0;
                        }
                    }
                    // n is the column count, so each padded row fills exactly one grid line.
                    groupTableControl.InitializeCells(list.ToArray(), n);
                    listGroupsTableControl.Refresh();

                    // n must stay within the control's 1 to 30 range, which NumericUpDown
                    // enforces; when n matches the grid's columns the change handler does nothing
                    // more.
                    nudGroupRow.Value = n;
                    isGroupChosen = true;
                }
            }
        }

        /// <summary>
        /// Shows the clicked group member in the preview; the same pattern follows for the commands
        /// table and the design table.
        /// </summary>
        private void groupTableControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (groupTableControl.GlyphClicked != null)
            {
                Glyph glyph = groupTableControl.GlyphClicked;
                selectedCommandTableControl.InitializeCells(new IconCommand[] { glyph.IconCommand });
            }
        }

        private void commandsTableControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (commandsTableControl.GlyphClicked != null)
            {
                Glyph glyph = commandsTableControl.GlyphClicked;
                selectedCommandTableControl.InitializeCells(new IconCommand[] { glyph.IconCommand });
            }
        }

        private void glyphTableControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (glyphTableControl.GlyphClicked != null)
            {
                Glyph glyph = glyphTableControl.GlyphClicked;
                selectedCommandTableControl.InitializeCells(new IconCommand[] { glyph.IconCommand });
            }
        }

        /// <summary>
        /// Re-lays out the current design commands with the new column count; it also runs when
        /// btnRefresh_Click loads CommandsPerLine.
        /// </summary>
        private void nudNumberOfIcons_ValueChanged(object sender, System.EventArgs e)
        {
            // The comparison avoids a second layout when the grid already has this width.
            if (nudNumberOfIcons.Value != glyphTableControl.GlyphsPerLine) glyphTableControl.InitializeCells(glyphTableControl.Commands, (int)nudNumberOfIcons.Value);
        }

        /// <summary>
        /// Re-lays out the group table and writes the new row breaks into the clicked group's
        /// member list.
        /// </summary>
        private void nudGroupRow_ValueChanged(object sender, EventArgs e)
        {
            if (nudGroupRow.Value != groupTableControl.GlyphsPerLine)
            {
                groupTableControl.InitializeCells(groupTableControl.Commands, (int)nudGroupRow.Value);
                UpdateGroupTypes();
            }
        }

        /// <summary>
        /// Writes the group table back into the clicked group and into its FakeUnion element in
        /// IconPrototypes.xml. Filler cells are left out of the text but still count toward the row
        /// length, so row breaks stay where the rows were.
        /// </summary>
        private void btnSaveGroup_Click(object sender, EventArgs e)
        {
            Glyph fake = listGroupsTableControl.GlyphClicked;
            if (fake != null)
            {
                // The two built-in group glyph types listed here are never saved.
                if ((fake is MoreBaltie2DCommandsFakeUnionGlyph) || (fake is MoreBaltie3DCommandsFakeUnionGlyph)) return;

                string prototypePath;
                string path = Application.StartupPath + TemplatesPath + "IconPrototypes.xml";
                // The file dialog only picks a path; the file is loaded below, so it must already
                // exist and hold XML.
                if (File.Exists(path)) prototypePath = path;
                else
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Title = "Choose IconPrototypes.xml file.";
                    if (dialog.ShowDialog() == DialogResult.OK)
                        prototypePath = dialog.FileName;
                    else return;
                }

                int newLineCounter = 0;
                int newLine = (int)nudGroupRow.Value;
                StringBuilder sb = new StringBuilder();

                IconCommand[] commands = groupTableControl.Commands;

                // With 2 per line, A, filler, B, C becomes "A#_NewLine#B#C": the filler completes
                // the first row and adds a break, but its name is left out.
                for (int i = 0; i < commands.Length; i++)
                {
                    string name = commands[i].GetName();
                    // The filler is counted toward the row but not written.
                    if (name == DefaultEmptyGroupCommand)
                    {
                        newLineCounter++;
                        if (newLineCounter == newLine)
                        {
                            sb.Append("_NewLine#");
                            newLineCounter = 0;
                        }
                        continue;
                    }
                    sb.Append(name);
                    if (i < commands.Length - 1)
                    {
                        sb.Append("#");
                        newLineCounter++;
                        if (newLineCounter == newLine)
                        {
                            sb.Append("_NewLine#");
                            newLineCounter = 0;
                        }
                    }
                }

                (fake.IconCommand as FakeUnionCommand).SetTypes(sb.ToString());

                // Only FakeUnion elements whose PrototypeName matches the group, ignoring case,
                // and that already carry CommandNames are changed; no element is added.
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(prototypePath);

                XmlNodeList unionGroups = xml.GetElementsByTagName("FakeUnion");

                foreach (XmlNode group in unionGroups)
                {
                    if ((group.Attributes["PrototypeName"] != null) &&
                        (string.Compare(group.Attributes["PrototypeName"].Value, fake.IconCommand.GetName(), true, System.Globalization.CultureInfo.InvariantCulture) == 0) &&
                        (group.Attributes["CommandNames"] != null)
                       )
                    {
                        group.Attributes["CommandNames"].Value = sb.ToString();
                    }
                }

                // Overwrites the prototype file in place.
                xml.Save(prototypePath);
            }
        }

        /// <summary>
        /// Writes FormatContent to the chosen file; File.Create replaces any existing file.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            FileDialog dialog = new SaveFileDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                using (FileStream stream = File.Create(dialog.FileName))
                {
                    StreamWriter writer = new StreamWriter(stream);
                    writer.Write(FormatContent());
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Writes the design table into the selected placement of a template file. The folder comes
        /// from the template name: "Console", then "Windows" as "AppWindows"; otherwise "Baltie" or
        /// "App" followed by the category. A Baltie template of category C uses
        /// BaltieC\Template.config.
        /// </summary>
        private void btnSaveToTemplate_Click(object sender, EventArgs e)
        {
            TemplateProxy proxy = cbProfiles.SelectedItem as TemplateProxy;
            if (proxy != null)
            {
                string filePath = Application.StartupPath + TemplatesPath;
                if (proxy.Template.Name.Contains("Console"))
                    filePath += "Console";
                else
                    if (proxy.Template.Name.Contains("Windows"))
                    filePath += "AppWindows";
                else
                {
                    if (proxy.Template.Name.Contains("Baltie"))
                        filePath += "Baltie";
                    else
                        filePath += "App";
                    filePath += proxy.Template.Category;
                }
                filePath += "\\Template.config";

                string path;
                // When that file is missing the user picks one; the dialog only supplies a path,
                // so the file must already exist and hold XML.
                if (File.Exists(filePath)) path = filePath;
                else
                {
                    FileDialog dialog = new SaveFileDialog();
                    dialog.Title = "Choose template file for current category";
                    if (dialog.ShowDialog() == DialogResult.OK)
                        path = dialog.FileName;
                    else return;
                }
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(path);

                XmlNodeList commandPlacementValue = xml.GetElementsByTagName("CommandPlacementValue");
                foreach (XmlNode placement in commandPlacementValue)
                {
                    // Every placement element with the same Identifier is updated, and only
                    // attributes that already exist are written.
                    if (placement.Attributes["Identifier"] != null && placement.Attributes["Identifier"].Value == proxy.Placement.Identifier)
                    {
                        if (placement.Attributes["CommandsPerLine"] != null)
                        {
                            placement.Attributes["CommandsPerLine"].Value = ((int)nudNumberOfIcons.Value).ToString();
                        }
                        if (placement.Attributes["CommandNames"] != null)
                        {
                            placement.Attributes["CommandNames"].Value = FormatContent();
                        }
                    }
                }
                // Saves over the template file in place.
                xml.Save(path);
            }
        }

        /// <summary>
        /// Loads a text file in the FormatContent format into the design table, then rebuilds the
        /// lists and used marks in the same order as the Generate XML update.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            FileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                using (FileStream stream = File.OpenRead(dialog.FileName))
                {
                    StreamReader reader = new StreamReader(stream);
                    string value = reader.ReadToEnd();
                    IconCommand[] commands = Template.CommandPlacementValue.CommandsFromString(value);
                    glyphTableControl.InitializeCells(commands);
                    UpdateListOfIcons();
                    CommentUsedIcons();
                }
            }
        }

        /// <summary>
        /// Reloads the selected placement from its template file, using the same folder rules as
        /// btnSaveToTemplate_Click, then clears the group selection and rebuilds the lists. The
        /// reset and rebuild also run when no profile is selected.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            TemplateProxy proxy = cbProfiles.SelectedItem as TemplateProxy;
            if (proxy != null)
            {

                    string filePath = Application.StartupPath + TemplatesPath;
                    if (proxy.Template.Name.Contains("Console"))
                        filePath += "Console";
                    else
                        if (proxy.Template.Name.Contains("Windows"))
                        filePath += "AppWindows";
                    else
                    {
                        if (proxy.Template.Name.Contains("Baltie"))
                            filePath += "Baltie";
                        else
                            filePath += "App";
                        filePath += proxy.Template.Category;
                    }
                    filePath += "\\Template.config";

                string path;
                if (File.Exists(filePath)) path = filePath;
                else
                {
                    // Here an open dialog is used, since the file is only read.
                    FileDialog dialog = new OpenFileDialog();
                    dialog.Title = "Choose template file for current category";
                    if (dialog.ShowDialog() == DialogResult.OK)
                        path = dialog.FileName;
                    else return;
                }
                XmlDocument xml = new XmlDocument();
                xml.XmlResolver = null;
                xml.Load(path);

                XmlNodeList commandPlacementValue = xml.GetElementsByTagName("CommandPlacementValue");
                foreach (XmlNode placement in commandPlacementValue)
                {
                    if (placement.Attributes["Identifier"] != null && placement.Attributes["Identifier"].Value == proxy.Placement.Identifier)
                    {
                        if (placement.Attributes["CommandsPerLine"] != null)
                        {
                            int number;
                            int.TryParse(placement.Attributes["CommandsPerLine"].Value, out number);
                            // The column count is set before the commands are loaded, and the
                            // change re-lays out the current design commands first.
                            nudNumberOfIcons.Value = number;
                        }
                        if (placement.Attributes["CommandNames"] != null)
                        {
                            // The placement's command text is parsed into the design table,
                            // replacing what was there.
                            IconCommand[] commands = Template.CommandPlacementValue.CommandsFromString(placement.Attributes["CommandNames"].Value);
                            glyphTableControl.InitializeCells(commands);
                            glyphTableControl.Refresh();
                        }
                    }
                }
                
            }
                
            // The cast picks the IconCommand[] overload, so null clears the group table and the
            // preview.
            groupTableControl.InitializeCells((IconCommand[])null);
            selectedCommandTableControl.InitializeCells((IconCommand[])null);
            // No group is chosen after a reload, so drops into the group table are refused until
            // one is clicked.
            isGroupChosen = false;
            
            // Runs after the design table is loaded so commands already placed are hidden from the
            // available list.
            UpdateListOfIcons();

            CommentUsedIcons();
        }

        private void btnCancel_Click_1(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Recomputes the column count from the new width; with a 40-pixel grid, a width of 200
        /// gives 5 columns.
        /// </summary>
        private void commandsTableControl_SizeChanged(object sender, EventArgs e)
        {
            commandsTableControl.InitializeCells(commandsTableControl.Commands, commandsTableControl.Width / commandsTableControl.EditorGridWidth);
        }

    }
}
