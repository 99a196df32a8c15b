/*
 * Shows a dialog with two drop-down lists of text encodings, one for loading a document and one
 * for saving it. The constructor fills both lists from GetEncodings. Only the loading list gets an
 * automatic-detection entry at the top, represented by a null encoding. GetEncodings gathers the
 * distinct code pages of every culture and keeps those the runtime can create. It orders them with
 * the Unicode encodings first, the system default next and the rest by name. Callers set and read
 * the choices through SelectedLoadingEncoding and SelectedSavingEncoding, which map encodings to
 * list positions; OK and Cancel close the dialog with the matching result.
 */
namespace MELMEREN.IDE.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Globalization;
	using MELMEREN.Localization;
	using MELMEREN.Windows.Forms;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows;
	using System.Windows.Forms;
	using MELMEREN.IDE.Controls;

	/// <summary>
	/// Представляет форму с диалоговым полем, разрешающим пользователю выбрать
	/// кодировку при открытии и/или сохранении текстового документа. 
	/// </summary>
	[PersistFormKey("MELMEREN.IDE.Controls.SelectEncodingForm")]
	public class SelectEncodingForm : PersistForm
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
#pragma warning disable 414 
		private global::System.ComponentModel.Container components = null;

		#region EncodingInfo

		/// <summary>
		/// Хранит отдельную кодировку для выбора пользователем.
		/// </summary>
		private class EncodingInfo
		{
			/// <summary>
			/// A null encoding stands for automatic detection.
			/// </summary>
			private global::System.Text.Encoding encoding;
			/// <summary>
			/// Localized label shown between the encoding name and its number.
			/// </summary>
			private string codepage;
			
			/// <summary>
			/// Получает выбранную кодировку.
			/// </summary>
			public global::System.Text.Encoding Encoding
			{
				get { return encoding; }
			}
			
			public EncodingInfo(global::System.Text.Encoding encoding, string codepage)
			{
				this.encoding = encoding;
				this.codepage = codepage;
			}

			public override string ToString()
			{
				// An encoding named N with code page 1252 is shown as N, a dash, the label and
				// 1252.
				if (encoding == null)
					return LocalizationManager.GetString("MELMEREN.IDE.Controls.SelectEncodingForm.Autodetect");
				else
					return encoding.EncodingName + " - " + codepage + " " + encoding.CodePage.ToString(CultureInfo.InvariantCulture);
			}

			public override int GetHashCode()
			{
				return encoding.GetHashCode();
			}
		}
		
		#endregion
		
		#region EncodingComparer

		/// <summary>
		/// Содержит метод для сравнения объектов типа <see cref="global::System.Text.Encoding"/>.
		/// </summary>
		private class EncodingComparer : IComparer<global::System.Text.Encoding>
		{
			public int Compare(System.Text.Encoding a, System.Text.Encoding b)
			{
				// Orders encodings by display name using the current culture's string comparison.
				return String.Compare(a.EncodingName, b.EncodingName);
			}
		}
		
		#endregion
		
		private Button btnOK;
		private Button btnCancel; 
		private Label lblSelectEncodingLoading;
		private System.Windows.Forms.ComboBox cbEncodingsLoading;
		private Label lblSelectEncodingSaving;
		private System.Windows.Forms.ComboBox cbEncodingsSaving;

		public SelectEncodingForm() 
			: base()
		{
			InitializeComponent();
			
			// One localized label is shared by every list item.
			string codepage = GetString("Codepage");
			
			cbEncodingsSaving.BeginUpdate();
			cbEncodingsSaving.Items.Clear();
			cbEncodingsLoading.BeginUpdate();
			cbEncodingsLoading.Items.Clear();
			// Only the loading list gets the autodetect entry, so index 0 is autodetect for
			// loading and UTF-8 for saving.
			cbEncodingsLoading.Items.Add(new EncodingInfo(null, null));
				
			foreach (global::System.Text.Encoding e in GetEncodings())
			{
				cbEncodingsSaving.Items.Add(new EncodingInfo(e, codepage));
				cbEncodingsLoading.Items.Add(new EncodingInfo(e, codepage));
			}
			
			cbEncodingsSaving.EndUpdate();
			cbEncodingsLoading.EndUpdate();
			
			// Autodetect for loading and UTF-8 for saving stay selected until a caller sets the
			// properties.
			cbEncodingsSaving.SelectedIndex = 0;
			cbEncodingsLoading.SelectedIndex = 0;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Возвращает список доступных кодировок.
		/// </summary>
		public static global::System.Text.Encoding[] GetEncodings()
		{
			List<int> cps = new List<int>();
			int cp;
			
			// Each culture can report up to four code pages; zero means none and repeats are
			// skipped, so each code page is tried once.
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures))
			{
				cp = ci.TextInfo.ANSICodePage;
					
				if (cp != 0 && !cps.Contains(cp))
					cps.Add(cp);
					
				cp = ci.TextInfo.EBCDICCodePage;
					
				if (cp != 0 && !cps.Contains(cp))
					cps.Add(cp);
					
				cp = ci.TextInfo.MacCodePage;
					
				if (cp != 0 && !cps.Contains(cp))
					cps.Add(cp);
					
				cp = ci.TextInfo.OEMCodePage;
					
				if (cp != 0 && !cps.Contains(cp))
					cps.Add(cp);	
			}
			
			List<global::System.Text.Encoding> ret = new List<global::System.Text.Encoding>();
			
			foreach (int i in cps)
			{
				// GetEncoding throws ArgumentException for code pages this runtime cannot create,
				// and those are dropped.
				try
				{
					// The system's default ANSI code page, when collected, goes to the front so
					// the sort below leaves it in place.
					if (i == global::System.Text.Encoding.Default.CodePage)
						ret.Insert(0, global::System.Text.Encoding.GetEncoding(i));
					else
						ret.Add(global::System.Text.Encoding.GetEncoding(i));
				}
				catch (ArgumentException)
				{
				}
			}
			
			// Index 0 is excluded from the name sort; it holds the default code page when that was
			// collected.
			ret.Sort(1, ret.Count - 1, new EncodingComparer());
			
			// The final order is UTF-8, UTF-16 little-endian, UTF-16 big-endian, UTF-7, then the
			// default code page and the sorted rest.
			ret.Insert(0, global::System.Text.Encoding.UTF8);
			ret.Insert(1, global::System.Text.Encoding.Unicode);
			ret.Insert(2, global::System.Text.Encoding.BigEndianUnicode);
			ret.Insert(3, global::System.Text.Encoding.UTF7);
			
			return ret.ToArray();
		}
		
		/// <summary>
		/// Captions come from resources keyed by control name and replace the designer's English
		/// text.
		/// </summary>
		protected override void OnLocalizationChanged(EventArgs e)
		{
			base.OnLocalizationChanged(e);
			this.Text = GetString("Text");
			lblSelectEncodingLoading.Text = GetString("lblSelectEncodingLoading.Text");
			lblSelectEncodingSaving.Text = GetString("lblSelectEncodingSaving.Text");
			btnCancel.Text = GetString("btnCancel.Text");
			btnOK.Text = GetString("btnOK.Text");
		}

		/// <summary>
		/// Получает или задаёт кодировку, выбранную для загрузки, или null, если
		/// выбранан автоопределение.
		/// </summary>
		public global::System.Text.Encoding SelectedLoadingEncoding
		{
			get
			{
				// Returns null both when nothing is selected and when autodetect is selected.
				if (cbEncodingsLoading.SelectedIndex == -1)
					return null;

				return ((EncodingInfo)cbEncodingsLoading.Items[cbEncodingsLoading.SelectedIndex]).Encoding;
			}
			set
			{
				// A value matching no item leaves the selection unchanged; null selects the
				// autodetect entry.
				if (SelectedLoadingEncoding != value)
				{
					for (int i = 0; i < cbEncodingsLoading.Items.Count; i++)
					{
						if (((EncodingInfo)cbEncodingsLoading.Items[i]).Encoding == value)
						{
							cbEncodingsLoading.SelectedIndex = i;
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Получает или задаёт кодировку для сохранения. 
		/// </summary>
		public global::System.Text.Encoding SelectedSavingEncoding
		{
			get
			{
				if (cbEncodingsSaving.SelectedIndex == -1)
					return null;
				
				return ((EncodingInfo)cbEncodingsSaving.Items[cbEncodingsSaving.SelectedIndex]).Encoding;
			}
			set
			{
				// The saving list has no autodetect entry, so null falls back to UTF-8.
				if (value == null)
					value = global::System.Text.Encoding.UTF8;
				
				if (SelectedSavingEncoding != value)
				{
					for (int i = 0; i < cbEncodingsSaving.Items.Count; i++)
					{
						if (((EncodingInfo)cbEncodingsSaving.Items[i]).Encoding == value)
						{
							cbEncodingsSaving.SelectedIndex = i;
							return;
						}
					}
				}
			}
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.lblSelectEncodingLoading = new Label();
			this.cbEncodingsLoading = new System.Windows.Forms.ComboBox();
			this.lblSelectEncodingSaving = new Label();
			this.cbEncodingsSaving = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			//
			// btnOK
			//
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.Location = new global::System.Drawing.Point(248, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			//
			// btnCancel
			//
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.FlatStyle = FlatStyle.System;
			this.btnCancel.Location = new global::System.Drawing.Point(336, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			//
			// lblSelectEncodingLoading
			//
			this.lblSelectEncodingLoading.Location = new global::System.Drawing.Point(8, 8);
			this.lblSelectEncodingLoading.Name = "lblSelectEncodingLoading";
			this.lblSelectEncodingLoading.Size = new global::System.Drawing.Size(400, 24);
			this.lblSelectEncodingLoading.TabIndex = 2;
			this.lblSelectEncodingLoading.Text = "Encoding";
			this.lblSelectEncodingLoading.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			//
			// cbEncodingsLoading
			//
			this.cbEncodingsLoading.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbEncodingsLoading.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbEncodingsLoading.Location = new global::System.Drawing.Point(8, 32);
			this.cbEncodingsLoading.Name = "cbEncodingsLoading";
			this.cbEncodingsLoading.Size = new global::System.Drawing.Size(408, 21);
			this.cbEncodingsLoading.TabIndex = 3;
			this.cbEncodingsLoading.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
			//
			// lblSelectEncodingSaving
			//
			this.lblSelectEncodingSaving.Location = new global::System.Drawing.Point(8, 64);
			this.lblSelectEncodingSaving.Name = "lblSelectEncodingSaving";
			this.lblSelectEncodingSaving.Size = new global::System.Drawing.Size(400, 24);
			this.lblSelectEncodingSaving.TabIndex = 2;
			this.lblSelectEncodingSaving.Text = "Encoding";
			this.lblSelectEncodingSaving.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
			//
			// cbEncodingsSaving
			//
			this.cbEncodingsSaving.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbEncodingsSaving.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbEncodingsSaving.Location = new global::System.Drawing.Point(8, 88);
			this.cbEncodingsSaving.Name = "cbEncodingsSaving";
			this.cbEncodingsSaving.Size = new global::System.Drawing.Size(408, 21);
			this.cbEncodingsSaving.TabIndex = 3;
			//
			// SelectEncodingForm
			//
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new global::System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new global::System.Drawing.Size(426, 168);
			this.Controls.Add(this.cbEncodingsLoading);
			this.Controls.Add(this.lblSelectEncodingLoading);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lblSelectEncodingSaving);
			this.Controls.Add(this.cbEncodingsSaving);
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectEncodingForm";
			this.ShowInTaskbar = false;
			this.Text = "Select Encoding";
			this.ResumeLayout(false);
		}
		#endregion

		private void comboBox1_SelectedIndexChanged(object sender, global::System.EventArgs e)
		{
		}

		private void btnCancel_Click(object sender, global::System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void btnOK_Click(object sender, global::System.EventArgs e)
		{
			// The chosen encodings stay readable through the properties after the dialog closes.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
