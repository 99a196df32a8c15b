/*
 * Closing P tag command. It only supplies the tag name that matches POpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class PClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected PClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public PClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "P"; }
			}
		}
	}
}
