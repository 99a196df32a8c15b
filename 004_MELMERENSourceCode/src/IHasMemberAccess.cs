/*
 * Exposes a member's access level as a MemberAccess value object.
 */
namespace MELMEREN.SourceCode {
	public interface IHasMemberAccess {
		IMemberAccessValue Access { get; }
	}
}
