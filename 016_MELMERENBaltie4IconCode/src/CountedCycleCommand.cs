/*
 * An icon command with no settings that reports itself supported by every non-null template, while
 * a null template throws. It also exposes the constant "__iter" as IteratorNameTemplate.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class CountedCycleCommand : IconCommand
	{
		/// <inheritdoc />
		protected CountedCycleCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <inheritdoc />
		public override bool IsCommandSupported(Template template)
		{
			if (template == null)
				throw new ArgumentNullException("template");

			return true;
		}

		/// <summary>
		/// Creates new instance of CountedCycleCommand class.
		/// </summary>
		public CountedCycleCommand()
		{
		}


		public const string IteratorNameTemplate = "__iter";
	}
}
