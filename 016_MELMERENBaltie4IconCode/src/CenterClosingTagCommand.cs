/*
 * Closing CENTER tag command. It only supplies the tag name that matches CenterOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class CenterClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected CenterClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public CenterClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "CENTER"; }
			}
		}
	}
}
