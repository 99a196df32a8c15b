/*
 * Closing TR tag command. It only supplies the tag name that matches TrOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TrClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected TrClosingTagCommand(MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TrClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "TR"; }
			}
		}
	}
}
