/*
 * A slot that receives localization changes and raises its own event.
 */
using System;

namespace MELMEREN.Windows.Forms {
	public interface ILocalizationChangedSlot {
		void OnLocalizationChanged( EventArgs e );
		event EventHandler LocalizationChanged;
	}
}
