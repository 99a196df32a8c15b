/*
 * Edits the seven colors of a 3D Baltie figure and shows them live on a preview model. The colors
 * array is the shared state. ToControls pushes it into the seven color pickers and the preview
 * figure. FromControls runs on every picker change and before the Colors getter returns, and
 * copies the picker values back into the array and the preview. The loading flag keeps these two
 * directions from feeding into each other during bulk updates, and the preview world joins the
 * shared XSpace loop only while the window handle exists.
 */
namespace MELMEREN.Baltie4.Editor.Glyphs.Design {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using Microsoft.DirectX;
	using MELMEREN.Baltie4.IconCode;
	using MELMEREN.IDE.Services;
	using MELMEREN.Localization;
	using MELMEREN.SourceCode;
	using MELMEREN.SourceCode.Data;
	using MELMEREN.XSpace;
	using MELMEREN.XUtility;
	public class SetBaltie3DsColorsControl : MELMEREN.Windows.Forms.UserControl {
		private XViewportInputPanel viewportPanel;
		private MELMEREN.Windows.Forms.ControlBase controlBase1;
		private MELMEREN.Windows.Forms.FlatButton btnCancel;
		private MELMEREN.Windows.Forms.FlatButton btnOK;
		private Label lblColorOfCap;
		private Label lblColorOfCapStar;
		private Label lblColorOfCoat;
		private Label lblColorOfEyeball;
		private Label lblColorOfEyebrow;
		private Label lblColorOfIris;
		private Label lblColorOfSkin;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfCap;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfCapStar;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfCoat;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfEyeball;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfEyebrow;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfIris;
		private MELMEREN.Windows.Forms.ColorPickerControl pbColorOfSkin;
		private Button btnDefaultColors;
		private ColorFlatButton btnColor2;
		private ColorFlatButton btnColor3;
		private ColorFlatButton btnColor1;
		private ColorFlatButton btnColor4;
		private ColorFlatButton btnColor6;
		private ColorFlatButton btnColor5;
		private ColorFlatButton btnColor7;
		private ColorFlatButton btnColor9;
		private ColorFlatButton btnColor8;
		private ColorFlatButton btnColor0;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Slot order used throughout: 0 coat, 1 cap, 2 cap star, 3 skin, 4 eyeball, 5 iris, 6
		/// eyebrow. The Colors setter requires exactly seven entries to match this layout.
		/// </summary>
		private Color[] colors = {
			Color.White,
			Color.White,
			Color.White,
			Color.White,
			Color.White,
			Color.White,
			Color.White
		};
		/// <summary>
		/// Color.Empty means no default is offered, so the default-colors button stays disabled
		/// until DefaultColor is set to something else.
		/// </summary>
		private Color defaultColor = Color.Empty;
		/// <summary>
		/// Camera controller for the preview viewport, set to look at point (1, 0.6, 1) from
		/// distance 2.
		/// </summary>
		private XViewportMouseController mctrl;
		public SetBaltie3DsColorsControl() {
			this.InitializeComponent();
			// The resource service may be absent, in which case the OK and Cancel buttons get no
			// image.
			IResourceService ris = ( IResourceService )XServiceManager.Services.GetService( typeof( MELMEREN.IDE.Services.IResourceService ) );
			if( ris != null ) {
				btnCancel.Image = ris.GetBitmap( "MELMEREN.Baltie4.Editor.Images.CancelImage" );
				btnOK.Image = ris.GetBitmap( "MELMEREN.Baltie4.Editor.Images.OKImage" );
			}
			this.btnDefaultColors.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.btnDefaultColors.Text" );
			// Builds a private scene with one Baltie figure turned 200 degrees about Y, plus a
			// directional light, and binds a viewport on the panel to it.
			this.previewWorld = new XWorld();
			MELMEREN.Baltie.BaltieSpace baltieSpace = new MELMEREN.Baltie.BaltieSpace();
			this.previewBaltie = baltieSpace.Baltie;
			this.previewBaltie.Sprite.RotateDgr( 0, 200, 0 );
			this.previewBaltie.Visible = true;
			this.previewWorld.Add( baltieSpace );
			this.previewWorld.Add( new XDirectionalLight() );
			XCameraViewport vp = this.viewportPanel.CreateViewport( this.previewWorld );
			this.mctrl = new XViewportMouseController( vp );
			this.mctrl.Distance = 2f;
			this.mctrl.Center = new Microsoft.DirectX.Vector3( 1f, 0.6f, 1f );
			this.lblColorOfCap.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfCap.Text" );
			this.lblColorOfCapStar.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfCapStar.Text" );
			this.lblColorOfCoat.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfCoat.Text" );
			this.lblColorOfEyeball.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfEyeball.Text" );
			this.lblColorOfEyebrow.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfEyebrow.Text" );
			this.lblColorOfIris.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfIris.Text" );
			this.lblColorOfSkin.Text = LocalizationManager.GetString( "MELMEREN.Baltie4.Editor.Glyphs.Design.SetBaltie3DsColorsControl.lblColorOfSkin.Text" );
			// Resumes the shared XSpace loop so the preview runs. Dispose later puts the loop back
			// into pause.
			XSpace.StartAll();
			XSpace.EndPause();
			// Each palette swatch shows the first color of the matching AbstractCharacter.Colors
			// entry. The click handlers below copy the same values, except btnColor0, which writes
			// Baltie.DefaultColor.
			this.btnColor0.BackColor = AbstractCharacter.Colors[ 0 ][ 0 ];
			this.btnColor1.BackColor = AbstractCharacter.Colors[ 1 ][ 0 ];
			this.btnColor2.BackColor = AbstractCharacter.Colors[ 2 ][ 0 ];
			this.btnColor3.BackColor = AbstractCharacter.Colors[ 3 ][ 0 ];
			this.btnColor4.BackColor = AbstractCharacter.Colors[ 4 ][ 0 ];
			this.btnColor5.BackColor = AbstractCharacter.Colors[ 5 ][ 0 ];
			this.btnColor6.BackColor = AbstractCharacter.Colors[ 6 ][ 0 ];
			this.btnColor7.BackColor = AbstractCharacter.Colors[ 7 ][ 0 ];
			this.btnColor8.BackColor = AbstractCharacter.Colors[ 8 ][ 0 ];
			this.btnColor9.BackColor = AbstractCharacter.Colors[ 9 ][ 0 ];

			// Stays disabled until DefaultColor receives a non-empty value.
			this.btnDefaultColors.Enabled = false;
		}

		/// <summary>
		/// Pushes the colors into the pickers and the preview once the child controls exist. These
		/// are the initial whites, or whatever was assigned before load.
		/// </summary>
		protected override void OnLoad( EventArgs e ) {
			this.ToControls();
			base.OnLoad( e );
		}

		#region public Color[] Colors

		[Category( "Appearance" )]
		public Color[] Colors {
			// Rereads the pickers first so the result matches what they show, then returns a copy
			// so callers cannot change the internal array.
			get {
				this.FromControls();
				return ( Color[] )this.colors.Clone();
			}
			// Null or any length other than seven throws. The array is copied so later changes to
			// the caller's array do not reach the control, and it is shown at once.
			set {
				if( value == null ) throw new ArgumentNullException( "value" );
				if( value.Length != 7 ) throw new ArgumentOutOfRangeException( "value", value, "" );
				this.colors = ( Color[] )value.Clone();
				this.ToControls();
			}
		}

		[Browsable( false )]
		public Color DefaultColor {
			get {
				return this.defaultColor;
			}
			set {
				// Only a real change toggles the button; setting Color.Empty again disables it.
				if( value != this.defaultColor ) {
					this.defaultColor = value;
					btnDefaultColors.Enabled = ( value != Color.Empty );
				}
			}
		}
		#endregion

		/// <summary>
		/// True while colors are being pushed into the pickers; FromControls returns early while it
		/// is set.
		/// </summary>
		private bool loading;

		/// <summary>
		/// Each line gives the preview figure and a picker the same slot. Without the loading
		/// guard, the first picker's change event would run FromControls and copy the other
		/// pickers' stale values over slots not yet pushed. The finally block clears the flag even
		/// if a setter throws.
		/// </summary>
		private void ToControls() {
			try {
				this.loading = true;
				this.pbColorOfCap.SelectedColor = this.previewBaltie.ColorOfCap = this.colors[ 1 ];
				this.pbColorOfCapStar.SelectedColor = this.previewBaltie.ColorOfCapStar = this.colors[ 2 ];
				this.pbColorOfCoat.SelectedColor = this.previewBaltie.ColorOfCoat = this.colors[ 0 ];
				this.pbColorOfEyeball.SelectedColor = this.previewBaltie.ColorOfEyeball = this.colors[ 4 ];
				this.pbColorOfEyebrow.SelectedColor = this.previewBaltie.ColorOfEyebrow = this.colors[ 6 ];
				this.pbColorOfIris.SelectedColor = this.previewBaltie.ColorOfIris = this.colors[ 5 ];
				this.pbColorOfSkin.SelectedColor = this.previewBaltie.ColorOfSkin = this.colors[ 3 ];
			} finally {
				this.loading = false;
			}
		}

		/// <summary>
		/// Inverse of ToControls with the same slot mapping. It also recolors the preview, so
		/// picker edits show immediately.
		/// </summary>
		private void FromControls() {
			if( this.loading ) return;
			this.colors[ 1 ] = this.previewBaltie.ColorOfCap = this.pbColorOfCap.SelectedColor;
			this.colors[ 2 ] = this.previewBaltie.ColorOfCapStar =  this.pbColorOfCapStar.SelectedColor;
			this.colors[ 0 ] = this.previewBaltie.ColorOfCoat =  this.pbColorOfCoat.SelectedColor;
			this.colors[ 4 ] = this.previewBaltie.ColorOfEyeball = this.pbColorOfEyeball.SelectedColor;
			this.colors[ 6 ] = this.previewBaltie.ColorOfEyebrow = this.pbColorOfEyebrow.SelectedColor;
			this.colors[ 5 ] = this.previewBaltie.ColorOfIris = this.pbColorOfIris.SelectedColor;
			this.colors[ 3 ] = this.previewBaltie.ColorOfSkin = this.pbColorOfSkin.SelectedColor;
		}

		#region protected override void Dispose( bool disposing )

		/// <summary>
		/// Pauses the shared XSpace loop at most once per instance, balancing the EndPause issued
		/// in the constructor.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if( this.components != null ) {
					this.components.Dispose();
				}
				if( !this.spacePaused ) {
					XSpace.BeginPause();
					this.spacePaused = true;
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		protected internal override void OnLocalizationChanged( EventArgs e ) {
			base.OnLocalizationChanged( e );
			// Tooltips are taken from ModalFormEditor again whenever the language changes.
			this.btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
			this.btnOK.ToolTip = ModalFormEditor.ToolTipOK;
		}

		private bool spacePaused;
		private XWorld previewWorld;
		private MELMEREN.Baltie.Baltie previewBaltie;

		#region protected override void OnHandleCreated( EventArgs e )

		/// <summary>
		/// Set only when this control found XSpace stopped and started it, so OnHandleDestroyed
		/// stops only a loop this control started.
		/// </summary>
		private bool stopSpace;

		protected override void OnHandleCreated( EventArgs e ) {
			// Registers the preview world with XSpace for as long as the window handle exists.
			XSpace.Add( this.previewWorld );
			base.OnHandleCreated( e );
			this.stopSpace = false;
			if( !XSpace.IsRunning ) {
				XSpace.Start();
				this.stopSpace = true;
			}
		}
		#endregion

		#region protected override void OnHandleDestroyed( EventArgs e )

		protected override void OnHandleDestroyed( EventArgs e ) {
			// The world is removed even when the loop keeps running because it was already running
			// before this control started.
			XSpace.Remove( this.previewWorld );
			base.OnHandleDestroyed( e );
			if( this.stopSpace ) {
				XSpace.Stop();
			}
		}
		#endregion

		#region private void InitializeComponent()
		/// <summary>
		/// Lays out the preview on the left, labels and pickers stacked on the right at 24-pixel
		/// steps, and palette swatches in a row along the top. All seven pickers share the same
		/// three event handlers.
		/// </summary>
		private void InitializeComponent() {
			this.viewportPanel = new MELMEREN.XSpace.XViewportInputPanel();
			this.controlBase1 = new MELMEREN.Windows.Forms.ControlBase();
			this.btnCancel = new MELMEREN.Windows.Forms.FlatButton();
			this.btnOK = new MELMEREN.Windows.Forms.FlatButton();
			this.lblColorOfCap = new System.Windows.Forms.Label();
			this.lblColorOfCapStar = new System.Windows.Forms.Label();
			this.lblColorOfCoat = new System.Windows.Forms.Label();
			this.lblColorOfEyeball = new System.Windows.Forms.Label();
			this.lblColorOfEyebrow = new System.Windows.Forms.Label();
			this.lblColorOfIris = new System.Windows.Forms.Label();
			this.lblColorOfSkin = new System.Windows.Forms.Label();
			this.pbColorOfCap = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfCapStar = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfCoat = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfEyeball = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfEyebrow = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfIris = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.pbColorOfSkin = new MELMEREN.Windows.Forms.ColorPickerControl();
			this.btnDefaultColors = new System.Windows.Forms.Button();
			this.btnColor2 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor3 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor1 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor4 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor6 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor5 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor7 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor9 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor8 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.btnColor0 = new SetBaltie3DsColorsControl.ColorFlatButton();
			this.SuspendLayout();
			// viewportPanel
			this.viewportPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right;
			this.viewportPanel.BackColor = System.Drawing.Color.Black;
			this.viewportPanel.CursorVisible = true;
			this.viewportPanel.FullScreen = false;
			this.viewportPanel.FullScreenSize = new System.Drawing.Size(0, 0);
			this.viewportPanel.InputEnabled = true;
			this.viewportPanel.Location = new System.Drawing.Point(1, 1);
			this.viewportPanel.Name = "viewportPanel";
			this.viewportPanel.Size = new System.Drawing.Size(274, 262);
			this.viewportPanel.TabIndex = 0;
			// controlBase1
			this.controlBase1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right;
			this.controlBase1.BorderColor = System.Drawing.Color.Gray;
			this.controlBase1.BorderStyle = MELMEREN.Windows.Forms.BorderStyle.Client;
			this.controlBase1.Location = new System.Drawing.Point(0, 0);
			this.controlBase1.Name = "controlBase1";
			this.controlBase1.Size = new System.Drawing.Size(276, 264);
			this.controlBase1.TabIndex = 1;
			this.controlBase1.Text = "controlBase1";
			// btnCancel
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom
						| System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.Location = new System.Drawing.Point(488, 240);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(32, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// btnOK
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom
						| System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Location = new System.Drawing.Point(448, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(32, 24);
			this.btnOK.TabIndex = 3;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// lblColorOfCap
			this.lblColorOfCap.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfCap.Location = new System.Drawing.Point(296, 32);
			this.lblColorOfCap.Name = "lblColorOfCap";
			this.lblColorOfCap.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfCap.TabIndex = 5;
			this.lblColorOfCap.Text = "Color of cap :";
			this.lblColorOfCap.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfCapStar
			this.lblColorOfCapStar.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfCapStar.Location = new System.Drawing.Point(296, 56);
			this.lblColorOfCapStar.Name = "lblColorOfCapStar";
			this.lblColorOfCapStar.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfCapStar.TabIndex = 6;
			this.lblColorOfCapStar.Text = "Color of cap star :";
			this.lblColorOfCapStar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfCoat
			this.lblColorOfCoat.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfCoat.Location = new System.Drawing.Point(296, 80);
			this.lblColorOfCoat.Name = "lblColorOfCoat";
			this.lblColorOfCoat.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfCoat.TabIndex = 7;
			this.lblColorOfCoat.Text = "Color of coat :";
			this.lblColorOfCoat.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfEyeball
			this.lblColorOfEyeball.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfEyeball.Location = new System.Drawing.Point(296, 104);
			this.lblColorOfEyeball.Name = "lblColorOfEyeball";
			this.lblColorOfEyeball.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfEyeball.TabIndex = 8;
			this.lblColorOfEyeball.Text = "Color of eyeball :";
			this.lblColorOfEyeball.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfEyebrow
			this.lblColorOfEyebrow.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfEyebrow.Location = new System.Drawing.Point(296, 128);
			this.lblColorOfEyebrow.Name = "lblColorOfEyebrow";
			this.lblColorOfEyebrow.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfEyebrow.TabIndex = 9;
			this.lblColorOfEyebrow.Text = "Color of eyebrow :";
			this.lblColorOfEyebrow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfIris
			this.lblColorOfIris.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfIris.Location = new System.Drawing.Point(296, 152);
			this.lblColorOfIris.Name = "lblColorOfIris";
			this.lblColorOfIris.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfIris.TabIndex = 10;
			this.lblColorOfIris.Text = "Color of iris :";
			this.lblColorOfIris.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// lblColorOfSkin
			this.lblColorOfSkin.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right;
			this.lblColorOfSkin.Location = new System.Drawing.Point(296, 176);
			this.lblColorOfSkin.Name = "lblColorOfSkin";
			this.lblColorOfSkin.Size = new System.Drawing.Size(120, 23);
			this.lblColorOfSkin.TabIndex = 11;
			this.lblColorOfSkin.Text = "Color of skin :";
			this.lblColorOfSkin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// pbColorOfCap
			this.pbColorOfCap.ColorDialogOwner = null;
			this.pbColorOfCap.Flat = false;
			this.pbColorOfCap.Location = new System.Drawing.Point(440, 32);
			this.pbColorOfCap.Name = "pbColorOfCap";
			this.pbColorOfCap.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfCap.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfCap.TabIndex = 12;
			this.pbColorOfCap.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfCap.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfCap.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfCapStar
			this.pbColorOfCapStar.ColorDialogOwner = null;
			this.pbColorOfCapStar.Flat = false;
			this.pbColorOfCapStar.Location = new System.Drawing.Point(440, 56);
			this.pbColorOfCapStar.Name = "pbColorOfCapStar";
			this.pbColorOfCapStar.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfCapStar.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfCapStar.TabIndex = 13;
			this.pbColorOfCapStar.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfCapStar.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfCapStar.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfCoat
			this.pbColorOfCoat.ColorDialogOwner = null;
			this.pbColorOfCoat.Flat = false;
			this.pbColorOfCoat.Location = new System.Drawing.Point(440, 80);
			this.pbColorOfCoat.Name = "pbColorOfCoat";
			this.pbColorOfCoat.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfCoat.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfCoat.TabIndex = 14;
			this.pbColorOfCoat.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfCoat.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfCoat.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfEyeball
			this.pbColorOfEyeball.ColorDialogOwner = null;
			this.pbColorOfEyeball.Flat = false;
			this.pbColorOfEyeball.Location = new System.Drawing.Point(440, 104);
			this.pbColorOfEyeball.Name = "pbColorOfEyeball";
			this.pbColorOfEyeball.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfEyeball.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfEyeball.TabIndex = 15;
			this.pbColorOfEyeball.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfEyeball.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfEyeball.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfEyebrow
			this.pbColorOfEyebrow.ColorDialogOwner = null;
			this.pbColorOfEyebrow.Flat = false;
			this.pbColorOfEyebrow.Location = new System.Drawing.Point(440, 128);
			this.pbColorOfEyebrow.Name = "pbColorOfEyebrow";
			this.pbColorOfEyebrow.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfEyebrow.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfEyebrow.TabIndex = 16;
			this.pbColorOfEyebrow.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfEyebrow.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfEyebrow.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfIris
			this.pbColorOfIris.ColorDialogOwner = null;
			this.pbColorOfIris.Flat = false;
			this.pbColorOfIris.Location = new System.Drawing.Point(440, 152);
			this.pbColorOfIris.Name = "pbColorOfIris";
			this.pbColorOfIris.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfIris.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfIris.TabIndex = 17;
			this.pbColorOfIris.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfIris.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfIris.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// pbColorOfSkin
			this.pbColorOfSkin.ColorDialogOwner = null;
			this.pbColorOfSkin.Flat = false;
			this.pbColorOfSkin.Location = new System.Drawing.Point(440, 176);
			this.pbColorOfSkin.Name = "pbColorOfSkin";
			this.pbColorOfSkin.SelectedColor = System.Drawing.Color.Black;
			this.pbColorOfSkin.Size = new System.Drawing.Size(64, 24);
			this.pbColorOfSkin.TabIndex = 18;
			this.pbColorOfSkin.DeactivedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_DeactivedColorDialogPicker);
			this.pbColorOfSkin.SelectedColorChanged += new System.EventHandler(this.colorPickerControl1_SelectedColorChanged);
			this.pbColorOfSkin.ActivatedColorDialogPicker += new System.EventHandler(this.pbColorOfCap_ActivatedColorDialogPicker);
			// btnDefaultColors
			this.btnDefaultColors.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnDefaultColors.Location = new System.Drawing.Point(280, 240);
			this.btnDefaultColors.Name = "btnDefaultColors";
			this.btnDefaultColors.Size = new System.Drawing.Size(112, 24);
			this.btnDefaultColors.TabIndex = 19;
			this.btnDefaultColors.Text = "Default colors";
			this.btnDefaultColors.Click += new System.EventHandler(this.btnDefaultColors_Click);
			// btnColor2
			this.btnColor2.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor2.Location = new System.Drawing.Point(340, 3);
			this.btnColor2.Name = "btnColor2";
			this.btnColor2.Size = new System.Drawing.Size(20, 20);
			this.btnColor2.TabIndex = 20;
			this.btnColor2.Click += new System.EventHandler(this.btnColor2_Click);
			// btnColor3
			this.btnColor3.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor3.Location = new System.Drawing.Point(360, 3);
			this.btnColor3.Name = "btnColor3";
			this.btnColor3.Size = new System.Drawing.Size(20, 20);
			this.btnColor3.TabIndex = 20;
			this.btnColor3.Click += new System.EventHandler(this.btnColor3_Click);
			// btnColor1
			this.btnColor1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor1.Location = new System.Drawing.Point(320, 3);
			this.btnColor1.Name = "btnColor1";
			this.btnColor1.Size = new System.Drawing.Size(20, 20);
			this.btnColor1.TabIndex = 20;
			this.btnColor1.Click += new System.EventHandler(this.btnColor1_Click);
			// btnColor4
			this.btnColor4.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor4.Location = new System.Drawing.Point(380, 3);
			this.btnColor4.Name = "btnColor4";
			this.btnColor4.Size = new System.Drawing.Size(20, 20);
			this.btnColor4.TabIndex = 20;
			this.btnColor4.Click += new System.EventHandler(this.btnColor4_Click);
			// btnColor6
			this.btnColor6.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor6.Location = new System.Drawing.Point(420, 3);
			this.btnColor6.Name = "btnColor6";
			this.btnColor6.Size = new System.Drawing.Size(20, 20);
			this.btnColor6.TabIndex = 20;
			this.btnColor6.Click += new System.EventHandler(this.btnColor6_Click);
			// btnColor5
			this.btnColor5.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor5.Location = new System.Drawing.Point(400, 3);
			this.btnColor5.Name = "btnColor5";
			this.btnColor5.Size = new System.Drawing.Size(20, 20);
			this.btnColor5.TabIndex = 20;
			this.btnColor5.Click += new System.EventHandler(this.btnColor5_Click);
			// btnColor7
			this.btnColor7.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor7.Location = new System.Drawing.Point(440, 3);
			this.btnColor7.Name = "btnColor7";
			this.btnColor7.Size = new System.Drawing.Size(20, 20);
			this.btnColor7.TabIndex = 20;
			this.btnColor7.Click += new System.EventHandler(this.btnColor7_Click);
			// btnColor9
			this.btnColor9.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor9.Location = new System.Drawing.Point(480, 3);
			this.btnColor9.Name = "btnColor9";
			this.btnColor9.Size = new System.Drawing.Size(20, 20);
			this.btnColor9.TabIndex = 20;
			this.btnColor9.Click += new System.EventHandler(this.btnColor9_Click);
			// btnColor8
			this.btnColor8.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor8.Location = new System.Drawing.Point(460, 3);
			this.btnColor8.Name = "btnColor8";
			this.btnColor8.Size = new System.Drawing.Size(20, 20);
			this.btnColor8.TabIndex = 20;
			this.btnColor8.Click += new System.EventHandler(this.btnColor8_Click);
			// btnColor0
			this.btnColor0.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnColor0.Location = new System.Drawing.Point(300, 3);
			this.btnColor0.Name = "btnColor0";
			this.btnColor0.Size = new System.Drawing.Size(20, 20);
			this.btnColor0.TabIndex = 20;
			this.btnColor0.Click += new System.EventHandler(this.btnColor0_Click);
			// SetBaltie3DsColorsControl
			this.Controls.Add(this.btnColor2);
			this.Controls.Add(this.btnDefaultColors);
			this.Controls.Add(this.pbColorOfSkin);
			this.Controls.Add(this.pbColorOfIris);
			this.Controls.Add(this.pbColorOfEyebrow);
			this.Controls.Add(this.pbColorOfEyeball);
			this.Controls.Add(this.pbColorOfCoat);
			this.Controls.Add(this.pbColorOfCapStar);
			this.Controls.Add(this.pbColorOfCap);
			this.Controls.Add(this.lblColorOfSkin);
			this.Controls.Add(this.lblColorOfIris);
			this.Controls.Add(this.lblColorOfEyebrow);
			this.Controls.Add(this.lblColorOfEyeball);
			this.Controls.Add(this.lblColorOfCoat);
			this.Controls.Add(this.lblColorOfCapStar);
			this.Controls.Add(this.lblColorOfCap);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.viewportPanel);
			this.Controls.Add(this.controlBase1);
			this.Controls.Add(this.btnColor3);
			this.Controls.Add(this.btnColor1);
			this.Controls.Add(this.btnColor4);
			this.Controls.Add(this.btnColor6);
			this.Controls.Add(this.btnColor5);
			this.Controls.Add(this.btnColor7);
			this.Controls.Add(this.btnColor9);
			this.Controls.Add(this.btnColor8);
			this.Controls.Add(this.btnColor0);
			this.Name = "SetBaltie3DsColorsControl";
			this.Size = new System.Drawing.Size(520, 264);
			this.ResumeLayout(false);
		}
		#endregion
		/// <summary>
		/// Palette swatch that draws its BackColor as an inset square over the normal flat button
		/// face.
		/// </summary>
		public class ColorFlatButton : MELMEREN.Windows.Forms.FlatButton {
			protected override void OnPaint( PaintEventArgs e ) {
				base.OnPaint( e );
				Graphics g = e.Graphics;
				Rectangle rect = this.ClientRectangle;
				// Shifts the swatch by one pixel while it is pressed with the pointer over it, or
				// while Pushed, so it appears to sink.
				short offset = ( short ) ( ( this.IsButtonDown && this.IsOver || this.Pushed ? 1 : 0 ) );
				rect.X += offset;
				rect.Y += offset;
				byte leftOffset = 3, rightOffset = 3;
				// Insets 3 pixels per side. For a 20x20 button the rectangle is (3,3,13,13);
				// DrawRectangle covers width+1 pixels, so the border spans pixels 3 through 16 and
				// leaves 3 free on the far side. When pressed, it starts at (4,4).
				Rectangle rect2 = new Rectangle( rect.Left + leftOffset, rect.Top + leftOffset,
					rect.Width - leftOffset - rightOffset - 1, rect.Height - leftOffset * 2 - 1 );
				// Fill the colored area
				using( SolidBrush brush = new SolidBrush( this.BackColor ) ) {
					g.FillRectangle( brush, rect2 );
				}
				// Check for disabled state
				if( !this.Enabled ) {
					// Lays a semi-transparent gray wash over the swatch when the button is
					// disabled.
					using( Brush brush = new SolidBrush( Color.FromArgb( 150, SystemColors.GrayText ) ) ) {
						g.FillRectangle( brush, rect2 );
					}
				}
				// Draw the border
				Pen pen = Pens.Black;
				g.DrawRectangle( pen, rect2 );
			}
		}
		/// <summary>
		/// Raised by the OK and Cancel buttons; the control does nothing else on either click.
		/// </summary>
		public event EventHandler OkClicked;
		public event EventHandler CancelClicked;
		protected void OnOkClicked( EventArgs e ) {
			if( this.OkClicked != null ) this.OkClicked( this, e );
		}
		protected void OnCancelClicked( EventArgs e ) {
			if( this.CancelClicked != null ) this.CancelClicked( this, e );
		}

		private void btnCancel_Click( object sender, EventArgs e ) {
			this.OnCancelClicked( e );
		}

		private void btnOK_Click( object sender, EventArgs e ) {
			this.OnOkClicked( e );
		}

		/// <summary>
		/// Shared by all seven pickers, and rereads every picker rather than only the sender.
		/// </summary>
		private void colorPickerControl1_SelectedColorChanged( object sender, EventArgs e ) {
			this.FromControls();
		}

		private void btnDefaultColors_Click( object sender, EventArgs e ) {
			// Suppresses the per-picker FromControls calls while the pickers change, then syncs
			// once at the end.
			this.loading = true;
			// When the default equals the first palette entry, cap and coat take Baltie's own
			// defaults; otherwise both take defaultColor. The other five parts always reset to
			// Baltie defaults.
			if( this.defaultColor == AbstractCharacter.Colors[ 0 ][ 0 ] ) {
				this.pbColorOfCap.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfCap;
				this.pbColorOfCoat.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfCoat;
			} else {
				this.pbColorOfCap.SelectedColor = this.defaultColor;
				this.pbColorOfCoat.SelectedColor = this.defaultColor;
			}
			this.pbColorOfCapStar.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfCapStar;
			this.pbColorOfEyeball.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfEyeball;
			this.pbColorOfEyebrow.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfEyebrow;
			this.pbColorOfIris.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfIris;
			this.pbColorOfSkin.SelectedColor = MELMEREN.Baltie.Baltie.DefaultColorOfSkin;
			this.loading = false;
			this.FromControls();
		}

		private void btnColor0_Click( object sender, EventArgs e ) {
			// Palette clicks recolor only coat and cap (slots 0 and 1) and leave the other five
			// parts alone. This first swatch writes Baltie.DefaultColor, while its face shows
			// AbstractCharacter.Colors[0][0].
			this.colors[ 1 ] = this.colors[ 0 ] = MELMEREN.Baltie.Baltie.DefaultColor;
			this.ToControls();
		}

		private void btnColor1_Click( object sender, EventArgs e ) {
			// Works like btnColor0 but with palette entry 1. The handlers below differ from this
			// one only in the index.
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 1 ][ 0 ];
			this.ToControls();
		}

		private void btnColor2_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 2 ][ 0 ];
			this.ToControls();
		}

		private void btnColor3_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 3 ][ 0 ];
			this.ToControls();
		}

		private void btnColor4_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 4 ][ 0 ];
			this.ToControls();
		}

		private void btnColor5_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 5 ][ 0 ];
			this.ToControls();
		}

		private void btnColor6_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 6 ][ 0 ];
			this.ToControls();
		}

		private void btnColor7_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 7 ][ 0 ];
			this.ToControls();
		}

		private void btnColor8_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 8 ][ 0 ];
			this.ToControls();
		}

		private void btnColor9_Click( object sender, EventArgs e ) {
			this.colors[ 1 ] = this.colors[ 0 ] = AbstractCharacter.Colors[ 9 ][ 0 ];
			this.ToControls();
		}

		/// <summary>
		/// Runs when any picker opens its color dialog. It stops a ModalFormEditor parent from
		/// auto-hiding until the deactivated handler clears the flag. The dialog is owned by the
		/// parent form's owner when there is one, else by the parent form itself, which may be
		/// null.
		/// </summary>
		private void pbColorOfCap_ActivatedColorDialogPicker( object sender, EventArgs e ) {

			Form f = this.ParentForm;
			if( f is ModalFormEditor ) {
				( ( ModalFormEditor )f ).SuspendAutoHide = true;
			}

			if( f != null && f.Owner != null ) {
				f = f.Owner;
			}

			this.pbColorOfCap.ColorDialogOwner =
			this.pbColorOfCapStar.ColorDialogOwner =
			this.pbColorOfCoat.ColorDialogOwner =
			this.pbColorOfEyeball.ColorDialogOwner =
			this.pbColorOfEyebrow.ColorDialogOwner =
			this.pbColorOfIris.ColorDialogOwner =
			this.pbColorOfSkin.ColorDialogOwner = f;

		}

		/// <summary>
		/// Restores auto-hide on a ModalFormEditor parent when a picker reports that its dialog was
		/// deactivated.
		/// </summary>
		private void pbColorOfCap_DeactivedColorDialogPicker( object sender, EventArgs e ) {
			Form f = this.ParentForm;
			if( f is ModalFormEditor ) {
				( ( ModalFormEditor )f ).SuspendAutoHide = false;
			}
		}
	}
}
