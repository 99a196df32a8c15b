namespace MELMEREN.SourceCode
{
  /// <summary>
	/// Lists the ways a member can be linked within the code.
	/// </summary>
	/// <remarks>The values have following meaning:
	/// <list type="bullet">
	/// <item><term>Static</term><description>The member is a statict member of the type (has class scope).
	/// It is a known compile time member of the type it is part of.</description></item>
	/// <item><term>Virtual</term><description>The member is a dynamic member of the type (has instance scope).
	/// It is a known compile time member of the type it is part of, but its implementation can be overridden
	/// by derived types at lower levels of inheritances (left to right). The type that declared the member
	/// it is the instance type that is supposed to materialize it (at creation time) or at lest to
	/// declare its existance. From that point on, the member can be materialized by any (left to right)
	/// instance type of the hierarchy, in the case that does not exist a deeper member (right to left)
	/// that overrides the materialization of the member defining its functionality, default or based
	/// (through the base descendancy operator) on its parental implementation.</description></item>
	/// <item><term>External</term><description></description></item>
	/// <item><term>Abstract</term><description>The member is a virtual member and it is only known up to its declaration
	/// (it has no implementation for it). Is the responsability of a deeper instance type (left to right)
	/// to supply its functionality by overriding its implementation with the <see cref="Override"/> modifier.
	/// Can only exist on classes that are marked as abstract (see <see cref="ClassInheritance"/>).</description></item>
	/// <item><term>OverrideSealed</term><description>Overrides the implementation of a virtual member and does not allow
	/// it to be overrided nevermore.</description></item>
	/// <item><term>Override</term><description>The member is a virtual member but at the moment is supplied an implementation
	/// that is based on the nearest (right to left) known definition of it's functionality.</description></item>
	/// </list></remarks>
	public enum CodeLinkage
  {
    /// <summary>
    /// No special modifier. The member becomes a member withouth code scope (class scope).
    /// </summary>
    Static = 0,
    /// <summary>
    /// No special modifier. Is treated as the absence for the virtual modifier.
    /// </summary>
    Virtual = 1,
    /// <summary>
    /// External linkage. See explanation above.
    /// </summary>
    External = 2,
    /// <summary>
    /// Abstract modifier.
    /// </summary>
    Abstract = 16 + 1,
    /// <summary>
    /// Override modifier.
    /// </summary>
    Override = 32 + 1,
    /// <summary>
    /// Sealed modifier.
    /// </summary>
    OverrideSealed = 64 + 32 + 1,

    /// <summary>
    /// Masks the value that represents the abstract behavior of the code linkage.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    AbstractFlag = 16,
    /// <summary>
    /// Masks the value that represents the overriden behavior of the code linkage.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    OverrideFlag = 32,
    /// <summary>
    /// Masks the value that represents the sealed behavior of the code linkage.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    SealedFlag = 64,
    /// <summary>
    /// Masks the value that contains all the behavior flags for the linkage.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    LinkageMask = 15,

    // Names other versions of the code use: no linkage keyword is the plain (Static) value.
    [System.ComponentModel.Browsable(false)]
    None = Static,
    [System.ComponentModel.Browsable(false)]
    AbstractDefault = Abstract,
    [System.ComponentModel.Browsable(false)]
    Normal = Static
  }
}
