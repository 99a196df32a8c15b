/*
 * A drop-down editor for choosing the color of a color command. Assigning ColorCommand loads its
 * color into a one-cell preview table and resets the expand choice. A palette button or the
 * "More..." dialog sends the color through SetChosenColor, which rebuilds the preview and switches
 * between Baltie-color and RGB mode. The host reads Color, BaltieColor and ExpandInfo after
 * OkClicked. The expand buttons store a choice in expand and then act like OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Baltie2D;
using MELMEREN.Baltie4;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Windows.Forms;

namespace MELMEREN.Baltie4.Editor
{
public class ColorChoiceControl : System.Windows.Forms.UserControl
{
	private System.ComponentModel.IContainer components;

	public event EventHandler Closed;
	protected void OnClosed( EventArgs e )
	{
		if ( Closed != null )
			Closed( this, e );
	}


	/// <summary>
	/// Setting the command reloads the whole view from it, so the host must assign it before
	/// showing the control.
	/// </summary>
	[DefaultValue(null), Browsable(false)]
	public AbstractColorCommand ColorCommand
	{
		get
		{
			return colorCommand; 
		}
		set
		{
			colorCommand = value; 
			LoadFromCommand();
		}
	}

	[Browsable(false),DefaultValue(null)]
	public ColorValue Color
	{
		get
		{
			return color; 
		}
		set
		{
			color = value; 
			// SetChosenColor overwrites the color field with a new ColorValue bound to the current
			// colorCommand, so the object assigned here is not the one kept.
			SetChosenColor(value.Value);
		}
	}

	/// <summary>
	/// Puts the command's color in the preview, copies the command's Baltie flag onto the preview
	/// glyph and clears any earlier expand choice. Expand buttons are shown only when the command
	/// is a concrete ColorCommand.
	/// </summary>
	void LoadFromCommand()
	{
		if (colorCommand != null)
		{
			SetChosenColor(colorCommand.Color.Value);
		}

		// This runs after SetChosenColor has rebuilt the table, so the command's own flag
		// overrides the flag derived from the default palette.
		if (colorCommand != null && chosenColorTableControl.GetGlyphAt(5, 5) is ColorGlyph colorGlyph)
		{
			colorGlyph.BaltieColor = colorCommand.BaltieColor;
		}

		this.expand = ExpandAs.NoExpand;
		if (!(colorCommand is ColorCommand)) 
		{
			HideExpandButtons();
			return	 ;
		}

		ShowExpandButtons();
	}

	protected override void OnVisibleChanged(EventArgs e)
	{
		base.OnVisibleChanged (e);

	}

	protected override void OnEnter(EventArgs e)
	{
		base.OnEnter (e);
	}

	/// <summary>
	/// Names are prefixed with the control's full type name, e.g. "btnMoreColors.Text" looks up
	/// "MELMEREN.Baltie4.Editor.ColorChoiceControl.btnMoreColors.Text".
	/// </summary>
	string GetString(string name)
	{
		return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.ColorChoiceControl." + name);
	}

	void LocalizeStrings()
	{
		btnBaltieColor.ToolTip =  GetString("btnBaltieColor.ToolTip");
		btnMoreColors.Text =  GetString("btnMoreColors.Text");
		btnRGBColor.ToolTip =  GetString("btnRGBColor.ToolTip");
		btnTrueColor.ToolTip =  GetString("btnTrueColor.ToolTip");
		rbBaltieColor.Text =  GetString("rbBaltieColor.Text");
		rbRGBColor.Text =  GetString("rbRGBColor.Text");
		gbColorType.Text =  GetString("gbColorType.Text");

		btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
		btnOK.ToolTip = ModalFormEditor.ToolTipOK;
	}

	ExpandAs expand = ExpandAs.NoExpand;
	public ColorChoiceControl()
	{
		InitializeComponent();
		SuspendLayout();
		// The resource service is optional; without it the OK and Cancel buttons stay without
		// images.
		MELMEREN.IDE.Services.IResourceService resSvc = (MELMEREN.IDE.Services.IResourceService) MELMEREN.XUtility.XServiceManager.Services.GetService(typeof(MELMEREN.IDE.Services.IResourceService));
		if (resSvc != null)
		{
			this.btnCancel.Image = (Image)resSvc.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
			this.btnOK.Image = (Image)resSvc.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
		}

		// The preview table is built here rather than in InitializeComponent. It is docked into
		// the small inner panel and has dragging, reordering and highlighting turned off.
		chosenColorTableControl = new GlyphTableControl();
		chosenColorTableControl.ReorderMode = false;
		chosenColorTableControl.ShowTooltip = true;
		chosenColorTableControl.CellHighlighting = false;
		chosenColorTableControl.Dock = DockStyle.Fill;
		chosenColorTableControl.AutoDragDrop = false;
		chosenColorTableControl.AutoSize = false;
		chosenColorTableControl.BitmapCaching = false;
		chosenColorTableControl.AllowDrop = false;
		chosenColorTableControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.None;
		chosenColorTableControl.Cursor = Cursors.Default;
		chosenColorTableControl.OnlyDefaultCursor = true;
		chosenColorTableControl.BackColor = this.BackColor;
		
		
		
		
		
		chosenColorTableControlInner.Controls.Add(chosenColorTableControl);

		// One 30x30 button per palette color, laid out in a row: the button at index 2 sits at x =
		// 3 + 2*30 = 63. Tag holds the index, which the click handler parses back.
		btnsBaltieColors = new SetBaltie3DsColorsControl.ColorFlatButton[Baltie2DArea.BaltieColors.Count];
		for (int i = 0; i <  Baltie2DArea.BaltieColors.Count; i++)
		{
			btnsBaltieColors[i] = new SetBaltie3DsColorsControl.ColorFlatButton();
			btnsBaltieColors[i].Anchor =  AnchorStyles.Top | AnchorStyles.Left;
			btnsBaltieColors[i].Cursor = Cursors.Hand;
			btnsBaltieColors[i].Location = new System.Drawing.Point(3 + i*30, 3);
			btnsBaltieColors[i].Name = "btnsBaltieColors" + i.ToString();
			btnsBaltieColors[i].Size = new System.Drawing.Size(30, 30);
			btnsBaltieColors[i].TabIndex = i;
			btnsBaltieColors[i].Tag = i;
			btnsBaltieColors[i].BackColor = (Color)Baltie2DArea.BaltieColors[i];
			btnsBaltieColors[i].Click += new EventHandler(btnsBaltieColors_Click);
			this.Controls.Add(btnsBaltieColors[i]);
		}

		btnBaltieColor.Image = GetButtonImage(232);
		btnRGBColor.Image = GetButtonImage(235);
		btnTrueColor.Image = GetButtonImage(234);

		ResumeLayout();

		LocalizeStrings();
	}

	void HideExpandButtons()
	{
		btnBaltieColor.Visible = false;
		btnRGBColor.Visible = false;
		btnTrueColor.Visible = false;
	}

	void ShowExpandButtons()
	{
		btnBaltieColor.Visible = true;		
		btnRGBColor.Visible = true;
		btnTrueColor.Visible = true;
	}

	/// <summary>
	/// Makes a blank bitmap the size of the theme's image list and draws that list entry unscaled
	/// into it. A negative index leaves the bitmap empty.
	/// </summary>
	private Image GetButtonImage(int index)
	{
		Bitmap image = new Bitmap(GraphicsTheme.ImageList.ImageSize.Width,
			GraphicsTheme.ImageList.ImageSize.Height);

		Graphics g = Graphics.FromImage(image);
		try
		{
			if (index >= 0)
				g.DrawImageUnscaled(GraphicsTheme.ImageList.Images[index], 0, 0);
		}
		finally
		{
			g.Dispose();
		}

		return image;
	}

	protected override void Dispose(bool disposing)
	{
		if( disposing && components != null )
			components.Dispose();
		base.Dispose( disposing );
	}

	void InitializeComponent()
	{
		this.gbColorType = new System.Windows.Forms.GroupBox();
		this.rbBaltieColor = new System.Windows.Forms.RadioButton();
		this.rbRGBColor = new System.Windows.Forms.RadioButton();
		this.chosenColorTableControlInner = new System.Windows.Forms.Panel();
		this.btnBaltieColor = new MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton();
		this.btnMoreColors = new System.Windows.Forms.Button();
		this.btnRGBColor = new MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton();
		this.btnTrueColor = new MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton();
		this.btnOK = new MELMEREN.Windows.Forms.FlatButton();
		this.btnCancel = new MELMEREN.Windows.Forms.FlatButton();
		this.SuspendLayout();
		
		this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btnCancel.Location = new System.Drawing.Point(375, 70);
		this.btnCancel.Name = "btnCancel";
		this.btnCancel.Size = new System.Drawing.Size(32, 24);
		this.btnCancel.TabIndex = 2;
		this.btnCancel.Click += new EventHandler(btnCancel_Click);
		
		this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		this.btnOK.Location = new System.Drawing.Point(340, 70);
		this.btnOK.Name = "btnOK";
		this.btnOK.Size = new System.Drawing.Size(32, 24);
		this.btnOK.TabIndex = 3;
		this.btnOK.Click += new EventHandler(btnOK_Click);

		
		this.rbBaltieColor.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		this.rbBaltieColor.Location = new System.Drawing.Point(5, 15);
		this.rbBaltieColor.Name = "rbBaltieColor";
		this.rbBaltieColor.Size = new System.Drawing.Size(140, 20);
		this.rbBaltieColor.TabIndex = 5;
		this.rbBaltieColor.Text = "Balties color";
		this.rbBaltieColor.Checked = true;
		this.rbBaltieColor.CheckedChanged += new EventHandler(rbBaltieColor_CheckedChanged);
		
		this.rbRGBColor.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		this.rbRGBColor.Location = new System.Drawing.Point(5, 40);
		this.rbRGBColor.Name = "rbRGBColor";
		this.rbRGBColor.Size = new System.Drawing.Size(140, 20);
		this.rbRGBColor.TabIndex = 5;
		this.rbRGBColor.Text = "Balties color";
		this.rbRGBColor.Checked = false;
		this.rbRGBColor.CheckedChanged += new EventHandler(rbRGBColor_CheckedChanged);

		this.gbColorType.Controls.Add(this.rbBaltieColor);
		this.gbColorType.Controls.Add(this.rbRGBColor);
		this.gbColorType.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		this.gbColorType.Location = new System.Drawing.Point(60, 35);
		this.gbColorType.Name = "gbColorType";
		this.gbColorType.Size = new System.Drawing.Size(150, 70);
		this.gbColorType.TabIndex = 4;
		this.gbColorType.Text = "Color type";
		
		this.btnBaltieColor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.btnBaltieColor.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnBaltieColor.Focusable = false;
		this.btnBaltieColor.HelpKeyword = null;
		this.btnBaltieColor.Location = new System.Drawing.Point(5, 70);
		this.btnBaltieColor.Name = "btnBaltieColor";
		this.btnBaltieColor.Size = new System.Drawing.Size(39, 29);
		this.btnBaltieColor.TabIndex = 5;
		this.btnBaltieColor.Text = "Baltie color";
		this.btnBaltieColor.Click += new EventHandler(btnBaltieColor_Click);
		
		this.btnRGBColor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.btnRGBColor.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnRGBColor.Focusable = false;
		this.btnRGBColor.HelpKeyword = null;
		this.btnRGBColor.Location = new System.Drawing.Point(50, 70);
		this.btnRGBColor.Name = "btnRGBColor";
		this.btnRGBColor.Size = new System.Drawing.Size(39, 29);
		this.btnRGBColor.TabIndex = 5;
		this.btnRGBColor.Text = "RGB color";
		this.btnRGBColor.Click += new EventHandler(btnRGBColor_Click);
		
		this.btnTrueColor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
		this.btnTrueColor.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnTrueColor.Focusable = false;
		this.btnTrueColor.HelpKeyword = null;
		this.btnTrueColor.Location = new System.Drawing.Point(95, 70);
		this.btnTrueColor.Name = "btnTrueColor";
		this.btnTrueColor.Size = new System.Drawing.Size(39, 29);
		this.btnTrueColor.TabIndex = 5;
		this.btnTrueColor.Text = "Baltie color";
		this.btnTrueColor.Click += new EventHandler(btnTrueColor_Click);

		
		this.btnMoreColors.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		this.btnMoreColors.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.btnMoreColors.Location = new System.Drawing.Point(0, 70);
		this.btnMoreColors.Name = "btnMoreColors";
		this.btnMoreColors.Size = new System.Drawing.Size(55, 30);
		this.btnMoreColors.TabIndex = 5;
		this.btnMoreColors.Text = "More...";
		this.btnMoreColors.Click += new EventHandler(btnMoreColors_Click);

		this.chosenColorTableControlInner.Anchor = AnchorStyles.Top | AnchorStyles.Left;
		this.chosenColorTableControlInner.Location = new System.Drawing.Point(5, 35);
		this.chosenColorTableControlInner.Name = "chosenColorTableControlInner";
		this.chosenColorTableControlInner.Size = new System.Drawing.Size(40, 30);
		this.chosenColorTableControlInner.TabIndex = 4;

		// 
		// ColorChooseControl
		// 
		this.Controls.Add(this.btnTrueColor);
		this.Controls.Add(this.btnBaltieColor);
		this.Controls.Add(this.btnRGBColor);
		this.Controls.Add(this.btnMoreColors);
		this.Controls.Add(this.gbColorType);
		this.Controls.Add(this.chosenColorTableControlInner);
		this.Controls.Add(this.btnOK);
		this.Controls.Add(this.btnCancel);
		this.Dock = System.Windows.Forms.DockStyle.Fill;
		this.Name = "ColorChooseControl";
		this.Size = new System.Drawing.Size(420, 160);
		this.ResumeLayout(false);
	}

	private System.Windows.Forms.Button btnMoreColors;
	/// <summary>
	/// Holds the preview glyph, which every handler reads at point (5, 5).
	/// </summary>
	private GlyphTableControl chosenColorTableControl;
	private System.Windows.Forms.Panel chosenColorTableControlInner;
	private System.Windows.Forms.GroupBox gbColorType;
	private System.Windows.Forms.RadioButton rbBaltieColor;
	private System.Windows.Forms.RadioButton rbRGBColor;
	private MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton btnBaltieColor;
	private MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton btnRGBColor;
	private MELMEREN.Baltie4.Editor.Glyphs.Design.EditorButton btnTrueColor;
	private MELMEREN.Baltie4.IconCode.ColorValue color;
	private MELMEREN.Baltie4.IconCode.AbstractColorCommand colorCommand;
	private MELMEREN.Windows.Forms.FlatButton btnOK;
	private MELMEREN.Windows.Forms.FlatButton btnCancel;
	private MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.ColorFlatButton[] btnsBaltieColors;

	public event EventHandler OkClicked;
	public event EventHandler CancelClicked;
	protected void OnOkClicked(EventArgs e)
	{
		if (OkClicked != null)
			OkClicked(this, e);
	}
	protected void OnCancelClicked(EventArgs e)
	{
		if (CancelClicked != null)
			CancelClicked(this, e);
	}

	/// <summary>
	/// OK only raises OkClicked; the subscriber reads the chosen values from the control's
	/// properties.
	/// </summary>
	void btnOK_Click(object sender, EventArgs e)
	{
		OnOkClicked(e);
	}

	void btnCancel_Click(object sender, EventArgs e)
	{
		OnCancelClicked(e);
	}

	/// <summary>
	/// Builds a fresh ColorCommand for the color, fills the preview table from it and enables or
	/// disables the Baltie choices. A color outside the default palette forces RGB mode and
	/// disables the Baltie radio button and expand button. A palette color re-enables both.
	/// </summary>
	void SetChosenColor(Color color)
	{
		this.color = new ColorValue(colorCommand, color);
		ColorCommand cmd = new ColorCommand(color);

		chosenColorTableControl.InitializeCells(Glyphs.Data.GlyphFactory.CreateInstance(cmd));
		ColorGlyph glyph = chosenColorTableControl.GetGlyphAt(5, 5) as ColorGlyph;
		glyph.ColorCommand.Color.Value = color;
		glyph.DesignMode = false;
		if (!BaltieColors.IsDefaultBaltieColor(color))
		{
			// Changing the radio buttons raises their CheckedChanged handlers, which also set the
			// preview flag and repaint.
			if (rbBaltieColor.Checked)
			{
				rbBaltieColor.Checked = false;
				rbRGBColor.Checked = true;
			}

			glyph.BaltieColor = false;
			rbBaltieColor.Enabled = false;
			btnBaltieColor.Enabled = false;
		} 
		else
		{
			glyph.BaltieColor = true;
			rbBaltieColor.Enabled = true;
			btnBaltieColor.Enabled = true;
		}


		chosenColorTableControl.Refresh();
	}

	/// <summary>
	/// Static, so custom colors picked in the dialog are shared by every instance for the life of
	/// the process.
	/// </summary>
	static int[] customColors;
	public static int[] CustomColors
	{
		get
		{
			// Filled lazily from the console colors, packed as 0x00BBGGRR, the layout
			// ColorDialog.CustomColors uses. For example, R=255, G=128, B=0 gives 255 | (128 << 8)
			// = 0x80FF.
			if (customColors == null)
			{
				Color[] colors = XColorUtility.ConsoleColors;


				customColors = new int[colors.Length];
				for (int i = colors.Length - 1; i >= 0; i--)
				{
					Color c = colors[i];
					customColors[i] = c.R | (c.G << 8) | (c.B << 16);
				}
			}
			return customColors;
		}
		set
		{
			customColors = value;
		}
	}
	/// <summary>
	/// Auto-hide of the parent editor is suspended while the modal dialog is open and restored
	/// afterwards. This assumes the parent is a ColorChoiceEditor.
	/// </summary>
	private void btnMoreColors_Click(object sender, EventArgs e)
	{
		using (ColorDialog d = new ColorDialog())
		{
			(this.Parent as ColorChoiceEditor).SuspendAutoHide = true;
			d.AnyColor = true;
			d.ShowHelp = false;
			d.SolidColorOnly = true;
			d.Color = this.Color.Value;


			d.CustomColors = CustomColors;


			if (d.ShowDialog() == DialogResult.OK)
			{
				// Kept so the next dialog opens with the custom colors the user just edited.
				customColors = d.CustomColors;

				SetChosenColor(d.Color);
				rbBaltieColor.Checked = false;
				rbRGBColor.Checked = true;
				// A color from the dialog is always treated as RGB, on the command as well as on
				// the preview glyph.
				ColorCommand.BaltieColor = false;
				ColorGlyph glyph = chosenColorTableControl.GetGlyphAt(5, 5) as ColorGlyph;
				glyph.BaltieColor = false;
				chosenColorTableControl.Refresh();
			}
			(this.Parent as ColorChoiceEditor).SuspendAutoHide = false;
		}
	}

	/// <summary>
	/// Each expand button records its kind of expansion and then behaves exactly like OK.
	/// </summary>
	private void btnTrueColor_Click(object sender, EventArgs e)
	{
		expand = ExpandAs.TrueColor;
		this.btnOK_Click(sender, e);
	}

	private void btnRGBColor_Click(object sender, EventArgs e)
	{
		expand = ExpandAs.RGB;
		this.btnOK_Click(sender, e);
	}

	private void btnBaltieColor_Click(object sender, EventArgs e)
	{
		expand = ExpandAs.BaltieColor;
		this.btnOK_Click(sender, e);
	}

	public enum ExpandAs
	{
		RGB,
		TrueColor,
		BaltieColor,
		NoExpand
	}

	/// <summary>
	/// Both radio handlers only change the preview glyph's flag and repaint. They do not touch the
	/// command.
	/// </summary>
	private void rbRGBColor_CheckedChanged(object sender, EventArgs e)
	{
		ColorGlyph glyph = chosenColorTableControl.GetGlyphAt(5, 5) as ColorGlyph;
		glyph.BaltieColor = false;
		chosenColorTableControl.Refresh();
	
	}

	private void rbBaltieColor_CheckedChanged(object sender, EventArgs e)
	{
		ColorGlyph glyph = chosenColorTableControl.GetGlyphAt(5, 5) as ColorGlyph;
		glyph.BaltieColor = true;
		chosenColorTableControl.Refresh();
	}

	/// <summary>
	/// Sets both radio buttons explicitly, so either mode can be forced from outside.
	/// </summary>
	public bool BaltieColor
	{
		get 
		{
			return rbBaltieColor.Checked;
		} 
		set 
		{
			rbBaltieColor.Checked = value;
			rbRGBColor.Checked = !value;
		}
	}

	/// <summary>
	/// The button's Tag is parsed back into the palette index. Palette colors always end in Baltie
	/// mode.
	/// </summary>
	private void btnsBaltieColors_Click(object sender, EventArgs e)
	{
		Control control = (sender as Control);

		int index;
		if (int.TryParse(control.Tag.ToString(), out index))
		{
			SetChosenColor((Color)Baltie2DArea.BaltieColors[index]);
		}
		this.rbBaltieColor.Checked = true;
		this.rbRGBColor.Checked = false;

	}

	SimpleDragDropController simpleDragDropController;

	[Browsable(false)]
	public SimpleDragDropController SimpleDragDropController { get => simpleDragDropController; set => simpleDragDropController = value; }

	BaltieEditorControl baltieEditorControl;
	public BaltieEditorControl Editor 
	{ 
		get => baltieEditorControl; 
		set => baltieEditorControl = value; 
	}

	/// <summary>
	/// Stays NoExpand until an expand button is clicked after the last LoadFromCommand.
	/// </summary>
	public ExpandAs ExpandInfo { get => expand; }
}
}
