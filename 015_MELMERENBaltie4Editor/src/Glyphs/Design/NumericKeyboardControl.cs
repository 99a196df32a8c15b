/*
 * Implements an on-screen numeric keypad that edits the text of an IStringValue in place, as a
 * string of digits with an optional leading minus, an optional '.' and the special values "∞" and
 * "-∞". Button clicks and key presses both end in the public Flush* methods, and each of those
 * rewrites EditingValue.Value. Setting EditingValue snapshots its text into oldText and turns the
 * keys on or off. Cancel and Escape restore that snapshot through ResetValue before raising
 * CancelClicked, while OK and Enter raise OkClicked and leave the text as typed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using MELMEREN.Windows.Forms;
using MELMEREN.IDE.Services;
using MELMEREN.XUtility;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Summary description for NumericKeyboardControl.
	/// </summary>
	public class NumericKeyboardControl : MELMEREN.Windows.Forms.UserControl
	{
		private MELMEREN.Windows.Forms.GlyphButton btnSeven;
		private MELMEREN.Windows.Forms.GlyphButton btnEight;
		private MELMEREN.Windows.Forms.GlyphButton btnNine;
		private MELMEREN.Windows.Forms.GlyphButton btnFour;
		private MELMEREN.Windows.Forms.GlyphButton btnFive;
		private MELMEREN.Windows.Forms.GlyphButton btnSix;
		private MELMEREN.Windows.Forms.GlyphButton btnOne;
		private MELMEREN.Windows.Forms.GlyphButton btnTwo;
		private MELMEREN.Windows.Forms.GlyphButton btnThree;
		private MELMEREN.Windows.Forms.GlyphButton btnZero;

		/// <summary>
		/// Target of every edit; while it is null all Flush* methods do nothing.
		/// </summary>
		private MELMEREN.SourceCode.IStringValue editingValue;
		private MELMEREN.Windows.Forms.GlyphButton btnInfinity;
		private MELMEREN.Windows.Forms.GlyphButton btnBackspace;
		private MELMEREN.Windows.Forms.GlyphButton btnMinusPlus;

		/// <summary>
		/// Feature switches; each setter also sets the Enabled state of its button, and the
		/// EditingValue setter applies them again.
		/// </summary>
		private bool enableInfinity;
		private bool enableFraction;
		private bool enablePlusMinus;
		private bool allowEmpty;
		private bool enableZero;
		private int digits = 1;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private EditorButton btnCancel;
		private EditorButton btnOK;
		private MELMEREN.Windows.Forms.GlyphButton btnFraction;


		/// <summary>
		/// Cells of the glyph strip (<see cref="GraphicsTheme.ImageList"/>) the keys show.
		/// </summary>
		public enum Images
		{
			/// <summary>
			/// Delete is 1024 and each later member is one higher, so Num0 is 1026 and PlusMinus is
			/// 1037; the constructor casts these to ImageList indexes.
			/// </summary>
			Delete = 1024,
			Fraction,
			Num0,
			Num1,
			Num2,
			Num3,
			Num4,
			Num5,
			Num6,
			Num7,
			Num8,
			Num9,
			Infinity,
			PlusMinus,
		}

		public NumericKeyboardControl()
		{
			InitializeComponent();

			btnBackspace.Image = GraphicsTheme.ImageList.Images[(int)Images.Delete];
			btnFraction.Image = GraphicsTheme.ImageList.Images[(int)Images.Fraction];
			btnZero.Image = GraphicsTheme.ImageList.Images[(int)Images.Num0];
			btnOne.Image = GraphicsTheme.ImageList.Images[(int)Images.Num1];
			btnTwo.Image = GraphicsTheme.ImageList.Images[(int)Images.Num2];
			btnThree.Image = GraphicsTheme.ImageList.Images[(int)Images.Num3];
			btnFour.Image = GraphicsTheme.ImageList.Images[(int)Images.Num4];
			btnFive.Image = GraphicsTheme.ImageList.Images[(int)Images.Num5];
			btnSix.Image = GraphicsTheme.ImageList.Images[(int)Images.Num6];
			btnSeven.Image = GraphicsTheme.ImageList.Images[(int)Images.Num7];
			btnEight.Image = GraphicsTheme.ImageList.Images[(int)Images.Num8];
			btnNine.Image = GraphicsTheme.ImageList.Images[(int)Images.Num9];
			btnInfinity.Image = GraphicsTheme.ImageList.Images[(int)Images.Infinity];
			btnMinusPlus.Image = GraphicsTheme.ImageList.Images[(int)Images.PlusMinus];


			// The OK and Cancel images are loaded only when the resource service is registered, so
			// without it those two buttons keep their designer text.
			IResourceService service = (IResourceService)XServiceManager.Services.GetService(typeof(IResourceService));
			if (service != null) 
			{
				btnCancel.Image = service.GetBitmap("MELMEREN.Baltie4.Editor.Images.CancelImage");
				btnOK.Image = service.GetBitmap("MELMEREN.Baltie4.Editor.Images.OKImage");
			}

			// Passing null here runs the setter, which disables every key except Cancel until a
			// real value is assigned.
			EditingValue = null;
		}


		[Category("Behavior")]
		[DefaultValue(false)]
		public bool EnableFraction 
		{
			get { return enableFraction; }
			set 
			{ 
				enableFraction = value;
				btnFraction.Enabled = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		public bool EnableInfinity
		{
			get { return enableInfinity; }
			set 
			{ 
				enableInfinity = value; 
				btnInfinity.Enabled = value;
			}
		}


		[Browsable(false)]
		public MELMEREN.SourceCode.IStringValue EditingValue
		{
			get { return editingValue; }
			set 
			{ 
				editingValue = value; 
				if (value != null) 
				{
					// Keeps the starting text so that ResetValue can restore it on Cancel or
					// Escape; this replaces anything assigned earlier through DefaultValue.
					oldText = value.Value;
				}
				else 
				{
					oldText = string.Empty;
				}

				bool isEnabled = (value != null);
				// Disables all child controls when there is no value. The feature-gated keys are
				// then set again below, because this loop would otherwise enable them regardless
				// of their switches.
				foreach (System.Windows.Forms.Control cntr in this.Controls) 
				{
					cntr.Enabled = isEnabled;
				}

				// Cancel stays clickable even with no value, so the host can always close the
				// keypad.
				btnCancel.Enabled = true;

				if (isEnabled) 
				{
					btnFraction.Enabled = this.EnableFraction;
					btnInfinity.Enabled = this.EnableInfinity;
					
					btnMinusPlus.Enabled = this.EnablePlusMinus;
					btnZero.Enabled = this.EnableZero;
				}
			}
		}

		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowEmpty 
		{
			get { return allowEmpty; }
			set { allowEmpty = value; }
		}

		[DefaultValue(false)]
		[Category("Behavior")]
		public bool EnablePlusMinus
		{
			get { return enablePlusMinus; }
			set 
			{ 
				enablePlusMinus = value;
				btnMinusPlus.Enabled = value;
			}
		}


		[Category("Behavior")]
		[DefaultValue(false)]
		public bool EnableZero
		{
			get { return enableZero; }
			set 
			{ 
				enableZero = value;
				btnZero.Enabled = value;
			}
		}


		/// <summary>
		/// Maximum length of the text after an optional leading minus; the '.' counts toward it. No
		/// range check is made.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(1)]
		public int Digits
		{
			get { return digits; }
			set { digits = value; }
		}

		[Category("Behavior")]
		[DefaultValue("")]
		public string DefaultValue
		{
			get { return oldText; }
			set { oldText = value; }
		}

		private void btnZero_Click(object sender, EventArgs e)
		{
			FlushZero();
		}

		public void FlushZero()
		{
			FlushNumber("0");
		}


		private void btnOne_Click(object sender, EventArgs e)
		{
			FlushOne();
		}

		public void FlushOne()
		{
			FlushNumber("1");
		}

		private void btnTwo_Click(object sender, EventArgs e)
		{
			FlushTwo();
		}

		public void FlushTwo()
		{
			FlushNumber("2");
		}

		private void btnThree_Click(object sender, EventArgs e)
		{
			FlushThree();
		}

		public void FlushThree()
		{
			FlushNumber("3");
		}

		private void btnFour_Click(object sender, EventArgs e)
		{
			FlushFour();
		}

		public void FlushFour()
		{
			FlushNumber("4");
		}

		private void btnFive_Click(object sender, EventArgs e)
		{
			FlushFive();
		}

		public void FlushFive()
		{
			FlushNumber("5");
		}


		private void btnSix_Click(object sender, EventArgs e)
		{
			FlushSix();
		}

		public void FlushSix()
		{
			FlushNumber("6");
		}


		private void btnSeven_Click(object sender, EventArgs e)
		{
			FlushSeven();
		}

		public void FlushSeven()
		{
			FlushNumber("7");
		}


		private void btnEight_Click(object sender, EventArgs e)
		{
			FlushEight();
		}

		public void FlushEight()
		{
			FlushNumber("8");
		}


		private void btnNine_Click(object sender, EventArgs e)
		{
			FlushNine();
		}

		public void FlushNine()
		{
			FlushNumber("9");
		}


		private void btnBackspace_Click(object sender, EventArgs e)
		{
			FlushBackspace();
		}

		protected override void OnKeyPress(System.Windows.Forms.KeyPressEventArgs e)
		{
			base.OnKeyPress (e);

			// Comma and period both start a fraction. '0' honours EnableZero, but digits 1 to 9
			// are always accepted here.
			switch (e.KeyChar) 
			{
				case ',':
				case '.':
					if (this.EnableFraction) 
					{
						FlushFraction();
					}
					break;
				case '0':
					if (this.EnableZero) 
					{
						FlushZero();
					}
					break;
				case '1':
					FlushOne();
					break;
				case '2':
					FlushTwo();
					break;
				case '3':
					FlushThree();
					break;
				case '4':
					FlushFour();
					break;
				case '5':
					FlushFive();
					break;
				case '6':
					FlushSix();
					break;
				case '7':
					FlushSeven();
					break;
				case '8':
					FlushEight();
					break;
				case '9':
					FlushNine();
					break;
			}
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown (e);

			// Escape undoes all edits before raising CancelClicked, which matches the Cancel
			// button; Enter raises OkClicked with no change.
			if (e.KeyData == System.Windows.Forms.Keys.Escape) 
			{
				ResetValue();
				OnCancelClicked(EventArgs.Empty);
				return;
			}
			if (e.KeyData == System.Windows.Forms.Keys.Enter) 
			{
				OnOkClicked(EventArgs.Empty);
				return;
			}

			switch (e.KeyData) 
			{
				case System.Windows.Forms.Keys.Back:
				case System.Windows.Forms.Keys.Delete:
					FlushBackspace();
					break;
				// Keys.Add and Keys.Subtract only set or clear the sign and do not toggle it,
				// unlike the on-screen +/- button.
				case System.Windows.Forms.Keys.Add:
					if (this.EnablePlusMinus) 
					{
						FlushPlus();
					}
					break;
				case System.Windows.Forms.Keys.Subtract:
					if (this.EnablePlusMinus) 
					{
						FlushMinus();
					}
					break;
			}
		}

		public virtual void FlushBackspace()
		{
			if (editingValue != null && editingValue.Value.Length > 0)
			{
				// An infinity can't be shortened a character at a time, so it is replaced as a
				// whole by the empty, zero or one fallback.
				if (editingValue.Value == "∞" || editingValue.Value == "-∞" )
				{
					if (allowEmpty)
					{
						editingValue.Value = string.Empty;
					}
					else if (this.EnableZero)
					{
						editingValue.Value = "0";
					}
					else
					{
						editingValue.Value = "1";
					}
					return;
				}

				// Stops a single remaining character from becoming an empty string unless
				// AllowEmpty is set, for example "7" becomes "0".
				if (editingValue.Value.Length == 1 && !allowEmpty)
				{
					if (this.EnableZero)
					{
						editingValue.Value = "0";
					}
					else
					{
						editingValue.Value = "1";
					}
					return;
				}

				// Drops the last character, for example "12.5" becomes "12.".
				editingValue.Value = editingValue.Value.Substring(0, editingValue.Value.Length - 1);
			}
		}

		private void btnInfinity_Click(object sender, EventArgs e)
		{
			if (editingValue != null) 
			{
				// Keeps the current sign, so "-3" becomes "-∞" and "3" or "" becomes "∞".
				if (editingValue.Value.Length > 0 && editingValue.Value[0] == '-')
				{
					editingValue.Value = "-∞";
				}
				else
				{
					editingValue.Value = "∞";
				}
			}
		}


		public virtual void FlushMinus()
		{
			if (editingValue != null) 
			{
				string text = editingValue.Value;
				// Makes Minus idempotent: "-4" stays "-4" and "4" becomes "-4".
				if (text.Length > 0 && text[0] == '-')
				{
					return;
				}
				editingValue.Value = "-" + text;
			}
		}

		public virtual void FlushPlus()
		{
			if (editingValue != null) 
			{
				string text = editingValue.Value;
				if (text.Length > 0 && text[0] == '-')
				{
					editingValue.Value = text.Substring(1);
				}
			}
		}

		private void btnMinusPlus_Click(object sender, EventArgs e)
		{
			if (editingValue != null) 
			{
				string text = editingValue.Value;
				// Toggles the sign: "-4" becomes "4", and "4" or "" becomes "-4" or "-".
				if (text.Length > 0 && text[0] == '-')
				{
					editingValue.Value = text.Substring(1);
					return;
				}
				editingValue.Value = "-" + text;
			}
		}


		protected internal override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged (e);

			btnMinusPlus.ToolTip = GetString("PlusMinus");
			btnBackspace.ToolTip = GetString("Backspace");
			btnZero.ToolTip = GetString("0");
			btnThree.ToolTip = GetString("3");
			btnTwo.ToolTip = GetString("2");
			btnOne.ToolTip = GetString("1");
			btnInfinity.ToolTip = GetString("Infinity");
			btnSix.ToolTip = GetString("6");
			btnSeven.ToolTip = GetString("7");
			btnEight.ToolTip = GetString("8");
			btnNine.ToolTip = GetString("9");
			btnFour.ToolTip = GetString("4");
			btnFive.ToolTip = GetString("5");
			btnFraction.ToolTip = GetString("Fraction");

			btnCancel.ToolTip = MELMEREN.Baltie4.Editor.Glyphs.Design.ModalFormEditor.ToolTipCancel;
			btnOK.ToolTip = MELMEREN.Baltie4.Editor.Glyphs.Design.ModalFormEditor.ToolTipOK;
		}

		/// <param name="value"></param>
		/// <returns></returns>
		protected string GetString(string value)
		{
			// Every tooltip key is this fixed prefix plus a short suffix such as "PlusMinus" or
			// "7".
			return MELMEREN.Localization.LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.NumbericKeyboardEditor." + value);
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			ResetValue();
			OnCancelClicked(EventArgs.Empty);
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			OnOkClicked(EventArgs.Empty);
		}

		/// <summary>
		/// Snapshot written by the EditingValue setter and DefaultValue; ResetValue copies it back
		/// into the edited value.
		/// </summary>
		private string oldText;

		public void ResetValue()
		{
			if (editingValue != null) 
			{
				editingValue.Value = oldText;
			}
		}

		#region InitializeComponent
		/// <summary>
		/// Designer layout in a 4-column grid of 39×29 buttons. Infinity, Zero, PlusMinus and
		/// Fraction start disabled until their switches turn them on.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnSeven = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnEight = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnNine = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnFour = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnFive = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnSix = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnInfinity = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnOne = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnTwo = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnThree = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnZero = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnBackspace = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnMinusPlus = new MELMEREN.Windows.Forms.GlyphButton();
			this.btnCancel = new EditorButton();
			this.btnOK = new EditorButton();
			this.btnFraction = new MELMEREN.Windows.Forms.GlyphButton();
			this.SuspendLayout();
			// 
			// btnSeven
			// 
			this.btnSeven.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSeven.Focusable = false;
			this.btnSeven.Location = new System.Drawing.Point(14, 70);
			this.btnSeven.Name = "btnSeven";
			this.btnSeven.Size = new System.Drawing.Size(39, 29);
			this.btnSeven.CachedImageGlyph = null;
			this.btnSeven.TabIndex = 6;
			this.btnSeven.Text = "7";
			this.btnSeven.Click += new System.EventHandler(this.btnSeven_Click);
			// 
			// btnEight
			// 
			this.btnEight.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnEight.Focusable = false;
			this.btnEight.Location = new System.Drawing.Point(53, 70);
			this.btnEight.Name = "btnEight";
			this.btnEight.Size = new System.Drawing.Size(39, 29);
			this.btnEight.CachedImageGlyph = null;
			this.btnEight.TabIndex = 7;
			this.btnEight.Text = "8";
			this.btnEight.Click += new System.EventHandler(this.btnEight_Click);
			// 
			// btnNine
			// 
			this.btnNine.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnNine.Focusable = false;
			this.btnNine.HelpKeyword = null;
			this.btnNine.Location = new System.Drawing.Point(92, 70);
			this.btnNine.Name = "btnNine";
			this.btnNine.Size = new System.Drawing.Size(39, 29);
			this.btnNine.CachedImageGlyph = null;
			this.btnNine.TabIndex = 8;
			this.btnNine.Text = "9";
			this.btnNine.Click += new System.EventHandler(this.btnNine_Click);
			// 
			// btnFour
			// 
			this.btnFour.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFour.Focusable = false;
			this.btnFour.HelpKeyword = null;
			this.btnFour.Location = new System.Drawing.Point(14, 41);
			this.btnFour.Name = "btnFour";
			this.btnFour.Size = new System.Drawing.Size(39, 29);
			this.btnFour.CachedImageGlyph = null;
			this.btnFour.TabIndex = 3;
			this.btnFour.Text = "4";
			this.btnFour.Click += new System.EventHandler(this.btnFour_Click);
			// 
			// btnFive
			// 
			this.btnFive.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFive.Focusable = false;
			this.btnFive.HelpKeyword = null;
			this.btnFive.Location = new System.Drawing.Point(53, 41);
			this.btnFive.Name = "btnFive";
			this.btnFive.Size = new System.Drawing.Size(39, 29);
			this.btnFive.CachedImageGlyph = null;
			this.btnFive.TabIndex = 4;
			this.btnFive.Text = "5";
			this.btnFive.Click += new System.EventHandler(this.btnFive_Click);
			// 
			// btnSix
			// 
			this.btnSix.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnSix.Focusable = false;
			this.btnSix.HelpKeyword = null;
			this.btnSix.Location = new System.Drawing.Point(92, 41);
			this.btnSix.Name = "btnSix";
			this.btnSix.Size = new System.Drawing.Size(39, 29);
			this.btnSix.CachedImageGlyph = null;
			this.btnSix.TabIndex = 5;
			this.btnSix.Text = "6";
			this.btnSix.Click += new System.EventHandler(this.btnSix_Click);
			// 
			// btnInfinity
			// 
			this.btnInfinity.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnInfinity.Focusable = false;
			this.btnInfinity.HelpKeyword = null;
			this.btnInfinity.Enabled = false;
			this.btnInfinity.Location = new System.Drawing.Point(145, 41);
			this.btnInfinity.Name = "btnInfinity";
			this.btnInfinity.Size = new System.Drawing.Size(39, 29);
			this.btnInfinity.CachedImageGlyph = null;
			this.btnInfinity.TabIndex = 9;
			this.btnInfinity.Text = "∞";
			this.btnInfinity.Click += new System.EventHandler(this.btnInfinity_Click);
			// 
			// btnOne
			// 
			this.btnOne.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnOne.Focusable = false;
			this.btnOne.HelpKeyword = null;
			this.btnOne.Location = new System.Drawing.Point(14, 12);
			this.btnOne.Name = "btnOne";
			this.btnOne.Size = new System.Drawing.Size(39, 29);
			this.btnOne.CachedImageGlyph = null;
			this.btnOne.TabIndex = 0;
			this.btnOne.Text = "1";
			this.btnOne.Click += new System.EventHandler(this.btnOne_Click);
			// 
			// btnTwo
			// 
			this.btnTwo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnTwo.Focusable = false;
			this.btnTwo.HelpKeyword = null;
			this.btnTwo.Location = new System.Drawing.Point(53, 12);
			this.btnTwo.Name = "btnTwo";
			this.btnTwo.Size = new System.Drawing.Size(39, 29);
			this.btnTwo.CachedImageGlyph = null;
			this.btnTwo.TabIndex = 1;
			this.btnTwo.Text = "2";
			this.btnTwo.Click += new System.EventHandler(this.btnTwo_Click);
			// 
			// btnThree
			// 
			this.btnThree.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnThree.Focusable = false;
			this.btnThree.HelpKeyword = null;
			this.btnThree.Location = new System.Drawing.Point(92, 12);
			this.btnThree.Name = "btnThree";
			this.btnThree.Size = new System.Drawing.Size(39, 29);
			this.btnThree.CachedImageGlyph = null;
			this.btnThree.TabIndex = 2;
			this.btnThree.Text = "3";
			this.btnThree.Click += new System.EventHandler(this.btnThree_Click);
			// 
			// btnZero
			// 
			this.btnZero.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnZero.Focusable = false;
			this.btnZero.HelpKeyword = null;
			this.btnZero.Enabled = false;
			this.btnZero.Location = new System.Drawing.Point(53, 99);
			this.btnZero.Name = "btnZero";
			this.btnZero.Size = new System.Drawing.Size(39, 29);
			this.btnZero.CachedImageGlyph = null;
			this.btnZero.TabIndex = 10;
			this.btnZero.Text = "0";
			this.btnZero.Click += new System.EventHandler(this.btnZero_Click);
			// 
			// btnBackspace
			// 
			this.btnBackspace.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.btnBackspace.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBackspace.Focusable = false;
			this.btnBackspace.HelpKeyword = null;
			this.btnBackspace.Location = new System.Drawing.Point(145, 12);
			this.btnBackspace.Name = "btnBackspace";
			this.btnBackspace.Size = new System.Drawing.Size(39, 29);
			this.btnBackspace.CachedImageGlyph = null;
			this.btnBackspace.TabIndex = 12;
			this.btnBackspace.Text = "<-";
			this.btnBackspace.Click += new System.EventHandler(this.btnBackspace_Click);
			// 
			// btnMinusPlus
			// 
			this.btnMinusPlus.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnMinusPlus.Focusable = false;
			this.btnMinusPlus.HelpKeyword = null;
			this.btnMinusPlus.Location = new System.Drawing.Point(92, 99);
			this.btnMinusPlus.Name = "btnMinusPlus";
			this.btnMinusPlus.Size = new System.Drawing.Size(39, 29);
			this.btnMinusPlus.CachedImageGlyph = null;
			this.btnMinusPlus.Enabled = false;
			this.btnMinusPlus.TabIndex = 11;
			this.btnMinusPlus.Text = "<-";
			this.btnMinusPlus.Click += new System.EventHandler(this.btnMinusPlus_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnCancel.Focusable = false;
			this.btnCancel.Glyph = null;
			this.btnCancel.HelpKeyword = null;
			this.btnCancel.Location = new System.Drawing.Point(145, 70);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(39, 29);
			this.btnCancel.TabIndex = 52;
			this.btnCancel.Text = "C";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.btnOK.Focusable = false;
			this.btnOK.Glyph = null;
			this.btnOK.HelpKeyword = null;
			this.btnOK.Location = new System.Drawing.Point(145, 99);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(39, 29);
			this.btnOK.TabIndex = 51;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnFraction
			// 
			this.btnFraction.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnFraction.Focusable = false;
			this.btnFraction.HelpKeyword = null;
			this.btnFraction.Enabled = false;
			this.btnFraction.Location = new System.Drawing.Point(14, 99);
			this.btnFraction.Name = "btnFraction";
			this.btnFraction.Size = new System.Drawing.Size(39, 29);
			this.btnFraction.CachedImageGlyph = null;
			this.btnFraction.TabIndex = 53;
			this.btnFraction.Text = "<-";
			this.btnFraction.Click += new System.EventHandler(this.btnFraction_Click);
			// 
			// NumericKeyboardControl
			// 
			this.Controls.Add(this.btnFraction);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnMinusPlus);
			this.Controls.Add(this.btnInfinity);
			this.Controls.Add(this.btnBackspace);
			this.Controls.Add(this.btnZero);
			this.Controls.Add(this.btnThree);
			this.Controls.Add(this.btnTwo);
			this.Controls.Add(this.btnOne);
			this.Controls.Add(this.btnSix);
			this.Controls.Add(this.btnFive);
			this.Controls.Add(this.btnFour);
			this.Controls.Add(this.btnNine);
			this.Controls.Add(this.btnEight);
			this.Controls.Add(this.btnSeven);
			this.Name = "NumericKeyboardControl";
			this.Size = new System.Drawing.Size(198, 141);
			this.ResumeLayout(false);

		}
		#endregion

		public virtual void FlushFraction()
		{
			if (editingValue != null)
			{
				// Starting a fraction from an infinity begins a fresh value while keeping the
				// sign: "∞" becomes "0." and "-∞" becomes "-0.".
				if (editingValue.Value == "∞")
				{
					editingValue.Value = "0.";
					return;
				}

				if (editingValue.Value == "-∞")
				{
					editingValue.Value = "-0.";
					return;
				}

				// Acts as a toggle: with no '.', one is appended ("" becomes "0.", "12" becomes
				// "12."), and with one present, everything from it onward is removed ("12.5"
				// becomes "12").
				int index = editingValue.Value.IndexOf('.');
				if (index == -1)
				{
					if (editingValue.Value.Length == 0)
					{
						editingValue.Value = "0.";
						return;
					}
					editingValue.Value += ".";
					return;
				}
				editingValue.Value = editingValue.Value.Substring(0, index);
			}
		}


		/// <param name="number"></param>
		public virtual void FlushNumber(string number)
		{
			if (editingValue != null)
			{
				// A lone infinity or zero is replaced outright so that typing does not produce
				// "∞5" or a leading zero such as "05"; "-0" keeps its sign and becomes "-5".
				if (editingValue.Value == "∞" || editingValue.Value == "-∞" )
				{
					editingValue.Value = number;
				}
				else if (editingValue.Value == "0")
				{
					editingValue.Value = number;
				}
				else if (editingValue.Value == "-0")
				{
					editingValue.Value = "-" + number;
				}
				else if (editingValue.Value.Length > 0  )
				{
					int startIndex = 0;
					if (editingValue.Value[0] == '-')
					{
						startIndex = 1;
					}

					// At the Digits limit the last character is overwritten instead of appended.
					// With Digits 2, "-12" plus "3" becomes "-13", while "-1" plus "3" becomes
					// "-13" by appending.
					if (editingValue.Value.Length - startIndex >= digits)
					{
						editingValue.Value =  editingValue.Value.Substring(0, editingValue.Value.Length - 1) + number;
					}
					else 
					{
						editingValue.Value = editingValue.Value + number;
					}
				}
				else 
				{
					editingValue.Value = editingValue.Value + number;
				}
			}
		}

		public event EventHandler OkClicked;

		public event EventHandler CancelClicked;

		/// <param name="e"></param>
		public virtual void OnOkClicked(EventArgs e)
		{
			// Both events are raised only when a handler is attached; the Cancel paths have
			// already called ResetValue before this runs.
			if (OkClicked != null)
			{
			   OkClicked(this, e);
			}
		}

		/// <param name="e"></param>
		public virtual void OnCancelClicked(EventArgs e)
		{
			if (CancelClicked != null)
			{
				CancelClicked(this, e);
			}
		}

		private void btnFraction_Click(object sender, System.EventArgs e)
		{
			FlushFraction();
		}
	}
}
