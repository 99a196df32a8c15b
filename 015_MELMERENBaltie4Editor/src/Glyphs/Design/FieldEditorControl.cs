/*
 * A WinForms panel that edits the name and type of a typed icon command, such as a variable or
 * method header, inside a glyph editor. Assigning TypedCommand subscribes to the command's Name
 * and Type change events. It then loads their values into the name box, the inline type text
 * editor and the type picker, and chooses which type options the picker offers. Name edits are
 * checked by the pluggable context checker and written to the command at once; type text edits
 * restart a 200 ms timer whose tick checks and writes the type. The force flag stops the two
 * directions from echoing into each other, while OK, Cancel, Return or Escape raise Closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;

using MELMEREN.Collections;
using MELMEREN.CodeCompletion;
using MELMEREN.CodeCompletion.TextEditor;
using CsEditor = MELMEREN.CSharpParser.TextEditor;
using MELMEREN.CSharpParser;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;
using MELMEREN.SourceCode.Languages;
using MELMEREN.TextDocument;
using MELMEREN.Localization;
using MELMEREN.Threading;
using MELMEREN.Windows.Forms;
using MELMEREN.Windows.Forms.Editor;
using MELMEREN.XUtility;

using MELMEREN.IDE.Services;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	public class FieldEditorControl : MELMEREN.Windows.Forms.UserControl
	{
		#region IContextFieldChecker Interface
		/// <summary>
		/// Pluggable rule for which names the name box accepts; Context receives the command being
		/// edited before its name is loaded.
		/// </summary>
		public interface IContextFieldChecker
		{
			bool IsValidIdentifier(string identifier);
			ITypedCommand Context { get; set; }
		}
		#endregion
		#region NullContextFieldChecker Class
		/// <summary>
		/// Fallback checker used whenever no other is set: it ignores the context and accepts any
		/// name with at least one non-whitespace character.
		/// </summary>
		private class NullContextFieldChecker : IContextFieldChecker
		{
			private static IContextFieldChecker instance;
			/// <summary>
			/// Created on first access and then shared by every control whose checker is unset.
			/// </summary>
			public static IContextFieldChecker Instance
			{
				get
				{
					if (instance == null)
					{
						instance = new NullContextFieldChecker();
					}
					return instance;
				}
			}
			public bool IsValidIdentifier(string identifier)
			{
				// For example null and "  " are rejected, while " x" passes because only the
				// trimmed length is tested.
				return (identifier != null && identifier.Trim().Length > 0);
			}
			public ITypedCommand Context
			{
				get
				{
					return null;
				}
				set { }
			}
		}
		#endregion
		#region SmartVariableNameContextChecker Class
		/// <summary>
		/// Checker that applies the current language's identifier rules and also requires the name
		/// to be unique among the names the context already uses.
		/// </summary>
		public class SmartVariableNameContextChecker : IContextFieldChecker
		{
			private ITypedCommand context;
			private string includedInList;
			public bool IsValidIdentifier(string identifier)
			{
				// Without a context there is nothing to compare against, so every name, even an
				// empty one, passes.
				if (context == null)
				{
					return true;
				}
				return LanguageManager.CurrentLanguage.ValidateIdentifierName(identifier)
					   && context.IsUniqueName(identifier, context.GetUsedNames());
			}
			public ITypedCommand Context
			{
				get
				{
					return context;
				}
				set
				{
					context = value;
					// The owning control assigns this only with a non-null command, since
					// value.Name is read here.
					includedInList = value.Name.Value;
				}
			}
		}
		#endregion
		#region TypeCCConnection Class
		/// <summary>
		/// Code-completion connection for the inline type editor: it reads text from the type
		/// editor's own document but resolves names in the scope where the edited command sits
		/// inside its icon code.
		/// </summary>
		private class TypeCCConnection : CsEditor.TextEditorCSharpCCConnectionBase, ICCConnectionProvider
		{
			private readonly FieldEditorControl control;
			public TypeCCConnection(FieldEditorControl control)
			{
				if (control == null)
				{
					throw new ArgumentNullException("control");
				}
				this.control = control;
			}
			/// <summary>
			/// Completion uses the same document lock the control takes before loading type text
			/// into the editor.
			/// </summary>
			public override IReaderWriterLock SyncLock
			{
				get
				{
					return control.tbType.Document.SyncLock;
				}
			}
			/// <summary>
			/// Location of the enclosing icon code in its parent text, or null when the command has
			/// no icon code.
			/// </summary>
			public override CodeCompletion.TextLocation ParentTextLocation
			{
				get
				{
					IconCommand activeCommand = control.iconCommand as IconCommand;
					IconCode.IconCode iconCode = activeCommand.IconCode;
					if (iconCode == null)
					{
						return null;
					}
					return iconCode.ParentTextLocation;
				}
			}
			/// <summary>
			/// The type text is its own small document, so connection and global coordinates are
			/// identical in both directions.
			/// </summary>
			public override TextCoordinates FromConnectionCoordinates(TextCoordinates connCoords)
			{
				return connCoords;
			}
			public override TextCoordinates ToConnectionCoordinates(TextCoordinates globalCoords)
			{
				return globalCoords;
			}
			/// <summary>
			/// Finds the command's position in the icon stream, takes the nearest completion object
			/// of the code node there, and resolves the whole type text as a type literal in that
			/// context; null when any step finds nothing.
			/// </summary>
			public new ICodeCompletionObjectResolution Resolve()                   
			{
				IconCommand activeCommand = control.iconCommand as IconCommand;
				IconCode.IconCode iconCode = activeCommand.IconCode;
				TextCoordinates coords;
				if (iconCode != null
					&& BaltieTokenizer.GetCoordinatesOf(iconCode.Icons, activeCommand, out coords))
				{
					CodeNode updaterCodeNode = iconCode.GetUpdaterCodeNode(coords);
					// If no code node covers the coordinates, the updater's base completion object
					// serves as the context.
					ICodeCompletionObject obj =  updaterCodeNode != null ? 
                        updaterCodeNode.NearestCCObject : 
                        iconCode.Updater.BaseCodeCompletionObject;
					if (obj != null)
						obj = Utility.GetResolutionObject(obj);
					if (obj != null)
					{
						CodeCompletion.Resolver resolver = 
                            new CodeCompletion.Resolver(
                            new CodeCompletion.ResolutionContext(obj,
                            new FixedTextLocation(iconCode.ParentTextLocation, coords)));
                        return resolver.ResolveTypeLiteral(LanguageManager.CurrentLanguage.ParseType(control.tbType.Document.Text.Contents));
					}
				}
				return null;
			}
			/// <summary>
			/// Same context lookup as Resolve, but returns the context object itself; contextCoords
			/// passes through unchanged because the coordinate spaces match.
			/// </summary>
			public override ICodeCompletionObject GetContext(TextCoordinates connCoords,
				out TextCoordinates contextCoords)
			{
				contextCoords = connCoords;
				IconCommand activeCommand = control.iconCommand as IconCommand;
				if (activeCommand != null)
				{
					IconCode.IconCode iconCode = activeCommand.IconCode;
					TextCoordinates coords;
					if (iconCode != null
						&& BaltieTokenizer.GetCoordinatesOf(iconCode.Icons, activeCommand, out coords))
					{
						CodeNode updaterCodeNode = iconCode.GetUpdaterCodeNode(coords);
						ICodeCompletionObject obj = updaterCodeNode != null ? 
                            updaterCodeNode.NearestCCObject : 
                            iconCode.Updater.BaseCodeCompletionObject;
						if (obj != null)
							return Utility.GetResolutionObject(obj);
					}
				}
				return null;
			}
			protected override TextReader CreateTextReader()
			{
				// Completion parses only the text of the type editor, not the surrounding icon
				// code.
				return new DocumentTextReader(control.tbType.Document.Text);
			}
			protected override TextReader CreateTextReader(TextCoordinates connStart, TextCoordinates connEnd)
			{
				return new DocumentTextReader(control.tbType.Document.Text, connStart, connEnd);
			}
			protected override bool FindActivePoint(CSharpActivePointFinder activePtFinder)
			{
				// Tells the finder the text is a type expression, so completion offers types; this
				// never fails.
				activePtFinder.FindInType();
				return true;
			}
			public ICCConnection GetConnection(TextCoordinates textCoords)
			{
				// One connection serves every position in the single-line type text.
				return this;
			}
		}
		#endregion
		#region ErrorColorOverridingMarker Class
		/// <summary>
		/// Marker spanning from (0,0) to (int.MaxValue, int.MaxValue), so it covers any text in the
		/// type editor and colors it red while the type is marked invalid.
		/// </summary>
		private class ErrorColorOverridingMarker : ColorOverridingMarker
		{
			public ErrorColorOverridingMarker(IMarkerGroup group)
				: base(group, new TextCoordinates(0, 0), new TextCoordinates(int.MaxValue, int.MaxValue),
						new TextColorConfiguration(Color.Red))
			{
			}
			public override bool Outer
			{
				get { return true; }
			}
		}
		#endregion
		#region Private Variables
		/// <summary>
		/// Null here means the shared null checker; the property never exposes null.
		/// </summary>
		private IContextFieldChecker contextChecker;
		private System.Windows.Forms.Timer checkTimer;
		private TextEditorInline tbType;
		private Label lblType;
		private Label lblTypeEditName;
		private ITypedCommand iconCommand;
		private Label lblCaption;
		private System.Windows.Forms.Button btnPredefined;
		private TypeEditorControl typeEditorControl1;
		private EditorButton btnCancel;
		private EditorButton btnOK;
		private TextBox tbName;
		private Label lblName;
		private System.ComponentModel.Container components;
		private EventHandler closedHandler;
		/// <summary>
		/// True only while Cancel runs, so type changes caused by the parent's reset are not
		/// written back to the command.
		/// </summary>
		private bool canceling;
		/// <summary>
		/// Glyphs the array button inserts next: a fresh bracket pair at first, then whatever
		/// glyphs it last removed, so toggling twice restores them.
		/// </summary>
		private Glyph[] deletedGlyphs;
		/// <summary>
		/// OK is enabled only while both this and typeValid are true.
		/// </summary>
		private bool nameValid = true;
		private bool typeValid = true;
		/// <summary>
		/// Bold variant of OkFont, created lazily and disposed when the fonts are reset from the
		/// editor.
		/// </summary>
		private Font wrongFont;
		private Font OkFont;
		/// <summary>
		/// Created once and reused; it is added to and removed from the document effects as the
		/// type validity flips.
		/// </summary>
		private ColorOverridingMarker colorOverride;
		/// <summary>
		/// Set while the control itself writes to the command or loads its own fields, so the
		/// handlers on the other side return early instead of echoing the value back.
		/// </summary>
		private bool force;
		#endregion
        public FieldEditorControl()
        {
            InitializeComponent();
            // The timer is owned by components, so Dispose releases it with the other components.
            this.checkTimer = new System.Windows.Forms.Timer(this.components);
            this.checkTimer.Tick += new System.EventHandler(this.checkTimer_Tick);
            this.checkTimer.Interval = 200;
            // Every replace in the type document, typed or loaded, restarts the validation timer.
            this.tbType.Controller.Document.Text.Changed += new TextReplaceEventHandler(Text_Changed);
            // The control's own font serves until TypedCommand takes the glyph editor's font.
            this.OkFont = this.Font;
            ContextChecker = NullContextFieldChecker.Instance;
            LoadImages();
            lblCaption.Font = XFontUtility.CreateFont(lblCaption.Font, FontStyle.Bold);
            tbType.CCConnectionProvider = new TypeCCConnection(this);
            ResetDeletedGlyphs();
        }

		#region Public, Internal & Protected
			#region Properties
		public IContextFieldChecker ContextChecker
		{
			get
			{
				// Falls back here as well as in the setter, so callers can use the checker without
				// a null test.
				if (contextChecker == null)
				{
					return FieldEditorControl.NullContextFieldChecker.Instance;
				}
				return contextChecker;
			}
			set
			{
				if (value == null)
				{
					value = FieldEditorControl.NullContextFieldChecker.Instance;
				}
				contextChecker = value;
			}
		}

        [Browsable(false)]
        public bool AllowArrayButton
        {
            get { return typeEditorControl1.AllowArrayButton; }
            set { 
                typeEditorControl1.AllowArrayButton = value;
            }
        }

        [Browsable(false)]
        [DefaultValue(null)]
		public ITypedCommand TypedCommand
		{
			get
			{
				return iconCommand;
			}
			set
			{
                // Unsubscribing first keeps a replaced command from updating this control.
                if (this.iconCommand != null)
                {
                    this.iconCommand.Name.ValueChanged -= new ChangeEventHandler(Name_ValueChanged);
                    this.iconCommand.Type.ValueChanged -= new ChangeEventHandler(Type_ValueChanged);
                }

                this.iconCommand = value;

				if (iconCommand != null)
                {
                    // Both flags are reset to valid before loading, which enables OK and clears
                    // any error styling left from the previous command.
                    SetIsIdenfierValue(0, true);
                    SetIsIdenfierValue(1, true);
					// Parent must be a FieldEditor here; the fonts follow the glyph editor's font,
					// and wrongFont is dropped so the next WrongFont is bolded from the new
					// OkFont.
					if (((FieldEditor)Parent).EditingGlyph.Editor != null)
					{
                        OkFont = lblTypeEditName.Font =  tbType.Font = tbName.Font =
							XFontUtility.CreateFont(((FieldEditor)Parent).EditingGlyph.Editor.Font, FontStyle.Regular);
                        tbType.ForeColor = tbName.ForeColor = Color.Black;
						if (wrongFont != null)
						{
							wrongFont.Dispose();
						}
						wrongFont = null;
					}
                    typeEditorControl1.ShowVoidType = iconCommand is SourceCodeMethodHeaderCommand;
                    // Public variables and every non-variable command get no array button and no
                    // object type, and only method headers may type a user type; other variables
                    // get both object and user types while the array button keeps its current
                    // setting.
                    if (!(iconCommand is VariableHeaderCommand) ||
                        ((VariableHeaderCommand)iconCommand).Modifier.Value == FieldModifier.Public)
                    {
                        typeEditorControl1.AllowArrayButton = false;
                        typeEditorControl1.ShowObjectType = false;
                        typeEditorControl1.ShowTypeUser = iconCommand is SourceCodeMethodHeaderCommand;
                    }
                    else
                    {
                        typeEditorControl1.ShowObjectType = true;                    
                        typeEditorControl1.ShowTypeUser = true;
                    }
                    // The checker needs the command before the name is loaded, since it validates
                    // against the command's context.
                    ContextChecker.Context = value;
                    UpdateCaption();
                    this.iconCommand.Name.ValueChanged += new ChangeEventHandler(Name_ValueChanged);
                    this.iconCommand.Type.ValueChanged += new ChangeEventHandler(Type_ValueChanged);
                    ResetDeletedGlyphs();
					try
					{
						// With force set, the name box's change handler returns early, so the
						// loaded name is neither validated nor written back; loading the type text
						// still restarts the timer, which runs once force is cleared.
						force = true;
						using (tbType.Controller.SyncLock.AcquireWriter())
						using (tbType.Controller.Document.SyncLock.AcquireWriter())
						{
							tbType.Controller.Document.Load(iconCommand.Type.Value);
						}
						tbName.Text = string.Empty;
						tbName.Text = iconCommand.Name.Value;
						tbName.SelectAll();
						// The array hint is only honored when the array button is allowed for this
						// command.
						if (iconCommand is VariableHeaderCommand && typeEditorControl1.AllowArrayButton)
						{
							typeEditorControl1.IsArray = ((VariableHeaderCommand)iconCommand).HintDeclarationArray;
						}
						else
						{
							typeEditorControl1.IsArray = false;
						}
                        typeEditorControl1.SetTypeName(iconCommand.Type.Value);
                        lblTypeEditName.Text = iconCommand.Type.Value;
					}
					finally
					{
						force = false;
					}

					// Runs after force is cleared: it shows the text editor or the label according
					// to the picker's mode and writes the resulting type name to the command.
					OnTypeChanged(EventArgs.Empty);
				}
			}
        }
        /// <summary>
        /// Reflects type changes made elsewhere, but only while visible and not during the
        /// control's own writes.
        /// </summary>
        private void Type_ValueChanged(object sender, ChangeEventArgs e)
        {
            if (Visible && !force)
            {
                typeEditorControl1.SetTypeName(iconCommand.Type.Value);

                using (tbType.Controller.SyncLock.AcquireWriter())
                using (tbType.Controller.Document.SyncLock.AcquireWriter())
                {
                    tbType.Controller.Document.Load(iconCommand.Type.Value);
                }
            }
        }
        private void UpdateCaption()
        {
            // The caption's localization key ends with the scope tooltip name, so a name of X
            // looks up ...FieldEditorControl.Editing.X.
            string t = iconCommand.ScopeToolTipName;
            lblCaption.Text = LocalizationManager.GetString(
                "MELMEREN.Baltie4.Editor.Glyphs.Design.FieldEditorControl.Editing." + t);
        }
			#endregion
			#region Methods
		/// <summary>
		/// In user-type mode the free text editor and the predefined-types button are shown;
		/// otherwise the label shows the picker's name. Either way the final name is written into
		/// TypedCommand, which must be set.
		/// </summary>
		protected void OnTypeChanged(EventArgs e)
        {
            if (canceling)
                return;
            bool isUserType = typeEditorControl1.IsUserType;
            tbType.Visible = btnPredefined.Visible = isUserType;
            lblTypeEditName.Text = FinalTypeName;
            lblTypeEditName.Visible = !isUserType;
            TypedCommand.Type.Value = FinalTypeName;
        }
		#endregion
		#endregion
		#region Event

		#region Closed
        public event EventHandler Closed
        {
            // Synchronized accessors lock on the instance while the handler list changes.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                closedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                closedHandler -= value;
            }
        }
        protected void OnClosed(EventArgs e)
        {
            // Copying to a local keeps a concurrent removal between the null check and the call
            // from leaving the call with null.
            EventHandler handler = closedHandler;
            if (handler != null)
            {
                handler(this, e);
            }
        }
		#endregion
		#endregion

		#region UIEditorControl Overrides
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
		}
        protected internal override void OnLocalizationChanged(EventArgs e)
        {
            base.OnLocalizationChanged(e);
            lblName.Text = GetString("lblName.Text");
            lblType.Text = GetString("lblType.Text");
            btnCancel.ToolTip = ModalFormEditor.ToolTipCancel;
            btnOK.ToolTip = ModalFormEditor.ToolTipOK;
        }
		/// <summary>
		/// Focus is handed to the name box with its text selected, so typing replaces the name.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			tbName.Focus();
			tbName.SelectAll();
			tbName.Focus();
		}
		private void LoadImages()
		{
			// Both button images come from the resource service, which must be registered before
			// the control is built.
			IResourceService rs = (IResourceService)XServiceManager.Services.
				GetService(typeof(IResourceService));
			btnCancel.Image =
				rs.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
			btnOK.Image =
				rs.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
		}
		#endregion
		#region InitializeComponent
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new EditorButton();
			this.btnOK = new EditorButton();
			this.tbName = new System.Windows.Forms.TextBox();
            this.components = new System.ComponentModel.Container();
			this.lblName = new System.Windows.Forms.Label();
			this.tbType = new TextEditorInline();
			this.lblType = new System.Windows.Forms.Label();
            this.lblTypeEditName = new System.Windows.Forms.Label();
            this.typeEditorControl1 = new TypeEditorControl();
			this.lblCaption = new System.Windows.Forms.Label();
            this.btnPredefined = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnCancel.Focusable = false;
			this.btnCancel.HelpKeyword = null;
			this.btnCancel.Location = new System.Drawing.Point(432, 136);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(30, 22);
			this.btnCancel.TabIndex = 31;
			this.btnCancel.Text = "C";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnOK.Focusable = false;
			this.btnOK.HelpKeyword = null;
			this.btnOK.Location = new System.Drawing.Point(392, 136);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(30, 22);
			this.btnOK.TabIndex = 30;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// tbName
			// 
			this.tbName.Location = new System.Drawing.Point(80, 32);
			this.tbName.Name = "tbName";
			this.tbName.Size = new System.Drawing.Size(376, 20);
			this.tbName.TabIndex = 1;
			this.tbName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbName_KeyPress);
			this.tbName.Text = "";
			this.tbName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbName_KeyDown);
            this.tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(0, 32);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(72, 24);
			this.lblName.TabIndex = 0;
			// 
			// tbType
			// 
			this.tbType.BackColor = System.Drawing.SystemColors.Window;
			this.tbType.Location = new System.Drawing.Point(80, 64);
			this.tbType.Name = "tbType";
			this.tbType.Size = new System.Drawing.Size(336, 23);
			this.tbType.SingleLine = true;
			this.tbType.TabIndex = 4;
			this.tbType.Visible = false;
			this.tbType.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbType_KeyDown);
			this.tbType.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbType_KeyPress);
			// 
            // lblTypeEditName
			// 
			this.lblTypeEditName.Location = new System.Drawing.Point(80, 66);
			this.lblTypeEditName.Name = "tbType";
			this.lblTypeEditName.Size = new System.Drawing.Size(376, 23);
			this.lblTypeEditName.TabIndex = 4;
			this.lblTypeEditName.Text = "";
            this.lblTypeEditName.ForeColor = System.Drawing.Color.Blue;
            this.lblTypeEditName.Visible = true;
            this.lblTypeEditName.DoubleClick += new System.EventHandler(this.lblTypeEditName_DoubleClick);
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(0, 64);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(72, 23);
			this.lblType.TabIndex = 3;
			// 
			// typeEditorControl1
			//              
			this.typeEditorControl1.Location = new System.Drawing.Point(0, 96);
			this.typeEditorControl1.Name = "typeEditorControl1";
			this.typeEditorControl1.ShowVoidType = false;
			this.typeEditorControl1.Size = new System.Drawing.Size(456, 62);
			this.typeEditorControl1.TabIndex = 34;
			this.typeEditorControl1.TypeNameChanged += new System.EventHandler(this.typeEditorControl1_TypeNameChanged);
			this.typeEditorControl1.ArrayButtonClicked += new System.EventHandler(typeEditorControl1_ArrayButtonClicked);
			// 
			// lblCaption
			// 
			this.lblCaption.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.lblCaption.Location = new System.Drawing.Point(8, 0);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(272, 24);
			this.lblCaption.TabIndex = 35;
			// 
			// btnPredefined
			// 
			this.btnPredefined.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnPredefined.Location = new System.Drawing.Point(424, 64);
			this.btnPredefined.Name = "btnPredefined";
			this.btnPredefined.Size = new System.Drawing.Size(32, 23);
			this.btnPredefined.TabIndex = 36;
			this.btnPredefined.Text = ">";
			this.btnPredefined.Visible = false;
			this.btnPredefined.Click += new System.EventHandler(btnPredefined_Click);
			//
			// FieldEditorControl
			//
			this.Controls.Add(this.btnPredefined);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblTypeEditName);
			this.Controls.Add(this.tbType);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
            this.Controls.Add(this.typeEditorControl1);
			this.Name = "FieldEditorControl";
			this.Size = new System.Drawing.Size(464, 160);
			this.ResumeLayout(false);
		}
		#endregion
		#region Private Implementation
		
		#region Properties
		/// <summary>
		/// In user-type mode this is the raw text of the type document, otherwise the name chosen
		/// in the picker.
		/// </summary>
		private string FinalTypeName
		{
			get
			{
				return this.typeEditorControl1.IsUserType ? this.tbType.Controller.Document.Text.Contents : this.typeEditorControl1.TypeName;
			}
		}
		#endregion

		#region Methods
		private void SetErrorType()
		{
			// Re-applies the stored type validity to the type editor's styling.
			this.SetIsIdenfierValue(1, this.typeValid);
		}
		
		private void btnOK_Click(object sender, EventArgs e)
		{
			// Edits are already written to the command as they happen, so OK only raises Closed.
			if (!IsValidType())
			{
				return;
			}
			OnClosed(EventArgs.Empty);
        }

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The flag stays set while the parent resets its value and the Closed handlers run.
			canceling = true;
			((IUIEditorControl)Parent).ResetValue();
			OnClosed(EventArgs.Empty);
			canceling = false;
        }

		protected Font WrongFont
		{
			get
			{
				if (wrongFont == null)
				{
					wrongFont = XFontUtility.CreateFont(OkFont, FontStyle.Bold);
				}
				return wrongFont;
			}
        }

        /// <summary>
        /// Type 0 means the name box; any other value means the type editor. The flag is stored
        /// before the early returns, so calls made before the controls exist still record validity.
        /// </summary>
        private void SetIsIdenfierValue(int type, bool value)
        {
            Control control;
            if (type == 0)
            {
                this.nameValid = value;
                control = this.tbName;
            }
            else
            {
                control = this.tbType;
                this.typeValid = value;
            }
            if (this.btnOK == null)
            {
                return;
            }
            if (control == null)
            {
                return;
            }
            if (this.tbType == null || this.tbType.Document == null ||
                this.tbType.Document.Effects == null)
            {
                return;
            }
            // OK is enabled only when name and type are both valid.
            this.btnOK.Enabled = this.typeValid && this.nameValid;          
            if (value)
            {
                control.Font = this.OkFont;
                // The name box shows validity through its text color, while the type editor uses
                // the red marker and keeps its text color.
                if (type == 0)
                {
                    control.ForeColor = Color.Black;
                    return;
                }
                // The marker object is kept after removal so it can be added again.
                if (this.colorOverride != null)
                {
                    this.tbType.Document.Effects.Remove(this.colorOverride);
                    return;
                }
            }
            else
            {
                control.Font = this.WrongFont;
                if (type == 0)
                {
                    control.ForeColor = Color.Red;
                    return;
                }
                if (this.colorOverride == null)
                {
                    this.colorOverride = new ErrorColorOverridingMarker(this.tbType.Document.MarkerGroup);
                }
                this.tbType.Document.Effects.Add(this.colorOverride);
            }
        }

		/// <summary>
		/// A typed name is written to the command at once even when invalid; invalid names only
		/// disable OK and restyle the box.
		/// </summary>
		private void tbName_TextChanged(object sender, EventArgs e)
		{
			if (this.force)
			{
				return;
			}
			bool valid = ContextChecker.IsValidIdentifier(tbName.Text);
			this.SetIsIdenfierValue(0, valid);
			// Force keeps Name_ValueChanged from copying the value back into the box being typed
			// in.
			this.force = true;
			try
			{
				this.TypedCommand.Name.Value = this.tbName.Text;
			}
			finally
			{
				this.force = false;
			}
		}

        /// <summary>
        /// Checks the name again instead of using the stored flag, so it reflects the current text
        /// and checker.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return this.IsValidType() && this.ContextChecker.IsValidIdentifier(this.tbName.Text);
            }
        }
		#endregion

		#region Utilities
		private string GetString(string str)
		{
            return LocalizationManager.GetString(
                "MELMEREN.Baltie4.Editor.Glyphs.Design.FieldEditorControl." + str);
		}
		private void tbName_KeyDown(object sender, KeyEventArgs e)
		{
			ProcessInputChar(e);
		}	
		/// <summary>
		/// Return commits only while OK is enabled; Escape always cancels. Both text boxes route
		/// their keys here.
		/// </summary>
		private void ProcessInputChar(KeyEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			switch (e.KeyCode)
			{
				case Keys.Return:
					{
						if (this.btnOK.Enabled)
						{
							this.btnOK_Click(this, EventArgs.Empty);
						}
						break;
					}
				case Keys.Escape:
					{
						this.btnCancel_Click(this, EventArgs.Empty);
						break;
					}
			}
		}
		private void tbName_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Only letters, digits, underscore and control keys such as backspace are accepted;
			// for example '-' beeps and is swallowed.
			if (!e.Handled && !Char.IsControl(e.KeyChar) && 
                !Char.IsLetterOrDigit(e.KeyChar) && e.KeyChar != '_')
			{
                XApplicationUtility.Beep();
				e.Handled = true;
			}
		}
		private void tbType_KeyDown(object sender, KeyEventArgs e)
		{
			if (!e.Handled)
			{
				this.ProcessInputChar(e);
			}
		}
		/// <summary>
		/// True only for variable headers whose scope is Local or Class.
		/// </summary>
		private bool IsLocal()
		{
			if (!(this.TypedCommand is VariableHeaderCommand))
			{
				return false;
			}
			VariableHeaderCommand variableHeaderCommand = this.TypedCommand as VariableHeaderCommand;
            return variableHeaderCommand.VariableScope == VariableScope.Local || variableHeaderCommand.VariableScope == VariableScope.Class;
		}
		private bool IsValidType()
		{
			return typeEditorControl1.IsUserType || true;
		}
		/// <summary>
		/// Debounce: each edit restarts the 200 ms timer, so validation runs once the user pauses
		/// for 200 ms.
		/// </summary>
		private void tbType_TextChanged(object sender, EventArgs e)
		{
			this.checkTimer.Stop();
			this.checkTimer.Start();
		}

		private void typeEditorControl1_TypeNameChanged(object sender, EventArgs e)
		{
			this.OnTypeChanged(e);
		}

		private void Name_ValueChanged(object sender, ChangeEventArgs e)
		{
			// Reflects name changes made elsewhere, but only while visible and not during the
			// control's own writes.
			if (this.Visible && !this.force)
			{
				this.tbName.Text = this.iconCommand.Name.Value;
			}
		}

		/// <summary>
		/// The type box accepts letters, digits, control keys and the characters '.', '[', ']', '*'
		/// and '^'; anything else, such as a space, is swallowed without a beep.
		/// </summary>
		private void tbType_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (Char.IsControl(e.KeyChar))
			{
				return;
			}
			if (Char.IsLetterOrDigit(e.KeyChar))
			{
				return;
			}
			if (e.KeyChar == '.' || e.KeyChar == '[' || e.KeyChar == ']' || e.KeyChar == '*')
			{
				return;
			}
			if (e.KeyChar == '^')
			{
				return;
			}
			e.Handled = true;
		}

		private void ResetDeletedGlyphs()

		{
			// A new right-direction bracket glyph followed by a left-direction one, ready for the
			// next array toggle.
			this.deletedGlyphs = new Glyph[]
			{
				GlyphFactory.CreateInstance(new SquareBracketCommand(IconDirection.Right)),
				GlyphFactory.CreateInstance(new SquareBracketCommand(IconDirection.Left))
			};
		}		
		/// <summary>
		/// Toggles the array flag and changes the glyph collection to match, all inside one undo
		/// operation.
		/// </summary>
		internal void typeEditorControl1_ArrayButtonClicked(object sender, EventArgs e)
		{
			typeEditorControl1.IsArray = !typeEditorControl1.IsArray;
            Glyph rootGlyph = ((IUIEditorControl)Parent).EditingGlyph;
            GlyphCollection glyphCollection = rootGlyph.GlyphCollection;
			int index = rootGlyph.Index;
			rootGlyph.Editor.UndoRedoEngine.BeginUndoRedoOperation();
			try
			{
				if (this.typeEditorControl1.IsArray)
				{
					// Inserting at index + 1 in reverse keeps the stored order: for [A, B], B goes
					// in first and then A before it, giving A, B after the edited glyph.
					for (int i = this.deletedGlyphs.Length - 1; i >= 0; i--)
					{
						glyphCollection.Insert(index + 1, this.deletedGlyphs[i]);
					}
					// Returning inside the try still runs the finally, so the undo operation is
					// always closed.
					return;
				}
				// The first glyph the enumerator yields is skipped. Whitespace glyphs then
				// continue the scan, and it stops at an open square bracket, a text comment, an
				// end of line or any other non-whitespace glyph; only the bracket case can make
				// the removal valid.
				int state = 3;
				int started = 0;
				ValidateSelectionArgs validateSelectionArgs = null;
				bool valid = false;
				bool stop = false;
				foreach (Glyph glyph in new GlyphEnumerator(rootGlyph.Editor, rootGlyph))
				{
					switch (state)
					{
						case 3:
							state = 0;
							break;
						case 0:
							{
								if (started == 0)
								{
									// The removal range starts at the first glyph scanned after
									// the skipped one.
									validateSelectionArgs = new ValidateSelectionArgs(glyph, glyph);
								}
								started = 1;
								if (DefaultCommandVisitor.Instance.IsOpenSquareBracketCommand(glyph.IconCommand))
								{
									validateSelectionArgs.LastGlyph = glyph;
									// The validator decides whether the range up to the bracket,
									// as left in the arguments, forms a valid square-bracket
									// selection.
									valid = ParenthesisSelectionValidator.Instance.ValidateSelection(glyph, validateSelectionArgs, "SquareBracket");
									stop = true;
								}
								else if (DefaultCommandVisitor.Instance.IsTextCommentCommand(glyph.IconCommand))
								{
									state = 1;
									stop = true;
								}
								else if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(glyph.IconCommand)
									|| !DefaultCommandVisitor.Instance.IsWhitespaceCommand(glyph.IconCommand))
								{
									stop = true;
								}
								break;
							}
						case 1:
							{
								if (DefaultCommandVisitor.Instance.IsEndOfLineCommand(glyph.IconCommand))
								{
									state = 0;
								}
								break;
							}
					}
					if (stop)
					{
						break;
					}
				}
				if (valid)
				{
					// The glyphs are collected first and removed afterwards, so removing them does
					// not disturb the enumeration; they become deletedGlyphs for the next
					// reinsertion.
					FastArray<Glyph> removedGlyphs = new FastArray<Glyph>();
					foreach (Glyph current in new GlyphEnumerator(validateSelectionArgs.FirstGlyph))
					{
						removedGlyphs.Add(current);
						if (current == validateSelectionArgs.LastGlyph)
						{
							break;
						}
					}
					foreach (Glyph removed in removedGlyphs)
					{
						removed.Remove();
					}
					this.deletedGlyphs = removedGlyphs.ToArray();
				}
				else
				{
					// When no valid bracket range follows, a fresh pair is prepared for the next
					// toggle.
					this.ResetDeletedGlyphs();
				}
			}
			finally
			{
				rootGlyph.Editor.UndoRedoEngine.EndUndoRedoOperation();
			}
		}


        /// <summary>
        /// Double-clicking the type label switches to free text entry when user types are allowed,
        /// with the text selected; otherwise it beeps.
        /// </summary>
        private void lblTypeEditName_DoubleClick(object sender, EventArgs e)
        {
            if (typeEditorControl1.ShowTypeUser)
            {
                typeEditorControl1.IsUserType = true;
                tbType.Focus();
                using (tbType.Controller.SyncLock.AcquireWriter())
                using (tbType.Controller.Document.SyncLock.AcquireWriter())
                {
                    // The modified flag and selection are changed under both locks, the same order
                    // used when loading the document.
                    tbType.Modified = false;
                    tbType.Controller.Selection.SelectAll();
                }
            }
            else
            {
                XApplicationUtility.Beep();
            }
        }

        private void Text_Changed(object sender, TextReplaceEventArgs e)
        {
            tbType_TextChanged(sender, e);
        }

        private void btnPredefined_Click(object sender, EventArgs e)
        {
            IIconCodeProjectService icps = (IIconCodeProjectService)XServiceManager.Services[typeof(IIconCodeProjectService)];
            // The predefined-types menu is static and rebuilt only when the project's current
            // template or the owning panel changes, so it is shared by all instances.
            if (tempTemplate != icps.CurrentTemplate || tempOwner != this)
            {
                tempTemplate = icps.CurrentTemplate;
                // The builder is given a click callback bound to this instance, so the menu is
                // rebuilt whenever a different instance opens it.
                tempOwner = this;
                tempMenu = new ContextMenu();
                PredefinedTypeMenuBuilder pass = new PredefinedTypeMenuBuilder(tempMenu, new PredefinedTypeMenuItemClicked(predefinedTypes_Clicked));
            }
            this.Visible = true;
            tempMenu.Show(btnPredefined, new Point(0, btnPredefined.Height));
        }

        /// <summary>
        /// The chosen name is loaded as user type text; the resulting text change restarts the
        /// timer, which then writes it to the command.
        /// </summary>
        private void predefinedTypes_Clicked(string typeName)
        {
            typeEditorControl1.IsUserType = true;
            tbType.Controller.Document.Load(typeName);
            tbType.Focus();
        }

        private void checkTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each pause produce a single check.
            checkTimer.Stop();
            if (force) return;
            bool valid;
            using (tbType.Controller.SyncLock.AcquireWriter())
            using (tbType.Controller.Document.SyncLock.AcquireWriter())
            {
                // Empty type text is invalid; only valid text is written to the command.
                valid = tbType.Controller.Document.Text != null && tbType.Controller.Document.Text.Length > 0 && IsValidType();
                this.SetIsIdenfierValue(1, valid);
                if (valid)
                {
                    // Force keeps Type_ValueChanged from reloading the document the user is
                    // editing.
                    force = true;
                    try
                    {
                        TypedCommand.Type.Value = FinalTypeName;
                    }
                    finally
                    {
                        force = false;
                    }
                }
            }
        }
		#endregion
		#endregion
		#region Static Member Variables
		/// <summary>
		/// Static, so one predefined-types menu, its template and its owner are shared by every
		/// FieldEditorControl.
		/// </summary>
		static ContextMenu tempMenu;
		static Template tempTemplate;
		static FieldEditorControl tempOwner;
		#endregion
	}
}
