/*
 * Opening TD tag command. It names TdClosingTagCommand as its partner and offers cell alignment,
 * size and span attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TdOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected TdOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TdOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(TdClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "TD"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// The nowrap entry passes null for both its default and its type, unlike the
					// single-argument entries below it. Colspan and rowspan are Int32 entries with
					// the default "1".
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("valign", "middle"),
						new XmlAttributeInfo("width", "100%"),
						new XmlAttributeInfo("colspan", "1", typeof(Int32)),
						new XmlAttributeInfo("rowspan", "1", typeof(Int32)),
						new XmlAttributeInfo("nowrap", null, null),
						new XmlAttributeInfo("height", "100%"),
						new XmlAttributeInfo("align", "center"),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
