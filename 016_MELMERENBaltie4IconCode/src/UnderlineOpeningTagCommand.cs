/*
 * Opening U tag command. It names UnderlineClosingTagCommand as its partner and keeps the
 * inherited id and style attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class UnderlineOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected UnderlineOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public UnderlineOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(UnderlineClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "U"; }
			}
		}
	}
}
