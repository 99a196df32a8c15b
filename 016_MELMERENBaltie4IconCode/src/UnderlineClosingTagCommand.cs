/*
 * Closing U tag command. It only supplies the tag name that matches UnderlineOpeningTagCommand.
 */
namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class UnderlineClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected UnderlineClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public UnderlineClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "U"; }
			}
		}
	}
}
