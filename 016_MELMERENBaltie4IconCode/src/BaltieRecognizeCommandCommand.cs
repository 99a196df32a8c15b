/*
 * Character command with no state, fields or overrides of its own; all behaviour comes from
 * CharacterCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	public class BaltieRecognizeCommandCommand : CharacterCommand
	{
		protected BaltieRecognizeCommandCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info) { }

		#region Konstruktoren
		public BaltieRecognizeCommandCommand()
		{
		}
		#endregion

	}
}
