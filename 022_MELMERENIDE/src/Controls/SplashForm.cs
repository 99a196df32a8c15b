using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.IDE.Controls
{
	/// <summary>
	/// A borderless window in the middle of the screen that names the application while it
	/// starts.
	/// </summary>
	public class SplashForm : Form
	{
		public SplashForm(string applicationName)
		{
			Label lblName = new Label();
			lblName.Dock = DockStyle.Fill;
			lblName.TextAlign = ContentAlignment.MiddleCenter;
			lblName.Font = new Font(FontFamily.GenericSansSerif, 20f, FontStyle.Bold);
			lblName.Text = applicationName;
			Controls.Add(lblName);

			BackColor = SystemColors.Window;
			ClientSize = new Size(420, 200);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = String.Empty;
		}
	}
}
