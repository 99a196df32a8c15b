namespace MELMEREN.Windows.Forms.UICommandManagement
{
    /// <summary>
    /// Flags combine bitwise, for example IsAvailable | IsVisible is 5; None means no flag is set.
    /// </summary>
    [System.Flags]
    public enum ActionState
    {
        None = 0x0,
        IsAvailable = 0x1,
        IsChecked = 0x2,
        IsVisible = 0x4,        
        // Names of the older state set, still used by the IDE's actions, as combinations of the
        // flags above: an older action was always visible, and a toggle is shown through IsChecked.
        Enabled = IsAvailable | IsVisible,
        Disabled = IsVisible,
        Checked = IsChecked,
        Toggable = IsVisible,
    }
}
