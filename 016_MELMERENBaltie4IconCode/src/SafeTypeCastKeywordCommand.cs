/*
 * A typed keyword icon command that hands its type name to the base; the parameterless constructor
 * starts it with an empty type string.
 */
using System;
using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class SafeTypeCastKeywordCommand : TypedKeywordCommand
	{
		/// <inheritdoc />
		protected SafeTypeCastKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}

		/// <inheritdoc />
		public SafeTypeCastKeywordCommand():
			this(string.Empty)
		{
		}

		public SafeTypeCastKeywordCommand(string type)
			: base(type)
		{
		}
	}
}
