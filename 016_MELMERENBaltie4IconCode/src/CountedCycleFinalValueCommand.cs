/*
 * An icon command with no settings of its own that accepts every non-null template; passing a null
 * template throws ArgumentNullException rather than returning false.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	public class CountedCycleFinalValueCommand : IconCommand
	{
		/// <inheritdoc />
		protected CountedCycleFinalValueCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <summary>
		/// Creates new instance of CountedCycleFinalValueCommand class.
		/// </summary>
		public CountedCycleFinalValueCommand()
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
