using System;
using System.Drawing;

using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// Popup editing the name and type of a variable declaration or a method header
	/// (<see cref="FieldEditorControl"/>). The control changes the command as the pupil types;
	/// Cancel puts the name and type back as they were.
	/// </summary>
	public class FieldEditor : ModalFormEditor
	{
		/// <summary>
		/// Room the frame drawn by <see cref="ModalFormEditor"/> takes on each side.
		/// </summary>
		private const int FrameWidth = 6;

		private FieldEditorControl fieldEditorControl;
		private string oldName;
		private string oldType;

		public FieldEditor()
		{
			fieldEditorControl = new FieldEditorControl();
			fieldEditorControl.Location = new Point(FrameWidth, FrameWidth);
			fieldEditorControl.Closed += new EventHandler(fieldEditorControl_Closed);
			this.Controls.Add(fieldEditorControl);
			this.ClientSize = new Size(fieldEditorControl.Width + 2 * FrameWidth, fieldEditorControl.Height + 2 * FrameWidth);
		}

		/// <summary>
		/// Edits commands that have a name and a type.
		/// </summary>
		public override bool CanEdit(Glyph value)
		{
			return value != null && value.IconCommand is ITypedCommand;
		}

		/// <summary>
		/// The control is given the command after the glyph is known, as it reads the editor's
		/// font through the glyph; only variables offer the array button.
		/// </summary>
		public override void EditValue(Glyph value)
		{
			base.EditValue(value);
			ITypedCommand command = (ITypedCommand)value.IconCommand;
			oldName = command.Name.Value;
			oldType = command.Type.Value;
			fieldEditorControl.AllowArrayButton = value is VariableHeaderGlyph;
			fieldEditorControl.TypedCommand = command;
		}

		public override void ResetValue()
		{
			ITypedCommand command = fieldEditorControl.TypedCommand;
			if (command != null)
			{
				command.Name.Value = oldName;
				command.Type.Value = oldType;
			}
		}

		public override void Close()
		{
			fieldEditorControl.TypedCommand = null;
			base.Close();
		}

		/// <summary>
		/// OK and Cancel of the control end the glyph's edit, which closes the popup.
		/// </summary>
		private void fieldEditorControl_Closed(object sender, EventArgs e)
		{
			if (EditingGlyph != null)
				EditingGlyph.EndEdit(false);
			else
				Close();
		}
	}
}
