using System;
using System.Drawing;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.SourceCode;
using Utilities = MELMEREN.Win32.Utilities;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a use of a variable (<see cref="VariableCallCommand"/>): the picture of the
	/// variable's type and its name, measured and drawn as the declaration's glyph
	/// (<see cref="VariableHeaderGlyph"/>) does.
	/// </summary>
	[Serializable]
	public class VariableCallGlyph : VariableGlyph
	{
		private FieldImageCreator fieldImageCreator;

		protected VariableCallGlyph(VariableCallCommand command) : base(command)
		{
		}

		public VariableCallCommand VariableCallCommand
		{
			get { return (VariableCallCommand)IconCommand; }
		}

		public override IStringValue GetEditingStringValue()
		{
			return VariableCallCommand.Name;
		}

		/// <summary>
		/// Gets whether the variable is an array, which its picture shows.
		/// </summary>
		public bool HintDeclarationArray
		{
			get { return VariableCallCommand.IsArray; }
		}

		private FieldImageCreator FieldImageCreator
		{
			get
			{
				if (fieldImageCreator == null)
				{
					fieldImageCreator = new FieldImageCreator(this);
					fieldImageCreator.PrimerInfo = FieldImageCreator.GetFieldPrimerIndex(this);
				}
				return fieldImageCreator;
			}
		}

		public override int ImageIndex
		{
			get { return FieldImageCreator.GetFieldImageIndex(this); }
		}

		protected override Bitmap CreateBitmap()
		{
			return FieldImageCreator.CreateBitmap();
		}

		protected override object GetImageHashCode()
		{
			return FieldImageCreator.GetImageHashCode();
		}

		/// <summary>
		/// The name plus 8 pixels of padding, rounded up to whole cells, and one cell for the
		/// picture; with small identifier fonts the glyph is one cell.
		/// </summary>
		protected internal override double MeasureGlyph(Graphics g)
		{
			if (DesignMode)
				return base.MeasureGlyph(g);
			if (Editor != null && Editor.DesignerVariables.GetBooleanValue("Appearance.SmallFontsInIdentifiers"))
				return 1;
			Size textSize = Utilities.GDIMeasureText(g, this.Font, VariableCallCommand.Name.Value,
				Size.Empty, Utilities.DrawTextFlags.DT_NOPREFIX |
				Utilities.DrawTextFlags.DT_SINGLELINE | Utilities.DrawTextFlags.DT_CENTER, 0, 0, 0);
			return (int)Math.Ceiling(Math.Ceiling((double)(textSize.Width + 8)) / this.EditorGridWidth) + 1;
		}

		protected override void DrawContent(DrawGlyphEventArgs e)
		{
			base.DrawContent(e);
			if (!DesignMode)
			{
				DrawIdentifierString(e, e.Font, VariableCallCommand.Name.Value, e.Bounds,
					e.ForeColor, e.ForeBrush, e.BackColor, e.BackBrush,
					SelectionIndex, SelectionLength);
			}
		}

		/// <summary>
		/// A renamed or retyped variable gets its picture again.
		/// </summary>
		protected override void OnCommandChanged(object sender, ChangeEventArgs e)
		{
			ReloadImage();
			FieldImageCreator.PrimerInfo = FieldImageCreator.GetFieldPrimerIndex(this);
			base.OnCommandChanged(sender, e);
		}
	}
}
