/*
 * Checks the tree control, menus built from templates, integer-id command targets and PersistForm
 * through xUnit facts. The tree tests put a one-column TreeControl into a shown form with ShowTree
 * and fill it with one-cell rows from Item. They drive it through public properties, or through
 * protected mouse handlers reached by reflection in Invoke. They then assert on row heights, the
 * scroll extent, visible order and the focused item. The menu tests build a ContextMenu with
 * MenuBuilder and compare its visible captions, flattened by Shown, after each change to the
 * template.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.MenuManagement;
using MELMEREN.Windows.Forms.UICommandManagement;
using Xunit;

namespace MELMEREN.Tests
{
	// The tree/grid control behind the IDE's navigator, debugger watches and object browser:
	// rows are as tall as their cells, expanded items add their children's rows, and the header's
	// columns decide the content width and where text wraps.
	public class TreeControlTests
	{
		/// <summary>
		/// A cell whose text is fixed at construction and handed back unchanged by CurrentText.
		/// </summary>
		class TextCell : TreeCellText
		{
			private readonly string text;
			public TextCell(string text) { this.text = text; }
			protected override string CurrentText { get { return text; } }
		}

		/// <summary>
		/// Builds a row with exactly one TextCell, so Cells[0] is always that cell.
		/// </summary>
		static TreeItem Item(string text)
		{
			TreeItem item = new TreeItem();
			item.Cells.Add(new TextCell(text));
			return item;
		}

		// A shown form around a tree with one 200 pixel column, the way the IDE's panels hold it.
		static TreeControl ShowTree(Form form)
		{
			TreeControl tree = new TreeControl();
			// Fill docking makes the tree take the form's whole client area.
			tree.Dock = DockStyle.Fill;
			tree.Columns.Add(new TreeHeaderColumn("Name", 200));
			form.Size = new Size(400, 300);
			form.Controls.Add(tree);
			// Showing the form creates the window handles the tests below rely on, for example
			// when they read Capture or send mouse input.
			form.Show();
			return tree;
		}

		static void Invoke(Control control, string method, EventArgs e)
		{
			// The mouse handlers are protected on Control, so they are looked up by name through
			// reflection. A misspelt name makes GetMethod return null, and the call then throws.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
		}

		[Fact]
		public void ExpandingAnItemAddsItsChildRowsAndCollapsingTakesThemAway()
		{
			using (Form form = new Form())
			{
				TreeControl tree = ShowTree(form);
				TreeItem root = Item("root"), a = Item("a"), b = Item("b"), next = Item("next");
				root.Items.Add(a);
				root.Items.Add(b);
				tree.Items.Add(root);
				tree.Items.Add(next);

				Assert.True(root.ItemHeight >= tree.Font.Height, "a row is at least as tall as its text");
				int collapsed = tree.AutoScrollMaximum.Height;
				// The vertical extent is the visible rows' heights plus one pixel; children of a
				// collapsed root add nothing.
				Assert.Equal(root.ItemHeight + next.ItemHeight + 1, collapsed);
				Assert.Same(next, root.NextVisible);

				root.Expanded = true;
				// Expanding root slots a and b between root and next, both in the extent and in
				// the NextVisible chain.
				Assert.Equal(collapsed + a.ItemHeight + b.ItemHeight, tree.AutoScrollMaximum.Height);
				Assert.Same(a, root.NextVisible);
				Assert.Same(next, b.NextVisible);

				root.Expanded = false;
				Assert.Equal(collapsed, tree.AutoScrollMaximum.Height);
				Assert.Same(next, root.NextVisible);
			}
		}

		[Fact]
		public void ColumnWidthChangesReachTheTreeAndRewrapTheText()
		{
			using (Form form = new Form())
			{
				TreeControl tree = ShowTree(form);
				TreeItem wrapped = Item("several words that wrap once the column gets narrow");
				TreeItem oneLine = Item("several words that stay on one line however narrow");
				((TreeCellText)oneLine.Cells[0]).WordWrap = false;
				tree.Items.Add(wrapped);
				tree.Items.Add(oneLine);
				// At 2000 pixels neither text needs to wrap, so both rows come out the same
				// height.
				tree.Columns[0].Width = 2000;
				int wide = wrapped.ItemHeight, single = oneLine.ItemHeight;
				Assert.Equal(single, wide);

				tree.Columns[0].Width = 60;
				// The content width is the sum of the column widths, here just 60.
				Assert.Equal(60, tree.AutoScrollMaximum.Width);
				Assert.True(wrapped.ItemHeight > wide, "narrower column, more lines");
				Assert.Equal(single, oneLine.ItemHeight);
				Assert.Equal(wrapped.ItemHeight + oneLine.ItemHeight + 1, tree.AutoScrollMaximum.Height);

				tree.Columns[0].Width = 2000;
				Assert.Equal(wide, wrapped.ItemHeight);

				TreeHeaderColumn second = new TreeHeaderColumn("Value", 120);
				tree.Columns.Add(second);
				// Two columns give 2000 + 120 = 2120.
				Assert.Equal(2120, tree.AutoScrollMaximum.Width);
				// Disposing a column also takes it out of the tree's Columns.
				second.Dispose();
				Assert.Single(tree.Columns);
				Assert.Equal(2000, tree.AutoScrollMaximum.Width);
			}
		}

		[Fact]
		public void DraggingAHeaderEdgeResizesTheColumnUnlessTrackingRefuses()
		{
			using (Form form = new Form())
			{
				TreeControl tree = ShowTree(form);
				TreeHeader header = tree.TreeHeader;
				int tracked = 0;
				// Tracking refuses any width over 300, and the final width is recorded once the
				// drag ends.
				header.ColumnTracking += delegate(object sender, TreeHeaderColumnWidthConformableEventArgs ea) { ea.Accepted = ea.Width <= 300; };
				header.AfterColumnTrack += delegate(object sender, TreeHeaderColumnWidthEventArgs ea) { tracked = ea.Width; };

				// A press at x = 201, just past the 200 pixel column's edge, grabs that edge. The
				// move to 250 gives width 250, and the move to 350 is refused because 350 > 300,
				// so the width stays 250.
				Invoke(header, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 201, 5, 0));
				Invoke(header, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 250, 5, 0));
				Assert.Equal(250, tree.Columns[0].Width);
				Assert.Equal(250, tree.AutoScrollMaximum.Width);
				Invoke(header, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 350, 5, 0));
				Assert.Equal(250, tree.Columns[0].Width);
				Invoke(header, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 350, 5, 0));
				Assert.Equal(250, tracked);

				// Away from an edge a press starts no drag.
				Invoke(header, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 5, 0));
				Invoke(header, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 150, 5, 0));
				Assert.Equal(250, tree.Columns[0].Width);
			}
		}

		// The IDE's own actions still speak the older state names: a Toggable action starts shown
		// but greyed, and Enabled/Checked light it up in the menu built from its command.
		[Fact]
		public void OlderActionStateNamesDriveTheBuiltMenuItem()
		{
			int runs = 0;
			// Only Toggable is set, which the menu shows as visible but disabled and unchecked.
			ManualStateAction action = new ManualStateAction(ActionState.Toggable, delegate { runs++; });
			using (ContextMenu menu = new ContextMenu())
			{
				new MenuBuilder(menu, 0, new MenuTemplate(new MenuTemplateCommand(new LocalizedDefaultUICommand("Log", action))));
				MenuItem item = menu.MenuItems[0];
				Assert.True(item.Visible);
				Assert.False(item.Enabled);
				Assert.False(item.Checked);

				// Adding Enabled and Checked updates the item that was already built, without
				// building the menu again.
				action.State = ActionState.Toggable | ActionState.Enabled | ActionState.Checked;
				Assert.True(item.Enabled);
				Assert.True(item.Checked);
				item.PerformClick();
				Assert.Equal(1, runs);
			}
		}

#pragma warning disable 612, 618 // the obsolete integer-id commands still serve 024's help menu
		/// <summary>
		/// Counts executions; registration and update callbacks do nothing.
		/// </summary>
		class Target : IUICommandTarget
		{
			public int Executed;
			public void OnRegister(UICommand cmd) { }
			public void OnUpdateUICommand(UICommand cmd) { }
			public void OnExecuteUICommand(UICommand cmd) { Executed++; }
		}

		[Fact]
		public void IdCommandRunsItsTargetsAndFallsBackToTheGlobalOnes()
		{
			Target global = new Target(), local = new Target();
			UICommandManager.RegisterGlobalTarget(990001, global);
			UICommandManager.GetCommand(990001).Execute();
			Assert.Equal(1, global.Executed);

			// A registered local target takes the command before the global one, so the global
			// count stays at 1.
			UICommandManager.RegisterTarget(990001, local);
			UICommandManager.GetCommand(990001).Execute();
			Assert.Equal(1, local.Executed);
			Assert.Equal(1, global.Executed);

			UICommandManager.UnRegisterTarget(990001, local);
			UICommandManager.GetCommand(990001).Execute();
			// With the local target gone, execution falls back to the global target again.
			Assert.Equal(2, global.Executed);
		}
#pragma warning restore 612, 618

		static MenuTemplateCommand Command(string caption)
		{
			// A command whose action does nothing, used only for its caption.
			return new MenuTemplateCommand(new LocalizedDefaultUICommand(caption, new ManualStateAction(delegate { })));
		}

		static string Shown(Menu menu)
		{
			// Each visible caption is prefixed with a space and hidden items add nothing; Trim
			// drops the leading space. For example a, hidden x, b gives " a b", which becomes "a
			// b".
			string result = "";
			foreach (MenuItem item in menu.MenuItems)
				result += item.Visible ? " " + item.Text : "";
			return result.Trim();
		}

		// Entries added to or taken from a built template, before, between and after its nested
		// groups, show up and go away at their own place in the menu.
		[Fact]
		public void TemplateChangesAroundNestedGroupsLandInPlace()
		{
			using (ContextMenu menu = new ContextMenu())
			{
				MenuTemplate group = new MenuTemplate(Command("x"), Command("y"));
				MenuTemplate template = new MenuTemplate(Command("a"), group, Command("b"), Command("c"));
				new MenuBuilder(menu, 0, template);

				// Template indices count the nested group as one entry: a(0), group(1), b(2),
				// c(3). Index 3 therefore puts n before c.
				template.Insert(3, Command("n"));
				Assert.Equal("a x y b n c", Shown(menu));
				// Both inserts go to index 0, so z ends up before the one-item group [p].
				template.Insert(0, new MenuTemplate(Command("p")));
				template.Insert(0, Command("z"));
				Assert.Equal("z p a x y b n c", Shown(menu));

				// Index 1 is now the [p] group, which is removed together with its item.
				template.RemoveAt(1);
				group.Add(Command("w"));
				Assert.Equal("z a x y w b n c", Shown(menu));
				// The entries are z, a, group, b, n, c, so index 2 removes the whole x y w group.
				template.RemoveAt(2);
				template.Add(Command("end"));
				Assert.Equal("z a b n c end", Shown(menu));
			}
		}

		// A group shown again keeps a separator that stands between two of its shown items.
		[Fact]
		public void AGroupShownAgainKeepsTheSeparatorBetweenItsItems()
		{
			// The predicate starts false, so the nested group and everything in it is hidden.
			PrimitivePredicate shown = new PrimitivePredicate(false);
			using (ContextMenu menu = new ContextMenu())
			{
				new MenuBuilder(menu, 0, new MenuTemplate(new MenuTemplate(shown, Command("x"), MenuTemplateSeparator.DefaultInstance, Command("y"))));
				Assert.Equal("", Shown(menu));
				shown.Value = true;
				// A separator's Text is "-", which is how Shown lists it.
				Assert.Equal("x - y", Shown(menu));
			}
		}

		class StubbornEditor : TreeCell.IInplaceEditor
		{
			public TreeCell Cell { get; private set; }
			public void Initialize(TreeCell cell) { Cell = cell; }
			/// <summary>
			/// Refuses to close unless the close is forced.
			/// </summary>
			public bool OnClosing(bool discard, bool forced) { return forced; }
			public void Dispose() { }
		}

		class EditedCell : TextCell
		{
			public EditedCell(string text) : base(text) { }
			protected override TreeCell.IInplaceEditor CreateInplaceEditor() { return new StubbornEditor(); }
		}

		// While an inplace editor refuses to close, a click elsewhere in the tree is not taken.
		[Fact]
		public void AClickLeavesTheRowsAloneWhileTheEditorStaysOpen()
		{
			using (Form form = new Form())
			{
				TreeControl tree = ShowTree(form);
				TreeItem edited = new TreeItem(), other = Item("other");
				edited.Cells.Add(new EditedCell("edited"));
				tree.Items.Add(edited);
				tree.Items.Add(other);
				// Focus starts on the edited row, so a moved focus can be told apart.
				tree.FocusedItem = edited;
				edited.Cells[0].StartInplaceEdit();

				// The point is the middle of the second row: header bottom + first row height +
				// half the second row's height.
				MouseEventArgs onOther = new MouseEventArgs(MouseButtons.Left, 1, 20, tree.TreeHeader.Bottom + edited.ItemHeight + other.ItemHeight / 2, 0);
				Invoke(tree, "OnMouseDown", onOther);
				Assert.Same(edited, tree.FocusedItem);

				// Only a forced close gets past StubbornEditor; the call then reports true.
				Assert.True(tree.CloseInplaceEdit(false, true));
				Invoke(tree, "OnMouseDown", onOther);
				Assert.Same(other, tree.FocusedItem);
			}
		}

		// Switching middle-button scrolling off while it scrolls ends the scroll: the marker goes
		// and the mouse is let go.
		[Fact]
		public void TurningWheelScrollingOffEndsAScrollUnderWay()
		{
			using (Form form = new Form())
			{
				TreeControl tree = ShowTree(form);
				// Fifty rows, each at least a font height tall, give more content than the 300
				// pixel form shows.
				for (int i = 0; i < 50; i++)
					tree.Items.Add(Item("row " + i));
				Invoke(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Middle, 1, 50, 50, 0));
				// A middle-button press starts the scroll and adds its marker as a second control
				// on the form.
				Assert.Equal(2, form.Controls.Count);

				tree.IsMouseWheelEnhancedScrollingEnabled = false;
				Assert.Single(form.Controls);
				Assert.False(tree.Capture);
			}
		}

		// A remembered form still tells its Closed subscribers that it closed.
		[Fact]
		public void APersistFormRaisesClosed()
		{
			int closed = 0;
			using (PersistForm form = new PersistForm())
			{
				form.Closed += delegate { closed++; };
				form.Show();
				form.Close();
			}
			// Checked after the using block, whose Dispose runs after the explicit Close.
			Assert.Equal(1, closed);
		}
	}
}
