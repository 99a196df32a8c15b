/*
 * Opening TABLE tag command. It names TableClosingTagCommand as its partner and offers border,
 * spacing, width and alignment attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class TableOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected TableOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public TableOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(TableClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "TABLE"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// Border defaults to "1", and cellpadding and cellspacing to "5", all typed
					// Int32. Width stays an untyped string, "100%".
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("border", "1", typeof(Int32)),
						new XmlAttributeInfo("cellpadding", "5", typeof(Int32)),
						new XmlAttributeInfo("cellspacing", "5", typeof(Int32)),
						new XmlAttributeInfo("width", "100%"),
						new XmlAttributeInfo("align", "center"),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
