/*
 * Closing TD tag command. It only supplies the tag name that matches TdOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TdClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected TdClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TdClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "TD"; }
			}
		}
	}
}
