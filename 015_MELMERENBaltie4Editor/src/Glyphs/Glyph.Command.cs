using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	public abstract partial class Glyph
	{
		#region AssignCommand

		/// <summary>
		/// Makes the glyph show <paramref name="command"/>; called by the constructor. The glyph
		/// follows the command's changes (a value set, an undo, an error) and its join marks; a
		/// glyph that listens to more overrides this to move its handlers to the new command.
		/// </summary>
		protected virtual void AssignCommand(IconCommand command)
		{
			if (iconCommand != null)
			{
				iconCommand.Changed -= new MELMEREN.SourceCode.ChangeEventHandler(OnCommandChanged);
				iconCommand.JoinedChanged -= new System.EventHandler(OnJoinedChanged);
			}
			iconCommand = command;
			if (iconCommand != null)
			{
				iconCommand.Changed += new MELMEREN.SourceCode.ChangeEventHandler(OnCommandChanged);
				iconCommand.JoinedChanged += new System.EventHandler(OnJoinedChanged);
			}
		}

		/// <summary>
		/// A disposed glyph no longer follows its command.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && iconCommand != null)
			{
				iconCommand.Changed -= new MELMEREN.SourceCode.ChangeEventHandler(OnCommandChanged);
				iconCommand.JoinedChanged -= new System.EventHandler(OnJoinedChanged);
			}
			base.Dispose(disposing);
		}

		#endregion

		#region CommandManager

		/// <summary>
		/// Gets the undo manager of the editor showing the glyph, or null outside an editor.
		/// </summary>
		public MELMEREN.IDE.CommandManager CommandManager
		{
			get { return editor != null ? editor.CommandManager : null; }
		}

		#endregion
	}
}
