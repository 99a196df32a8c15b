/*
 * Shows a dialog that lists example code fragments found by a search for one icon command and
 * previews the selected example in a read-only editor. A search runs through BeginSearching, then
 * AddSearchResult for each hit, ReportState for progress, and EndSearching to finish. Each of
 * these re-posts itself to the UI thread with BeginInvoke when called from another thread. They
 * share the codes list and the founded counter, and codes stays index-aligned with the list box
 * items. Selecting an item loads its fragment, description, preview picture and category label,
 * and Copy starts a drag-drop through the assigned ClipboardEngine after raising StopSearching and
 * closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using MELMEREN.XUtility;
using MELMEREN.Windows.Forms;
using MELMEREN.IDE.Services;
using MELMEREN.Localization;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs;
using System.Globalization;
using MELMEREN.Win32;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	using IconCode = MELMEREN.Baltie4.IconCode.IconCode;

	[PersistFormKey("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm")]
	public class SearchExamplesForm : PersistForm
	{
		/// <summary>
		/// One search result. Its position in codes matches its row in lblExamples, so both can be
		/// read with the same SelectedIndex.
		/// </summary>
		private class ItemObject
		{
			public Baltie4.Editor.Glyphs.Data.IconCodeFragment IconCodeFragment;
			public int Occurence;
			public string Name;
			public string Keyword;
			public string Description;
			public byte[] ImagePreview;
			/// <summary>
			/// False when the fragment lists supported categories and the current template category
			/// is not among them. Such rows are drawn gray, and copying them asks for confirmation
			/// first.
			/// </summary>
			public bool CanUse;

			private Bitmap image;
			/// <summary>
			/// Decodes the preview bytes at most once and caches the result. The decoded bitmap is
			/// copied so the stream can be disposed, because a GDI+ bitmap built directly on a
			/// stream needs that stream to stay open.
			/// </summary>
			public Bitmap ImagePreviewBitmap
			{
				get
				{
					if (image == null && ImagePreview != null)
					{
						using (Stream s = new MemoryStream(ImagePreview))
						using (Bitmap b = new Bitmap(s))
							image = new Bitmap(b);
						// Drops the raw bytes after a successful decode, so later reads return the
						// cached image. If decoding throws, the bytes remain and the next read
						// tries again.
						ImagePreview = null;
					}
					return image;
				}
			}
		}

		#region -------------------------------------------------------- Variables -- GUI Members --
		MELMEREN.Windows.Forms.ListBox lblExamples;
		System.Windows.Forms.Panel pnlBaltieEditor;
		System.Windows.Forms.Button btnCopy;
		System.Windows.Forms.Button btnExit;
		System.Windows.Forms.Label lblMessage;
		BaltieEditorControl baltieEditorControl;
		System.Windows.Forms.Button btnStopSearching;
		System.Windows.Forms.Panel panel1;
		System.Windows.Forms.Panel panel2;
		MELMEREN.Windows.Forms.ToolTip toolTip;
		MELMEREN.Windows.Forms.Splitter splitter1;
		System.Windows.Forms.LinkLabel llGoToHelp;
		MarkupLabel lblDescription;
		System.Windows.Forms.Panel panel3;
		System.Windows.Forms.Button llDidYouFindMistake;
		System.Windows.Forms.Panel pnlSearchCommandGlyph;
		System.Windows.Forms.Label lblSearchIconText;
		System.Windows.Forms.Label lblExampleFor;
		System.Windows.Forms.PictureBox lblDescriptionPicture;
		#endregion

		#region -------------------------------------------------------- Variables -- Main Members --

		/// <summary>
		/// Holds one entry per list box item in the same order. DrawItem, btnCopy_Click and
		/// SelectedIndexChanged all index it with the list box index.
		/// </summary>
		List<ItemObject> codes = new List<ItemObject>();
		private System.ComponentModel.Container components;
		IIconCodeProjectService service;
		private ClipboardEngine controller;
		/// <summary>
		/// Counts the results added since the last BeginSearching. EndSearching uses it to choose
		/// the title text and to decide which controls are visible.
		/// </summary>
		private int founded = 0;
		private EventHandler stopSearching;
		/// <summary>
		/// The command being searched for. The glyph panel paints it, and the help actions use its
		/// HelpKeyword.
		/// </summary>
		private IconCommand searchFor;
		#endregion

		#region -------------------------------------------- Constructor and Overriden Methods --

		public SearchExamplesForm()
		{
			// The service may be missing from the service manager. AddSearchResult treats a null
			// service as "no category filtering".
			service = (IIconCodeProjectService)XServiceManager.Services[typeof(IIconCodeProjectService)];
			InitializeComponent();

			lblSearchIconText.Font = XFontUtility.CreateFont(lblSearchIconText.Font, FontStyle.Bold);
			lblMessage.Font = XFontUtility.CreateFont(lblMessage.Font, FontStyle.Bold);
			lblDescription.Font = XFontUtility.CreateFont(lblDescription.Font, FontStyle.Bold);

			// The editor is built here rather than in InitializeComponent. Its size set here only
			// applies until pnlBaltieEditor_Layout resizes it to fit beside the description area.
			baltieEditorControl = new BaltieEditorControl();
			baltieEditorControl.Location = new System.Drawing.Point(0, 0);
			baltieEditorControl.Name = "button1";
			baltieEditorControl.AllowContextMenu = true;
			baltieEditorControl.AllowContextMenuWhileReadOnly = true;
			baltieEditorControl.IsReadOnly = true;
			baltieEditorControl.Size = new System.Drawing.Size(496, 340);
			baltieEditorControl.Font = XFontUtility.CreateFont("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 238);
			baltieEditorControl.TabIndex = 1;
			pnlBaltieEditor.Controls.Add(baltieEditorControl);
			baltieEditorControl.BringToFront();
			// Stays disabled until a ClipboardEngine is assigned, because btnCopy_Click calls the
			// controller directly.
			btnCopy.Enabled = false;
			this.lblDescription.Visible = false;
			// The container is created after InitializeComponent, so the tooltip registered in it
			// is released when Dispose disposes components.
			this.components = new System.ComponentModel.Container();
			this.toolTip = new MELMEREN.Windows.Forms.ToolTip(this.components);
			// With founded at 0, this shows the nothing-found title and message and hides the
			// editor until results arrive.
			EndSearching();
		}

		public ClipboardEngine ClipboardEngine
		{
			set
			{
				controller = value;
				btnCopy.Enabled = value != null;
			}
			get
			{
				return controller;
			}
		}

		/// <summary>
		/// Setting this changes the list box selection, which fires
		/// lblExamples_SelectedIndexChanged and loads that example.
		/// </summary>
		public int SelectedExample
		{
			set
			{
				lblExamples.SelectedIndex = value;
			}
			get
			{
				return lblExamples.SelectedIndex;
			}
		}
		#endregion

		#region -------------------------------------------------------- Methods -- CONSTANT GUI --
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			btnStopSearching.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.btnStopSearching.Text");
			btnExit.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.btnExit.Text");
			btnCopy.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.btnCopy.Text");
			llGoToHelp.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.llGoToHelp.Text");
			llDidYouFindMistake.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.llDidYouFindMistake.Text");
			toolTip.SetToolTip(this.pnlSearchCommandGlyph, LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.pnlSearchCommandGlyph.ToolTip"));
		}

		public void BeginSearching()
		{
			// Dispose sets lblExamples to null, so any call still queued from a search thread
			// after disposal returns here without touching controls.
			if (lblExamples == null)
				return;

			// The call is posted asynchronously and the caller does not wait. Posting is skipped
			// once the form is disposed.
			if (InvokeRequired)
			{
				if (!IsDisposed)
					BeginInvoke(new MethodInvoker(BeginSearching));
			}
			else
			{
				founded = 0;
				ReportState(0);
				// Both the result list and the list box items are reset together to keep their
				// indexes aligned.
				this.codes.Clear();
				codes = new List<ItemObject>();
				Cursor = Cursors.WaitCursor;
				lblExamples.Items.Clear();
				btnStopSearching.Visible = true;
				btnCopy.Visible = false;
				baltieEditorControl.Visible = false;

				lblMessage.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.lblMessage.TextSearching");
			}
		}

		public void EndSearching()
		{
			if (lblExamples == null)
				return;

			if (InvokeRequired)
			{
				if (!IsDisposed)
					BeginInvoke(new MethodInvoker(EndSearching));
			}
			else
			{
				Cursor = Cursors.Default;
				if (founded == 0)
					Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.TextZeroFound");
				else
					Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.TextNonZeroFound", founded);

				// Selects the first result if nothing is selected yet, which loads it into the
				// editor.
				if (lblExamples != null && lblExamples.SelectedIndex == -1 && lblExamples.Items.Count > 0)
					lblExamples.SelectedIndex = 0;
				if (baltieEditorControl == null)
					return;

				llDidYouFindMistake.Visible = btnCopy.Visible = founded != 0;
				lblMessage.Visible = founded == 0;
				// The nothing-found text is set even when results exist, in which case the label
				// is already hidden by the line above.
				lblMessage.Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.lblMessage.TextNothing");
				baltieEditorControl.Visible = founded != 0;
				btnStopSearching.Visible = false;

				// Fits the left panel to the widest item. For example, Left 8, content width 300,
				// border 1 and a 17 px scrollbar give 8 + 300 + 2 + 17 + 3 = 330. Unlike
				// AddSearchResult, this can also shrink the panel, but never below 200.
				int w = lblExamples.Left + lblExamples.AutoScrollMaximum.Width + lblExamples.BorderWidth * 2 
				+ SystemInformation.VerticalScrollBarWidth + 3;
				if (w < 200)
					w = 200;
				this.panel1.Width = w;
			}
		}

		/// <summary>
		/// Expects a fraction from 0 to 1. The fraction is truncated to a whole percentage for the
		/// title, so 0.456 shows 45.
		/// </summary>
		public void ReportState(double percentState)
		{
			if (lblExamples == null)
				return;

			if (InvokeRequired)
			{
				if (!IsDisposed)
					BeginInvoke(new MethodInvoker1(ReportState), percentState);
			}
			else
			{
				Text = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.CurrentState", (int)(percentState * 100));
			}
		}

		public void AddSearchResult(IconCodeFragment iconCodeFragment, string name, int occurences, string keyword, 
		                            string description, byte[] imagePreview)
		{
			if (lblExamples == null)
				return;

			if (InvokeRequired)
			{
				if (!IsDisposed)
					BeginInvoke(new MethodInvoker3(AddSearchResult), 
					            iconCodeFragment, name, occurences, keyword, description, imagePreview);
			}
			else
			{
				founded++;
				ItemObject itemObject = new ItemObject();
				itemObject.Name = name;
				itemObject.Description = description;
				itemObject.IconCodeFragment = iconCodeFragment;
				itemObject.Occurence = occurences;
				itemObject.ImagePreview = imagePreview;
				itemObject.Keyword = keyword;
				itemObject.CanUse = true;

				// A fragment becomes unusable only when all of these are known: its category list,
				// the service, and the current category, and the current category is missing from
				// the list. If any of them is null, the fragment stays usable.
				if (itemObject.IconCodeFragment != null &&
				    itemObject.IconCodeFragment.SupportedCategories != null && this.service != null &&
				    this.service.CurrentTemplateCategory != null && Array.IndexOf(itemObject.IconCodeFragment.SupportedCategories, this.service.CurrentTemplateCategory) == -1)
				{
					itemObject.CanUse = false;
				}

				this.codes.Add(itemObject);

				// Marks every command in every available icon code to always show its tooltip
				// description.
				foreach (IconCode icon in iconCodeFragment.AvailableIconCodes)
				{
					for (IconCommand c = icon.Icons.FirstCommand; c != null; c = c.FollowingCommand)
					{
						c.Memorizer.SetMemo(IconCommand.ShowTooltipDescriptionAlways, true);
					}
				}

				// Formats occurrences with the invariant culture, so the count has no
				// culture-specific digit grouping inside the localized entry text.
				lblExamples.Items.Add(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SearchExamplesForm.ExampleEntry", 
				                                                    name, occurences.ToString(CultureInfo.InvariantCulture)));

				// Only widens the panel as items are added. EndSearching does the final fit,
				// including the 200 px minimum.
				int w = lblExamples.Left + lblExamples.AutoScrollMaximum.Width + lblExamples.BorderWidth * 2 
				+ SystemInformation.VerticalScrollBarWidth + 3;
				if (w > panel1.Width)
					panel1.Width = w;
			}
		}
		#endregion

		#region -------------------------------------------------------- Variables -- CONSTANTS -- GUI --

		#endregion

		#region ------------------------------------------- Methods -- Constant GUI Configuring --

		#region --------------------------------------- Methods -- Constant GUI Configuring -- Designer --
#region Dispose
		/// <summary>
		/// Nulls the editor, list box and controller after disposing them, which the null guards in
		/// the search callbacks and event handlers rely on.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				if (baltieEditorControl != null)
				{
					baltieEditorControl.Dispose();
					baltieEditorControl = null;
				}
				if (lblExamples != null)
				{
					lblExamples.Dispose();
					lblExamples = null;
				}
				controller = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// Builds and places the controls and wires the list box, panel, button and link handlers.
		/// The editor control is added later by the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblExamples = new MELMEREN.Windows.Forms.ListBox();
			this.pnlBaltieEditor = new System.Windows.Forms.Panel();
			this.lblMessage = new System.Windows.Forms.Label();
			this.lblDescription = new MELMEREN.Windows.Forms.MarkupLabel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.llGoToHelp = new System.Windows.Forms.LinkLabel();
			this.llDidYouFindMistake = new System.Windows.Forms.Button();
			this.btnCopy = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.btnStopSearching = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblExampleFor = new System.Windows.Forms.Label();
			this.lblDescriptionPicture = new System.Windows.Forms.PictureBox();
			this.pnlSearchCommandGlyph = new System.Windows.Forms.Panel();
			this.lblSearchIconText = new System.Windows.Forms.Label();
			this.splitter1 = new MELMEREN.Windows.Forms.Splitter();
			this.pnlBaltieEditor.SuspendLayout();
			this.panel3.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblExamples
			// 
			this.lblExamples.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right);
			this.lblExamples.AutoScroll = true;
			this.lblExamples.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.FixedSingle;
			this.lblExamples.ItemHeight = 13;
			this.lblExamples.Location = new System.Drawing.Point(8, 8);
			this.lblExamples.Name = "lblExamples";
			this.lblExamples.Size = new System.Drawing.Size(232, 376);
			this.lblExamples.TabIndex = 0;
			this.lblExamples.MeasureItem += new MELMEREN.Windows.Forms.ListBoxMeasureItemEventHandler(this.lblExamples_MeasureItem);
			this.lblExamples.DrawItem += new MELMEREN.Windows.Forms.ListBoxDrawItemEventHandler(this.lblExamples_DrawItem);
			this.lblExamples.SelectedIndexChanged += new System.EventHandler(this.lblExamples_SelectedIndexChanged);
			// 
			// pnlBaltieEditor
			// 
			this.pnlBaltieEditor.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
			this.pnlBaltieEditor.BackColor = System.Drawing.SystemColors.Control;
			this.pnlBaltieEditor.Controls.Add(this.lblMessage);
			this.pnlBaltieEditor.Controls.Add(this.lblDescription);
			this.pnlBaltieEditor.Controls.Add(this.lblDescriptionPicture);
			this.pnlBaltieEditor.Controls.Add(this.panel3);
			this.pnlBaltieEditor.Location = new System.Drawing.Point(0, 48);
			this.pnlBaltieEditor.Name = "pnlBaltieEditor";
			this.pnlBaltieEditor.Size = new System.Drawing.Size(568, 304);
			this.pnlBaltieEditor.TabIndex = 1;
			this.pnlBaltieEditor.Layout += new System.Windows.Forms.LayoutEventHandler(this.pnlBaltieEditor_Layout);
			this.lblDescriptionPicture.Click += new System.EventHandler(this.lblDescriptionPicture_Click);
			this.lblDescriptionPicture.Visible = false;
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblMessage.Location = new System.Drawing.Point(88, 104);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(416, 92);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "No results ...";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// lblDescription
			// 
			this.lblDescription.AutoSize = true;
			this.lblDescription.BackColor = System.Drawing.SystemColors.Control;
			this.lblDescription.EnableMarkers = false;
			this.lblDescription.Location = new System.Drawing.Point(32, 272);
			this.lblDescription.MarginBottomRight = new System.Drawing.Point(5, 5);
			this.lblDescription.MarginTopLeft = new System.Drawing.Point(5, 5);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(63, 23);
			this.lblDescription.TabIndex = 1;
			this.lblDescription.Text = "Description";
			this.lblDescription.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.lblDescription.WordWrap = true;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.llGoToHelp);
			this.panel3.Location = new System.Drawing.Point(0, 304);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(568, 24);
			this.panel3.TabIndex = 2;
			this.panel3.Visible = false;
			// 
			// llGoToHelp
			// 
			this.llGoToHelp.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.llGoToHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.llGoToHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llGoToHelp.Location = new System.Drawing.Point(496, 0);
			this.llGoToHelp.Name = "llGoToHelp";
			this.llGoToHelp.Size = new System.Drawing.Size(56, 16);
			this.llGoToHelp.TabIndex = 5;
			this.llGoToHelp.TabStop = true;
			this.llGoToHelp.Text = "Go to help";
			this.llGoToHelp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.llGoToHelp.UseMnemonic = false;
			this.llGoToHelp.Visible = false;
			this.llGoToHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llGoToHelp_LinkClicked);
			// 
			// llDidYouFindMistake
			// 
			this.llDidYouFindMistake.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.llDidYouFindMistake.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.llDidYouFindMistake.Location = new System.Drawing.Point(128, 360);
			this.llDidYouFindMistake.Name = "llDidYouFindMistake";
			this.llDidYouFindMistake.Size = new System.Drawing.Size(144, 23);
			this.llDidYouFindMistake.TabIndex = 0;
			this.llDidYouFindMistake.Text = "Did you find a mistake ?";
			this.llDidYouFindMistake.Click += new System.EventHandler(this.llDidYouFindMistake_Click);
			// 
			// btnCopy
			// 
			this.btnCopy.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.btnCopy.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCopy.Location = new System.Drawing.Point(0, 360);
			this.btnCopy.Name = "btnCopy";
			this.btnCopy.Size = new System.Drawing.Size(120, 23);
			this.btnCopy.TabIndex = 2;
			this.btnCopy.Text = "Copy to clipboard";
			this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// btnExit
			// 
			this.btnExit.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnExit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnExit.Location = new System.Drawing.Point(488, 360);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(80, 23);
			this.btnExit.TabIndex = 3;
			this.btnExit.Text = "Exit";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnStopSearching
			// 
			this.btnStopSearching.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnStopSearching.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnStopSearching.Location = new System.Drawing.Point(376, 360);
			this.btnStopSearching.Name = "btnStopSearching";
			this.btnStopSearching.Size = new System.Drawing.Size(96, 23);
			this.btnStopSearching.TabIndex = 4;
			this.btnStopSearching.Text = "Stop searching";
			this.btnStopSearching.Click += new System.EventHandler(this.btnStopSearching_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lblExamples);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 390);
			this.panel1.TabIndex = 5;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblExampleFor);
			this.panel2.Controls.Add(this.btnCopy);
			this.panel2.Controls.Add(this.btnStopSearching);
			this.panel2.Controls.Add(this.pnlBaltieEditor);
			this.panel2.Controls.Add(this.btnExit);
			this.panel2.Controls.Add(this.llDidYouFindMistake);
			this.panel2.Controls.Add(this.pnlSearchCommandGlyph);
			this.panel2.Controls.Add(this.lblSearchIconText);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(248, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(576, 390);
			this.panel2.TabIndex = 6;
			// 
			// lblExampleForPanel
			// 
			this.lblExampleFor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblExampleFor.Location = new System.Drawing.Point(384, 8);
			this.lblExampleFor.Name = "lblExampleForPanel";
			this.lblExampleFor.Size = new System.Drawing.Size(184, 40);
			this.lblExampleFor.TabIndex = 5;
			this.lblExampleFor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// pnlSearchCommandGlyph
			// 
			this.pnlSearchCommandGlyph.Location = new System.Drawing.Point(0, 12);
			this.pnlSearchCommandGlyph.Name = "pnlSearchCommandGlyph";
			this.pnlSearchCommandGlyph.Size = new System.Drawing.Size(40, 30);
			this.pnlSearchCommandGlyph.TabIndex = 3;
			this.pnlSearchCommandGlyph.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlSearchCommandGlyph_Paint);
			this.pnlSearchCommandGlyph.DoubleClick += new EventHandler(this.pnlSearchCommandGlyph_DoubleClick);
			// 
			// lblSearchIconText
			// 
			this.lblSearchIconText.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.lblSearchIconText.Location = new System.Drawing.Point(48, 8);
			this.lblSearchIconText.Name = "lblSearchIconText";
			this.lblSearchIconText.Size = new System.Drawing.Size(328, 40);
			this.lblSearchIconText.TabIndex = 4;
			this.lblSearchIconText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblSearchIconText.DoubleClick += new EventHandler(this.pnlSearchCommandGlyph_DoubleClick);
			// 
			// splitter1
			// 
			this.splitter1.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
			this.splitter1.Location = new System.Drawing.Point(240, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 390);
			this.splitter1.TabIndex = 1;
			this.splitter1.TabStop = false;
			// 
			// SearchExamplesForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(824, 390);
			this.CancelButton = this.btnExit;
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.MinimumSize = new System.Drawing.Size(652, 200);
			this.Name = "SearchExamplesForm";
			this.ShowInTaskbar = false;
			this.Text = "SearchExamples";
			this.pnlBaltieEditor.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
			
		}
		#endregion

		#endregion

		#region -------------------------------------------------------- Methods -- GUI Events --

		private void lblDescriptionPicture_Click(object sender, EventArgs e)
		{
			if (SearchFor != null)
				ApplicationManager.ShowHelp(SearchFor.HelpKeyword);
		}

		/// <summary>
		/// Assumes a valid selection, which holds while the button is visible. The form raises
		/// StopSearching and closes before the drag-drop starts. If the editor has a selection,
		/// only those glyphs are dragged; otherwise the whole fragment is dragged.
		/// </summary>
		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			ItemObject itemObject = codes[lblExamples.SelectedIndex];
			if (!itemObject.CanUse && MessageBox.Show(this, GetString("InsertExampleText"), GetString("InsertExampleCaption"),
			                                          MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
			{
				return;
			}
			OnStopSearching(e);
			Close();
			if (baltieEditorControl.SelectionStart != null)
				controller.StartDragDrop(baltieEditorControl.GetSelectedGlyphs());
			else
				controller.StartDragDrop(codes[lblExamples.SelectedIndex].IconCodeFragment);
		}

		public event EventHandler StopSearching
		{
			add { stopSearching += value; }
			remove { stopSearching -= value; }
		}

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			OnStopSearching(e);
			Close();
		}

		/// <summary>
		/// Rejects null values. The label and glyph panel refresh only when the command actually
		/// changes. The tooltip name is read from a clone set to design mode, so the stored command
		/// itself is not switched into design mode.
		/// </summary>
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(false)]
		public IconCommand SearchFor
		{
			get { return this.searchFor; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				if (this.searchFor != value)
				{
					this.searchFor = value;
					IconCommand c = value.Clone();
					c.DesignMode = true;
					lblSearchIconText.Text = c.ToolTipName;
					pnlSearchCommandGlyph.Invalidate();
				}
			}
		}

		/// <summary>
		/// Layout is suspended so the many visibility and text changes below produce a single
		/// layout pass. That pass runs pnlBaltieEditor_Layout with the final visibility states.
		/// </summary>
		private void lblExamples_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.lblExamples == null)
				return;

			SuspendLayout();
			pnlBaltieEditor.SuspendLayout();

			if (lblExamples.SelectedIndex > -1 && lblExamples.SelectedIndex < codes.Count)
			{
				ItemObject itemObject = CurrentItemObject;

				// Chooses what to show: a whole icon code if present, otherwise its method list,
				// otherwise an empty provider. A clone is loaded so the editor does not share
				// objects with the stored fragment.
				if (itemObject.IconCodeFragment.IconCode != null)
				{
					baltieEditorControl.LoadCode(IconCodeGlyphCodeProvider.CreateProvider(
						(IconCode)itemObject.IconCodeFragment.IconCode.Clone(), true));
				}
				else if (itemObject.IconCodeFragment.Methods.Count != 0)
				{
					baltieEditorControl.LoadCode(IconMethodsGlyphCodeProvider.CreateProvider(
						(IconMethod[])itemObject.IconCodeFragment.Methods.ToArray(typeof(IconMethod)), true));
				}
				else
				{
					baltieEditorControl.LoadCode(NullGlyphCodeProvider.Instance);
				}
				baltieEditorControl.IsReadOnly = true;

				lblMessage.Visible = false;
				lblDescription.Visible = (itemObject.Description != null && itemObject.Description.Length != 0);
				llDidYouFindMistake.Visible = true;
				baltieEditorControl.Visible = true;
				btnCopy.Visible = true;
				lblDescription.Text = itemObject.Description;
				lblExampleFor.Text = GetExampleForTemplateString(itemObject.IconCodeFragment);
				lblExampleFor.Visible = true;

				if (itemObject.ImagePreviewBitmap != null)
				{
					// The PictureBox gets its own copy of the image, so the cached bitmap in the
					// item object stays separate from the one being displayed.
					lblDescriptionPicture.Image = (Bitmap)itemObject.ImagePreviewBitmap.Clone();
					lblDescriptionPicture.Visible = true;
				}
				else
				{
					lblDescriptionPicture.Visible = false;
				}
			}
			else
			{
				llDidYouFindMistake.Visible = false;
				btnCopy.Visible = false;
				lblExampleFor.Visible = false;
			}
			pnlBaltieEditor.ResumeLayout(true);
			ResumeLayout();			
		}

		/// <summary>
		/// Replaces the known category names 2D, 3D and Console with their localized names and
		/// leaves other names unchanged. It then sorts the names and chooses the format key by
		/// count. For example, {"3D","2D"} becomes two localized names, sorted, formatted with
		/// "lblExampleFor.ArgCount2". The array is cloned first so the fragment's own array is not
		/// reordered.
		/// </summary>
		private string GetExampleForTemplateString(Data.IconCodeFragment f)
		{
			if (f.SupportedCategories == null)
				return string.Empty;
			string[] values = (string[])f.SupportedCategories.Clone();
			for (int i = 0; i < values.Length; i++)
			{
				switch (values[i])
				{
					case "2D":
						values[i] = TemplateManager.Category2DLocalized;
						break;
					case "3D":
						values[i] = TemplateManager.Category3DLocalized;
						break;
					case "Console":
						values[i] = TemplateManager.CategoryConsoleLocalized;
						break;
				}

			}
			Array.Sort(values);
			return GetString("lblExampleFor.ArgCount" + values.Length.ToString(CultureInfo.InvariantCulture), values);
		}

		/// <summary>
		/// Returns null when nothing is selected or the selection has no matching entry in codes.
		/// </summary>
		private ItemObject CurrentItemObject
		{
			get
			{
				if (lblExamples.SelectedIndex > -1 && lblExamples.SelectedIndex < codes.Count)
					return codes[lblExamples.SelectedIndex];
				else
					return null;
			}
		}

		private void OnStopSearching(EventArgs e)
		{
			if (stopSearching != null)
				stopSearching(this, e);
		}

		private void btnStopSearching_Click(object sender, System.EventArgs e)
		{
			OnStopSearching(e);
		}

		/// <summary>
		/// Sets the row height to the small file icon's height plus 2. The row width is 36 plus the
		/// measured text width, and this width feeds AutoScrollMaximum, which the panel width
		/// calculations use.
		/// </summary>
		private void lblExamples_MeasureItem(object sender, MELMEREN.Windows.Forms.ListBoxMeasureItemEventArgs e)
		{
			e.ItemHeight = GraphicsTheme.AppFileIconSmall.Height + 2;
			e.ItemWidth = 36 + Utilities.GDIMeasureText(e.Graphics, lblExamples.Font, (string)lblExamples.Items[e.Index], Size.Empty, Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.NoPrefix | Utilities.DrawTextFlags.VerticalCenter | Utilities.DrawTextFlags.LeftAlign).Width;
		}

		/// <summary>
		/// Draws the icon 5 px in, then the text from 26 px in. Unusable examples are grayed except
		/// while selected, so the selection highlight stays readable.
		/// </summary>
		private void lblExamples_DrawItem(object sender, MELMEREN.Windows.Forms.ListBoxDrawItemEventArgs e)
		{
			e.DrawBackground();
			e.Graphics.DrawIcon(GraphicsTheme.AppFileIconSmall, e.Bounds.X + 5, e.Bounds.Y + 1);
			Rectangle rct = e.Bounds;
			rct.X += 26;
			rct.Width -= 26;
			Color color = e.ForeColor;
			if ((e.State & DrawItemState.Selected) != DrawItemState.Selected && !this.codes[e.Index].CanUse)
				color = SystemColors.GrayText;
			Utilities.GDIDrawText(e.Graphics, e.Font, (string)lblExamples.Items[e.Index], rct, color, Utilities.DrawTextFlags.SingleLine | Utilities.DrawTextFlags.NoPrefix | Utilities.DrawTextFlags.VerticalCenter | Utilities.DrawTextFlags.LeftAlign);
		}

		/// <summary>
		/// Returns the example keyword's file name without its extension, for example
		/// "dir/loop.xyz" gives "loop". It returns null when nothing valid is selected. The
		/// feedback handlers put this name into their subject.
		/// </summary>
		private string CurrentExampleName
		{
			get
			{
				if (lblExamples.SelectedIndex < 0 || lblExamples.SelectedIndex >= this.codes.Count)
					return null;
				else
					return Path.GetFileNameWithoutExtension(codes[lblExamples.SelectedIndex].Keyword);
			}
		}

		private void llGoToHelp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (this.SearchFor != null)
				ApplicationManager.ShowHelp(SearchFor.HelpKeyword);
		}

		/// <summary>
		/// Opens the feedback dialog with the subject "Help-&lt;culture&gt;:&lt;example&gt;" and
		/// the kind character 'I'. The two related handlers below differ only in that character.
		/// </summary>
		private void llWhasThisInformationUseful_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			IErrorReportingService service = (IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)];
			if (service != null)
				service.ShowFeedback("Help-" + LocalizationManager.CurrentUICulture.Name  + ":" + CurrentExampleName, string.Empty, 'I', false, false);
		}

		private void llDoYouHaveSuggestion_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			IErrorReportingService service = (IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)];
			if (service != null)
				service.ShowFeedback("Help-" + LocalizationManager.CurrentUICulture.Name + ":" + CurrentExampleName, string.Empty, 'S', false, false);
		}

		/// <summary>
		/// Stacks the description text and picture along the bottom of the panel and gives the
		/// editor the height that remains. For example, with a panel 304 high, a 100x60 image at
		/// 1.3 scale plus padding becomes 135x88. With a description 40 high, the bottom band is 88
		/// and the editor gets 216.
		/// </summary>
		private void pnlBaltieEditor_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
		{
			int totalH = pnlBaltieEditor.Height;
			if (this.lblDescription != null && this.lblDescription.Visible)
			{
				float f;
				if (lblDescriptionPicture.Visible && lblDescriptionPicture.Image != null)
				{
					lblDescriptionPicture.Padding = new Padding(5, 5, 0, 5);
					f = 1.3F;
					lblDescriptionPicture.SizeMode = PictureBoxSizeMode.Zoom;
					lblDescriptionPicture.Size = new Size((int)(lblDescriptionPicture.Image.Width * f) + lblDescriptionPicture.Padding.Horizontal, (int)(lblDescriptionPicture.Image.Height * f) + lblDescriptionPicture.Padding.Vertical);
				}
				else
				{
					lblDescriptionPicture.Size = Size.Empty;
				}

				int width = pnlBaltieEditor.Width;
				this.lblDescription.Width = width - lblDescriptionPicture.Width - 5;
				// Both the description and the picture are bottom-aligned to the taller of the
				// two. The description width leaves room for the picture plus a 5 px gap.
				this.lblDescription.Location = new Point(0, totalH - Math.Max((lblDescriptionPicture.Visible ? lblDescriptionPicture.Height : 0), lblDescription.Height));

				lblDescriptionPicture.Location = new Point(pnlBaltieEditor.Width - lblDescriptionPicture.Width, totalH - Math.Max(lblDescriptionPicture.Height, lblDescription.Height));
				totalH = totalH - Math.Max((lblDescriptionPicture.Visible ? lblDescriptionPicture.Height : 0), lblDescription.Height);
			}

			if (this.baltieEditorControl != null && this.baltieEditorControl.Visible)
			{
				this.baltieEditorControl.Location = new Point(0, 0);
				this.baltieEditorControl.Size = new Size(pnlBaltieEditor.Width, totalH);
			}
		}

		private void llDidYouFindMistake_Click(object sender, System.EventArgs e)
		{
			IErrorReportingService service = (IErrorReportingService)XServiceManager.Services[typeof(IErrorReportingService)];
			if (service != null)
				service.ShowFeedback("Help-" + LocalizationManager.CurrentUICulture.Name + ":" + CurrentExampleName, string.Empty, 'E', false, false);
		}

		/// <summary>
		/// Paints a design-mode glyph of a clone of the searched command, rounded at both ends. The
		/// editor's font is used for the text. A whitespace command gets a black background first.
		/// </summary>
		private void pnlSearchCommandGlyph_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (this.searchFor != null && this.baltieEditorControl != null)
			{
				Glyph glyph = Baltie4.Editor.Glyphs.Data.GlyphFactory.CreateInstance(searchFor.Clone());
				glyph.DesignMode = true;
				DrawGlyphEventArgs e2 = new DrawGlyphEventArgs(e.Graphics, glyph, baltieEditorControl.Font, 0, 0);
				e2.State |= DrawGlyphState.DrawRightRound;
				e2.State |= DrawGlyphState.DrawLeftRound;

				if (glyph.IconCommand is WhitespaceCommand)
				{
					e.Graphics.FillRectangle(Brushes.Black, e.ClipRectangle);
				}

				glyph.FirePaint(e2);
			}
		}

		/// <summary>
		/// Opens help for the searched command with the main application form as owner. The panel
		/// and the label next to it both use this handler.
		/// </summary>
		private void pnlSearchCommandGlyph_DoubleClick(object sender, System.EventArgs e)
		{
			if (this.searchFor != null)
			{
				ApplicationManager.ShowHelp(searchFor.HelpKeyword, ApplicationManager.ApplicationMainForm);
			}
		}
		#endregion

		#region Multithread safe Methods
		/// <summary>
		/// These delegates let BeginInvoke re-post the search callbacks, together with their
		/// arguments, to the UI thread.
		/// </summary>
		private delegate void MethodInvoker1(double percentState);
		private delegate void MethodInvoker2(object obj1, object obj2);
		private delegate void MethodInvoker3(IconCodeFragment iconCodeFragment, string name, int occurences, 
		                                     string keyword, string description, byte[] preview);

		#endregion
	}
}
