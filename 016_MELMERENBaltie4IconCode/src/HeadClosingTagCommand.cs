/*
 * Closing HEAD tag command. It only supplies the tag name that matches HeadOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class HeadClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected HeadClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public HeadClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "HEAD"; }
			}
		}
	}
}
