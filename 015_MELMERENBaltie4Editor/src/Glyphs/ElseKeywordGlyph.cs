namespace MELMEREN.Baltie4.Editor.Glyphs
{
	using System;

    using MELMEREN.Baltie4.Editor.Glyphs.Data;
	using MELMEREN.Baltie4.IconCode;
	using MELMEREN.XUtility;

	/// <summary>A glyph that represents the 'else' keyword.</summary>
	[Serializable()]
    public class ElseKeywordGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		/// <summary>Initializes a new instance of the <see cref="ElseKeywordGlyph"/> class.</summary>
		protected ElseKeywordGlyph() : this(new ElseKeywordCommand())
		{
		}

		/// <summary>Initializes a new instance of the <see cref="ElseKeywordGlyph"/> class.</summary>
		/// <param name="command">Command to draw.</param>
		protected ElseKeywordGlyph(ElseKeywordCommand command) : base(command)
		{
			// The Indent flag is set for every instance, because the parameterless constructor
			// chains to this one.
			this.State |= DrawGlyphState.Indent;
		}

		/// <summary>Called after an item is inserted in the table.</summary>
		/// <param name="focus">Indicates whether the inserted element gets focus.</param>
		/// <param name="persistant">Indicates whether the glyphs are persistant.</param>
		/// <param name="glyphs">The glyphs.</param>
		public override void AfterInsertedFromTable(bool focus, bool persistant, Glyph[] glyphs)
		{
			base.AfterInsertedFromTable (focus, persistant, glyphs);
		}

		/// <summary>Gets the image index of the glyph.</summary>
		public override int ImageIndex
		{
			get
			{
				// A constant, so every else glyph shows the same image.
				return 53;
			}
		}

		/// <summary>Gets a value indicating whether the glyph is a body method glyph.</summary>
		public virtual bool IsBodyMethodGlyph
		{
			get
			{
				// This is virtual, so a subclass can return false and stop being treated as a body
				// method glyph.
				return true;
			}
		}
	}
}
