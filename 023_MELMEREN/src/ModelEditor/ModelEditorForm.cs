/*
 * Hosts three tab pages, holding the basic, group and animated model editor panels. Each panel
 * receives this form in its constructor. The panels use its public properties to read modifier-key
 * state and to write status bar text. SelectedModel routes a model to the tab and panel that match
 * its kind. Switching tabs rebuilds the window title from the localized template and the panel's
 * file name, then asks that panel to redraw the status bar. Check-box states of all panels are
 * saved and restored as "true"/"false" strings under a "CheckBoxStates" settings subkey.
 */
namespace MELMEREN.ModelEditor
{
	using System;
	using System.Drawing;
	using System.Reflection;
	using System.Resources;
	using System.Windows.Forms;
	using MELMEREN.XSpace;
	using MELMEREN.XUtility;

	/// <summary>
	/// Provides form for editing models.
	/// </summary>
	[Windows.Forms.PersistFormKey("MELMEREN.ModelEditor.ModelEditorForm")]
	public class ModelEditorForm : MELMEREN.Windows.Forms.PersistForm
	{
		/// <summary>
		/// Empty until OnLocalizationChanged fills it, so titles built before then contain only the
		/// file-name part.
		/// </summary>
		private string titleTemplate = string.Empty;
		/// <summary>
		/// The KeyDown and KeyUp handlers keep these three flags current, and OnLoad resets them.
		/// KeyPreview is on, so the form sees keys before the focused child does.
		/// </summary>
		private bool altKey;
		private bool ctrlKey;
		private bool shiftKey;
		private StatusBar statusBar;
		/// <summary>
		/// Faces and vertices panels have a fixed width of 150. The sprite-name panel springs to
		/// fill the rest of the bar.
		/// </summary>
		private StatusBarPanel statusBarPanelFaces;
		private StatusBarPanel statusBarPanelVertices;
		private StatusBarPanel statusBarPanelSpriteName;
		private System.ComponentModel.IContainer components = null;

		private TabControl tabControl;
		private TabPage tabBasicModelEditor;
		private TabPage tabGroupModelEditor;
		private TabPage tabAnimModelEditor;
		/// <summary>
		/// Each panel is the first control of its tab page, which the SelectedModel getter relies
		/// on when it reads Controls[0].
		/// </summary>
		private BasicModelEditorPanel basicModelEditorPanel;
		private GroupModelEditorPanel groupModelEditorPanel;
		private AnimModelEditorPanel animModelEditorPanel;
		
		private static XCommandLineParameter clpOneInstance = new XCommandLineParameter('1', "one-instance", typeof(bool), true);
		private static XCommandLineParameter clpFilename = new XCommandLineParameter();
		private static XCommandLineParameters clps = new XCommandLineParameters(clpOneInstance, clpFilename);

		/// <summary>
		/// Gets the title template.
		/// </summary>
		public string TitleTemplate
		{
			get
			{
				return titleTemplate;
			}
		}

		/// <summary>
		/// Gets or sets the selected model.
		/// </summary>
		public XModel SelectedModel
		{
			get
			{
				// Returns null when the constructor skipped InitializeComponent or no tab is
				// selected.
				if (tabControl == null || tabControl.SelectedTab == null)
				{
					return null;
				}

				// Casts the selected tab's first child, so any tab page whose Controls[0] is not a
				// ModelEditorPanel throws InvalidCastException here.
				return ((ModelEditorPanel)tabControl.SelectedTab.Controls[0]).CurrentModel;
			}

			set
			{
				// Assigning the current model again does nothing. Because the null check sits
				// inside this test, assigning null only throws when a model is currently selected.
				if (value != SelectedModel)
				{
					if (value == null)
					{
						throw new ArgumentNullException("value");
					}
					else if (value.IsKindOf(XModelFilter.BasicModel))
					{
						// Switching the tab first raises tabControlSelectedIndexChanged when the
						// index actually changes. That title and status update runs before the new
						// model reaches the panel.
						tabControl.SelectedTab = tabBasicModelEditor;
						basicModelEditorPanel.CurrentModel = value;
					}
					else if (value.IsKindOf(XModelFilter.AnimModel))
					{
						tabControl.SelectedTab = tabAnimModelEditor;
						animModelEditorPanel.CurrentModel = value;
					}
					else if (value.IsKindOf(XModelFilter.GroupModel))
					{
						tabControl.SelectedTab = tabGroupModelEditor;
						groupModelEditorPanel.CurrentModel = value;
					}
				}
			}
		}

		/// <summary>
		/// Get the alt key state
		/// </summary>
		public bool AltKey
		{
			get
			{
				return altKey;
			}
		}

		/// <summary>
		/// Gets the ctrl key states
		/// </summary>
		public bool CtrlKey
		{
			get
			{
				return ctrlKey;
			}
		}

		/// <summary>
		/// Gets the shift key statess
		/// </summary>
		public bool ShiftKey
		{
			get
			{
				return shiftKey;
			}
		}

		/// <summary>
		/// get and set the index of the current page in the tabControl
		/// </summary>
		public int TabControlSelectedIndex
		{
			get
			{
				// Index 0 is the basic editor, 1 the group editor and 2 the animated editor,
				// matching the branches in tabControlSelectedIndexChanged.
				return this.tabControl.SelectedIndex;
			}
			set
			{
				this.tabControl.SelectedIndex = value;
			}
		}

		/// <summary>
		/// get and set the text of statusBarPanelFaces
		/// </summary>
		public string StatusBarPanelFacesText
		{
			get
			{
				return this.statusBarPanelFaces.Text;
			}
			set
			{
				// Written by the editor panels through this form, since the status bar itself is
				// private.
				this.statusBarPanelFaces.Text = value;
			}
		}

		/// <summary>
		/// get and set the text of statusBarPanelVertices
		/// </summary>
		public string StatusBarPanelVerticesText
		{
			get
			{
				return this.statusBarPanelVertices.Text;
			}
			set
			{
				this.statusBarPanelVertices.Text = value;
			}
		}
		
		/// <summary>
		/// get and set the text of statusBarPanelSpriteName
		/// </summary>
		public string StatusBarPanelSpriteName
		{
			get
			{
				return this.statusBarPanelSpriteName.Text;
			}
			set
			{
				this.statusBarPanelSpriteName.Text = value;
			}
		}

		#region Constructors

		/// <summary>
		/// Initializes an instance of the ModelEditorForm
		/// </summary>
		public ModelEditorForm()
		{
			// Applies the same device check as ModelEditorApp.Show. Without a reset default screen
			// it requests application exit and returns before InitializeComponent, leaving every
			// control field null.
			XScreen defaultScreen = MELMEREN.XSpace.XSpace.DefaultScreen;

			if (defaultScreen == null ||
				defaultScreen.DeviceReseted == false)
			{
				Application.Exit();

				return;
			}


			InitializeComponent();
		}
		
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ModelEditorForm));
			this.statusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanelFaces = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelVertices = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelSpriteName = new System.Windows.Forms.StatusBarPanel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabBasicModelEditor = new System.Windows.Forms.TabPage();
			this.tabGroupModelEditor = new System.Windows.Forms.TabPage();
			this.tabAnimModelEditor = new System.Windows.Forms.TabPage();
			this.basicModelEditorPanel = new BasicModelEditorPanel(this);
			this.groupModelEditorPanel = new GroupModelEditorPanel(this);
			this.animModelEditorPanel = new AnimModelEditorPanel(this);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelFaces)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelVertices)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSpriteName)).BeginInit();
            this.tabControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBar
            // 
            this.statusBar.Location = new System.Drawing.Point(0, 573);
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanelFaces,
            this.statusBarPanelVertices,
            this.statusBarPanelSpriteName});
            this.statusBar.ShowPanels = true;
            this.statusBar.Size = new System.Drawing.Size(952, 22);
            this.statusBar.TabIndex = 2;
            // 
            // statusBarPanelFaces
            // 
            this.statusBarPanelFaces.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanelFaces.MinWidth = 150;
            this.statusBarPanelFaces.Width = 150;
            // 
            // statusBarPanelVertices
            // 
            this.statusBarPanelVertices.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
            this.statusBarPanelVertices.MinWidth = 150;
            this.statusBarPanelVertices.Width = 150;
            // 
            // statusBarPanelSpriteName
            // 
            this.statusBarPanelSpriteName.Alignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.statusBarPanelSpriteName.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabBasicModelEditor);
            this.tabControl.Controls.Add(this.tabGroupModelEditor);
            this.tabControl.Controls.Add(this.tabAnimModelEditor);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(952, 573);
            this.tabControl.TabIndex = 10;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControlSelectedIndexChanged);
            // 
            // tabBasicModelEditor
            // 
            this.tabBasicModelEditor.Controls.Add(this.basicModelEditorPanel);
            this.tabBasicModelEditor.Location = new System.Drawing.Point(4, 22);
            this.tabBasicModelEditor.Name = "tabBasicModelEditor";
            this.tabBasicModelEditor.Size = new System.Drawing.Size(944, 547);
            this.tabBasicModelEditor.TabIndex = 0;
            this.tabBasicModelEditor.Text = "Editor of basic models";
            // 
            // tabGroupModelEditor
            // 
            this.tabGroupModelEditor.Controls.Add(this.groupModelEditorPanel);
            this.tabGroupModelEditor.Location = new System.Drawing.Point(4, 22);
            this.tabGroupModelEditor.Name = "tabGroupModelEditor";
            this.tabGroupModelEditor.Size = new System.Drawing.Size(944, 547);
            this.tabGroupModelEditor.TabIndex = 1;
            this.tabGroupModelEditor.Text = "Editor of group models";
            // 
            // tabAnimModelEditor
            // 
            this.tabAnimModelEditor.Controls.Add(this.animModelEditorPanel);
            this.tabAnimModelEditor.Location = new System.Drawing.Point(4, 22);
            this.tabAnimModelEditor.Name = "tabAnimModelEditor";
            this.tabAnimModelEditor.Size = new System.Drawing.Size(944, 547);
            this.tabAnimModelEditor.TabIndex = 1;
            this.tabAnimModelEditor.Text = "Editor of animated models";
            // 
            // ModelEditorForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(952, 595);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.statusBar);
            this.KeyPreview = true;
            this.Name = "ModelEditorForm";
            this.ShowInTaskbar = false;
            this.Text = "";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ModelEditorFormKeyDown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ModelEditorFormKeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelFaces)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelVertices)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSpriteName)).EndInit();
            this.tabControl.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Loads the specified saved state.
		/// </summary>
		protected override void OnLoadState(XUserSettings.Key key)
		{
			// Reads six values. The BME keys go to the basic panel, GME to the group panel and AME
			// to the animated panel.
			base.OnLoadState(key);
            XUserSettings.Key editorKey = key.OpenSubKey("CheckBoxStates");
            string isBoundingBoxChecked = editorKey.GetValue("BMEBoundingBoxChecked");
            string isGhostEffectChecked = editorKey.GetValue("BMEGhostEffectChecked");
            string isCullChecked = editorKey.GetValue("BMECullChecked");
            string isGridCheckedInBME = editorKey.GetValue("BMEGridChecked");
            string isGridCheckedInGME = editorKey.GetValue("GMEGridChecked");
            string isGridCheckedInAME = editorKey.GetValue("AMEGridChecked");
            // Case-sensitive string comparison: only exactly "true" or "false" is applied. A
            // missing value or any other text leaves the panel's current check state.
            if(isBoundingBoxChecked=="true")
            {
                basicModelEditorPanel.CheckBBChecked = true;
            }
            if (isBoundingBoxChecked == "false")
            {
                basicModelEditorPanel.CheckBBChecked = false;
            }

            if(isGhostEffectChecked=="true")
            {
                basicModelEditorPanel.CheckGhostChecked = true;
            }
            if (isGhostEffectChecked == "false")
            {
                basicModelEditorPanel.CheckGhostChecked = false;
            }

            if(isCullChecked=="true")
            {
                basicModelEditorPanel.CheckCullChecked = true;
            }
            if (isCullChecked == "false")
            {
                basicModelEditorPanel.CheckCullChecked = false;
            }

            if(isGridCheckedInBME=="true")
            {
                basicModelEditorPanel.CheckGridChecked = true;
            }
            if (isGridCheckedInBME == "false")
            {
                basicModelEditorPanel.CheckGridChecked = false;
            }

            if(isGridCheckedInGME=="true")
            {
                groupModelEditorPanel.CheckGridChecked = true;
            }
            if (isGridCheckedInGME == "false")
            {
                groupModelEditorPanel.CheckGridChecked = false;
            }

            if(isGridCheckedInAME=="true")
            {
                animModelEditorPanel.CheckGridChecked = true;
            }
            if(isGridCheckedInAME=="false")
            {
                animModelEditorPanel.CheckGridChecked = false;
            }
        }

		/// <summary>
		/// Saves the current settings.
		/// </summary>
		protected override void OnSaveState(XUserSettings.Key key)
		{
			base.OnSaveState(key);
            // Writes under the same six names as OnLoadState. The values must stay lowercase
            // "true"/"false" to match its comparisons.
            XUserSettings.Key editorKey = key.OpenSubKey("CheckBoxStates");
            string isBoundingBoxChecked;
            if (basicModelEditorPanel.CheckBBChecked)
            {
                isBoundingBoxChecked = "true";//true  
            }
            else
            {
                isBoundingBoxChecked = "false";//false
            }

            string isGhostEffectChecked;
            if (basicModelEditorPanel.CheckGhostChecked)
            {
                isGhostEffectChecked = "true";//Chedked
            }
            else
            {
                isGhostEffectChecked = "false";//not checked
            }

            string isCullChecked;
            if (basicModelEditorPanel.CheckCullChecked)
            {
                isCullChecked = "true";//checked
            }
            else
            {
                isCullChecked = "false";//not checked
            }

            string isGridCheckedInBME;
            if (basicModelEditorPanel.CheckGridChecked)
            {
                isGridCheckedInBME = "true";//checked
            }
            else
            {
                isGridCheckedInBME = "false";//not checked
            }

            string isGridCheckedInGME;
            if (groupModelEditorPanel.CheckGridChecked)
            {
                isGridCheckedInGME = "true";//checked
            }
            else
            {
                isGridCheckedInGME = "false";//not checkd
            }

            string isGridCheckedInAME;
            if (animModelEditorPanel.CheckGridChecked)
            {
                isGridCheckedInAME = "true";//checked
            }
            else
            {
                isGridCheckedInAME = "false";//not checked
            }

            // All six values are written together after every state has been computed.
            editorKey.SetValue("BMEBoundingBoxChecked", isBoundingBoxChecked);
            editorKey.SetValue("BMEGhostEffectChecked", isGhostEffectChecked);
            editorKey.SetValue("BMECullChecked", isCullChecked);
            editorKey.SetValue("BMEGridChecked", isGridCheckedInBME);
            editorKey.SetValue("GMEGridChecked", isGridCheckedInGME);
            editorKey.SetValue("AMEGridChecked", isGridCheckedInAME);
		}

		/// <summary>
		/// Responds to the Closed event.
		/// </summary>
		/// <param name="e">A System.EventArgs that contains the event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			// Calls the static XUserSettings.Save on every close, after the base close handling
			// has run.
			XUserSettings.Save();
		}

		/// <summary>
		/// Performs one-time initialization on the object immediately before ShowDialog becomes visible.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

            // ModelEditorApp reuses one form instance across dialogs, so flags left from a key
            // held during an earlier session are cleared here.
            this.altKey = false;
            this.ctrlKey = false;
            this.shiftKey = false;

			// Loads the icon from an embedded manifest resource by its full name. If that name
			// does not match a resource in the assembly, the stream is null and the Icon
			// constructor throws.
			this.Icon = new Icon(typeof(ModelEditorForm).Assembly.GetManifestResourceStream("MELMEREN.ModelEditor.ModelEditor.ico"));

			this.Show();
		}

		/// <summary>
		/// Handles changes to the current localization.
		/// </summary>
		/// <param name="e">An EventArgs object that contains the event data.</param>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
        
			titleTemplate = Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.TitleTemplate");
				
			// The title is set to the template only when it is empty, so an existing "template -
			// file" title is kept.
			if (Text.Length == 0)
			{
				Text = TitleTemplate;
			}
            
			this.tabBasicModelEditor.Text = Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.tabBasicModelEditor");
			this.tabGroupModelEditor.Text = Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.tabGroupModelEditor");
            this.tabAnimModelEditor.Text = Localization.LocalizationManager.GetString("MELMEREN.ModelEditor.ModelEditorForm.tabAnimModelEditor");

		}

		#endregion

		#region Events

        /// <summary>
		/// deal with the key down events.
		/// </summary>
		private void ModelEditorFormKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Both handlers copy all three modifier flags from the event. For example, releasing
			// Ctrl raises KeyUp with Control false, which clears ctrlKey.
			this.altKey = e.Alt;
            this.ctrlKey = e.Control;
            this.shiftKey = e.Shift;
		}
		
		/// <summary>
		/// deal with the key up events.
		/// </summary>
		private void ModelEditorFormKeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			this.altKey = e.Alt;
            this.ctrlKey = e.Control;
            this.shiftKey = e.Shift;
		}

		/// <summary>
		/// For the selected index, the title becomes "template - file" when the panel's
		/// ModelFileName is non-empty, otherwise just the template. The panel then redraws its
		/// status bar panels. For example, template "Model Editor" with file "ship.x" gives "Model
		/// Editor - ship.x".
		/// </summary>
		private void tabControlSelectedIndexChanged(object sender, System.EventArgs e)
		{
			//basic model editor
			if (this.tabControl.SelectedIndex == 0)
			{
				// ModelFileName is read through .Length, so it must not be null.
				if (this.basicModelEditorPanel.ModelFileName.Length > 0)
				{
					this.Text = this.TitleTemplate + " - " + this.basicModelEditorPanel.ModelFileName;
				}
				else
				{
					this.Text = this.TitleTemplate;
				}

				this.basicModelEditorPanel.DrawStatusBarPanels();
			}

			//group model editor
			if (this.tabControl.SelectedIndex == 1)
			{
				if (this.groupModelEditorPanel.ModelFileName.Length > 0)
				{
					this.Text = this.TitleTemplate + " - " + this.groupModelEditorPanel.ModelFileName;
				}
				else
				{
					this.Text = this.TitleTemplate;
				}

				this.groupModelEditorPanel.DrawStatusBarPanels();
			}

			//animated model editor
			if (this.tabControl.SelectedIndex == 2)
			{
				if (this.animModelEditorPanel.ModelFileName.Length > 0)
				{
					this.Text = this.TitleTemplate + " - " + this.animModelEditorPanel.ModelFileName;
				}
				else
				{
					this.Text = this.TitleTemplate;
				}

				this.animModelEditorPanel.DrawStatusBarPanels();
			}
		}

		#endregion
	}
}
