/*
 * A modal editor that hosts a NumericKeyboardControl filling its area and passes its configuration
 * properties straight through to that control. The control's OK and Cancel buttons end the glyph's
 * edit. Close compares the control's DefaultValue with the edited value's current value and, when
 * they differ, runs a ValueChangeCommand through the glyph's CommandManager so the change passes
 * through the command system. The control has to exist before any property is used, which is why
 * the constructor builds it first.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
//
using MELMEREN.SourceCode;
using MELMEREN.Tools.XUtil;
using static MELMEREN.IDE.CommandManager;
using MELMEREN.IDE;

namespace MELMEREN.Baltie4.Editor.Glyphs.Design
{
	/// <summary>
	/// A modal editor that displays <see cref="NumericKeyboardControl"/> for editing numeric values.
	/// </summary>
	public class NumericKeyboardEditor : ModalFormEditor
	{
		private NumericKeyboardControl numericKeyboardControl;
		private void InitializeComponents()
		{
			numericKeyboardControl = new NumericKeyboardControl();
			numericKeyboardControl.Dock = DockStyle.Fill;

			numericKeyboardControl.OkClicked += new EventHandler(numericKeyboardControl_OkClicked);
			numericKeyboardControl.CancelClicked += new EventHandler(numericKeyboardControl_CancelClicked);

			this.Controls.Add(numericKeyboardControl);

			// The editor's size is fixed here and does not follow the control's content.
			this.Size = new Size(198, 141);
		}
		public bool EnableInfinity
		{
			get
			{
				return numericKeyboardControl.EnableInfinity;
			}
			set
			{
				numericKeyboardControl.EnableInfinity = value;
			}
		}
		public int Digits
		{
			get
			{
				return numericKeyboardControl.Digits;
			}
			set
			{
				numericKeyboardControl.Digits = value;
			}
		}
		public bool EnablePlusMinus
		{
			get
			{
				return numericKeyboardControl.EnablePlusMinus;
			}
			set
			{
				numericKeyboardControl.EnablePlusMinus = value;
			}
		}
		public bool EnableFraction
		{
			get
			{
				return numericKeyboardControl.EnableFraction;
			}
			set
			{
				numericKeyboardControl.EnableFraction = value;
			}
		}
		public bool EnableZero
		{
			get
			{
				return numericKeyboardControl.EnableZero;
			}
			set
			{
				numericKeyboardControl.EnableZero = value;
			}
		}
		public bool AllowEmpty
		{
			get
			{
				return numericKeyboardControl.AllowEmpty;
			}
			set
			{
				numericKeyboardControl.AllowEmpty = value;
			}
		}
		public IStringValue EditingValue
		{
			get
			{
				return numericKeyboardControl.EditingValue;
			}
			set
			{
				numericKeyboardControl.EditingValue = value;
			}
		}

		public override bool CanEdit(Glyph value)
		{
			return true;
		}
		public override void EditValue(Glyph value)
		{
			base.EditValue(value);

			// Clearing EditingValue means Close records nothing until a value is set again.
			EditingValue = null;
			OnParentChanged(null);
		}
		public override void ResetValue()
		{
			base.ResetValue();
			numericKeyboardControl.ResetValue();
		}
		public override void Close()
		{
			// A command is issued only when a glyph, its CommandManager and an edited value are
			// all present and the value differs from the control's DefaultValue.
			if (EditingGlyph != null)
				if (EditingGlyph.CommandManager != null)
					if (EditingValue != null)
						if (numericKeyboardControl.DefaultValue != EditingValue.Value)
									new ValueChangeCommand(EditingGlyph.CommandManager,
										"numeric change",
										EditingValue,
										numericKeyboardControl.DefaultValue,
										EditingValue.Value).Execute();

			// The change command runs before the base Close, while EditingGlyph is still
			// available.
			base.Close();
		}

		public NumericKeyboardEditor()
		{
			InitializeComponents();

			// ChildWindow is set only after InitializeComponents has added the control.
			ChildWindow = false;
		}
        #region Events
		private void numericKeyboardControl_OkClicked(object sender, EventArgs e)
		{
			// OK passes false to EndEdit and Cancel passes true; the call does nothing when no
			// glyph is being edited.
			if (EditingGlyph != null)
				EditingGlyph.EndEdit(false);
		}

		private void numericKeyboardControl_CancelClicked(object sender, EventArgs e)
		{
			if (EditingGlyph != null)
				EditingGlyph.EndEdit(true);
		}

        #endregion
    }
}
