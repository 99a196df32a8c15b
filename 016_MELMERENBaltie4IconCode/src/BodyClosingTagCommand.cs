/*
 * Closing BODY tag command. It only supplies the tag name that matches BodyOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BodyClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected BodyClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BodyClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "BODY"; }
			}
		}
	}
}
