/*
 * Opening UL tag command. It names ULClosingTagCommand as its partner and offers list type and
 * compact attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class ULOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected ULOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public ULOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(ULClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "UL"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Type defaults to "disc". Compact passes null for both its default and its
					// type. Id and style are repeated because this list replaces the inherited
					// one.
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("type", "disc"),
						new XmlAttributeInfo("compact", null, null),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
