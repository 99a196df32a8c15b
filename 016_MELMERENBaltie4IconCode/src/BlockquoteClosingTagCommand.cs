/*
 * Closing BLOCKQUOTE tag command. It only supplies the tag name, and its End direction comes from
 * AbstractClosingXmlTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BlockquoteClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected BlockquoteClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BlockquoteClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "BLOCKQUOTE"; }
			}
		}
	}
}
