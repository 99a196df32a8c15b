/*
 * Provides a tool window for finding and replacing either plain text or sequences of icon glyphs
 * in a source BaltieEditorControl, and hands the actual searching to an IFindAndReplaceController
 * that reads the options back through the IFindAndReplaceProvider properties. Two embedded glyph
 * editors hold the icons to find and the icons to replace with. Edits to the search inputs or to
 * the source editor call RestartCounter, which cancels any running count and starts a one-shot 500
 * ms timer. The timer's Elapsed handler runs on the UI thread and wakes a background thread, which
 * counts matches and posts the result back with BeginInvoke. Switching replace mode shows or hides
 * the replace rows and pins the window height to match.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;

using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.SourceCode.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Localization;

#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	#region FindAndReplaceForm

	//
	// FindAndReplaceForm
	//
	#region FindAndReplaceForm
	[PersistFormKey("MELMEREN.Baltie4.Editor.Glyphs.Design.FindAndReplaceForm")]
	public class FindAndReplaceForm : PersistForm, IFindAndReplaceProvider
	{
		#region Construction
		/// <overloads>Initializes a new instance of the <see cref="FindAndReplaceForm" /> class.</overloads>
		/// <summary>Initializes a new instance of the <see cref="FindAndReplaceForm" /> class.</summary>
		public FindAndReplaceForm()
		{
			//Init the thread
			counterThread = new XThread(new XThreadStart(CounterThread), null);
			// The counting thread starts before any control exists, but it blocks in Monitor.Wait
			// on the executer lock until timer1_Elapsed pulses it.
			counterThread.Start();

			GenerateTabOrder = false;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//Configure timer.
			timer1.AutoReset = false;
			// InitializeComponent sets Enabled to true, so it is switched back off here; the timer
			// then runs only when RestartCounter starts it, and with AutoReset off it fires once
			// per start.
			timer1.Enabled = false;
			timer1.Interval = 500;

			//Create the editor's
			becReplaceWith = new BaltieEditorControl();
			becFindWhat = new BaltieEditorControl();

			//Turn off the tabstops
			becFindWhat.TabStop = false;
			// TabStop false keeps both glyph editors out of the form's Tab order.
			becReplaceWith.TabStop = false;
			becReplaceWith.AcceptTabKey = false;
			becFindWhat.AcceptTabKey = false;

			// SetupDesignerVariables inside this call copies from the source editor, which is
			// still null here, so only the search-only overrides apply until SetupEditors runs.
			SetupBaltieEditorControl(becReplaceWith);
			SetupBaltieEditorControl(becFindWhat);

			baltiePanelFindWhat.Controls.Add(becFindWhat);
			baltiePanelReplaceWith.Controls.Add(becReplaceWith);

			//Register with the persistent settings
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.AddEditor(becReplaceWith);
			// Every AddEditor here is matched by a RemoveEditor in Dispose.
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.AddEditor(becFindWhat);
		}

		/// <summary>
		/// Both the find editor and the replace editor route GlyphAdded and GlyphRemoved to
		/// becReplaceWith_GlyphAdded, so an edit in either one switches to icon search and restarts
		/// the match count.
		/// </summary>
		private void SetupBaltieEditorControl(BaltieEditorControl baltieEditorControl)
		{
			if (baltieEditorControl != null)
			{
				baltieEditorControl.ShowToggleToolbar = false;
				baltieEditorControl.LineNumberToolbar.Visible = false;
				baltieEditorControl.GlyphAdded += new GlyphEventHandler(becReplaceWith_GlyphAdded);
				baltieEditorControl.GlyphRemoved += new GlyphEventHandler(becReplaceWith_GlyphAdded);
				baltieEditorControl.Dock = DockStyle.Fill;
				SetupDesignerVariables(baltieEditorControl);
			}
		}

		/// <summary>
		/// The source editor's designer variables are copied first and a few are then overwritten,
		/// so the search editors show no fake margin row and disable find-and-replace, comment
		/// selection and extended commands inside themselves. Copying after the overrides would
		/// bring back the source editor's values.
		/// </summary>
		private void SetupDesignerVariables(BaltieEditorControl baltieEditorControl)
		{
			//Copy the sourceeditor designer variables to the new instance
			if (this.baltieEditorControl != null && baltieEditorControl != null)
			{
				this.baltieEditorControl.DesignerVariables.CopyTo(baltieEditorControl.DesignerVariables);
			}

			//Overwrite the baltieEditorControl only variables
			if (baltieEditorControl != null)
			{
				baltieEditorControl.FakeRow = 0;
				baltieEditorControl.FakeMarginHeight = 0;
				baltieEditorControl.DesignerVariables["Behavior.AllowFindAndReplace"] = false;
				baltieEditorControl.DesignerVariables["Behavior.AllowCommentSelection"] = false;
				baltieEditorControl.DesignerVariables["Behavior.ExtendedCommandEnabled"] = false;
			}
		}

		#endregion

		#region Destruction
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The Elapsed handler is detached and the field nulled, so RestartCounter, which
			// checks for null, no longer starts the timer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				if (timer1 != null)
				{
					timer1.Elapsed -= new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
					timer1.Dispose();
					timer1 = null;
				}

				if (counterThread != null)
				{
					if (counterThread.IsStarted)
					{
						counterThread.Abort(0);
					}

					counterThread = null;
				}

				// After both editors are unregistered, SetupEditors(null) below unhooks the source
				// editor's glyph events and resets the coordinates to (0, 0).
				if (becReplaceWith != null)
				{
					PersistantBaltieEditorControlSettings.DefaultPersistantSettings.RemoveEditor(becReplaceWith);
				}

				if (becFindWhat != null)
				{
					PersistantBaltieEditorControlSettings.DefaultPersistantSettings.RemoveEditor(becFindWhat);
				}

				//Clear variables
				SetupEditors(null);
			}

			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbTextOnly = new System.Windows.Forms.RadioButton();
			this.rbIconOnly = new System.Windows.Forms.RadioButton();
			this.cbCaseInsensitive = new System.Windows.Forms.CheckBox();
			this.btnFind = new System.Windows.Forms.Button();
			this.lblTextFind = new System.Windows.Forms.Label();
			this.lblTextReplace = new System.Windows.Forms.Label();
			this.lblIconReplace = new System.Windows.Forms.Label();
			this.lblIconFind = new System.Windows.Forms.Label();
			this.cbUpward = new System.Windows.Forms.CheckBox();
			this.btnReplace = new System.Windows.Forms.Button();
			this.btnReplaceAll = new System.Windows.Forms.Button();
			this.cbMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.baltiePanelFindWhat = new System.Windows.Forms.Panel();
			this.baltiePanelReplaceWith = new System.Windows.Forms.Panel();
			this.cbReplaceWith = new System.Windows.Forms.TextBox();
			this.cbFindWhat = new System.Windows.Forms.TextBox();
			this.pnlIconReplace = new System.Windows.Forms.Panel();
			this.pnlCloseAndSetting = new System.Windows.Forms.Panel();
			this.cbMatchIconTypeOnly = new System.Windows.Forms.CheckBox();
			this.pnlIconSearch = new System.Windows.Forms.Panel();
			this.lblOccurrence = new System.Windows.Forms.Label();
			this.pnlTextReplace = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnClose = new System.Windows.Forms.Button();
			this.timer1 = new System.Timers.Timer();
			this.pnlIconReplace.SuspendLayout();
			this.pnlCloseAndSetting.SuspendLayout();
			this.pnlIconSearch.SuspendLayout();
			this.pnlTextReplace.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			this.SuspendLayout();
			// 
			// rbTextOnly
			// 
			this.rbTextOnly.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.rbTextOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbTextOnly.Location = new System.Drawing.Point(8, 8);
			this.rbTextOnly.Name = "rbTextOnly";
			this.rbTextOnly.Size = new System.Drawing.Size(384, 24);
			this.rbTextOnly.TabIndex = 0;
			this.rbTextOnly.Text = "Text search";
			this.rbTextOnly.CheckedChanged += new System.EventHandler(this.rbTextOnly_CheckedChanged);
			// 
			// rbIconOnly
			// 
			this.rbIconOnly.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.rbIconOnly.Checked = true;
			this.rbIconOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbIconOnly.Location = new System.Drawing.Point(8, 4);
			this.rbIconOnly.Name = "rbIconOnly";
			this.rbIconOnly.Size = new System.Drawing.Size(384, 16);
			this.rbIconOnly.TabIndex = 0;
			this.rbIconOnly.TabStop = true;
			this.rbIconOnly.Text = "Icon search";
			this.rbIconOnly.CheckedChanged += new System.EventHandler(this.rbIconOnly_CheckedChanged);
			// 
			// cbCaseInsensitive
			// 
			this.cbCaseInsensitive.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cbCaseInsensitive.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbCaseInsensitive.Location = new System.Drawing.Point(8, 0);
			this.cbCaseInsensitive.Name = "cbCaseInsensitive";
			this.cbCaseInsensitive.Size = new System.Drawing.Size(200, 24);
			this.cbCaseInsensitive.TabIndex = 0;
			this.cbCaseInsensitive.Text = "Match case";
			// 
			// btnFind
			// 
			this.btnFind.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.btnFind.Enabled = false;
			this.btnFind.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnFind.Location = new System.Drawing.Point(8, 58);
			this.btnFind.Name = "btnFind";
			this.btnFind.Size = new System.Drawing.Size(96, 23);
			this.btnFind.TabIndex = 0;
			this.btnFind.Text = "Find";
			this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
			// 
			// lblTextFind
			// 
			this.lblTextFind.Location = new System.Drawing.Point(8, 32);
			this.lblTextFind.Name = "lblTextFind";
			this.lblTextFind.Size = new System.Drawing.Size(64, 24);
			this.lblTextFind.TabIndex = 1;
			this.lblTextFind.Text = "Find:";
			this.lblTextFind.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblTextReplace
			// 
			this.lblTextReplace.Location = new System.Drawing.Point(8, 0);
			this.lblTextReplace.Name = "lblTextReplace";
			this.lblTextReplace.Size = new System.Drawing.Size(64, 24);
			this.lblTextReplace.TabIndex = 0;
			this.lblTextReplace.Text = "Replace:";
			this.lblTextReplace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblIconReplace
			// 
			this.lblIconReplace.Location = new System.Drawing.Point(8, 0);
			this.lblIconReplace.Name = "lblIconReplace";
			this.lblIconReplace.Size = new System.Drawing.Size(64, 48);
			this.lblIconReplace.TabIndex = 0;
			this.lblIconReplace.Text = "Replace:";
			this.lblIconReplace.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblIconFind
			// 
			this.lblIconFind.Location = new System.Drawing.Point(8, 20);
			this.lblIconFind.Name = "lblIconFind";
			this.lblIconFind.Size = new System.Drawing.Size(64, 48);
			this.lblIconFind.TabIndex = 1;
			this.lblIconFind.Text = "Find:";
			this.lblIconFind.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbUpward
			// 
			this.cbUpward.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cbUpward.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbUpward.Location = new System.Drawing.Point(208, 24);
			this.cbUpward.Name = "cbUpward";
			this.cbUpward.Size = new System.Drawing.Size(184, 24);
			this.cbUpward.TabIndex = 3;
			this.cbUpward.Text = "Upward";
			this.cbUpward.Visible = false;
			// 
			// btnReplace
			// 
			this.btnReplace.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnReplace.Enabled = false;
			this.btnReplace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReplace.Location = new System.Drawing.Point(8, 96);
			this.btnReplace.Name = "btnReplace";
			this.btnReplace.Size = new System.Drawing.Size(96, 23);
			this.btnReplace.TabIndex = 1;
			this.btnReplace.Text = "Replace";
			this.btnReplace.Click += new System.EventHandler(this.btnReplace_Click);
			// 
			// btnReplaceAll
			// 
			this.btnReplaceAll.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.btnReplaceAll.Enabled = false;
			this.btnReplaceAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReplaceAll.Location = new System.Drawing.Point(8, 152);
			this.btnReplaceAll.Name = "btnReplaceAll";
			this.btnReplaceAll.Size = new System.Drawing.Size(96, 23);
			this.btnReplaceAll.TabIndex = 3;
			this.btnReplaceAll.Text = "Replace all";
			this.btnReplaceAll.Click += new System.EventHandler(this.btnReplaceAll_Click);
			// 
			// cbMatchWholeWord
			// 
			this.cbMatchWholeWord.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.cbMatchWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMatchWholeWord.Location = new System.Drawing.Point(8, 24);
			this.cbMatchWholeWord.Name = "cbMatchWholeWord";
			this.cbMatchWholeWord.Size = new System.Drawing.Size(200, 24);
			this.cbMatchWholeWord.TabIndex = 1;
			this.cbMatchWholeWord.Text = "Match whole word";
			// 
			// baltiePanelFindWhat
			// 
			this.baltiePanelFindWhat.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.baltiePanelFindWhat.BackColor = System.Drawing.Color.Black;
			this.baltiePanelFindWhat.Location = new System.Drawing.Point(80, 20);
			this.baltiePanelFindWhat.Name = "baltiePanelFindWhat";
			this.baltiePanelFindWhat.Size = new System.Drawing.Size(312, 50);
			this.baltiePanelFindWhat.TabIndex = 2;
			// 
			// baltiePanelReplaceWith
			// 
			this.baltiePanelReplaceWith.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.baltiePanelReplaceWith.BackColor = System.Drawing.Color.Black;
			this.baltiePanelReplaceWith.Location = new System.Drawing.Point(80, 0);
			this.baltiePanelReplaceWith.Name = "baltiePanelReplaceWith";
			this.baltiePanelReplaceWith.Size = new System.Drawing.Size(312, 50);
			this.baltiePanelReplaceWith.TabIndex = 1;
			// 
			// cbReplaceWith
			// 
			this.cbReplaceWith.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.cbReplaceWith.Enabled = false;
			this.cbReplaceWith.Location = new System.Drawing.Point(80, 1);
			this.cbReplaceWith.Name = "cbReplaceWith";
			this.cbReplaceWith.Size = new System.Drawing.Size(312, 20);
			this.cbReplaceWith.TabIndex = 1;
			this.cbReplaceWith.Text = "";
			this.cbReplaceWith.TextChanged += new System.EventHandler(this.cbFindWhat_TextChanged);
			// 
			// cbFindWhat
			// 
			this.cbFindWhat.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.cbFindWhat.Enabled = false;
			this.cbFindWhat.Location = new System.Drawing.Point(80, 32);
			this.cbFindWhat.Name = "cbFindWhat";
			this.cbFindWhat.Size = new System.Drawing.Size(312, 20);
			this.cbFindWhat.TabIndex = 2;
			this.cbFindWhat.Text = "";
			this.cbFindWhat.TextChanged += new System.EventHandler(this.cbFindWhat_TextChanged);
			// 
			// pnlIconReplace
			// 
			this.pnlIconReplace.Controls.Add(this.lblIconReplace);
			this.pnlIconReplace.Controls.Add(this.baltiePanelReplaceWith);
			this.pnlIconReplace.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlIconReplace.Location = new System.Drawing.Point(0, 166);
			this.pnlIconReplace.Name = "pnlIconReplace";
			this.pnlIconReplace.Size = new System.Drawing.Size(400, 48);
			this.pnlIconReplace.TabIndex = 5;
			// 
			// pnlCloseAndSetting
			// 
			this.pnlCloseAndSetting.Controls.Add(this.cbMatchIconTypeOnly);
			this.pnlCloseAndSetting.Controls.Add(this.cbUpward);
			this.pnlCloseAndSetting.Controls.Add(this.cbMatchWholeWord);
			this.pnlCloseAndSetting.Controls.Add(this.cbCaseInsensitive);
			this.pnlCloseAndSetting.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlCloseAndSetting.Location = new System.Drawing.Point(0, 214);
			this.pnlCloseAndSetting.Name = "pnlCloseAndSetting";
			this.pnlCloseAndSetting.Size = new System.Drawing.Size(400, 48);
			this.pnlCloseAndSetting.TabIndex = 6;
			// 
			// cbMatchIconTypeOnly
			// 
			this.cbMatchIconTypeOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMatchIconTypeOnly.Location = new System.Drawing.Point(208, 0);
			this.cbMatchIconTypeOnly.Name = "cbMatchIconTypeOnly";
			this.cbMatchIconTypeOnly.Size = new System.Drawing.Size(184, 24);
			this.cbMatchIconTypeOnly.TabIndex = 2;
			this.cbMatchIconTypeOnly.Text = "Match icon type only";
			this.cbMatchIconTypeOnly.CheckedChanged += new System.EventHandler(this.cbMatchIconTypeOnly_CheckedChanged);
			// 
			// pnlIconSearch
			// 
			this.pnlIconSearch.Controls.Add(this.rbIconOnly);
			this.pnlIconSearch.Controls.Add(this.lblIconFind);
			this.pnlIconSearch.Controls.Add(this.baltiePanelFindWhat);
			this.pnlIconSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlIconSearch.Location = new System.Drawing.Point(0, 90);
			this.pnlIconSearch.Name = "pnlIconSearch";
			this.pnlIconSearch.Size = new System.Drawing.Size(400, 76);
			this.pnlIconSearch.TabIndex = 4;
			// 
			// lblOccurrence
			// 
			this.lblOccurrence.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblOccurrence.Location = new System.Drawing.Point(8, 128);
			this.lblOccurrence.Name = "lblOccurrence";
			this.lblOccurrence.Size = new System.Drawing.Size(96, 16);
			this.lblOccurrence.TabIndex = 2;
			this.lblOccurrence.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// pnlTextReplace
			// 
			this.pnlTextReplace.Controls.Add(this.lblTextReplace);
			this.pnlTextReplace.Controls.Add(this.cbReplaceWith);
			this.pnlTextReplace.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pnlTextReplace.Location = new System.Drawing.Point(0, 58);
			this.pnlTextReplace.Name = "pnlTextReplace";
			this.pnlTextReplace.Size = new System.Drawing.Size(400, 32);
			this.pnlTextReplace.TabIndex = 3;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnReplaceAll);
			this.panel1.Controls.Add(this.btnReplace);
			this.panel1.Controls.Add(this.btnFind);
			this.panel1.Controls.Add(this.btnClose);
			this.panel1.Controls.Add(this.lblOccurrence);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(400, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(112, 262);
			this.panel1.TabIndex = 7;
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(8, 232);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(96, 23);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// FindAndReplaceForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(512, 262);
			this.Controls.Add(this.pnlTextReplace);
			this.Controls.Add(this.pnlIconSearch);
			this.Controls.Add(this.pnlIconReplace);
			this.Controls.Add(this.pnlCloseAndSetting);
			this.Controls.Add(this.lblTextFind);
			this.Controls.Add(this.rbTextOnly);
			this.Controls.Add(this.cbFindWhat);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1024, 288);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 288);
			this.Name = "FindAndReplaceForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "FindAndReplaceForm";
			this.pnlIconReplace.ResumeLayout(false);
			this.pnlCloseAndSetting.ResumeLayout(false);
			this.pnlIconSearch.ResumeLayout(false);
			this.pnlTextReplace.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region OnKeyDown
		/// <summary>
		/// With KeyPreview on, the form sees keys before the focused control does. Escape closes
		/// the form only when neither glyph editor has focus, which leaves Escape to the editors.
		/// Left and Right move focus like Shift+Tab and Tab (Right passes true and moves forward),
		/// but only when no editor or text box has focus, because those controls need the arrow
		/// keys for their caret.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (!e.Handled)
			{
				if (e.KeyCode == Keys.Escape && !this.becFindWhat.ContainsFocus && !becReplaceWith.ContainsFocus)
				{
					this.btnClose_Click(null, null);
					e.Handled = true;
				}

				if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
				{
					if (!becFindWhat.ContainsFocus && !becReplaceWith.ContainsFocus && !cbReplaceWith.ContainsFocus && !cbFindWhat.ContainsFocus)
					{
						ProcessTabKey(e.KeyCode == Keys.Right);
					}
				}
			}
		}

		/// <summary>
		/// Reporting Left, Right and Escape as input keys stops dialog navigation from consuming
		/// them, so they reach OnKeyDown.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			if (keyData == Keys.Left || keyData == Keys.Right)
			{
				return true;
			}

			if (keyData == Keys.Escape)
			{
				return true;
			}

			return base.IsInputKey(keyData);
		}
		#endregion

		#region Event handlers
		private void btnClose_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			Close();
		}

		private void btnFind_Click(object sender, EventArgs e)
		{
			findController.Find(this);
		}

		/// <summary>
		/// The first click only switches the form into replace mode, which grows the window to show
		/// the replace rows. Later clicks replace the current match and restart the count.
		/// </summary>
		private void btnReplace_Click(object sender, EventArgs e)
		{
			if (!ReplaceMode)
			{
				ReplaceMode = true;
			}
			else
			{
				findController.Replace(this);
				RestartCounter();
			}
		}

		private void btnReplaceAll_Click(object sender, EventArgs e)
		{
			findController.ReplaceAll(this);
			RestartCounter();
		}

		/// <summary>
		/// The two radio buttons have different parents (rbTextOnly sits on the form, rbIconOnly in
		/// pnlIconSearch), so WinForms does not group them, and each handler sets the other button
		/// to the opposite state. A call with a null sender skips the toggling and only refreshes
		/// which controls are enabled.
		/// </summary>
		private void rbTextOnly_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == rbTextOnly)
			{
				rbIconOnly.Checked = !rbTextOnly.Checked;
			}

			cbFindWhat_TextChanged(sender, e);
		}

		/// <summary>
		/// Mirrors rbTextOnly_CheckedChanged, then refreshes the icon-mode states through
		/// becReplaceWith_GlyphAdded. Because the sender there is not an editor, icon mode is not
		/// forced.
		/// </summary>
		private void rbIconOnly_CheckedChanged(object sender, EventArgs e)
		{
			if (sender == rbIconOnly)
			{
				rbTextOnly.Checked = !rbIconOnly.Checked;
			}
			becReplaceWith_GlyphAdded(sender, null);
		}
		#endregion

		#region Properties

		#region SomethingEditorControl
		/// <summary>Gets or sets the BaltieEditorControl.</summary>
		[DefaultValue(null)]
		public BaltieEditorControl BaltieEditorControl
		{
			get
			{
				return baltieEditorControl;
			}
			// The setter expects a non-null editor, because after SetupEditors it reads
			// ActiveGlyph and calls GetSelectedGlyphs on it. It pre-fills the find text with the
			// active glyph's editing string when that glyph is text-editable. It then loads the
			// selected glyphs into the find editor, or only the active glyph when nothing is
			// selected.
			set
			{
				SetupEditors(value);

				if (baltieEditorControl.ActiveGlyph is ITextEditableGlyph)
				{
					cbFindWhat.Text = ((ITextEditableGlyph)baltieEditorControl.ActiveGlyph).GetEditingStringValue().Value;
				}

				// Selecting all text lets typing overwrite the pre-filled strings.
				cbFindWhat.SelectAll();
				cbReplaceWith.SelectAll();

				Glyph[] glyphs = value.GetSelectedGlyphs();

				//Check if there are no selected icons 
				if (glyphs == null && value.ActiveGlyph != null)
				{
					glyphs = new Glyph[] { value.ActiveGlyph };
				}

				//Set the new icons
				SetGlyphs(becFindWhat, glyphs);

				rbTextOnly_CheckedChanged(null, null);
				rbIconOnly_CheckedChanged(null, null);
			}
		}

		/// <summary>
		/// Adds clones of the glyphs to the editor, with the selected, temporary and inactive flags
		/// cleared, and starts a new row after each end-of-line command. For example, [A, EOL, B]
		/// gives rows [A, EOL] and [B], and a trailing EOL leaves an empty last row. A null array
		/// leaves no rows, an empty array leaves one empty row, and null entries are skipped.
		/// </summary>
		private void SetGlyphs(BaltieEditorControl editor, Glyph[] glyphs)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}
			editor.Rows.Clear();
			if (glyphs != null)
			{
				GlyphCollection row;
				editor.Rows.Add((row = new GlyphCollection()));
				foreach (Glyph glyph in glyphs)
				{
					if (glyph != null)
					{
						Glyph glyphClone = glyph.Clone();
						glyphClone.IsSelected = false;
						glyphClone.IsTemporary = false;
						glyphClone.IsInactive = false;
						row.Add(glyphClone);
						//Begin a new row if the glyph indicated the end of a row
						if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(glyph.IconCommand))
						{
							editor.Rows.Add((row = new GlyphCollection()));
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Moves the GlyphAdded and GlyphRemoved subscriptions from the previous source editor to
		/// the new one, so edits in the source restart the match count. Removing with a new
		/// delegate instance works because delegates compare by target and method. The replace
		/// buttons are shown only when the editor is neither read-only nor in viewer mode, and
		/// Replace all stays hidden outside replace mode. A null value only unhooks the old editor
		/// and resets the coordinates.
		/// </summary>
		private void SetupEditors(BaltieEditorControl value)
		{
			// Remove events to watch source editor changes
			if (this.baltieEditorControl != null)
			{
				baltieEditorControl.GlyphAdded -= new GlyphEventHandler(sourceBaltieEditorControl_Changed);
				baltieEditorControl.GlyphRemoved -= new GlyphEventHandler(sourceBaltieEditorControl_Changed);
			}

			baltieEditorControl = value;

			if (value != null)
			{
				// Set new events to watch source editor changes
				baltieEditorControl.GlyphAdded += new GlyphEventHandler(sourceBaltieEditorControl_Changed);
				baltieEditorControl.GlyphRemoved += new GlyphEventHandler(sourceBaltieEditorControl_Changed);

				btnReplace.Visible = btnReplaceAll.Visible = baltieEditorControl != null && (!baltieEditorControl.IsReadOnly && !baltieEditorControl.IsViewerMode);
				if (!replaceMode)
				{
					btnReplaceAll.Visible = false;
				}

				if (value != null)
				{
					becFindWhat.Font = becReplaceWith.Font = value.Font;
				}

				// The search editors get the new source editor's variables, with the search-only
				// overrides reapplied on top.
				SetupDesignerVariables(becFindWhat);
				SetupDesignerVariables(becReplaceWith);
			}
			ResetCoordinates();
		}

		/// <summary>
		/// Only a negative value has an effect, and it clears the occurrence label; zero and
		/// positive values are ignored here, since shown counts come from ShowMatches.
		/// </summary>
		public void SuggestOccurrence(int value)
		{
			if (value < 0)
			{
				lblOccurrence.Text = String.Empty;
			}
		}

		/// <summary>
		/// The search position starts at the active glyph, with X holding its index in the row and
		/// Y its row. Without a source editor or an active glyph it is (0, 0).
		/// </summary>
		private void ResetCoordinates()
		{
			if (this.baltieEditorControl != null && this.baltieEditorControl.ActiveGlyph != null)
			{
				this.currentCoordinates = new Point(baltieEditorControl.ActiveGlyph.Index, baltieEditorControl.ActiveGlyph.Row);
			}
			else
			{
				this.currentCoordinates = new Point(0, 0);
			}
		}

		#region FindAndReplaceType
		/// <summary>
		/// Any state other than text search reads as Glyphs, and the setter ignores values other
		/// than Strings and Glyphs.
		/// </summary>
		public FindAndReplaceType FindAndReplaceType
		{
			get
			{
				if (rbTextOnly.Checked)
				{
					return FindAndReplaceType.Strings;
				}

				return FindAndReplaceType.Glyphs;
			}

			set
			{
				if (value == FindAndReplaceType.Strings)
				{
					rbTextOnly.Checked = true;
				}
				else if (value == FindAndReplaceType.Glyphs)
				{
					rbIconOnly.Checked = true;
				}
			}
		}
		#endregion

		#region FindWhatString
		public string FindWhatString
		{
			get
			{
				return cbFindWhat.Text;
			}
			set
			{
				cbFindWhat.Text = value;
			}
		}
		#endregion

		#region FindWhatGlyphs
		/// <summary>
		/// The glyphs are read lazily from the find editor and cached. The setter and every add or
		/// remove in either editor clear the cache, so the next read reflects the current editor
		/// contents.
		/// </summary>
		[Browsable(false)]
		public Glyph[] FindWhatGlyphs
		{
			get
			{
				if (glyphsFindWhat == null)
				{
					glyphsFindWhat = this.becFindWhat.GetGlyphs();
				}

				return glyphsFindWhat;
			}
			set
			{
				this.glyphsFindWhat = null;
				SetGlyphs(becFindWhat, value);
			}
		}
		#endregion


		#region ReplaceWithString
		public string ReplaceWithString
		{
			get
			{
				return cbReplaceWith.Text;
			}
			set
			{
				cbReplaceWith.Text = value;
			}
		}
		#endregion

		#region ReverseDirection
		public bool ReverseDirection
		{
			get
			{
				return cbUpward.Checked;
			}
			set
			{
				cbUpward.Checked = value;
			}
		}
		#endregion

		#region ReplaceWithGlyphs
		/// <summary>
		/// Cached and cleared in the same way as FindWhatGlyphs, but read from the replace editor.
		/// </summary>
		[Browsable(false)]
		public Glyph[] ReplaceWithGlyphs
		{
			get
			{
				if (glyphsReplaceWith == null)
				{
					glyphsReplaceWith = this.becReplaceWith.GetGlyphs();
				}

				return glyphsReplaceWith;
			}
			set
			{
				this.glyphsReplaceWith = null;
				SetGlyphs(becReplaceWith, value);
			}
		}
		#endregion

		#region MatchCase
		public bool MatchCase
		{
			get
			{
				return cbCaseInsensitive.Checked;
			}
			set
			{
				cbCaseInsensitive.Checked = value;
			}
		}
		#endregion

		#region MatchIconTypeOnly
		public bool MatchIconTypeOnly
		{
			get
			{
				return cbMatchIconTypeOnly.Checked;
			}
			set
			{
				cbMatchIconTypeOnly.Checked = value;
			}
		}
		#endregion

		#region MatchWholeWord
		public bool MatchWholeWord
		{
			get
			{
				return cbMatchWholeWord.Checked;
			}
			set
			{
				cbMatchWholeWord.Checked = value;
			}
		}
		#endregion

		#region cbFindWhat_TextChanged
		/// <summary>
		/// Handles text changes in both text boxes and is also called from the text radio handler.
		/// Every call restarts the count, but only an edit of the find text resets the search
		/// position and clears the controller's stop coordinates. In text mode, Find needs
		/// non-empty find text, and in replace mode Replace and Replace all need it as well.
		/// Outside replace mode Replace stays enabled, because its click only switches into replace
		/// mode.
		/// </summary>
		private void cbFindWhat_TextChanged(object sender, EventArgs e)
		{
			RestartCounter();
			if (sender == cbFindWhat)
			{
				ResetCoordinates();
				findController.CancelStopCoordinates(this);
			}

			if (rbTextOnly.Checked)
			{
				cbMatchWholeWord.Enabled = true;
				cbMatchIconTypeOnly.Enabled = false;
				btnFind.Enabled = (cbFindWhat.Text.Length != 0);
				if (ReplaceMode)
				{
					btnReplace.Enabled = btnReplaceAll.Enabled = (cbFindWhat.Text.Length != 0);
				}
				else
				{
					btnReplace.Enabled = true;
				}
			}

			cbReplaceWith.Enabled = cbFindWhat.Enabled = rbTextOnly.Checked;
		}
		#endregion

		#region CurrentCoordinates
		public Point CurrentCoordinates
		{
			get
			{
				return currentCoordinates;
			}
			set
			{
				this.currentCoordinates = value;
			}
		}
		#endregion

		#region ReplaceMode
		public bool ReplaceMode
		{
			get
			{
				return this.replaceMode;
			}

			set
			{
				// On a change, Replace all and both replace rows are shown or hidden and the
				// height limits are adjusted by the rows' combined 48 + 32 = 80 pixels. Starting
				// with both limits at 288, leaving replace mode makes the maximum 208 and then the
				// minimum 208. Entering again gives 208 + 80 = 288 for both limits.
				if (value != this.replaceMode)
				{
					this.replaceMode = value;

					btnReplaceAll.Visible = pnlIconReplace.Visible = pnlTextReplace.Visible = this.replaceMode;

					if (value && baltieEditorControl != null)
					{
						if (baltieEditorControl.IsReadOnly || baltieEditorControl.IsViewerMode)
						{
							return;
						}
					}

					if (replaceMode)
					{
						MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height + pnlIconReplace.Height + pnlTextReplace.Height);
						MaximumSize = new Size(MaximumSize.Width, MinimumSize.Height);
					}
					else
					{
						MaximumSize = new Size(MaximumSize.Width, MaximumSize.Height - pnlIconReplace.Height - pnlTextReplace.Height);

					}

					// Setting the minimum height equal to the maximum pins the height, so the
					// window can only be resized horizontally.
					MinimumSize = new Size(MinimumSize.Width, MaximumSize.Height);

					//Do the visual stuff again
					rbTextOnly_CheckedChanged(null, null);
					// Recomputes the enabled states for the new mode and retitles the window,
					// because the title differs between the two modes.
					rbIconOnly_CheckedChanged(null, null);
					OnLocalizationChanged(EventArgs.Empty);
				}

				// This runs on every set, even when the value is unchanged: in icon search it
				// moves focus to Replace all in replace mode and to Find otherwise.
				if (rbIconOnly.Checked)
				{
					if (value)
					{
						btnReplaceAll.Focus();
					}
					else
					{
						btnFind.Focus();
					}
				}
			}
		}
		#endregion

		#region becReplaceWith_GlyphAdded
		/// <summary>
		/// Handles glyph edits in both search editors and is also called from the icon radio
		/// handler. An editor edit forces icon search, resets the search position and clears the
		/// stop coordinates; if this changes rbIconOnly.Checked, the radio handler re-enters here
		/// with a radio-button sender. In icon mode the source editor field is dereferenced, so it
		/// must already be set. Find needs glyphs in the find editor, and the replace buttons also
		/// need an editable source.
		/// </summary>
		private void becReplaceWith_GlyphAdded(object sender, GlyphEventArgs e)
		{
			if (sender is BaltieEditorControl)
			{
				this.rbIconOnly.Checked = true;

				ResetCoordinates();
				findController.CancelStopCoordinates(this);
			}
			if (rbIconOnly.Checked)
			{
				cbMatchWholeWord.Enabled = false;
				cbMatchIconTypeOnly.Enabled = true;
				btnFind.Enabled = this.becFindWhat.HasGlyphs;
				if (ReplaceMode)
				{
					btnReplace.Enabled = btnReplaceAll.Enabled = this.becFindWhat.HasGlyphs && (!baltieEditorControl.IsReadOnly && !baltieEditorControl.IsViewerMode);
				}
				else
				{
					btnReplace.Enabled = !baltieEditorControl.IsReadOnly && !baltieEditorControl.IsViewerMode;
				}
			}

			glyphsFindWhat = null;
			glyphsReplaceWith = null;
			RestartCounter();
		}
		#endregion

		private void cbMatchIconTypeOnly_CheckedChanged(object sender, EventArgs e)
		{
		}
		#endregion

		#region Threading
		#region timer1_Elapsed
		/// <summary>
		/// This handler runs on the UI thread because SynchronizingObject is the form. Cancel is
		/// set first, so a count that is still running, and holding the executer lock, is asked to
		/// stop before this handler waits for that lock. An empty search in the active mode skips
		/// counting and sets matches to -1, which clears the label; otherwise PulseAll wakes the
		/// counter thread.
		/// </summary>
		private void timer1_Elapsed(object sender, ElapsedEventArgs e)
		{
			cancelArgs.Cancel = true;

			if (counterThread != null && counterThread.Thread != null)
			{
				// A counter thread that has ended is not restarted, so counting stops for the rest
				// of the form's life.
				if (!counterThread.Thread.IsAlive)
				{
					return;
				}

				if (rbIconOnly.Checked)
				{
					if (becFindWhat.Rows.Count == 0 || this.becFindWhat.Rows[0].Count == 0)
					{
						this.matches = -1;
						ShowMatches();
						return;
					}
				}

				if (rbTextOnly.Checked)
				{
					if (cbFindWhat.TextLength == 0)
					{
						this.matches = -1;
						ShowMatches();
						return;
					}
				}

				lock (executer)
				{
					Monitor.PulseAll(executer);
				}
			}
		}
		#endregion

		/// <summary>
		/// A value of 5 shows the "lblOccurrence.More" string formatted with 5, 0 shows the "none"
		/// string, and -1, meaning no count, empties the label.
		/// </summary>
		private void ShowMatches()
		{
			int value = matches;
			if (value > 0)
			{
				lblOccurrence.Text = GetString("lblOccurrence.More", value);
			}
			else if (matches == 0)
			{
				lblOccurrence.Text = GetString("lblOccurrence.None");
			}
			else
			{
				lblOccurrence.Text = String.Empty;
			}
		}

		private void sourceBaltieEditorControl_Changed(object sender, GlyphEventArgs e)
		{
			RestartCounter();
		}

		#region CounterThread
		/// <summary>
		/// Loops for the whole life of the form. Monitor.Wait releases the executer lock until the
		/// thread is pulsed, and the count then runs while holding that lock. Cancel is cleared
		/// before counting, so a cancel request made before the wake-up does not stop this run.
		/// Abort, interrupt and InvalidOperationException propagate and end the thread; any other
		/// exception is stored and reported on the UI thread.
		/// </summary>
		private void CounterThread(IXThread thread)
		{
			while (true)
			{
				lock (executer)
				{
					Monitor.Wait(executer);

					cancelArgs.Cancel = false;
					int valueMatches;
					try
					{
						valueMatches = findController.CountMatches(this, cancelArgs);

						// The label is updated only when the count changes. For example, after an
						// empty search sets -1, a count of 3 differs from it, so the label is
						// updated.
						if (valueMatches != matches)
						{
							matches = valueMatches;
							if (!IsDisposed && IsHandleCreated)
							{
								this.BeginInvoke(new MethodInvoker(ShowMatches));
							}
						}
					}
					catch (XThreadAbortException)
					{
						throw;
					}
					catch (ThreadAbortException)
					{
						throw;
					}
					catch (ThreadInterruptedException)
					{
						throw;
					}
					catch (InvalidOperationException)
					{
						throw;
					}
					catch (Exception exc)
					{
						this.exc = exc;
						if (!IsDisposed && IsHandleCreated)
						{
							this.BeginInvoke(new MethodInvoker(ShowError));
						}
					}
				} // lock
			}
		}

		/// <summary>
		/// Raises the stored exception through Application.OnThreadException on the UI thread, the
		/// same path that unhandled UI exceptions take.
		/// </summary>
		private void ShowError()
		{
			Exception value = exc;
			if (value != null)
			{
				Application.OnThreadException(value);
			}
		}

		/// <summary>
		/// Cancels a running count and starts the one-shot timer, whose handler triggers the next
		/// count 500 ms later. After Dispose, timer1 is null and only the cancel flag is set.
		/// </summary>
		private void RestartCounter()
		{
			cancelArgs.Cancel = true;
			if (timer1 != null)
			{
				timer1.Start();
			}
		}
		#endregion



		#region Private fields
		private IFindAndReplaceController findController = new FindAndReplaceEngine();

		private bool replaceMode = true;
		/// <summary>
		/// Shared by both threads: the UI thread sets Cancel to ask a running count to stop, and
		/// the counter thread clears it before each count.
		/// </summary>
		private CancelEventArgs cancelArgs = new CancelEventArgs(false);

		/// <summary>
		/// A value of -1 means no count is available.
		/// </summary>
		private int matches = -1;
		/// <summary>
		/// The lock object that the counter thread waits on and holds while counting, and that
		/// timer1_Elapsed pulses.
		/// </summary>
		private object executer = new object();
		#endregion
		#endregion

		/// <summary>
		/// Draws a 16 by 16 size grip in the bottom-right corner of the button panel, which is
		/// docked at the right edge over the form's own corner.
		/// </summary>
		private void panel1_Paint(object sender, PaintEventArgs e)
		{
			Size size = panel1.ClientSize;
			ControlPaint.DrawSizeGrip(e.Graphics, panel1.BackColor, size.Width - 16, size.Height - 16, 16, 16);
		}

		#region Private fields
		private RadioButton rbTextOnly;
		private RadioButton rbIconOnly;
		private CheckBox cbCaseInsensitive;
		private Button btnFind;


		private BaltieEditorControl baltieEditorControl;

		/// <summary>
		/// X is the glyph's index within its row and Y is the row, and the pair is exposed to the
		/// controller as CurrentCoordinates.
		/// </summary>
		private Point currentCoordinates;

		private Glyph[] glyphsFindWhat;

		private Glyph[] glyphsReplaceWith;

		/// <summary>
		///		Required designer variable.
		/// </summary>
		private Container components = null;

		private Label lblTextFind;

		private Label lblTextReplace;

		private Label lblIconReplace;
		private Label lblIconFind;
		private CheckBox cbUpward;
		private Button btnReplace;
		private Button btnReplaceAll;

		/// <summary>
		/// Holds the last exception from the counter thread until ShowError reads it.
		/// </summary>
		private Exception exc;
		private CheckBox cbMatchWholeWord;
		private TextBox cbReplaceWith;
		private TextBox cbFindWhat;
		private Panel baltiePanelFindWhat;
		private Panel baltiePanelReplaceWith;
		private BaltieEditorControl becFindWhat;
		private BaltieEditorControl becReplaceWith;
		private Panel pnlIconReplace;
		private Panel pnlCloseAndSetting;
		private Panel pnlIconSearch;
		private Panel pnlTextReplace;
		private System.Windows.Forms.CheckBox cbMatchIconTypeOnly;
		private Label lblOccurrence;
		private XThread counterThread;

		#endregion

		#region Localization
		/// <summary>
		/// The window title depends on replace mode, which is why the ReplaceMode setter calls this
		/// method after a switch.
		/// </summary>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			if (ReplaceMode)
			{
				Text = GetString("Text");
			}
			else
			{
				Text = GetString("Text.NoReplaceMode");
			}

			lblIconFind.Text = GetString("lblIconFind");

			lblIconReplace.Text = GetString("lblIconReplace.Text");
			lblTextFind.Text = GetString("lblTextFind.Text");
			lblTextReplace.Text = GetString("lblTextReplace.Text");
			btnClose.Text = GetString("btnClose.Text");
			btnFind.Text = GetString("btnFind.Text");
			btnReplace.Text = GetString("btnReplace.Text");
			btnReplaceAll.Text = GetString("btnReplaceAll.Text");
			cbCaseInsensitive.Text = GetString("cbCaseInsensitive.Text");
			cbMatchWholeWord.Text = GetString("cbMatchWholeWord.Text");
			rbIconOnly.Text = GetString("rbIconOnly.Text");
			rbTextOnly.Text = GetString("rbTextOnly.Text");
			cbMatchIconTypeOnly.Text = GetString("cbMatchIconTypeOnly.Text");
			cbUpward.Text = GetString("cbUpward.Text");
		}
		#endregion

		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnClose;

		private System.Timers.Timer timer1;
	}
	#endregion

	#endregion
}
