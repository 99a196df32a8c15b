namespace MELMEREN.Windows.Forms
{
	/// <summary>
	/// ContextMenu is zero, so it is the default value of an unset field of this type.
	/// </summary>
	public enum SpecialDragDropEffects
	{
		ContextMenu = 0,
		Remove,
		Cancel,
		SelectObject,
		Move,
		Copy,
		// Names other versions use; each a bit of its own, clear of Cancel.
		Select = SelectObject,
		None = 8,
		Error = 16,
		Ignore = 32,
		MoveToListBox = 64,
		RightButtonNotSupported = 128
	}
}
