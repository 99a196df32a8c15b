/*
 * Hosts a settings page that edits a working BaltieEditorControlSettings object and shows a
 * read-only preview editor registered with it. The constructor builds the preview and registers it
 * with the settings object. OnLoad fills the preview with a sample icon program and selects a
 * bracket range. OnReset copies the persisted defaults into the working settings and then onto the
 * controls. Each checkbox and zoom handler marks the page dirty and, unless a reset is running,
 * writes one value into the working settings. OnCommit copies the working settings back to the
 * persisted defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;

using MELMEREN.IDE.Services;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.Baltie4.IconCode;
using static MELMEREN.SourceCode.UserData.DataObject;
using MELMEREN.IDE.Controls;

namespace MELMEREN.Baltie4.Editor.Glyphs.Data
{
	/// <summary>
	/// Summary description for BaltieEditorControlSettingsPage.
	/// </summary>
	public class BaltieEditorControlSettingsPage : SettingsPageControl
	{
		private System.Windows.Forms.GroupBox gbColors;
		
		/// <summary>
		/// Created in the constructor rather than in InitializeComponent, and placed inside
		/// gbPreview once its properties are set.
		/// </summary>
		private BaltieEditorControl baltieEditorControl;
		private System.Windows.Forms.ListBox lbStyles;
		private System.Windows.Forms.Label lblForeColor;
		private System.Windows.Forms.Label lblBackColor;
		private MELMEREN.Windows.Forms.ColorPickerControl cpcForeColor;
		private MELMEREN.Windows.Forms.ColorPickerControl cpcBackColor;
		private System.Windows.Forms.GroupBox gbPreview;
		private System.Windows.Forms.CheckBox cbShowLineNumbers;
		private System.Windows.Forms.CheckBox cbStickCommands;
		private System.Windows.Forms.CheckBox cbColoringParenthesises;
		private System.Windows.Forms.CheckBox cbBlockSelecting;
		private System.Windows.Forms.CheckBox cbEditAfterEditing;
		private System.Windows.Forms.CheckBox cbAlwaysShowCharacterIndicies;
		private System.Windows.Forms.CheckBox cbSmallFontsInIdentifiers;
		private System.Windows.Forms.Label lblZoom;
		private System.Windows.Forms.NumericUpDown nudZoom;
		private System.Windows.Forms.Label lblPercentage;
		private System.Windows.Forms.CheckBox cbShowAdvancedMembers;
		private System.Windows.Forms.CheckBox cbDoNotShowGraphicCursor;

		/// <summary>
		/// Re-reads every visible caption from localization, using the same control-name keys that
		/// GetString prefixes with the class path.
		/// </summary>
		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);

			this.gbColors.Text = GetString("gbColors.Text");
			this.gbPreview.Text = GetString("gbPreview.Text");
			cbShowLineNumbers.Text = GetString("cbShowLineNumbers.Text");
			lblBackColor.Text = GetString("lblBackColor.Text");
			lblForeColor.Text = GetString("lblForeColor.Text");
			cbColoringParenthesises.Text = GetString("cbColoringParenthesises.Text");
			cbStickCommands.Text = GetString("cbStickCommands.Text");
			cbBlockSelecting.Text = GetString("cbBlockSelecting.Text");
			cbAlwaysShowCharacterIndicies.Text = GetString("cbAlwaysShowCharacterIndicies.Text");
			cbEditAfterEditing.Text = GetString("cbEditAfterEditing.Text");
			cbShowAdvancedMembers.Text = GetString("cbShowAdvancedMembers.Text");
			lblPercentage.Text = GetString("lblPercentage.Text");
			lblZoom.Text = GetString("lblZoom.Text");
			cbSmallFontsInIdentifiers.Text = GetString("cbSmallFontsInIdentifiers.Text");
			cbDoNotShowGraphicCursor.Text = GetString("cbDoNotShowGraphicCursor.Text");
		}

		/// <summary>
		/// Builds a sample program for the preview: literals, a comment, a method call, four Go
		/// commands, a variable call and nested brackets.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			IconCode.IconCode iconCode = new IconCode.IconCode(null);
			iconCode.Icons.Add(new LiteralCommand("string", LiteralType.StringLiteral, LiteralType.StringLiteral));
			iconCode.Icons.Add(new LiteralCommand("3.14", LiteralType.FloatLiteral, LiteralType.FloatLiteral));
			iconCode.Icons.Add(new LiteralCommand("1f", LiteralType.FloatLiteral, LiteralType.FloatLiteral));
			iconCode.Icons.Add(new LiteralCommand("1", LiteralType.Integer, LiteralType.Integer));
			iconCode.Icons.Add(new EndOfLineCommand());
			iconCode.Icons.Add(new TextCommentCommand("text"));
			iconCode.Icons.Add(new LineCommentCommand());
			iconCode.Icons.Add(new SourceCodeMethodCallCommand("Text"));
			iconCode.Icons.Add(new EndOfLineCommand());

			CharacterCollection baltieCharacters = new CharacterCollection(iconCode);
			// Each of the four Go commands gets its own new character, which is also added to
			// baltieCharacters so the command has a character to refer to.
			for(int i = 0; i < 4; ++i)
			{
				BaltieGoCommand command;
				iconCode.Icons.Add(command=new BaltieGoCommand());
				AbstractCharacter character = new Baltie3DCharacter(null, null, null);
				baltieCharacters.Add(character);
				command.Character = character;
			}

			iconCode.Icons.Add(new VariableCallCommand("args", "int"));
			iconCode.Icons.Add(new EndOfLineCommand());
			// Opens three braces, one round bracket and one square bracket, then closes them in
			// reverse order so the nesting balances. firstCommand is the outermost brace and
			// lastCommand is the innermost opening bracket.
			iconCode.Icons.Add(firstCommand = new BraceCommand(IconDirection.In));
			iconCode.Icons.Add(new BraceCommand(IconDirection.In));
			iconCode.Icons.Add(new BraceCommand(IconDirection.In));
			iconCode.Icons.Add(new RoundBracketCommand(IconDirection.In));
			iconCode.Icons.Add(lastCommand = new SquareBracketCommand(IconDirection.In));
			iconCode.Icons.Add(new SquareBracketCommand(IconDirection.Out));
			iconCode.Icons.Add(new RoundBracketCommand(IconDirection.Out));
			iconCode.Icons.Add(new BraceCommand(IconDirection.Out));
			iconCode.Icons.Add(new BraceCommand(IconDirection.Out));
			iconCode.Icons.Add(new BraceCommand(IconDirection.Out));

			// The cast assumes the provider's top-level region is an IconCodeRowRegion; any other
			// type throws InvalidCastException. Syntax-error display is turned off for the
			// preview.
			this.baltieEditorControl.LoadCode(IconCodeGlyphCodeProvider.CreateProvider(iconCode, true));
			((IconCodeRowRegion)this.baltieEditorControl.CodeProvider.TopLevelRegion).ShowSyntaxErrors = false;
			this.ForceSelectParenthesis();
		}

		/// <summary>
		/// Selects from the outer opening brace to the inner opening square bracket. firstCommand
		/// and lastCommand are assigned only in OnLoad, so this must run after OnLoad.
		/// </summary>
		private void ForceSelectParenthesis()
		{
			this.baltieEditorControl.SetSelection(this.baltieEditorControl.CommandToGlyph(this.firstCommand), this.baltieEditorControl.CommandToGlyph(this.lastCommand), true);
		}

		public BaltieEditorControlSettingsPage()
		{
			InitializeComponent();

			#region Preview editor configuration

			// The property assignments sit between BeginMassiveUpdate and EndUpdate. The preview
			// is read-only and has no command manager.
			baltieEditorControl = new BaltieEditorControl();
			baltieEditorControl.BeginMassiveUpdate();
			this.baltieEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.baltieEditorControl.AutoHideScrollBars = true;
			this.baltieEditorControl.AutoHighlight = true;
			this.baltieEditorControl.AutoIndent = true;
			this.baltieEditorControl.IsReadOnly = true;
			this.baltieEditorControl.AutoScroll = true;
			this.baltieEditorControl.FakeRow = 0;
			this.baltieEditorControl.FakeMarginWidth = 0;
			this.baltieEditorControl.Font = XFontUtility.CreateFont("Tahoma", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 238);
			baltieEditorControl.FakeMarginHeight = 0;
			baltieEditorControl.AutoScrollMargin = new System.Drawing.Size(0, 0);
			baltieEditorControl.AutoScrollMarginPosition = new System.Drawing.Point(0, 0);
			baltieEditorControl.BackColor = Color.Black;
			baltieEditorControl.BorderColor = System.Drawing.SystemColors.ControlDark;
			baltieEditorControl.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.ThreeDimensional;
			baltieEditorControl.CommandManager = null;
			this.baltieEditorControl.Location = new System.Drawing.Point(8, 24);
			this.baltieEditorControl.Name = "baltieEditorControl";
			this.baltieEditorControl.Size = new System.Drawing.Size(248, 136);
			this.baltieEditorControl.TabIndex = 3;
			baltieEditorControl.EndUpdate();

			// Working copy of the settings: the handlers write into it, OnReset fills it from the
			// persisted defaults and OnCommit copies it out.
			settings = new BaltieEditorControlSettings();
			settings.AddEditor(baltieEditorControl);

			this.gbPreview.Controls.Add(this.baltieEditorControl);

			// TextChanged marks the page dirty, and Validated goes through the same handler as
			// ValueChanged, so the preview follows committed typed text as well as the spin buttons.
			this.nudZoom.TextChanged+= new EventHandler(nudZoom_TextChanged);
			this.nudZoom.Validated += new EventHandler(nudZoom_Validated);

			#endregion

		}

		/// <summary>
		/// Builds each resource key by prefixing the class's full name, so "PageName" looks up
		/// "MELMEREN.Baltie4.Editor.Glyphs.Data.BaltieEditorControlSettingsPage.PageName".
		/// </summary>
		private string GetString(string value)
		{
			return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Data.BaltieEditorControlSettingsPage." + value);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override string PageName
		{
			get
			{
				return GetString("PageName");
			}
		}

		/// <summary>
		/// Saves the edits only here, by copying the working settings into the shared persisted
		/// defaults.
		/// </summary>
		protected internal override void OnCommit()
		{
			base.OnCommit ();
			this.settings.CopyTo(PersistantBaltieEditorControlSettings.DefaultPersistantSettings);
		}

		/// <summary>
		/// Layout is suspended while the style list and all controls are refilled.
		/// </summary>
		protected internal override void OnReset()
		{
			base.OnReset ();
			this.SuspendLayout();
			this.lbStyles.Items.Clear();

			IFontsAndColorsService fc = (IFontsAndColorsService) XServiceManager.Services[typeof(IFontsAndColorsService)];
			// If the service is missing or the category has no list, lbStyles stays empty.
			if (fc != null && fc.GetFontAndColorItemsForCategory("BaltieEditorControl") != null)
			{
				foreach (IFontsAndColorsItem item in fc.GetFontAndColorItemsForCategory("BaltieEditorControl"))
				{
					this.lbStyles.Items.Add(item.LocalizedName);
				}
			}

			// An empty list gets index -1, which leaves the color pickers disabled after
			// UpdateColorPickers.
			this.lbStyles.SelectedIndex = this.lbStyles.Items.Count == 0 ? -1 : 0;
			this.UpdateColorPickers();

			// The working settings must be filled before the controls read from them. The handlers
			// fired by the assignments below skip writing back while IsReseting is true.
			PersistantBaltieEditorControlSettings.DefaultPersistantSettings.CopyTo(this.settings);

			this.cbStickCommands.Checked = this.settings.StickCommands;
			this.cbDoNotShowGraphicCursor.Checked = this.settings.DoNotUseGraphicCursors;
			this.cbShowLineNumbers.Checked = this.settings.ShowLineNumbers;
			this.cbAlwaysShowCharacterIndicies.Checked = this.settings.AlwaysShowCharacterIndicies;
			this.cbColoringParenthesises.Checked = this.settings.ParenhesisesColoring;
			this.cbBlockSelecting.Checked = this.settings.CatchWholeBlock;
			this.cbEditAfterEditing.Checked = this.settings.EditAfterEditing;
			this.cbShowAdvancedMembers.Checked = this.settings.ShowAdvancedMembers;
			this.cbSmallFontsInIdentifiers.Checked = this.settings.SmallFontsInIdentifiers;
			// Converts the factor to a percentage, for example 1.5 becomes 150. A stored zoom
			// below 0.25 or above 10 falls outside the 25–1000 range, and NumericUpDown throws
			// ArgumentOutOfRangeException for it.
			this.nudZoom.Value = (decimal)(this.settings.Zoom * 100);
			this.ResumeLayout();
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gbColors = new System.Windows.Forms.GroupBox();
			this.cpcForeColor = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.lblBackColor = new System.Windows.Forms.Label();
			this.lblForeColor = new System.Windows.Forms.Label();
			this.lbStyles = new System.Windows.Forms.ListBox();
			this.cpcBackColor = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.gbPreview = new System.Windows.Forms.GroupBox();
			this.cbShowLineNumbers = new System.Windows.Forms.CheckBox();
			this.cbStickCommands = new System.Windows.Forms.CheckBox();
			this.cbColoringParenthesises = new System.Windows.Forms.CheckBox();
			this.cbEditAfterEditing = new System.Windows.Forms.CheckBox();
			this.cbAlwaysShowCharacterIndicies = new System.Windows.Forms.CheckBox();
			this.cbBlockSelecting = new System.Windows.Forms.CheckBox();
			this.cbSmallFontsInIdentifiers = new System.Windows.Forms.CheckBox();
			this.lblZoom = new System.Windows.Forms.Label();
			this.nudZoom = new System.Windows.Forms.NumericUpDown();
			this.lblPercentage = new System.Windows.Forms.Label();
			this.cbShowAdvancedMembers = new System.Windows.Forms.CheckBox();
			this.cbDoNotShowGraphicCursor = new System.Windows.Forms.CheckBox();
			this.gbColors.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudZoom)).BeginInit();
			this.SuspendLayout();
			// 
			// gbColors
			// 
			this.gbColors.Controls.Add(this.cpcForeColor);
			this.gbColors.Controls.Add(this.lblBackColor);
			this.gbColors.Controls.Add(this.lblForeColor);
			this.gbColors.Controls.Add(this.lbStyles);
			this.gbColors.Controls.Add(this.cpcBackColor);
			this.gbColors.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbColors.Location = new System.Drawing.Point(24, 320);
			this.gbColors.Name = "gbColors";
			this.gbColors.Size = new System.Drawing.Size(320, 80);
			this.gbColors.TabIndex = 2;
			this.gbColors.TabStop = false;
			this.gbColors.Text = "Colors and fonts";
			this.gbColors.Visible = false;
			// 
			// cpcForeColor
			// 
			this.cpcForeColor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cpcForeColor.ColorDialogOwner = null;
			this.cpcForeColor.Flat = false;
			this.cpcForeColor.Location = new System.Drawing.Point(170, 24);
			this.cpcForeColor.Name = "cpcForeColor";
			this.cpcForeColor.SelectedColor = System.Drawing.Color.Black;
			this.cpcForeColor.Size = new System.Drawing.Size(88, 23);
			this.cpcForeColor.TabIndex = 3;
			// 
			// lblBackColor
			// 
			this.lblBackColor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lblBackColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblBackColor.Location = new System.Drawing.Point(66, 56);
			this.lblBackColor.Name = "lblBackColor";
			this.lblBackColor.TabIndex = 2;
			this.lblBackColor.Text = "Back color";
			this.lblBackColor.Click += new EventHandler(lblBackColor_Click);
			// 
			// lblForeColor
			// 
			this.lblForeColor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.lblForeColor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblForeColor.Location = new System.Drawing.Point(66, 24);
			this.lblForeColor.Name = "lblForeColor";
			this.lblForeColor.TabIndex = 1;
			this.lblForeColor.Text = "Fore color";
			this.lblForeColor.Click += new EventHandler(lblForeColor_Click);
			// 
			// lbStyles
			// 
			this.lbStyles.Location = new System.Drawing.Point(10, 20);
			this.lbStyles.Name = "lbStyles";
			this.lbStyles.Size = new System.Drawing.Size(184, 121);
			this.lbStyles.TabIndex = 0;
			this.lbStyles.SelectedIndexChanged += new System.EventHandler(this.lbStyles_SelectedIndexChanged);
			// 
			// cpcBackColor
			// 
			this.cpcBackColor.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.cpcBackColor.ColorDialogOwner = null;
			this.cpcBackColor.Flat = false;
			this.cpcBackColor.ForeColor = System.Drawing.Color.Black;
			this.cpcBackColor.Location = new System.Drawing.Point(170, 56);
			this.cpcBackColor.Name = "cpcBackColor";
			this.cpcBackColor.SelectedColor = System.Drawing.Color.Black;
			this.cpcBackColor.Size = new System.Drawing.Size(88, 23);
			this.cpcBackColor.TabIndex = 3;
			// 
			// gbPreview
			// 
			this.gbPreview.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.gbPreview.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbPreview.Location = new System.Drawing.Point(8, 136);
			this.gbPreview.Name = "gbPreview";
			this.gbPreview.Size = new System.Drawing.Size(456, 184);
			this.gbPreview.TabIndex = 5;
			this.gbPreview.TabStop = false;
			this.gbPreview.Text = "groupBox1";
			this.gbPreview.Enter += new EventHandler(gbPreview_Enter);
			// 
			// cbShowLineNumbers
			// 
			this.cbShowLineNumbers.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbShowLineNumbers.Location = new System.Drawing.Point(240, 0);
			this.cbShowLineNumbers.Name = "cbShowLineNumbers";
			this.cbShowLineNumbers.Size = new System.Drawing.Size(184, 16);
			this.cbShowLineNumbers.TabIndex = 4;
			this.cbShowLineNumbers.Text = "Show line numbers";
			this.cbShowLineNumbers.CheckedChanged+= new EventHandler(checkBox1_CheckedChanged);
			// 
			// cbStickCommands
			// 
			this.cbStickCommands.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbStickCommands.Location = new System.Drawing.Point(8, 0);
			this.cbStickCommands.Name = "cbStickCommands";
			this.cbStickCommands.Size = new System.Drawing.Size(184, 16);
			this.cbStickCommands.TabIndex = 4;
			this.cbStickCommands.Text = "Stick commands";
			this.cbStickCommands.CheckedChanged+= new EventHandler(checkBox2_CheckedChanged);
			// 
			// cbColoringParenthesises
			// 
			this.cbColoringParenthesises.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbColoringParenthesises.Location = new System.Drawing.Point(8, 24);
			this.cbColoringParenthesises.Name = "cbColoringParenthesises";
			this.cbColoringParenthesises.Size = new System.Drawing.Size(184, 16);
			this.cbColoringParenthesises.TabIndex = 4;
			this.cbColoringParenthesises.Text = "Coloring parenthesises";
			this.cbColoringParenthesises.CheckedChanged+= new EventHandler(checkBox4_CheckedChanged);
			// 
			// cbEditAfterEditing
			// 
			this.cbEditAfterEditing.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbEditAfterEditing.Location = new System.Drawing.Point(240, 24);
			this.cbEditAfterEditing.Name = "cbEditAfterEditing";
			this.cbEditAfterEditing.Size = new System.Drawing.Size(184, 16);
			this.cbEditAfterEditing.TabIndex = 4;
			this.cbEditAfterEditing.Text = "Edit after inserting";
			this.cbEditAfterEditing.CheckedChanged+= new EventHandler(checkBox5_CheckedChanged);
			// 
			// cbAlwaysShowCharacterIndicies
			// 
			this.cbAlwaysShowCharacterIndicies.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAlwaysShowCharacterIndicies.Location = new System.Drawing.Point(240, 48);
			this.cbAlwaysShowCharacterIndicies.Name = "cbAlwaysShowCharacterIndicies";
			this.cbAlwaysShowCharacterIndicies.Size = new System.Drawing.Size(184, 16);
			this.cbAlwaysShowCharacterIndicies.TabIndex = 4;
			this.cbAlwaysShowCharacterIndicies.Text = "Always show character indicies";
			this.cbAlwaysShowCharacterIndicies.CheckedChanged+= new EventHandler(checkBox6_CheckedChanged);
			// 
			// cbBlockSelecting
			// 
			this.cbBlockSelecting.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbBlockSelecting.Location = new System.Drawing.Point(8, 48);
			this.cbBlockSelecting.Name = "cbBlockSelecting";
			this.cbBlockSelecting.Size = new System.Drawing.Size(184, 16);
			this.cbBlockSelecting.TabIndex = 6;
			this.cbBlockSelecting.Text = "Block selecting";
			this.cbBlockSelecting.CheckedChanged += new EventHandler(cbBlockSelecting_CheckedChanged);
			// 
			// cbSmallFontsInIdentifiers
			// 
			this.cbSmallFontsInIdentifiers.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSmallFontsInIdentifiers.Location = new System.Drawing.Point(8, 72);
			this.cbSmallFontsInIdentifiers.Name = "cbSmallFontsInIdentifiers";
			this.cbSmallFontsInIdentifiers.Size = new System.Drawing.Size(160, 16);
			this.cbSmallFontsInIdentifiers.TabIndex = 7;
			this.cbSmallFontsInIdentifiers.Text = "Small Fonts In Identifiers";
			this.cbSmallFontsInIdentifiers.CheckedChanged += new EventHandler(cbSmallFontsInIdentifiers_CheckedChanged);
			// 
			// lblZoom
			// 
			this.lblZoom.Location = new System.Drawing.Point(24, 96);
			this.lblZoom.Name = "lblZoom";
			this.lblZoom.Size = new System.Drawing.Size(72, 16);
			this.lblZoom.TabIndex = 8;
			this.lblZoom.Text = "Zoom";
			// 
			// nudZoom
			// 
			this.nudZoom.Increment = new decimal(new int[] {
															   25,
															   0,
															   0,
															   0});
			this.nudZoom.Location = new System.Drawing.Point(104, 94);
			this.nudZoom.Maximum = new decimal(new int[] {
															 1000,
															 0,
															 0,
															 0});
			this.nudZoom.Minimum = new decimal(new int[] {
															 25,
															 0,
															 0,
															 0});
			this.nudZoom.Name = "nudZoom";
			this.nudZoom.Size = new System.Drawing.Size(72, 20);
			this.nudZoom.TabIndex = 9;
			this.nudZoom.Value = new decimal(new int[] {
														   100,
														   0,
														   0,
														   0});
			this.nudZoom.ValueChanged += new EventHandler(nudZoom_ValueChanged);
			// 
			// lblPercentage
			// 
			this.lblPercentage.Location = new System.Drawing.Point(176, 96);
			this.lblPercentage.Name = "lblPercentage";
			this.lblPercentage.Size = new System.Drawing.Size(32, 16);
			this.lblPercentage.TabIndex = 10;
			this.lblPercentage.Text = "%";
			this.lblPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cbShowAdvancedMembers
			// 
			this.cbShowAdvancedMembers.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbShowAdvancedMembers.Location = new System.Drawing.Point(240, 72);
			this.cbShowAdvancedMembers.Name = "cbShowAdvancedMembers";
			this.cbShowAdvancedMembers.Size = new System.Drawing.Size(216, 16);
			this.cbShowAdvancedMembers.TabIndex = 11;
			this.cbShowAdvancedMembers.Text = "Show advanced members";
			this.cbShowAdvancedMembers.CheckedChanged += new EventHandler(cbShowAdvancedMembers_CheckedChanged);
			// 
			// cbDoNotShowGraphicCursor
			// 
			this.cbDoNotShowGraphicCursor.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbDoNotShowGraphicCursor.Location = new System.Drawing.Point(240, 96);
			this.cbDoNotShowGraphicCursor.Name = "cbDoNotShowGraphicCursor";
			this.cbDoNotShowGraphicCursor.Size = new System.Drawing.Size(216, 16);
			this.cbDoNotShowGraphicCursor.TabIndex = 12;
			this.cbDoNotShowGraphicCursor.Text = "Do not use command cursors";
			this.cbDoNotShowGraphicCursor.CheckedChanged += new EventHandler(cbDoNotShowGraphicCursor_CheckedChanged);
			// 
			// BaltieEditorControlSettingsPage
			// 
			this.Controls.Add(this.cbDoNotShowGraphicCursor);
			this.Controls.Add(this.cbShowAdvancedMembers);
			this.Controls.Add(this.lblPercentage);
			this.Controls.Add(this.nudZoom);
			this.Controls.Add(this.lblZoom);
			this.Controls.Add(this.cbSmallFontsInIdentifiers);
			this.Controls.Add(this.cbBlockSelecting);
			this.Controls.Add(this.gbPreview);
			this.Controls.Add(this.gbColors);
			this.Controls.Add(this.cbShowLineNumbers);
			this.Controls.Add(this.cbStickCommands);
			this.Controls.Add(this.cbColoringParenthesises);
			this.Controls.Add(this.cbEditAfterEditing);
			this.Controls.Add(this.cbAlwaysShowCharacterIndicies);
			this.Name = "BaltieEditorControlSettingsPage";
			this.gbColors.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudZoom)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Enables both color pickers together, and only when the style list has at least one item.
		/// Called on reset and on every selection change.
		/// </summary>
		private void UpdateColorPickers()
		{
			this.cpcBackColor.Enabled = this.cpcForeColor.Enabled = this.lbStyles.Items.Count != 0;
		}

		private void lbStyles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.UpdateColorPickers();
		}

		/// <summary>
		/// Every handler below follows the same pattern: the page is marked dirty, and the matching
		/// setting is written only when no reset is in progress.
		/// </summary>
		private void checkBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			
			IsDirty = true;
			if (!IsReseting)
				this.settings.StickCommands = this.cbStickCommands.Checked;
		}

		private void gbPreview_Enter(object sender, EventArgs e)
		{
		}

		private void checkBox4_CheckedChanged(object sender, System.EventArgs e)
		{
			IsDirty = true;
			if (!IsReseting)
				this.settings.ParenhesisesColoring = this.cbColoringParenthesises.Checked;
		}

		private void checkBox6_CheckedChanged(object sender, System.EventArgs e)
		{
			IsDirty = true;
			if (!IsReseting)
				this.settings.AlwaysShowCharacterIndicies = this.cbAlwaysShowCharacterIndicies.Checked;
		}

		/// <summary>
		/// Writes before marking dirty, the reverse of the other handlers, with the same end
		/// result.
		/// </summary>
		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			if (!IsReseting)
				this.settings.ShowLineNumbers = this.cbShowLineNumbers.Checked;

			IsDirty = true;
		}

		private void checkBox5_CheckedChanged(object sender, System.EventArgs e)
		{
			IsDirty = true;
			if (!IsReseting)
				this.settings.EditAfterEditing = this.cbEditAfterEditing.Checked;
		}
		private void checkBox3_CheckedChanged(object sender, System.EventArgs e)
		{
		}

		private void lblForeColor_Click(object sender, EventArgs e)
		{
		}

		private void lblBackColor_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// After the block-selection mode changes, the preview selection is applied again so it
		/// reflects the new CatchWholeBlock value.
		/// </summary>
		private void cbBlockSelecting_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			if(!IsReseting)
			{
				this.settings.CatchWholeBlock = this.cbBlockSelecting.Checked;
				this.ForceSelectParenthesis();
			}
		}

		private void cbSmallFontsInIdentifiers_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			if(!IsReseting)
			{
				this.settings.SmallFontsInIdentifiers = this.cbSmallFontsInIdentifiers.Checked;
			}
		}

		/// <summary>
		/// Converts the percentage back to a factor, e.g. 150 becomes 1.5f. Because Validated also
		/// calls this handler, it can run several times for a single edit.
		/// </summary>
		private void nudZoom_ValueChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			if(!IsReseting)
			{
				// Divides the percentage by 100 to get the factor stored in the settings, for
				// example 75 becomes 0.75f.
				this.settings.Zoom = (float)this.nudZoom.Value/100F;
			}
		}

		private void cbShowAdvancedMembers_CheckedChanged(object sender, System.EventArgs e)
		{
			IsDirty = true;
			if(!IsReseting)
			{
				this.settings.ShowAdvancedMembers = this.cbShowAdvancedMembers.Checked;
			}
		}

		/// <summary>
		/// Only marks the page dirty; the typed value reaches the settings when the control is
		/// validated.
		/// </summary>
		private void nudZoom_TextChanged(object sender, EventArgs e)
		{
			IsDirty = true;
		}

		/// <summary>
		/// Sends the committed text through the same path as a spin-button change.
		/// </summary>
		private void nudZoom_Validated(object sender, EventArgs e)
		{
			this.nudZoom_ValueChanged(sender, e);
		}

		private void cbDoNotShowGraphicCursor_CheckedChanged(object sender, EventArgs e)
		{
			IsDirty = true;
			if(!IsReseting)
			{
				this.settings.DoNotUseGraphicCursors = this.cbDoNotShowGraphicCursor.Checked;
			}
		}

		/// <summary>
		/// Innermost opening square bracket of the sample program, used as the end of the forced
		/// selection.
		/// </summary>
		private IconCommand lastCommand;
		/// <summary>
		/// Outermost opening brace of the sample program, used as the start of the forced
		/// selection.
		/// </summary>
		private IconCommand firstCommand;
		private BaltieEditorControlSettings settings;
	}
}
