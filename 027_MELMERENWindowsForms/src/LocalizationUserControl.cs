/*
 * UserControl that raises LocalizationChanged once when loaded at run time, and again whenever a
 * caller invokes it through ILocalizationChangedSlot; IsLocalizationLoaded turns true on the first
 * raise.
 */
using System;
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms
{
    /// <summary>
    /// Provides a branch form for controls that are localization-aware
    /// </summary>
    public class LocalizationUserControl : UserControl, ILocalizationChangedSlot
    {
        /// <summary>
        /// Builds a menu-style suffix from the enum name by inserting a plus after each modifier.
        /// Shortcut.CtrlShiftA gives " (Ctrl+Shift+A)", and Shortcut.None gives an empty string.
        /// </summary>
        public static string FormatShortcut(Shortcut shortcut)
        {
            if (shortcut == Shortcut.None)
                return string.Empty;

            return " (" + shortcut.ToString().Replace("Ctrl", "Ctrl+").Replace("Shift", "Shift+").Replace("Alt", "Alt+") + ")";
        }

        private EventHandler LocalizationChangedEvent;

        public event EventHandler LocalizationChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                LocalizationChangedEvent = (EventHandler)System.Delegate.Combine(LocalizationChangedEvent, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                LocalizationChangedEvent = (EventHandler)System.Delegate.Remove(LocalizationChangedEvent, value);
            }
        }
        void ILocalizationChangedSlot.OnLocalizationChanged(EventArgs e)
        {
            OnLocalizationChanged(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Skipped in the designer, so handlers that load localized text run only at run time.
            if (!DesignMode)
                OnLocalizationChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        private bool isLocalizationLoaded = false;
        protected bool IsLocalizationLoaded
        {
            get { return this.isLocalizationLoaded; }
        }
        protected virtual void OnLocalizationChanged(EventArgs e)
        {
            this.isLocalizationLoaded = true;
            // The delegate is copied to a local so that an unsubscribe on another thread cannot
            // null it between the check and the call.
            EventHandler eventHandler = LocalizationChangedEvent;
            if (eventHandler != null)
                eventHandler(this, e);
        }
        public LocalizationUserControl()
            : base()
        {
        }
    }
}
