namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ItalicClosingTagCommand : AbstractClosingXmlTagCommand
		{
			#region Constructors

			protected ItalicClosingTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public ItalicClosingTagCommand()
			{ }

			#endregion

			public override string TagName
			{
				get { return "I"; }
			}
		}
	}
}
