/*
 * Shows predefined constants as glyphs, grouped into category tabs, and lets the user pick one by
 * clicking or dragging it. A static constructor builds one shared table that maps each category
 * name to design-mode glyphs made from the constant prototypes. When the form loads, tabs are
 * built from AvailableCategories. Selecting a tab sets CurrentCategory, which refills the grid
 * with glyphs filtered by CurrentTemplateCategory. A left click or the start of a drag closes the
 * form, and the caller then reads ConstantPrototype; a context menu offers help, copying a value
 * or type, and finding usages.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.Win32;
using System.Collections;
using System.Collections.Generic;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.IDE.Controls;
using Crownwood.DotNetMagic.Controls;
using MELMEREN.IDE.Services;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	[PersistFormKey("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedConstantForm")]
	public class PredefinedConstantForm : PersistForm
	{
		private GlyphTableControl glyphTableControl1;
		private FlatButton btnCreateConstant;
		/// <summary>
		/// Used both for the initial ClientSize width in the constructor and for the column count
		/// in InitCurrentCategory; changing it later does not resize the form.
		/// </summary>
		private int glyphsPerLine=15;
		private string currentCategory;
		/// <summary>
		/// "*" means every key of the shared table; any other value is a '|'-separated list of
		/// category names.
		/// </summary>
		private string availableCategories="*";
		private string currentTemplateCategory;
		/// <summary>
		/// Shared by all instances and filled once by the static constructor; keys are category
		/// names and values are List&lt;Glyph&gt;. InitCurrentCategory may add empty lists for
		/// unknown names.
		/// </summary>
		private static Hashtable hashtable=new Hashtable();
		/// <summary>
		/// Cell saved on a left click, so ConstantPrototype can still answer after the form closes,
		/// when the table's ContextCell may be null.
		/// </summary>
		private GlyphTableControl.CellInfo finalDragContextCell;
		private System.Windows.Forms.TabControl tabControl1;
		/// <summary>
		/// Category names in tab order; an index here matches the same index in
		/// tabControl1.TabPages.
		/// </summary>
		private string[] pages;
		private Crownwood.DotNetMagic.Controls.StatusBarControl statusBar1;
		private MELMEREN.IDE.Controls.MarkupStatusPanel sbpName;
		private MELMEREN.IDE.Controls.MarkupStatusPanel sbpValue;
		private System.Windows.Forms.MenuItem cmiHelp;
		private System.Windows.Forms.MenuItem cmiFindUsage;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem cmiCopyType;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ContextMenu cmHelp;

		/// <summary>
		/// Gets or set the number of glyphs per line that will be used to display the fields.
		/// </summary>
		[DefaultValue("15")]
		[Category("Appearance")]
		public int GlyphsPerLine
		{
			get
			{
				return glyphsPerLine;
			}
			set
			{
				glyphsPerLine=value;
			}
		}

		public void InitializeFromCommand(VariableCallCommand command)
		{
			// AvailableCategories must be set before CurrentCategory because the CurrentCategory
			// setter validates against it and throws ArgumentException for a category that is not
			// available.
			if(command==null)
				throw new ArgumentNullException("command");
			this.CurrentTemplateCategory=command.CurrentTemplateCategory;
			this.AvailableCategories=command.CurrentTemplate.ProjectTemplate.AvailableConstantCategories;
			this.CurrentCategory=command.CurrentTemplate.ProjectTemplate.DefaultCategoryName;

			// The first of the prototype's categories that is available overrides the default,
			// e.g. Category "Math|General" with available "General" selects "General".
			if(command.ConstantPrototype.Value!=null)
			{
				string[] categories=command.ConstantPrototype.Value.Category.Split('|');
				foreach(string category in categories)
				{
					if(IsAvailableCategory(category))
					{
						this.CurrentCategory=category;
						return;
					}
				}
			}
		}

		[DefaultValue("General")]
		[Category("Appearance")]
		public string CurrentCategory
		{
			get
			{
				return currentCategory;
			}
			set
			{
				if(value==null)
					throw new ArgumentNullException("value");
				// Assigning the current value again is a no-op, so no validation and no grid
				// refill happen.
				if(value!=currentCategory)
				{
					if(!this.IsAvailableCategory(value))
						throw new ArgumentException(value);
					this.currentCategory=value;
					// Before the handle exists the grid is filled later by OnLoad through
					// LoadCategories.
					if(this.IsHandleCreated)
						this.InitCurrentCategory();
				}
			}
		}

		public string CurrentTemplateCategory
		{
			get {return currentTemplateCategory;}
			set {currentTemplateCategory=value;}
		}

		[Category("Appearance")]
		[DefaultValue("*")]
		public string AvailableCategories
		{
			get
			{
				return availableCategories;
			}
			set
			{
				if(value==null)
					throw new ArgumentNullException("value");
				if(availableCategories!=value)
				{
					availableCategories=value;
					// Before the handle exists the tabs are built later by OnLoad.
					if(this.IsHandleCreated)
						this.LoadCategories();
				}
			}
		}

		public bool IsAvailableCategory(string value)
		{
			if(value==null || value.Length==0)
				throw new ArgumentNullException("value");
			// With "*" any non-empty name passes, even one that has no glyphs in the table.
			if(availableCategories=="*")
				return true;
			string[] availableStringCategories=availableCategories.Split('|');
			foreach(string category in availableStringCategories)
			{
				// Otherwise the name must be in the '|' list and also be a key of the shared
				// table, e.g. with "General|Colors", "Colors" passes only if some prototype
				// declares that category.
				if(value==category && hashtable.Contains(category))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Runs once, before the first use of the class; a prototype with Category "General|Math"
		/// gets two separate glyph instances, one in each list.
		/// </summary>
		static PredefinedConstantForm()
		{
			foreach(ConstantPrototypeManager.ConstantPrototype prototype in new ConstantPrototypeManagerEnumerable())
			{
				string[] categories=prototype.Category.Split('|');
				foreach(string category in categories)
				{
					if(!hashtable.Contains(category))
						hashtable.Add(category, new List<Glyph>());
					Glyph glyph=GlyphFactory.CreateInstance(new VariableCallCommand(prototype));
					glyph.DesignMode=true;
					((List<Glyph>)hashtable[category]).Add(glyph);
				}
			}
		}

		/// <summary>
		/// Both hooks end by closing the form. The DragStarted subscription is on the shared
		/// controller's engine, so Dispose removes it again.
		/// </summary>
		public PredefinedConstantForm(SimpleDragDropController simpleDragDropController):
			this()
		{
			if(simpleDragDropController==null)
				throw new ArgumentNullException("simpleDragDropController");
			this.glyphTableControl1.SimpleDragDropController=simpleDragDropController;
			this.glyphTableControl1.CellClicked+=new MouseEventHandler(glyphTableControl1_CellClicked);
			this.glyphTableControl1.SimpleDragDropController.Control.DragDropEngine.DragStarted+=new EventHandler(DragDropEngine_DragStarted);
		}

		protected PredefinedConstantForm()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The status bar is built here, not in InitializeComponent; sbpName and sbpValue show
			// the highlighted glyph's name and formatted value.
			statusBar1=new StatusBarControl();
			sbpName=new MarkupStatusPanel();
			sbpValue=new MarkupStatusPanel();
			sbpName.AutoSizing=StatusBarPanelAutoSize.Contents;
			sbpName.PanelBorder=PanelBorder.None;
			sbpName.BorderStyle=System.Windows.Forms.BorderStyle.None;
			sbpValue.AutoSizing=StatusBarPanelAutoSize.Contents;
			sbpValue.BorderStyle=System.Windows.Forms.BorderStyle.None;
			sbpValue.PanelBorder=PanelBorder.None;
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Style=Crownwood.DotNetMagic.Common.VisualStyle.Office2003;
			this.statusBar1.SizingGrip=false;
			this.statusBar1.StatusPanels.Add(sbpName);
			this.statusBar1.StatusPanels.Add(sbpValue);
			this.statusBar1.Size=new System.Drawing.Size(628, 22);
			this.statusBar1.TabIndex=3;
			this.statusBar1.Text="statusBar1";
			this.statusBar1.Dock=DockStyle.Bottom;
			this.Controls.Add(this.statusBar1);
			MenuExtender menuExtender=new MenuExtender();
			IMenuIconService iconService=(IMenuIconService)XServiceManager.Services.GetService(typeof(IMenuIconService));
			menuExtender.ImageList=iconService.Icons.ImageList;
			menuExtender.SetExtEnable(this.cmiHelp, true);
			menuExtender.SetExtEnable(this.cmiFindUsage, true);
			menuExtender.SetExtEnable(this.cmiCopyType, true);
			menuExtender.SetImageIndex(this.cmiHelp, iconService.Icons.GetImageIndex("Help.Help"));
			MnemonicGenerator.GenerateMnemonic(this.cmHelp);

			// availableCategories is still "*" here, so "General" passes validation whether or not
			// a prototype uses it.
			CurrentCategory="General";
			// Lets OnKeyDown see Escape even when a child control has focus.
			this.KeyPreview=true;
			// The width fits glyphsPerLine cells plus both borders, a vertical scroll bar and 22
			// pixels; e.g. cell width 40, border 2 and scroll bar 17 give 40*15+4+17+22=643. The
			// height is 100 plus ten grid rows.
			this.ClientSize=new System.Drawing.Size(glyphTableControl1.EditorGridWidth*glyphsPerLine+glyphTableControl1.BorderWidth*2+SystemInformation.VerticalScrollBarWidth+22, 100+glyphTableControl1.EditorGridHeight*10);
			this.btnCreateConstant.Image=FieldImageProvider.DemandImage("int", true, true, true);
			this.tabControl1.Font=XFontUtility.CreateFont(DefaultFont, FontStyle.Bold);
		}

		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);
			this.btnCreateConstant.ToolTip=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedContantForm.CreateNewConstant");

			this.cmiHelp.Text=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedConstantForm.cmiHelp.Text");
			this.cmiFindUsage.Text=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.FindUsage");
			this.cmiCopyType.Text=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.BaltieEditorControl.ContextMenu.CopyType");



			this.Text=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedConstantForm.Text");
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			if(e.KeyData==Keys.Escape)
				Close();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			LoadCategories();
			this.Activate();
		}

		private void LoadCategories()
		{
			this.tabControl1.SuspendLayout();
			if(availableCategories=="*")
			{
				// With "*" the tab order follows the Hashtable key order, which is not defined.
				pages=(string[])XCollectionUtility.ToArray(hashtable.Keys, typeof(string));
			}
			else
			{
				pages=availableCategories.Split('|');
			}
			foreach(string page in pages)
				this.tabControl1.TabPages.Add(new System.Windows.Forms.TabPage(LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.PredefinedConstantForm."+page)));
			// IndexOf gives -1 when the current category is not among the pages. The grid is then
			// filled explicitly by the call below, because setting the same category again through
			// the tab event is a no-op.
			this.tabControl1.SelectedIndex=((IList)pages).IndexOf(this.currentCategory);
			this.tabControl1.ResumeLayout();
			this.InitCurrentCategory();
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedIndex can be -1 when no tab is selected, so out-of-range indexes are
			// ignored.
			if(this.tabControl1.SelectedIndex>=0 && this.tabControl1.SelectedIndex<this.pages.Length)
				this.CurrentCategory=this.pages[this.tabControl1.SelectedIndex];
		}

		private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
		{
			// Owner drawing is required by TabDrawMode.OwnerDrawFixed; NOPREFIX keeps '&' in a
			// category name from being drawn as a mnemonic underline.
			Utilities.GDIDrawText(e.Graphics, e.Font, this.tabControl1.TabPages[e.Index].Text, e.Bounds, ForeColor, Color.Transparent,
				Utilities.DrawTextFlags.NOPREFIX|Utilities.DrawTextFlags.VCENTER|Utilities.DrawTextFlags.CENTER|Utilities.DrawTextFlags.SINGLELINE);
		}

		/// <summary>
		/// Gets the <see cref="ConstantPrototype"/> instance that the user dragged the cursor over, if any. This will return null if
		/// the user did not drag over any cell or over a blank cell.
		/// </summary>
		[Browsable(false)]
		public ConstantPrototypeManager.ConstantPrototype ConstantPrototype
		{
			get
			{
				// Prefers the live context cell and falls back to the cell saved on the last left
				// click.
				GlyphTableControl.CellInfo selectedCell=this.glyphTableControl1.ContextCell;
				if(selectedCell==null)
					selectedCell=this.finalDragContextCell;
				if(selectedCell==null || selectedCell.Glyph==null)
					return null;
				return ((VariableCallCommand)((VariableCallGlyph)selectedCell.Glyph).IconCommand).ConstantPrototype.Value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Unhooks from the shared drag engine so a disposed form no longer receives
				// DragStarted.
				this.glyphTableControl1.SimpleDragDropController.Control.DragDropEngine.DragStarted-=new EventHandler(DragDropEngine_DragStarted);
			}
			base.Dispose (disposing);
		}

		private void InitCurrentCategory()
		{
			List<Glyph> glyphsList=(List<Glyph>)hashtable[currentCategory];
			// An unknown category gets an empty list stored, so the grid shows no cells instead of
			// failing.
			if(glyphsList==null)
				hashtable[currentCategory]=glyphsList=new List<Glyph>();

			List<Glyph> list=new List<Glyph>();
			for(int i=0;i<glyphsList.Count;i++)
			{
				string[] templates=((VariableCallCommand)glyphsList[i].IconCommand).ConstantPrototype.Value.ConstraintTemplateCategory;
				// A glyph is kept when no template category is set or when its prototype has no
				// constraint list. Otherwise it is kept only if the list contains the current
				// template category: {"A","B"} is kept for "B" and dropped for "C", and an empty
				// array is always dropped.
				if(currentTemplateCategory==null || templates==null)
				{
					list.Add(glyphsList[i]);
				}
				else
				{
					for(int j=0;j<templates.Length;j++)
					{
						if(templates[j]==currentTemplateCategory)
						{
							list.Add(glyphsList[i]);
							break;
						}
					}
				}
			}
			
			this.glyphTableControl1.InitializeCells(list.ToArray(), this.glyphsPerLine);
		}
		#region Windows.Forms Designer generated code
		/// <summary>
		/// Required method for Designer support, don't modify the contents
		/// of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.glyphTableControl1 = new GlyphTableControl();
			this.btnCreateConstant = new MELMEREN.Windows.Forms.FlatButton();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.cmHelp = new System.Windows.Forms.ContextMenu();
			this.cmiHelp = new System.Windows.Forms.MenuItem();
			this.cmiCopyType = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.cmiFindUsage = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// glyphTableControl1
			// 
			this.glyphTableControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.glyphTableControl1.AutoDragDrop = false;
			this.glyphTableControl1.AutoScroll = true;
			this.glyphTableControl1.AutoSize = false;
			this.glyphTableControl1.BackColor = System.Drawing.Color.Black;
			this.glyphTableControl1.BitmapCaching = false;
			this.glyphTableControl1.BorderColor = System.Drawing.SystemColors.Control;
			this.glyphTableControl1.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Fixed3D;
			this.glyphTableControl1.ContextMenu = this.cmHelp;
			this.glyphTableControl1.HighlightCell = null;
			this.glyphTableControl1.IgnoreRightMouseButton = true;
			this.glyphTableControl1.IsMouseWheelEnhancedScrollingEnabled = true;
			this.glyphTableControl1.Location = new System.Drawing.Point(11, 8);
			this.glyphTableControl1.Name = "glyphTableControl1";
			this.glyphTableControl1.ReorderMode = false;
			this.glyphTableControl1.SimpleDragDropController = null;
			this.glyphTableControl1.Size = new System.Drawing.Size(606, 232);
			this.glyphTableControl1.TabIndex = 0;
			this.glyphTableControl1.VisualStyleEnabled = false;
			this.glyphTableControl1.HighlightCellChanged += new MELMEREN.Baltie4.Editor.GlyphTableControl.CellChangedHandler(this.glyphTableControl1_HighlightCellChanged);
			// 
			// cmHelp
			// 
			this.cmHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																																					this.cmiHelp,
																																					this.menuItem1,
																																					this.cmiCopyType,
																																					this.menuItem2,
																																					this.cmiFindUsage});
			// 
			// cmiHelp
			// 
			this.cmiHelp.Index = 0;
			this.cmiHelp.Shortcut = System.Windows.Forms.Shortcut.F1;
			this.cmiHelp.Text = "Help";
			this.cmiHelp.Click += new System.EventHandler(this.cmiHelp_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 3;
			this.menuItem2.Text = "-";
			// 
			// cmiCopyType
			// 
			this.cmiCopyType.Index = 2;
			this.cmiCopyType.Text = "Help";
			this.cmiCopyType.Click += new System.EventHandler(this.cmiCopyType_Click);
			// 
			// cmiFindUsage
			// 
			this.cmiFindUsage.Index = 4;
			this.cmiFindUsage.Text = "Help";
			this.cmiFindUsage.Shortcut = System.Windows.Forms.Shortcut.F6;
			this.cmiFindUsage.Click += new System.EventHandler(this.cmiFindUsage_Click);
			// 
			// btnCreateConstant
			// 
			this.btnCreateConstant.Anchor = ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left));
			this.btnCreateConstant.HelpKeyword=null;
			this.btnCreateConstant.Location = new System.Drawing.Point(16, 248);
			this.btnCreateConstant.Name = "btnCreateConstant";
			this.btnCreateConstant.Size = new System.Drawing.Size(40, 32);
			this.btnCreateConstant.TabIndex = 1;
			this.btnCreateConstant.Visible = false;
			this.btnCreateConstant.Click += new System.EventHandler(this.btnCreateConstant_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
			this.tabControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.tabControl1.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
			this.tabControl1.ItemSize = new System.Drawing.Size(58, 24);
			this.tabControl1.Location = new System.Drawing.Point(16, 224);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(588, 40);
			this.tabControl1.TabIndex = 2;
			this.tabControl1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl1_DrawItem);
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// PredefinedConstantForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(628, 287);
			this.Controls.Add(this.glyphTableControl1);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.btnCreateConstant);
			this.MaximizeBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(300, 200);
			this.Name = "PredefinedConstantForm";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion


		private void btnCreateConstant_Click(object sender, System.EventArgs e)
		{
			// Retry tells the caller that a new constant should be created instead of a predefined
			// one being picked; the button starts hidden.
			this.DialogResult=DialogResult.Retry;
			this.Close();
		}

		private void glyphTableControl1_CellClicked(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button selects; the cell is stored before closing so ConstantPrototype
			// still works after the table loses its context cell.
			if(e.Button==MouseButtons.Left)
			{
				this.DialogResult=DialogResult.OK;
				this.finalDragContextCell=this.glyphTableControl1.ContextCell;
				this.DragDropEngine_DragStarted(sender, e);
			}
		}

		private void DragDropEngine_DragStarted(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void glyphTableControl1_HighlightCellChanged(object sender, GlyphTableControl.CellChangedArgs e)
		{
			// An empty cell or no highlight clears both panels.
			if(glyphTableControl1.HighlightCell==null || glyphTableControl1.HighlightCell.Glyph==null)
			{
				this.sbpName.Text=null;
				this.sbpValue.Text=null;
			}
			else
			{
				VariableCallCommand command=(VariableCallCommand)glyphTableControl1.HighlightCell.Glyph.IconCommand;
				this.sbpName.Text=command.ToolTipName;
				// The formatted value is escaped so that markup characters in it show literally in
				// the markup panel.
				this.sbpValue.Text=MarkupStringPainterBase.EscapeString(command.ConstantPrototype.Value.CreateFormattedValue());
			}
		}

		private void cmiCopyType_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Acts on the right-clicked cell; an empty cell does nothing.
				if(glyphTableControl1.ContextCell!=null && glyphTableControl1.ContextCell.Glyph!=null)
				{
					Glyph glyph=glyphTableControl1.ContextCell.Glyph;
					VariableCallCommand command=glyph.IconCommand as VariableCallCommand;
					if(command!=null && command.ConstantPrototype!=null && command.ConstantPrototype.Value!=null)
					{
						bool isEvaluated;
						string val;
						ConstantPrototypeManager.ConstantPrototype.EvaluationErrorState errorState;
						command.ConstantPrototype.Value.GetStaticValue(out errorState, out val, out isEvaluated);
						// An empty or null static value copies nothing.
						if(val!=null && val.Length>0)
							ClipboardUtility.SetDataObject(val, true);
					}
					else if(command.Type!=null)
						ClipboardUtility.SetDataObject(command.Type, true);
				}
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Thread abort and interrupt exceptions are rethrown so thread shutdown is not
				// swallowed; any other error is shown in the handled-exception dialog.
				throw;
			}
			catch(System.Threading.ThreadInterruptedException)
			{
				throw;
			}
			catch(XThreadAbortException)
			{
				throw;
			}
			catch(Exception exc)
			{
				HandledExceptionForm.ShowHandledException(exc);
			}
		}

		private void cmiFindUsage_Click(object sender, System.EventArgs e)
		{
			if(glyphTableControl1.ContextCell!=null && glyphTableControl1.ContextCell.Glyph!=null)
			{
				// Uses the controller's clipboard engine and passes this form as the owner of the
				// search.
				SearchExamplesEngine see=new SearchExamplesEngine(glyphTableControl1.SimpleDragDropController.Control.ClipboardEngine);
				see.SearchFor(glyphTableControl1.ContextCell.Glyph.IconCommand, this);
			}		
		}

		private void cmiHelp_Click(object sender, System.EventArgs e)
		{
			if(glyphTableControl1.ContextCell!=null && glyphTableControl1.ContextCell.Glyph!=null)
				ApplicationManager.ShowHelp(glyphTableControl1.ContextCell.Glyph.IconCommand.HelpKeyword);
		}
	}
}
