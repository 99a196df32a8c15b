/*
 * A panel that checks its button children on each layout pass and, when any of them runs past the
 * right edge, shows a chevron button docked on the right and hides every button that would sit
 * under it. The hidden buttons are kept sorted by their right edge. Clicking the chevron fills a
 * context menu with one owner-drawn item per hidden button, and choosing an item performs that
 * button's click. Layout is forced once the control is created and is skipped in design mode.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Permissions;
using MELMEREN.Win32;

#endregion
#pragma warning disable 1591

namespace MELMEREN.Windows.Forms
{
	public class ChevronPanel : Panel
	{
		private FlatButton btnChevron;
		private ContextMenu chevronMenu;
		private System.ComponentModel.Container components = null;
		private bool chevronVisible = false;
		/// <summary>
		/// Buttons hidden by the last layout pass, sorted by right edge; OnLayout replaces this
		/// list each time and the chevron menu is built from it.
		/// </summary>
		private List<Control> hiddenControls = new List<Control>();
		/// <summary>
		/// Set to false right after the menu has been shown, so the next chevron click only resets
		/// state; MouseEnter with no mouse button held sets it back to true.
		/// </summary>
		private bool canShowMenu = true;

		public ChevronPanel()
		{
			InitializeComponent();
			btnChevron.ImageAlign = ContentAlignment.TopRight;

			// Draws the chevron glyph as two right-pointing arrows, two pixels thick, starting at
			// x 0 and x 4; for i = 0, rows 0 to 2 get pixels at x 0-1, 1-2 and 2-3, and rows 5 to
			// 3 mirror them, so the tip sits at x 2-3 on rows 2 and 3.
			Bitmap bitmap = new Bitmap(8,6);
			for(int i = 0 ; i < 8 ; i += 4 )
			{
				for(int j = 0 ; j < 3 ; j++)
				{
					bitmap.SetPixel(i + j,j,Color.Black);
					bitmap.SetPixel(i + j + 1,j,Color.Black);
				}
				for(int j = 0 ; j < 3 ; j++)
				{
					bitmap.SetPixel(i + j, 5 - j,Color.Black);
					bitmap.SetPixel(i + j + 1, 5 - j,Color.Black);
				}
			}
			btnChevron.Image = bitmap;
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Forces a layout pass once the control is created, so buttons that already overflow
			// are hidden from the start.
			PerformLayout();
		}

		[Browsable(false)]
		public bool IsChevronVisible { get { return chevronVisible; } }

		/// <summary>
		/// Returns a copy of the list, so callers cannot change the panel's own list.
		/// </summary>
		[Browsable(false)]
		public Control[] HiddenControls { get { return hiddenControls.ToArray(); } }

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.btnChevron = new MELMEREN.Windows.Forms.FlatButton();
			this.chevronMenu = new System.Windows.Forms.ContextMenu();
			this.SuspendLayout();
			// 
			// btnChevron
			// 
			this.btnChevron.Location = new System.Drawing.Point(624, 0);
			this.btnChevron.Name = "";
			this.btnChevron.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnChevron.Size = new System.Drawing.Size(17, 72);
			this.btnChevron.TabIndex = 0;
			this.btnChevron.Visible = false;
			this.btnChevron.MouseEnter += new System.EventHandler(this.btnChevron_MouseEnter);
			this.btnChevron.Click += new System.EventHandler(this.btnChevron_Click);

			// 
			// ChevronPanel
			// 
			this.Controls.Add(this.btnChevron);
			this.Name = "ChevronPanel";
			this.Size = new System.Drawing.Size(632, 72);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// First decides whether any button other than the chevron passes the client area's right
		/// edge. Only then does it hide every button whose right edge passes the chevron's left
		/// side: with a 632-pixel client width and a 17-pixel chevron, once some button passes 632,
		/// a button ending at 620 is hidden because 620 &gt; 615.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout (levent);

			if(this.DesignMode)
				return;

			// This local list shadows the field, which still holds the previous pass's hidden
			// buttons until the end of the method.
			List<Control> hiddenControls = new List<Control>();
			
			chevronVisible = false;
			foreach(Control c in Controls)
			{
				if(c is ButtonBase && btnChevron != c)
				{
					if(c.Right > ClientRectangle.Right)
					{
						chevronVisible = true;
						break;
					}
				}
			}
			btnChevron.Visible = chevronVisible;
			if(chevronVisible)
			{
				foreach(Control c in Controls)
				{
					if(c is ButtonBase && btnChevron != c)
					{
						if(c.Right > ClientRectangle.Right - btnChevron.Width)
						{
							c.Visible = false;
							hiddenControls.Add(c);
							// Taking the button out of the old list keeps the loop below from
							// making it visible again.
							this.hiddenControls.Remove(c);
						}						
					}
				}
				// Pins the chevron to the right edge at full client height.
				btnChevron.Left = ClientSize.Width - btnChevron.Width;
				btnChevron.Height = this.ClientSize.Height;
				btnChevron.Top = 0;
			}

			// Anything still in the old list no longer overflows, so it is shown again; this also
			// runs when no chevron is needed, which brings back every button.
			foreach(ButtonBase c in this.hiddenControls)
			{
				c.Visible = true;
			}
			this.hiddenControls.Clear();
			// Sorting by right edge makes the menu items follow the buttons' left-to-right order.
			hiddenControls.Sort(new LocationComparer());
			this.hiddenControls = hiddenControls;
		}

		/// <summary>
		/// Rebuilds the menu from the current hidden list on every click and opens it just below
		/// the chevron.
		/// </summary>
		private void btnChevron_Click(object sender, EventArgs e)
		{
			if(canShowMenu == false)
			{
				canShowMenu = true;
				btnChevron.Pushed = false;
				return;
			}

			btnChevron.Pushed = true;
			chevronMenu.MenuItems.Clear();
			foreach(ButtonBase c in hiddenControls)
			{
				chevronMenu.MenuItems.Add(new ChevronMenuItem(c));
			}
			chevronMenu.Show(btnChevron,new Point(0,btnChevron.Height));
			canShowMenu=false;
			btnChevron.Pushed = false;
		}

		private void btnChevron_MouseEnter(object sender, EventArgs e)
		{
			// The menu is re-armed only when the pointer enters with no mouse button held.
			canShowMenu = Control.MouseButtons == MouseButtons.None;
		}

		private class LocationComparer : IComparer<Control>
		{

			#region IComparer Members

			public int Compare(Control x, Control y)
			{
				// The sign of the difference gives the order, so a smaller right edge sorts first.
				return x.Right - y.Right;
			}

			#endregion
		}


		/// <summary>
		/// Menu item that mirrors one hidden button: it copies the button's enabled state, draws
		/// its image and first text line, and clicks the button when chosen.
		/// </summary>
		private class ChevronMenuItem : MenuItem
		{
			private ButtonBase control=null;

			public ChevronMenuItem(ButtonBase control)
			{
				if(control == null)
					throw new ArgumentNullException("control");

				Enabled = control.Enabled;
				OwnerDraw = true;
				this.control = control;
				Text = InternalText;
				DrawItem += ChevronMenuItem_DrawItem;
				MeasureItem += new MeasureItemEventHandler(ChevronMenuItem_MeasureItem);
				Click += new EventHandler(ChevronMenuItem_Click);
			}

			/// <summary>
			/// Uses the button's text. When that text is null or empty and the button is a
			/// FlatButtonBase with a tooltip, it uses the tooltip's first line with markers removed
			/// instead.
			/// </summary>
			private string InternalText
			{
				get
				{
					if(control.Text == null || control.Text.Length == 0)
					{
						if(control is FlatButtonBase)
						{
							string val = ((FlatButtonBase)control).ToolTip;
							if(val != null)
							{
								string [] prefixList = XUtility.XStringUtility.SplitToLines(val);
								string result = prefixList[0];
								return MarkupStringParser.RemoveMarkers(result);
							}
						}
					}
					return control.Text;
				}
			}

			private void ChevronMenuItem_DrawItem(object sender, DrawItemEventArgs e)
			{
				if(Enabled)
					e.DrawBackground();
				int imageWidth = control.Image != null ? control.Image.Width : 0;
				if(Enabled && control.Image != null)
					e.Graphics.DrawImage(control.Image,e.Bounds.X,e.Bounds.Y);
				else if(control.Image != null)
					ControlPaint.DrawImageDisabled(e.Graphics,control.Image,e.Bounds.X,e.Bounds.Y,e.BackColor);

				Rectangle bounds = e.Bounds;
				// Text starts 10 pixels to the right of the image, or 10 pixels in when there is
				// no image, and the width shrinks by the same amount.
				bounds.X += 10 + imageWidth;
				bounds.Width -= 10 + imageWidth;

				string text = InternalText;
				// Only the first line is drawn, matching the width computed in MeasureItem.
				int index = text.IndexOf(Environment.NewLine);
				if(index != -1)
					text = text.Substring(0,index);

				Color color = e.ForeColor;
				Color back = e.BackColor;
				// Disabled items use the system gray-text and menu colours instead of the colours
				// passed in.
				if(Enabled == false)
				{
					color = SystemColors.GrayText;
					back =  SystemColors.Menu;
				}
				Utilities.GDIDrawText(e.Graphics,control.Font,text,bounds,color,back,Utilities.DrawTextFlags.DT_VCENTER | Utilities.DrawTextFlags.DT_SINGLELINE);
			}

			private void ChevronMenuItem_MeasureItem(object sender, MeasureItemEventArgs e)
			{
				string text = InternalText;
				int index = text.IndexOf(Environment.NewLine);
				if(index != -1)
					text = text.Substring(0,index);
				Size size = Utilities.GDIMeasureText(e.Graphics,control.Font,text,Size.Empty,Utilities.DrawTextFlags.DT_SINGLELINE);
				// Item height follows the image where there is one, so a font taller than the image is
				// clipped.
				e.ItemHeight = control.Image != null ? control.Image.Height : size.Height;
				// The width matches DrawItem's layout of image width, a 10-pixel gap, then text
				// width; a 16-pixel image with 50-pixel text gives 76.
				e.ItemWidth  = (control.Image != null ? control.Image.Width : 0) + 10 + size.Width;
			}

			private void ChevronMenuItem_Click(object sender, EventArgs e)
			{
				// Only buttons that implement IButtonControl are clicked; for any other button,
				// choosing the item does nothing.
				if(control is IButtonControl)
				{
					((IButtonControl)control).PerformClick();
				}
			}
		}
	}
}
#pragma warning restore 1591
