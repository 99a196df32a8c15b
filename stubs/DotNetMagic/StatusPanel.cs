// Stand-in for Crownwood DotNetMagic's Controls.StatusPanel: one panel of a StatusBarControl.
// A plain control that draws its text on one line, sized by its status bar.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// A panel of a <see cref="StatusBarControl"/> that shows a line of text.
	/// </summary>
	public class StatusPanel : Control
	{
		private StatusBarPanelAutoSize autoSizing = StatusBarPanelAutoSize.None;
		private int requestedWidth = 100;
		private PanelBorder panelBorder = PanelBorder.Solid;
		private BorderStyle borderStyle = BorderStyle.FixedSingle;

		public StatusPanel()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		/// <summary>
		/// How the status bar gives this panel its width: None keeps <see cref="RequestedWidth"/>,
		/// Contents fits the text, Spring takes the width left over.
		/// </summary>
		public StatusBarPanelAutoSize AutoSizing
		{
			get { return autoSizing; }
			set { autoSizing = value; OnLayoutChanged(); }
		}

		/// <summary>
		/// The width used when <see cref="AutoSizing"/> is None.
		/// </summary>
		public int RequestedWidth
		{
			get { return requestedWidth; }
			set { requestedWidth = value; OnLayoutChanged(); }
		}

		public PanelBorder PanelBorder
		{
			get { return panelBorder; }
			set { panelBorder = value; Invalidate(); }
		}

		public BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set { borderStyle = value; Invalidate(); }
		}

		/// <summary>
		/// The width the panel's content needs, used when <see cref="AutoSizing"/> is Contents.
		/// </summary>
		public virtual int GetContentWidth(Graphics g)
		{
			return TextRenderer.MeasureText(g, Text ?? String.Empty, Font).Width + Padding.Horizontal + 4;
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			// A panel sized to its contents needs a new layout; any other just repaints.
			if (autoSizing == StatusBarPanelAutoSize.Contents)
				OnLayoutChanged();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle bounds = ClientRectangle;
			if (panelBorder != PanelBorder.None && borderStyle != BorderStyle.None)
				ControlPaint.DrawBorder(e.Graphics, bounds, SystemColors.ControlDark, ButtonBorderStyle.Solid);
			bounds.Inflate(-2, 0);
			PaintContent(e.Graphics, bounds);
		}

		/// <summary>
		/// Draws the panel's text inside <paramref name="bounds"/>.
		/// </summary>
		protected virtual void PaintContent(Graphics g, Rectangle bounds)
		{
			TextRenderer.DrawText(g, Text ?? String.Empty, Font, bounds, ForeColor,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
		}

		private void OnLayoutChanged()
		{
			if (Parent != null)
				Parent.PerformLayout();
		}
	}
}
