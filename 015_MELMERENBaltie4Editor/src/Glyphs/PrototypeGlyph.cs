using System;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Glyph of a method call defined by data (<see cref="PrototypeCommand"/>): the picture its
	/// prototype names.
	/// </summary>
	[Serializable]
	public class PrototypeGlyph : StandartImageGlyph
	{
		protected PrototypeGlyph(PrototypeCommand command) : base(command)
		{
		}

		public PrototypeCommand PrototypeCommand
		{
			get { return (PrototypeCommand)IconCommand; }
		}

		public override int ImageIndex
		{
			get { return PrototypeCommand.IconPrototype.ImageIndex; }
		}
	}
}
