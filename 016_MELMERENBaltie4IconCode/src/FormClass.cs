using MELMEREN.SourceCode;
using MELMEREN.SourceCode.UserData;

namespace MELMEREN.Baltie4.IconCode
{
	/// <summary>
	/// The icon program class of the Windows application templates: a form without an
	/// animation space (saved as FormClass).
	/// </summary>
	public class FormClass : IconCodeClass
	{
		#region Constructors

		public FormClass(LanguageEntity owner, string name, ClassStereotype clsType, MemberAccess access, bool hidingAllowed, ITypeReference baseType, ClassInheritance inheritance)
			: base(owner, "Windows Application", name, clsType, access, hidingAllowed, baseType, inheritance)
		{
		}

		protected FormClass(XmlLoaderInfo info)
			: base(info)
		{
		}

		#endregion
	}
}
