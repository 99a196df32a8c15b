/*
 * An icon command with no settings of its own that reports itself supported by any non-null
 * template; a null template throws ArgumentNullException instead.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	public class CountedCycleCounterCommand : IconCommand
	{
		/// <inheritdoc />
		protected CountedCycleCounterCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Creates new instance of CountedCycleCounterCommand class.
		/// </summary>
		public CountedCycleCounterCommand()
		{
		}

		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return true;
		}
	}
}
