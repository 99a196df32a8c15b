using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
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
				Editor.LoadCode(IconCodeGlyphCodeProvider.CreateProvider(Code, true));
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
	}
}
