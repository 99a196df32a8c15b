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
    }
}
