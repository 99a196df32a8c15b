/*
 * Builds a two-panel status bar docked at the bottom of a host control and serves it as the status
 * bar service. A spring-sized main panel holds message text and a fixed-width panel holds the
 * caret location. The localized Line, Column and Character labels sit in static fields shared by
 * every instance. The static constructor loads them and reloads them whenever the UI culture
 * changes. The static FormatLocation helpers build location text from these labels, so other code
 * can format a position without an instance.
 */
using System;
using System.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Utilities;
using MELMEREN.IDE.Controls;
using System.Globalization;
using MELMEREN.Localization;

namespace MELMEREN.IDE.Services.Implementations
{
	/// <summary>
	/// Summary description for StatusBarServiceAdapter.
	/// </summary>
	public class StatusBarServiceAdapter : IStatusBarService
	{
		private Control                                      form;
		private Crownwood.DotNetMagic.Controls.StatusBarControl statusBarControl;
		private Crownwood.DotNetMagic.Controls.StatusPanel      mainStatusPanel;
		private Crownwood.DotNetMagic.Controls.StatusPanel      locationPanel;

		public Control ParentControl
		{
			get {return form;}
		}

		public bool Visible
		{
			get {return this.statusBarControl.Visible;}
			set {this.statusBarControl.Visible = value;}
		}

		public Control Control
		{
			get {return statusBarControl;}
		}

		/// <summary>
		/// Localized line label used in location text; only OnLocalizationChanged writes it.
		/// </summary>
		private static String ln;

		public static String LineString
		{
			get { return ln; }
		}

		private static String cl;

		public static String ColumnString
		{
			get { return cl; }
		}

		private static String ch;

		public static String CharString
		{
			get { return ch; }
		}

		static StatusBarServiceAdapter ()
		{
			// The subscription refreshes the labels on each culture change, and the direct call
			// fills them before the first instance is built.
			LocalizationManager.CurrentUICultureChanged += new EventHandler (OnLocalizationChanged);
			OnLocalizationChanged (null, null);
		}

		private static void OnLocalizationChanged (object sender, EventArgs args)
		{
			ln = LocalizationManager.GetString ("MELMEREN.IDE.Services.Implementations.StatusBarServiceAdapter.Line");
			cl = LocalizationManager.GetString ("MELMEREN.IDE.Services.Implementations.StatusBarServiceAdapter.Column");
			ch = LocalizationManager.GetString ("MELMEREN.IDE.Services.Implementations.StatusBarServiceAdapter.Character");
		}

		public StatusBarServiceAdapter(Control control)
		{
			if (control == null) throw new ArgumentNullException("control");
			// Reloads the labels if they are still unset, because location text is built by
			// concatenating them.
			if (ln == null) {OnLocalizationChanged (null, null);}
			
			form = control;

			statusBarControl = new Crownwood.DotNetMagic.Controls.StatusBarControl();
			statusBarControl.Dock = DockStyle.Bottom;
			statusBarControl.Style = Crownwood.DotNetMagic.Common.VisualStyle.Office2007Blue;
			
			mainStatusPanel = new MarkupStatusPanel();
			mainStatusPanel.AutoSizing = StatusBarPanelAutoSize.Spring;
			statusBarControl.StatusPanels.Add(mainStatusPanel);
			
			locationPanel = new MarkupStatusPanel();
			// Kept at 240 pixels, while the main panel springs to fill the rest of the width.
			locationPanel.RequestedWidth = 240;
			locationPanel.AutoSizing = StatusBarPanelAutoSize.None;
			statusBarControl.StatusPanels.Add(locationPanel);

			form.Controls.Add(this.statusBarControl);
			
			// The location panel shows 100 for line, column and character until a real caret
			// position is set.
			SetLineColumnCharacter(100, 100, 100);
		}

		public void SetLineColumn(int line, int column)
		{
			this.locationPanel.Text = FormatLocation (line, column);
		}

		public static string FormatLocation(int line, int column)
		{
            // Any negative part gives empty text; for example (-1, 5) returns "", which blanks the
            // panel.
            if (line < 0 || column < 0) { return ""; }

			CultureInfo culture = LocalizationManager.CurrentUICulture;
			String      text    = ln + " {0}    " + cl + " {1}";

            return String.Format (culture, text, line, column);
        }

		public static string FormatLocation (int line, int column, int character)
		{
            if (line < 0 || column < 0 || character < 0)
            {
                return "";
            }

			CultureInfo culture = LocalizationManager.CurrentUICulture;
			// Same layout as the two-part form, with three spaces before the character label and
			// its number.
			String      text    = ln + " {0}    " + cl + " {1}   " + ch + " {2}";

            return String.Format (culture, text, line, column, character);
		}

		public void SetLineColumnCharacter(int line, int column, int character)
		{
			this.locationPanel.Text = FormatLocation (line, column, character);
		}

		public void Clear()
		{
			// Goes through the Text setter, so the main message is cleared along with the
			// location.
			this.Text = String.Empty;
			this.locationPanel.Text = String.Empty;
		}

		public void Progress(bool inProgress, string label, int amountCompleted, int total)
		{
		}

		public String Text
		{
			get
			{
				return this.mainStatusPanel.Text;
			}
			set
			{
				// Setting null stores an empty message.
				if (value == null) {value = String.Empty;}
				this.mainStatusPanel.Text = value;
			}
		}

		#region IXService Members

		public bool IsInitialized
		{
			get {return true;}
		}

		#endregion

		#region IDisposable Members

		public bool IsDisposed
		{
			get {return false;}
		}

		public void InitializeService()
		{
		}

		public void Dispose()
		{
		}

		#endregion
	} // class
} // namespace
