using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ItalicOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected ItalicOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public ItalicOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(ItalicClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "I"; }
			}
		}
	}
}
