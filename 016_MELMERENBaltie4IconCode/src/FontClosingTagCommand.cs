/*
 * Closing FONT tag command. It only supplies the tag name that matches FontOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class FontClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected FontClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public FontClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "FONT"; }
			}
		}
	}
}
