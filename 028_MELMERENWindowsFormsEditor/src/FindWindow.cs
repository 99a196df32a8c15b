/*
 * A modeless find-and-replace window that collects the search text and options and passes each
 * action, with the bound TextEditor, to an IFindOperator. Setting Editor makes the editor's
 * top-level form the owner and shows the window, and hiding it for any reason clears that binding
 * again. Closing is turned into hiding, so one instance is reused. ReplaceMode grows or shrinks
 * the window by one button row and shows the replace controls. UpdateButtonsDisabled keeps the
 * buttons in step with the find text, the mode and whether the operator allows replacing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Localization;

namespace MELMEREN.Windows.Forms.Editor
{
	/// <summary>
	/// 查找替换窗体.
	/// </summary>
	public class FindWindow : Form, IFindWindow
	{
		/// <summary>
		/// Text box used for both input fields; it handles the control characters that Ctrl+A,
		/// Ctrl+F and Ctrl+H produce so the last two are never typed into the text.
		/// </summary>
		private class PrivateTextBox : TextBox
		{
			protected override void OnKeyPress(KeyPressEventArgs e)
			{
				// The modifier test is exact equality, so combinations such as Ctrl+Shift pass
				// through unhandled.
				if ((!e.Handled)
						&& (Control.ModifierKeys == Keys.Control))
				{
					switch (e.KeyChar)
					{
					case '\x01':	// Ctrl+A -> Select All
						this.SelectAll();
						e.Handled = true;
						break;
					case '\x06':	// Ctrl+F -> Swallow
					case '\x08':	// Ctrl+H -> Swallow
						e.Handled = true;
						break;
					}
				}

				// The base call still runs, so attached KeyPress handlers see the event with
				// Handled already set.
				base.OnKeyPress(e);
			}
		}

		private System.Windows.Forms.TextBox tbFindWhat;
		private System.Windows.Forms.Button btnFindNext;
		private System.Windows.Forms.Button btnReplace;
		private System.Windows.Forms.Button btnReplaceAll;
		private System.Windows.Forms.TextBox tbReplaceWith;
		private System.Windows.Forms.Label lblFindWhat;
		private System.Windows.Forms.Label lblReplaceWith;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Panel pnlOptions;
		private System.Windows.Forms.CheckBox cbSearchUp;
		private System.Windows.Forms.CheckBox cbMatchWholeWord;
		private System.Windows.Forms.CheckBox cbMatchCase;
		private System.Windows.Forms.ComboBox cboxMethod;
		private System.Windows.Forms.CheckBox cbMethod;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Editor that find actions are sent to; null while the window is detached and hidden.
		/// </summary>
		private TextEditor editor = null;
		/// <summary>
		/// Change only through ReplaceMode, whose setter also moves controls by one row; setting
		/// the field alone would leave the layout out of step.
		/// </summary>
		private bool replaceMode = false;
		/// <summary>
		/// Performs the actual searching; while null every action button does nothing and Replace
		/// stays disabled.
		/// </summary>
		private IFindOperator findOperator = null;

		public FindWindow()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbFindWhat = new PrivateTextBox();
			this.btnFindNext = new System.Windows.Forms.Button();
			this.btnReplace = new System.Windows.Forms.Button();
			this.btnReplaceAll = new System.Windows.Forms.Button();
			this.tbReplaceWith = new PrivateTextBox();
			this.lblFindWhat = new System.Windows.Forms.Label();
			this.lblReplaceWith = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.pnlOptions = new System.Windows.Forms.Panel();
			this.cboxMethod = new System.Windows.Forms.ComboBox();
			this.cbMethod = new System.Windows.Forms.CheckBox();
			this.cbSearchUp = new System.Windows.Forms.CheckBox();
			this.cbMatchWholeWord = new System.Windows.Forms.CheckBox();
			this.cbMatchCase = new System.Windows.Forms.CheckBox();
			this.pnlOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbFindWhat
			// 
			this.tbFindWhat.Anchor = ((AnchorStyles.Top | AnchorStyles.Left)
				| AnchorStyles.Right);
			this.tbFindWhat.Location = new System.Drawing.Point(132, 9);
			this.tbFindWhat.Name = "tbFindWhat";
			this.tbFindWhat.Size = new System.Drawing.Size(192, 20);
			this.tbFindWhat.TabIndex = 1;
			this.tbFindWhat.Text = "";
			this.tbFindWhat.KeyPress += tbReplaceWith_KeyPress;
			this.tbFindWhat.TextChanged += new EventHandler(this.tbFindWhat_TextChanged);
			// 
			// btnFindNext
			// 
			this.btnFindNext.Anchor = ((AnchorStyles.Top | AnchorStyles.Right));
			this.btnFindNext.Enabled = false;
			this.btnFindNext.FlatStyle = FlatStyle.System;
			this.btnFindNext.Location = new System.Drawing.Point(333, 9);
			this.btnFindNext.Name = "btnFindNext";
			this.btnFindNext.Size = new System.Drawing.Size(84, 23);
			this.btnFindNext.TabIndex = 5;
			this.btnFindNext.Text = "&Find Next";
			this.btnFindNext.Click += new EventHandler(this.btnFindNext_Click);
			// 
			// btnReplace
			// 
			this.btnReplace.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnReplace.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReplace.Location = new System.Drawing.Point(333, 36);
			this.btnReplace.Name = "btnReplace";
			this.btnReplace.Size = new System.Drawing.Size(84, 23);
			this.btnReplace.TabIndex = 6;
			this.btnReplace.Text = "&Replace...";
			this.btnReplace.Click += new EventHandler(this.btnReplace_Click);
			// 
			// btnReplaceAll
			// 
			this.btnReplaceAll.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnReplaceAll.Enabled = false;
			this.btnReplaceAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnReplaceAll.Location = new System.Drawing.Point(333, 63);
			this.btnReplaceAll.Name = "btnReplaceAll";
			this.btnReplaceAll.Size = new System.Drawing.Size(84, 23);
			this.btnReplaceAll.TabIndex = 7;
			this.btnReplaceAll.Text = "Replace &All";
			this.btnReplaceAll.Visible = false;
			this.btnReplaceAll.Click += new EventHandler(this.btnReplaceAll_Click);
			// 
			// tbReplaceWith
			// 
			this.tbReplaceWith.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tbReplaceWith.Location = new System.Drawing.Point(132, 36);
			this.tbReplaceWith.Name = "tbReplaceWith";
			this.tbReplaceWith.Size = new System.Drawing.Size(192, 20);
			this.tbReplaceWith.TabIndex = 3;
			this.tbReplaceWith.Text = "";
			this.tbReplaceWith.Visible = false;
			this.tbReplaceWith.KeyPress += tbReplaceWith_KeyPress;
			// 
			// lblFindWhat
			// 
			this.lblFindWhat.Location = new System.Drawing.Point(9, 9);
			this.lblFindWhat.Name = "lblFindWhat";
			this.lblFindWhat.Size = new System.Drawing.Size(116, 20);
			this.lblFindWhat.TabIndex = 0;
			this.lblFindWhat.Text = "Fi&nd what:";
			this.lblFindWhat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblReplaceWith
			// 
			this.lblReplaceWith.Location = new System.Drawing.Point(9, 36);
			this.lblReplaceWith.Name = "lblReplaceWith";
			this.lblReplaceWith.Size = new System.Drawing.Size(116, 20);
			this.lblReplaceWith.TabIndex = 2;
			this.lblReplaceWith.Text = "Re&place with:";
			this.lblReplaceWith.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblReplaceWith.Visible = false;
			// 
			// btnClose
			// 
			this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnClose.Location = new System.Drawing.Point(333, 63);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(84, 23);
			this.btnClose.TabIndex = 8;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new EventHandler(this.btnClose_Click);
			// 
			// pnlOptions
			// 
			this.pnlOptions.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.pnlOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.cboxMethod,
																					 this.cbMethod,
																					 this.cbSearchUp,
																					 this.cbMatchWholeWord,
																					 this.cbMatchCase});
			this.pnlOptions.Location = new System.Drawing.Point(9, 36);
			this.pnlOptions.Name = "pnlOptions";
			this.pnlOptions.Size = new System.Drawing.Size(315, 45);
			this.pnlOptions.TabIndex = 4;
			// 
			// cboxMethod
			// 
			this.cboxMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxMethod.Enabled = false;
			this.cboxMethod.Items.AddRange(new object[] {
															 "Regular expressions",
															 "Wildcards"});
			this.cboxMethod.Location = new System.Drawing.Point(189, 20);
			this.cboxMethod.Name = "cboxMethod";
			this.cboxMethod.Size = new System.Drawing.Size(126, 21);
			this.cboxMethod.TabIndex = 4;
			// 
			// cbMethod
			// 
			this.cbMethod.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMethod.Location = new System.Drawing.Point(129, 21);
			this.cbMethod.Name = "cbMethod";
			this.cbMethod.Size = new System.Drawing.Size(60, 20);
			this.cbMethod.TabIndex = 3;
			this.cbMethod.Text = "Us&e:";
			this.cbMethod.CheckedChanged += new EventHandler(this.cbMethod_CheckedChanged);
			// 
			// cbSearchUp
			// 
			this.cbSearchUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSearchUp.Location = new System.Drawing.Point(129, 0);
			this.cbSearchUp.Name = "cbSearchUp";
			this.cbSearchUp.Size = new System.Drawing.Size(135, 20);
			this.cbSearchUp.TabIndex = 1;
			this.cbSearchUp.Text = "Search &up";
			// 
			// cbMatchWholeWord
			// 
			this.cbMatchWholeWord.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMatchWholeWord.Location = new System.Drawing.Point(0, 21);
			this.cbMatchWholeWord.Name = "cbMatchWholeWord";
			this.cbMatchWholeWord.Size = new System.Drawing.Size(129, 20);
			this.cbMatchWholeWord.TabIndex = 2;
			this.cbMatchWholeWord.Text = "Match &whole word";
			// 
			// cbMatchCase
			// 
			this.cbMatchCase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbMatchCase.Location = new System.Drawing.Point(0, 0);
			this.cbMatchCase.Name = "cbMatchCase";
			this.cbMatchCase.Size = new System.Drawing.Size(129, 20);
			this.cbMatchCase.TabIndex = 0;
			this.cbMatchCase.Text = "Match &case";
			// 
			// FindWindow
			// 
			this.AcceptButton = this.btnFindNext;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(426, 93);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pnlOptions,
																		  this.btnClose,
																		  this.lblReplaceWith,
																		  this.lblFindWhat,
																		  this.tbReplaceWith,
																		  this.tbFindWhat,
																		  this.btnReplaceAll,
																		  this.btnReplace,
																		  this.btnFindNext});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FindWindow";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find";
			this.pnlOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);


			#region 多语言支持
			LoadTexts();
			#endregion


			// With no selection, a checked method box would make Method fall back to Exact, so the
			// first entry is selected by default.
			if (cboxMethod.SelectedIndex < 0)
				cboxMethod.SelectedIndex = 0;
		}


		#region 多语言文本初始化处理
		/// <summary>
		/// Replaces the designer's English texts with localized ones; the caption and Replace
		/// button text use the same key pairs as the ReplaceMode setter, chosen by the current
		/// mode.
		/// </summary>
		private void LoadTexts()
		{
			lblFindWhat.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.lblFindWhat");
			lblReplaceWith.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.lblReplaceWith");
			cbMatchCase.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cbMatchCase");
			cbMatchWholeWord.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cbMatchWholeWord");
			cbSearchUp.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cbSearchUp");
			cbMethod.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cbMethod");
			cboxMethod.Items[0] = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cboxMethod_RegularExpr");
			cboxMethod.Items[1] = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.cboxMethod_Wildcards");
			btnFindNext.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.btnFindNext");	
			btnReplaceAll.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.btnReplaceAll");	
			btnClose.Text = LocalizationManager.GetString(
				"MELMEREN.Windows.Forms.Editor.FindWindow.btnClose");	

			if (replaceMode)
			{
				this.Text = LocalizationManager.GetString(
					"MELMEREN.Windows.Forms.Editor.FindWindow.Caption_REPLACE");	
				btnReplace.Text	= LocalizationManager.GetString(
					"MELMEREN.Windows.Forms.Editor.FindWindow.btnReplace_OPEN");
			}
			else
			{
				this.Text = LocalizationManager.GetString(
					"MELMEREN.Windows.Forms.Editor.FindWindow.Caption_FIND");	
				btnReplace.Text	= LocalizationManager.GetString(
					"MELMEREN.Windows.Forms.Editor.FindWindow.btnReplace_CLOSED");
			}
		}
		#endregion


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextEditor Editor
		{
			get
			{
				return editor;
			}
			set
			{
				// Assigning the editor already bound does nothing, so Show is not repeated.
				if (value != editor)
				{
					#region Owner & Visibility
					// The owner is not cleared: Mono moves a form whose owner is cleared out of
					// sight for good. It is replaced by the new editor's form below, so the window
					// is never owned by the old editor's form while it is bound to the new one.
					editor = value;
					if (editor != null)
					{
						// Makes the same call that the FindOperator setter makes on a new
						// operator.
						IFindOperator op = findOperator;
						if (op != null)
							op.CancelStopCoordinates();

						// Owner becomes null when the editor is not placed inside a Form.
						Owner = editor.TopLevelControl as Form;
						Show();
					}
					else
					{
						// Hide raises OnVisibleChanged, which sets Editor to null again; the
						// equality check above stops that from recursing.
						Hide();
					}
					#endregion
				}
			}
		}
		/// <summary>
		/// Selecting all of the text lets typing replace the previous search term at once.
		/// </summary>
		public void FocusDefaultControl()
		{
			tbFindWhat.Select();
			tbFindWhat.SelectAll();
		}

		[DefaultValue(false)]
		public bool ReplaceMode
		{
			get
			{
				return replaceMode;
			}
			set
			{
				if (value != replaceMode)
				{
					replaceMode = value;

					// Adjust the layout
					this.SuspendLayout();
					try
					{
						Size size = this.ClientSize;
						// Height of one button row; with the designer layout 36 - 9 = 27, so
						// replace mode turns a client height of 93 into 120, moves the options
						// panel from 36 to 63 and moves Close from 63 to 90, below Replace All.
						int delta = btnReplace.Top - btnFindNext.Top;

						if (value)
						{
							this.ClientSize = new Size(
								size.Width, size.Height + delta);

							pnlOptions.Top += delta;
							btnClose.Top += delta;

							lblReplaceWith.Visible = true;
							tbReplaceWith.Visible = true;
							btnReplaceAll.Visible = true;
	
							this.Text = LocalizationManager.GetString(
								"MELMEREN.Windows.Forms.Editor.FindWindow.Caption_REPLACE");
							btnReplace.Text	= LocalizationManager.GetString(
								"MELMEREN.Windows.Forms.Editor.FindWindow.btnReplace_OPEN");
						}
						else
						{
							// Shrinking undoes the growing steps in reverse order, so the form
							// returns to its find-mode size.
							lblReplaceWith.Visible = false;
							tbReplaceWith.Visible = false;
							btnReplaceAll.Visible = false;

							pnlOptions.Top -= delta;
							btnClose.Top -= delta;

							this.ClientSize = new Size(
								size.Width, size.Height - delta);

							this.Text = LocalizationManager.GetString(
								"MELMEREN.Windows.Forms.Editor.FindWindow.Caption_FIND");	
							btnReplace.Text	= LocalizationManager.GetString(
								"MELMEREN.Windows.Forms.Editor.FindWindow.btnReplace_CLOSED");
						}
					}
					finally
					{
						this.ResumeLayout();
					}

					// Needed because the Replace button's rule depends on the mode.
					UpdateButtonsDisabled();
				}
			}
		}


		#region Options

		[DefaultValue("")]
		public string FindWhat
		{
			get
			{
				return tbFindWhat.Text;
			}
			set
			{
				tbFindWhat.Text = value;
			}
		}

		[DefaultValue("")]
		public string ReplaceWith
		{
			get
			{
				return tbReplaceWith.Text;
			}
			set
			{
				tbReplaceWith.Text = value;
			}
		}

		[DefaultValue(false)]
		public bool MatchCase
		{
			get
			{
				return cbMatchCase.Checked;
			}
			set
			{
				cbMatchCase.Checked = value;
			}
		}

		[DefaultValue(false)]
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

		[DefaultValue(false)]
		public bool SearchUp
		{
			get
			{
				return cbSearchUp.Checked;
			}
			set
			{
				cbSearchUp.Checked = value;
			}
		}

		[DefaultValue(FindMethod.Exact)]
		public FindMethod Method
		{
			get
			{
				// If the box is checked but nothing is selected, the result is still Exact.
				if (cbMethod.Checked)
				{
					switch (cboxMethod.SelectedIndex)
					{
					case 0:
						return FindMethod.RegularExpressions;

					case 1:
						return FindMethod.Wildcards;
					}
				}

				return FindMethod.Exact;
			}
			set
			{
				switch (value)
				{
				case FindMethod.Exact:
					// Only the box is cleared; the list keeps its selection, so checking it again
					// restores the earlier method.
					cbMethod.Checked = false;
					break;

				case FindMethod.RegularExpressions:
					cbMethod.Checked = true;
					cboxMethod.SelectedIndex = 0;
					break;

				case FindMethod.Wildcards:
					cbMethod.Checked = true;
					cboxMethod.SelectedIndex = 1;
					break;

				default:
					// Any value other than the three members is rejected.
					throw new ArgumentOutOfRangeException("value");
				}
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFindOperator FindOperator
		{
			set
			{
				// The field is set first because UpdateButtonsDisabled reads it.
				this.findOperator = value;
				UpdateButtonsDisabled();

				if (value != null)
					value.CancelStopCoordinates();
			}
			get
			{
				return findOperator;
			}
		}
		#endregion


	
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			Editor = null;
		}	

		/// <summary>
		/// Marks Ctrl+F, Ctrl+H and F3 as input keys so they reach OnKeyDown rather than being used
		/// as dialog keys.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData)
			{
			case Keys.F | Keys.Control:
			case Keys.H | Keys.Control:
			case Keys.F3:
				return true;

			default:
				return base.IsInputKey (keyData);
			}
		}

		/// <summary>
		/// KeyPreview is on, so these shortcuts work while a child control has focus.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(!e.Handled)
			{
				switch (e.KeyData)
				{
				case Keys.F | Keys.Control:
					ReplaceMode = false;
					e.Handled = true;
					break;

				case Keys.H | Keys.Control:
					// Ctrl+H is marked handled even when replacing is not allowed, so it never
					// reaches the focused control.
					if (findOperator != null && findOperator.ReplaceAllowed(this, editor))
						ReplaceMode = true;
					e.Handled = true;
					break;

				case Keys.F3:
					DoFindNext();
					e.Handled = true;
					break;
				}
			}

			base.OnKeyDown(e);
		}

		/// <summary>
		/// Showing refreshes the buttons and focuses the find box; hiding, whether from Close,
		/// OnClosing or the Editor setter, always ends the editor binding.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if (Visible)
			{
				#region Visible New
				// Changed from invisible to visible
				// -> Call UpdateButtons and set focus
				UpdateButtonsDisabled();
				FocusDefaultControl();
				#endregion
			}
			else
			{
				// Changed from visible to invisible
				// -> Detach the editor
				#region Visible Visible
				this.Editor = null;
				#endregion
			}
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			// The close is always cancelled and the window only hidden, so the same instance can
			// be shown again.
			e.Cancel = true;
			Hide();
		}


		/// <summary>
		/// Find Next and Replace All need non-empty find text. In find mode Replace only opens
		/// replace mode, so empty text is fine there; in replace mode it needs text. Both cases
		/// also need an operator that allows replacing: empty text in find mode gives enabled,
		/// empty text in replace mode gives disabled.
		/// </summary>
		private void UpdateButtonsDisabled()
		{
			bool enabled = (tbFindWhat.Text.Length > 0);
			this.btnFindNext.Enabled = enabled;
			this.btnReplace.Enabled = (enabled || !this.replaceMode) &&
				findOperator != null && findOperator.ReplaceAllowed(this, editor);
			this.btnReplaceAll.Enabled = enabled;
		}

		/// <summary>
		/// The editor passed on may be null when no editor is bound.
		/// </summary>
		private void DoFindNext()
		{
			IFindOperator op = findOperator;
			if (op != null)
				op.FindNext(this, editor); 
		}


		private void btnClose_Click(object sender, EventArgs e)
		{
			Hide();
		}

		/// <summary>
		/// Attached to both text boxes; it swallows 'F' and 'H' typed while exactly Ctrl is held.
		/// </summary>
		private void tbReplaceWith_KeyPress(object sender, KeyPressEventArgs e)
		{
			if ((!e.Handled)
					&& (Control.ModifierKeys == Keys.Control))
			{
				switch (e.KeyChar)
				{
				case 'F':	// Swallow
				case 'H':	// Swallow
					e.Handled = true;
					break;
				}
			}
		}

		private void tbFindWhat_TextChanged(object sender, EventArgs e)
		{
			UpdateButtonsDisabled();
		}

		private void btnFindNext_Click(object sender, EventArgs e)
		{
			DoFindNext();
		}

		/// <summary>
		/// On the first click this button switches to replace mode; after that each click asks the
		/// operator to replace.
		/// </summary>
		private void btnReplace_Click(object sender, EventArgs e)
		{
			if (replaceMode)
			{
				IFindOperator op = findOperator;
				if (op != null)
					op.Replace(this, editor);
			}
			else
			{
				ReplaceMode = true;
			}
		}

		private void btnReplaceAll_Click(object sender, EventArgs e)
		{
			IFindOperator op = findOperator;
			if (op != null)
				op.ReplaceAll(this, editor);
		}

		/// <summary>
		/// The method list can only be changed while the Use box is checked.
		/// </summary>
		private void cbMethod_CheckedChanged(object sender, EventArgs e)
		{
			// Enable/Disable the method selection
			cboxMethod.Enabled = cbMethod.Checked;
		}


		#region IFindWindow 成员

		/// <summary>
		/// Explicit interface members that forward to the form's own Visible and Focus.
		/// </summary>
		bool IFindWindow.Visible
		{
			get { return this.Visible; }
		}

		bool IFindWindow.Focus()
		{
			return this.Focus();
		}

		#endregion
	}
}
