/*
 * Lets the user pick a sky box for a glyph's SkyBoxCommand from a list of built-in entries, or
 * build a custom one in a dialog. Picking happens on a mouse release that follows a press inside
 * the list, or on Enter. Either way selectedIndex is stored and Closed is raised. Escape raises
 * Closed without changing the index. The user-defined button reads the command from the parent
 * SkyBoxEditor's glyph and opens CustomSkyboxForm. On OK it writes only the changed side colors
 * and files, with BuildinType set to -1. These go through the editor's CommandManager as one
 * GroupCommand when one is reachable, and straight into the command's values otherwise.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using MELMEREN;
using MELMEREN.Localization;
using MELMEREN.Windows.Forms;
using MELMEREN.XUtility;
using Utilities = MELMEREN.Win32.Utilities;
using MELMEREN.IDE;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Summary description for SkyBoxEditorControl.
	/// </summary>
	public class SkyBoxEditorControl : MELMEREN.Windows.Forms.UserControl
	{
		#region internal class AbstractSkyBox

		/// <summary>
		/// Each list item draws itself through DrawItem, which the list's DrawItem handler calls by
		/// casting the item.
		/// </summary>
		public abstract class AbstractSkyBox
		{
			public abstract void DrawItem(DrawItemEventArgs e);
		}

		#endregion

		#region internal class BuildinSkyBox

		public sealed class BuildinSkyBox : AbstractSkyBox
		{
			private int image;
			private string name;

			public string Name
			{
				get { return name; }
			}

			public BuildinSkyBox(int image, string name)
			{
				this.name = name;
				this.image = image;
			}

 			#region AbstractSkyBox Members

			/// <summary>
			/// A negative image index draws text only, in the same indented place.
			/// </summary>
			public override void DrawItem(DrawItemEventArgs e)
			{
				if (image>=0)
					GraphicsTheme.ImageList.Draw(
						e.Graphics,
						e.Bounds.X,e.Bounds.Y+1,
						image
					);

				// The text starts after the image width plus 20 pixels and is narrowed by 20 plus
				// two image widths; with 16-pixel images and bounds at X=0, 200 wide, it covers X
				// 36 to 184.
				Utilities.GDIDrawText(
					e.Graphics,
					e.Font,
					name,
					new Rectangle(
						e.Bounds.X+GraphicsTheme.ImageList.ImageSize.Width+20,
						e.Bounds.Y,
						e.Bounds.Width-20-2*GraphicsTheme.ImageList.ImageSize.Width,
						e.Bounds.Height
						),
					e.ForeColor,
					Utilities.DrawTextFlags.DT_NOPREFIX|
					Utilities.DrawTextFlags.DT_SINGLELINE|
					Utilities.DrawTextFlags.DT_VCENTER
					);
			}

			#endregion
		}

		#endregion

		private MELMEREN.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Button btnUserDefined;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the chosen row after Closed, and stays -1 until a row is picked or set.
		/// </summary>
		private int selectedIndex=-1;

		public int SelectedIndex
		{
			get 
			{ 
				return selectedIndex; 
			}
			// Sets the field and moves both the list's selection and its focus to the same row,
			// without raising Closed.
			set 
			{ 
				selectedIndex=value;
				listBox1.SelectedIndex=value; 
				listBox1.FocusedIndex=value;
			}
		}

		public SkyBoxEditorControl()
		{
			InitializeComponent();

			// The order of these adds fixes each built-in entry's index in the list.
			listBox1.Items.Add(new BuildinSkyBox(119,LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SkyBoxEditorControl.Nothing")));
			listBox1.Items.Add(new BuildinSkyBox(108,LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SkyBoxEditorControl.SkyBox1")));
			listBox1.Items.Add(new BuildinSkyBox(118,LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SkyBoxEditorControl.SkyBox2")));
			listBox1.Items.Add(new BuildinSkyBox(260,LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SkyBoxEditorControl.SkyBox3")));

			btnUserDefined.Text=LocalizationManager.GetString("MELMEREN.Baltie4.Editor.Glyphs.Design.SkyBoxEditorControl.btnUserDefined.Text");
			btnUserDefined.Visible=true;

			listBox1.BackColor=Color.Empty;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		public void ProcessMouseWheel(MouseEventArgs e)
		{
			listBox1.InternalProcessMouseWheel(e);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listBox1 = new MELMEREN.Windows.Forms.ListBox();
			this.btnUserDefined = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			this.listBox1.AutoScrollMargin = new System.Drawing.Size(0, 0);
			this.listBox1.Font = XFontUtility.CreateFont( "Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Bold)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(238)));
			this.listBox1.ItemHeight = 13;
			this.listBox1.Location = new System.Drawing.Point(8, 8);
			this.listBox1.Name = "listBox1";
			this.listBox1.BackColor = System.Drawing.SystemColors.Control; 
			this.listBox1.Size = new System.Drawing.Size(336, 256);
			this.listBox1.TabIndex = 10;
			this.listBox1.DrawItem += new MELMEREN.Windows.Forms.ListBoxDrawItemEventHandler(this.listBox1_DrawItem);
			this.listBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseUp);
			this.listBox1.MeasureItem += new MELMEREN.Windows.Forms.ListBoxMeasureItemEventHandler(this.listBox1_MeasureItem);
			this.listBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listBox1_KeyDown);
			this.listBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listBox1_MouseDown);
			// 
			// btnUserDefined
			// 
			this.btnUserDefined.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
			this.btnUserDefined.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnUserDefined.Location = new System.Drawing.Point(8, 272);
			this.btnUserDefined.Name = "btnUserDefined";
			this.btnUserDefined.Size = new System.Drawing.Size(110, 23);
			this.btnUserDefined.TabIndex = 9;
			this.btnUserDefined.Text = "New SkyBox";
			this.btnUserDefined.Visible = false;
			this.btnUserDefined.Click += new System.EventHandler(this.btnUserDefined_Click);
			// 
			// SkyBoxEditorControl
			// 
			this.Controls.Add(this.listBox1);
			this.Controls.Add(this.btnUserDefined);
			this.Name = "SkyBoxEditorControl";
			this.Size = new System.Drawing.Size(352, 304);
			this.ResumeLayout(false);
		}
		#endregion

		private void listBox1_MeasureItem(object sender, MELMEREN.Windows.Forms.ListBoxMeasureItemEventArgs e)
		{
			// Row height is the image height plus 2, so the image drawn at Y+1 has one pixel above
			// and below.
			e.ItemHeight=GraphicsTheme.ImageList.ImageSize.Height+2;
			e.ItemWidth=1;
		}

		private void listBox1_DrawItem(object sender, MELMEREN.Windows.Forms.ListBoxDrawItemEventArgs e)
		{
			// Guards against indexes outside the item list before the cast.
			if (e.Index>=0 && e.Index<listBox1.Items.Count)
				((AbstractSkyBox)listBox1.Items[e.Index]).DrawItem(e);
		}

		#region Событие Closed

		/// <summary>
		/// Это событие вызывается для возможного закрытия окна.
		/// </summary>
		public event EventHandler Closed;

		/// <summary>
		/// Вызывает событие
		/// <see cref="Closed"/>.
		/// </summary>
		/// <param name="e">Данные о событии.</param>
		private void OnClosed(EventArgs e)
		{
			if (Closed!=null)
				Closed(this, EventArgs.Empty);
		}

		#endregion

		/// <summary>
		/// Gives the list keyboard focus whenever visibility changes, so Enter and Escape reach
		/// listBox1_KeyDown.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);
			listBox1.Focus();
		}

		/// <summary>
		/// Set by a press inside the list, so MouseUp acts only on a release whose press also began
		/// in the list.
		/// </summary>
		private bool mouseDown=false;

		private void listBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mouseDown)
			{
				int index=listBox1.IndexFromPoint(e.X,e.Y);
				// A release on empty space picks nothing but still clears the flag.
				if (index!=-1)
				{
					selectedIndex=index;
					OnClosed(EventArgs.Empty);
				}
				mouseDown=false;
			}
		}

		private void listBox1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
				{
					if (listBox1.SelectedIndex!=-1)
					{
						selectedIndex=listBox1.SelectedIndex;
						OnClosed(EventArgs.Empty);
					}
					break;
				}
				case Keys.Escape:
				{
					// Escape keeps selectedIndex as it was, so the listener can tell cancel from a
					// pick.
					OnClosed(EventArgs.Empty);
					break;
				}
			}
		}

		private void listBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mouseDown=true;
		}

		private void btnUserDefined_Click(object sender, System.EventArgs e)
		{
			Form popupForm=ParentForm;
			Form parentForm=popupForm;

			// Suspends auto-hide so that the popup does not end the glyph edit while the modal
			// dialog holds focus.
			if (parentForm is ModalFormEditor)
				((ModalFormEditor)parentForm).SuspendAutoHide=true;
			// The dialog is owned by the popup's owner when there is one, and by the popup form
			// otherwise.
			if (parentForm!=null && parentForm.Owner!=null)
				parentForm=parentForm.Owner;

			// Assumes this control sits directly in a SkyBoxEditor whose glyph holds a
			// SkyBoxCommand.
			Glyph g=((SkyBoxEditor)Parent).EditingGlyph;
			SkyBoxCommand iCommand=(SkyBoxCommand)g.IconCommand;
			using (CustomSkyboxForm form = new CustomSkyboxForm())
			{
				// The dialog edits the BoxInfo array made from the command's current values; entry
				// 0 is the front side, 1 right, 2 left, 3 top, 4 bottom and 5 back, as the writes
				// below use them.
				BoxInfo[] boxs=BoxInfo.FromCommand(iCommand);
				form.BoxsInfo=boxs;
				if (form.ShowDialog(parentForm)==DialogResult.OK)
				{
					// Auto-hide is restored before Closed is raised, so closing can hide the popup
					// normally.
					if (popupForm is ModalFormEditor)
						((ModalFormEditor)popupForm).SuspendAutoHide=false;

					OnClosed(EventArgs.Empty);

					// With a command manager, each changed value becomes one ValueChangeCommand,
					// and the whole set runs as a single GroupCommand.
					if (g!=null && g.Editor!=null && g.Editor.CommandManager!=null)
					{
						FastArray<ValueChangeCommand> commandList=new FastArray<ValueChangeCommand>(26);
						
						// BuildinType -1 marks the sky box as custom rather than one of the
						// built-in entries.
						if (iCommand.BuildinType.Value!=-1)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.BuildinType,
								-1
								)
								);

						if (boxs[5].Color!=iCommand.SideBackColor.Value)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideBackColor,
								boxs[5].Color
								)
								);
						if (iCommand.SideLeftColor.Value!=boxs[2].Color)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideLeftColor,
								boxs[2].Color
								)
								);
						if (iCommand.SideRightColor.Value!=boxs[1].Color)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideRightColor,
								boxs[1].Color
								)
								);
						if (iCommand.SideTopColor.Value!=boxs[3].Color)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideTopColor,
								boxs[3].Color
								)
								);
						if (iCommand.SideBottomColor.Value!=boxs[4].Color)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideBottomColor,
								boxs[4].Color
								)
								);
						if (iCommand.SideFrontColor.Value!=boxs[0].Color)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideFrontColor,
								boxs[0].Color
								)
								);


						if (iCommand.SideBackFile.Value!=boxs[5].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideBackFile,
								boxs[5].SourceFileName
								)
								);
						if (iCommand.SideLeftFile.Value!=boxs[2].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideLeftFile,
								boxs[2].SourceFileName
								)
								);
						if (iCommand.SideRightFile.Value!=boxs[1].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideRightFile,
								boxs[1].SourceFileName
								)
								);
						if (iCommand.SideTopFile.Value!=boxs[3].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideTopFile,
								boxs[3].SourceFileName
								)
								);
						if (iCommand.SideBottomFile.Value!=boxs[4].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideBottomFile,
								boxs[4].SourceFileName
								)
								);
						if (iCommand.SideFrontFile.Value!=boxs[0].SourceFileName)
							commandList.Add(
								new ValueChangeCommand(
								g.Editor.CommandManager,
								"",
								iCommand.SideFrontFile,
								boxs[0].SourceFileName
								)
								);
						// Nothing is executed when the dialog changed no value.
						if (commandList.Count!=0)
							(new GroupCommand(
								 g.Editor.CommandManager,
								 null,
								 commandList.ToArray()
								)
								).Execute();
					}
					else
					{
						// Without a command manager the values are written directly, all twelve
						// sides and BuildinType, whether or not they changed.
						iCommand.BuildinType.Value=-1;
						iCommand.SideBackColor.Value=boxs[5].Color;
						iCommand.SideLeftColor.Value=boxs[2].Color;
						iCommand.SideRightColor.Value=boxs[1].Color;
						iCommand.SideTopColor.Value=boxs[3].Color;
						iCommand.SideBottomColor.Value=boxs[4].Color;
						iCommand.SideFrontColor.Value=boxs[0].Color;

						iCommand.SideBackFile.Value=boxs[5].SourceFileName;
						iCommand.SideLeftFile.Value=boxs[2].SourceFileName;
						iCommand.SideRightFile.Value=boxs[1].SourceFileName;
						iCommand.SideTopFile.Value=boxs[3].SourceFileName;
						iCommand.SideBottomFile.Value=boxs[4].SourceFileName;
						iCommand.SideFrontFile.Value=boxs[0].SourceFileName;
					}
				}
			}

			// Also runs when the dialog is cancelled, so SuspendAutoHide is never left set.
			if (popupForm is ModalFormEditor)
				((ModalFormEditor)popupForm).SuspendAutoHide=false;
		}
	}
}
