/*
 * Shared base for HTML tag commands. Each tag acts as a parenthesis whose type is its TagName and
 * whose direction comes from TagDirection. It lists no sub-commands but counts itself as a real
 * command.
 */
using System;
using System.Collections;
using MELMEREN.Localization;

namespace MELMEREN.Baltie4.IconCode
{
	namespace Xml
	{
		public abstract class AbstractXmlTagCommand : IconCommand,
			IParenthesisCommand, ICommandsProvider
		{
			#region Constructors


			protected AbstractXmlTagCommand(
				MELMEREN.SourceCode.UserData.XmlLoaderInfo info) : base(info)
			{
			}

			public AbstractXmlTagCommand()
			{ }

			#endregion

			public abstract string TagName { get; }

			public abstract IconDirection TagDirection { get; }

			IconDirection IParenthesisCommand.IconDirection
			{
				get { return this.TagDirection; }
			}

			public virtual string ParenthesisType
			{
				get { return TagName; }
			}

			public override bool IsCommandSupported(Template template)
			{
				if (template == null)
					throw new ArgumentNullException("template");
				// The comparison is ordinal and case-sensitive, so only a category of exactly
				// "HTML" is accepted.
				return (template.Category == "HTML");
			}

			#region ICommandsProvider Members

			public IEnumerable Commands
			{
				get
				{
					return null;
				}
			}

			public bool RealCommandItself
			{
				get { return true; }
			}

			#endregion
		}
	}
}
