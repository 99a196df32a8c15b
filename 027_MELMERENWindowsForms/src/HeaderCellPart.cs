/*
 * Declares the header cell editor kinds, in place or drop-down, and the disposable editor
 * contract.
 */
using System;
using System.Windows.Forms;
using MELMEREN.XUtility;
using MELMEREN.Drawing;

namespace MELMEREN.Windows.Forms {
	#region HeaderCellEditor
	public enum HeaderCellEditorType {
		InPlace,
	 DropDown
  }
	public interface IHeaderCellEditor: IDisposable {
		Control Control {
			get ;
		}
		void ConfirmChanges();
		event EventHandler ControlResized;
	}
	#endregion HeaderCellEditor
}
