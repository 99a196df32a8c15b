/*
 * Shows a glyph for a FakeUnionPrototypeCommand, taking its image index from the command's
 * prototype. When the prototype's back color is not empty, that color is used both at construction
 * and on every clone.
 */
using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	[Serializable]
	public class FakeUnionPrototypeGlyph : FakeUnionGlyph
	{
		protected FakeUnionPrototypeGlyph(FakeUnionPrototypeCommand command) : base (command)
		{
			if (command.Prototype.BackColor != System.Drawing.Color.Empty)
			{
				this.BackColor = command.Prototype.BackColor;
			}
		}

		public override Glyph Clone()
		{
			// The prototype's back color is reapplied to the copy. An empty prototype color leaves
			// whatever color base.Clone produced.
			Glyph result = base.Clone();

			if (((FakeUnionPrototypeCommand)this.IconCommand).Prototype.BackColor != System.Drawing.Color.Empty)
				result.BackColor = ((FakeUnionPrototypeCommand)this.IconCommand).Prototype.BackColor;

			return result;
		}

		public override int ImageIndex
		{
			get
			{
				return ((FakeUnionPrototypeCommand) this.IconCommand).Prototype.ImageIndex;
			}
		}
	}
}
