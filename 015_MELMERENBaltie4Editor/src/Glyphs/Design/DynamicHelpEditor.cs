using System;
using System.Drawing;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor.Glyphs.Data;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Popup that shows the documentation of a glyph's command with its overloads
	/// (<see cref="DynamicHelpEditorControl"/>); OK generates the argument glyphs of the chosen
	/// overload after the glyph. Every glyph can open it: it is the last of its editors.
	/// </summary>
	public class DynamicHelpEditor : ModalFormEditor
	{
		/// <summary>
		/// Room the frame drawn by <see cref="ModalFormEditor"/> takes on each side.
		/// </summary>
		private const int FrameWidth = 6;

		private DynamicHelpEditorControl helpControl;
		private bool keepsMinX;
		private bool keepsMinY;

		public DynamicHelpEditor()
		{
			helpControl = new DynamicHelpEditorControl();
			helpControl.Location = new Point(FrameWidth, FrameWidth);
			helpControl.Closed += new EventHandler(helpControl_Closed);
			helpControl.SizeChanged += new EventHandler(helpControl_SizeChanged);
			this.Controls.Add(helpControl);
			FitToControl();
		}

		/// <summary>
		/// Gets or sets whether the left edge stays where it is while the popup resizes (e.g. when
		/// another overload is shown).
		/// </summary>
		public bool KeepsMinX
		{
			get { return keepsMinX; }
			set { keepsMinX = value; }
		}

		/// <summary>
		/// Gets or sets whether the top edge stays where it is while the popup resizes.
		/// </summary>
		public bool KeepsMinY
		{
			get { return keepsMinY; }
			set { keepsMinY = value; }
		}

		public override bool CanEdit(Glyph value)
		{
			return value != null && value.Editor != null;
		}

		/// <summary>
		/// Looks the command's documentation up for the template category the command is used in.
		/// </summary>
		public override void EditValue(Glyph value)
		{
			base.EditValue(value);
			XmlDocumentationDynamicHelpProvider provider = new XmlDocumentationDynamicHelpProvider();
			provider.TemplateCategoryConstraint = value.IconCommand.CurrentTemplateCategory;
			provider.Initialize(value);
			helpControl.HelpProvider = provider;
			FitToControl();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			helpControl.ProcessMouseWheel(e);
		}

		private void FitToControl()
		{
			Point location = this.Location;
			this.ClientSize = new Size(helpControl.Width + 2 * FrameWidth, helpControl.Height + 2 * FrameWidth);
			if (keepsMinX || keepsMinY)
				this.Location = new Point(keepsMinX ? location.X : this.Left, keepsMinY ? location.Y : this.Top);
		}

		private void helpControl_SizeChanged(object sender, EventArgs e)
		{
			FitToControl();
		}

		/// <summary>
		/// OK and Cancel of the control end the glyph's edit, which closes the popup.
		/// </summary>
		private void helpControl_Closed(object sender, EventArgs e)
		{
			if (EditingGlyph != null)
				EditingGlyph.EndEdit(true);
			else
				Close();
		}
	}
}
