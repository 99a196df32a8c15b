/*
 * A typed keyword command that only passes a type name to its base; the parameterless form uses an
 * empty type name.
 */
using System;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	[Serializable]
	public class TypeIsSubclassOfKeywordCommand : TypedKeywordCommand
	{
		protected TypeIsSubclassOfKeywordCommand(XmlLoaderInfo info)
			: base(info)
		{
		}
		
		public TypeIsSubclassOfKeywordCommand()
			: this(string.Empty)
		{
		}
		
		public TypeIsSubclassOfKeywordCommand(string type)
			: base(type)
		{
		}
	}
}
