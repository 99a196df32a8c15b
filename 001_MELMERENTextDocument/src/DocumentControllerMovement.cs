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
		PageBottom,
		
		/// <summary>Older name of <see cref="LineUp"/>.</summary>
		Up = LineUp,
		/// <summary>Older name of <see cref="LineDown"/>.</summary>
		Down = LineDown,
		/// <summary>Older name of <see cref="PageTop"/>.</summary>
		ViewTop = PageTop,
		/// <summary>Older name of <see cref="PageBottom"/>.</summary>
		ViewBottom = PageBottom,
		/// <summary>Older name of <see cref="AbsoluteTop"/>.</summary>
		DocumentTop = AbsoluteTop,
		/// <summary>Older name of <see cref="AbsoluteBottom"/>.</summary>
		DocumentBottom = AbsoluteBottom,
		/// <summary>Older name of <see cref="LeftCharacter"/> (used with virtual space).</summary>
		CharacterPrevious = LeftCharacter,
		/// <summary>Older name of <see cref="RightCharacter"/> (used with virtual space).</summary>
		CharacterNext = RightCharacter,
		/// <summary>Older name of <see cref="LeftWord"/> (used with virtual space).</summary>
		WordPrevious = LeftWord,
		/// <summary>Older name of <see cref="RightWord"/> (used with virtual space).</summary>
		WordNext = RightWord,
		/// <summary>Older name of <see cref="LeftCharacterLineFall"/> (used without virtual space).</summary>
		Characterprevious = LeftCharacterLineFall,
		/// <summary>Older name of <see cref="RightCharacterLineFall"/> (used without virtual space).</summary>
		Characternext = RightCharacterLineFall,
		/// <summary>Older name of <see cref="LeftWordLineFall"/> (used without virtual space).</summary>
		Wordprevious = LeftWordLineFall,
		/// <summary>Older name of <see cref="RightWordLineFall"/> (used without virtual space).</summary>
		Wordnext = RightWordLineFall
	}
}
