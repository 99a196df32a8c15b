/*
 * Exposes the field modifier of a member as a value object.
 */
namespace MELMEREN.SourceCode {
	public interface IHasFieldModifier {
		IFieldModifierValue Modifier { get; }
	}
}
