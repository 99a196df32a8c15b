/*
 * Closing TITLE tag command. It only supplies the tag name that matches TitleOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TitleClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected TitleClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TitleClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "TITLE"; }
			}
		}
	}
}
