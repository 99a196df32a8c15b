/*
 * Closing IMG tag command. It only supplies the tag name that matches ImgOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ImgClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected ImgClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public ImgClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "IMG"; }
			}
		}
	}
}
