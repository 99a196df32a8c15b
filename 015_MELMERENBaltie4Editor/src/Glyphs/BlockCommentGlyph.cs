#region using
using System;

using MELMEREN.XUtility;
using MELMEREN.Baltie4.IconCode;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.Editor.Glyphs;
#endregion

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	/// <summary>
	/// Summary description for BlockCommentGlyph.
	/// </summary>
	[
	Serializable
	]
	public class BlockCommentGlyph : StandartImageGlyph
	{
		/// <summary>
		/// Read-only and viewer modes lock the comment; without an editor it stays editable.
		/// </summary>
		public override bool Editable
		{
			get
			{
				if(this.Editor != null) 
				{
					if(this.Editor.IsReadOnly || this.Editor.IsViewerMode) 
					{
						return false;
					}
				}
 				return true;
			}
		}

		public override Glyph Clone()
		{
			BlockCommentGlyph clone = base.Clone() as BlockCommentGlyph;
			
			return clone;
		}

		public override int ImageIndex
		{
			get 
			{
				if(BlockCommentDirection != IconDirection.Down) 
				{
					return 9;
				}
				return 8;					
			}
		}

		protected BlockCommentGlyph() : this(new BlockCommentCommand())
		{
		}

		/// <summary>
		/// A new comment starts flagged as both start and end until its direction is known.
		/// </summary>
		protected BlockCommentGlyph(BlockCommentCommand command) : base(command)
		{
			this.BackColor = GraphicsTheme.DarkGray;
			this.State = DrawGlyphState.BlockCommentStart | DrawGlyphState.BlockCommentEnd;
		}

		/// <summary>
		/// Each setter writes State only when the flag actually changes, keeping redundant updates
		/// out.
		/// </summary>
		private bool IsBlockCommentStart
		{
			get 
			{
				return (this.state & DrawGlyphState.BlockCommentStart) != 0;
			}
			set 
			{
				if(value != this.IsBlockCommentStart) 
				{
					if(value == false) 
					{
						this.State &= ~DrawGlyphState.BlockCommentStart;
					}
					else 
					{
						this.State |= DrawGlyphState.BlockCommentStart;
					}
				}
			}
		}
		private bool IsBlockCommentEnd
		{
			get 
			{
				return (this.state & DrawGlyphState.BlockCommentEnd) != 0;
			}
			set 
			{
				if(value != this.IsBlockCommentEnd) 
				{
					if(value == false) 
					{
						this.State &= ~DrawGlyphState.BlockCommentEnd;
					}
					else 
					{
						this.State |= DrawGlyphState.BlockCommentEnd;
					}
				}
			}
		}
		
		public IconDirection BlockCommentDirection
		{
			get 
			{
				return ((BlockCommentCommand)this.IconCommand).IconDirection.Value;
			}
			set
			{
				((BlockCommentCommand)this.IconCommand).IconDirection.Value = value;
			}
		}

		/// <summary>
		/// Down marks the start of a comment and Up the end; other directions clear both flags.
		/// </summary>
		protected override void OnCommandChanged (object sender, MELMEREN.SourceCode.ChangeEventArgs e)
		{
			this.IsBlockCommentEnd = BlockCommentDirection == IconDirection.Up;
			this.IsBlockCommentStart = BlockCommentDirection == IconDirection.Down;
			
			/*except situation when you erase last open comment tag in document it does not change border color of
			editor control*/
			if(this.Editor != null) 
			{
				this.Editor.BeginUpdate();
				try 
				{
					this.Editor.ForceCalcCommentSections();
					Invalidate();
				}
				finally 
				{
					this.Editor.EndUpdate();
				}				
			}
			base.OnCommandChanged (sender, e);
		}
    }
}
