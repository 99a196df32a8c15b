using System;

namespace MELMEREN.CodeCompletion
{
	/// <summary>
	/// Flags: members combine by bitwise OR; test groups through the masks.
	/// </summary>
	[Flags]
	public enum CodeCompletionAdditionals
	{
		None				= 0,
		
		InstanceMember		= 1 << 0,
		Constant			= 1 << 1,
		ReadOnly			= 1 << 2,
		HasGetter			= 1 << 3,
		HasSetter			= 1 << 4,
		
		/// <summary>
		/// Covers bits 5 to 7, exactly ParameterIn, ParameterOut and ParameterArray.
		/// </summary>
		ParameterMask		= 7 << 5,	
		ParameterIn			= 1 << 5,
		ParameterOut		= 1 << 6,
		ParameterArray		= 1 << 7,
		
		/// <summary>
		/// Covers bits 8 to 10; VisibilityPublic | VisibilityFamily is 768.
		/// </summary>
		VisibilityMask		= 7 << 8,	
		VisibilityPublic	= 1 << 8,
		VisibilityFamily	= 1 << 9,
		VisibilityAssembly	= 1 << 10,
		
		Unsafe				= 1 << 11,
		New					= 1 << 12,
		
		Sealed				= 1 << 16,
		Abstract			= 1 << 17,
		Virtual				= 1 << 18,
		Overridden			= 1 << 19,
		
		External			= 1 << 20,
		
		Obfuscated			= 1 << 24,
		
		/// <summary>
		/// A referenced declaration that could not be loaded; the object browser shows no page for it.
		/// </summary>
		NotEvaluableReferencedDeclaration	= 1 << 25,

		// Names other versions of the code use for the same flags.
		Public						= VisibilityPublic,
		PublicAccess				= VisibilityPublic,
		PublicMember				= VisibilityPublic,
		IsPublic					= VisibilityPublic,
		ImmediateAccess				= VisibilityPublic,
		Protected					= VisibilityFamily,
		ProtectedAccess				= VisibilityFamily,
		ProtectedMember				= VisibilityFamily,
		IsProtected					= VisibilityFamily,
		HasProtectedAccessibility	= VisibilityFamily,
		Internal					= VisibilityAssembly,
		InternalAccess				= VisibilityAssembly,
		InternalMember				= VisibilityAssembly,
		ProtectedFriend				= VisibilityFamily | VisibilityAssembly,
		ProtInternalAccess			= VisibilityFamily | VisibilityAssembly,
		InternalProtectedAccess		= VisibilityFamily | VisibilityAssembly,
		ProtectedInternalMember		= VisibilityFamily | VisibilityAssembly,
		HasPublicProtectedAccessibility	= VisibilityPublic | VisibilityFamily,
		HasAccessibility			= VisibilityMask,
		IsPrivate					= None,
		// The class browser's version flags a member that belongs to an instance as nested in it.
		Nested						= InstanceMember,
		In							= ParameterIn,
		Field						= ParameterIn,
		ParameterRef				= ParameterIn,
		ReadWriteProperty			= ParameterIn,
		Ref							= ParameterOut,
		ByRef						= ParameterOut,
		Modifier					= ParameterOut,
		RefOutProperty				= ParameterOut,
		// ref and out both set ParameterOut; ref adds ParameterIn.
		SpecialParam				= ParameterOut,
		RefKeyword					= ParameterIn,
		// The parameter specifier bits as the icon editor names them: out is Out alone, ref is In and Out.
		SpecialParameterSpecifierMask	= ParameterIn | ParameterOut,
		OutParameter				= ParameterOut,
		RefParameter				= ParameterIn | ParameterOut,
		Params						= ParameterArray,
		ParamArray					= ParameterArray,
		Const						= Constant,
		Readonly					= ReadOnly,
		Overriden					= Overridden,
		Override					= Overridden,
		Instance					= InstanceMember,
		UNSPECIFIED					= None,
		AccessFlagged				= VisibilityAssembly,
		ParamsModifierApplicable	= ParameterArray,
		// A ref or out parameter carries ParameterOut; a ref one ParameterIn as well.
		NotNormalCLSMethodTerm		= ParameterOut,
		LegacyParameterModifierReferenceApplicable	= ParameterIn,
		// A static class is abstract and sealed, as the runtime marks it.
		StaticClass					= Abstract | Sealed,
		IsConstant					= Constant,
		StaticActuality				= Constant,
		HasGetAccessor				= HasGetter,
		Getter						= HasGetter,
		PropertyGetter				= HasGetter,
		Setter						= HasSetter,
		PropertySetter				= HasSetter,
		GetAccessor					= HasGetter,
		HasSetAccessor				= HasSetter,
		SetAccessor					= HasSetter,
		WriteOnly					= HasSetter,
		Ephemeral					= Obfuscated,
		IsTrivialName				= Obfuscated,
		// A static member is one without InstanceMember; these kinds carry no flag of their own.
		Static						= None,
		Generic						= None,
		Single						= None,
		Operator					= None,
		Destructor					= None,
		PartialMethod				= None,
		Volatile					= None,
		MemberOfClass				= None,
		ComplementVisibility		= None,
		HasError					= None,
		HasWarning					= None
	}
}
