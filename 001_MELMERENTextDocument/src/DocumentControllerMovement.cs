namespace MELMEREN.TextDocument {
	/// <summary>
	/// Values follow declaration order from zero, and LeftCharacter is the default.
	/// </summary>
	public enum DocumentControllerMovement {
		LeftCharacter,
		RightCharacter,
		LeftCharacterLineFall,
		RightCharacterLineFall,
		LeftWord,
		RightWord,
		LeftWordLineFall,
		RightWordLineFall,
		LineStart,
		LineEnd,
		LineHome,
		TogglingHome,
		LineUp,
		LineDown,
		PageUp,
		PageDown,
		AbsoluteTop,
		AbsoluteBottom,
		PageTop,
		PageBottom
	}
}
