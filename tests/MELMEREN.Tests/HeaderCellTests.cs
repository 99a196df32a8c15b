/*
 * Drives a HeaderControl the way a user would. A subclass exposes the protected mouse-down handler
 * so that code can click a cell, and a helper reaches the editor's text box through the header's
 * child controls. The first test opens the editor on a focused header and lengthens the text. It
 * then closes the editor twice, once keeping the change and once dropping it. The second test
 * checks that cells sit edge to edge and close the gap when one is removed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Windows.Forms;
using Xunit;

namespace MELMEREN.Tests
{
	// A header control's text cell is edited in place in a text box that grows with its text.
	public class HeaderCellTests
	{
		private class ClickableHeaderControl : HeaderControl
		{
			/// <summary>
			/// Raises one left-button press at a point in the header's own coordinates, with no
			/// mouse-up after it; that is enough to open a cell's editor.
			/// </summary>
			public void Click(Point at)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0));
			}
		}

		/// <summary>
		/// While an editor is open, the header's first child is a panel whose first child is the
		/// text box. With no editor open, this indexing fails.
		/// </summary>
		private static TextBox EditorTextBox(HeaderControl header)
		{
			Control panel = header.Controls[0];
			return (TextBox)panel.Controls[0];
		}

		[Fact]
		public void ConfirmedEditGoesIntoTheCellAndCancelledEditDoesNot()
		{
			using (Form form = new Form())
			{
				ClickableHeaderControl header = new ClickableHeaderControl();
				header.Size = new Size(400, 40);
				form.Controls.Add(header);
				StringHeaderCell cell = new StringHeaderCell("abc", true);
				header.Cells.Add(cell);
				form.Show();
				// An editor opens only while the header has the focus.
				header.Focus();
				Assert.True(header.Focused);

				// Two pixels inside the cell's top-left corner, so the press falls inside the
				// cell.
				header.Click(new Point(cell.Location.X + 2, cell.Location.Y + 2));
				Assert.True(header.CellEditorActive);
				TextBox box = EditorTextBox(header);
				Assert.Equal("abc", box.Text);

				// The box widens with its text, and the cell takes the size of its editor.
				int width = box.Width;
				box.Text = "a much longer text than before";
				// Marks the box as edited, as typing would have.
				box.Modified = true;
				Assert.True(box.Width > width);
				Assert.Equal(header.Controls[0].Size, cell.Size);

				// A Deactivation close writes the box's text into the cell; the Cancel close
				// further down leaves the cell as it was.
				header.CloseCellEditor(HeaderControl.CellEditorCloseReason.Deactivation);
				Assert.False(header.CellEditorActive);
				Assert.Equal("a much longer text than before", cell.Text);

				header.Click(new Point(cell.Location.X + 2, cell.Location.Y + 2));
				box = EditorTextBox(header);
				box.Text = "dropped";
				box.Modified = true;
				header.CloseCellEditor(HeaderControl.CellEditorCloseReason.Cancel);
				Assert.Equal("a much longer text than before", cell.Text);
			}
		}

		[Fact]
		public void RemovingACellMovesTheCellsToItsRightOntoItsPlace()
		{
			using (Form form = new Form())
			{
				HeaderControl header = new HeaderControl();
				header.Size = new Size(400, 40);
				form.Controls.Add(header);
				StringHeaderCell first = new StringHeaderCell("abc", true);
				StringHeaderCell second = new StringHeaderCell("a longer text", true);
				StringHeaderCell third = new StringHeaderCell("xyz", true);
				header.Cells.Add(first);
				header.Cells.Add(second);
				header.Cells.Add(third);
				form.Show();
				// Cells are placed edge to edge in the order they were added, so the third starts
				// where the second ends.
				Assert.Equal(second.Bounds.Right, third.Location.X);

				header.Cells.Remove(second);
				Assert.Equal(first.Bounds.Right, third.Location.X);
			}
		}
	}
}
