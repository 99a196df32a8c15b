/*
 * Declares delegate types for three list box item events: drawing, measuring and preparing an
 * item. Each takes the sender and its own event-args type, so the handlers differ only in the
 * arguments they receive.
 */
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms {
	#region ListBoxDrawItemEvent[Args|Handler] ===============================
	public delegate void ListBoxDrawItemEventHandler( object sender, ListBoxDrawItemEventArgs e );
	#endregion ListBoxDrawItemEvent[Args|Handler] ============================
	#region ListBoxMeasureItemEvent[Args|Handler] ============================
	public delegate void ListBoxMeasureItemEventHandler( object sender, ListBoxMeasureItemEventArgs e );
	#endregion ListBoxMeasureItemEvent[Args|Handler] =========================
	#region ListBoxPrepareItemEvent[Args|Handler] ============================
	public delegate void ListBoxPrepareItemEventHandler( object sender, ListBoxPrepareItemEventArgs e );
	#endregion ListBoxPrepareItemEvent[Args|Handler] =========================
}
