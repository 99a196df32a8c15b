namespace MELMEREN.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Reflection;
    using System.Windows.Forms;

    using MELMEREN.Localization;
    using MELMEREN.Win32;
    using MELMEREN.Windows.Forms.MenuManagement;
    using MELMEREN.Windows.Forms.UICommandManagement;
    using MELMEREN.XUtility;

    /// <summary>
    /// Structured document editor Windows control.
    /// </summary>
    [
    ToolboxItem(false)
    ]
    public abstract class StructureControl : ScrollableControl
    {
        #region Nonpublic constants
        private const int MinimumLinkLineNodeHeight = 9;
        private const int ScrollFactor = 10;
        #endregion

        #region Nonpublic fields
        private Timer highlightTurnOffTimer;
        private PredicateContainer uiPredicates;
        private ActionContainer uiActions;
        private UICommandContainer uiCommands;
        private ActionProviderCascade uiActionsCascade;
        private IImageListProvider contextMenuIcons;
        private TemplateContextMenu contextMenu;
        private MenuTemplate contextMenuTemplate;
        private MouseHandlingFlags mouseHandlingFlags;
        private IStructureController controller;
        private int windowBaseX = 325;
        private int windowBaseY;
        private IDataEditor activeDataEditor;
        private int left_right_moving_top;
        private int left_right_moving_height;
        private EventHandler structureControl_ClassBroadcast_Handler;
        private EventHandler UndoRedoFocusLostHandler_handler;
        private MouseCaptureData mouseCapture = default(MouseCaptureData);
        private StructureCursor highlightedTree = StructureCursor.Empty;
        #endregion

        #region Nonpublic types

        /// <summary>
        /// Mouse capture information.
        /// </summary>
        private struct MouseCaptureData
        {
            /// <summary>
            /// Is capturing activity going now?
            /// </summary>
            public bool inUse;

            /// <summary>
            /// Node touched when mouse button has been pressed down.
            /// </summary>
            public StructureCursor nodeTouched;

            /// <summary>
            /// Relative position of the mouse right after pressing it.
            /// </summary>
            public int relTouchX;

            /// <summary>
            /// Relative position of the mouse right after pressing it.
            /// </summary>
            public int relTouchY;

            /// <summary>
            /// Relative position of the mouse right after pressing it relative
            /// to the node with pinning (0, 0).
            /// </summary>
            public int relNodeX;

            /// <summary>
            /// Relative position of the mouse right after pressing it relative
            /// to the node with pinning (0, 0).
            /// </summary>
            public int relNodeY;

            /// <summary>
            /// Has the node actually been selected before pressing the mouse button?
            /// </summary>
            public bool selNodeTouched;

            /// <summary>
            /// Has the editor closed while mouse button has been pressed down?
            /// </summary>
            public bool editorClosed;

            /// <summary>
            /// Minimum distance of a pointed point from the top of a link line.
            /// </summary>
            public int minVerticalOffset;
        }

        /// <summary>
        /// Mouse handling flags.
        /// </summary>
        [Flags]
        protected enum MouseHandlingFlags
        {
            /// <summary>
            /// No flags.
            /// </summary>
            None                            = 0,

            /// <summary>
            /// The minimum mouse drag threshold has been reached at least once
            /// during one mouse button press.
            /// </summary>
            MoveDetectThresholdReached      = 0x0001,

            /// <summary>
            /// The mouse button has been pressed while another input device had
            /// a focus (e.g. keyboard focus).
            /// </summary>
            NonFocusedMouseDown             = 0x0002
        }

        /// <summary>
        /// Structure control command.
        /// </summary>
        public enum Command
        {
            /// <summary>
            /// Locate node (doesn't scroll if it's already seen).
            /// </summary>
            Locate,

            /// <summary>
            /// Select neighbouring node left from the current one.
            /// </summary>
            GoToLeft,

            /// <summary>
            /// Select neighbouring node right from the current one.
            /// </summary>
            GoToRight,

            /// <summary>
            /// Select neighbouring node upper from the current one.
            /// </summary>
            GoToUp,

            /// <summary>
            /// Select neighbouring node lower from the current one.
            /// </summary>
            GoToDown,

            /// <summary>
            /// Go to higher structure level (to the parent node).
            /// </summary>
            GoToParent,

            /// <summary>
            /// Move the node left (swap with another).
            /// </summary>
            MoveToLeft,

            /// <summary>
            /// Move the node right (swap with another).
            /// </summary>
            MoveToRight,

            /// <summary>
            /// Move the node upward (on a link line).
            /// </summary>
            MoveUpward,

            /// <summary>
            /// Move the node downward (on a link line).
            /// </summary>
            MoveDownward,

            /// <summary>
            /// Start or return to editing interface (editing interface depends
            /// on the caret position).
            /// </summary>
            StartEditing,

            /// <summary>
            /// Save any application-visible changes without closing the
            /// editor nor the caret.
            /// </summary>
            ConfirmEditing,

            /// <summary>
            /// Save any application-visible changes without closing the
            /// editor nor the caret, if it is modified.
            /// </summary>
            ConfirmEditingIfModified,

            /// <summary>
            /// Cancel any changes after some data editor has been opened.
            /// </summary>
            CancelEditing,

            /// <summary>
            /// Create and edit a new node to the left.
            /// </summary>
            InsertLeft,

            /// <summary>
            /// Create and edit a new node to the right.
            /// </summary>
            InsertRight,

            /// <summary>
            /// Create and edit a new node above.
            /// </summary>
            InsertAbove,

            /// <summary>
            /// Create and edit a new node below.
            /// </summary>
            InsertBelow,

            /// <summary>
            /// Delete tree including its root node.
            /// </summary>
            DeleteTree,

            /// <summary>
            /// Delete the node and its children moves up.
            /// </summary>
            DeleteNode,

            /// <summary>
            /// Paste tree after editing to the left.
            /// </summary>
            PasteLeft,

            /// <summary>
            /// Paste tree after editing to the right.
            /// </summary>
            PasteRight,

            /// <summary>
            /// Paste tree after editing above.
            /// </summary>
            PasteAbove,

            /// <summary>
            /// Paste tree after editing below.
            /// </summary>
            PasteBelow,

            /// <summary>
            /// Copy selected tree to clipboard.
            /// </summary>
            Copy,

            /// <summary>
            /// Move selected tree to clipboard.
            /// </summary>
            Cut,

            /// <summary>
            /// Scroll window left a little.
            /// </summary>
            ScrollLeft,

            /// <summary>
            /// Scroll window right a little.
            /// </summary>
            ScrollRight,

            /// <summary>
            /// Scroll window left a lot.
            /// </summary>
            ScrollPageLeft,

            /// <summary>
            /// Scroll window right a lot.
            /// </summary>
            ScrollPageRight,

            /// <summary>
            /// Scroll window to the leftmost position.
            /// </summary>
            ScrollAbsLeft,

            /// <summary>
            /// Scroll window to the rightmost position.
            /// </summary>
            ScrollAbsRight,

            /// <summary>
            /// Scroll window up a little.
            /// </summary>
            ScrollUp,

            /// <summary>
            /// Scroll window down a little.
            /// </summary>
            ScrollDown,

            /// <summary>
            /// Scroll window up a lot.
            /// </summary>
            ScrollPageUp,

            /// <summary>
            /// Scroll window down a lot.
            /// </summary>
            ScrollPageDown,

            /// <summary>
            /// Scroll window to the highest position.
            /// </summary>
            ScrollAbsTop,

            /// <summary>
            /// Scroll window to the lowest position.
            /// Note: This can lead to scrolling the root branch above
            /// the control's area.
            /// </summary>
            ScrollAbsBottom,

            /// <summary>
            /// For each node recalculates its extent and placement inside
            /// its parent branch. (Starts at the root and
            /// forgets any optimizations.)
            /// </summary>
            RemeasureAll
        }

        /// <summary>
        /// Node data editor common interface.
        /// </summary>
        public interface IDataEditor
        {
            /// <summary>
            /// Update provider for UI actions that implement the editing process.
            /// </summary>
            IActionProvider UIActions
            {
                get;
            }

            /// <summary>
            /// The currently edited node.
            /// </summary>
            StructureNode Node
            {
                get;
            }

            /// <summary>
            /// Did the user modifiy the content or should we regard it as unmodified?
            /// </summary>
            bool Modified
            {
                get;
            }

            /// <summary>
            /// Did the user defined not to accept the node (e.g. blank contents 
            /// of edit controls)?
            /// </summary>
            bool Empty
            {
                get;
            }

            /// <summary>
            /// Save modified contents of the node.
            /// </summary>
            void ApplyChanges();

            /// <summary>
            /// Release all platform resources that the data editor holds.
            /// </summary>
            void CloseAndFree();

            /// <summary>
            /// Get the coordinates of the occupied position.
            /// </summary>
            /// <param name="location">Will receive the location.</param>
            /// <returns>true if the location is available; false if the result should be ignored.</returns>
            bool GetLocation(out Rectangle location);

            /// <summary>
            /// The origin offesets have changed before any BasicStructureControl rendering.
            /// </summary>
            /// <param name="dx">Change by the X axis.</param>
            /// <param name="dy">Change by the Y axis.</param>
            void OnParentScroll(int dx, int dy);

            /// <summary>
            /// The mouse button has been clicked at the node by which this editor was
            /// opened.
            /// </summary>
            /// <param name="relNodeX">Relative position of the mouse inside the node (X axis).</param>
            /// <param name="relNodeY">Relative position of the mouse inside the node (Y axis).</param>
            void OnNodeClicked(int relNodeX, int relNodeY);

            /// <summary>
            /// The editor has been closed.
            /// The owner of the editor didn't do anything with it but closing its UI
            /// interface.
            /// </summary>
            event EventHandler Closed;

            /// <summary>
            /// The editor has changed its location.
            /// The event may be sent with higher or lower frequency than the location actually changes.
            /// </summary>
            event EventHandler Relocated;
        }
        #endregion

        #region Nonpublic events
        /// <summary>
        /// Represents a message whose handling requires that all of class-level
        /// sinks are updated.
        /// </summary>
        protected class ClassBroadcastUpdateArgs : EventArgs
        {
            /// <summary>
            /// The structure cluster that has been updated.
            /// </summary>
            private StructureNode rootNode;

            /// <summary>
            /// Constructs eventing data for the message.
            /// </summary>
            /// <param name="rootNode">The structure cluster root.
            /// </param>
            public ClassBroadcastUpdateArgs(StructureNode rootNode)
            {
                this.rootNode = rootNode;
            }

            /// <summary>
            /// The structure cluster that has been updated.
            /// </summary>
            public StructureNode RootNode
            {
                get
                {
                    return rootNode;
                }
            }
        }

        /// <summary>
        /// Class-level message sent to all instances of the control.
        /// </summary>
        private static event EventHandler ClassBroadcast;
        #endregion

        #region Instance management
        /// <summary>
        /// Initializes the StructureControl instance.
        /// </summary>
        public StructureControl()
        {
            // Double buffering and painting everything in WM_PAINT avoid flicker, since OnPaint
            // redraws the whole tree.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            ScrollBars.AutoHide = true;
            structureControl_ClassBroadcast_Handler = new EventHandler(structureControl_ClassBroadcast);
            // Every instance subscribes to the static broadcast. Dispose unsubscribes with the
            // same handler object, or the static event would keep the control alive.
            StructureControl.ClassBroadcast += structureControl_ClassBroadcast_Handler;
            UndoRedoFocusLostHandler_handler = new EventHandler(UndoRedoFocusLostHandler);
            UpdateScrollBars();

            this.highlightTurnOffTimer = new Timer();
            // The copy highlight lasts one second.
            this.highlightTurnOffTimer.Interval = 1000;
            this.highlightTurnOffTimer.Tick += new EventHandler(this.highlightTurnOffTimer_Tick);
        }

        /// <summary>
        /// Releases all resources.
        /// </summary>
        /// <param name="disposing">True to destruct managed objects.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Pending edits are saved before disposal, while the document and editor still
                // exist.
                this.ProcessCommand(Command.ConfirmEditingIfModified);
                // Clearing the document unsubscribes from its events, so a document that lives
                // on neither keeps this control alive nor calls into it.
                this.Document = null;

                this.RecycleContextMenu();
                if (uiActionsCascade != null)
                {
                    uiActionsCascade.Dispose();
                    uiActionsCascade = null;
                }
                if (uiCommands != null)
                {
                    uiCommands.Dispose();
                    uiCommands = null;
                }
                if (uiActions != null)
                {
                    uiActions.Dispose();
                    uiActions = null;
                }
                if (uiPredicates != null)
                {
                    uiPredicates.Dispose();
                    uiPredicates = null;
                }

                // The Tick handler is removed and the timer set to null. The timer null checks in
                // SetHighlightedTree and Tick rely on this.
                this.highlightTurnOffTimer.Tick -= new EventHandler(this.highlightTurnOffTimer_Tick);
                this.highlightTurnOffTimer.Dispose();
                this.highlightTurnOffTimer = null;

                StructureControl.ClassBroadcast -= structureControl_ClassBroadcast_Handler;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Controller factory.
        /// </summary>
        /// <param name="document">Document object.</param>
        /// <param name="undoRedoBufferController">Undo/Redo buffer controller.</param>
        /// <returns>Created controller instance.</returns>
        protected virtual IStructureController CreateController(StructureDocument document, IStructureUndoRedoBufferController undoRedoBufferController)
        {
            return new DefaultStructureController(document, undoRedoBufferController);
        }
        #endregion

        #region Presentation properties
        /// <summary>
        /// Hide scroll bars, when not needed?
        /// </summary>
        [
        DefaultValue(false),
        Category("Appearance")
        ]
        public new bool AutoHideScrollBars
        {
            set
            {
                base.AutoHideScrollBars = value;
            }

            get
            {
                return base.AutoHideScrollBars;
            }
        }

        /// <summary>
        /// Use bufferred drawing.
        /// </summary>
        [
        DefaultValue(true)
        ]
        public bool FlickerFree
        {
            get
            {
                return GetStyle(ControlStyles.DoubleBuffer);
            }
            set
            {
                SetStyle(ControlStyles.DoubleBuffer, value);
            }
        }
        #endregion

        #region Core properties

        /// <summary>
        /// Edited document.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public StructureDocument Document
        {
            get
            {
                if (controller == null)
                {
                    return null;
                }

                return controller.Document;
            }
            set
            {
                SetDocument(value, null);
            }
        }

        /// <summary>
        /// Controller of the edited document.
        /// </summary>
        public IStructureController Controller
        {
            get
            {
                return controller;
            }
        }

        /// <summary>
        /// Assign a new document to manage.
        /// </summary>
        /// <param name="value">A new document. Null is allowed.</param>
        /// <param name="undoRedoBufferController">An Undo/Redo changes buffer. The value
        /// can be null of should be an instance specific for the <paramref name="value" />.
        /// </param>
        public void SetDocument(StructureDocument value, IStructureUndoRedoBufferController undoRedoBufferController)
        {
            // An undo buffer belongs to a particular document, so one without a document is
            // rejected.
            if (value == null && undoRedoBufferController != null)
            {
                throw new ArgumentException("It is invalid to assign undo/redo buffer without any document specified.", "undoRedoBufferController");
            }

            StructureDocument oldDoc = controller != null ? controller.Document : null;
            if (value != oldDoc)
            {
                // We need to cancel editing now. We would cancel it when
                // disposing DataEditor instance, but this would be after
                // we had assigned a new document.
                ProcessCommand(Command.CancelEditing);

                // Fire event before changing anything.
                FireDocumentChanging(EventArgs.Empty);

                // Attach a new document and create controller for it.
                IStructureController newController;
                if (value != null)
                {
                    newController = CreateController(value, undoRedoBufferController);
                    if (newController == null)
                    {
                        throw new InvalidOperationException("StructureControl did not created any controller for the document.");
                    }
                    // The controller's document is used from here on, so all subscriptions go to
                    // the object the controller actually manages.
                    value = newController.Document;
                }
                else
                {
                    newController = null;
                }

                // Register events from the document.
                StructureDocumentNodesInsertedHandler nodesInserted = new StructureDocumentNodesInsertedHandler(document_NodesInserted);
                StructureDocumentNodesDeletingHandler nodesDeleting = new StructureDocumentNodesDeletingHandler(document_NodesDeleting);
                StructureDocumentNodeChangeHandler nodeBranchSizeChanged = new StructureDocumentNodeChangeHandler(document_NodeBranchSizeChanged);
                StructureDocumentNodePlacementChangeHandler nodePlacementChanging = new StructureDocumentNodePlacementChangeHandler(document_NodePlacementChanging);
                StructureDocumentNodePlacementChangeHandler nodePlacementChanged = new StructureDocumentNodePlacementChangeHandler(document_NodePlacementChanged);
                StructureDocumentNodeDataChangeHandler nodeDataChanged = new StructureDocumentNodeDataChangeHandler(document_NodeDataChanged);
                StructureDocumentNodeChangeHandler nodeDataRepaintRequest = new StructureDocumentNodeChangeHandler(document_NodeDataRepaintRequest);
                StructureDocumentSelectionChangeHandler selectionChanged = new StructureDocumentSelectionChangeHandler(document_SelectionChanged);
                EventHandler measuringChanged = new EventHandler(structureMeasuringController_Changed);

                if (oldDoc != null)
                {
                    oldDoc.NodesInserted -= nodesInserted;
                    oldDoc.NodesDeleting -= nodesDeleting;
                    oldDoc.NodeBranchSizeChanged -= nodeBranchSizeChanged;
                    oldDoc.NodePlacementChanging -= nodePlacementChanging;
                    oldDoc.NodePlacementChanged -= nodePlacementChanged;
                    oldDoc.NodeDataChanged -= nodeDataChanged;
                    oldDoc.NodeDataRepaintRequest -= nodeDataRepaintRequest;
                    // NodeDataModified shares the repaint handler, so it is subscribed and
                    // unsubscribed together with NodeDataRepaintRequest.
                    oldDoc.NodeDataModified -= nodeDataRepaintRequest;
                    oldDoc.SelectionChanged -= selectionChanged;
                    IStructureMeasuringController oldMeasuringController = oldDoc.MeasuringController;
                    if (oldMeasuringController != null)
                    {
                        oldMeasuringController.Changed -= measuringChanged;
                    }
                }

                controller = newController;

                if (value != null)
                {
                    value.NodesInserted += nodesInserted;
                    value.NodesDeleting += nodesDeleting;
                    value.NodeBranchSizeChanged += nodeBranchSizeChanged;
                    value.NodePlacementChanging += nodePlacementChanging;
                    value.NodePlacementChanged += nodePlacementChanged;
                    value.NodeDataChanged += nodeDataChanged;
                    value.NodeDataRepaintRequest += nodeDataRepaintRequest;
                    value.NodeDataModified += nodeDataRepaintRequest;
                    value.SelectionChanged += selectionChanged;
                    IStructureMeasuringController newMeasuringController = value.MeasuringController;
                    if (newMeasuringController != null)
                    {
                        newMeasuringController.Changed += measuringChanged;
                    }
                }

                // Fire events after changing properties.
                FireDocumentChanged(EventArgs.Empty);
                FireControllerChanged(EventArgs.Empty);

                // Initialize parameters of a new document.
                if (value != null)
                {
                    StructureNode topNode;
                    int middleWidth;
                    using (value.SyncLock.AcquireReader())
                    {
                        topNode = value.RootNode;
                        using (topNode.SyncLock.AcquireReader())
                        using (topNode.Placement.SyncLock.AcquireReader())
                        {
                            // The root branch is centred horizontally when it fits. Example: a 700
                            // px client and a 300 px branch give 200.
                            middleWidth = (ClientSize.Width - topNode.Placement.BranchWidth) / 2;
                            if (middleWidth < 0)
                            {
                                middleWidth = 0;
                            }
                            Invalidate();
                            // The origin is offset by BranchLeft so the branch's left edge, not
                            // its pin, lands at the centred x.
                            SetRoughWindowBaseXY(middleWidth - topNode.Placement.BranchLeft, 0);
                            UpdateScrollBars();
                        }
                    }
                    BackColor = Color.FromKnownColor(KnownColor.Window);
                }
                else
                {
                    BackColor = Color.FromKnownColor(KnownColor.Control);
                    UpdateScrollBars();
                }
            }
        }
        #endregion

        #region Controller-oriented properties

        /// <summary>
        /// User-defined context menu items.
        /// </summary>
        public MenuTemplate CustomContextMenuItems
        {
            get
            {
                return customContextMenuItems;
            }
        }
        private MenuTemplate customContextMenuItems = new MenuTemplate();

        /// <summary>
        /// Icons used by the editing system, e.g. for the context menu.
        /// </summary>
        [
        Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public IImageListProvider ContextMenuIcons
        {
            get
            {
                return contextMenuIcons;
            }
            set
            {
                if (value != contextMenuIcons)
                {
                    contextMenuIcons = value;

                    this.RecycleContextMenu();
                }
            }
        }

        /// <summary>
        /// Bool providers used in the UI.
        /// </summary>
        public IPredicateProvider UIPredicates
        {
            get
            {
                if (uiPredicates == null)
                {
                    uiPredicates = new PredicateContainer();
                    this.InitializeUIPredicates(uiPredicates);
                }
                return uiPredicates;
            }
        }

        /// <summary>
        /// Action providers used in the UI.
        /// </summary>
        public IActionProvider UIActions
        {
            get
            {
                if (uiActions == null)
                {
                    uiActions = new ActionContainer();
                    this.InitializeUIActions(uiActions);
                }
                if (uiActionsCascade == null)
                {
                    uiActionsCascade = new ActionProviderCascade();
                    uiActionsCascade.Primary = (activeDataEditor != null ? activeDataEditor.UIActions : null);
                    uiActionsCascade.Secondary = uiActions;
                }                
                return uiActionsCascade;
            }
        }

        /// <summary>
        /// User interface commands available.
        /// </summary>
        public IUICommandProvider UICommands
        {
            get
            {
                if (uiCommands == null)
                {
                    uiCommands = new UICommandContainer();
                    this.InitializeUICommands(uiCommands);
                }
                return uiCommands;
            }
        }
        #endregion

        #region Positioning properties

        /// <summary>
        /// Window window coordinates for pinning of the root node in X axis.
        /// Increasing the value moves the whole tree right.
        /// </summary>
        [
        DefaultValue(325)
        ]
        public int WindowBaseX
        {
            get
            {
                return windowBaseX;
            }
            set
            {
                SetWindowBaseXY(value, windowBaseY);
            }
        }

        /// <summary>
        /// Window window coordinates for pinning of the root node in Y axis.
        /// Increasing the value moves the whole tree down.
        /// </summary>
        [
        DefaultValue(0)
        ]
        public int WindowBaseY
        {
            get
            {
                return windowBaseY;
            }
            set
            {
                SetWindowBaseXY(windowBaseX, value);
            }
        }

        /// <summary>
        /// Window window coordinates for pinning of the root node in both the axis.
        /// Increasing values move the whole tree right and down.
        /// </summary>
        /// <param name="newWindowBaseX">New horizontal value.</param>
        /// <param name="newWindowBaseY">New vertical value.</param>
        public void SetWindowBaseXY(
            int newWindowBaseX,
            int newWindowBaseY)
        {
            if (SetRoughWindowBaseXY(newWindowBaseX, newWindowBaseY))
            {
                UpdateScrollBars();
            }
        }

        /// <summary>
        /// Moves the origin of the tree without updating the scroll bars.
        /// The tree can never be moved below the top of the window.
        /// </summary>
        /// <param name="newWindowBaseX">New horizontal value.</param>
        /// <param name="newWindowBaseY">New vertical value.</param>
        /// <returns>True if the origin has changed.</returns>
        private bool SetRoughWindowBaseXY(int newWindowBaseX, int newWindowBaseY)
        {
            // The tree may never be pushed below the top edge, so a positive vertical origin is
            // clamped to 0. The horizontal origin is not limited.
            if (newWindowBaseY > 0)
            {
                newWindowBaseY = 0;
            }
            // The deltas are taken before the fields change. ScrollWindowEx, the open editor and
            // OnScroll all need the relative move, not the new absolute origin.
            int dx = newWindowBaseX - windowBaseX;
            int dy = newWindowBaseY - windowBaseY;
            if (dx != 0 || dy != 0)
            {
                windowBaseX = newWindowBaseX;
                windowBaseY = newWindowBaseY;
                // Before the window handle exists there is no pixel content to shift. The fields
                // still change, so the first paint uses the new origin.
                if (IsHandleCreated)
                {
                    // SW_INVALIDATE | SW_ERASE
                    NativeMethods.ScrollWindowEx(Handle, dx, dy, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 6u);
                }
                // The editor is a separate surface laid over the control, so it has to be moved by
                // the same delta or it would drift away from its node.
                if (activeDataEditor != null)
                {
                    activeDataEditor.OnParentScroll(dx, dy);
                }
                FireScroll(new ScrollEventArgs(dx, dy));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recalculates ranges and positions of the scroll bars.
        /// </summary>
        private void UpdateScrollBars()
        {
            StructureDocument doc = Document;
            if (doc != null)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    Rectangle editorBounds;
                    bool editorLocated;
                    if (activeDataEditor != null)
                    {
                        editorLocated = activeDataEditor.GetLocation(out editorBounds);
                    }
                    else
                    {
                        editorLocated = false;
                        editorBounds = Rectangle.Empty;
                    }

                    Size clientSize = ClientSize;
                    int start = WindowBaseX + doc.RootNode.Placement.BranchLeft;
                    int end = WindowBaseX + doc.RootNode.Placement.BranchRight;
                    if (editorLocated)
                    {
                        if (editorBounds.Left < start)
                        {
                            start = editorBounds.Left;
                        }
                        if (editorBounds.Right > end)
                        {
                            end = editorBounds.Right;
                        }
                    }
                    // Here start becomes the number of pixels hidden to the left of the client
                    // area, or 0 if nothing sticks out. Example: a branch from -40 to 500 with
                    // WindowBaseX 0 gives start 40, so the bar position is 40.
                    start = start < 0 ? -start : 0;
                    // The range covers at least the client width. Example: end 500, client width
                    // 300 and start 40 give a maximum of 540 with a 300 page. When everything
                    // fits, clientSize.Width - 1 keeps the maximum just under one page.
                    ScrollBars.SetHorz((end > clientSize.Width ? end : clientSize.Width - 1) + start, (uint)clientSize.Width, start);

                    // A negative WindowBaseY means the tree is scrolled up. As in the horizontal
                    // case, start takes the top of the tree or of an editor above it, and then
                    // becomes the number of pixels hidden above the client area, the bar position.
                    start = WindowBaseY;
                    end = WindowBaseY + doc.RootNode.Placement.BranchHeight;
                    if (editorLocated)
                    {
                        if (editorBounds.Top < start)
                        {
                            start = editorBounds.Top;
                        }
                        if (editorBounds.Bottom > end)
                        {
                            end = editorBounds.Bottom;
                        }
                    }
                    start = start < 0 ? -start : 0;
                    // This mirrors the horizontal case: the range is the visible bottom extent
                    // plus the hidden top part, and never less than one page.
                    ScrollBars.SetVert((end > clientSize.Height ? end : clientSize.Height - 1) + start, (uint)clientSize.Height, start);
                }
            }
            else
            {
                ScrollBars.SetHorz(0, 0u, 0);
                ScrollBars.SetVert(0, 0u, 0);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Start editor for the current node.
        /// </summary>
        /// <remarks>
        /// If the caret is on a link line, a new node is connected to the link line.
        /// </remarks>
        public void StartEditor()
        {
            IStructureController controller = this.controller;
            StructureDocument doc = Document;
            if (controller == null || doc == null)
            {
                return;
            }

            using (doc.SyncLock.AcquireWriter())
            {
                // Any open editor is confirmed before a new one starts.
                CloseEditor(false, true);

                StructureCursor selection = doc.Selection;
                if (selection.IsLinkLine)
                {
                    bool linked = false;
                    // Linking a node to a link line runs inside a transaction that stays open for
                    // the editor. It is rolled back if linking fails.
                    AcquireUndoRedoFocus(controller, doc);
                    try
                    {
                        if (controller.CanLinkLineToNode(selection, null))
                        {
                            controller.LinkLineToNode(selection, null);
                            linked = true;
                        }
                    }
                    finally
                    {
                        if (!linked)
                        {
                            ReleaseUndoRedoFocus(controller, doc, true);
                        }
                    }
                }

                // The selection is read again because linking may have moved it to the new node.
                selection = doc.Selection;
                if (selection.IsNode)
                {
                    StructureNode n = selection.Node;
                    Locate(n);
                    activeDataEditor = EditorOfData(n);
                    if (activeDataEditor != null)
                    {
                        if (uiActionsCascade != null)
                        {
                            // The editor's actions take priority in the cascade while it is open.
                            // DataEditorClosed clears them again.
                            uiActionsCascade.Primary = activeDataEditor.UIActions;
                        }
                        activeDataEditor.Closed += new EventHandler(DataEditorClosed);
                        activeDataEditor.Relocated += new EventHandler(DataEditorRelocated);
                    }
                    UpdateScrollBars();
                }
            }
        }

        /// <summary>
        /// Handles double-clicking at a node that is marked as being edited.
        /// </summary>
        /// <param name="nodePt">Absolute position of the mouse pointer.</param>
        public void StartEditor(Point nodePt)
        {
            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            using (doc.SyncLock.AcquireWriter())
            {
                StartEditor();
                if (activeDataEditor != null)
                {
                    activeDataEditor.OnNodeClicked(nodePt.X, nodePt.Y);
                }
            }
        }

        /// <summary>
        /// Close any data editor.
        /// </summary>
        /// <remarks>
        /// This method does nothing for no active editor.
        /// If the caret is at an empty node, the node is deleted.
        /// </remarks>
        /// <param name="discardChanges">Discard any changes, even if they should
        /// have been accepted.</param>
        /// <param name="confirmOnlyIfChanges">Accept changes only if required.</param>
        public void CloseEditor(bool discardChanges, bool confirmOnlyIfChanges)
        {
            IStructureController controller = this.controller;
            StructureDocument doc = Document;
            if (controller == null || doc == null)
            {
                return;
            }

            using (doc.SyncLock.AcquireWriter())
            {
                if (activeDataEditor != null)
                {
                    StructureNode emptyRootNode = null;
                    // An empty editor never applies its changes. Its node is removed after the
                    // editor is freed.
                    if (activeDataEditor.Empty)
                    {
                        emptyRootNode = activeDataEditor.Node;
                    }
                    else if (!discardChanges)
                    {
                        if (!confirmOnlyIfChanges || activeDataEditor.Modified)
                        {
                            activeDataEditor.ApplyChanges();
                            ReleaseUndoRedoFocus(controller, doc, false);
                        }
                    }

                    // ApplyChanges or releasing the undo focus may raise Closed. DataEditorClosed
                    // then clears the field, so it is checked again.
                    if (activeDataEditor != null)
                    {
                        activeDataEditor.CloseAndFree();
                    }

                    UpdateScrollBars();
                    // The empty node is removed only if it is still in the tree, and only if the
                    // controller allows it.
                    if (emptyRootNode != null && doc.RootNode.IsTreeMember(emptyRootNode))
                    {
                        using (controller.SyncLock.AcquireWriter())
                        {
                            StructureCursor selection = new StructureCursor(emptyRootNode);
                            if (controller.CanRemove(selection))
                            {
                                controller.Remove(selection);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Process command defined by the enum of commands.
        /// </summary>
        /// <param name="cmd">A command.</param>
        public void ProcessCommand(Command cmd)
        {
            // The remembered stripe is only valid during an unbroken run of left/right steps. Any
            // other command clears it, so the next left/right step measures the stripe again from
            // the current selection.
            if (cmd != Command.GoToLeft && cmd != Command.GoToRight)
            {
                // The value is not valid anymore - the node has been moved.
                left_right_moving_height = 0;
            }

            IStructureController controller = this.controller;
            StructureDocument doc = Document;
            if (controller == null || doc == null)
            {
                return;
            }

            using (doc.SyncLock.AcquireWriter())
            using (controller.SyncLock.AcquireWriter())
            {

                IStructureUndoRedoBufferController undoRedoBufferController = controller.UndoRedoBufferController;
                // Without an undo buffer, moves go to the null recorder, so move methods always
                // get a recorder.
                IStructureNodeMoveRecorder overlapCheck = undoRedoBufferController != null ? undoRedoBufferController.MoveRecorder : null;
                if (overlapCheck == null)
                {
                    overlapCheck = NullStructureNodeMoveRecorder.Instance;
                }

                StructureCursor selection = doc.Selection;
                switch (cmd)
                {
                    case Command.Locate:
                        Locate(selection);
                        break;

                    case Command.GoToLeft:
                    case Command.GoToRight:
                        if (!selection.IsEmpty)
                        {
                            StructureNode nd = selection.Node;
                            int absoluteTop;
                            int stripe_top;
                            int stripe_height;
                            // Reusing the stripe keeps repeated left/right steps on the same
                            // vertical band, even after passing through a shorter node. It is
                            // converted back from absolute root coordinates into the coordinates
                            // of the current node.
                            if (left_right_moving_height > 0)
                            {
                                absoluteTop = left_right_moving_top;
                                stripe_height = left_right_moving_height;
                                stripe_top = absoluteTop - nd.Placement.RelPinning(doc.RootNode).Y;
                            }
                            else
                            {
                                if (selection.IsNode)
                                {
                                    stripe_top = nd.Placement.PinY;
                                    stripe_height = nd.Placement.Height;
                                }
                                else
                                {
                                    StructureNode.ILinkLine linkLineData = nd.Placement.LinkLine;
                                    // For a link line the stripe is one vertical unit tall, at the
                                    // caret's position below the line's extra top margin.
                                    stripe_top = linkLineData.ExtraTop + selection.LinkLinePosition * linkLineData.VerticalUnit;
                                    stripe_height = linkLineData.VerticalUnit;
                                }
                                absoluteTop = nd.Placement.RelPinning(doc.RootNode).Y + stripe_top;
                            }
                            StructureNode parentNode = nd.Parent;
                            StructureCursor foundCursor = StructureCursor.Empty;
                            // The search climbs toward the root. At each level it looks at the
                            // siblings on the requested side, and stops at the first candidate
                            // that overlaps the stripe.
                            while (foundCursor.IsEmpty && parentNode != null)
                            {
                                int curChildNo = parentNode.GetChildNodeIndex(nd);
                                switch (cmd)
                                {
                                    case Command.GoToLeft:
                                        curChildNo--;
                                        for (; curChildNo >= 0 && foundCursor.IsEmpty; curChildNo--)
                                        {
                                            // Going left, each sibling is searched from its right
                                            // side, so the nearest element to the current one is
                                            // found first.
                                            foundCursor = GetRightmostNeighbor(parentNode[curChildNo], stripe_top, stripe_height);
                                        }
                                        break;
                                    case Command.GoToRight:
                                        curChildNo++;
                                        for (; curChildNo < parentNode.Count && foundCursor.IsEmpty; curChildNo++)
                                        {
                                            foundCursor = GetLeftmostNeighbor(parentNode[curChildNo], stripe_top, stripe_height);
                                        }
                                        break;
                                    default:
                                        throw new InvalidOperationException();
                                }
                                nd = parentNode;
                                parentNode = parentNode.Parent;
                                // Moving up one level, the stripe is shifted into the child space
                                // of the new parent by adding that node's pin Y and height. This
                                // is the same offset used when painting children.
                                stripe_top += nd.Placement.PinY + nd.Placement.Height;
                            }
                            if (!foundCursor.IsEmpty)
                            {
                                Locate(doc.Selection = foundCursor);
                            }

                            // The stripe is saved even when nothing was found, so a blocked step
                            // still keeps the band for the next attempt.
                            left_right_moving_top = absoluteTop;
                            left_right_moving_height = stripe_height;
                        }
                        break;

                    case Command.GoToUp:
                        if (!selection.IsEmpty)
                        {
                            int linkLinePosition;
                            if (selection.IsNode)
                            {
                                // For a selected node the next step up is the last unit of its own
                                // link line, just above the node.
                                linkLinePosition = selection.Node.Placement.LinkLine.End.VerticalUnits;
                            }
                            else
                            {
                                if (!selection.IsLinkLine)
                                {
                                    break;
                                }

                                linkLinePosition = selection.LinkLinePosition;
                            }
                            // At the top unit of a link line, or with a node whose line has no
                            // units, moving up goes to the parent instead.
                            if (linkLinePosition <= 0)
                            {
                                // goto case reuses the parent branch with the same selection. No
                                // second lock or state reset is needed because both run under the
                                // locks already held.
                                goto case Command.GoToParent;
                            }
                            Locate(doc.Selection = new StructureCursor(selection.Node, linkLinePosition - 1));
                        }
                        break;

                    case Command.GoToDown:
                        if (!selection.IsEmpty)
                        {
                            StructureNode nd = selection.Node;
                            int limitY;
                            int limitX;
                            if (selection.IsNode)
                            {
                                limitY = nd.Placement.PinY + nd.Placement.Height;
                                limitX = nd.Placement.PinX;
                            }
                            else
                            {
                                StructureNode.ILinkLine linkLineData = nd.Placement.LinkLine;
                                // The limit is the bottom of the selected link-line unit. Only
                                // elements strictly below it count as "down".
                                limitY = linkLineData.ExtraTop + (selection.LinkLinePosition + 1) * linkLineData.VerticalUnit;
                                limitX = linkLineData.HorizontalOffsetAt(selection.LinkLinePosition);
                            }
                            int currentXDelta = 0;
                            StructureCursor foundCursor = StructureCursor.Empty;
                            // A false return means an exact match (horizontal distance 0), so
                            // there is no need to climb to the parents.
                            if (GetNearestNodeBelow(nd, limitY, limitX, ref currentXDelta, ref foundCursor))
                            {
                                for (; foundCursor.IsEmpty; )
                                {
                                    StructureNode parentNode = nd.Parent;
                                    if (parentNode == null)
                                    {
                                        break;
                                    }
                                    // Both limits are shifted into the parent's child space, so
                                    // the same search can run over the siblings, skipping the
                                    // child already searched.
                                    limitY += parentNode.Placement.PinY + parentNode.Placement.Height;
                                    limitX += parentNode.Placement.PinX;
                                    int childNo = parentNode.GetChildNodeIndex(nd);
                                    if (!GetNearestNodeBelow(parentNode, limitY, limitX, ref currentXDelta, ref foundCursor, childNo))
                                    {
                                        break;
                                    }
                                    nd = parentNode;
                                }
                            }
                            if (!foundCursor.IsEmpty)
                            {
                                Locate(doc.Selection = foundCursor);
                            }
                        }
                        break;

                    case Command.GoToParent:
                        {
                            StructureNode nd = selection.Node;
                            if (nd != null)
                            {
                                nd = nd.Parent;
                                if (nd != null)
                                {
                                    Locate(doc.Selection = new StructureCursor(nd));
                                }
                                else
                                {
                                    // The root has no parent, so "go to parent" just scrolls the
                                    // tree back to the top.
                                    this.SetWindowBaseXY(windowBaseX, 0);
                                }
                            }
                        }
                        break;

                    case Command.MoveToLeft:
                        // The root node cannot be moved within the document. Left/right/up/down on
                        // the root pan the view by one link-line unit instead.
                        if (object.ReferenceEquals(selection.Node, doc.RootNode))
                        {
                            this.SetWindowBaseXY(windowBaseX - doc.RootNode.Placement.LinkLine.VerticalUnit, windowBaseY);
                        }
                        else
                        {
                            if (selection.IsNode)
                            {
                                StructureNode nd = selection.Node;
                                using (nd.SyncLock.AcquireWriter())
                                using (nd.Placement.SyncLock.AcquireWriter())
                                {
                                    // The move is reported through overlapCheck, so undo can
                                    // record it and overlaps with siblings can be resolved.
                                    nd.Placement.SetPinX(nd.Placement.PinX - nd.Placement.LinkLine.VerticalUnit, overlapCheck);
                                }
                            }
                            else if (selection.IsLinkLine)
                            {
                                StructureNode.ILinkLine linkLine = selection.Node.Placement.LinkLine;
                                using (linkLine.SyncLock.AcquireWriter())
                                {
                                    // A selected link-line unit keeps its vertical position and
                                    // changes only its horizontal offset by one unit.
                                    linkLine.MoveLinkLine(
                                        selection.LinkLinePosition,
                                        linkLine.HorizontalOffsetAt(selection.LinkLinePosition) - linkLine.VerticalUnit,
                                        selection.LinkLinePosition,
                                        false,
                                        overlapCheck);
                                }
                            }
                            else
                            {
                                break;
                            }
                            Locate(selection);
                        }
                        break;

                    case Command.MoveToRight:
                        if (object.ReferenceEquals(selection.Node, doc.RootNode))
                        {
                            this.SetWindowBaseXY(windowBaseX + doc.RootNode.Placement.LinkLine.VerticalUnit, windowBaseY);
                        }
                        else
                        {
                            if (selection.IsNode)
                            {
                                StructureNode nd = selection.Node;
                                using (nd.Placement.SyncLock.AcquireWriter())
                                using (nd.Placement.LinkLine.SyncLock.AcquireWriter())
                                {
                                    nd.Placement.SetPinX(nd.Placement.PinX + nd.Placement.LinkLine.VerticalUnit, overlapCheck);
                                }
                            }
                            else if (selection.IsLinkLine)
                            {
                                StructureNode.ILinkLine linkLine = selection.Node.Placement.LinkLine;
                                using (linkLine.SyncLock.AcquireWriter())
                                {
                                    linkLine.MoveLinkLine(
                                        selection.LinkLinePosition,
                                        linkLine.HorizontalOffsetAt(selection.LinkLinePosition) + linkLine.VerticalUnit,
                                        selection.LinkLinePosition,
                                        false,
                                        overlapCheck);
                                }
                            }
                            else
                            {
                                break;
                            }
                            Locate(selection);
                        }
                        break;

                    case Command.MoveUpward:
                        if (object.ReferenceEquals(selection.Node, doc.RootNode))
                        {
                            this.SetWindowBaseXY(windowBaseX, windowBaseY - doc.RootNode.Placement.LinkLine.VerticalUnit);
                        }
                        else
                        {
                            if (selection.IsNode)
                            {
                                StructureNode nd = selection.Node;
                                using (nd.Placement.SyncLock.AcquireWriter())
                                using (nd.Placement.LinkLine.SyncLock.AcquireWriter())
                                {
                                    nd.Placement.SetPinY(nd.Placement.PinY - nd.Placement.LinkLine.VerticalUnit, overlapCheck);
                                }
                            }
                            else if (selection.IsLinkLine)
                            {
                                // The top unit cannot move higher. The selection stays where it is
                                // and only Locate runs.
                                if (selection.LinkLinePosition > 0)
                                {
                                    StructureNode.ILinkLine linkLine = selection.Node.Placement.LinkLine;
                                    using (linkLine.SyncLock.AcquireWriter())
                                    {
                                        linkLine.MoveLinkLine(
                                            selection.LinkLinePosition,
                                            linkLine.HorizontalOffsetAt(selection.LinkLinePosition),
                                            selection.LinkLinePosition - 1,
                                            false,
                                            overlapCheck);
                                    }
                                    // The caret follows the moved unit, so repeated Shift+Up keeps
                                    // dragging the same unit.
                                    doc.Selection = new StructureCursor(selection.Node, selection.LinkLinePosition - 1);
                                }
                            }
                            else
                            {
                                break;
                            }
                            Locate(doc.Selection);
                        }
                        break;

                    case Command.MoveDownward:
                        if (object.ReferenceEquals(selection.Node, doc.RootNode))
                        {
                            this.SetWindowBaseXY(windowBaseX, windowBaseY + doc.RootNode.Placement.LinkLine.VerticalUnit);
                        }
                        else
                        {
                            if (selection.IsNode)
                            {
                                StructureNode nd = selection.Node;
                                using (nd.Placement.SyncLock.AcquireWriter())
                                using (nd.Placement.LinkLine.SyncLock.AcquireWriter())
                                {
                                    nd.Placement.SetPinY(nd.Placement.PinY + nd.Placement.LinkLine.VerticalUnit, overlapCheck);
                                }
                            }
                            else if (selection.IsLinkLine)
                            {
                                StructureNode.ILinkLine linkLine = selection.Node.Placement.LinkLine;
                                using (linkLine.SyncLock.AcquireWriter())
                                {
                                    linkLine.MoveLinkLine(
                                        selection.LinkLinePosition,
                                        linkLine.HorizontalOffsetAt(selection.LinkLinePosition),
                                        selection.LinkLinePosition + 1,
                                        false,
                                        overlapCheck);
                                }
                                // Unlike MoveUpward there is no lower bound here. Whether a new
                                // unit can be added below is left to MoveLinkLine.
                                doc.Selection = new StructureCursor(selection.Node, selection.LinkLinePosition + 1);
                            }
                            else
                            {
                                break;
                            }
                            Locate(doc.Selection);
                        }
                        break;

                    case Command.StartEditing:
                        StartEditor();
                        break;

                    case Command.ConfirmEditing:
                        CloseEditor(false, false);
                        break;

                    case Command.ConfirmEditingIfModified:
                        CloseEditor(false, true);
                        break;

                    case Command.CancelEditing:
                        CloseEditor(true, false);
                        break;

                    case Command.InsertLeft:
                    case Command.InsertRight:
                    case Command.PasteLeft:
                    case Command.PasteRight:
                        if (!selection.IsEmpty)
                        {
                            bool insertFromClipboard;
                            switch (cmd)
                            {
                                case Command.InsertLeft:
                                case Command.InsertRight:
                                    insertFromClipboard = false;
                                    break;
                                case Command.PasteLeft:
                                case Command.PasteRight:
                                    insertFromClipboard = true;
                                    break;
                                default:
                                    throw new InvalidOperationException();
                            }
                            // A paste takes a node from the controller's clipboard. An insert
                            // creates an empty node. A null result in either case ends with the
                            // invalid-operation beep.
                            StructureNode nd = insertFromClipboard ? controller.Clipboard.Get() : doc.CreateNode();
                            if (nd != null)
                            {
                                if (cmd == Command.InsertLeft || cmd == Command.PasteLeft)
                                {
                                    bool inserted = false;
                                    // A transaction is opened before the insert, so the insert and
                                    // the later edit of the new node form one undo step.
                                    AcquireUndoRedoFocus(controller, doc);
                                    try
                                    {
                                        if (controller.CanInsertLeft(selection, nd))
                                        {
                                            controller.InsertLeft(selection, nd);
                                            inserted = true;
                                        }
                                    }
                                    finally
                                    {
                                        // A failed insert always rolls back. A paste commits at
                                        // once. A successful plain insert leaves the transaction
                                        // open: it stays open through the editor that follows and
                                        // is closed when the editor closes.
                                        if (!inserted || insertFromClipboard)
                                        {
                                            ReleaseUndoRedoFocus(controller, doc, !insertFromClipboard);
                                        }
                                    }
                                    if (inserted)
                                    {
                                        if (!insertFromClipboard)
                                        {
                                            // A plain insert jumps into editing of the new node,
                                            // which the insert has just selected. StartEditor
                                            // reads the selection again.
                                            goto case Command.StartEditing;
                                        }
                                        break;
                                    }
                                }
                                else if (cmd == Command.InsertRight || cmd == Command.PasteRight)
                                {
                                    bool inserted = false;
                                    AcquireUndoRedoFocus(controller, doc);
                                    try
                                    {
                                        if (controller.CanInsertRight(selection, nd))
                                        {
                                            controller.InsertRight(selection, nd);
                                            inserted = true;
                                        }
                                    }
                                    finally
                                    {
                                        if (!inserted || insertFromClipboard)
                                        {
                                            ReleaseUndoRedoFocus(controller, doc, !insertFromClipboard);
                                        }
                                    }
                                    if (inserted)
                                    {
                                        if (!insertFromClipboard)
                                        {
                                            goto case Command.StartEditing;
                                        }
                                        break;
                                    }
                                }
                            }
                            // This is reached only when no node was available or the controller
                            // refused the insert. Successful paths leave through break or goto.
                            this.NotifyInvalidOperation();
                        }
                        break;

                    case Command.InsertAbove:
                    case Command.PasteAbove:
                        if (!selection.IsEmpty)
                        {
                            bool insertFromClipboard = (cmd == Command.PasteAbove);
                            StructureNode nd = insertFromClipboard ? controller.Clipboard.Get() : doc.CreateNode();
                            if (nd != null)
                            {
                                bool inserted = false;
                                AcquireUndoRedoFocus(controller, doc);
                                try
                                {
                                    if (controller.CanInsertAbove(selection, nd))
                                    {
                                        controller.InsertAbove(selection, nd);
                                        inserted = true;
                                    }
                                }
                                finally
                                {
                                    if (!inserted || insertFromClipboard)
                                    {
                                        ReleaseUndoRedoFocus(controller, doc, !insertFromClipboard);
                                    }
                                }

                                if (inserted)
                                {
                                    if (!insertFromClipboard)
                                    {
                                        goto case Command.StartEditing;
                                    }
                                    break;
                                }
                            }
                            this.NotifyInvalidOperation();
                        }
                        break;

                    case Command.InsertBelow:
                    case Command.PasteBelow:
                        if (!selection.IsEmpty)
                        {
                            bool insertFromClipboard = (cmd == Command.PasteBelow);
                            StructureNode nd = insertFromClipboard ? controller.Clipboard.Get() : doc.CreateNode();
                            if (nd != null)
                            {
                                bool inserted = false;
                                AcquireUndoRedoFocus(controller, doc);
                                try
                                {
                                    if (controller.CanInsertBelow(selection, nd))
                                    {
                                        controller.InsertBelow(selection, nd);
                                        inserted = true;
                                    }
                                } 
                                finally
                                {
                                    if (!inserted || insertFromClipboard)
                                    {
                                        ReleaseUndoRedoFocus(controller, doc, !insertFromClipboard);
                                    }
                                }

                                if (inserted)
                                {
                                    if (!insertFromClipboard)
                                    {
                                        goto case Command.StartEditing;
                                    }
                                    break;
                                }
                            }
                            this.NotifyInvalidOperation();
                        }
                        break;

                    case Command.DeleteTree:
                        if (!selection.IsEmpty)
                        {
                            if (controller.CanRemoveTree(selection))
                            {
                                controller.RemoveTree(selection);
                            }
                            else
                            {
                                this.NotifyInvalidOperation();
                            }
                        }
                        break;

                    case Command.DeleteNode:
                        if (!selection.IsEmpty)
                        {
                            if (controller.CanRemove(selection))
                            {
                                controller.Remove(selection);
                            }
                            else
                            {
                                this.NotifyInvalidOperation();
                            }
                        }
                        break;

                    case Command.ScrollLeft:
                        this.SetWindowBaseXY(
                            windowBaseX + (this.ScrollBars.HorzPosition < ScrollFactor ? this.ScrollBars.HorzPosition : ScrollFactor),
                            windowBaseY);
                        break;

                    case Command.ScrollRight:
                        {
                            // diff is how far the view can still move right before the bar is at
                            // its maximum. A negative value means there is nothing more to scroll.
                            int diff = this.ScrollBars.HorzMaximum - (int)this.ScrollBars.HorzPage - this.ScrollBars.HorzPosition;
                            if (diff >= 0)
                            {
                                this.SetWindowBaseXY(
                                    windowBaseX - (diff < ScrollFactor ? diff : ScrollFactor),
                                    windowBaseY);
                            }
                        }
                        break;

                    case Command.ScrollPageLeft:
                        {
                            // A page step is the page size less one ScrollFactor, so the step
                            // keeps a small overlap. Example: a 300 px page scrolls by 290.
                            int diff = (int)this.ScrollBars.HorzPage - ScrollFactor;
                            this.SetWindowBaseXY(
                                windowBaseX + (this.ScrollBars.HorzPosition < diff ? this.ScrollBars.HorzPosition : diff),
                                windowBaseY);
                        }
                        break;

                    case Command.ScrollPageRight:
                    {
                        int diff = this.ScrollBars.HorzMaximum - (int)this.ScrollBars.HorzPage - this.ScrollBars.HorzPosition;
                        if (diff >= 0)
                        {
                            int precise = (int)this.ScrollBars.HorzPage - ScrollFactor;
                            this.SetWindowBaseXY(
                                windowBaseX - (diff < precise ? diff : precise),
                                windowBaseY);
                        }
                        break;
                    }

                    case Command.ScrollAbsLeft:
                        // Placing the origin at -BranchLeft puts the leftmost edge of the whole
                        // tree at client x 0.
                        this.SetWindowBaseXY(
                            -doc.RootNode.Placement.BranchLeft,
                            windowBaseY);
                        break;

                    case Command.ScrollAbsRight:
                        // This aligns the rightmost edge of the tree with the right edge of the
                        // client area.
                        this.SetWindowBaseXY(
                            this.ClientSize.Width - doc.RootNode.Placement.BranchRight,
                            windowBaseY);
                        break;

                    case Command.ScrollUp:
                        this.SetWindowBaseXY(
                            windowBaseX,
                            windowBaseY + (this.ScrollBars.VertPosition < ScrollFactor ? this.ScrollBars.VertPosition : ScrollFactor));
                        break;

                    case Command.ScrollDown:
                        {
                            int diff = this.ScrollBars.VertMaximum - (int)this.ScrollBars.VertPage - this.ScrollBars.VertPosition;
                            if (diff >= 0)
                            {
                                this.SetWindowBaseXY(
                                    windowBaseX,
                                    windowBaseY - (diff < ScrollFactor ? diff : ScrollFactor));
                            }
                        }
                        break;

                    case Command.ScrollPageUp:
                        {
                            int diff = (int)this.ScrollBars.VertPage - ScrollFactor;
                            this.SetWindowBaseXY(
                                windowBaseX,
                                windowBaseY + (this.ScrollBars.VertPosition < diff ? this.ScrollBars.VertPosition : diff));
                        }
                        break;

                    case Command.ScrollPageDown:
                        {
                            int diff = this.ScrollBars.VertMaximum - (int)this.ScrollBars.VertPage - this.ScrollBars.VertPosition;
                            if (diff >= 0)
                            {
                                int precise = (int)this.ScrollBars.VertPage - ScrollFactor;
                                this.SetWindowBaseXY(
                                    windowBaseX,
                                    windowBaseY - (diff < precise ? diff : precise));
                            }
                        }
                        break;

                    case Command.ScrollAbsTop:
                        this.SetWindowBaseXY(
                            windowBaseX,
                            0);
                        break;

                    case Command.ScrollAbsBottom:
                        // This aligns the bottom of the tree with the bottom of the client area.
                        // In a short tree the value is positive and SetRoughWindowBaseXY clamps it
                        // to 0.
                        this.SetWindowBaseXY(
                            windowBaseX,
                            this.ClientSize.Height - doc.RootNode.Placement.BranchHeight);
                        break;
                    
                    case Command.RemeasureAll:
                        if (doc.RootNode != null)
                        {
                            // The walk measures every node of the tree and then removes any
                            // overlaps the new sizes cause, reported through overlapCheck.
                            new TreeMeasureWalker(this, doc.RootNode, true).Walk();
                            doc.RootNode.Placement.EnsureNoOverlap(overlapCheck);
                        }
                        break;

                    case Command.Copy:
                    case Command.Cut:
                        if (!selection.IsEmpty)
                        {
                            bool cut = (cmd == Command.Cut);
                            // For Cut, the tree must be both copyable and removable, so a cut can
                            // never leave a copied tree still in the document.
                            if (controller.Clipboard.CanPut(selection) && (!cut || controller.CanRemoveTree(selection)))
                            {
                                controller.Clipboard.Put(selection);
                                if (cut)
                                {
                                    controller.RemoveTree(selection);
                                }
                                else
                                {
                                    // Copy only flashes the copied tree. The highlight is switched
                                    // off by the one-second timer.
                                    SetHighlightedTree(selection);
                                }
                            }
                            else
                            {
                                this.NotifyInvalidOperation();
                            }
                        }
                        break;
                }
            }
        }
        #endregion

        #region Core functions

        /// <summary>
        /// Measure node data.
        /// </summary>
        /// <param name="node">The node to be measured.</param>
        /// <param name="maximum">Choose maximum or minimum extent?</param>
        /// <param name="overlapCheck">Overlap check object.</param>
        public void MeasureNodeData(StructureNode node, bool maximum, IStructureNodeMoveRecorder overlapCheck)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (overlapCheck == null)
            {
                throw new ArgumentNullException("overlapCheck");
            }

            StructureDocument doc = Document;
            if (doc == null)
            {
                throw new InvalidOperationException("No document is edited now");
            }

            using (doc.SyncLock.AcquireWriter())
            {
                // Only nodes of the current document may be measured. A node from another or
                // detached tree is rejected before any extent changes.
                if (!doc.RootNode.IsTreeMember(node))
                {
                    throw new ArgumentException("The node is not in the current structure tree.", "node");
                }
                MeasureData(node, maximum, overlapCheck);
            }
        }

        /// <summary>
        /// Measure sizes of the specified node and its tree using MeasureData function.
        /// If the sizes change the tree is rebuilt to span them.
        /// </summary>
        /// <param name="node">Root of the tree that hold chained nodes.</param>
        /// <param name="overlapCheck">Overlap check object.</param>
        public void MeasureTree(StructureNode node, IStructureNodeMoveRecorder overlapCheck)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            if (overlapCheck == null)
            {
                throw new ArgumentNullException("overlapCheck");
            }

            StructureDocument doc = Document;
            if (doc == null)
            {
                throw new InvalidOperationException("No document is edited now");
            }

            using (doc.SyncLock.AcquireWriter())
            {
                if (!doc.RootNode.IsTreeMember(node))
                {
                    throw new ArgumentException("The node is not in the current structure tree.", "node");
                }
                new TreeMeasureWalker(this, node, true).Walk();
                node.Placement.EnsureNoOverlap(overlapCheck);
            }
        }

        /// <summary>
        /// Measures the node and stores its new extent.
        /// </summary>
        /// <param name="node">The node to be measured.</param>
        /// <param name="maximum">Choose maximum or minimum extent?</param>
        /// <param name="overlapCheck">Overlap check object.</param>
        private void MeasureDataInternal(StructureNode node, bool maximum, IStructureNodeMoveRecorder overlapCheck)
        {
            int newLeft, newRight, newHeight, newSubOffset;
            MeasureData(node, maximum, out newLeft, out newRight, out newHeight, out newSubOffset);
            // A null overlapCheck is replaced by the null recorder. SetExtent then always receives
            // a recorder.
            node.Placement.SetExtent(newLeft, newRight, newHeight, newSubOffset, overlapCheck != null ? overlapCheck : NullStructureNodeMoveRecorder.Instance);
        }

        /// <summary>
        /// Measures the node, stores its new extent and notifies about the measuring.
        /// </summary>
        /// <param name="node">The node to be measured.</param>
        /// <param name="maximum">Choose maximum or minimum extent?</param>
        /// <param name="overlapCheck">Overlap check object.</param>
        protected void MeasureData(StructureNode node, bool maximum, IStructureNodeMoveRecorder overlapCheck)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            using (node.SyncLock.AcquireWriter())
            {
                MeasureDataInternal(node, maximum, overlapCheck);
                FireNodeMeasured(node);
            }
        }

        /// <summary>
        /// Measures data of the node.
        /// </summary>
        /// <param name="node">The node to be measured.</param>
        /// <param name="maximum">Choose maximum or minimum extent?</param>
        /// <param name="newLeft">Receives the left extent.</param>
        /// <param name="newRight">Receives the right extent.</param>
        /// <param name="newHeight">Receives the height.</param>
        /// <param name="newSubOffset">Receives the offset of the children.</param>
        protected virtual void MeasureData(StructureNode node, bool maximum, out int newLeft, out int newRight, out int newHeight, out int newSubOffset)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }
            string text = node.Data as string;
            if (text != null)
            {
                Size size;
                using (Graphics graphics = CreateGraphics())
                {
                    size = StringDataEditor.GenericMeasureText(graphics, text, Font, 100);
                }
                // The extent is centred on the pin with one extra pixel on each side for the
                // border. Example: text 40 px wide gives left -21 and right 21, so the box is 42
                // px wide. Height is the text height plus 2.
                newRight = size.Width / 2;
                newLeft = newRight - size.Width - 1;
                newRight = newRight + 1;
                newHeight = size.Height + 2;
                newSubOffset = 0;
                return;
            }
            MeasureDataUnknown(node, maximum, out newLeft, out newRight, out newHeight, out newSubOffset);
        }

        /// <summary>
        /// Measures data of a node whose data type is not known.
        /// </summary>
        /// <param name="node">The node to be measured.</param>
        /// <param name="maximum">Choose maximum or minimum extent?</param>
        /// <param name="newLeft">Receives the left extent.</param>
        /// <param name="newRight">Receives the right extent.</param>
        /// <param name="newHeight">Receives the height.</param>
        /// <param name="newSubOffset">Receives the offset of the children.</param>
        protected virtual void MeasureDataUnknown(StructureNode node, bool maximum, out int newLeft, out int newRight, out int newHeight, out int newSubOffset)
        {
            // Unknown data is sized like the system error icon, centred on the pin.
            newRight = SystemIcons.Error.Width / 2;
            newLeft = newRight - SystemIcons.Error.Width;
            newHeight = SystemIcons.Error.Height;
            newSubOffset = 0;
        }

        /// <summary>
        /// Creates a data editor for the node.
        /// </summary>
        /// <param name="node">The node to be edited.</param>
        /// <returns>The editor or null if the data cannot be edited.</returns>
        protected virtual IDataEditor EditorOfData(StructureNode node)
        {
            object data = node.Data;
            string text = node.Data as string;
            // Null data is edited as an empty string, so a newly created node opens in the string
            // editor.
            if (data == null || text != null)
            {
                return new StringDataEditor(this, node, text != null ? text : string.Empty, Color.Cyan);
            }
            return null;
        }
        #endregion

        #region Public events

        /// <summary>
        /// Invoked before replacing the edited document with another.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler DocumentChanging;

        /// <summary>
        /// Document change has been completed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler DocumentChanged;

        /// <summary>
        /// Controller has been changed.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler ControllerChanged;
        #endregion

        #region Event firing

        /// <summary>
        /// The window origin has been moved.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected virtual void OnScroll(ScrollEventArgs e)
        {
        }

        /// <summary>
        /// The document is going to be replaced.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected virtual void OnDocumentChanging(EventArgs e)
        {
            // A highlight belongs to the old document's tree and must not survive into the new
            // one.
            SetHighlightedTree(StructureCursor.Empty);
        }

        /// <summary>
        /// The document has been replaced.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected virtual void OnDocumentChanged(EventArgs e)
        {
            UpdateAutoMeasuring();
        }

        /// <summary>
        /// A node has been measured.
        /// </summary>
        /// <param name="node">The measured node.</param>
        protected virtual void OnNodeMeasured(StructureNode node)
        {
            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            IStructureMeasuringController mc = doc.MeasuringController;
            if (mc != null)
            {
                mc.RegisterMeasure(node, StructureMeasuringRange.Single);
            }
        }

        private void FireScroll(ScrollEventArgs e)
        {
            OnScroll(e);
        }

        private void FireDocumentChanging(EventArgs e)
        {
            OnDocumentChanging(e);
            EventHandler handler = DocumentChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void FireDocumentChanged(EventArgs e)
        {
            OnDocumentChanged(e);
            EventHandler handler = DocumentChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void FireControllerChanged(EventArgs e)
        {
            EventHandler handler = ControllerChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void FireNodeMeasured(StructureNode node)
        {
            OnNodeMeasured(node);
        }
        #endregion

        #region Mouse processing properties

        /// <summary>
        /// True position of the client coordinates in the last double click.
        /// </summary>
        [
        Browsable(false)
        ]
        public Point MouseDoubleClickPosition
        {
            get
            {
                return mouseDoubleClickPosition;
            }
        }
        private Point mouseDoubleClickPosition = new Point();

        /// <summary>
        /// Structure node measuring controller has changed.
        /// </summary>
        /// <param name="sender">Document.</param>
        /// <param name="e">Eventing data.</param>
        private void structureMeasuringController_Changed(object sender, EventArgs e)
        {
            UpdateAutoMeasuring();
        }

        /// <summary>
        /// Processes ideal measuring of nodes that need to be measured.
        /// </summary>
        private void UpdateAutoMeasuring()
        {
            if (!IsHandleCreated)
            {
                return;
            }

            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            IStructureMeasuringController mc = doc.MeasuringController;
            if (mc != null)
            {
                // Automatic measuring records no moves, so it never adds undo steps.
                IStructureNodeMoveRecorder overlapCheck = NullStructureNodeMoveRecorder.Instance;
                // The loop runs until the measuring controller reports nothing left. Each pass
                // registers what it measured; without that, FindMeasureNeeded would keep returning
                // the same node.
                for (; ; )
                {
                    StructureNode node;
                    StructureMeasuringRange range = mc.FindMeasureNeeded(out node);
                    if (range == StructureMeasuringRange.None)
                    {
                        break;
                    }
                    switch (range)
                    {
                        case StructureMeasuringRange.Single:
                            MeasureData(node, true, overlapCheck);
                            mc.RegisterMeasure(node, StructureMeasuringRange.Single);
                            break;

                        case StructureMeasuringRange.Tree:
                            MeasureTree(node, overlapCheck);
                            mc.RegisterMeasure(node, StructureMeasuringRange.Tree);
                            break;
                    }
                }
            }
        }
        #endregion

        #region Mouse processing events
        /// <summary>
        /// Double-click has been done at a node (probably the mouse down event occured
        /// earlier).
        /// </summary>
        /// <remarks>
        /// This method is by default executed after the mouse down event has been
        /// processed.
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="node">Border of the node.</param>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="relNodeX">X coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="relNodeY">Y coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnDoubleClickAtNode(StructureNode node, int clientX, int clientY, int relNodeX, int relNodeY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Double-click has been done outside a node or the link line(s) that lead to it
        /// (probably the mouse down event occured
        /// earlier).
        /// </summary>
        /// <remarks>
        /// This method is by default executed after the mouse down event has been
        /// processed.
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnDoubleClickBackground(int clientX, int clientY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Mouse down at a node.
        /// </summary>
        /// <remarks>
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="node">Border of the node.</param>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="relNodeX">X coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="relNodeY">Y coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseDownAtNode(StructureNode node, int clientX, int clientY, int relNodeX, int relNodeY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Mouse down outside a node or the link line(s) that lead to it.
        /// </summary>
        /// <remarks>
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="button">The pressed button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseDownBackground(int clientX, int clientY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Mouse cursor hovers a node and should be processed.
        /// </summary>
        /// <remarks>
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="node">Border of the node.</param>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="relNodeX">X coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="relNodeY">Y coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseOverAtNode(StructureNode node, int clientX, int clientY, int relNodeX, int relNodeY)
        {
            return false;
        }

        /// <summary>
        /// Mouse cursor is directly over an empty area.
        /// </summary>
        /// <remarks>
        /// The method CancelCapture() cancles all performed mouse handling activities and
        /// should be called here and whenever in efficient means of mouse handling.
        /// <para>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </para>
        /// </remarks>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseOverBackground(int clientX, int clientY)
        {
            return false;
        }

        /// <summary>
        /// Mouse button up at a node.
        /// </summary>
        /// <remarks>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </remarks>
        /// <param name="node">Border of the node.</param>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="relNodeX">X coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="relNodeY">Y coordinate of the mouse cursor relative to the node's top-left corner.</param>
        /// <param name="button">The released button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseUpAtNode(StructureNode node, int clientX, int clientY, int relNodeX, int relNodeY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Mouse button up over an empty area.
        /// </summary>
        /// <remarks>
        /// Do not call ReleaseCapture() or SetCapture() here!
        /// </remarks>
        /// <param name="clientX">X coordinate of the mouse cursor.</param>
        /// <param name="clientY">Y coordinate of the mouse cursor.</param>
        /// <param name="button">The released button.</param>
        /// <param name="flags">Mouse handling flags.</param>
        /// <returns>True to enable mouse handling features. False to make a call
        /// to internal handlers, if implemented.</returns>
        protected virtual bool OnMouseUpBackground(int clientX, int clientY, MouseButtons button, MouseHandlingFlags flags)
        {
            return false;
        }

        /// <summary>
        /// Handles a double click at the last recorded mouse position.
        /// </summary>
        protected void OnDoubleClick()
        {
            StructureDocument doc = Document;
            if (doc != null)
            {
                int relNodeX, relNodeY;
                // Client coordinates are made relative to the root pin before hit testing.
                StructureCursor touched = HitTest(mouseDoubleClickPosition.X - WindowBaseX, mouseDoubleClickPosition.Y - WindowBaseY, out relNodeX, out relNodeY);
                StructureCursor oldSelection = doc.Selection;
                // The first press has already selected the touched element, so the hooks run when
                // the touched element is the selection, or when the background was hit.
                bool wasSelected = oldSelection == touched;
                if (!touched.IsEmpty && !wasSelected)
                {
                    doc.Selection = touched;
                }
                StructureCursor newSelection = doc.Selection;
                if (newSelection == touched || touched.IsEmpty)
                {
                    if (touched.IsNode)
                    {
                        if (OnDoubleClickAtNode(newSelection.SelectedNode, mouseDoubleClickPosition.X, mouseDoubleClickPosition.Y, relNodeX, relNodeY, MouseButtons, mouseHandlingFlags))
                        {
                            return;
                        }
                    }
                    else if (touched.IsEmpty)
                    {
                        OnDoubleClickBackground(mouseDoubleClickPosition.X, mouseDoubleClickPosition.Y, MouseButtons, mouseHandlingFlags);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the touched node and starts mouse capturing.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mouseDoubleClickPosition = new Point(e.X, e.Y);
            // The flag records whether the control already had focus before this press, for
            // handlers that treat a focusing click differently.
            mouseHandlingFlags = Focused ? MouseHandlingFlags.None : MouseHandlingFlags.NonFocusedMouseDown;
            // The second press of a left double-click goes only to the double-click handling, with
            // no capture and no editor close.
            if (e.Clicks == 2 && e.Button == MouseButtons.Left)
            {
                OnDoubleClick();
                return;
            }

            Focus();
            // Whether an editor was open is noted before it is confirmed. A background press that
            // only closed an editor must not also open the context menu or count as a background
            // click.
            bool editorClosed = activeDataEditor != null;
            ProcessCommand(Command.ConfirmEditingIfModified);
            // A press claimed by an override below leaves capture off, so OnMouseMove and
            // OnMouseUp do not treat it as a drag.
            mouseCapture.inUse = false;

            StructureDocument doc = Document;
            if (doc != null)
            {
                int relNodeX, relNodeY;
                StructureCursor touched = HitTest(e.X - WindowBaseX, e.Y - WindowBaseY, out relNodeX, out relNodeY);
                bool wasSelected = doc.Selection == touched;
                if (!touched.IsEmpty && !wasSelected)
                {
                    doc.Selection = touched;
                }
                if (touched.IsNode)
                {
                    if (OnMouseDownAtNode(touched.Node, e.X, e.Y, relNodeX, relNodeY, e.Button, mouseHandlingFlags))
                    {
                        return;
                    }
                }
                else if (touched.IsEmpty && OnMouseDownBackground(e.X, e.Y, e.Button, mouseHandlingFlags))
                {
                    return;
                }

                mouseCapture.inUse = true;
                mouseCapture.nodeTouched = touched;
                // A click on an element that was already selected before the press is what later
                // starts the editor.
                mouseCapture.selNodeTouched = wasSelected;
                mouseCapture.editorClosed = editorClosed;
                mouseCapture.relTouchX = e.X - WindowBaseX;
                mouseCapture.relTouchY = e.Y - WindowBaseY;
                mouseCapture.relNodeX = relNodeX;
                mouseCapture.relNodeY = relNodeY;
                if (mouseCapture.nodeTouched.IsNode)
                {
                    // The lowest link-line unit the drag has reached so far, as a unit index.
                    // Example: PinY 30 with a unit of 10 gives 3.
                    mouseCapture.minVerticalOffset = mouseCapture.nodeTouched.Node.Placement.PinY / mouseCapture.nodeTouched.Node.Placement.LinkLine.VerticalUnit;
                }
                else if (mouseCapture.nodeTouched.IsLinkLine)
                {
                    mouseCapture.minVerticalOffset = mouseCapture.nodeTouched.LinkLinePosition;
                }
                else
                {
                    mouseCapture.minVerticalOffset = 0;
                }
            }
        }

        /// <summary>
        /// Drags the touched node or the whole tree, or reports hovering.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            if (mouseCapture.inUse)
            {
                if ((mouseHandlingFlags & MouseHandlingFlags.MoveDetectThresholdReached) == 0)
                {
                    // Until the pointer leaves the system drag rectangle, a press is still a click
                    // and nothing is moved.
                    if (!IsOutOfDragThresholdArea(mouseCapture.relTouchX, mouseCapture.relTouchY, e.X - WindowBaseX, e.Y - WindowBaseY))
                    {
                        return;
                    }

                    mouseHandlingFlags |= MouseHandlingFlags.MoveDetectThresholdReached;
                    // At the start of a real drag the touch point is made relative to the dragged
                    // element's pin. The element then follows the pointer without jumping.
                    if (!mouseCapture.nodeTouched.IsEmpty && mouseCapture.nodeTouched.Node != doc.RootNode)
                    {
                        if (mouseCapture.nodeTouched.IsNode)
                        {
                            mouseCapture.relTouchX -= mouseCapture.nodeTouched.Node.Placement.PinX;
                            mouseCapture.relTouchY -= mouseCapture.nodeTouched.Node.Placement.PinY;
                        }
                        else if (mouseCapture.nodeTouched.IsLinkLine)
                        {
                            StructureNode.ILinkLine touchedLinkLine = mouseCapture.nodeTouched.Node.Placement.LinkLine;
                            mouseCapture.relTouchX -= touchedLinkLine.HorizontalOffsetAt(mouseCapture.nodeTouched.LinkLinePosition);
                            mouseCapture.relTouchY -= mouseCapture.nodeTouched.LinkLinePosition * touchedLinkLine.VerticalUnit;
                        }
                    }
                }

                // Dragging empty space or the root pans the whole tree. Here relTouch is still
                // relative to the tree origin.
                if (mouseCapture.nodeTouched.IsEmpty || mouseCapture.nodeTouched.Node == doc.RootNode)
                {
                    // Drag the whole tree.
                    SetWindowBaseXY(e.X - mouseCapture.relTouchX, e.Y - mouseCapture.relTouchY);
                    return;
                }

                IStructureUndoRedoBufferController undoRedoBufferController = controller.UndoRedoBufferController;
                IStructureNodeMoveRecorder overlapCheck = undoRedoBufferController != null ? undoRedoBufferController.MoveRecorder : NullStructureNodeMoveRecorder.Instance;

                StructureNode.ILinkLine linkLine = mouseCapture.nodeTouched.Node.Placement.LinkLine;
                int fromPosition;
                if (mouseCapture.nodeTouched.IsNode)
                {
                    fromPosition = linkLine.End.VerticalUnits;
                }
                else if (mouseCapture.nodeTouched.IsLinkLine)
                {
                    fromPosition = mouseCapture.nodeTouched.LinkLinePosition;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                // The target unit is the pointer height in link-line units, clamped at the top.
                // Example: pointer 47 px below the grab point with a unit of 10 gives unit 4.
                int toPosition = (e.Y - WindowBaseY - mouseCapture.relTouchY) / linkLine.VerticalUnit;
                if (toPosition < 0)
                {
                    toPosition = 0;
                }
                // The boolean tells MoveLinkLine whether the source unit lies below the lowest
                // point already reached in this drag.
                linkLine.MoveLinkLine(fromPosition, e.X - WindowBaseX - mouseCapture.relTouchX, toPosition, fromPosition > mouseCapture.minVerticalOffset, overlapCheck);
                if (toPosition < mouseCapture.minVerticalOffset)
                {
                    mouseCapture.minVerticalOffset = toPosition;
                }
                if (mouseCapture.nodeTouched.IsLinkLine)
                {
                    // A dragged unit changes its index, so both the capture and the selection are
                    // moved to the new index. The next move then starts from it.
                    doc.Selection = mouseCapture.nodeTouched = new StructureCursor(mouseCapture.nodeTouched.Node, toPosition);
                }
                Locate(doc.Selection);

                // Other controls showing the same tree are told to repaint now, so they follow the
                // drag at once.
                EventHandler broadcast = ClassBroadcast;
                if (broadcast != null)
                {
                    broadcast(this, new ClassBroadcastUpdateArgs(doc.RootNode));
                }
            }
            else
            {
                int relNodeX, relNodeY;
                StructureCursor hovered = HitTest(e.X - WindowBaseX, e.Y - WindowBaseY, out relNodeX, out relNodeY);
                if (hovered.IsNode)
                {
                    OnMouseOverAtNode(hovered.Node, e.X, e.Y, relNodeX, relNodeY);
                }
                else
                {
                    OnMouseOverBackground(e.X, e.Y);
                }
            }
        }

        /// <summary>
        /// Finishes mouse capturing and performs the click action.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            StructureCursor touched;
            int relNodeX, relNodeY;
            StructureDocument doc = Document;
            if (mouseCapture.inUse)
            {
                touched = mouseCapture.nodeTouched;
                relNodeX = mouseCapture.relNodeX;
                relNodeY = mouseCapture.relNodeY;
            }
            else if (doc != null)
            {
                touched = HitTest(e.X - WindowBaseX, e.Y - WindowBaseY, out relNodeX, out relNodeY);
            }
            else
            {
                relNodeY = relNodeX = 0;
                touched = StructureCursor.Empty;
            }

            // A press counts as a click only if the drag threshold was never crossed during this
            // press.
            bool notMoved = (mouseHandlingFlags & MouseHandlingFlags.MoveDetectThresholdReached) == 0;

            // 0 - nothing, 1 - start editing, 2 - context menu, 3 - background click.
            int action = 0;
            if (!touched.IsEmpty)
            {
                if (touched.IsNode)
                {
                    // Editing starts only on a second, motionless click on an already-selected
                    // node, and only if the override did not take the event.
                    if (!OnMouseUpAtNode(touched.Node, e.X, e.Y, relNodeX, relNodeY, e.Button, mouseHandlingFlags) && mouseCapture.inUse && notMoved && mouseCapture.selNodeTouched)
                    {
                        action = 1;
                    }
                }
                else if (touched.IsLinkLine && mouseCapture.inUse && notMoved && mouseCapture.selNodeTouched)
                {
                    action = 1;
                }
            }
            else if (mouseCapture.inUse && !mouseCapture.editorClosed && mouseCapture.nodeTouched.IsEmpty)
            {
                if (e.Button == MouseButtons.Right)
                {
                    if (notMoved)
                    {
                        action = 2;
                    }
                }
                else if (notMoved)
                {
                    action = 3;
                }
            }
            // Capture ends before the action runs, so the editor or menu started below sees no
            // capture in progress.
            mouseCapture.inUse = false;

            switch (action)
            {
                case 1:
                    // The editor gets the X offset from the node's left edge rather than from its
                    // pin.
                    StartEditor(new Point(relNodeX - touched.Node.Placement.Left, relNodeY));
                    break;

                case 2:
                    {
                        ContextMenu menu = GetContextMenu(StructureCursor.Empty);
                        if (menu != null)
                        {
                            menu.Show(this, new Point(e.X, e.Y));
                        }
                    }
                    break;

                case 3:
                    OnMouseUpBackground(e.X, e.Y, e.Button, mouseHandlingFlags);
                    break;
            }
        }

        /// <summary>
        /// Scrolls the window vertically.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Each full wheel notch of 120 scrolls ScrollFactor times the system line count.
            // Example: 10 × 3 = 30 px per notch. A delta under 120 gives 0 and does not scroll.
            int delta = ScrollFactor * SystemInformation.MouseWheelScrollLines * (e.Delta / 120);
            if (delta > 0)
            {
                // Scrolling up is limited to the current bar position, so the origin cannot pass
                // the top.
                SetWindowBaseXY(windowBaseX, windowBaseY + (ScrollBars.VertPosition < delta ? ScrollBars.VertPosition : delta));
            }
            else if (delta < 0)
            {
                // limit is minus the distance still left to scroll down. Scrolling down is allowed
                // only while content remains below, and by no more than that distance.
                int limit = (int)ScrollBars.VertPage + ScrollBars.VertPosition - ScrollBars.VertMaximum;
                if (limit < 0)
                {
                    SetWindowBaseXY(windowBaseX, windowBaseY + (limit > delta ? limit : delta));
                }
            }
        }

        /// <summary>
        /// Shows a hand cursor over nodes.
        /// </summary>
        /// <param name="hitTest">Hit test code.</param>
        /// <param name="message">Mouse message.</param>
        /// <returns>True if the cursor has been set.</returns>
        protected override bool OnSetCursor(int hitTest, int message)
        {
            // 1 is the client area.
            if (hitTest == 1 && Cursor == Cursors.Default && !mouseCapture.inUse)
            {
                StructureDocument doc = Document;
                if (doc != null)
                {
                    Point pt = PointToClient(Cursor.Position);
                    // The hand cursor shows whenever the point hits a node or a link line. Both
                    // produce a cursor with a node.
                    Cursor.Current = HitTest(pt.X - WindowBaseX, pt.Y - WindowBaseY).Node != null ? Cursors.Hand : Cursors.Arrow;
                }
                else
                {
                    Cursor.Current = Cursors.Arrow;
                }
                return true;
            }
            return base.OnSetCursor(hitTest, message);
        }

        /// <summary>
        /// Has the mouse left the area in which it is not considered dragging?
        /// </summary>
        /// <param name="fixX">Original X coordinate.</param>
        /// <param name="fixY">Original Y coordinate.</param>
        /// <param name="testX">Tested X coordinate.</param>
        /// <param name="testY">Tested Y coordinate.</param>
        /// <returns>True if the drag threshold has been exceeded.</returns>
        protected static bool IsOutOfDragThresholdArea(int fixX, int fixY, int testX, int testY)
        {
            Size dragSize = SystemInformation.DragSize;
            testX -= fixX;
            testY -= fixY;
            // The threshold is symmetric: more than the system drag width or height in any
            // direction counts as a drag.
            return -testX > dragSize.Width || testX > dragSize.Width || -testY > dragSize.Height || testY > dragSize.Height;
        }

        /// <summary>
        /// Finds the node or link line at the point.
        /// </summary>
        private StructureCursor HitTest(int x, int y)
        {
            // The overload reuses its own parameters as the out targets. Only the cursor is
            // returned.
            return HitTest(x, y, out x, out y);
        }

        /// <summary>
        /// Finds the node or link line at the point.
        /// </summary>
        /// <param name="x">X coordinate relative to the root pinning.</param>
        /// <param name="y">Y coordinate relative to the root pinning.</param>
        /// <param name="foundX">Receives the X coordinate relative to the found node.</param>
        /// <param name="foundY">Receives the Y coordinate relative to the found node.</param>
        /// <returns>The found cursor or an empty one.</returns>
        private StructureCursor HitTest(int x, int y, out int foundX, out int foundY)
        {
            StructureDocument doc = Document;
            if (doc != null)
            {
                int linkLinePosition;
                // The hit band of a link line is as wide as its drawn margin, and never narrower
                // than MinimumLinkLineNodeHeight (9 px).
                StructureNode node = doc.RootNode.TreeMemberAtPoint(x, y, 0, Math.Max(doc.LinkLineMargin * 2 + 1, MinimumLinkLineNodeHeight), out linkLinePosition, out foundX, out foundY);
                return new StructureCursor(node, linkLinePosition);
            }
            foundX = foundY = 0;
            return StructureCursor.Empty;
        }
        #endregion

        #region Keyboard and window events

        /// <summary>
        /// Navigation keys are handled by the control itself.
        /// </summary>
        /// <param name="keyData">The key.</param>
        /// <returns>True if the key is an input key.</returns>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Escape:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Insert:
                case Keys.Delete:
                case Keys.Shift | Keys.PageUp:
                case Keys.Shift | Keys.PageDown:
                case Keys.Shift | Keys.End:
                case Keys.Shift | Keys.Home:
                case Keys.Shift | Keys.Left:
                case Keys.Shift | Keys.Up:
                case Keys.Shift | Keys.Right:
                case Keys.Shift | Keys.Down:
                case Keys.Control | Keys.Delete:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        /// <summary>
        /// Translates keys to commands.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // While an editor is open, keys belong to the editor, and no navigation or command
            // runs here.
            if (activeDataEditor != null)
            {
                return;
            }

            switch (e.KeyData)
            {
                case Keys.Left:
                    ProcessCommand(Command.GoToLeft);
                    break;
                case Keys.A:
                case Keys.Shift | Keys.Left:
                    ProcessCommand(Command.MoveToLeft);
                    break;
                case Keys.Right:
                    ProcessCommand(Command.GoToRight);
                    break;
                case Keys.F:
                case Keys.Shift | Keys.Right:
                    ProcessCommand(Command.MoveToRight);
                    break;
                case Keys.Up:
                    ProcessCommand(Command.GoToUp);
                    break;
                case Keys.Shift | Keys.Up:
                    ProcessCommand(Command.MoveUpward);
                    break;
                case Keys.Down:
                    ProcessCommand(Command.GoToDown);
                    break;
                case Keys.Shift | Keys.Down:
                    ProcessCommand(Command.MoveDownward);
                    break;
                case Keys.Delete:
                    ProcessCommand(Command.DeleteNode);
                    break;
                case Keys.Control | Keys.Delete:
                    ProcessCommand(Command.DeleteTree);
                    break;
                case Keys.Return:
                case Keys.F2:
                    ProcessCommand(Command.StartEditing);
                    break;
                case Keys.Escape:
                    ProcessCommand(Command.CancelEditing);
                    break;
                case Keys.Space:
                    ProcessCommand(Command.Locate);
                    break;
                case Keys.W:
                    ProcessCommand(Command.InsertLeft);
                    break;
                case Keys.R:
                    ProcessCommand(Command.InsertRight);
                    break;
                case Keys.E:
                    ProcessCommand(Command.InsertAbove);
                    break;
                case Keys.X:
                    ProcessCommand(Command.InsertBelow);
                    break;
                case Keys.Shift | Keys.W:
                    ProcessCommand(Command.PasteLeft);
                    break;
                case Keys.Shift | Keys.R:
                    ProcessCommand(Command.PasteRight);
                    break;
                case Keys.Shift | Keys.E:
                    ProcessCommand(Command.PasteAbove);
                    break;
                case Keys.Shift | Keys.X:
                case Keys.Control | Keys.V:
                    ProcessCommand(Command.PasteBelow);
                    break;
                case Keys.Control | Keys.C:
                    ProcessCommand(Command.Copy);
                    break;
                case Keys.Control | Keys.X:
                    ProcessCommand(Command.Cut);
                    break;
                case Keys.F5:
                case Keys.Shift | Keys.F5:
                    // Both F5 cases share one branch. Shift selects a full remeasure, and plain F5
                    // only repaints.
                    if (e.Shift)
                    {
                        ProcessCommand(Command.RemeasureAll);
                    }
                    else
                    {
                        Invalidate();
                    }
                    break;
                // These keys are only marked handled so they do not reach the parent. Scrolling
                // for them is not bound here.
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Starts automatic measuring when the window exists.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Measuring needs a window to create a Graphics from, so it is put off until the
            // handle exists.
            UpdateAutoMeasuring();
        }

        /// <summary>
        /// Repaints the control with new system colors.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnSystemColorsChanged(EventArgs e)
        {
            base.OnSystemColorsChanged(e);
            Invalidate();
        }

        /// <summary>
        /// Updates the scroll bars to the new size.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollBars();
        }

        /// <summary>
        /// Repaints the selection.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            StructureDocument doc = Document;
            if (doc != null)
            {
                RefreshNode(doc.Selection);
            }
        }

        /// <summary>
        /// Repaints the selection.
        /// </summary>
        /// <param name="e">Eventing data.</param>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            StructureDocument doc = Document;
            if (doc != null)
            {
                RefreshNode(doc.Selection);
            }
        }

        /// <summary>
        /// Handles the horizontal scroll bar.
        /// </summary>
        protected override void OnHScroll(ScrollableControl.BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos)
        {
            base.OnHScroll(cmd, pos, track_pos);
            if (Document == null)
            {
                return;
            }

            switch (cmd)
            {
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.LineDec:
                    ProcessCommand(Command.ScrollRight);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.LineInc:
                    ProcessCommand(Command.ScrollLeft);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.PageDec:
                    ProcessCommand(Command.ScrollPageRight);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.PageInc:
                    ProcessCommand(Command.ScrollPageLeft);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.Min:
                    ProcessCommand(Command.ScrollAbsLeft);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.Max:
                    ProcessCommand(Command.ScrollAbsRight);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbPosition:
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbTrack:
                    {
                        // The thumb delta is applied to the origin with the opposite sign: moving
                        // the thumb right moves the tree left.
                        int delta = track_pos - pos;
                        if (delta != 0 && SetRoughWindowBaseXY(windowBaseX - delta, windowBaseY))
                        {
                            // While tracking, only the thumb position is set, and the range is
                            // recalculated after the drag ends.
                            if (cmd == ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbTrack)
                            {
                                ScrollBars.HorzPosition = track_pos;
                            }
                            else
                            {
                                UpdateScrollBars();
                            }
                        }
                    }
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.EndScroll:
                    UpdateScrollBars();
                    break;
            }
        }

        /// <summary>
        /// Handles the vertical scroll bar.
        /// </summary>
        protected override void OnVScroll(ScrollableControl.BuiltinScrollBars.ScrollBarCommand cmd, int pos, int track_pos)
        {
            base.OnVScroll(cmd, pos, track_pos);
            if (Document == null)
            {
                return;
            }

            switch (cmd)
            {
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.LineDec:
                    ProcessCommand(Command.ScrollDown);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.LineInc:
                    ProcessCommand(Command.ScrollUp);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.PageDec:
                    ProcessCommand(Command.ScrollPageDown);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.PageInc:
                    ProcessCommand(Command.ScrollPageUp);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.Min:
                    ProcessCommand(Command.ScrollAbsTop);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.Max:
                    ProcessCommand(Command.ScrollAbsBottom);
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbPosition:
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbTrack:
                    {
                        int delta = track_pos - pos;
                        if (delta != 0 && SetRoughWindowBaseXY(windowBaseX, windowBaseY - delta))
                        {
                            if (cmd == ScrollableControl.BuiltinScrollBars.ScrollBarCommand.ThumbTrack)
                            {
                                ScrollBars.VertPosition = track_pos;
                            }
                            else
                            {
                                UpdateScrollBars();
                            }
                        }
                    }
                    break;
                case ScrollableControl.BuiltinScrollBars.ScrollBarCommand.EndScroll:
                    UpdateScrollBars();
                    break;
            }
        }
        #endregion

        #region Document events

        private void document_NodesInserted(object sender, StructureDocumentNodesInsertedArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                // Document events may come from other threads. They are sent to the UI thread and
                // handled there.
                BeginInvoke(new StructureDocumentNodesInsertedHandler(document_NodesInserted), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    // Children are placed relative to the parent's pin plus its sub-offset, just
                    // below the node. Each inserted branch is invalidated in that space.
                    Point origin = e.Node.Placement.RelPinning(doc.RootNode);
                    origin.Offset(
                        e.Node.Placement.PinX + e.Node.Placement.SubOffset + WindowBaseX,
                        e.Node.Placement.PinY + e.Node.Placement.Height + WindowBaseY);
                    for (int i = e.AtIndex, ni = i + e.Count; i < ni; i++)
                    {
                        StructureNode.TreePlacement placement = e.Node[i].Placement;
                        Invalidate(new Rectangle(origin.X + placement.BranchLeft, origin.Y, placement.BranchRight - placement.BranchLeft, placement.BranchHeight));
                    }
                }
            }
        }

        private void document_NodesDeleting(object sender, StructureDocumentNodesDeletingArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodesDeletingHandler(document_NodesDeleting), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    Point origin = e.Node.Placement.RelPinning(doc.RootNode);
                    origin.Offset(
                        e.Node.Placement.PinX + e.Node.Placement.SubOffset + WindowBaseX,
                        e.Node.Placement.PinY + e.Node.Placement.Height + WindowBaseY);
                    for (int i = e.AtIndex, ni = i + e.Count; i < ni; i++)
                    {
                        StructureNode.TreePlacement placement = e.Node[i].Placement;
                        Invalidate(new Rectangle(origin.X + placement.BranchLeft, origin.Y, placement.BranchRight - placement.BranchLeft, placement.BranchHeight));
                    }
                }
            }
        }

        private void document_NodeBranchSizeChanged(object sender, StructureDocumentNodeChangeArgs e)
        {
            // This handler has no handle check because UpdateScrollBars works without a window.
            // BeginInvoke still needs one.
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodeChangeHandler(document_NodeBranchSizeChanged), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    UpdateScrollBars();
                }
            }
        }

        private void document_NodePlacementChanging(object sender, StructureDocumentNodePlacementChangeArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodePlacementChangeHandler(document_NodePlacementChanging), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    InvalidatePlacementChange(doc, e);
                }
            }
        }

        private void document_NodePlacementChanged(object sender, StructureDocumentNodePlacementChangeArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodePlacementChangeHandler(document_NodePlacementChanged), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    InvalidatePlacementChange(doc, e);
                }
            }
        }

        /// <summary>
        /// Repaints the node alone or its whole branch after a placement change.
        /// </summary>
        private void InvalidatePlacementChange(StructureDocument doc, StructureDocumentNodePlacementChangeArgs e)
        {
            // If only the left/right extent changed, the node alone is repainted. Any other change
            // repaints the whole branch, including the link-line margins.
            if ((e.Changes & ~(StructureNode.TreePlacement.Members.Left | StructureNode.TreePlacement.Members.Right)) == 0)
            {
                RefreshNode(e.Node);
            }
            else
            {
                int linkLineGap = e.Node.Document.LinkLineMargin;
                Point pinning = e.Node.Placement.RelPinning(doc.RootNode);
                // The rectangle is padded by the link-line margin at the sides and by 4 px above,
                // where the incoming link line is drawn, with 9 px added to the height.
                Invalidate(new Rectangle(
                    WindowBaseX + pinning.X + e.Node.Placement.BranchLeft - linkLineGap,
                    WindowBaseY + pinning.Y - 4,
                    e.Node.Placement.BranchWidth + linkLineGap * 2,
                    e.Node.Placement.BranchHeight + 9));
            }
        }

        private void document_NodeDataChanged(object sender, StructureDocumentNodeDataChangeArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodeDataChangeHandler(document_NodeDataChanged), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    RefreshNode(e.Node);
                }
            }
        }

        private void document_NodeDataRepaintRequest(object sender, StructureDocumentNodeChangeArgs e)
        {
            if (!IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new StructureDocumentNodeChangeHandler(document_NodeDataRepaintRequest), new object[] { sender, e });
                return;
            }

            StructureDocument doc = Document;
            if (doc != null && e.Node.Document == doc)
            {
                using (doc.SyncLock.AcquireReader())
                {
                    RefreshNode(e.Node);
                }
            }
        }

        private void document_SelectionChanged(object sender, StructureDocumentSelectionChangeArgs e)
        {
            if (activeDataEditor != null)
            {
                // The selection changes while the editor still holds locks and is in the middle of
                // its own work. Cancelling is put off until after this event.
                BeginInvoke(new MethodInvoker(CancelEditing));
            }
            StructureCursor oldSelection = e.OldSelection;
            if (!oldSelection.IsEmpty)
            {
                RefreshNode(e.OldSelection);
            }
            if (!e.NewSelection.IsEmpty)
            {
                RefreshNode(e.NewSelection);
            }
        }

        private void CancelEditing()
        {
            CloseEditor(true, false);
        }
        #endregion

        #region User interface

        /// <summary>
        /// Get bounds of the specified link line.
        /// </summary>
        /// <param name="cursor">The link line.</param>
        /// <returns>Empty rectangle on invalid input data. Non-empty otherwise.</returns>
        protected Rectangle GetNodeBounds(StructureCursor cursor)
        {
            if (cursor.IsNode)
            {
                return this.GetNodeBounds(cursor.Node);
            }
            if (cursor.IsLinkLine)
            {
                StructureDocument doc = Document;
                using (cursor.Node.SyncLock.AcquireReader())
                {
                    // Calculate absolute position of the pinning.
                    Point pt = cursor.Node.Placement.RelPinning(doc.RootNode);
                    StructureNode.ILinkLine linkLine = cursor.Node.Placement.LinkLine;
                    int length = linkLine.VerticalUnit;
                    pt.Offset(
                        WindowBaseX + linkLine.HorizontalOffsetAt(cursor.LinkLinePosition), 
                        WindowBaseY + linkLine.ExtraTop + cursor.LinkLinePosition * length);

                    // Create the rectangle of the link line.
                    return new Rectangle(
                        pt.X,
                        pt.Y,
                        1,
                        length);
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Get bounds of the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>Empty rectangle on invalid input data. Non-empty otherwise.</returns>
        protected Rectangle GetNodeBounds(StructureNode node)
        {
            Rectangle nodeRect = node.Placement.RelBounds(Document.RootNode);
            nodeRect.Offset(WindowBaseX, WindowBaseY);
            return nodeRect;
        }

        /// <summary>
        /// Redraw the specified link line.
        /// </summary>
        /// <param name="cursor">The link line.</param>
        protected void RefreshNode(StructureCursor cursor)
        {
            if (!cursor.IsEmpty)
            {
                using (cursor.Node.SyncLock.AcquireReader())
                {
                    Rectangle r = GetNodeBounds(cursor);
                    if (cursor.IsLinkLine)
                    {
                        // The caret rectangle of a link line is one pixel wide. It is widened
                        // around its centre to the margin width. Example: margin 3 gives 7 px,
                        // excess -6, shifted left by 3.
                        int cmrg = cursor.Node.Document.LinkLineMargin * 2 + 1;
                        int excess;
                        if ((excess = r.Width - cmrg) < 0)
                        {
                            r.Offset(excess / 2, 0);
                            r.Width = cmrg;
                        }
                        // Short units are stretched to at least MinimumLinkLineNodeHeight (9 px)
                        // and centred vertically.
                        if ((excess = r.Height - MinimumLinkLineNodeHeight) < 0)
                        {
                            r.Offset(0, excess / 2);
                            r.Height = MinimumLinkLineNodeHeight;
                        }
                    }
                    Invalidate(r);
                }
            }
        }

        /// <summary>
        /// Redraw the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        protected void RefreshNode(StructureNode node)
        {
            Invalidate(GetNodeBounds(node));
        }

        /// <summary>
        /// Redraw the specified link line and its subtree.
        /// </summary>
        /// <param name="cursor">The link line.</param>
        protected void RefreshTree(StructureCursor cursor)
        {
            if (!cursor.IsEmpty)
            {
                RefreshTree(cursor.Node);
            }
        }

        /// <summary>
        /// Redraw the specified node and its subtree.
        /// </summary>
        /// <param name="node">The node.</param>
        protected void RefreshTree(StructureNode node)
        {
            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            if (node == null)
            {
                node = doc.RootNode;
            }

            Rectangle nodeRect = new Rectangle(
                node.Placement.BranchLeft,
                0,
                node.Placement.BranchWidth,
                node.Placement.BranchHeight);
            // Branch bounds are relative to the node pin, so they are moved into root space and
            // then into window space.
            nodeRect.Offset(node.Placement.RelPinning(doc.RootNode));
            nodeRect.Offset(WindowBaseX, WindowBaseY);
            int linkLineGap = node.Document.LinkLineMargin;
            // The padding matches InvalidatePlacementChange, plus one pixel more in width and 5 px
            // in height.
            nodeRect.Offset(-linkLineGap, -4);
            nodeRect.Size = new Size(
                nodeRect.Width + linkLineGap * 2 + 1,
                nodeRect.Height + 5);
            Invalidate(nodeRect);
        }

        /// <summary>
        /// Scroll window to the nearest position to show link line or node.
        /// </summary>
        /// <param name="cursor">Node to be made visible.</param>
        protected void Locate(StructureCursor cursor)
        {
            if (!cursor.IsEmpty)
            {
                Rectangle r = GetNodeBounds(cursor);
                if (cursor.IsLinkLine)
                {
                    int cmrg = cursor.Node.Document.LinkLineMargin * 2 + 1;
                    int excess;
                    if ((excess = r.Width - cmrg) < 0)
                    {
                        r.Offset(excess / 2, 0);
                        r.Width = cmrg;
                    }
                    if ((excess = r.Height - MinimumLinkLineNodeHeight) < 0)
                    {
                        r.Offset(0, excess / 2);
                        r.Height = MinimumLinkLineNodeHeight;
                    }
                }
                Locate(r);
            }
        }

        /// <summary>
        /// Scroll window to the nearest position to show a node.
        /// </summary>
        /// <param name="node">Node to be made visible.</param>
        protected void Locate(StructureNode node)
        {
            if (node != null)
            {
                Locate(GetNodeBounds(node));
            }
        }

        /// <summary>
        /// Scroll window to the nearest position to show a rect.
        /// </summary>
        /// <param name="rect">Rectangle to be made visible.</param>
        protected void Locate(Rectangle rect)
        {
            // Calculate minimum translation.
            Rectangle clientRect = this.ClientRectangle;
            int start_dx;
            int start_dy;

            int dx;
            // Scrolling is needed when exactly one horizontal edge is inside. If the rectangle is
            // fully inside, or wider than the client on both sides, the view stays.
            if (clientRect.Left < rect.Left ^ clientRect.Right > rect.Right)
            {
                // Scrolling by X-axis is necessary.
                if ((dx = clientRect.Left - rect.Left) < 0)
                {
                    dx = clientRect.Right - rect.Right;
                }
            }
            else
            {
                dx = 0;
            }
            start_dx = dx;

            int dy;
            if (clientRect.Top < rect.Top ^ clientRect.Bottom > rect.Bottom)
            {
                // Scrolling by Y-axis is necessary.
                if ((dy = clientRect.Top - rect.Top) < 0)
                {
                    dy = clientRect.Bottom - rect.Bottom;
                }
            }
            else
            {
                dy = 0;
            }
            start_dy = dy;

            this.SetWindowBaseXY(
                this.windowBaseX + start_dx,
                this.windowBaseY + start_dy);
        }

        /// <summary>
        /// Get any node on the edge of a linear tree.
        /// </summary>
        /// <param name="tree">A tree node.</param>
        /// <returns>The edge node.</returns>
        protected StructureNode GetBottomNodeOfLinearTree(StructureNode tree)
        {
            if (tree == null)
            {
                throw new ArgumentNullException("tree");
            }
            while (tree.Count > 0)
            {
                // A branch that splits has no single bottom node, and null is returned.
                if (tree.Count > 1)
                {
                    return null;
                }

                tree = tree[0];
            }
            return tree;
        }

        /// <summary>
        /// Signals the user that the operation is not possible.
        /// </summary>
        private void NotifyInvalidOperation()
        {
            XApplicationUtility.Beep();
        }
        #endregion

        #region Navigation support

        private StructureCursor GetLeftmostNeighbor(StructureNode node, int stripe_top, int stripe_height)
        {
            // Branches that end above the stripe are skipped. A branch is not searched past its
            // own height.
            if (stripe_top < node.Placement.BranchHeight)
            {
                StructureNode.ILinkLine linkLine = node.Placement.LinkLine;
                // The stripe top is turned into a link-line unit index, clamped to 0 for stripes
                // inside the extra top margin.
                int position = (stripe_top - linkLine.ExtraTop) / linkLine.VerticalUnit;
                if (position < 0)
                {
                    position = 0;
                }
                if (position < linkLine.End.VerticalUnits)
                {
                    return new StructureCursor(node, position);
                }
                // Past the link line, the node itself is a hit only if the stripe starts above the
                // node's bottom. Otherwise the search goes into the children from the left.
                if (stripe_top < node.Placement.PinY + node.Placement.Height)
                {
                    return new StructureCursor(node);
                }
                stripe_top -= node.Placement.PinY + node.Placement.Height;
                for (int i = 0; i < node.Count; i++)
                {
                    StructureCursor found = GetLeftmostNeighbor(node[i], stripe_top, stripe_height);
                    if (!found.IsEmpty)
                    {
                        return found;
                    }
                }
            }
            return StructureCursor.Empty;
        }

        private StructureCursor GetRightmostNeighbor(StructureNode node, int stripe_top, int stripe_height)
        {
            if (stripe_top < node.Placement.BranchHeight)
            {
                StructureNode.ILinkLine linkLine = node.Placement.LinkLine;
                int position = (stripe_top - linkLine.ExtraTop) / linkLine.VerticalUnit;
                if (position < 0)
                {
                    position = 0;
                }
                if (position < linkLine.End.VerticalUnits)
                {
                    return new StructureCursor(node, position);
                }
                // The node check here is the same as in GetLeftmostNeighbor, written as a
                // subtraction. Children are searched from the right.
                stripe_top -= node.Placement.PinY + node.Placement.Height;
                if (stripe_top < 0)
                {
                    return new StructureCursor(node);
                }
                for (int i = node.Count - 1; i >= 0; i--)
                {
                    StructureCursor found = GetRightmostNeighbor(node[i], stripe_top, stripe_height);
                    if (!found.IsEmpty)
                    {
                        return found;
                    }
                }
            }
            return StructureCursor.Empty;
        }

        /// <summary>
        /// Searches the node or link line nearest to the axis below the limit.
        /// </summary>
        /// <returns>False if an exact match has been found and the search should stop.</returns>
        private bool GetNearestNodeBelow(StructureNode node, int yLimit, int xAxis, ref int currentXDelta, ref StructureCursor cursor, int exceptChild)
        {
            if (yLimit < node.Placement.BranchHeight)
            {
                StructureNode.ILinkLine linkLine = node.Placement.LinkLine;
                int position = (yLimit - linkLine.ExtraTop) / linkLine.VerticalUnit;
                if (position < 0)
                {
                    position = 0;
                }
                if (position < linkLine.End.VerticalUnits)
                {
                    // Candidates are ranked by horizontal distance from the starting axis. An
                    // earlier candidate wins a tie.
                    int delta = Math.Abs(xAxis - linkLine.HorizontalOffsetAt(position));
                    if (cursor.IsEmpty || delta < currentXDelta)
                    {
                        currentXDelta = delta;
                        cursor = new StructureCursor(node, position);
                        // A distance of 0 is an exact match, and false stops all further
                        // searching.
                        return delta > 0;
                    }
                }
                else
                {
                    yLimit -= node.Placement.PinY + node.Placement.Height;
                    if (yLimit < 0)
                    {
                        int delta = Math.Abs(xAxis - node.Placement.PinX);
                        if (cursor.IsEmpty || delta < currentXDelta)
                        {
                            currentXDelta = delta;
                            cursor = new StructureCursor(node);
                            return delta > 0;
                        }
                    }
                    else
                    {
                        for (int i = 0, ni = node.Count; i < ni; i++)
                        {
                            if (i != exceptChild)
                            {
                                StructureNode child = node[i];
                                // The axis is moved into each child's frame by taking off the
                                // child's pin X.
                                if (!GetNearestNodeBelow(child, yLimit, xAxis - child.Placement.PinX, ref currentXDelta, ref cursor, -1))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private bool GetNearestNodeBelow(StructureNode node, int yLimit, int xAxis, ref int currentXDelta, ref StructureCursor cursor)
        {
            return GetNearestNodeBelow(node, yLimit, xAxis, ref currentXDelta, ref cursor, -1);
        }
        #endregion

        #region Drawing support

        /// <summary>
        /// Color used to deisgnate bright status-independent node highlighting.
        /// </summary>
        private static readonly Brush HighlightColorBrush = new SolidBrush(
            System.Windows.Forms.ControlPaint.LightLight(System.Windows.Forms.ControlPaint.LightLight(Color.Magenta)));

        /// <summary>
        /// Paints the whole tree.
        /// </summary>
        /// <param name="pe">Eventing data.</param>
        protected override void OnPaint(PaintEventArgs pe)
        {
            StructureDocument doc = Document;
            if (doc == null)
            {
                return;
            }

            using (doc.SyncLock.AcquireReader())
            {
                // The rendering origin follows the tree origin, so hatch and texture patterns stay
                // fixed to the tree while it scrolls.
                pe.Graphics.RenderingOrigin = new Point(windowBaseX, windowBaseY);
                StructureRenderOptions options = StructureRenderOptions.None;
                if (Focused)
                {
                    options |= StructureRenderOptions.Focused;
                    if (ShowFocusCues)
                    {
                        options |= StructureRenderOptions.FocusCues;
                    }
                }

                PaintEngineData data = new PaintEngineData(doc.Selection, highlightedTree, windowBaseX, windowBaseY, pe, options);
                try
                {
                    PaintEngine(doc.RootNode, ref data);
                    // The link-line caret is drawn after the whole tree. Lines painted later would
                    // otherwise cover it.
                    if (!data.linkLineCursorBounds.IsEmpty)
                    {
                        int cmrg = data.selection.Node.Document.LinkLineMargin * 2 + 1;
                        Rectangle r = data.linkLineCursorBounds;
                        int excess;
                        if ((excess = r.Width - cmrg) < 0)
                        {
                            r.Offset(excess / 2, 0);
                            r.Width = cmrg;
                        }
                        if ((excess = r.Height - MinimumLinkLineNodeHeight) < 0)
                        {
                            r.Offset(0, excess / 2);
                            r.Height = MinimumLinkLineNodeHeight;
                        }
                        RenderBackground(pe.Graphics, r.Left, r.Top, r.Width, r.Height, data.options | StructureRenderOptions.Selected);
                        if ((data.options & StructureRenderOptions.FocusCues) != 0)
                        {
                            ControlPaint.DrawFocusRectangle(pe.Graphics, r);
                        }
                    }
                }
                finally
                {
                    data.Dispose();
                }
            }
        }

        /// <summary>
        /// Paints the node and its subtree recursively.
        /// </summary>
        /// <param name="node">The node to be painted.</param>
        /// <param name="data">Painting state.</param>
        private void PaintEngine(StructureNode node, ref PaintEngineData data)
        {
            // Branches with no size, and branches outside the clip rectangle, are skipped together
            // with all their children.
            if (node.Placement.BranchHeight > 0 && node.Placement.BranchWidth > 0 && node.Placement.BranchVisible(data.CurrentX, data.CurrentY, data.pe.ClipRectangle))
            {
                bool highlighted = !data.highlight.IsEmpty && data.highlight.Node == node;
                RenderLinkLine(
                    node,
                    data.pe.Graphics,
                    data.CurrentX,
                    data.CurrentY,
                    data.selection,
                    data.keepHighlight || (data.highlight.IsLinkLine && data.highlight.Node == node),
                    data.keepHighlight ? -1 : data.highlight.LinkLinePosition,
                    ref data.linkLineCursorBounds);

                // The node being edited is not drawn, so the editor's own surface stays uncovered.
                if (activeDataEditor == null || activeDataEditor.Node != node)
                {
                    if (node.Placement.NodeVisible(data.CurrentX, data.CurrentY, data.pe.ClipRectangle))
                    {
                        RenderData(
                            node,
                            data.pe.Graphics,
                            data.CurrentX + node.Placement.PinX,
                            data.CurrentY + node.Placement.PinY,
                            data.selection,
                            data.keepHighlight || highlighted ? data.options | StructureRenderOptions.Highlighted : data.options);
                        if ((data.options & StructureRenderOptions.FocusCues) != 0 && node == data.selection.SelectedNode)
                        {
                            Rectangle focusRect = new Rectangle(
                                data.CurrentX + node.Placement.PinX + node.Placement.Left,
                                data.CurrentY + node.Placement.PinY,
                                node.Placement.Width,
                                node.Placement.Height);
                            ControlPaint.DrawFocusRectangle(data.pe.Graphics, focusRect);
                        }
                    }
                }

                // Once a highlighted node is reached, keepHighlight carries the highlight down to
                // all its descendants and is reset when the recursion returns.
                if (highlighted)
                {
                    data.keepHighlight = true;
                }
                // Children are drawn relative to the parent's pin plus sub-offset, just below the
                // node. This offset is undone after the loop.
                data.CurrentX += node.Placement.PinX + node.Placement.SubOffset;
                data.CurrentY += node.Placement.PinY + node.Placement.Height;
                // Children are drawn from last to first, so earlier siblings end up on top.
                for (int i = node.Count - 1; i >= 0; i--)
                {
                    PaintEngine(node[i], ref data);
                }
                data.CurrentX -= node.Placement.PinX + node.Placement.SubOffset;
                data.CurrentY -= node.Placement.PinY + node.Placement.Height;
                if (highlighted)
                {
                    data.keepHighlight = false;
                }
            }
        }

        /// <summary>
        /// Render node data.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="graphics">Drawing device.</param>
        /// <param name="x">X coordinate of the node pinning.</param>
        /// <param name="y">Y coordinate of the node pinning.</param>
        /// <param name="selection">Current selection.</param>
        /// <param name="options">Rendering options.</param>
        protected virtual void RenderData(StructureNode node, Graphics graphics, int x, int y, StructureCursor selection, StructureRenderOptions options)
        {
            string text = node.Data as string;
            if (text != null)
            {
                RenderBackground(node, graphics, x, y, selection, options);
                Rectangle textRect = new Rectangle(
                    x + node.Placement.Left + 1,
                    y + 1,
                    node.Placement.Right - node.Placement.Left - 2,
                    node.Placement.Height - 2);
                StringDataEditor.GenericDrawText(graphics, text, Font, Color.Black, Color.Transparent, textRect);
                return;
            }
            RenderDataUnknown(node, graphics, x, y, selection, options);
        }

        /// <summary>
        /// Render data of a node whose data type is not known.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="graphics">Drawing device.</param>
        /// <param name="x">X coordinate of the node pinning.</param>
        /// <param name="y">Y coordinate of the node pinning.</param>
        /// <param name="selection">Current selection.</param>
        /// <param name="options">Rendering options.</param>
        protected virtual void RenderDataUnknown(StructureNode node, Graphics graphics, int x, int y, StructureCursor selection, StructureRenderOptions options)
        {
            if (!RenderBackground(node, graphics, x, y, selection, options))
            {
                graphics.FillRectangle(Brushes.LightGray, x + node.Placement.Left + 1, y + 1, node.Placement.Width - 2, node.Placement.Height - 2);
                graphics.DrawRectangle(Pens.Gray, x + node.Placement.Left, y, node.Placement.Width - 1, node.Placement.Height - 1);
            }
        }

        /// <summary>
        /// Render the background of a selected or highlighted area.
        /// </summary>
        /// <returns>True if anything has been drawn.</returns>
        protected bool RenderBackground(Graphics graphics, int x, int y, int width, int height, StructureRenderOptions options)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if ((options & StructureRenderOptions.Selected) != 0)
            {
                bool focused = (options & StructureRenderOptions.Focused) != 0;
                // Width and height are reduced by 1 so the outline stays inside the given
                // rectangle.
                graphics.DrawRectangle(focused ? SystemPens.Highlight : SystemPens.ControlDark, x, y, width - 1, height - 1);
                if (focused)
                {
                    using (Brush brush = new SolidBrush(ControlPaint.LightLight(ControlPaint.LightLight(SystemColors.Highlight))))
                    {
                        graphics.FillRectangle(brush, x + 1, y + 1, width - 2, height - 2);
                    }
                }
                else
                {
                    graphics.FillRectangle(SystemBrushes.Control, x + 1, y + 1, width - 2, height - 2);
                }
            }
            else if ((options & StructureRenderOptions.Highlighted) != 0)
            {
                graphics.FillRectangle(HighlightColorBrush, x + 1, y, width - 2, height);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Render the background of a node.
        /// </summary>
        /// <returns>True if anything has been drawn.</returns>
        protected bool RenderBackground(StructureNode node, Graphics graphics, int x, int y, StructureCursor selection, StructureRenderOptions options)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            if (node == selection.SelectedNode)
            {
                options |= StructureRenderOptions.Selected;
            }
            return RenderBackground(graphics, x + node.Placement.Left, y, node.Placement.Width, node.Placement.Height, options);
        }

        /// <summary>
        /// Render a link line.
        /// </summary>
        /// <param name="node">Node (root of a whole tree).</param>
        /// <param name="graphics">Drawing device.</param>
        /// <param name="x">GDI X coordinate for node rendering origin.</param>
        /// <param name="y">GDI Y coordinate for node rendering origin.</param>
        /// <param name="selection">Current selection.</param>
        /// <param name="highlight">Is the node under the mouse cursor?</param>
        /// <param name="highlightLinkLinePos">If >=0 then draw link line highlight to the start of Pos'th parent (0 = this).
        /// Otherwise no highlight activity.</param>
        /// <param name="cursorBounds">Destination for bounds of the caret rectangle.</param>
        protected void RenderLinkLine(StructureNode node, Graphics graphics, int x, int y, StructureCursor selection, bool highlight, int highlightLinkLinePos, ref Rectangle cursorBounds)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            Pen pen = System.Drawing.Pens.LightGray;
            // A negative position means the whole link line is highlighted, from the parent
            // connection down.
            bool highlightPart = highlight && highlightLinkLinePos < 0;
            int linkLineMargin = node.Document.LinkLineMargin;
            int linkLineWidth = linkLineMargin * 2 + 1;

            // Search the index of link line that contains the caret.
            int selectLinkLinePos = selection.Node == node && selection.IsLinkLine ? selection.LinkLinePosition : -1;

            // Start from the parent (it must be also inside the clipping area because it contains links).
            StructureNode.ILinkLine linkLine = node.Placement.LinkLine;
            int length = linkLine.VerticalUnit;
            // Every link line starts with a fixed vertical drop below the parent, then goes
            // sideways to the parent offset.
            int newY = y + StructureNode.TreePlacement.MinimumPinYParent;
            int newX = x + linkLine.ParentOffset;
            GraphicsPath path = new GraphicsPath();
            if (highlightPart)
            {
                RenderLinkLineHighlightV(graphics, x, y, newY, linkLineMargin, linkLineWidth);
                RenderLinkLineHighlightH(graphics, x, newX, newY, linkLineMargin, linkLineWidth);
            }
            path.AddLine(x, y, x, newY);
            path.AddLine(x, newY, newX, newY);
            x = newX;
            y = newY;

            for (int i = 0, ni = linkLine.Count; i < ni; i++)
            {
                // Draw each branch of the link line.
                StructureNode.LinkLineNode unit = linkLine[i];

                // Need to draw a caret at this line?
                if (selectLinkLinePos >= 0)
                {
                    // Do the position fit in this part?
                    if (selectLinkLinePos < unit.VerticalUnits)
                    {
                        int extraBottom = linkLine.ExtraBottom;
                        // The caret covers the selected unit without the extra margins at its
                        // ends.
                        cursorBounds = new Rectangle(
                            x, y + extraBottom + selectLinkLinePos * length,
                            1, length - linkLine.ExtraTop - extraBottom);
                    }
                    // The position is counted down by each segment's unit count until it falls
                    // inside the right segment.
                    selectLinkLinePos -= unit.VerticalUnits;
                }

                // The paired node can be subordinated to this one or not.
                newX = x + unit.HorizontalOffset;
                newY = y + unit.VerticalUnits * length;
                path.AddLine(x, y, x, newY);
                path.AddLine(x, newY, newX, newY);

                // Handle link line highlight.
                for (; ; )
                {
                    if (highlightPart)
                    {
                        RenderLinkLineHighlightV(graphics, x, y, newY, linkLineMargin, linkLineWidth);
                        RenderLinkLineHighlightH(graphics, x, newX, newY, linkLineMargin, linkLineWidth);
                        break;   // the block is completed
                    }
                    if (highlight)
                    {                        
                        // Once the highlight start is inside this segment, y moves to it and the
                        // loop runs again to draw from there. Later segments are drawn in full.
                        if (highlightLinkLinePos < unit.VerticalUnits)
                        {
                            // Found highlighting position
                            y += highlightLinkLinePos * length;
                            highlightPart = true;
                            continue;
                        }
                    }
                    break;
                }
                highlightLinkLinePos -= unit.VerticalUnits;

                x = newX;
                y = newY;
            }

            // Finally vertical part of the link line coming to the node:
            path.AddLine(x, y, x, y + StructureNode.TreePlacement.MinimumPinY - StructureNode.TreePlacement.MinimumPinYParent - 1);

            // Finished. Flush the graphics path to the device.
            graphics.DrawPath(pen, path);
        }

        /// <summary>
        /// The horizontal highlight is drawn in either direction, and widened by the margin on both
        /// ends.
        /// </summary>
        private void RenderLinkLineHighlightH(Graphics graphics, int x1, int x2, int y, int linkLineMargin, int linkLineWidth)
        {
            if (x1 < x2)
            {
                // Increment --->
                graphics.FillRectangle(
                    HighlightColorBrush,
                    x1 - linkLineMargin,
                    y - linkLineMargin,
                    x2 - x1 + linkLineWidth,
                    linkLineWidth);
            }
            else
            {
                // <--- Decrement
                graphics.FillRectangle(
                    HighlightColorBrush,
                    x2 - linkLineMargin,
                    y - linkLineMargin,
                    x1 - x2 + linkLineWidth,
                    linkLineWidth);
            }
        }

        private void RenderLinkLineHighlightV(Graphics graphics, int x, int y1, int y2, int linkLineMargin, int linkLineWidth)
        {
            // Increment |
            //          \|/
            graphics.FillRectangle(
                HighlightColorBrush,
                x - linkLineMargin,
                y1,
                linkLineWidth,
                y2 - y1);
        }

        /// <summary>
        /// Highlights the tree for a short time.
        /// </summary>
        /// <param name="cursor">The tree to be highlighted or an empty cursor.</param>
        private void SetHighlightedTree(StructureCursor cursor)
        {
            // Both the old and the new tree are repainted. The timer is started only for a
            // non-empty highlight.
            if (cursor != highlightedTree)
            {
                if (!highlightedTree.IsEmpty)
                {
                    RefreshTree(highlightedTree);
                }
                highlightedTree = cursor;
                if (!highlightedTree.IsEmpty)
                {
                    RefreshTree(highlightedTree);
                    if (highlightTurnOffTimer != null)
                    {
                        highlightTurnOffTimer.Start();
                    }
                }
            }
        }

        private void highlightTurnOffTimer_Tick(object sender, EventArgs e)
        {
            SetHighlightedTree(StructureCursor.Empty);
            if (highlightTurnOffTimer != null)
            {
                highlightTurnOffTimer.Stop();
            }
        }
        #endregion

        #region Special functions

        /// <summary>
        /// Handles structureControl_ClassBroadcast messages.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Eventing data.</param>
        private void structureControl_ClassBroadcast(object sender, EventArgs e)
        {
            if (IsHandleCreated)
            {
                StructureDocument doc = Document;
                if (doc == null)
                {
                    return;
                }

                ClassBroadcastUpdateArgs args = e as ClassBroadcastUpdateArgs;
                if (args != null)
                {
                    if (object.ReferenceEquals(doc.RootNode, args.RootNode))
                    {
                        // Only instances showing the same root repaint now, synchronously, so they
                        // keep pace with a drag in another instance.
                        Update();
                    }
                }
            }
        }

        #region Undo/redo handling
        private void AcquireUndoRedoFocus(IStructureController controller, StructureDocument doc)
        {
            if (controller != null && doc != null)
            {
                using (doc.SyncLock.AcquireWriter())
                {
                    IStructureUndoRedoBufferController undoRedoBufferController = controller.UndoRedoBufferController;
                    if (undoRedoBufferController != null)
                    {
                        using (undoRedoBufferController.SyncLock.AcquireWriter())
                        {
                            // Focus is taken before the transaction begins. If BeginTransaction
                            // fails, focus is handed back so the buffer is not left owned by this
                            // control.
                            undoRedoBufferController.TakeFocus(this, UndoRedoFocusLostHandler_handler);
                            try
                            {
                                undoRedoBufferController.BeginTransaction();
                            }
                            catch
                            {
                                undoRedoBufferController.ReleaseFocus(this);
                                throw;
                            }
                        }
                    }
                }
            }
        }

        private void ReleaseUndoRedoFocus(IStructureController controller, StructureDocument doc, bool cancel)
        {
            ReleaseUndoRedoFocus(controller, doc, cancel, true);
        }

        private void ReleaseUndoRedoFocus(IStructureController controller, StructureDocument doc, bool cancel, bool userInvoked)
        {
            if (controller != null && doc != null)
            {
                using (doc.SyncLock.AcquireWriter())
                {
                    IStructureUndoRedoBufferController undoRedoBufferController = controller.UndoRedoBufferController;
                    if (undoRedoBufferController != null)
                    {
                        using (undoRedoBufferController.SyncLock.AcquireWriter())
                        {
                            // When the buffer takes focus away, userInvoked is false. The open
                            // transaction is still rolled back, but focus is not released because
                            // it is no longer held.
                            if (!userInvoked || undoRedoBufferController.Focused(this))
                            {
                                if (undoRedoBufferController.InTransaction)
                                {
                                    if (cancel)
                                    {
                                        undoRedoBufferController.RollbackTransaction();
                                    }
                                    else
                                    {
                                        undoRedoBufferController.CommitTransaction();
                                    }
                                }
                                if (userInvoked)
                                {
                                    undoRedoBufferController.ReleaseFocus(this);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void UndoRedoFocusLostHandler(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                // The buffer may report lost focus on any thread. It is handled synchronously on
                // the UI thread before the buffer goes on.
                Invoke(UndoRedoFocusLostHandler_handler, new object[] { sender, e });
                return;
            }
            ReleaseUndoRedoFocus(controller, Document, true, false);
        }
        #endregion

        #region Data editor handling
        private void DataEditorClosed(object sender, EventArgs e)
        {
            if (uiActionsCascade != null)
            {
                uiActionsCascade.Primary = null;
            }

            if (activeDataEditor != null)
            {
                StructureNode node = activeDataEditor.Node;
                IStructureController controller = this.controller;
                StructureDocument document = this.Document;
                if (controller != null && document != null && document.RootNode.IsTreeMember(node))
                {
                    IStructureUndoRedoBufferController undoRedoBufferController = controller.UndoRedoBufferController;
                    IStructureNodeMoveRecorder overlapCheck = undoRedoBufferController != null ? undoRedoBufferController.MoveRecorder : null;
                    // The node is measured again after editing, because its content and size may
                    // have changed.
                    MeasureNodeData(node, true, overlapCheck != null ? overlapCheck : NullStructureNodeMoveRecorder.Instance);
                }
                RefreshNode(node);
                activeDataEditor.Closed -= new EventHandler(DataEditorClosed);
                activeDataEditor.Relocated -= new EventHandler(DataEditorRelocated);
                activeDataEditor = null;

                // The transaction opened for editing is rolled back if CloseEditor has not already
                // committed it and released focus.
                ReleaseUndoRedoFocus(controller, document, true);
            }
        }

        void DataEditorRelocated(object sender, EventArgs e)
        {
            UpdateScrollBars();
        }
        #endregion

        #region Context menu functions
        /// <summary>
        /// Creates a context menu instance after current conditions.
        /// </summary>
        /// <param name="cursor">A requested cursor instance.</param>
        /// <returns>The created menu instance or null if no menu is required or defined.</returns>
        protected ContextMenu GetContextMenu(StructureCursor cursor)
        {
            if (contextMenuTemplate == null)
            {
                contextMenuTemplate = this.CreateContextMenuTemplate();
                // User items are always placed after the default items, behind a separator.
                contextMenuTemplate.Add(
                    MenuTemplateSeparator.DefaultInstance,
                    customContextMenuItems);
            }
            if (contextMenu == null)
            {
                this.contextMenu = new TemplateContextMenu(contextMenuIcons, contextMenuTemplate);
            }
            // No menu is returned when the template produced no items.
            return contextMenu.MenuItems.Count > 0 ? contextMenu : null;
        }

        private void RecycleContextMenu()
        {
            if (contextMenu != null)
            {
                contextMenu.Dispose();
                contextMenu = null;
            }
        }

        /// <summary>
        /// Creates the default context menu template.
        /// </summary>
        /// <returns>The menu template.</returns>
        protected virtual MenuTemplate CreateContextMenuTemplate()
        {
            IUICommandProvider uiCommands = this.UICommands;
            return new MenuTemplate(new MenuTemplateItem[]
            {
                new MenuTemplateCommand(uiCommands["Edit.Undo"]),
                new MenuTemplateCommand(uiCommands["Edit.Redo"]),
                MenuTemplateSeparator.DefaultInstance,
                new MenuTemplateCommand(uiCommands["Edit.Cut"]),
                new MenuTemplateCommand(uiCommands["Edit.Copy"]),
                new MenuTemplateCommand(uiCommands["Edit.Paste"]),
                new MenuTemplateCommand(uiCommands["Edit.Delete"]),
                MenuTemplateSeparator.DefaultInstance,
                new MenuTemplateLocalizedSubmenu(
                    new LocalizedString("MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuFormat"),
                    new MenuTemplate(new MenuTemplateItem[]
                    {
                        new MenuTemplateCommand(uiCommands["Format.Spacing0"]),
                        new MenuTemplateCommand(uiCommands["Format.Spacing1"]),
                        new MenuTemplateCommand(uiCommands["Format.Spacing2"]),
                        new MenuTemplateCommand(uiCommands["Format.Spacing3"])
                    }))
            });
        }
        #endregion

        #region User interface functions

        /// <summary>
        /// Insert UI predicates by default.
        /// </summary>
        /// <param name="uiPredicates">Script container.</param>
        protected virtual void InitializeUIPredicates(PredicateContainer uiPredicates)
        {
            DocumentPresentPredicate documentPresent = new DocumentPresentPredicate(this);
            uiPredicates.Add("Document.Present", documentPresent);
            uiPredicates.Add("Edit.UndoAvailable", new AndPredicate(
                documentPresent,
                new UndoAvailablePredicate(this)));
            uiPredicates.Add("Edit.RedoAvailable", new AndPredicate(
                documentPresent,
                new RedoAvailablePredicate(this)));
            uiPredicates.Add("Edit.RemoveNodeAvailable", new AndPredicate(
                documentPresent,
                new RemoveNodeAllowedPredicate(this)));
            uiPredicates.Add("Edit.RemoveTreeAvailable", new AndPredicate(
                documentPresent,
                new RemoveTreeAllowedPredicate(this)));
            uiPredicates.Add("Clipboard.CanCopy", new AndPredicate(
                documentPresent,
                new CanClipboardCopyPredicate(this)));
            uiPredicates.Add("Clipboard.CanPaste", new AndPredicate(
                documentPresent,
                new CanClipboardPastePredicate(this)));
        }

        /// <summary>
        /// Insert UI actions by default.
        /// </summary>
        /// <param name="uiActions">Script container.</param>
        protected virtual void InitializeUIActions(ActionContainer uiActions)
        {
            IPredicateProvider uiPredicates = this.UIPredicates;
            uiActions.Add("Edit.Undo", new AutomaticStateAction(
                uiPredicates["Edit.UndoAvailable"],
                new MethodInvoker(action_Edit_Undo)));
            uiActions.Add("Edit.Redo", new AutomaticStateAction(
                uiPredicates["Edit.RedoAvailable"],
                new MethodInvoker(action_Edit_Redo)));
            uiActions.Add("Edit.Cut", new AutomaticStateAction(
                new AndPredicate(
                    uiPredicates["Clipboard.CanCopy"],
                    uiPredicates["Edit.RemoveTreeAvailable"]),
                new MethodInvoker(action_Edit_Cut)));
            uiActions.Add("Edit.Copy", new AutomaticStateAction(
                uiPredicates["Clipboard.CanCopy"],
                new MethodInvoker(action_Edit_Copy)));
            uiActions.Add("Edit.Paste", new AutomaticStateAction(
                uiPredicates["Clipboard.CanPaste"],
                new MethodInvoker(action_Edit_Paste)));
            uiActions.Add("Edit.Delete", new AutomaticStateAction(
                    uiPredicates["Edit.RemoveNodeAvailable"],
                    new MethodInvoker(action_Edit_Delete)));
            uiActions.Add("Format.Spacing0", new ManualStateAction(
                    new MethodInvoker(action_Format_Spacing0)));
            uiActions.Add("Format.Spacing1", new ManualStateAction(
                    new MethodInvoker(action_Format_Spacing1)));
            uiActions.Add("Format.Spacing2", new ManualStateAction(
                    new MethodInvoker(action_Format_Spacing2)));
            uiActions.Add("Format.Spacing3", new ManualStateAction(
                    new MethodInvoker(action_Format_Spacing3)));
        }

        /// <summary>
        /// Insert UI commands by default.
        /// </summary>
        /// <param name="uiCommands">Command container.</param>
        protected virtual void InitializeUICommands(UICommandContainer uiCommands)
        {
            IActionProvider uiActions = this.UIActions;
            AddUICommand(uiCommands,  uiActions, "Edit.Undo",          "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuUndo",    Shortcut.CtrlZ);
            AddUICommand(uiCommands,  uiActions, "Edit.Redo",          "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuRedo",    Shortcut.CtrlY);
            AddUICommand(uiCommands,  uiActions, "Edit.Cut",           "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuCut",     Shortcut.CtrlX);
            AddUICommand(uiCommands,  uiActions, "Edit.Copy",          "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuCopy",    Shortcut.CtrlC);
            AddUICommand(uiCommands,  uiActions, "Edit.Paste",         "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuPaste",   Shortcut.CtrlV);
            AddUICommand(uiCommands,  uiActions, "Edit.Delete",        "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuDelete",  Shortcut.Del);
            AddUICommand(uiCommands,  uiActions, "Format.Spacing0",    "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuFormat.Spacing0",  Shortcut.None);
            AddUICommand(uiCommands,  uiActions, "Format.Spacing1",    "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuFormat.Spacing1",  Shortcut.None);
            AddUICommand(uiCommands,  uiActions, "Format.Spacing2",    "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuFormat.Spacing2",  Shortcut.None);
            AddUICommand(uiCommands,  uiActions, "Format.Spacing3",    "MELMEREN.Windows.Forms.StructureControl.DefaultContextMenuFormat.Spacing3",  Shortcut.None);
        }

        /// <summary>
        /// Registers a UI command.
        /// Localize the caption from the business logic assembly. 
        /// </summary>
        /// <param name="uiCommands">Command container.</param>
        /// <param name="uiActions">Action provider.</param>
        /// <param name="name">UI command name.</param>
        /// <param name="captionResKey">Localized command text resource key.</param>
        /// <param name="shortcut">Keyboard shortcut code.</param>
        protected static void AddUICommand(UICommandContainer uiCommands, IActionProvider uiActions, string name, string captionResKey, Shortcut shortcut)
        {
            if (captionResKey == null)
            {
                throw new ArgumentNullException("captionResKey");
            }
            // Resources are looked up in the assembly of the caller, so subclasses in other
            // assemblies can use their own keys.
            AddUICommand(uiCommands, uiActions, name, new LocalizedString(Assembly.GetCallingAssembly(), captionResKey), shortcut);
        }

        /// <summary>
        /// Registers a UI command.
        /// </summary>
        /// <param name="uiCommands">Command container.</param>
        /// <param name="uiActions">Action provider.</param>
        /// <param name="name">UI command name.</param>
        /// <param name="caption">Command text.</param>
        /// <param name="shortcut">Keyboard shortcut code.</param>
        protected static void AddUICommand(UICommandContainer uiCommands, IActionProvider uiActions, string name, MutableString caption, Shortcut shortcut)
        {
            if (uiCommands == null)
            {
                throw new ArgumentNullException("uiCommands");
            }
            if (uiActions == null)
            {
                throw new ArgumentNullException("uiActions");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (caption == null)
            {
                throw new ArgumentNullException("caption");
            }
            uiCommands.Add(name, new LocalizedDefaultUICommand(caption, name, shortcut, uiActions[name]));
        }

        private void action_Edit_Undo()
        {
            IStructureController controller = this.controller;
            IStructureUndoRedoBuffer undoRedoBuffer = controller != null ? controller.UndoRedoBufferController : null;
            if (undoRedoBuffer != null && undoRedoBuffer.CanUndo)
            {
                undoRedoBuffer.Undo();
            }
        }

        private void action_Edit_Redo()
        {
            IStructureController controller = this.controller;
            IStructureUndoRedoBuffer undoRedoBuffer = controller != null ? controller.UndoRedoBufferController : null;
            if (undoRedoBuffer != null && undoRedoBuffer.CanRedo)
            {
                undoRedoBuffer.Redo();
            }
        }

        private void action_Edit_Cut()
        {
            ProcessCommand(Command.Cut);
        }

        private void action_Edit_Copy()
        {
            ProcessCommand(Command.Copy);
        }

        private void action_Edit_Paste()
        {
            ProcessCommand(Command.PasteBelow);
        }

        private void action_Edit_Delete()
        {
            ProcessCommand(Command.DeleteNode);
        }

        private void action_Format_Spacing0()
        {
            IStructureController controller = this.controller;
            StructureDocument document = this.Document;
            if (controller != null && document != null)
            {
                document.RootNode.Placement.AutoFormat(0, controller.UndoRedoBufferController != null ? controller.UndoRedoBufferController.MoveRecorder : NullStructureNodeMoveRecorder.Instance);
            }
        }

        private void action_Format_Spacing1()
        {
            IStructureController controller = this.controller;
            StructureDocument document = this.Document;
            if (controller != null && document != null)
            {
                document.RootNode.Placement.AutoFormat(FormatSpacingUnit, controller.UndoRedoBufferController != null ? controller.UndoRedoBufferController.MoveRecorder : NullStructureNodeMoveRecorder.Instance);
            }
        }

        private void action_Format_Spacing2()
        {
            IStructureController controller = this.controller;
            StructureDocument document = this.Document;
            if (controller != null && document != null)
            {
                document.RootNode.Placement.AutoFormat(FormatSpacingUnit * 2, controller.UndoRedoBufferController != null ? controller.UndoRedoBufferController.MoveRecorder : NullStructureNodeMoveRecorder.Instance);
            }
        }

        private void action_Format_Spacing3()
        {
            IStructureController controller = this.controller;
            StructureDocument document = this.Document;
            if (controller != null && document != null)
            {
                document.RootNode.Placement.AutoFormat(FormatSpacingUnit * 3, controller.UndoRedoBufferController != null ? controller.UndoRedoBufferController.MoveRecorder : NullStructureNodeMoveRecorder.Instance);
            }
        }

        protected virtual int FormatSpacingUnit
        {
            get
            {
                int newUnit;
                using (Graphics graphics = CreateGraphics())
                {
                    // One spacing unit is the measured width of a single space in the control
                    // font.
                    newUnit = StringDataEditor.GenericMeasureText(graphics, " ", Font, 100).Width;
                }
                return newUnit;
            }
        }
        #endregion

        #region Custom predicates
        /// <summary>
        /// Base of predicates that depend on the current selection.
        /// </summary>
        private abstract class AbstractSelectionBasedPredicate : AbstractManagedPredicate
        {
            private readonly StructureControl structControl;
            private IStructureController controller;

            public AbstractSelectionBasedPredicate(StructureControl structControl)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
            }

            public override bool Value
            {
                set
                {
                    throw new InvalidOperationException();
                }
            }

            protected IStructureController Controller
            {
                get
                {
                    return controller;
                }
            }

            protected StructureDocument Document
            {
                get
                {
                    if (controller == null)
                    {
                        return null;
                    }
                    return controller.Document;
                }
            }

            protected override void StartListening()
            {
                structControl.ControllerChanged += new EventHandler(structControl_ControllerChanged);
                ConnectDocument(structControl.Controller);
            }

            protected override void StopListening()
            {
                structControl.ControllerChanged -= new EventHandler(structControl_ControllerChanged);
                DisconnectDocument(structControl.Controller);
            }

            private void ConnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    controller.Document.SelectionChanged += new StructureDocumentSelectionChangeHandler(structControl_Controller_Document_SelectionChanged);
                    this.controller = controller;
                }
            }

            private void DisconnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    controller.Document.SelectionChanged -= new StructureDocumentSelectionChangeHandler(structControl_Controller_Document_SelectionChanged);
                    this.controller = null;
                }
            }

            private void structControl_ControllerChanged(object sender, EventArgs e)
            {
                DisconnectDocument(controller);
                ConnectDocument(structControl.Controller);
                FireValueChanged(EventArgs.Empty);
            }

            private void structControl_Controller_Document_SelectionChanged(object sender, StructureDocumentSelectionChangeArgs e)
            {
                FireValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables the user interface if the StructureDocument is present (has been
        /// assigned to StructureControl).
        /// </summary>
        private class DocumentPresentPredicate : AbstractManagedPredicate
        {
            private readonly StructureControl structControl;

            public DocumentPresentPredicate(StructureControl structControl)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
            }

            public override bool Value
            {
                get
                {
                    return structControl.Document != null;
                }
                set
                {
                    throw new InvalidOperationException();
                }
            }

            protected override void StartListening()
            {
                structControl.DocumentChanged += new EventHandler(structControl_DocumentChanged);
            }

            protected override void StopListening()
            {
                structControl.DocumentChanged -= new EventHandler(structControl_DocumentChanged);
            }

            private void structControl_DocumentChanged(object sender, EventArgs e)
            {
                this.FireValueChanged(EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Enables the user interface if the undo command is available.
        /// </summary>
        private class UndoAvailablePredicate : AbstractManagedPredicate
        {
            private readonly StructureControl structControl;
            private IStructureController controller;

            public UndoAvailablePredicate(StructureControl structControl)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
            }

            public override bool Value
            {
                get
                {
                    IStructureController controller = this.controller;
                    IStructureUndoRedoBuffer undoRedoBuffer = controller != null ? controller.UndoRedoBufferController : null;
                    return undoRedoBuffer != null && undoRedoBuffer.CanUndo;
                }

                set
                {
                    throw new InvalidOperationException();
                }
            }

            protected override void StartListening()
            {
                structControl.DocumentChanged += new EventHandler(structControl_DocumentChanged);
                ConnectDocument(structControl.Controller);
            }

            protected override void StopListening()
            {
                structControl.DocumentChanged -= new EventHandler(structControl_DocumentChanged);
                DisconnectDocument(structControl.Controller);
            }

            private void ConnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    IStructureUndoRedoBufferController undoRedoBuffer = controller.UndoRedoBufferController;
                    if (undoRedoBuffer != null)
                    {
                        undoRedoBuffer.CanUndoChanged += new EventHandler(controller_UndoRedoBuffer_CanUndoChanged);
                    }
                    this.controller = controller;
                }
            }

            private void DisconnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    IStructureUndoRedoBufferController undoRedoBuffer = controller.UndoRedoBufferController;
                    if (undoRedoBuffer != null)
                    {
                        undoRedoBuffer.CanUndoChanged -= new EventHandler(controller_UndoRedoBuffer_CanUndoChanged);
                    }
                    this.controller = null;
                }
            }

            private void structControl_DocumentChanged(object sender, EventArgs e)
            {
                DisconnectDocument(controller);
                ConnectDocument(structControl.Controller);
                FireValueChanged(EventArgs.Empty);
            }

            private void controller_UndoRedoBuffer_CanUndoChanged(object sender, EventArgs e)
            {
                FireValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables the user interface if the redo command is available.
        /// </summary>
        private class RedoAvailablePredicate : AbstractManagedPredicate
        {
            private readonly StructureControl structControl;
            private IStructureController controller;

            public RedoAvailablePredicate(StructureControl structControl)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
            }

            public override bool Value
            {
                get
                {
                    IStructureController controller = this.controller;
                    IStructureUndoRedoBuffer undoRedoBuffer = controller != null ? controller.UndoRedoBufferController : null;
                    return undoRedoBuffer != null && undoRedoBuffer.CanRedo;
                }

                set
                {
                    throw new InvalidOperationException();
                }
            }

            protected override void StartListening()
            {
                structControl.ControllerChanged += new EventHandler(structControl_ControllerChanged);
                ConnectDocument(structControl.Controller);
            }

            protected override void StopListening()
            {
                structControl.ControllerChanged -= new EventHandler(structControl_ControllerChanged);
                DisconnectDocument(structControl.Controller);
            }

            private void ConnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    IStructureUndoRedoBufferController undoRedoBuffer = controller.UndoRedoBufferController;
                    if (undoRedoBuffer != null)
                    {
                        undoRedoBuffer.CanRedoChanged += new EventHandler(controller_UndoRedoBuffer_CanRedoChanged);
                    }
                    this.controller = controller;
                }
            }

            private void DisconnectDocument(IStructureController controller)
            {
                if (controller != null)
                {
                    IStructureUndoRedoBufferController undoRedoBuffer = controller.UndoRedoBufferController;
                    if (undoRedoBuffer != null)
                    {
                        undoRedoBuffer.CanRedoChanged -= new EventHandler(controller_UndoRedoBuffer_CanRedoChanged);
                    }
                    this.controller = null;
                }
            }

            private void structControl_ControllerChanged(object sender, EventArgs e)
            {
                DisconnectDocument(controller);
                ConnectDocument(structControl.Controller);
                FireValueChanged(EventArgs.Empty);
            }

            private void controller_UndoRedoBuffer_CanRedoChanged(object sender, EventArgs e)
            {
                FireValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables the user interface if a node is selected and copying to
        /// clipboard is allowed on it.
        /// </summary>
        private class CanClipboardCopyPredicate : AbstractSelectionBasedPredicate
        {
            public CanClipboardCopyPredicate(StructureControl structControl)
                : base(structControl)
            {
            }

            public override bool Value
            {
                get
                {
                    IStructureController controller = this.Controller;
                    StructureDocument doc = this.Document;
                    IStructureClipboardController clipboard = controller != null ? controller.Clipboard : null;
                    // doc is assumed not null whenever a controller is set, since Document comes
                    // from that controller.
                    return clipboard != null && clipboard.CanPut(doc.Selection);
                }
            }
        }

        /// <summary>
        /// Enables the user interface if a node can be pasted from clipboard and
        /// any structure document is loaded.
        /// </summary>
        private class CanClipboardPastePredicate : AbstractManagedPredicate
        {
            private readonly StructureControl structControl;
            private StructureDocument document;

            public CanClipboardPastePredicate(StructureControl structControl)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
            }


            public override bool Value
            {
                get
                {
                    IStructureController controller = structControl.controller;
                    IStructureClipboardController clipboard = controller != null ? controller.Clipboard : null;
                    return clipboard != null && clipboard.CanGet();
                }

                set
                {
                    throw new InvalidOperationException();
                }
            }

            protected override void StartListening()
            {
                structControl.DocumentChanged += new EventHandler(structControl_DocumentChanged);
                ConnectDocument(structControl.Document);
            }

            protected override void StopListening()
            {
                structControl.DocumentChanged -= new EventHandler(structControl_DocumentChanged);
                DisconnectDocument(structControl.Document);
            }

            private void ConnectDocument(StructureDocument document)
            {
                if (document != null)
                {
                    IStructureController controller = structControl.controller;
                    IStructureClipboardController clipboard = controller != null ? controller.Clipboard : null;
                    if (clipboard != null)
                    {
                        clipboard.CanGetChanged += new EventHandler(structControl_Document_Controller_Clipboard_CanGetChanged);
                    }
                    this.document = document;
                }
            }

            private void DisconnectDocument(StructureDocument document)
            {
                if (document != null)
                {
                    IStructureController controller = structControl.controller;
                    IStructureClipboardController clipboard = controller != null ? controller.Clipboard : null;
                    if (clipboard != null)
                    {
                        clipboard.CanGetChanged -= new EventHandler(structControl_Document_Controller_Clipboard_CanGetChanged);
                    }
                    this.document = null;
                }
            }

            private void structControl_DocumentChanged(object sender, EventArgs e)
            {
                DisconnectDocument(document);
                ConnectDocument(structControl.Document);
                FireValueChanged(EventArgs.Empty);
            }

            private void structControl_Document_Controller_Clipboard_CanGetChanged(object sender, EventArgs e)
            {
                FireValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Enables the user interface if a node or a tree is selected and can be removed.
        /// </summary>
        private class RemoveTreeAllowedPredicate : AbstractSelectionBasedPredicate
        {
            public RemoveTreeAllowedPredicate(StructureControl structControl)
                : base(structControl)
            {
            }

            public override bool Value
            {
                get
                {
                    // Test if node removal is possible.
                    IStructureController controller = Controller;
                    StructureDocument doc = Document;
                    if (controller == null || doc == null)
                    {
                        return false;
                    }

                    using (doc.SyncLock.AcquireReader())
                    using (controller.SyncLock.AcquireReader())
                    {
                        StructureCursor selection = doc.Selection;
                        return !selection.IsEmpty && controller.CanRemoveTree(selection);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the user interface if a node (or subtree) is selected and the node can
        /// be removed.
        /// </summary>
        private class RemoveNodeAllowedPredicate : AbstractSelectionBasedPredicate
        {
            public RemoveNodeAllowedPredicate(StructureControl structControl)
                : base(structControl)
            {
            }

            public override bool Value
            {
                get
                {
                    // Test if node removal is possible.
                    IStructureController controller = Controller;
                    StructureDocument doc = Document;
                    if (controller == null || doc == null)
                    {
                        return false;
                    }

                    using (doc.SyncLock.AcquireReader())
                    using (controller.SyncLock.AcquireReader())
                    {
                        StructureCursor selection = doc.Selection;
                        return !selection.IsEmpty && controller.CanRemove(selection);
                    }
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Painting data.
        /// </summary>
        private struct PaintEngineData : IDisposable
        {
            /// <summary>
            /// Current drawing offsets.
            /// </summary>
            public int CurrentX;

            /// <summary>
            /// Current drawing offsets.
            /// </summary>
            public int CurrentY;

            /// <summary>
            /// A selection that is being edited.
            /// </summary>
            public readonly StructureCursor selection;

            /// <summary>
            /// A node that is being highlit.
            /// </summary>
            public readonly StructureCursor highlight;

            /// <summary>
            /// Eventing data from the Paint event service.
            /// </summary>
            public PaintEventArgs pe;

            /// <summary>
            /// Rendering options defining the overall decorative state.
            /// </summary>
            public readonly StructureRenderOptions options;

            /// <summary>
            /// If not empty then it should be a place for caret.
            /// </summary>
            public Rectangle linkLineCursorBounds;

            /// <summary>
            /// Do not remove highlighted status on a line to a higher tree level.
            /// </summary>
            public bool keepHighlight;

            /// <summary>
            /// Initializes state of the paint engine.
            /// </summary>
            /// <param name="i_selection">A selection that is being edited.</param>
            /// <param name="i_highlight">A node that is being highlit.</param>
            /// <param name="i_current_x">Start X offset.</param>
            /// <param name="i_current_y">Start Y offset.</param>
            /// <param name="i_pe">Eventing data from the Paint event service.</param>
            /// <param name="i_options">Rendering options defining the overall decorative
            /// state.</param>
            public PaintEngineData(StructureCursor i_selection, StructureCursor i_highlight, int i_current_x, int i_current_y, PaintEventArgs i_pe, StructureRenderOptions i_options)
            {
                this.CurrentX = i_current_x;
                this.CurrentY = i_current_y;
                this.selection = i_selection;
                this.highlight = i_highlight;
                this.pe = i_pe;
                this.options = i_options;
                this.linkLineCursorBounds = Rectangle.Empty;
                this.keepHighlight = false;
            }

            /// <summary>
            /// Releases allocated resources.
            /// </summary>
            public void Dispose()
            {
                this.pe = null;
            }
        }

        /// <summary>
        /// Measures nodes using the derived MeasureData function overload.
        /// </summary>
        private sealed class TreeMeasureWalker : StructureWalker
        {
            /// <summary>
            /// Control through which is the measuring performed.
            /// </summary>
            private readonly StructureControl structControl;

            /// <summary>
            /// Measuring mode.
            /// Measuring is as-small-as-possible by default.
            /// </summary>
            private readonly bool maximum;

            /// <summary>
            /// Initializes the measuring walker.
            /// </summary>
            /// <param name="structControl">Control whose MeasureData function will be
            /// called.</param>
            /// <param name="node">A node in the tree that should be measured.</param>
            /// <param name="maximum">Should the measuring be maximum instead of
            /// minimum?</param>
            public TreeMeasureWalker(StructureControl structControl, StructureNode node, bool maximum)
                : base(node)
            {
                if (structControl == null)
                {
                    throw new ArgumentNullException("structControl");
                }

                this.structControl = structControl;
                this.maximum = maximum;
            }

            /// <summary>
            /// Walks and measures the tree.
            /// </summary>
            /// <returns>null</returns>
            public override StructureNode Walk()
            {
                return this.WalkFromRight();
            }

            /// <summary>
            /// Called before walking recursively into children node cluster. Does nothing.
            /// </summary>
            /// <param name="ofNode">Current parent node.</param>
            protected override void LevelEnter(StructureNode ofNode)
            {
            }

            /// <summary>
            /// Called after walking recursively into children node cluster. Does nothing.
            /// </summary>
            /// <param name="ofNode">Current parent node.</param>
            protected override void LevelLeave(StructureNode ofNode)
            {
            }

            /// <summary>
            /// Processes the current node by measuring it.
            /// </summary>
            /// <param name="node">The node to be measured.</param>
            /// <returns>Continue.</returns>
            protected override StructureWalker.ProcessNodeResult ProcessNode(StructureNode node)
            {
                int newLeft, newRight, newHeight, newSubOffset;
                structControl.MeasureData(node, maximum, out newLeft, out newRight, out newHeight, out newSubOffset);
                // Pin position stays as it is. Only the extent is replaced, and no moves are
                // recorded because the recorder is null.
                node.Placement.SetComplete(
                    node.Placement.PinX,
                    node.Placement.PinY,
                    newLeft,
                    newRight,
                    newHeight,
                    newSubOffset,
                    null);
                return StructureWalker.ProcessNodeResult.Continue;
            }
        }
    }
}
