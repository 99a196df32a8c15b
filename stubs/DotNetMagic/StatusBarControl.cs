// Stand-in for Crownwood DotNetMagic's Controls.StatusBarControl: a status bar of panels.
// A plain control that lays its panels out left to right.
using System;
using System.Drawing;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// A status bar whose <see cref="StatusPanels"/> sit side by side: fixed and content-sized panels
	/// take their widths, and the Spring panels share what is left.
	/// </summary>
	public class StatusBarControl : Control
	{
		private const int GripWidth = 16;
		private readonly StatusPanelCollection statusPanels;
		private VisualStyle style = VisualStyle.Office2003;
		private bool sizingGrip = true;

		public StatusBarControl()
		{
			statusPanels = new StatusPanelCollection(this);
			Dock = DockStyle.Bottom;
			Height = 22;
		}

		public StatusPanelCollection StatusPanels
		{
			get { return statusPanels; }
		}

		public VisualStyle Style
		{
			get { return style; }
			set { style = value; Invalidate(); }
		}

		/// <summary>
		/// Whether room is kept at the right end for the window's sizing grip.
		/// </summary>
		public bool SizingGrip
		{
			get { return sizingGrip; }
			set { sizingGrip = value; PerformLayout(); }
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			int available = ClientSize.Width - (sizingGrip ? GripWidth : 0);
			int[] widths = new int[statusPanels.Count];
			int springs = 0;
			using (Graphics g = CreateGraphics())
			{
				for (int i = 0; i < widths.Length; i++)
				{
					StatusPanel panel = statusPanels[i];
					switch (panel.AutoSizing)
					{
						case StatusBarPanelAutoSize.Spring:
							springs++;
							continue;
						case StatusBarPanelAutoSize.Contents:
							widths[i] = panel.GetContentWidth(g);
							break;
						default:
							widths[i] = panel.RequestedWidth;
							break;
					}
					available -= widths[i];
				}
			}
			// The Spring panels share the width left over; the first ones take the remainder pixels.
			int x = 0;
			for (int i = 0; i < widths.Length; i++)
			{
				StatusPanel panel = statusPanels[i];
				if (panel.AutoSizing == StatusBarPanelAutoSize.Spring)
				{
					int share = Math.Max(0, available) / springs;
					if (i == IndexOfFirstSpring())
						share += Math.Max(0, available) % springs;
					widths[i] = share;
				}
				panel.SetBounds(x, 0, widths[i], ClientSize.Height);
				x += widths[i];
			}
		}

		private int IndexOfFirstSpring()
		{
			for (int i = 0; i < statusPanels.Count; i++)
			{
				if (statusPanels[i].AutoSizing == StatusBarPanelAutoSize.Spring)
					return i;
			}
			return -1;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (sizingGrip)
				ControlPaint.DrawSizeGrip(e.Graphics, BackColor, ClientSize.Width - GripWidth, 0, GripWidth, ClientSize.Height);
		}
	}
}
