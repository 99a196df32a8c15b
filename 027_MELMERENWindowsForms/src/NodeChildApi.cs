/*
 * Declares the handler type for changes to an items count.
 */
namespace MELMEREN.Windows.Forms {
	public delegate void ItemsCountChangedHandler( object sender, ItemsCountChangedEventArgs e );
}
