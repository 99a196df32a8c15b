/*
 * Closing TABLE tag command. It only supplies the tag name that matches TableOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TableClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected TableClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TableClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "TABLE"; }
			}
		}
	}
}
