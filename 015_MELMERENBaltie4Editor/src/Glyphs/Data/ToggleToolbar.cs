#region using

using System;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Summary description for ToggleToolbar.
	/// </summary>
	public class ToggleToolbar : AbstractToolbar
	{
		/// <summary>
		/// Set as the toolbar's size in the constructor, so the strip is 14 pixels wide.
		/// </summary>
		public const int ToolbarWidth = 14;
		public ToggleToolbar(BaltieEditorControl baltieEditorControl) : base(baltieEditorControl)
		{
			this.Size = ToolbarWidth;
		}

		protected internal override void OnPaint(PaintEventArgs e)
		{
			// Skips painting only when the clip lies wholly outside the strip on both sides.
			if(e.ClipRectangle.X <= this.Bounds.Right || e.ClipRectangle.Right >= this.Bounds.Left) 
			{
				Point autoScrollPosition = this.BaltieEditorControl.AutoScrollPosition;

				int initialXPosition = autoScrollPosition.X + this.Bounds.Left;	
				// The vertical connector runs 5 pixels right of the strip's left edge, scrolled
				// with the content.
				int xPosition = 5 + this.BaltieEditorControl.AutoScrollPosition.X + this.Bounds.Left;
			
				// Converts the clip to row indices; with grid height 20, scroll Y -40 and clip top
				// 10, painting starts at row 2. Negative results clamp to 0 and the end clamps to
				// the last row.
				int cur = (e.ClipRectangle.Top - this.BaltieEditorControl.AutoScrollPosition.Y) / this.BaltieEditorControl.EditorGridHeight;
				int halfGridHeight = this.BaltieEditorControl.EditorGridHeight / 2;

				if(cur < 0) 
				{
					cur = 0;
				}
				int until = (e.ClipRectangle.Bottom - this.BaltieEditorControl.AutoScrollPosition.Y) / this.BaltieEditorControl.EditorGridHeight;
				if(until >= this.BaltieEditorControl.Rows.Count) 
				{
					until = this.BaltieEditorControl.Rows.Count - 1;
				}

				int yPosition = cur * this.BaltieEditorControl.EditorGridHeight + this.BaltieEditorControl.AutoScrollPosition.Y;

				bool needMarker = false;
				bool needArrow = false;

				for(int i = cur; i <= until; i++) 
				{
					bool showToggleMarker = false;
					bool collapseState = false;

					if(this.BaltieEditorControl.Rows[i].RowRegion != null) 
					{
						// The toggle box appears only on a region's first row, where the region
						// differs from the row above.
						if((i > 0 && this.BaltieEditorControl.Rows[i].RowRegion != this.BaltieEditorControl.Rows[i - 1].RowRegion)
							|| i == 0) 
						{
							showToggleMarker = this.BaltieEditorControl.Rows[i].RowRegion.ShowToggleMarker;
							collapseState = !this.BaltieEditorControl.Rows[i].RowRegion.Collapsed;
						}
						if(i != 0) 
						{
							needMarker = true;
						}

						// The last row gets no downward line because nothing follows it.
						if(i == this.BaltieEditorControl.Rows.Count - 1) 
						{
							needArrow = false;
						}
						else 
						{
							needArrow = true;
						}

						using(Pen pen = new Pen(this.BaltieEditorControl.BorderColor, 1)) 
						{
							// A plain full-height line is drawn only for inner rows joined both
							// above and below with no toggle box.
							if(needMarker == false || needArrow == false || showToggleMarker) 
							{
								int collapseMarkerHeight = 0;
								if(showToggleMarker) 
								{
									// Leaves a 4-pixel gap above and below the centre for the
									// 8-pixel toggle box.
									collapseMarkerHeight = 4;
								}

								if(needMarker) 
								{
									e.Graphics.DrawLine(pen, 
										xPosition, yPosition,
										xPosition, yPosition + halfGridHeight - collapseMarkerHeight);

									if(showToggleMarker == false) 
									{
										e.Graphics.DrawLine(pen, 
											xPosition, yPosition + halfGridHeight,
											xPosition + 5, yPosition + halfGridHeight);
									}
								}

								if(needArrow) 
								{
									e.Graphics.DrawLine(pen, 
										xPosition, yPosition + halfGridHeight + collapseMarkerHeight,
										xPosition, yPosition + this.BaltieEditorControl.EditorGridHeight);
								}
							}
							else 
							{
								e.Graphics.DrawLine(pen, 
									xPosition, yPosition,
									xPosition, yPosition + this.BaltieEditorControl.EditorGridHeight);
							}

							if(showToggleMarker) 
							{
								e.Graphics.DrawRectangle(pen, initialXPosition + 1, yPosition + halfGridHeight - 4, 8, 8);
								e.Graphics.DrawLine(pen, 
									initialXPosition + 3, yPosition + halfGridHeight,
									initialXPosition + 7, yPosition + halfGridHeight);

								// A collapsed region adds a short vertical stroke, turning the
								// minus sign into a plus.
								if(collapseState == false) 
								{
									e.Graphics.DrawLine(pen, 
										xPosition, yPosition + halfGridHeight - 2,
										xPosition, yPosition + halfGridHeight + 2);
								}
							}
						}
					}
							
					// A row that drew a downward line makes the next row draw its upper line; rows
					// without a region break the chain.
					needMarker = needArrow;
					needArrow = false;
					yPosition += this.BaltieEditorControl.EditorGridHeight;
				}
			}
		}

		public override Cursor Cursor
		{
			get
			{
				return Cursors.UpArrow;
			}
		}

		protected internal override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected internal override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
		}

		protected internal override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
		}
	}
}
