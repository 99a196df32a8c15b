/*
 * Combinable render flags, one bit each, so Focused|Selected gives 3.
 */
using System;

namespace MELMEREN.Windows.Forms
{
    [Flags]
    public enum StructureRenderOptions
    {
        None = 0,
        Focused = 1,
        Selected = 2,
        Highlighted = 4,
        FocusCues = 8
    }
}
