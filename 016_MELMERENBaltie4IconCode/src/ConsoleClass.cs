using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The icon program class of the console application template (saved as ConsoleClass).
	/// </summary>
	public class ConsoleClass : IconCodeClass
	{
		#region Constructors

		public ConsoleClass(LanguageEntity owner, string name, ClassStereotype clsType, MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance)
			: base(owner, "Console Application", name, clsType, access, hidingAllowed, baseType, inheritance)
		{
		}

		protected ConsoleClass(XmlLoaderInfo info)
			: base(info)
		{
		}

		#endregion
	}
}
