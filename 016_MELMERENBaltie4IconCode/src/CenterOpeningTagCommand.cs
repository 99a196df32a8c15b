/*
 * Opening CENTER tag command. It names CenterClosingTagCommand as its partner and keeps the
 * inherited id and style attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class CenterOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected CenterOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public CenterOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(CenterClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "CENTER"; }
			}
		}
	}
}
