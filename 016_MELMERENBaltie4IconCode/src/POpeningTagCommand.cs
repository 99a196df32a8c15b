/*
 * Opening P tag command. It names PClosingTagCommand as its partner and adds an align attribute to
 * the inherited id and style pair.
 */
using System;
using MELMEREN.Baltie4.IconCode.Xml;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public class POpeningTagCommand : AbstractOpeningXmlTagCommand
		{
			#region Constructors

			protected POpeningTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public POpeningTagCommand()
			{ }

			#endregion

			public override Type ClosingTagCommandType
			{
				get { return typeof(PClosingTagCommand); }
			}

			public override string TagName
			{
				get { return "P"; }
			}

			public override XmlAttributeInfo[] SupportedAttributes
			{
				get
				{
					// The align entry defaults to "center". Id and style are repeated because this
					// list replaces the inherited one.
					return new XmlAttributeInfo[]
					{
						new XmlAttributeInfo("align", "center"),
						new XmlAttributeInfo("id"),
						new XmlAttributeInfo("style")
					};
				}
			}
		}
	}
}
