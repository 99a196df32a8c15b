using System;
using System.Drawing;
using System.Windows.Forms;

namespace MELMEREN.XUtility
{
	/// <summary>
	/// Keeps the position, size and maximized state of a form in <see cref="XUserSettings"/>:
	/// while <see cref="Enabled"/>, they are saved when the form closes and restored when it loads,
	/// so the form opens where the user left it. The settings key is that of the form's type.
	/// </summary>
	public class XFormPositionSaver
	{
		private readonly Form form;
		private bool enabled;

		public XFormPositionSaver(Form form)
		{
			if (form == null)
			{
				throw new ArgumentNullException("form");
			}
			this.form = form;
			form.Load += new EventHandler(form_Load);
			form.FormClosed += new FormClosedEventHandler(form_FormClosed);
		}

		/// <summary>
		/// Whether the position is saved and restored. Off by default. Turning it on after the
		/// form has loaded restores the saved position at once.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set
			{
				if (value && !this.enabled && this.form.Created)
				{
					this.enabled = true;
					Restore();
				}
				this.enabled = value;
			}
		}

		private XUserSettings.Key LayoutKey
		{
			get { return XUserSettings.OpenKey(XUserSettings.GetUserSettingsKeyName(this.form)).OpenSubKey("Layout"); }
		}

		private void form_Load(object sender, EventArgs e)
		{
			if (this.enabled)
			{
				Restore();
			}
		}

		private void form_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (this.enabled)
			{
				Save();
			}
		}

		/// <summary>
		/// A maximized or minimized form saves the bounds it returns to; a minimized one is saved
		/// as normal, so it never opens minimized.
		/// </summary>
		private void Save()
		{
			Rectangle bounds = this.form.WindowState == FormWindowState.Normal ? this.form.Bounds : this.form.RestoreBounds;
			XUserSettings.Key key = LayoutKey;
			key.SetInt32Value("Left", bounds.Left);
			key.SetInt32Value("Top", bounds.Top);
			key.SetInt32Value("Width", bounds.Width);
			key.SetInt32Value("Height", bounds.Height);
			key.SetBooleanValue("Maximized", this.form.WindowState == FormWindowState.Maximized);
		}

		/// <summary>
		/// Nothing changes while no position has been saved. The saved bounds are moved and, if
		/// need be, shrunk into the working area of the screen they are on, so the form is never
		/// restored out of sight after a change of screens.
		/// </summary>
		private void Restore()
		{
			XUserSettings.Key key = LayoutKey;
			int width = key.GetInt32Value("Width", -1);
			int height = key.GetInt32Value("Height", -1);
			if (width <= 0 || height <= 0)
			{
				return;
			}
			Rectangle bounds = new Rectangle(key.GetInt32Value("Left", this.form.Left), key.GetInt32Value("Top", this.form.Top), width, height);

			// A fixed border keeps the form's own size.
			if (this.form.FormBorderStyle != FormBorderStyle.Sizable && this.form.FormBorderStyle != FormBorderStyle.SizableToolWindow)
			{
				bounds.Size = this.form.Size;
			}
			Rectangle area = Screen.GetWorkingArea(bounds);
			bounds.Width = Math.Min(bounds.Width, area.Width);
			bounds.Height = Math.Min(bounds.Height, area.Height);
			bounds.X = Math.Max(area.Left, Math.Min(bounds.X, area.Right - bounds.Width));
			bounds.Y = Math.Max(area.Top, Math.Min(bounds.Y, area.Bottom - bounds.Height));

			this.form.StartPosition = FormStartPosition.Manual;
			this.form.Bounds = bounds;
			if (key.GetBooleanValue("Maximized", false))
			{
				this.form.WindowState = FormWindowState.Maximized;
			}
		}
	}
}
