/*
 * Hosts the alignment control as a modal editor for the format command behind a
 * DrawTextFormatGlyph and writes the user's choices back to that command. EditValue loads the
 * command's current values into the control. OK closes at once, while Cancel first reloads the
 * command's values so that nothing differs. Close compares the control with the command, records
 * any difference as one group of three value changes when a command manager exists, assigns the
 * values and ends the glyph's edit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using MELMEREN.Baltie4.Editor;
using MELMEREN.Baltie4.Editor.Glyphs.Design;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Localization;
using MELMEREN.Tools.Utility;
using MELMEREN.IDE;
using MELMEREN.Baltie4;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>An editor for the text format of a draw text glyph.</summary>
	public class DrawTextFormatEditor : ModalFormEditor
	{
		private System.ComponentModel.Container components = null;
		private MELMEREN.Baltie4.Editor.Glyphs.Design.DrawTextFormatControl drawTextFormatControl;

		/// <summary>Initializes a new instance of the <see cref="DrawTextFormatEditor"/> class.</summary>
		public DrawTextFormatEditor()
		{
			InitializeComponent();

			// Places the hosted control above any other child controls in the z-order.
			this.drawTextFormatControl.BringToFront();
		}

		/// <summary>Determines whether the glyph can be edited.</summary>
		/// <param name="value">The glyph to edit.</param>
		/// <returns><c>true</c> if the glyph can be edited.</returns>
		public override bool CanEdit(Glyph value)
		{
			// Accepts only DrawTextFormatGlyph instances; a null value is not one, so it yields
			// false.
			return value is DrawTextFormatGlyph;
		}

		/// <summary>Resets the value of the edited glyph.</summary>
		public override void ResetValue()
		{
			// This loads the command's two alignment values into the radio buttons and its
			// multiline value into the check box.
			this.drawTextFormatControl.LineAlignment = DrawTextFormatCommand.LineAlignment.Value;
			this.drawTextFormatControl.Multiline = DrawTextFormatCommand.Multiline.Value;
			this.drawTextFormatControl.Alignment = DrawTextFormatCommand.Alignment.Value;
		}

		/// <summary>Closes the edit form.</summary>
		public override void Close()
		{
			// With no glyph being edited, the comparison and commit are skipped, but base.Close
			// still runs.
			if (this.EditingGlyph != null)
            {
                if (this.EditingGlyph.Editor != null)
                {
                    // All three values must match for nothing to be recorded. For example, a
                    // change from Left to Center alone still produces the full group of three
                    // value changes, two of them from a value to the same value.
                    bool unchanged =
                        this.drawTextFormatControl.LineAlignment == DrawTextFormatCommand.LineAlignment.Value
                        && this.drawTextFormatControl.Multiline == DrawTextFormatCommand.Multiline.Value
                        && this.drawTextFormatControl.Alignment == DrawTextFormatCommand.Alignment.Value;

                    if (!unchanged)
                    {
                        if (this.EditingGlyph.Editor.CommandManager != null)
                        {
                            // The three changes are wrapped in one group command, and each carries
                            // the command's property, its current value and the control's value.
                            this.EditingGlyph.Editor.CommandManager.CreateGroupCommand(
                                "",
                                new CommandManager.Command[]
                                {
                                    new ValueChangeCommand(
                                        this.EditingGlyph.Editor.CommandManager,
                                        "",
                                        DrawTextFormatCommand.LineAlignment, 
                                        DrawTextFormatCommand.LineAlignment.Value, 
                                        this.drawTextFormatControl.LineAlignment),
                                    new ValueChangeCommand(
                                        this.EditingGlyph.Editor.CommandManager,
                                        "",
                                        DrawTextFormatCommand.Multiline, 
                                        DrawTextFormatCommand.Multiline.Value, 
                                        this.drawTextFormatControl.Multiline),
                                    new ValueChangeCommand(
                                        this.EditingGlyph.Editor.CommandManager,
                                        "",
                                        DrawTextFormatCommand.Alignment, 
                                        DrawTextFormatCommand.Alignment.Value, 
                                        this.drawTextFormatControl.Alignment),
                                }).Execute(false);
                        }

                        // The values are also assigned directly, so the command holds the new
                        // values even when no command manager is present.
                        DrawTextFormatCommand.LineAlignment.Value = this.drawTextFormatControl.LineAlignment;
                        DrawTextFormatCommand.Alignment.Value = this.drawTextFormatControl.Alignment;
                        DrawTextFormatCommand.Multiline.Value = this.drawTextFormatControl.Multiline;
                    }
                }
            }
			if (this.EditingGlyph != null)
			{
				// EndEdit runs whether or not anything changed.
				this.EditingGlyph.EndEdit(false);
			}
			base.Close();
		}

		/// <summary>Gets the IconCommand of the edited glyph.</summary>
		private MELMEREN.Baltie4.IconCode.DrawTextFormatCommand DrawTextFormatCommand
		{
			get
			{
				// Throws if no glyph is being edited or if its command is not a
				// DrawTextFormatCommand; ResetValue and Close depend on EditingGlyph being set.
				return (MELMEREN.Baltie4.IconCode.DrawTextFormatCommand)this.EditingGlyph.IconCommand;
			}
		}

		/// <summary>Shows the edit form with a disposable glyph as value.</summary>
		/// <param name="value">A disposable glyph.</param>
		public override void EditValue(Glyph value)
		{
			base.EditValue(value);
			// ResetValue reads the command through EditingGlyph, so it must run after the base
			// call.
			this.ResetValue();
		}

		/// <summary>Releases all resources used by this control.</summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.drawTextFormatControl = new MELMEREN.Baltie4.Editor.Glyphs.Design.DrawTextFormatControl();
			this.SuspendLayout();
			// 
			// baltieShowTextControl
			// 
			this.drawTextFormatControl.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.drawTextFormatControl.Location = new Point(8, 8);
			this.drawTextFormatControl.Size = new Size(536, 168);
			this.drawTextFormatControl.Name = "baltieShowTextControl";
			this.drawTextFormatControl.TabIndex = 8;
			this.drawTextFormatControl.OkClicked += new EventHandler(this.baltieShowTextControl_OkClicked);
			this.drawTextFormatControl.CancelClicked += new EventHandler(this.baltieShowTextControl_CancelClicked);
			// 
			// DrawTextFormatEditor
			// 
			this.Controls.Add(this.drawTextFormatControl);
			this.Name = "DrawTextFormatEditor";
			this.Size = new Size(552, 184);
			this.ResumeLayout(false);

		}
		#endregion

		private void baltieShowTextControl_OkClicked(object sender, EventArgs e)
		{
			this.Close();
		}

		private void baltieShowTextControl_CancelClicked(object sender, EventArgs e)
		{
			// Restoring the command's values first makes Close find no difference, so cancelling
			// records and assigns nothing.
			this.ResetValue();
			this.Close();
		}
	}
}
