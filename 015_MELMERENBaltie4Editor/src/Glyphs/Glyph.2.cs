using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs
{
	public abstract partial class Glyph
	{
		#region AssignCommand

		/// <summary>
		/// Makes the glyph show <paramref name="command"/>; called by the constructor. A glyph
		/// that listens to its command overrides this to move its handlers to the new command.
		/// </summary>
		protected virtual void AssignCommand(IconCommand command)
		{
			iconCommand = command;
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
