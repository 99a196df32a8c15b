/*
 * A double-buffered control that lays a tile set out in a grid whose column count follows the
 * client width. It tracks one selected tile, chosen by mouse hover and click and by the arrow
 * keys. Tile indexes are 1-based, and a tile at column c and row r has index c + r * TilesPerLine
 * + 1. Every selection change repaints the old and new tile rectangles, shows the tile's BankIndex
 * as a tooltip, and raises SelectedTileChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace MELMEREN.Baltie2D
{
	public class Baltie2DTilesViewerControl : UserControl
	{
		/// <summary>
		/// Owns the tooltip, so disposing the container disposes the tooltip too.
		/// </summary>
		IContainer			container;
		Baltie2DImageTiles	tiles;
		Baltie2DTile		selectedTile;
		ToolTip				toolTip;

		public Baltie2DTilesViewerControl()
		{
			container = new Container();
			// The column count depends on the width, so a resize must repaint everything.
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			toolTip = new ToolTip(container);
			toolTip.ShowAlways = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (container != null)
				{
					container.Dispose();
					container = null;
				}
				tiles = null;
				toolTip = null;
				selectedTile = null;
			}

			base.Dispose (disposing);
		}

		protected override Size DefaultSize
		{
			get
			{
				if (tiles == null)
				{
					return new Size(585, 290);
				}
				else if (TilesPerLine == 0)
				{
					return base.DefaultSize;
				}
				else
				{
					// The height counts only full rows. For example, 10 tiles of 32x32 at 4 per
					// line give 128x64, and the partial third row is left out.
					return new Size(TilesPerLine * tiles.TileWidth, (tiles.Count / TilesPerLine) * tiles.TileHeight);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Zero tile sizes would make the divisions below fail.
			if (tiles != null && tiles.TileWidth != 0 && tiles.TileHeight != 0)
			{
				Graphics g = e.Graphics;

				// Turns the clip rectangle into tile columns and rows, and adds one at the right
				// and bottom so partly covered tiles are drawn. For example, a clip of x 40..100
				// with 32-pixel tiles gives columns 1 to 4.
				int leftCol = e.ClipRectangle.Left/tiles.TileWidth;
				int topRow = e.ClipRectangle.Top/tiles.TileHeight;
				int rightCol = e.ClipRectangle.Right/tiles.TileWidth + 1;
				int bottomRow = e.ClipRectangle.Bottom/tiles.TileHeight + 1;
                if (leftCol < 0) leftCol = 0;
                if (topRow < 0) topRow = 0;

				g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
				g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
				// SourceCopy overwrites the destination pixels instead of blending over what is
				// there.
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Low;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighSpeed;

				// The start index is 1-based, so the column and row origin is shifted by one.
				tiles.DrawImage(
					leftCol + topRow * TilesPerLine + 1,
					rightCol - leftCol,
					bottomRow - topRow,
					g,
					leftCol * tiles.TileWidth, topRow * tiles.TileHeight);

				if (showGrid)
				{
					int x = 0;
					int y = 0;
					using (Pen pn = new Pen(Color.Lime, 1f))
					{
						pn.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
						// Draws the left and top edge of each tile in range, and stops one short
						// of the exclusive right and bottom bounds.
						for (int t = leftCol; t < rightCol - 1; ++t)
						{
							for (int l = topRow; l < bottomRow - 1; ++l)
							{
								e.Graphics.DrawLine(pn, new Point(x + t * tiles.TileWidth, y + l * tiles.TileHeight), new Point(x + t * tiles.TileWidth, y + (l + 1) * tiles.TileHeight));
								e.Graphics.DrawLine(pn, new Point(x + t * tiles.TileWidth, y + l * tiles.TileHeight), new Point(x + (t + 1) * tiles.TileWidth, y + l * tiles.TileHeight));
							}
						}
					}
				}

				if (selectedTile != null && TilesPerLine != 0)
				{
					// Converts the 1-based index into a zero-based column and row.
					int x = (selectedTile.Index - 1) % TilesPerLine;
					int y = (selectedTile.Index - 1) / TilesPerLine;
					using (Pen pn = new Pen(Color.Lime, 2f))
						e.Graphics.DrawRectangle(pn, x * tiles.TileWidth + 1, y * tiles.TileHeight + 1, tiles.TileWidth - 2, tiles.TileHeight - 2);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			SetSelectedTile(HitTest(e.X, e.Y));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			SetSelectedTile(HitTest(e.X, e.Y));
			base.OnMouseDown(e);
		}
		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Hovering selects the tile under the pointer unless the right button is held.
			if ((Control.MouseButtons & MouseButtons.Right) != MouseButtons.Right)
				SetSelectedTile(HitTest(e.X, e.Y));
			base.OnMouseMove(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// Reporting these keys as input keys sends them to OnKeyDown instead of to focus
			// navigation. Only the arrow keys are acted on here.
			if (keyData == Keys.Left ||
				keyData == Keys.Up ||
				keyData == Keys.Down ||
				keyData == Keys.Right ||
				keyData == Keys.Space ||
				keyData == Keys.Escape ||
				keyData == Keys.Tab ||
				keyData == (Keys.Tab | Keys.Shift))
				return true;
			
			return base.IsInputKey(keyData);
		}
		
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyData)
			{
				case Keys.Up:
					SetSelectedTileRelative(0, -1);
					e.Handled = true;
					break;
				case Keys.Down:
					SetSelectedTileRelative(0, 1);
					e.Handled = true;
					break;
				case Keys.Left:
					SetSelectedTileRelative(-1, 0);
					e.Handled = true;
					break;
				case Keys.Right:
					SetSelectedTileRelative(1, 0);
					e.Handled = true;
					break;
			}
			
			base.OnKeyDown(e);
		}
		
		/// <summary>
		/// Index -1 is outside 1..Count, so leaving the control clears the selection.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			SetSelectedTile(-1);
		}

		/// <summary>
		/// Returns -1 when nothing is selected.
		/// </summary>
		public int SelectedTileX
		{
			get
			{
				if (selectedTile == null) return -1;
				if (TilesPerLine == 0) return -1;
				return (selectedTile.Index - 1)%TilesPerLine;
			}
		}

		public int SelectedTileY
		{
			get
			{
				if (selectedTile == null) return -1;
				if (TilesPerLine == 0) return -1;
				return (selectedTile.Index - 1)/TilesPerLine;
			}
		}

		void SetSelectedTileRelative(int x, int y)
		{
			if (tiles == null) return;
			// With nothing selected, -1 plus the offset is passed on and wraps. For example, Right
			// gives column 0, and row -1 wraps to the last full row.
			SetSelectedTile(SelectedTileX + x, SelectedTileY + y);
			// Puts the pointer at the centre of the new tile, so the next hover keeps the same
			// selection.
			Point p = PointToScreen(Point.Empty);
			p.X += (int) ((SelectedTileX + .5f) * tiles.TileWidth);
			p.Y += (int) ((SelectedTileY + .5f) * tiles.TileHeight);
			Cursor.Position = p;
		}
		
		void SetSelectedTile(int x, int y)
		{
			if (TilesPerLine == 0) return;
			
			// Wraps the position: a negative value goes to the last column or full row, and one
			// past the end goes to the first. With 10 tiles at 4 per line there are 2 rows, so row
			// 2 wraps to 0.
			if (x < 0)
				x = TilesPerLine - 1;
			if (y < 0)
				y = (tiles.Count / TilesPerLine) - 1;
			
			if (x >= TilesPerLine)
				x = 0;
			if (y >= (tiles.Count / TilesPerLine))
				y = 0;
			
			// Clamped so that a position in a partial last row selects the final tile.
			int index = x + y * TilesPerLine + 1;
			if (index > tiles.Count)
				index = tiles.Count;
			
			SetSelectedTile(index);
		}

		void SetSelectedTile(int index)
		{
			Baltie2DTile newSelectedTile = null;
			// An index outside 1..Count, such as -1, selects nothing.
			if (tiles != null && index <= tiles.Count && index > 0)
				newSelectedTile = tiles[index];
			// Acts only on a real change, so the event fires once for each change.
			if (selectedTile != newSelectedTile)
			{
				if (selectedTile != null)
					InvalidateTile(selectedTile.Index);
				selectedTile = newSelectedTile;
				if (selectedTile != null)
					InvalidateTile(selectedTile.Index);
				// Clearing the tooltip first removes the old tip when the selection becomes null.
				toolTip.SetToolTip(this, "");
				if (selectedTile != null)
					toolTip.SetToolTip(this, selectedTile.BankIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
				if (onSelectedTileChanged != null)
					onSelectedTileChanged(this, EventArgs.Empty);
			}
		}

		void InvalidateTile(int index)
		{
			if (tiles == null) return;
			// Callers pass only indexes of tiles that are selected.
			if (index <= 0 || index > tiles.Count) throw new ArgumentOutOfRangeException("index", index, string.Empty);
			--index;
			if (TilesPerLine != 0)
				Invalidate(new Rectangle(index % TilesPerLine * tiles.TileWidth, index / TilesPerLine * tiles.TileHeight, tiles.TileWidth, tiles.TileHeight));
		}

		int HitTest(int x, int y)
		{
			// Returns -1 for no hit.
			if (tiles == null || TilesPerLine == 0 || tiles.TileWidth == 0 || tiles.TileHeight == 0) return -1;
			// Points to the right of the last full column miss.
			if (x >= TilesPerLine * tiles.TileWidth) return -1;
			// For example, 32x32 tiles at 4 per line and the point (70, 40) give 1 * 4 + 2 + 1 =
			// 7.
			int tile = y / tiles.TileHeight * TilesPerLine + x / tiles.TileWidth + 1;
			if (tile > tiles.Count)
				tile = -1;
			return tile;
		}

		int TilesPerLine
		{
			get
			{
				// Falls back to 15 when no tiles are set.
				if (tiles == null) return 15;
				if (tiles.TileWidth == 0) return 0;
				// The number of whole tiles that fit the client width.
				return ClientSize.Width / tiles.TileWidth;
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		public Baltie2DImageTiles Tiles
		{
			get
			{
				return tiles;
			}
			set
			{
				// Null throws only after tiles have been set; assigning null while tiles is still
				// null does nothing.
				if (tiles != value)
				{
					if (value == null) throw new ArgumentNullException("value");
					tiles = value;
					// Resetting the selection here does not raise SelectedTileChanged.
					selectedTile = null;
					Invalidate(true);
				}
			}
		}

		bool showGrid;
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool ShowGrid
		{
			get
			{
				return showGrid;
			}
			set
			{
				if (value != showGrid)
				{
					showGrid = value;
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public Baltie2DTile SelectedTile
		{
			get
			{
				return selectedTile;
			}
		}

		EventHandler onSelectedTileChanged;
		public event EventHandler SelectedTileChanged
		{
			add
			{
				// The lock serializes adding and removing handlers.
				lock (this) onSelectedTileChanged += value;
			}
			remove
			{
				lock (this) onSelectedTileChanged -= value;
			}
		}
	}
}
