/*
 * Registers top-level forms. Each EnsureOnTop returns an object that UndoEnsureOnTop later takes
 * back.
 */
using System.Windows.Forms;

namespace MELMEREN.Windows.Forms {
	public interface IApplicationFormService {
		void RegisterTopForm(Form form);
		object EnsureOnTop(Form form);
		object EnsureOnTop(Control control);
		object EnsureOnTop(params Control[] controls);
		void UndoEnsureOnTop(object info);
		void OnRegister();
		void OnUnregister();
	}
}
