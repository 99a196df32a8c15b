/*
 * Opening A tag command. It names AClosingTagCommand as its partner and replaces the inherited
 * id/style list with link attributes.
 */
using System;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class AOpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected AOpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public AOpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(AClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "A"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// A new array is built on every read, so changing it has no effect on later
					// reads. Entries built with two arguments carry a default value, such as
					// "_self" for target.
					return new XmlAttributeInfo[]
						{
							new XmlAttributeInfo("href", "http://"),
							new XmlAttributeInfo("target", "_self"),
							new XmlAttributeInfo("title"),
							new XmlAttributeInfo("name"),
							new XmlAttributeInfo("id"),
							new XmlAttributeInfo("style")
						};
				}
			}
		}
	}
}
