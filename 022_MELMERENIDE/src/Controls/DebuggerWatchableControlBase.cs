/*
 * Shows a debugger's value expressions as a three-column tree of name, value and type, and keeps
 * that tree in step with the debugger's Started, Terminated and CurrentStackFrameChanged events.
 * Rebuilding is deferred: events and option changes set the rebuildTable flag, and the rebuild
 * runs once the control is loaded, visible or painted and the debugger is stopped. Subclasses
 * override OnRebuildContent to pick a collection and pass it to RebuildContent, which reuses
 * existing rows by position. Values that changed since the previous stop are drawn in red from the
 * second start of a session on. A context menu toggles a shared filter that hides fields,
 * properties or members whose access value does not match the public flag set.
 */
#pragma warning disable 1591
using System;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using MELMEREN.CodeCompletion;
using MELMEREN.IDE.Debugger;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.SourceCode;
using MELMEREN.XUtility;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// Base for the watch panels; the derived classes only decide which expression collection to
	/// show.
	/// </summary>
	public class DebuggerWatchableControlBase : MELMEREN.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components;

		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>		
		protected MELMEREN.Windows.Forms.TreeControl treeControl1;
		/// <summary>
		/// Looked up from the service manager outside design mode; left null if no debugger service
		/// is registered, in which case nothing is ever rebuilt.
		/// </summary>
		IDebugger debugger= null;
		
		private MenuItem miShowPublicOnly;
		private MenuItem miShowFields;
		private MenuItem miShowProperties;
		private IProjectService projectService;
		
		private bool showPublicOnly;
		private bool showFields = true;
		private bool showProperties = true;
		/// <summary>
		/// Set whenever the shown content may be stale; cleared after a rebuild so later visibility
		/// changes and paints do not repeat it.
		/// </summary>
		private bool rebuildTable;
		/// <summary>
		/// Passed on to item refreshes to decide whether changed values turn red; reset to false by
		/// option toggles and on termination.
		/// </summary>
		private bool highlightChangedValue;
		private bool isEditableWatch;
		private MemberScope allowMemberScope = MemberScope.Public;
		/// <summary>
		/// Counts Started events in the current debug session so the first start can be told apart
		/// from later ones; reset to zero on termination.
		/// </summary>
		private int startCounter;

		public IDebugger Debugger {
			get {
				return debugger;
			}
		}

		public DebuggerWatchableControlBase()
		{
			// required designer support
			InitializeComponent();

			// columns
			treeControl1.Columns.Add (new TreeHeaderColumn (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Name"), 250));
			// Column order matters: cells are added in the same order by ValueExpressionTreeItem,
			// and OnLocalizationChanged renames columns by index 0, 1 and 2.
			treeControl1.Columns.Add (new TreeHeaderColumn (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Value"), 200));
			treeControl1.Columns.Add (new TreeHeaderColumn (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Type"), 200));


			// designtime mode?
			if (!DesignMode) {
				// Events are only hooked at run time, so the designer can create the control
				// without a debugger service.
				debugger = (MELMEREN.IDE.Debugger.IDebugger)MELMEREN.XUtility.XServiceManager.Services[typeof(MELMEREN.IDE.Debugger.IDebugger)];
				if (debugger != null) {
					debugger.Started += new EventHandler(debugger_Started);
					debugger.Terminated += new EventHandler(debugger_Terminated);					
					debugger.CurrentStackFrameChanged += new EventHandler(debugger_CurrentStackFrameChanged);

					// Catches up with a debugger that was already running when the control was
					// created: if it is stopped the frame is shown at once, otherwise the control
					// behaves as if Started had just fired, which disables it, sets startCounter
					// to 1 and schedules a rebuild.
					if (debugger.IsStopped) {
						OnCurrentStackFrameChanged();
					} else {
						debugger_Started(this, EventArgs.Empty);
					}
				}

				// project service
				projectService = (IProjectService) MELMEREN.XUtility.XServiceManager.Services[typeof(IProjectService)];
				if (projectService!=null) {
					// A project change clears the rows without touching rebuildTable.
					projectService.ProjectChanged +=new EventHandler(service_ProjectChanged);
				}
			}

			// background color is White
			BackColor = Color.White;

			// create extended menu extender:
			MELMEREN.Windows.Forms.MenuExtender extender = new MELMEREN.Windows.Forms.MenuExtender();
			extender.ImageList = ((IMenuIconService)XServiceManager.Services[typeof(IMenuIconService)]).Icons.ImageList;
			
			// create popup menu
			miShowPublicOnly = new MenuItem (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.miShowPublicOnly.Text"), new EventHandler (miShowPublicOnly_Clicked));
			// Each item is enabled for the extender so it can take part in the extender's
			// icon-aware drawing.
			extender.SetExtEnable (miShowPublicOnly, true);
			miShowFields = new MenuItem (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.miShowFields.Text"), new EventHandler (miShowFields_Clicked));
			extender.SetExtEnable (miShowFields, true);
			miShowProperties = new MenuItem (LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.miShowProperties.Text"), new EventHandler (miShowProperties_Clicked));
			extender.SetExtEnable (miShowProperties, true);
			ContextMenu menu = new ContextMenu (new MenuItem[] { miShowPublicOnly, miShowFields, miShowProperties });
			menu.Popup += new EventHandler (menu_Popup);
			// Assigning the menu triggers OnContextMenuChanged, which copies it onto the tree.
			ContextMenu = menu;
		}

		/// <summary>
		/// Matches the White set in the constructor, so the designer does not serialize it as a
		/// changed value.
		/// </summary>
		[DefaultValue(typeof(Color), "White")]
		[Category("Appearance")]
		public override Color BackColor
		{
			get {
				return base.BackColor;
			}
			set {
				base.BackColor = value;
			}
		}


		private void miShowPublicOnly_Clicked(object sender, EventArgs e) {
			ShowPublicOnly = !ShowPublicOnly;
		}

		private void miShowFields_Clicked(object sender, EventArgs e) {
			ShowFields = !ShowFields;
		}

		private void miShowProperties_Clicked(object sender, EventArgs e) {
			ShowProperties = !ShowProperties;
		}

		/// <summary>
		/// Toggle whether fields class members will be browserable.
		/// </summary>
		[Browsable(true)]
		public bool ShowFields {
			get {
				return showFields;
			}
			set {
				if (value == showFields) {
					return;
				}
				showFields = value;
				// The flag is set even while hidden, so the change is applied when the control
				// next becomes visible or paints.
				rebuildTable = true;

				if (IsVisibleExtended) {
					// The assignment clears the field before passing false, so rows refreshed by
					// this toggle, and by later frame changes until the next Started, are not
					// highlighted.
					RebuildInternal(highlightChangedValue = false);
				}
			}
		}

		/// <summary>
		/// Toggle whether properties class members will be browserable.
		/// </summary>
		[Browsable(true)]
		public bool ShowProperties {
			get {
				return showProperties;				
			}
			set {
				if (value == showProperties) {
					return;
				}
				showProperties = value;
				rebuildTable = true;

				if (IsVisibleExtended) {
					RebuildInternal(highlightChangedValue = false);
				}
			}
		}

		/// <summary>
		/// Toggle whether public scope or others class members only.
		/// </summary>
		[Browsable(false)]
		public bool ShowPublicOnly {
			get {
				return showPublicOnly;
			}
			set {
				if (showPublicOnly == value) {
					return;
				}

				// Same deferred-rebuild pattern as ShowFields; the new value is read by
				// ClassificationFilter on the next rebuild.
				showPublicOnly = value;
				rebuildTable = true;

				if (IsVisibleExtended) {
					RebuildInternal(highlightChangedValue = false);
				}
			}
		}

		/// <summary>
		/// Toggle whether specifies a member scope of class browserable than others.
		/// </summary>
		[Browsable(false)]
		public MemberScope AllowMemberScopeOnly {
			get {
				return allowMemberScope;
			}
			set {
				// Stored and triggers a rebuild, but the filter shown here does not read
				// allowMemberScope.
				if (allowMemberScope != value) {
					allowMemberScope = value;
					rebuildTable = true;

					if (IsVisibleExtended) {
						RebuildInternal(highlightChangedValue = false);
					}
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Covers a stop that happened before the control was first loaded.
			if (rebuildTable) {
				RebuildInternal (highlightChangedValue);
			}
		}

		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			// we have to override the columns here, the control doesn't do it for us
			base.OnLocalizationChanged (e);
			treeControl1.Columns[0].Text = LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Name");
			treeControl1.Columns[1].Text = LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Value");
			treeControl1.Columns[2].Text = LocalizationManager.GetString ("MELMEREN.IDE.Controls.DebuggerWatchableControlBase.Type");
		}

		protected override void OnVisibleChanged(EventArgs e) {
			base.OnVisibleChanged(e);
			// IsVisibleExtended is checked first so hidden panels do no debugger queries; the
			// pending flag survives until the panel is shown.
			if (IsVisibleExtended) {
				if (rebuildTable) {
					RebuildInternal(highlightChangedValue);
					rebuildTable = false;
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e) {
			if (rebuildTable) {
				RebuildInternal(highlightChangedValue);
				// The flag is cleared here even when RebuildInternal returned early because the
				// debugger was not stopped.
				rebuildTable = false;
			}
			base.OnPaint (e);
		}

		private void debugger_Started(object sender, EventArgs e) {
			// First start of a session yields false, so the first stop shows no red values; every
			// later start yields true. Example: counter 0 gives false then becomes 1; counter 1
			// gives true.
			highlightChangedValue = startCounter != 0;
			startCounter++;
			// Disabled while the debuggee runs; OnCurrentStackFrameChanged enables it again when
			// execution stops.
			Enabled =false;
			rebuildTable = true;
		}

		/// <summary>
		/// Syncs the top-level rows with values by index instead of clearing them, so selection and
		/// expansion of rows survive a step and old values can be compared for highlighting.
		/// </summary>
		protected void RebuildContent (IValueExpressionCollection values, bool highlight) {
			treeControl1.BeginUpdate();
			try {
				// iCount is the index of the row matched to the current expression.
				int iCount = 0;
				ClassificationFilter filter = new ClassificationFilter (this);
				foreach (MELMEREN.IDE.Debugger.IValueExpression exp in values) {
					ValueExpressionTreeItem item = null;
					// Example: with 5 rows and 7 values, rows 0 to 4 are refreshed and two new
					// rows are added; with 3 values, rows 0 to 2 are refreshed and the loop below
					// removes rows 4 and 3.
					if (treeControl1.Items.Count <= iCount) {
						treeControl1.Items.Add (item = new ValueExpressionTreeItem (this, exp));
					} else {
						item = (ValueExpressionTreeItem)treeControl1.Items[iCount];
						item.Refresh (exp, highlight);
					}
					// Filtered rows stay in the list but are hidden, which keeps row indexes
					// aligned with the value collection.
					item.ItemVisible =! filter.IsFiltered (exp);
					iCount++;
				}
				while (treeControl1.Items.Count > values.Count) {
					treeControl1.Items.RemoveAt (treeControl1.Items.Count-1);
				}
			}
			finally {
				// In finally so an exception from the debugger cannot leave the tree with updates
				// suspended.
				treeControl1.EndUpdate();
			}
		}

		/// <summary>
		/// Hook for subclasses; the default shows nothing.
		/// </summary>
		protected virtual void OnRebuildContent(bool highlightChangedValue) {
		}

		private void RebuildInternal(bool highlightChangedValue) {
			// Only a stopped, live debugger has frame data to read; when this returns early
			// rebuildTable stays set so a later event or paint tries again.
			if (debugger==null || !debugger.IsStopped || this.Debugger.IsDisposed) {
				return;
			}
			OnRebuildContent(highlightChangedValue);
			rebuildTable = false;
		}

		#region ValueExpressionTreeItem
		class ClassificationFilter : IFilteredEnumeratorFilter {
			DebuggerWatchableControlBase watch;
			public ClassificationFilter(DebuggerWatchableControlBase watch) {
				this.watch = watch;
			}
			/// <summary>
			/// Returns true when the value should be hidden. Access and classification checks are
			/// independent, so a public field is still hidden while showFields is false.
			/// </summary>
			public  bool IsFiltered(object value) {
				if (value is IHasMemberAccess && watch.showPublicOnly 
				    && ((IHasMemberAccess)value).Access.Value!=(MemberAccess.PublicMethodFinalStatic|MemberAccess.PublicMethodFinal
				                          |MemberAccess.PublicMethodStatic|MemberAccess.PublicMethod)) {
					return true;
				}
				if (value is IHasCodeCompletionClassification) {
					CodeCompletionClassification classification = ((IHasCodeCompletionClassification)value).Classification;
					// Only Field is matched, not any static field kind, unlike properties where
					// both Property and PropertyStatic are matched.
					if (classification==CodeCompletionClassification.Field) {
						return !watch.showFields;
					}
					if (classification==CodeCompletionClassification.Property 
					    || classification==CodeCompletionClassification.PropertyStatic) {
						return !watch.showProperties;
					}
				}
				return false;				
			}
		}

		/// <summary>
		/// One tree row per value expression; Name, Value and Type are snapshots read by the three
		/// cells, kept so Refresh can compare old and new values.
		/// </summary>
		class ValueExpressionTreeItem : TreeItem {
			private IValueExpression valueExpression;
			public string  Value ;
			public string  Type ;
			public string Name ;
			
			DebuggerWatchableControlBase watch;

			public IValueExpression ValueExpression {
				get {
					return valueExpression;
				}
			}

			/// <summary>
			/// Keyboard mnemonic search matches against the member name.
			/// </summary>
			protected internal override bool ValidateMnemonics(string mnemonics) {
				return ProcessValidateMnemonics(mnemonics, Name);
			}

			/// <summary>
			/// Builds the child rows from scratch on expansion, with a wait cursor because reading
			/// child expressions may query the debugger.
			/// </summary>
			public override void ChildrenNeeded() {
				if (TreeControl!=null) {
					TreeControl.BeginUpdate();
				}

				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				try {
					Items.Clear();
					ClassificationFilter filter = new ClassificationFilter (watch);
					if (valueExpression != null) {
						foreach (MELMEREN.IDE.Debugger.IValueExpression exp in valueExpression.ValueExpressions) {
							// Each child gets the owning control so it can build the same filter
							// from the current option flags.
							TreeItem item  =  new ValueExpressionTreeItem (watch, exp);
							item.ItemVisible =! filter.IsFiltered (exp);
							Items.Add (item);
						}
					}
				}
				finally {
					// Reset in finally so the cursor is restored even when reading child
					// expressions throws.
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
					if (TreeControl!=null) {
						TreeControl.EndUpdate();
					}
				}

			}

			protected override void OnExpandedChanged(EventArgs e)
			{
				base.OnExpandedChanged(e);

				if (valueExpression == null) {
					return;
				}
				if (valueExpression.ValueExpressions == null) {
					return;
				}
				if (Items == null) {
					return;
				}

				// Reloads children when the count no longer matches the expression, for example
				// when a row was created collapsed and its child rows were never built.
				if (Items.Count != valueExpression.ValueExpressions.Count) {
					ChildrenNeeded();
				}
			}

			/// <summary>
			/// Lets the tree draw an expansion mark before children are loaded by asking the
			/// expression, and reports none for a disposed expression.
			/// </summary>
			public override bool HasChildren {
				get {
					if (Items.Count > 0) {
						return true;
					}

					if (valueExpression == null) {
						return false;
					}

					if (valueExpression.IsDisposed) {
						return false;
					}

					return valueExpression.HasValueExpressions;
				}
			}

			/// <summary>
			/// When the name cell carries an icon list, highlight and selection drawing start 18
			/// pixels further right so the icon is not painted over.
			/// </summary>
			private Rectangle GetRect (Rectangle rect) {
				if (((ValueExpressionNameTreeCell) Cells[0]).imageList != null) {
					rect.X += 18;
					rect.Width -= 18;
				}
				return rect;
			}

			protected internal override void PaintHighlightBackground(Graphics g, Rectangle rect, TreeControl treeCtl) {				
				base.PaintHighlightBackground (g, GetRect (rect), treeCtl);
			}

			protected internal override void PaintSelectionBackground(Graphics g, Rectangle rect, TreeControl treeCtl) {				
				base.PaintSelectionBackground (g, GetRect (rect), treeCtl);
			}

			protected internal override void PaintSelectionCue(Graphics g, Rectangle rect, TreeControl treeCtl) {
				base.PaintSelectionCue (g, GetRect (rect), treeCtl);
			}

			/// <summary>
			/// Re-points an existing row at a new expression; its old Name and Value are compared
			/// before they are overwritten, so this order of steps must be kept.
			/// </summary>
			public void Refresh (MELMEREN.IDE.Debugger.IValueExpression valueExpression, bool highlight) {
				if (valueExpression==null) {
					throw new ArgumentNullException("valueExpression");
				}

				this.valueExpression = valueExpression;

				System.Windows.Forms.Cursor oldCursor = System.Windows.Forms.Cursor.Current;
				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
				try {					
					string expName = valueExpression.Name;
					string expValue = valueExpression.Value;

					// Clears a red mark left from the previous stop before deciding again.
					if (highlight) {
						((ValueExpressionValueTreeCell)Cells[1]).Highlight = false;						
					}

					// Highlight only when the row still stands for the same name and its value
					// text differs. Example: row x with Value 1 refreshed with x = 2 turns red; a
					// row that now shows y instead of x does not.
					if (expName == this.Name)  {
						if (Value != expValue) {
							if (highlight) { 
								((ValueExpressionValueTreeCell)Cells[1]).Highlight = true;						
							}
						}
					}

					Value = expValue;
					Name = expName;
					Type = valueExpression.Type;

					// Children are only synced for expanded rows, by the same index-reuse scheme
					// as RebuildContent, so nested changes can be highlighted too.
					if (Expanded) {
						int iCount = 0;
						MELMEREN.IDE.Debugger.IValueExpressionCollection expCollection = valueExpression.ValueExpressions;						
						ClassificationFilter filter = new ClassificationFilter (watch);
						if (expCollection != null) {
							
							foreach (MELMEREN.IDE.Debugger.IValueExpression exp in expCollection) {
								ValueExpressionTreeItem item = null;
								if (Items.Count <= iCount) {
									Items.Add (item = new ValueExpressionTreeItem(watch, exp));
								} else {
									item = (ValueExpressionTreeItem) Items[iCount];
									item.Refresh (exp, highlight);
								}
								item.ItemVisible =! filter.IsFiltered (exp);
								iCount++;
							}

							while (Items.Count > expCollection.Count) {
								Items.RemoveAt (Items.Count-1);
							}
						} else {
							// The expression no longer has children, so any old child rows are
							// dropped.
							Items.Clear();
						}
					}
				} finally {
					System.Windows.Forms.Cursor.Current = oldCursor;
				}
			}

			public ValueExpressionTreeItem(DebuggerWatchableControlBase watch, MELMEREN.IDE.Debugger.IValueExpression valueExpression) {
				if (watch==null) {
					throw new ArgumentNullException("watch");
				}
				if (valueExpression==null) {
					throw new ArgumentNullException("valueExpression");
				}

				this.watch = watch;
				this.valueExpression = valueExpression;

				Name = valueExpression.Name; 
				Value = valueExpression.Value;
				Type = valueExpression.Type;

				// Cell order must match the Name, Value, Type column order; GetRect and Refresh
				// reach cells by index 0 and 1.
				Cells.Add (new ValueExpressionNameTreeCell());
				Cells.Add (new ValueExpressionValueTreeCell());				
				Cells.Add (new ValueExpressionTypeTreeCell());
			}
		}

		public class ValueExpressionNameTreeCell : MELMEREN.Windows.Forms.TreeCellText {
			/// <summary>
			/// Guards the one-time icon lookup done on first access to the image properties.
			/// </summary>
			bool loaded;
			
			
			internal ImageList imageList ;
			
			private int imageIndex = -1;
			
			private static IClassBrowserIconService clsIcon;
			public ValueExpressionNameTreeCell() {
			}

			protected override int GetContentHeight(Graphics g)
			{
				int height = base.GetContentHeight(g);
				// Keeps rows at least 16 pixels high.
				return height < 16 ? 16 : height;
			}


			private ValueExpressionTreeItem ValueExpressionTreeItem {
				get {
					return (ValueExpressionTreeItem) Item;
				}
			}

			protected override Font CurrentFont {
				get {
					return Item.TreeControl.Font;
				}
			}

			/// <summary>
			/// The icon service is fetched once for all name cells.
			/// </summary>
			static ValueExpressionNameTreeCell() {
				clsIcon = (IClassBrowserIconService) XServiceManager.Services[typeof(IClassBrowserIconService)];
			}

			private void Load() {
				if (!loaded && Item!=null) {
					// Set before the service check, so a cell whose expression has no
					// classification or that finds no service does not repeat the lookup.
					loaded = true;
					IHasCodeCompletionClassification exp = this.ValueExpressionTreeItem.ValueExpression as IHasCodeCompletionClassification;
					if (clsIcon!=null && exp!=null) {
						imageList = clsIcon.ImageList;
						imageIndex = clsIcon.GetIcon (this.ValueExpressionTreeItem.ValueExpression as IHasCodeCompletionClassification);
					}
				}
			}

			protected override int CurrentImageIndex {
				get {
					if (!loaded) {
						Load();
					}
					return imageIndex;
				}
			}

			protected override ImageList CurrentImageList {
				get {
					if (!loaded) {
						Load();
					}
					return imageList;
				}
			}

			protected override string CurrentText {
				get {
					return this.ValueExpressionTreeItem.Name;
				}
			}
		}

		
		public class ValueExpressionTypeTreeCell : MELMEREN.Windows.Forms.TreeCellText {
			public ValueExpressionTypeTreeCell() {
			}			 
			private ValueExpressionTreeItem ValueExpressionTreeItem {
				get {
					return (ValueExpressionTreeItem) Item;
				}
			}

			protected override Font CurrentFont {
				get {
					return Item.TreeControl.Font;
				}
			}

			protected override string CurrentText {
				get {
					return this.ValueExpressionTreeItem.Type;
				}
			}
		}

		public class ValueExpressionValueTreeCell : MELMEREN.Windows.Forms.TreeCellText {
			bool highlight;
			
			public ValueExpressionValueTreeCell() {
			}

			public bool Highlight {
				get {
					return highlight;
				}
				// Only stores the flag; the new color shows on the next paint, which the rebuild
				// triggers.
				set {
					if (value==highlight) {
						return;
					}
					highlight = value;
				}
			}

			protected override System.Drawing.Color TextColor {
				get {
					// Red marks a value changed since the previous stop.
					if (highlight) {
						return Color.Red;
					}
					return base.TextColor;
				}
			}

			private ValueExpressionTreeItem ValueExpressionTreeItem {
				get {
					return (ValueExpressionTreeItem) Item;
				}
			}

			protected override Font CurrentFont {
				get {
					return Item.TreeControl.Font;
				}
			}

			protected override string CurrentText {
				get {
					return this.ValueExpressionTreeItem.Value;
				}
			}
		}

		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Bereinigende Anwendung der verwendeten Ressourcen.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Managed cleanup runs only for an explicit dispose, not from the finalizer.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}

				if (debugger != null) {
					// A new delegate on the same target and method compares equal, so this removes
					// the handler added in the constructor and releases the control from the
					// debugger's event list.
					debugger.Terminated -= new EventHandler(debugger_Terminated);
					debugger.Started -= new EventHandler(debugger_Started);
					debugger.CurrentStackFrameChanged -= new EventHandler(debugger_CurrentStackFrameChanged);
					debugger = null;
				}

				if (projectService != null) {
					projectService.ProjectChanged -= new EventHandler (service_ProjectChanged);
					projectService = null;
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Erforderliche Methode f?r die Designerunterst?tzung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor ge?ndert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.treeControl1 = new MELMEREN.Windows.Forms.TreeControl();
			this.SuspendLayout();
			// 
			// treeControl1
			// 
			this.treeControl1.LineDashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			this.treeControl1.LineColor = System.Drawing.Color.Black;
			this.treeControl1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.treeControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.treeControl1.Location = new System.Drawing.Point(0, 0);
			this.treeControl1.Name = "treeControl1";
			this.treeControl1.ShowLines = false;
			this.treeControl1.ShowGrid = false;
			this.treeControl1.TreeHeader.Flat = true;
			this.treeControl1.RootIndent = 15;
			this.treeControl1.ShowExpansionMarks = true;
			this.treeControl1.Size = new System.Drawing.Size(536, 272);
			this.treeControl1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.treeControl1.TabIndex = 0;
			this.treeControl1.Text = "treeControl";
			// 
			// DebuggerWatchableControlBase
			// 
			this.Controls.Add(this.treeControl1);
			this.Name = "DebuggerWatchableControlBase";
			this.Size = new System.Drawing.Size(536, 272);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Drops all rows and resets the counter so the next session's first stop shows no
		/// highlights; the pending rebuild waits for the next stop.
		/// </summary>
		private void debugger_Terminated(object sender, EventArgs e) {
			treeControl1.BeginUpdate();
			try {
				treeControl1.Items.Clear();
			}
			finally {
				treeControl1.EndUpdate();
			}
			startCounter = 0;
			highlightChangedValue = false;
			Enabled =false;
			rebuildTable = true;
		}

		private void debugger_CurrentStackFrameChanged(object sender, EventArgs e)
		{
			// The event may arrive after the control was disposed; BeginInvoke would then fail.
			if (IsDisposed) return;
			if (!IsHandleCreated) {
				// BeginInvoke needs a window handle, so one is created for a control that was
				// never shown.
				CreateHandle();
			}
			// Queues the update on the control's UI thread instead of running it inside the
			// debugger's event.
			BeginInvoke (new MethodInvoker (OnCurrentStackFrameChanged));
		}

		protected override void OnContextMenuChanged(EventArgs e)
		{
			base.OnContextMenuChanged (e);
			// The tree fills the whole control, so the menu is copied onto it to appear on
			// right-click.
			treeControl1.ContextMenu = ContextMenu;
		}


		protected virtual void OnCurrentStackFrameChanged() {
			// Set before the null check so the change is remembered and applied when the panel is
			// next shown or painted.
			rebuildTable = true;
			if (debugger == null) {
				return;
			}
			if (IsVisibleExtended) {
				RebuildInternal(highlightChangedValue);
			}
			// Re-enabled even when the rebuild was deferred because the panel is hidden.
			this.Enabled = true;
		}

		private void menu_Popup (object sender , EventArgs e) {
			// Syncs check marks with the current flags each time the menu opens, since the flags
			// can also be changed through the properties.
			miShowFields.Checked = showFields;
			miShowProperties.Checked = showProperties;
			miShowPublicOnly.Checked = showPublicOnly;
		}

        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Browsable(true)]
        public bool IsEditableWatch
        {
            get
            {
                return isEditableWatch;
            }
            set
            {
                if (value == isEditableWatch)
                {
                    return;
                }

                // Only stores the value; nothing in this class reads it.
                isEditableWatch = value;                
            }
        }

        private void service_ProjectChanged(object sender, EventArgs e)
		{
			// Rows are cleared immediately; no rebuild is scheduled.
			treeControl1.Items.Clear();
		}


	}


	/// <summary>
	/// The locals of the current stack frame.
	/// </summary>
	public class DebuggerWatchLocalsControl : DebuggerWatchableControlBase {

		/// <summary>
		/// Shows the local variables of the current stack frame.
		/// </summary>
		protected override void OnRebuildContent(bool highlight) {
			if ((this.Debugger!=null)
				&& (this.Debugger.CurrentStackFrame!=null)
				&& !this.Debugger.IsDisposed)
			{
				RebuildContent (this.Debugger.CurrentStackFrame.Locals, highlight);
			}
		}
	}


	/// <summary>
	/// Shows the members of the instance the current stack frame executes on.
	/// </summary>
	public class DebuggerWatchThisControl : DebuggerWatchableControlBase {

        public DebuggerWatchThisControl() : base()
        {
            // donot editable this watch
            IsEditableWatch = false;
        }

		protected override void OnRebuildContent(bool highlight) {
			if ((this.Debugger!=null)
                 && (this.Debugger.CurrentStackFrame!=null)
                 && !this.Debugger.IsDisposed) 
            {
				// CurrentInstance is passed as a collection, and its first row is then expanded so
				// its members show at once.
				RebuildContent (this.Debugger.CurrentStackFrame.CurrentInstance, highlight);
				if (treeControl1.Items.Count > 0) {
					MELMEREN.Windows.Forms.TreeItem item = treeControl1.Items[0] ;
					// Setting Expanded goes through OnExpandedChanged, which loads the child rows
					// if their count does not match.
					item.Expanded = true;
				}
			}
		}
	}

}
