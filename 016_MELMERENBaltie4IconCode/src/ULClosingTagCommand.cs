/*
 * Closing UL tag command. It only supplies the tag name that matches ULOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ULClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected ULClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public ULClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "UL"; }
			}
		}
	}
}
