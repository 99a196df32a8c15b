/*
 * Opens one shared find-and-replace window for the editor control and switches it between find
 * mode, replace mode and a replace prefilled from glyphs. Every entry point first calls
 * DemandFindAndReplaceForm, which creates the window when none exists or the previous one was
 * disposed, and otherwise shows the existing one again; Dispose releases it.
 */
namespace MELMEREN.Baltie4.Editor
{
	using System;
	using MELMEREN.Baltie4.Editor.Glyphs.Design;
	using MELMEREN.Baltie4.Editor.Glyphs;
	using MELMEREN.SourceCode;
	using MELMEREN.Windows.Forms;

	internal class FindAndReplaceStrategy : MELMEREN.Baltie4.Editor.IFindAndReplaceStrategy, IDisposable
	{
		private BaltieEditorControl baltieEditorControl;
		private FindAndReplaceForm form;

		public FindAndReplaceStrategy(BaltieEditorControl baltieEditorControl)
		{
			this.baltieEditorControl = baltieEditorControl;
		}

		public void Find()
		{
			this.DemandFindAndReplaceForm();
			this.form.ReplaceMode = false;
		}

		public void Dispose()
		{
			if(this.form != null)
			{
				this.form.Dispose();
				this.form = null;
			}
		}

		public void Replace()
		{
			this.DemandFindAndReplaceForm();
			this.form.ReplaceMode = true;
		}

		/// <summary>
		/// Throws ArgumentNullException for an empty array as well as a null one. The first glyph
		/// of each array, when text-editable with a non-null string value, also fills the matching
		/// text field; with may be null, which leaves the replace glyphs null.
		/// </summary>
		public void Replace(Glyphs.Glyph[] what, Glyphs.Glyph[] with)
		{
			if(what == null)
			{
				throw new ArgumentNullException("what");
			}

			if(what.Length == 0)
			{
				throw new ArgumentNullException("what");
			}

			this.DemandFindAndReplaceForm();

			this.form.FindWhatGlyphs = what;
			this.form.ReplaceWithGlyphs = with;

			if(what != null && what.Length > 0 && what[0] != null && what[0] is ITextEditableGlyph)
			{
				IStringValue stringValue = ((ITextEditableGlyph) what[0]).GetEditingStringValue();

				if(stringValue != null && stringValue.Value != null)
				{
					this.form.FindWhatString = stringValue.Value;
				}
			}

			if(with != null && with.Length > 0 && with[0] != null && with[0] is ITextEditableGlyph)
			{
				IStringValue stringValue = ((ITextEditableGlyph) with[0]).GetEditingStringValue();

				if(stringValue != null && stringValue.Value != null)
				{
					this.form.ReplaceWithString = stringValue.Value;
				}
			}

			this.form.ReplaceMode = true;
			this.form.FindAndReplaceType = MELMEREN.Baltie4.Editor.Glyphs.Data.FindAndReplaceType.Glyphs;
		}

		/// <summary>
		/// A disposed form is replaced by a new one owned by the control's parent form; an existing
		/// form is shown again as it is.
		/// </summary>
		private void DemandFindAndReplaceForm()
		{
			if(this.form == null || this.form.IsDisposed)
			{
				this.form = new FindAndReplaceForm();
				if(this.baltieEditorControl != null)
				{
					this.form.Owner = this.baltieEditorControl.ParentForm;
				}
				this.form.BaltieEditorControl = this.baltieEditorControl;
                OwnedFormActivationFix.Install(form);
				this.form.Show();
			}
			else
			{
				this.form.Show();
			}
		}
	}
}
