/*
 * Extends IAction with a replaceable inner Action and read-only presentation data: shortcut,
 * caption, icon and visual style.
 */
using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms.UICommandManagement
{
    public interface IUICommand : IAction
    {
        /// <summary>
        /// The only settable member here; ActionChanged is the event that goes with it.
        /// </summary>
        IAction Action { get; set; }
        Shortcut Shortcut { get; }
        string Caption { get; }
        string Icon { get; }
        string VisualStyle { get; }

        /// <summary>
        /// Each property has its own change event.
        /// </summary>
        event EventHandler ActionChanged;
        event EventHandler ShortcutChanged;
        event EventHandler CaptionChanged;
        event EventHandler IconChanged;
        event EventHandler VisualStyleChanged;        
    }
}
