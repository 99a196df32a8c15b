/*
 * A keyword glyph for an InOutKeywordCommand that is drawn from the fixed image index 172 and
 * always reports itself as a body method glyph.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using MELMEREN.SourceCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Represents an in_out keyword.
	/// </summary>
	[Serializable]
	public class InOutKeywordGlyph : StandartImageGlyph, IBodyMethodGlyph
	{
		#region Construction
		
		/// <summary>
		/// The parameterless constructor gives each glyph a new command of its own.
		/// </summary>
		protected InOutKeywordGlyph() : this(new InOutKeywordCommand())
		{
		}

		protected InOutKeywordGlyph(InOutKeywordCommand command) : base(command)
		{
		}
		#endregion

		public override int ImageIndex
		{
			get
			{
				return 172;
			}
		}

		/// <summary>
		/// Subclasses may override this to stop being treated as a body method glyph.
		/// </summary>
		public virtual bool IsBodyMethodGlyph
		{
			get
			{
				return true;
			}
		}
	}
}
