/*
 * The ':' separator of a ternary conditional, offered only in programming template categories. Its
 * name is the override registered for TernaryCondCommand, so both parts of the conditional show
 * under one shared name.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// Represents ':' keyword -- the separator in ternary conditional.
	/// </summary>
	[Serializable]
	public class TernarySepCommand : MacroCommand
	{
		/// <inheritdoc />
		protected TernarySepCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		public TernarySepCommand()
		{
		}

		/// <inheritdoc />
		public override string GetName()
		{
			return IconCode.IconCommandNameOverrideProvider.GetNameOverride(typeof(TernaryCondCommand));
		}

		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return template.IsProgrammingCategory;
		}
	}
}
