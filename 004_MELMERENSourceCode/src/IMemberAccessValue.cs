using System;

namespace MELMEREN.SourceCode {
	/// <summary>
	/// Each access level includes the bits of every narrower level, so a wider level contains the
	/// narrower ones. Public is 15 and Internal is 5.
	/// </summary>
	[Flags]
	public enum MemberAccess {
		Private = ClassAccessFlag,
		Protected = FamilyAccessFlag | ClassAccessFlag,
		Internal = AssemblyAccessFlag | ClassAccessFlag,
		InternalProtected = FamilyAccessFlag | AssemblyAccessFlag | ClassAccessFlag,
		Public = PublicAccessFlag | AssemblyAccessFlag | FamilyAccessFlag | ClassAccessFlag,

		// Names other versions of the code use for the same levels (as unions of the flags).
		[System.ComponentModel.Browsable(false)]
		ProtectedInternal = InternalProtected,
		[System.ComponentModel.Browsable(false)]
		ProtectedFriend = InternalProtected,
		[System.ComponentModel.Browsable(false)]
		Friend = Internal,
		[System.ComponentModel.Browsable(false)]
		PrivateProtected = Protected,
		[System.ComponentModel.Browsable(false)]
		PublicInternal = Public,
		[System.ComponentModel.Browsable(false)]
		PublicMethod = Public,
		[System.ComponentModel.Browsable(false)]
		PublicMethodStatic = Public,
		[System.ComponentModel.Browsable(false)]
		PublicMethodFinal = Public,
		[System.ComponentModel.Browsable(false)]
		PublicMethodFinalStatic = Public,

		/// <summary>
		/// The single flag bits are hidden from property browsers so that only the combined levels
		/// can be chosen.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		ClassAccessFlag = 1,
		[System.ComponentModel.Browsable(false)]
		FamilyAccessFlag = 2,
		[System.ComponentModel.Browsable(false)]
		AssemblyAccessFlag = 4,
		[System.ComponentModel.Browsable(false)]
		PublicAccessFlag = 8,
		/// <summary>
		/// Flag other versions of the code set on static members; no access level includes it.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		Static = 16,
	}

	/// <summary>
	/// Access modifier value, held as a combination of MemberAccess flags.
	/// </summary>
	public interface IMemberAccessValue : IGeneralValue, IChangeNotifier, IHasReadOnly {
		MemberAccess Value {
			get;
			set;
		}
	}
}
