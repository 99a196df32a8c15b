/*
 * Closing HTML tag command. It only supplies the tag name that matches HtmlOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class HtmlClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected HtmlClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public HtmlClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "HTML"; }
			}
		}
	}
}
