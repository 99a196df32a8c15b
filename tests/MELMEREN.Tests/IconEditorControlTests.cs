using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.IDE;
using Xunit;

namespace MELMEREN.Tests
{
	// The icon-code editor as the IDE's document view hosts it: a BaltieEditorControl in a form,
	// showing an IconCode through IconCodeGlyphCodeProvider, its undo steps on a CommandManager.
	// Icons come in as the palette brings them: SimpleDragDropController starts the drag on the
	// editor's DragDropEngine, and the mouse messages the engine filters carry the drop.
	public class IconEditorControlTests
	{
		private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202;

		private sealed class Host : IDisposable
		{
			public readonly Form Form = new Form();
			public readonly BaltieEditorControl Editor;
			public readonly CommandManager CommandManager = new CommandManager();
			public readonly IconCode Code = new IconCode(null);

			public Host(params IconCommand[] commands)
			{
				// The editor registers its options page and colours with the IDE's services.
				IdeStartTests.RegisterOnce();
				Editor = new BaltieEditorControl();
				foreach (IconCommand command in commands)
					Code.Icons.Add(command);
				Form.StartPosition = FormStartPosition.Manual;
				Form.Location = new Point(100, 100);
				Form.Size = new Size(640, 480);
				Editor.Dock = DockStyle.Fill;
				Form.Controls.Add(Editor);
				Form.Show();
				Application.DoEvents();
				Editor.CommandManager = CommandManager;
				// Without the background syntax checker, which reports to the editor from its own thread.
				Editor.LoadCode(IconCodeGlyphCodeProvider.CreateProvider(Code, false));
			}

			public IconCommand[] Icons
			{
				get { return Code.Icons.ToArray(); }
			}

			/// <summary>
			/// Drags the glyph from the palette and lets it go over the grid cell (column, row).
			/// </summary>
			public void DropFromPalette(Glyph glyph, int column, int row)
			{
				// The drag starts away from the editor, so the drop counts as a move of the mouse.
				Cursor.Position = new Point(Form.Right + 50, Form.Bottom + 50);
				Editor.SimpleDragDropController.DoDragDrop(glyph);
				Release(column, row);
			}

			/// <summary>
			/// Presses the left button on the glyph (the editor starts dragging it) and lets it go
			/// over the grid cell (column, row).
			/// </summary>
			public void Move(Glyph glyph, int column, int row)
			{
				Point from = new Point(glyph.Bounds.X + 5, glyph.Bounds.Y + Editor.EditorGridHeight / 2);
				Cursor.Position = new Point(Form.Right + 50, Form.Bottom + 50);
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(Editor, new object[] { new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0) });
				Release(column, row);
			}

			private void Release(int column, int row)
			{
				Point client = new Point(Editor.AutoScrollMargin.Width + column * Editor.EditorGridWidth + 5,
					row * Editor.EditorGridHeight + Editor.EditorGridHeight / 2);
				Cursor.Position = Editor.PointToScreen(client);
				IMessageFilter engine = Editor.DragDropEngine;
				IntPtr lParam = (IntPtr)((client.Y << 16) | client.X);
				Message move = Message.Create(Editor.Handle, WM_MOUSEMOVE, IntPtr.Zero, lParam);
				engine.PreFilterMessage(ref move);
				Message up = Message.Create(Editor.Handle, WM_LBUTTONUP, IntPtr.Zero, lParam);
				engine.PreFilterMessage(ref up);
			}

			public void Dispose()
			{
				Form.Dispose();
			}
		}

		[Fact]
		public void PaletteIconGoesIntoTheCodeAndUndoRedoTakeItOutAndBack()
		{
			BaltieGoCommand go = new BaltieGoCommand();
			using (Host host = new Host(go, new EndOfLineCommand()))
			{
				Glyph turn = GlyphFactory.CreateInstance(new BaltieTurnLeftCommand());
				host.DropFromPalette(turn, 0, 0);

				Assert.Same(turn.IconCommand, host.Icons[0]);
				Assert.Same(go, host.Icons[1]);
				Assert.Same(turn, host.Editor.Rows[0][0]);

				Assert.True(host.CommandManager.Undo());
				Assert.Equal(new IconCommand[] { go }, Array.FindAll(host.Icons, c => !(c is EndOfLineCommand)));
				Assert.True(host.CommandManager.Redo());
				Assert.Same(turn.IconCommand, host.Icons[0]);
			}
		}
		[Fact]
		public void DraggedIconMovesInTheCodeAndUndoPutsItBack()
		{
			BaltieGoCommand go = new BaltieGoCommand();
			BaltieTurnLeftCommand turn = new BaltieTurnLeftCommand();
			using (Host host = new Host(go, turn, new EndOfLineCommand()))
			{
				host.Move(host.Editor.Rows[0][0], 2, 0);

				// The glyph that arrives is a copy; the original and its command leave.
				Assert.Same(turn, host.Icons[0]);
				Assert.IsType<BaltieGoCommand>(host.Icons[1]);
				Assert.Equal(3, host.Icons.Length);
				Assert.Equal(3, host.Editor.Rows[0].Count);

				Assert.True(host.CommandManager.Undo());
				Assert.Same(go, host.Icons[0]);
				Assert.Same(turn, host.Icons[1]);
				Assert.Equal(3, host.Icons.Length);
			}
		}

		[Fact]
		public void DeletedSelectionLeavesTheCodeAndUndoBringsItBack()
		{
			BaltieGoCommand go = new BaltieGoCommand();
			BaltieTurnLeftCommand turn = new BaltieTurnLeftCommand();
			using (Host host = new Host(go, turn, new EndOfLineCommand()))
			{
				Glyph glyph = host.Editor.Rows[0][0];
				host.Editor.SetSelection(glyph, glyph);
				host.Editor.ProcessCommand(BaltieEditorControl.EditorCommand.Delele);

				Assert.Same(turn, host.Icons[0]);
				Assert.DoesNotContain(go, host.Icons);
				Assert.True(host.CommandManager.Undo());
				Assert.Same(go, host.Icons[0]);
				Assert.Same(turn, host.Icons[1]);
			}
		}

		[Fact]
		public void TextTypedInTheInlineEditorBecomesTheIconsValueAsOneUndoStep()
		{
			TextCommentCommand comment = new TextCommentCommand("old");
			using (Host host = new Host(comment, new EndOfLineCommand()))
			{
				Glyph glyph = host.Editor.Rows[0][0];
				glyph.BeginEdit();
				TextBoxEditor textBox = null;
				foreach (Control control in host.Editor.Controls)
					if (control is TextBoxEditor && control.Visible)
						textBox = (TextBoxEditor)control;
				Assert.NotNull(textBox);
				textBox.Text = "new";
				glyph.EndEdit(false);

				Assert.Equal("new", comment.Text.Value);
				Assert.True(host.CommandManager.Undo());
				Assert.Equal("old", comment.Text.Value);
			}
		}

		[Fact]
		public void GlyphPressedHearsTheButtonGoUpAsAMouseUp()
		{
			using (Host host = new Host(new BaltieGoCommand(), new EndOfLineCommand()))
			{
				Glyph glyph = host.Editor.Rows[0][0];
				int downs = 0, ups = 0;
				glyph.MouseDown += (sender, e) => downs++;
				glyph.MouseUp += (sender, e) => ups++;
				// The middle button starts no drag.
				MouseEventArgs click = new MouseEventArgs(MouseButtons.Middle, 1, glyph.Bounds.X + 5, glyph.Bounds.Y + host.Editor.EditorGridHeight / 2, 0);
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Editor, new object[] { click });
				typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(host.Editor, new object[] { click });
				Assert.Equal(1, downs);
				Assert.Equal(1, ups);
			}
		}

		[Fact]
		public void RowsBelowANewRowTakeTheirNewIndices()
		{
			using (Host host = new Host(new BaltieGoCommand(), new EndOfLineCommand(), new BaltieGoCommand(),
				new EndOfLineCommand(), new BaltieGoCommand(), new EndOfLineCommand()))
			{
				GlyphCollection[] rows = new System.Collections.Generic.List<GlyphCollection>(host.Editor.Rows).ToArray();
				Assert.Equal(rows.Length - 1, rows[rows.Length - 1].Row);
				host.Editor.AddNewRow(1, false, false);
				for (int i = 1; i < rows.Length; i++)
					Assert.Equal(i + 1, rows[i].Row);
			}
		}

		// Searches the editor for a sequence of glyphs, or for a text once FindWhatString is set, as
		// the find and replace form asks.
		private sealed class FindGlyphs : IFindAndReplaceProvider
		{
			public BaltieEditorControl BaltieEditorControl { get; set; }
			public FindAndReplaceType FindAndReplaceType { get { return FindWhatString == null ? FindAndReplaceType.Glyphs : FindAndReplaceType.Strings; } }
			public string FindWhatString { get; set; }
			public Glyph[] FindWhatGlyphs { get; set; }
			public string ReplaceWithString { get; set; }
			public bool MatchIconTypeOnly { get { return FindWhatString == null; } }
			public Glyph[] ReplaceWithGlyphs { get { return null; } }
			public bool ReplaceMode { get; set; }
			public bool MatchCase { get { return false; } }
			public bool MatchWholeWord { get { return false; } }
			public bool ReverseDirection { get { return false; } }
			public Point CurrentCoordinates { get; set; }
		}

		[Fact]
		public void FindSelectsTheIconLookedFor()
		{
			using (Host host = new Host(new BaltieGoCommand(), new EndOfLineCommand(),
				new BaltieGoCommand(), new BaltieTurnLeftCommand(), new EndOfLineCommand()))
			{
				FindGlyphs what = new FindGlyphs();
				what.BaltieEditorControl = host.Editor;
				what.FindWhatGlyphs = new[] { GlyphFactory.CreateInstance(new BaltieTurnLeftCommand()) };
				FindAndReplaceEngine engine = new FindAndReplaceEngine();

				Assert.Equal(1, engine.CountMatches(what));
				engine.Find(what);
				Assert.Same(host.Editor.Rows[1][1], host.Editor.SelectionStart);
				Assert.Equal(1, host.Editor.SelectionLength);
			}
		}

		[Fact]
		public void ReplaceGoesOnRightAfterTheReplacedText()
		{
			TextCommentCommand first = new TextCommentCommand("oldold"), second = new TextCommentCommand("old");
			using (Host host = new Host(first, new EndOfLineCommand(), second, new EndOfLineCommand()))
			{
				FindGlyphs what = new FindGlyphs { BaltieEditorControl = host.Editor, FindWhatString = "old", ReplaceWithString = "new" };
				FindAndReplaceEngine engine = new FindAndReplaceEngine();
				// The form starts each search text afresh.
				engine.CancelStopCoordinates(what);
				engine.Find(what);
				engine.Replace(what);
				// The next "old" is the one that follows the replaced one in the same icon.
				Assert.Equal("newold", first.Text.Value);
				Assert.Same(host.Editor.Rows[0][0], host.Editor.SelectionStart);
				engine.Replace(what);
				Assert.Equal("newnew", first.Text.Value);
				Assert.Same(host.Editor.Rows[1][0], host.Editor.SelectionStart);
				Assert.Equal("old", second.Text.Value);
			}
		}
	}
}
