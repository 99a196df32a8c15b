/*
 * A WinForms user control lets the user pick a data type by pushing one icon button in a grid,
 * with a checkbox and a companion button for the array variant, and keeps the choice as a
 * type-name string. Each type button's click handler calls SetTypeName, which goes through
 * UpdateTypeName: it unpushes the old button, pushes the button GetOwnedFlatButton resolves for
 * the new name, refreshes the array tooltip and raises TypeNameChanged. The array state lives only
 * in isArray, which changes only when IsArray is set. Toggling the checkbox merely raises
 * ArrayButtonClicked, so a subscriber has to set IsArray. Setting IsArray redraws the icons and
 * reloads the tooltips.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.Baltie4;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Control for choosing a data type with icon buttons.
	/// </summary>
	public class TypeEditorControl : MELMEREN.Windows.Forms.UserControl
	{
		private bool isArray;
		private bool allowArrayButton;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		#region UI-Controls

        private EditorButton btnArrayNormal;
		private EditorButton btnTypeUser;
        private EditorButton btnTypeFloat;
		private EditorButton btnTypeString;
		private EditorButton btnTypeInt;
        private EditorButton btnTypeVoid;
        private System.Windows.Forms.CheckBox cbArray;
        private EditorButton btnTypeDouble;
		private EditorButton btnTypeBool;
		private EditorButton btnTypeChar;
		private EditorButton btnTypeObject;
        private EditorButton btnTypeXText2D;
        private EditorButton btnTypePoint;
        private EditorButton btnTypeRectangle;
		private EditorButton btnTypeXSimpleSpriteAnimator;
		private EditorButton btnTypeBaltie2DTile;
		private EditorButton btnTypeKeys;
        private EditorButton btnTypeXSprite;
		#endregion

		#region Constructions
		#region TypeEditorControl methods (including constructors)
		/// <summary>
		/// Initializes a new instance of <see cref="TypeEditorControl"/>.
		/// </summary>
		public TypeEditorControl():base()
		{
			// InitializeComponent has to run first, because the calls below use the buttons it
			// creates. UpdateTypeName is called directly because SetTypeName would skip "int",
			// which the field already holds, and the int button would not be pushed.
			InitializeComponent();
			UpdateTypeName("int");
			LoadTypeStrings();
			LoadTypeIcons();
		}
        private string GetString(string str)
        {
            return LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.TypeEditorControl." + str);			
        }
		public bool IsUserType
		{
			get
			{
				// True whenever the user-type button is pushed, which includes any unrecognised
				// type name and also "void" while ShowVoidType is false.
				return this.btnTypeUser.Pushed;
			}

			set
			{
				// If the button is already pushed, nothing is raised again; otherwise the click
				// handler stores the empty type name and raises TypeNameChanged.
				if(btnTypeUser.Pushed)
					return;
				btnTypeUser_Click(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the array 
		/// </summary>
		public bool IsArray
		{
			get
			{
				return isArray;
			}
			set
			{
				if(value != isArray)
				{
					// isArray is assigned before the checkbox is synced, so cbArray_CheckedChanged
					// sees the two equal and does not raise ArrayButtonClicked for this
					// programmatic change.
					isArray = value;
					cbArray.Checked = value;

					// Both the icons and the tooltip keys depend on isArray, so both are rebuilt
					// after a change.
					LoadTypeIcons();
					LoadTypeStrings();
				}
			}
		}

		/// <summary>
		/// Gets or sets if the type array button should be visible.
		/// </summary>
		public bool AllowArrayButton
		{
			get
			{
				return allowArrayButton;
			}
			set
			{
				if(value != allowArrayButton)
				{
					allowArrayButton = value;
                    // The checkbox and the array button are shown or hidden together.
                    cbArray.Visible = btnArrayNormal.Visible = value;
				}
			}
		}

		/// <summary>
		/// Sets the value of the typee name field.
		/// </summary>
		/// <param name="typeName"></param>
		public void SetTypeName(string typeName)
		{
			// The comparison is ordinal and case-sensitive, so "Int" is not "int": it gets stored
			// and resolves to the user-type button. An equal name raises no TypeNameChanged.
			if(this.typeName != typeName)
				UpdateTypeName(typeName);			
		}
		
		/// <summary>
		/// Gets the typename of the current type (read only).
		/// </summary>
		[Browsable(false)]
		public string TypeName
		{
			get
			{
				return this.typeName;
			}
		}
		
		/// <summary>
		/// Hiding the void button also changes how "void" is resolved in GetOwnedFlatButton.
		/// Kept in its own field: the button's Visible reads false while the control is hidden.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowVoidType
		{
			get
			{
				return showVoidType;
			}
			set
			{
				this.btnTypeVoid.Visible = showVoidType = value;
			}
		}
		private bool showVoidType = true;

		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowTypeUser
		{
			get
			{
				return this.btnTypeUser.Visible;
			}
			set
			{
				if(this.btnTypeUser.Visible != value)
				{
					this.btnTypeUser.Visible = value;
				}
			}
		}
		
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool ShowObjectType
		{
			get
			{
				return this.btnTypeObject.Visible;
			}
			set
			{
				if(this.btnTypeObject.Visible != value)
				{
					this.btnTypeObject.Visible = value;
				}
			}
		}
		#endregion

		#region Basic Button Click Handlers
		private void btnTypeInt_Click(object sender, System.EventArgs e)
		{
			SetTypeName("int");
		}

		private void btnTypeFloat_Click(object sender, System.EventArgs e)
		{
			SetTypeName("float");
		}

		private void btnTypeString_Click(object sender, System.EventArgs e)
		{
			SetTypeName("string");
		}

		/// <summary>
		/// An explicit backing delegate lets cbArray_CheckedChanged test for subscribers before
		/// raising.
		/// </summary>
		private EventHandler arrayButtonClicked;
		public event EventHandler ArrayButtonClicked
		{
			add { arrayButtonClicked += value; }
			remove { arrayButtonClicked -= value; }
		}
		private void cbArray_CheckedChanged(object sender, System.EventArgs e)
		{
			// This fires only when the checkbox disagrees with IsArray, that is, after a user
			// toggle. The control itself leaves isArray unchanged; a handler must set IsArray,
			// which brings the two back into agreement.
			if(arrayButtonClicked != null && cbArray.Checked != IsArray)
				arrayButtonClicked(this, e);
		}
		private void btnArrayNormal_Click(object sender, System.EventArgs e)
		{
            // This routes through the same CheckedChanged path as clicking the checkbox.
            cbArray.Checked = !cbArray.Checked;
        }

		private void btnTypeUser_Click(object sender, System.EventArgs e)
		{
			// The user type is stored as the empty string, which GetOwnedFlatButton's default case
			// maps back to btnTypeUser.
			SetTypeName("");
        }
        private void LoadTypeStrings()
		{
			// Localised lookups are skipped in the designer.
			if(!DesignMode)
			{
				// The suffix turns a key such as "...Type.Int.ToolTip" into
				// "...Type.Int.Array.ToolTip". The void and array-button keys never take it.
				string arrayString="";
				if(isArray)
					arrayString = ".Array";

				btnTypeXSprite.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.XSprite" + arrayString + ".ToolTip");
				btnTypeXSimpleSpriteAnimator.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.XSimpleSpriteAnimator" + arrayString + ".ToolTip");
				btnTypeKeys.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Keys" + arrayString + ".ToolTip");
				btnTypeBaltie2DTile.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Baltie2DTile" + arrayString + ".ToolTip");
				btnTypeRectangle.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Rectangle" + arrayString + ".ToolTip");
				btnTypeXText2D.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.XText2D" + arrayString + ".ToolTip");
                btnTypePoint.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Point" + arrayString + ".ToolTip");
                btnTypeObject.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Object" + arrayString + ".ToolTip");
				btnTypeDouble.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Double" + arrayString + ".ToolTip");
				btnTypeChar.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Char" + arrayString + ".ToolTip");
				btnTypeBool.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Bool" + arrayString + ".ToolTip");
				btnTypeFloat.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Float" + arrayString + ".ToolTip");
				btnTypeInt.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Int" + arrayString + ".ToolTip");
				btnTypeVoid.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Void.ToolTip");
				btnTypeString.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.String" + arrayString + ".ToolTip");
                btnTypeUser.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.UserType" + arrayString + ".ToolTip");
                btnArrayNormal.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Array.ToolTip");
				// The array button's tooltip, set generically above, is applied again for the
				// currently selected type.
				FlatButtonBase fb=GetOwnedFlatButton(typeName);
				if(fb != null)
					UpdateArrayButtonToolTip(fb);
			}			
		}


		private void LoadTypeIcons()
		{
			// These seven types take fixed images from the shared image list, so unlike the
			// CreateBitmap icons they look the same whether or not isArray is set.
			btnTypeXSprite.Image = GraphicsTheme.ImageList.Images[888];
			btnTypeRectangle.Image = GraphicsTheme.ImageList.Images[991];
			btnTypeXText2D.Image = GraphicsTheme.ImageList.Images[988];
            btnTypePoint.Image = GraphicsTheme.ImageList.Images[990];
			btnTypeBaltie2DTile.Image = GraphicsTheme.ImageList.Images[1020];
			btnTypeKeys.Image = GraphicsTheme.ImageList.Images[1021];
			btnTypeXSimpleSpriteAnimator.Image = GraphicsTheme.ImageList.Images[1022];
            btnTypeObject.Image = CreateBitmap("object");
			btnTypeDouble.Image = CreateBitmap("double");
			btnTypeBool.Image = CreateBitmap("bool");
			btnTypeChar.Image = CreateBitmap("char");
			btnTypeFloat.Image = CreateBitmap("float");
            btnTypeVoid.Image = CreateBitmap("void");
            btnTypeInt.Image = CreateBitmap("int");
			btnTypeString.Image = CreateBitmap("string");
			btnTypeUser.Image = CreateBitmap("");
			// The array button shows a glyph instead of a bitmap, and the glyph is marked as being
			// in design mode.
			Glyph g=GlyphFactory.CreateInstance(new SquareBracketCommand(IconDirection.Vizual3));
			g.DesignMode = true;
			btnArrayNormal.Glyph = g;
		}
		
		private Image CreateBitmap(string type)
		{
			// For example, "int" becomes "int[]", so the primer lookup below resolves the array
			// form.
			if(isArray)
				type += "[]";

			Bitmap bmp = new Bitmap(20,20);
			using(Graphics g=Graphics.FromImage(bmp))
			{
				PrimerInfo pi=FieldImageCreator.GetFieldPrimerIndex(type);
				// A negative index means there is no primer image, and the bitmap is left with
				// only the border.
				if(pi.PrimerIndex >= 0)
					GraphicsTheme.ImageList.Draw(g, -5, -5, pi.PrimerIndex);

				g.DrawRectangle(Pens.DarkGray, 0, 0, 19, 19);
			}
			if(isArray)
			{

				// The array icon is 24×24 and holds two copies of the 20×20 cell shifted 4 pixels
				// apart. The one drawn second, at (0, 4), covers the first, at (4, 0), so the pair
				// looks like a stack.
				Bitmap arrayBmp = new Bitmap(24,24);
				using(Graphics g=Graphics.FromImage(arrayBmp))
				{
					g.Clear(Color.Transparent);
					g.DrawImage(bmp, 4, 0);
					g.DrawImage(bmp, 0, 4);
				}
				// The single-cell bitmap has been copied onto the stacked one and is no longer
				// needed.
				bmp.Dispose();
				bmp = arrayBmp;
			}


			return bmp;
		}
		#endregion

		#region Type Change Helper Methods
		private void UpdateTypeName(string value)
		{
			// The old button is unpushed before typeName changes, because the lookup uses the
			// current field value. Names that share btnTypeUser, such as "" and "foo", unpush and
			// re-push the same button.
			GetOwnedFlatButton(typeName).Pushed = false;
			typeName = value;
			FlatButtonBase fb=GetOwnedFlatButton(typeName);
			fb.Pushed = true;
			UpdateArrayButtonToolTip(fb);
			// This is raised on every call, including the constructor's re-selection of "int".
			OnTypeNameChanged(EventArgs.Empty);
		}

		private void UpdateArrayButtonToolTip(FlatButtonBase button)
		{
			string arrayString = null;
			// Only whether a button has an entry matters. Every listed button gives the array
			// button the same generic tooltip, while btnTypeVoid has no entry and leaves the
			// tooltip unchanged.
			if(button == btnTypeFloat)
				arrayString = "Float";
			else if(button == btnTypeBool)
				arrayString = "Bool";
			else if(button == btnTypeChar)
				arrayString = "Char";
			else if(button == btnTypeObject)
				arrayString = "Object";
			else if(button == btnTypeDouble)
				arrayString = "Double";
			else if(button == btnTypeInt)
				arrayString = "Int";
			else if(button == btnTypeString)
				arrayString = "String";
			else if(button == btnTypeXText2D)
				arrayString = "XText2D";
			else if(button == btnTypeRectangle)
				arrayString = "Rectangle";
			else if(button == btnTypePoint)
				arrayString = "Point";
			else if(button == btnTypeUser)
				arrayString = "UserType";
			else if(button == btnTypeBaltie2DTile)
				arrayString = "Baltie2DTile";
			else if(button == btnTypeKeys)
				arrayString = "Keys";
			else if(button == btnTypeXSimpleSpriteAnimator)
				arrayString = "XSimpleSpriteAnimator";
			else if(button == btnTypeXSprite)
				arrayString = "XSprite";

			if(arrayString != null)
				btnArrayNormal.ToolTip = LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Type.Array.ToolTip");
		}

		/// <summary>
		/// This holds the raw name exactly as it was set, not a canonical one, and starts as "int"
		/// to match the constructor's initial selection.
		/// </summary>
		string typeName="int";
		public event EventHandler TypeNameChanged;
		/// <summary>
		/// Raises the <see cref="TypeNameChanged"/> event.
		/// </summary>
		/// <param name="e"></param>
		protected void OnTypeNameChanged(EventArgs e)
		{
			if(TypeNameChanged != null)
				TypeNameChanged(this, e);
		}
		#endregion

		#region Dispose(bool disposing)
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// InitializeComponent never assigns components, so the null check is what prevents
				// a NullReferenceException here.
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region GetOwnedFlatButton(string value)
		private FlatButtonBase GetOwnedFlatButton(string value)
		{
			// GetOwnedFlatButton never returns null: any name not matched, including null and "",
			// falls to btnTypeUser. The built-in names match in lowercase and the others only in
			// their capitalised form.
			switch(value)
			{
				case "Rectangle": return btnTypeRectangle; 
				case "XText2D": return btnTypeXText2D; 
				case "Point": return btnTypePoint; 
				case "object": return btnTypeObject; 
				case "bool": return btnTypeBool; 
				case "double": return btnTypeDouble;
				case "char": return btnTypeChar;
				case "int": return btnTypeInt;
				case "float": return btnTypeFloat;
				case "string": return btnTypeString;
				case "Baltie2DTile": return btnTypeBaltie2DTile;
				case "Keys": return btnTypeKeys;
				case "XSimpleSpriteAnimator": return btnTypeXSimpleSpriteAnimator;
				case "XSprite": return btnTypeXSprite;
				case "void":
					// When the void button is hidden, "void" resolves to the user-type button, so
					// a hidden button is never pushed.
					if(ShowVoidType)
						return btnTypeVoid;
					return btnTypeUser;
				default: return btnTypeUser;
			}
		}
		#endregion
		#endregion
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.btnArrayNormal = new EditorButton();
            this.btnTypeUser = new EditorButton();
            this.btnTypeFloat = new EditorButton();
            this.btnTypeString = new EditorButton();
            this.btnTypeInt = new EditorButton();
            this.btnTypeVoid = new EditorButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnTypeDouble = new EditorButton();
            this.btnTypeBool = new EditorButton();
            this.btnTypeChar = new EditorButton();
            this.cbArray = new System.Windows.Forms.CheckBox();
            this.btnTypeObject = new EditorButton();
            this.btnTypeXText2D = new EditorButton();
            this.btnTypeRectangle = new EditorButton();
            this.btnTypePoint = new EditorButton();
            this.btnTypeBaltie2DTile = new EditorButton();
            this.btnTypeXSimpleSpriteAnimator = new EditorButton();
            this.btnTypeXSprite = new EditorButton();
            this.btnTypeKeys = new EditorButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnArrayNormal
            // 
            this.btnArrayNormal.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnArrayNormal.Glyph = null;
            this.btnArrayNormal.HelpKeyword = null;
            this.btnArrayNormal.Location = new System.Drawing.Point(424, 0);
            this.btnArrayNormal.Name = "btnArrayNormal";
            this.btnArrayNormal.Size = new System.Drawing.Size(39, 29);
            this.btnArrayNormal.TabIndex = 42;
            this.btnArrayNormal.Text = "editorButton1";
            this.btnArrayNormal.Visible = false;
            this.btnArrayNormal.Click += new System.EventHandler(this.btnArrayNormal_Click);
            // 
            // btnTypeUser
            // 
            this.btnTypeUser.Focusable = false;
            this.btnTypeUser.Glyph = null;
            this.btnTypeUser.HelpKeyword = null;
            this.btnTypeUser.Location = new System.Drawing.Point(144, 0);
            this.btnTypeUser.Name = "btnTypeUser";
            this.btnTypeUser.Size = new System.Drawing.Size(39, 29);
            this.btnTypeUser.TabIndex = 38;
            this.btnTypeUser.Text = "user type";
            this.btnTypeUser.Click += new System.EventHandler(this.btnTypeUser_Click);
            // 
            // btnTypeFloat
            // 
            this.btnTypeFloat.Focusable = false;
            this.btnTypeFloat.Glyph = null;
            this.btnTypeFloat.Location = new System.Drawing.Point(48, 0);
            this.btnTypeFloat.Name = "btnTypeFloat";
            this.btnTypeFloat.Size = new System.Drawing.Size(39, 29);
            this.btnTypeFloat.TabIndex = 36;
            this.btnTypeFloat.Text = "float";
            this.btnTypeFloat.Click += new System.EventHandler(this.btnTypeFloat_Click);
            // 
            // btnTypeString
            // 
            this.btnTypeString.Focusable = false;
            this.btnTypeString.Glyph = null;
            this.btnTypeString.Location = new System.Drawing.Point(96, 0);
            this.btnTypeString.Name = "btnTypeString";
            this.btnTypeString.Size = new System.Drawing.Size(39, 29);
            this.btnTypeString.TabIndex = 37;
            this.btnTypeString.Text = "string";
            this.btnTypeString.Click += new System.EventHandler(this.btnTypeString_Click);
            // 
            // btnTypeInt
            // 
            this.btnTypeInt.Focusable = false;
            this.btnTypeInt.Glyph = null;
            this.btnTypeInt.Location = new System.Drawing.Point(0, 0);
            this.btnTypeInt.Name = "btnTypeInt";
            this.btnTypeInt.Size = new System.Drawing.Size(39, 29);
            this.btnTypeInt.TabIndex = 35;
            this.btnTypeInt.Text = "int";
            this.btnTypeInt.Click += new System.EventHandler(this.btnTypeInt_Click);
            // 
            // btnTypeXText2D
            // 
            this.btnTypeXText2D.Focusable = false;
            this.btnTypeXText2D.Glyph = null;
            this.btnTypeXText2D.Location = new System.Drawing.Point(192, 29);
            this.btnTypeXText2D.Name = "btnTypeXText2D";
            this.btnTypeXText2D.Size = new System.Drawing.Size(39, 29);
            this.btnTypeXText2D.TabIndex = 35;
            this.btnTypeXText2D.Text = "2D text";
            this.btnTypeXText2D.Click += new System.EventHandler(this.btnTypeXText2D_Click);
            // 
            // btnTypePoint
            // 
            this.btnTypePoint.Focusable = false;
            this.btnTypePoint.Glyph = null;
            this.btnTypePoint.Location = new System.Drawing.Point(192, 0);
            this.btnTypePoint.Name = "btnTypePoint";
            this.btnTypePoint.Size = new System.Drawing.Size(39, 29);
            this.btnTypePoint.TabIndex = 35;
            this.btnTypePoint.Text = "point";
            this.btnTypePoint.Click += new System.EventHandler(this.btnTypePoint_Click);
            // 
            // btnTypeRectangle
            // 
            this.btnTypeRectangle.Focusable = false;
            this.btnTypeRectangle.Glyph = null;
            this.btnTypeRectangle.Location = new System.Drawing.Point(240, 0);
            this.btnTypeRectangle.Name = "btnTypeRectangle";
            this.btnTypeRectangle.Size = new System.Drawing.Size(39, 29);
            this.btnTypeRectangle.TabIndex = 35;
            this.btnTypeRectangle.Text = "rectangle";
            this.btnTypeRectangle.Click += new System.EventHandler(this.btnTypeRectangle_Click);
            // 
            // btnTypeBaltie2DTile
            // 
            this.btnTypeBaltie2DTile.Focusable = false;
            this.btnTypeBaltie2DTile.Glyph = null;
            this.btnTypeBaltie2DTile.Location = new System.Drawing.Point(288, 0);
            this.btnTypeBaltie2DTile.Name = "btnTypeBaltie2DTile";
            this.btnTypeBaltie2DTile.Size = new System.Drawing.Size(39, 29);
            this.btnTypeBaltie2DTile.TabIndex = 36;
            this.btnTypeBaltie2DTile.Text = "tile";
            this.btnTypeBaltie2DTile.Click += new System.EventHandler(this.btnTypeBaltie2DTile_Click);
            // 
            // btnTypeKeys
            // 
            this.btnTypeKeys.Focusable = false;
            this.btnTypeKeys.Glyph = null;
            this.btnTypeKeys.Location = new System.Drawing.Point(240, 29);
            this.btnTypeKeys.Name = "btnTypeKeys";
            this.btnTypeKeys.Size = new System.Drawing.Size(39, 29);
            this.btnTypeKeys.TabIndex = 37;
            this.btnTypeKeys.Text = "key";
            this.btnTypeKeys.Click += new System.EventHandler(this.btnTypeKeys_Click);
            // 
            // btnTypeXSimpleSpriteAnimator
            // 
            this.btnTypeXSimpleSpriteAnimator.Focusable = false;
            this.btnTypeXSimpleSpriteAnimator.Glyph = null;
            this.btnTypeXSimpleSpriteAnimator.Location = new System.Drawing.Point(288, 29);
            this.btnTypeXSimpleSpriteAnimator.Name = "btnTypeXSimpleSpriteAnimator";
            this.btnTypeXSimpleSpriteAnimator.Size = new System.Drawing.Size(39, 29);
            this.btnTypeXSimpleSpriteAnimator.TabIndex = 38;
            this.btnTypeXSimpleSpriteAnimator.Text = "animation";
            this.btnTypeXSimpleSpriteAnimator.Click += new System.EventHandler(this.btnTypeXSimpleSpriteAnimator_Click);
            // 
            // btnTypeXSprite
            // 
            this.btnTypeXSprite.Focusable = false;
            this.btnTypeXSprite.Glyph = null;
            this.btnTypeXSprite.Location = new System.Drawing.Point(336, 0);
            this.btnTypeXSprite.Name = "btnTypeXSprite";
            this.btnTypeXSprite.Size = new System.Drawing.Size(39, 29);
            this.btnTypeXSprite.TabIndex = 38;
            this.btnTypeXSprite.Text = "sprite";
            this.btnTypeXSprite.Click += new System.EventHandler(this.btnTypeXSprite_Click);
            // 
            // btnTypeVoid
            // 
            this.btnTypeVoid.Focusable = false;
            this.btnTypeVoid.Glyph = null;
            this.btnTypeVoid.Location = new System.Drawing.Point(0, 0);
            this.btnTypeVoid.Name = "btnTypeVoid";
            this.btnTypeVoid.Size = new System.Drawing.Size(39, 29);
            this.btnTypeVoid.TabIndex = 46;
            this.btnTypeVoid.Text = "user type";
            this.btnTypeVoid.Click += new System.EventHandler(this.btnTypeVoid_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnTypeObject);
            this.panel1.Controls.Add(this.btnTypeDouble);
            this.panel1.Controls.Add(this.btnTypeBool);
            this.panel1.Controls.Add(this.btnTypeChar);
            this.panel1.Controls.Add(this.btnTypeFloat);
            this.panel1.Controls.Add(this.btnTypeUser);
            this.panel1.Controls.Add(this.btnTypeInt);
            this.panel1.Controls.Add(this.btnTypePoint);
            this.panel1.Controls.Add(this.btnTypeRectangle);
            this.panel1.Controls.Add(this.btnTypeXText2D);
            this.panel1.Controls.Add(this.btnTypeString);
            this.panel1.Controls.Add(this.btnTypeXSimpleSpriteAnimator);
            this.panel1.Controls.Add(this.btnTypeXSprite);
            this.panel1.Controls.Add(this.btnTypeBaltie2DTile);
            this.panel1.Controls.Add(this.btnTypeKeys);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(384, 72);
            this.panel1.TabIndex = 47;
            // 
            // btnTypeDouble
            // 
            this.btnTypeDouble.Focusable = false;
            this.btnTypeDouble.Glyph = null;
            this.btnTypeDouble.Location = new System.Drawing.Point(48, 29);
            this.btnTypeDouble.Name = "btnTypeDouble";
            this.btnTypeDouble.Size = new System.Drawing.Size(39, 29);
            this.btnTypeDouble.TabIndex = 41;
            this.btnTypeDouble.Text = "double";
            this.btnTypeDouble.Click += new System.EventHandler(this.btnTypeDouble_Click);
            // 
            // btnTypeBool
            // 
            this.btnTypeBool.Focusable = false;
            this.btnTypeBool.Glyph = null;
            this.btnTypeBool.Location = new System.Drawing.Point(0, 29);
            this.btnTypeBool.Name = "btnTypeBool";
            this.btnTypeBool.Size = new System.Drawing.Size(39, 29);
            this.btnTypeBool.TabIndex = 40;
            this.btnTypeBool.Text = "bool";
            this.btnTypeBool.Click += new System.EventHandler(this.btnTypeBool_Click);
            // 
            // btnTypeChar
            // 
            this.btnTypeChar.Focusable = false;
            this.btnTypeChar.Glyph = null;
            this.btnTypeChar.Location = new System.Drawing.Point(96, 29);
            this.btnTypeChar.Name = "btnTypeChar";
            this.btnTypeChar.Size = new System.Drawing.Size(39, 29);
            this.btnTypeChar.TabIndex = 42;
            this.btnTypeChar.Text = "char";
            this.btnTypeChar.Click += new System.EventHandler(this.btnTypeChar_Click);
            // 
            // cbArray
            // 
            this.cbArray.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.cbArray.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.cbArray.Location = new System.Drawing.Point(408, 0);
            this.cbArray.Name = "cbArray";
            this.cbArray.Size = new System.Drawing.Size(16, 32);
            this.cbArray.TabIndex = 48;
            this.cbArray.CheckedChanged += new System.EventHandler(this.cbArray_CheckedChanged);
            // 
            // btnTypeObject
            // 
            this.btnTypeObject.Focusable = false;
            this.btnTypeObject.Glyph = null;
            this.btnTypeObject.Location = new System.Drawing.Point(144, 29);
            this.btnTypeObject.Name = "btnTypeObject";
            this.btnTypeObject.Size = new System.Drawing.Size(39, 29);
            this.btnTypeObject.TabIndex = 42;
            this.btnTypeObject.Text = "object";
            this.btnTypeObject.Click += new System.EventHandler(this.btnTypeObject_Click);
            // 
            // TypeEditorControl
            // 
            this.Controls.Add(this.cbArray);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnTypeVoid);
            this.Controls.Add(this.btnArrayNormal);
            this.Name = "TypeEditorControl";
            this.Size = new System.Drawing.Size(454, 72);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		private void btnTypeVoid_Click(object sender, System.EventArgs e)
		{
            // If the array variant is active, the checkbox is toggled first so that
            // ArrayButtonClicked is raised and a subscriber can clear IsArray before void is
            // chosen.
            if (IsArray)
                btnArrayNormal_Click(this, e);
            SetTypeName("void");
        }

		private void btnTypeBool_Click(object sender, System.EventArgs e)
		{
			SetTypeName("bool");
		}

		private void btnTypeDouble_Click(object sender, System.EventArgs e)
		{
			SetTypeName("double");
		}

		private void btnTypeChar_Click(object sender, System.EventArgs e)
		{
			SetTypeName("char");
		}

		private void btnTypeObject_Click(object sender, System.EventArgs e)
		{
			SetTypeName("object");
		}

        private void btnTypePoint_Click(object sender, System.EventArgs e)
        {
            SetTypeName("Point");
        }

        private void btnTypeXText2D_Click(object sender, System.EventArgs e)
        {
            SetTypeName("XText2D");
        }

        private void btnTypeRectangle_Click(object sender, System.EventArgs e)
        {
            SetTypeName("Rectangle");
        }

		private void btnTypeBaltie2DTile_Click(object sender, System.EventArgs e)
		{
			SetTypeName("Baltie2DTile");
		}

		private void btnTypeKeys_Click(object sender, System.EventArgs e)
		{
			SetTypeName("Keys");
		}

		private void btnTypeXSimpleSpriteAnimator_Click(object sender, System.EventArgs e)
		{
			SetTypeName("XSimpleSpriteAnimator");
		}

		private void btnTypeXSprite_Click(object sender, System.EventArgs e)
		{
			SetTypeName("XSprite");
		}
		#endregion
	}
}
