/*
 * Opening HTML tag command. It names HtmlClosingTagCommand as its partner.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class HtmlOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected HtmlOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public HtmlOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(HtmlClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "HTML"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				// An empty array replaces the inherited id/style list, so this tag offers no
				// attributes at all.
				get { return new XmlAttributeInfo[0]; }
			}
		}
	}
}
