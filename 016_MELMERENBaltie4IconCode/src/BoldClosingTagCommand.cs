/*
 * Closing B tag command. It only supplies the tag name that matches BoldOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class BoldClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected BoldClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public BoldClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "B"; }
			}
		}
	}
}
